/*
 * Drives the real main window end to end over a throwaway database. The first use of Template
 * deletes any risk.db files in the output folder and runs FirstOpen under mono to migrate a fresh
 * one. Each StartServices call copies that file to its own temp database and wires the program's
 * service registration to it. ShowMainForm seeds one company, with a department and a workplace,
 * and one danger, then shows the form. The tests run on the shared UiThread and act and check
 * through Find, PumpUntil, PressCtrl and a timer that closes modal boxes.
 */
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.Application.Interfaces.Options;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Hooks;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Directory;
using Xunit;

namespace DesktopUI.Tests;

public class MainFormTests
{
    private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// Lazy runs the migration at most once per test process. The old files are deleted first so
    /// the child process migrates an empty database rather than reusing an earlier one.
    /// </summary>
    private static readonly Lazy<string> Template = new(() =>
    {
        foreach (var file in System.IO.Directory.GetFiles(Bin, "risk.db*"))
            File.Delete(file);
        // WaitForExit is needed because StartServices copies the returned path straight away.
        Process.Start(new ProcessStartInfo("mono", $"\"{typeof(FirstOpen).Assembly.Location}\"") { UseShellExecute = false, WorkingDirectory = Bin })!.WaitForExit();
        return Path.Combine(Bin, "risk.db");
    });

    /// <summary>
    /// Службы, как их собирает Main (appsettings.json программы рядом с exe), над копией мигрированной базы; с settingsFolder -
    /// над копией appsettings.json в этой папке, куда и записываются настройки сеанса.
    /// </summary>
    internal static IServiceProvider StartServices(string? settingsFolder = null)
    {
        if (settingsFolder != null)
            File.Copy(Path.Combine(Bin, Program.SETTINGS_FILE), Path.Combine(settingsFolder, Program.SETTINGS_FILE));
        // A GUID-named copy per call keeps tests from seeing each other's saved data.
        var database = Path.Combine(Path.GetTempPath(), $"ui-test-{Guid.NewGuid():N}.db");
        File.Copy(Template.Value, database);
        var configuration = Program.LoadConfiguration(settingsFolder ?? Bin);
        // Points the program at the copy instead of the database named in the loaded settings.
        configuration["ConnectionStrings:Default"] = $"Data Source={database}";

        var services = new ServiceCollection();
        Program.ConfigureServices(services, configuration);
        if (settingsFolder != null)
            services.ConfigureWritable<SessionOptions>(configuration.GetSection(nameof(SessionOptions)), Path.Combine(settingsFolder, Program.SETTINGS_FILE));
        return new DefaultServiceProviderFactory().CreateServiceProvider(services).CreateScope().ServiceProvider;
    }

    /// <summary>
    /// Searches nested controls too. Single throws when no control or more than one has this name,
    /// so a renamed control fails the test at once.
    /// </summary>
    internal static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true).Single();

    /// <summary>
    /// Polls for up to 60 seconds. DoEvents lets work queued on the UI thread run, such as the
    /// continuations of async loads and saves. The final Assert checks once more, so a timeout
    /// fails with "timeout".
    /// </summary>
    internal static void PumpUntil(Func<bool> condition)
    {
        var end = DateTime.Now.AddSeconds(60);
        while (!condition() && DateTime.Now < end)
        {
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(10);
        }
        Assert.True(condition(), "timeout");
    }

    /// <summary> Ввод, как у пользователя: фокус в поле, набранный текст, затем фокус уходит на next, и поле проверяется. </summary>
    internal static void TypeAndLeave(Control box, string text, Control next)
    {
        box.Focus();
        box.Text = text;
        next.Focus();
    }

    // клавиши так, как их присылает Mono/X11: Ctrl = 17, сообщения WM_KEYDOWN/WM_KEYUP
    internal static void PressCtrl(GlobalKeyboardHook hook, int key)
    {
        // Sends Ctrl down, key down, key up, then Ctrl up; for 'C' the key code is 67. The
        // messages go straight to PreFilterMessage, so IntPtr.Zero is passed as the window.
        foreach (var (msg, code) in new[] { (0x100, 17), (0x100, key), (0x101, key), (0x101, 17) })
        {
            var message = Message.Create(IntPtr.Zero, msg, (IntPtr)code, IntPtr.Zero);
            hook.PreFilterMessage(ref message);
        }
    }

    /// <summary> Главное окно, собранное как в Main, над базой с организацией и опасностью; возвращается после загрузки. </summary>
    internal static MainForm ShowMainForm(out IServiceProvider provider)
    {
        provider = StartServices();
        var company = new Company { Name = "ООО Ромашка", ShortName = "РМШ" };
        company.Departments.Add(new Department { Name = "Цех 1", Workplaces = { new Workplace { Name = "Токарь", Code = "01", EmployeeCount = 3 } } });
        // An out parameter cannot be captured by a lambda, so the provider is copied to a local
        // first.
        var services = provider;
        // Task.Run keeps SaveAsync off the UI thread's synchronization context. Waiting from the
        // UI thread directly could deadlock if a continuation needed that thread.
        Task.Run(() => services.GetRequiredService<ISearchableRepository<Company>>().SaveAsync(company)).Wait();
        Task.Run(() => services.GetRequiredService<ISearchableRepository<Danger>>().SaveAsync(new Danger { Name = "Шум", Category = "Физические" })).Wait();

        var form = Program.CreateMainForm(provider);
        form.Show();
        // A filled tree and a re-enabled tab control together mark the end of the form's initial
        // load.
        PumpUntil(() => Find<TreeView>(form, "companyTree").Nodes.Count > 0 && Find<TabControl>(form, "tab").Enabled);
        return form;
    }

    [Fact]
    public void Start_ShowsStoredData_CtrlCThroughTheHookCopiesNodes_WorkplaceTakesASelectedDanger() => UiThread.Run(_ =>
    {
        using var form = ShowMainForm(out var provider);
        var tree = Find<TreeView>(form, "companyTree");

        Assert.Equal(Environment.UserName, ((StatusStrip)form.Controls.Find("statusStrip", true).Single()).Items["statusLabelUser"].Text);
        Assert.Equal("Шум: Физические", Find<ListBox>(form, "dangerList").Items.Cast<Danger>().Single().ToString());
        var departmentNode = tree.Nodes.Cast<TreeNode>().Single(o => o.Text == "ООО Ромашка").Nodes[0];
        Assert.Equal(("Цех 1", "Токарь"), (departmentNode.Text, departmentNode.Nodes[0].Text));

        var hook = provider.GetRequiredService<GlobalKeyboardHook>();
        Find<TabControl>(form, "tab").SelectedIndex = 1;
        tree.SelectedNode = departmentNode;
        // Ctrl+C goes through the global hook, not through the tree's own key handling. The buffer
        // then holds the Department of the selected node.
        PressCtrl(hook, 'C');
        Assert.True(form.CopyPasteBuffer.HasItem<Department>());

        tree.SelectedNode = departmentNode.Nodes[0];
        PressCtrl(hook, 'C');
        Assert.True(form.CopyPasteBuffer.HasItem<Workplace>());
        Assert.Equal("Токарь", form.CopyPasteBuffer.Peek<Workplace>().Name);
        Assert.True(Find<Panel>(form, "workplacePanel").Visible);

        Find<SimpleAutocompleteTextBox>(form, "workplaceDangerSelector").SelectItem("Шум: Физические");
        Find<Button>(form, "appendWorkplaceDanger").PerformClick();
        Assert.Equal("Шум", form.Workplace.Dangers.Single().Name);
        Assert.Equal(CheckState.Checked, Find<CheckedListBox>(form, "workplaceDangers").GetItemCheckState(0));

        // окно с обеими вкладками; закрытие с несохранёнными изменениями спрашивает
        Assert.Equal(new[] { "Справочники", "Организации" }, Find<TabControl>(form, "tab").TabPages.Cast<TabPage>().Select(o => o.Text));
        // Only the start is compared while changes are unsaved; the exact title is asserted after
        // a save in the next test.
        Assert.StartsWith(@"АРМ ""Безопасность""", form.Text);
        var texts = new List<string>();
        // Each message box is answered "No" and its text is recorded until Stop. Answering No
        // keeps the form open, which the last assert checks.
        var answers = Dialogs.AnswerMessages("No", texts);
        form.Close();
        answers.Stop();
        Assert.Equal(new[] { "Закрыть без сохранения?" }, texts);
        Assert.True(form.Visible);
    });

    [Fact]
    public void Save_NewCompanyThenNewDanger_AreStoredAndShown_WithMessage_DirtyAndBusyOff() => UiThread.Run(_ =>
    {
        using var form = ShowMainForm(out var provider);
        var tree = Find<TreeView>(form, "companyTree");
        var tab = Find<TabControl>(form, "tab");
        var save = Find<Button>(form, "save");
        tab.SelectedIndex = 1;
        Find<TextBox>(form, "companySearch").Text = "ООО Лютик";
        Find<Button>(form, "createCompany").PerformClick();
        var shortName = Find<TextBox>(form, "companyShortName");
        shortName.Text = "ЛТК";
        shortName.DataBindings[0].WriteValue(); // как при уходе фокуса из поля
        Assert.True(save.Enabled);

        var messages = 0;
        // The timer is created on the UI thread, so its ticks run during PumpUntil's DoEvents.
        // Each tick closes and counts every open modal form, here the message shown after a save.
        var closer = new System.Windows.Forms.Timer { Interval = 100 };
        closer.Tick += (_, _) =>
        {
            foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(o => o.Modal).ToArray())
            {
                messages++;
                box.Close();
            }
        };
        closer.Start();
        save.PerformClick();
        // A save has finished when its message has appeared, save is disabled again (nothing
        // unsaved) and the tab control is enabled again.
        PumpUntil(() => messages > 0 && !save.Enabled && tab.Enabled);

        Assert.Equal(1, messages);
        Assert.Equal("ЛТК", provider.GetRequiredService<ISearchableRepository<Company>>().GetAll().Single(o => o.Name == "ООО Лютик").ShortName);
        // The new company is selected and sits beside the seeded one, two nodes in all.
        Assert.Equal(("ООО Лютик", 2), (tree.SelectedNode.Text, tree.Nodes.Count));
        Assert.Equal(@"АРМ ""Безопасность""", form.Text);

        tab.SelectedIndex = 0;
        Find<TextBox>(form, "dangerSearch").Text = "Вибрация";
        Find<Button>(form, "createDanger").PerformClick();
        var category = Find<TextBox>(form, "dangerCategory");
        category.Text = "Физические";
        category.DataBindings[0].WriteValue();
        save.PerformClick();
        // messages > 1 waits for the second save's own message, not the one already counted.
        PumpUntil(() => messages > 1 && !save.Enabled && tab.Enabled);
        closer.Stop();

        Assert.Equal(2, messages);
        Assert.Contains("Вибрация: Физические", Find<ListBox>(form, "dangerList").Items.Cast<Danger>().Select(o => o.ToString()));
    });
}

using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI;
using RiskManagement.DesktopUI.Hooks;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Directory;
using Xunit;

namespace DesktopUI.Tests;

public class MainFormTests
{
    private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary> Службы, как их собирает Main: appsettings.json программы рядом с exe, база risk.db там же. </summary>
    private static IServiceProvider StartServices()
    {
        foreach (var file in System.IO.Directory.GetFiles(Bin, "risk.db*"))
            File.Delete(file);
        Process.Start(new ProcessStartInfo("mono", $"\"{typeof(FirstOpen).Assembly.Location}\"") { UseShellExecute = false, WorkingDirectory = Bin })!.WaitForExit();

        var services = new ServiceCollection();
        Program.ConfigureServices(services, Program.LoadConfiguration(Bin));
        return new DefaultServiceProviderFactory().CreateServiceProvider(services).CreateScope().ServiceProvider;
    }

    private static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true).Single();

    private static void PumpUntil(Func<bool> condition)
    {
        var end = DateTime.Now.AddSeconds(60);
        while (!condition() && DateTime.Now < end)
        {
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(10);
        }
        Assert.True(condition(), "timeout");
    }

    // клавиши так, как их присылает Mono/X11: Ctrl = 17, сообщения WM_KEYDOWN/WM_KEYUP
    private static void PressCtrl(GlobalKeyboardHook hook, int key)
    {
        foreach (var (msg, code) in new[] { (0x100, 17), (0x100, key), (0x101, key), (0x101, 17) })
        {
            var message = Message.Create(IntPtr.Zero, msg, (IntPtr)code, IntPtr.Zero);
            hook.PreFilterMessage(ref message);
        }
    }

    // как в Main: окно живет в STA-потоке с контекстом синхронизации WinForms (у потока теста свой контекст xunit)
    private static void OnUiThread(Action test)
    {
        Exception error = null;
        var thread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try { test(); }
            catch (Exception e) { error = e; }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (error != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
    }

    [Fact]
    public void Start_ShowsStoredCompanyAndDangers_CtrlCThroughTheHookCopiesTheSelectedNode() => OnUiThread(() =>
    {
        var provider = StartServices();
        var company = new Company { Name = "ООО Ромашка", ShortName = "РМШ" };
        company.Departments.Add(new Department { Name = "Цех 1", Workplaces = { new Workplace { Name = "Токарь", Code = "01", EmployeeCount = 3 } } });
        Task.Run(() => provider.GetRequiredService<ISearchableRepository<Company>>().SaveAsync(company)).Wait();
        Task.Run(() => provider.GetRequiredService<ISearchableRepository<Danger>>().SaveAsync(new Danger { Name = "Шум", Category = "Физические" })).Wait();

        using var form = Program.CreateMainForm(provider);
        form.Show();
        var tree = Find<TreeView>(form, "companyTree");
        var tab = Find<TabControl>(form, "tab");
        PumpUntil(() => tree.Nodes.Count > 0 && tab.Enabled);

        Assert.Equal(Environment.UserName, ((StatusStrip)form.Controls.Find("statusStrip", true).Single()).Items["statusLabelUser"].Text);
        Assert.Equal("Шум: Физические", Find<ListBox>(form, "dangerList").Items.Cast<Danger>().Single().ToString());
        var departmentNode = tree.Nodes.Cast<TreeNode>().Single(o => o.Text == "ООО Ромашка").Nodes[0];
        Assert.Equal(("Цех 1", "Токарь"), (departmentNode.Text, departmentNode.Nodes[0].Text));

        var hook = provider.GetRequiredService<GlobalKeyboardHook>();
        tab.SelectedIndex = 1;
        tree.SelectedNode = departmentNode;
        PressCtrl(hook, 'C');
        Assert.True(form.CopyPasteBuffer.HasItem<Department>());

        tree.SelectedNode = departmentNode.Nodes[0];
        PressCtrl(hook, 'C');
        Assert.True(form.CopyPasteBuffer.HasItem<Workplace>());
        Assert.Equal("Токарь", form.CopyPasteBuffer.Peek<Workplace>().Name);
        Assert.True(Find<Panel>(form, "workplacePanel").Visible);
    });
}

/*
 * Drives the desktop main form through company dialogs on the UI thread. It estimates a seeded
 * company and creates its reports in a folder picked in the Mono folder dialog. It refuses reports
 * for an unestimated company or for one with a department added after estimation. It also assigns
 * periodicity and responsible to a chosen measure across all workplaces. Handlers for forms,
 * message boxes and the folder dialog are set up before the click that opens them, and PumpUntil
 * waits for the expected change. They are stopped afterwards so they do not act on later dialogs.
 */
using System.Reflection;
using DesktopUI.Dialogs.Reporting;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RiskManagement.Application.Implementation.Services;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI;
using RiskManagement.DesktopUI.Dialogs;
using RiskManagement.DesktopUI.Dialogs.Tools;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using Xunit;
using static DesktopUI.Tests.MainFormTests;

namespace DesktopUI.Tests;

/// <summary> Задачи организации через диалоги: отчеты в папку, параметры мероприятий в базу. </summary>
public class CompanyReportsTests
{
    /// <summary>
    /// Every danger wrapper carries the same frequency, exposure and consequence ids and factors,
    /// so dangers differ only in id, name and measures.
    /// </summary>
    private static DangerWrapper Danger(ulong id, string name, params MeasureWrapper[] measures) => new()
    {
        Id = id, Name = name, Category = "Физические", Measures = measures.ToList(),
        Frequencies = { new FrequencyWrapper { Id = 1, Value = "Часто", Factor = 3 } },
        Exposures = { new ExposureWrapper { Id = 1, Value = "Постоянно", Factor = 2 } },
        Consequences = { new ConsequenceWrapper { Id = 1, Value = "Травма", Factor = 5 } }
    };

    private static MeasureWrapper Measure(ulong id, string value) => new() { Id = id, Value = value };

    /// <summary> Организация: в "Цех 1" два места с опасностями и одно без, в "Цех 2" одно; мероприятие 1 - на трех местах. </summary>
    private static Company Seed(IServiceProvider provider)
    {
        var company = new Company { Name = "ООО Ромашка", ShortName = "РМШ" };
        company.Departments.Add(new Department
        {
            Name = "Цех 1",
            Workplaces =
            {
                new Workplace { Name = "Токарь", Code = "01", EmployeeCount = 3, Dangers = { Danger(1, "Шум", Measure(1, "СИЗ органов слуха")) } },
                new Workplace { Name = "Слесарь", Code = "02", EmployeeCount = 2, Dangers = { Danger(1, "Шум", Measure(1, "СИЗ органов слуха"), Measure(2, "Перерывы")) } },
                new Workplace { Name = "Кладовщик", Code = "03", EmployeeCount = 1 }
            }
        });
        company.Departments.Add(new Department
        {
            Name = "Цех 2",
            Workplaces = { new Workplace { Name = "Сварщик", Code = "04", EmployeeCount = 4, Dangers = { Danger(2, "Ожог", Measure(1, "СИЗ органов слуха")) } } }
        });
        // SaveAsync runs on a pool thread and is waited there, so its continuations need not
        // return to the blocked UI thread.
        Task.Run(() => provider.GetRequiredService<ISearchableRepository<Company>>().SaveAsync(company)).Wait();
        return company;
    }

    private static MainForm ShowCompany(IServiceProvider provider)
    {
        var form = Program.CreateMainForm(provider);
        form.Show();
        var tree = Find<TreeView>(form, "companyTree");
        // Waits until the tree is filled and the tab control is enabled, then switches to the
        // second tab. It selects the seeded company, which report and menu actions act on.
        PumpUntil(() => tree.Nodes.Count > 0 && Find<TabControl>(form, "tab").Enabled);
        Find<TabControl>(form, "tab").SelectedIndex = 1;
        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(o => o.Text == "ООО Ромашка");
        return form;
    }

    /// <summary> Выбор папки в диалоге Mono, как это сделал бы пользователь: раскрыть узлы дерева до папки, выбрать ее, нажать OK. </summary>
    private static System.Windows.Forms.Timer ChooseFolder(string folder)
    {
        // Polls every 100 ms for a visible Mono common dialog form, stops at the first one found
        // and picks the folder in it. If no dialog appears, the caller stops the timer.
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            var dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Visible && o.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm");
            if (dialog == null) return;
            timer.Stop();
            Choose(dialog, folder);
        };
        timer.Start();
        return timer;
    }

    private static void Choose(Form dialog, string folder)
    {
        // RealPath is read by reflection to learn which directory each dialog node stands for.
        var realPath = typeof(FolderBrowserDialog).GetNestedType("FBTreeNode", BindingFlags.NonPublic)!
            .GetProperty("RealPath", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)!;
        var tree = dialog.Controls.OfType<TreeView>().Single();
        // Returns true when the folder is the path itself or lies below it. Trailing slashes are
        // trimmed so /tmp and /tmp/ match, and the added slash keeps /tmp/a from matching /tmp/ab.
        bool under(string path) => folder.TrimEnd('/') == path.TrimEnd('/') || folder.StartsWith(path.TrimEnd('/') + "/");
        // Among child nodes whose absolute paths contain the folder, the deepest one wins, so each
        // step moves one level closer to the folder.
        TreeNode? pick(TreeNodeCollection nodes) => nodes.Cast<TreeNode>()
            .Where(o => realPath.GetValue(o) is string path && path.StartsWith("/") && under(path))
            .OrderByDescending(o => ((string)realPath.GetValue(o)).Length).FirstOrDefault();
        // The tree has a single desktop root, and the filesystem nodes sit below My Computer.
        var node = tree.Nodes.Cast<TreeNode>().Single(); // Рабочий стол
        node.Expand();
        node = node.Nodes.Cast<TreeNode>().Single(o => o.Text == "My Computer");
        // Expands node by node until the folder itself is reached or no child leads further. In
        // that case the closest node found is selected.
        while (true)
        {
            node.Expand();
            var next = pick(node.Nodes);
            if (next == null) break;
            node = next;
            if (((string)realPath.GetValue(node)).TrimEnd('/') == folder.TrimEnd('/')) break;
        }
        tree.SelectedNode = node;
        dialog.Controls.OfType<Button>().Single(o => o.Text == "OK").PerformClick();
    }

    [Fact]
    public void CreateReports_EstimatedCompany_WritesEveryReportIntoTheChosenFolder_RemembersProviderAndDate() => UiThread.Run(_ =>
    {
        // Settings live in a temporary folder so the settings file written by the form can be read
        // back and then deleted.
        var settings = System.IO.Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"ui-reports-{Guid.NewGuid():N}")).FullName;
        var output = System.IO.Directory.CreateDirectory(Path.Combine(settings, "Отчеты")).FullName;
        var provider = StartServices(settings);
        Seed(provider);
        using var form = ShowCompany(provider);
        var createReports = Find<Button>(form, "createReports");

        var texts = new List<string>();
        // Message boxes are answered with OK and their texts are collected in texts, which the
        // assertions index in order.
        var messages = Dialogs.AnswerMessages("OK", texts);
        // Estimation has to succeed first; only then is createReports enabled.
        Find<Button>(form, "estimate").PerformClick();
        Assert.Equal("Готово", texts.Single());
        Assert.True(createReports.Enabled);

        var offered = "";
        var providerForm = Dialogs.OnForm<ReportProviderSelectionForm>(f =>
        {
            offered = Find<ComboBox>(f, "providers").Text;
            Find<Button>(f, "ok").PerformClick();
        });
        var dateForm = Dialogs.OnForm<ReportExternalDataInputForm>(f =>
        {
            Find<DateTimePicker>(f, "reportsDate").Value = new DateTime(2024, 5, 6);
            Find<Button>(f, "button1").PerformClick();
        });
        // The folder timer is started before the click, because the folder dialog opens while the
        // click is still running.
        var folder = ChooseFolder(output);
        createReports.PerformClick();
        // The second message is the notice that report creation finished.
        PumpUntil(() => texts.Count > 1);
        folder.Stop();

        Assert.Equal(("Базовая отчётность", "Готово"), (offered, texts[1]));
        var files = System.IO.Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(o => o).ToArray();
        // One card per workplace with dangers (Кладовщик has none and gets no card), one plan per
        // department and one register.
        Assert.Equal(new[]
        {
            "Карта_оценки__подразделение_Цех 1__номер_01__место_Токарь.docx",
            "Карта_оценки__подразделение_Цех 1__номер_02__место_Слесарь.docx",
            "Карта_оценки__подразделение_Цех 2__номер_04__место_Сварщик.docx",
            "План_мероприятий__подразделение_Цех 1.docx",
            "План_мероприятий__подразделение_Цех 2.docx",
            "Реестр опасностей.docx"
        }, files);
        string text(string name)
        {
            using var document = WordprocessingDocument.Open(Path.Combine(output, name), false);
            return document.MainDocumentPart!.Document.InnerText;
        }
        Assert.All(files, o => Assert.Contains("ООО Ромашка", text(o)));
        Assert.Contains("Сварщик", text(files[2]));
        // Перерывы belongs only to Слесарь in Цех 1, so it appears in that department's plan and
        // not in the plan for Цех 2.
        Assert.Contains("Перерывы", text(files[3]));
        Assert.DoesNotContain("Перерывы", text(files[4]));
        Assert.Contains("Ожог", text(files[5]));
        // The register carries the date chosen in the dialog, written day.month.year.
        Assert.Contains("06.05.2024", text(files[5]));

        // The chosen provider and date are stored under SessionOptions in the settings file.
        var session = JObject.Parse(File.ReadAllText(Path.Combine(settings, Program.SETTINGS_FILE)))["SessionOptions"]!;
        Assert.Equal("84f570d2-003e-49b3-8540-ef1988b562ce", (string)session["ReportProviderGuid"]!);
        Assert.Equal(new DateTime(2024, 5, 6), ((DateTime)session["ReportDate"]!).Date);

        // в следующий раз предлагаются запомненные поставщик и дата; отказ от ввода даты ничего не формирует
        var shownDate = DateTime.MinValue;
        providerForm = Dialogs.OnForm<ReportProviderSelectionForm>(f =>
        {
            // The appended ! separates this run's captured text from the first run's.
            offered = Find<ComboBox>(f, "providers").Text + "!";
            Find<Button>(f, "ok").PerformClick();
        });
        dateForm = Dialogs.OnForm<ReportExternalDataInputForm>(f =>
        {
            shownDate = Find<DateTimePicker>(f, "reportsDate").Value;
            // Closing the date form instead of confirming cancels the run, so texts stays at two
            // and no files are added.
            f.Close();
        });
        createReports.PerformClick();
        PumpUntil(() => shownDate != DateTime.MinValue);
        messages.Stop();
        Assert.Equal(("Базовая отчётность!", new DateTime(2024, 5, 6), 2), (offered, shownDate.Date, texts.Count));
        System.IO.Directory.Delete(settings, true);
    });

    [Fact]
    public void CreateReports_CompanyThatCannotBeReported_GetsTheReason_AndNothingIsWritten() => UiThread.Run(_ =>
    {
        var settings = System.IO.Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"ui-reports-{Guid.NewGuid():N}")).FullName;
        var output = System.IO.Directory.CreateDirectory(Path.Combine(settings, "Отчеты")).FullName;
        var provider = StartServices(settings);
        var company = Seed(provider);
        var texts = new List<string>();
        var messages = Dialogs.AnswerMessages("OK", texts);

        // не оцененная организация: причина, без диалогов
        using (var form = ShowCompany(provider))
        {
            var opened = false;
            // This handler only records whether the form opened, since the reason must be reported
            // without any dialog.
            var providerForm = Dialogs.OnForm<ReportProviderSelectionForm>(f => { opened = true; f.Close(); });
            Find<Button>(form, "createReports").PerformClick();
            PumpUntil(() => texts.Count > 0);
            providerForm.Stop();
            Assert.False(opened);
            Assert.Equal("Для организации не выполнена оценка опасностей. Выполните оценку перед формированием отчетов.", texts.Single());
        }

        // подразделение, добавленное после оценки
        company.RiskEstimate = new Estimator().Estimate(company);
        // Цех 3 is added after the estimate is computed and stored, so the estimate does not cover
        // it.
        company.Departments.Add(new Department { Name = "Цех 3", Workplaces = { new Workplace { Name = "Маляр", Code = "05", EmployeeCount = 1, Dangers = { Danger(1, "Шум") } } } });
        Task.Run(() => provider.GetRequiredService<ISearchableRepository<Company>>().SaveAsync(company)).Wait();
        using (var form = ShowCompany(provider))
        {
            Dialogs.OnForm<ReportProviderSelectionForm>(f => Find<Button>(f, "ok").PerformClick());
            Dialogs.OnForm<ReportExternalDataInputForm>(f => Find<Button>(f, "button1").PerformClick());
            var folder = ChooseFolder(output);
            Find<Button>(form, "createReports").PerformClick();
            PumpUntil(() => texts.Count > 1);
            folder.Stop();
            messages.Stop();
            Assert.Equal("Для подразделения \"Цех 3\" не выполнена оценка опасностей", texts[1]);
            // No file is written when a department lacks an estimate.
            Assert.Empty(System.IO.Directory.GetFiles(output));
        }
        System.IO.Directory.Delete(settings, true);
    });

    [Fact]
    public void MeasureParametersBatch_SetsPeriodicityAndResponsible_OfTheCheckedMeasureInEveryWorkplace_AndStoresTheCompany() => UiThread.Run(_ =>
    {
        var provider = StartServices();
        var company = Seed(provider);
        using var form = ShowCompany(provider);
        var tree = Find<TreeView>(form, "companyTree");

        var listed = Array.Empty<string>();
        var texts = new List<string>();
        // Answering Yes confirms the batch assignment prompt.
        var messages = Dialogs.AnswerMessages("Yes", texts);
        Dialogs.OnForm<MeasureParametersBatchAssignForm>(f =>
        {
            var measures = Find<CheckedListBox>(f, "measures");
            listed = measures.Items.Cast<object>().Select(o => o.ToString()).ToArray();
            // Checks the second listed item, СИЗ органов слуха, following the order asserted
            // below.
            measures.SetItemChecked(1, true);
            Find<ComboBox>(f, "periodicity").Text = "Ежегодно";
            Find<ComboBox>(f, "responsible").Text = "Мастер участка";
            Find<Button>(f, "apply").PerformClick();
            // Waits until the form is enabled again and the confirmation was answered before
            // closing it.
            PumpUntil(() => f.Enabled && texts.Count > 0);
            Find<Button>(f, "close").PerformClick();
        });
        var menu = tree.ContextMenuStrip;
        // The context menu is shown so its item can be clicked as a user would.
        menu.Show(tree, System.Drawing.Point.Empty);
        menu.Items["measureParametersBatchAssignMenuItem"].PerformClick();
        PumpUntil(() => !System.Windows.Forms.Application.OpenForms.OfType<MeasureParametersBatchAssignForm>().Any());
        messages.Stop();

        Assert.Equal(new[]
        {
            "Перерывы (периодичность: —; ответственные: —)",
            "СИЗ органов слуха (периодичность: —; ответственные: —)"
        }, listed);
        // The number in parentheses counts the checked measures, not the workplaces they appear
        // on.
        Assert.Equal("Задать непустые параметры для выбранных мероприятий (1)?", texts.Single());
        var stored = provider.GetRequiredService<ISearchableRepository<Company>>().GetAll().Single(o => o.Id == company.Id)
            .Departments.SelectMany(o => o.Workplaces).SelectMany(o => o.Dangers).SelectMany(o => o.Measures).ToArray();
        // Measure 1 sits on three workplaces (Токарь, Слесарь and Сварщик), and each copy gets the
        // new values. Measure 2 on Слесарь stays unset.
        Assert.Equal(
            new[] { ("Ежегодно", "Мастер участка"), ("Ежегодно", "Мастер участка"), ("Ежегодно", "Мастер участка") },
            stored.Where(o => o.Id == 1).Select(o => (o.Periodicity, o.Responsible)));
        Assert.Equal((null, null), stored.Where(o => o.Id == 2).Select(o => (o.Periodicity, o.Responsible)).Single());
    });
}

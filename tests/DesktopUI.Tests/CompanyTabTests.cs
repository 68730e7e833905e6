/*
 * Tests the organisations tab of the main window end to end, over a real service provider and its
 * repositories. Open saves dangers and two companies through the repositories, builds the main
 * form the way the program does, waits for the start-up load and switches to the tab. Each test
 * then acts through controls, context-menu items, reflection-invoked handlers and simulated
 * keyboard messages, and checks what the repositories hold afterwards. A timer answers message
 * boxes and records their texts into a list the test owns. Save presses the save button and waits
 * for a new recorded text, so any message shown lands in that list and can be asserted on.
 */
using System.Reflection;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.Application.Interfaces;
using RiskManagement.Application.Interfaces.Enums;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Dialogs;
using RiskManagement.DesktopUI.Dialogs.Directories;
using RiskManagement.DesktopUI.Dialogs.Tools;
using RiskManagement.DesktopUI.Dialogs.Tools.Company;
using RiskManagement.DesktopUI.Hooks;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using RiskManagement.Reporting.Interfaces;
using Xunit;
using static DesktopUI.Tests.MainFormTests;

namespace DesktopUI.Tests;

/// <summary> Вкладка «Организации»: каждая работа окна на настоящей базе, как её делает пользователь. </summary>
public class CompanyTabTests
{
    /// <summary>
    /// Reaches non-public instance members by reflection: protected handlers such as OnKeyDown,
    /// OnMouseUp and OnLeave, the form's private errorProvider field and the message box's private
    /// text field.
    /// </summary>
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Окно, как его строит Main, над базой: опасности «Шум» (с данными справочников), «Пыль» (в профстандарте 01.001) и
    /// архивная «Старая», «Вибрация» (по одному элементу каждого справочника); «ООО Ромашка» (Цех 1: Токарь[Шум], Фрезеровщик[Шум без частоты, Пыль]; Цех 2: Сварщик, Маляр)
    /// и пустая «ЗАО Василёк».
    /// </summary>
    private static MainForm Open(out IServiceProvider provider, out TreeView tree)
    {
        // The same provider seeds the data, builds the form below and is handed back, so the tests
        // read stored data from the repositories the form writes to.
        var services = provider = StartServices();
        // Noise has one item in each of consequences, exposures, frequencies and measures; the
        // workplace copies built below start from it and are then changed.
        var noise = new Danger
        {
            Name = "Шум", Category = "Физические",
            Consequences = { new Consequence { Value = "Тугоухость", Factor = 2 } },
            Exposures = { new Exposure { Value = "Постоянно", Factor = 3 } },
            Frequencies = { new Frequency { Value = "Ежедневно", Factor = 1 } },
            Measures = { new Measure { Value = "Беруши" } }
        };
        // Dust carries profstandard code 01.001. When the workplace test picks that code, the
        // workplace takes this description as its name, and dust is the only danger offered.
        var dust = new Danger
        {
            Name = "Пыль", Category = "Химические",
            Consequences = { new Consequence { Value = "Травма", Factor = 5 } },
            ProfStandardCodes = { new ProfStandardCode { Value = "01.001", Description = "Токарь-универсал" } }
        };
        var dangers = services.GetRequiredService<ISearchableRepository<Danger>>();
        // The repository calls are awaited inside Task.Run and then blocked on with Wait, so their
        // continuations run on pool threads and never need the UI thread that is blocked here.
        Task.Run(async () =>
        {
            await dangers.SaveAsync(noise);
            await dangers.SaveAsync(dust);
            // The archived danger is used only to check that the workplace danger selector
            // suggests nothing for it.
            await dangers.SaveAsync(new Danger { Name = "Старая", Category = "Прочие", IsArchived = true });
            // Vibration has exactly one item in six directory lists. The workplace-danger test
            // adds each of these items to the turner's noise, one list at a time, using a short
            // prefix.
            await dangers.SaveAsync(new Danger
            {
                Name = "Вибрация", Category = "Физические",
                DangerFactors = { new DangerFactor { Value = "Дрожание" } }, DangerSources = { new DangerSource { Value = "Станок" } },
                EstimateObjects = { new EstimateObject { Value = "Руки" } }, Exposures = { new Exposure { Value = "Периодически", Factor = 2 } },
                Frequencies = { new Frequency { Value = "Еженедельно", Factor = 0.5 } }, Measures = { new Measure { Value = "Перчатки" } }
            });
            // Both dangers are re-read after saving, so the wrappers mapped below start from what
            // the repository returns.
            noise = await dangers.GetAsync(noise.Id);
            dust = await dangers.GetAsync(dust.Id);
        }).Wait();

        var mapper = services.GetRequiredService<IMapper>();
        // Maps a danger to a workplace wrapper and lets the caller change the wrapper before it is
        // attached. This is how two workplaces can hold different variants of the same danger.
        DangerWrapper Wrap(Danger danger, Action<DangerWrapper> change = null)
        {
            var wrapper = mapper.Map<DangerWrapper>(danger);
            change?.Invoke(wrapper);
            return wrapper;
        }

        // Milling gets noise without frequencies and dust with an exposure and a frequency
        // borrowed from noise. In the estimate test, the noise row is marked only in the turner
        // column, not the milling one.
        var milling = new Workplace { Name = "Фрезеровщик", Code = "02", EmployeeCount = 2 };
        milling.Dangers.Add(Wrap(noise, o =>
        {
            o.Frequencies.Clear();
            // Later, the measure dialog offers exactly this periodicity and this responsible
            // person as its choices.
            o.Measures[0].Periodicity = "Ежеквартально";
            o.Measures[0].Responsible = "Механик";
        }));
        milling.Dangers.Add(Wrap(dust, o =>
        {
            o.Exposures.Add(mapper.Map<ExposureWrapper>(noise.Exposures[0]));
            o.Frequencies.Add(mapper.Map<FrequencyWrapper>(noise.Frequencies[0]));
        }));
        // The first department holds the turner and milling workplaces with dangers. The second
        // department's two workplaces have no dangers at all.
        var company = new Company { Name = "ООО Ромашка", ShortName = "РМШ" };
        company.Departments.Add(new Department
        {
            Name = "Цех 1",
            Workplaces = { new Workplace { Name = "Токарь", Code = "01", EmployeeCount = 3, Dangers = { Wrap(noise) } }, milling }
        });
        company.Departments.Add(new Department
        {
            Name = "Цех 2",
            Workplaces = { new Workplace { Name = "Сварщик", Code = "03", EmployeeCount = 1 }, new Workplace { Name = "Маляр", Code = "04", EmployeeCount = 1 } }
        });
        var companies = services.GetRequiredService<ISearchableRepository<Company>>();
        Task.Run(async () =>
        {
            await companies.SaveAsync(company);
            // The second company has no departments, so estimating it reports that danger data is
            // missing.
            await companies.SaveAsync(new Company { Name = "ЗАО Василёк", ShortName = "ВСЛ" });
        }).Wait();

        // Builds the form through the program's own factory, so its wiring is the application's.
        var form = Program.CreateMainForm(provider);
        form.Show();
        var companyTree = tree = Find<TreeView>(form, "companyTree");
        // The tree and the enabled tab control both depend on the start-up load. Until both are
        // ready, node lookups would find an empty tree.
        PumpUntil(() => companyTree.Nodes.Count > 0 && Find<TabControl>(form, "tab").Enabled);
        // Switches to the second tab, which holds the company tree, the panels and the buttons
        // used below.
        Find<TabControl>(form, "tab").SelectedIndex = 1;
        // Empties the copy-paste buffer, so every paste entry starts disabled, as the context-menu
        // test expects.
        form.CopyPasteBuffer.Clear();
        return form;
    }

    /// <summary>
    /// Walks down from the root by exact node texts. Single throws when a level has no match or
    /// several, so a wrong path fails at once; an empty path returns null.
    /// </summary>
    private static TreeNode Node(TreeView tree, params string[] path)
    {
        var nodes = tree.Nodes;
        TreeNode node = null;
        foreach (var text in path)
        {
            node = nodes.Cast<TreeNode>().Single(o => o.Text == text);
            nodes = node.Nodes;
        }

        return node;
    }

    /// <summary>
    /// Selecting the node is what makes its panel appear. The node is returned so callers can read
    /// its Tag.
    /// </summary>
    private static TreeNode Select(TreeView tree, params string[] path) => tree.SelectedNode = Node(tree, path);

    /// <summary>
    /// Reads from the repository, not from the form, so assertions see what was saved. Returns null
    /// when no company has that name and throws if several do.
    /// </summary>
    private static Company Stored(IServiceProvider provider, string name) =>
        provider.GetRequiredService<ISearchableRepository<Company>>().GetAll().SingleOrDefault(o => o.Name == name);

    /// <summary>
    /// Flattens every workplace of every stored company. Tests use it to find a workplace by id
    /// without knowing its department.
    /// </summary>
    private static IEnumerable<Workplace> Workplaces(IServiceProvider provider) =>
        provider.GetRequiredService<ISearchableRepository<Company>>().GetAll().SelectMany(o => o.Departments).SelectMany(o => o.Workplaces);

    /// <summary> Ввод в поле, как при уходе фокуса из него (привязка пишет значение). </summary>
    private static void Type(Form form, string name, string text)
    {
        // Assumes the box has at least one data binding; index 0 throws otherwise.
        var box = Find<TextBox>(form, name);
        box.Text = text;
        // Setting Text alone does not reach the bound object. WriteValue pushes it, as leaving the
        // box would.
        box.DataBindings[0].WriteValue();
    }

    /// <summary>
    /// Invokes a protected handler such as OnKeyDown or OnKeyUp directly. This raises the control's
    /// key event without any real input.
    /// </summary>
    private static void Key(Control control, string method, Keys key) =>
        typeof(Control).GetMethod(method, Private)!.Invoke(control, new object[] { new KeyEventArgs(key) });

    /// <summary> Пункт контекстного меню узла: меню открывается, пункт должен быть доступен и нажимается. </summary>
    private static void Menu(TreeView tree, TreeNode node, string item)
    {
        // The node is selected first, because the items offered depend on the selected node.
        tree.SelectedNode = node;
        var menu = tree.ContextMenuStrip;
        // Availability is read only after the menu is shown, because each item's state is set for
        // the selected node as the menu opens.
        menu.Show(tree, System.Drawing.Point.Empty);
        var menuItem = menu.Items[item + "MenuItem"];
        // The message carries the item's name, so a failure shows which item was hidden or
        // disabled.
        Assert.True(menuItem.Available && menuItem.Enabled, item);
        // The menu closes before the click, so the action runs with no menu open over any dialog
        // it shows.
        menu.Close();
        menuItem.PerformClick();
    }

    /// <summary> Отвечает на каждое сообщение первой из кнопок answers, что в нём есть; тексты - в список. </summary>
    private static System.Windows.Forms.Timer Answer(List<string> texts, params string[] answers)
    {
        // Finds the runtime's internal message box form and its private text field by name. If
        // either lookup returns null, the chained call throws at once.
        var field = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)!.GetField("msgbox_text", Private)!;
        // A Windows Forms timer raises Tick on the UI thread. It can therefore handle a modal box
        // while the code that opened it waits inside the modal loop.
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            // ToArray takes a snapshot first, because clicking a button closes the box and changes
            // OpenForms during the loop.
            foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(o => o.GetType().Name == "MessageBoxForm" && o.Visible).ToArray())
            {
                texts.Add((string)field.GetValue(box));
                // Clicks the first button, in the box's control order, whose text is one of the
                // answers. With "Yes" and "OK", a question is confirmed and a notice is dismissed.
                // First throws if no button matches.
                box.Controls.OfType<Button>().First(o => answers.Contains(o.Text)).PerformClick();
            }
        };
        // The caller disposes the returned timer, normally with using, to stop answering boxes.
        timer.Start();
        return timer;
    }

    /// <summary> Сохранение кнопкой «Сохранить» до сообщения «Готово». </summary>
    private static void Save(Form form, List<string> texts)
    {
        // The count taken before the click lets the wait tell the message that comes after saving
        // from older ones.
        var count = texts.Count;
        Find<Button>(form, "save").PerformClick();
        try
        {
            // The save is finished once a new message has been recorded, save has turned disabled
            // and the tab control is enabled again.
            PumpUntil(() => texts.Count > count && !Find<Button>(form, "save").Enabled && Find<TabControl>(form, "tab").Enabled);
        }
        catch (Exception)
        {
            // Any failure of the wait is rethrown with every recorded message joined by " | ", so
            // the report shows what the application said instead.
            throw new Exception("не сохранено: " + string.Join(" | ", texts));
        }
        // The last message must be the success notice; a validation or error message fails the
        // test here.
        Assert.Equal("Готово", texts.Last());
    }

    /// <summary>
    /// These X11 entry points are used only by ActivateAsWindowManager, below.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libX11")]
    private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

    [System.Runtime.InteropServices.DllImport("libX11")]
    private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int count);

    [System.Runtime.InteropServices.DllImport("libX11")]
    private static extern int XFlush(IntPtr display);

    /// <summary>
    /// Делает окно активным так, как это делает оконный менеджер (под Xvfb его нет): пишет окно в свойство
    /// _NET_ACTIVE_WINDOW корневого окна X; Mono узнаёт об этом из PropertyNotify, и Form.ActiveForm становится этим окном.
    /// </summary>
    private static void ActivateAsWindowManager(Form form)
    {
        // The Windows Forms X11 backend keeps its display connection and root window in static
        // fields, which are read here by reflection.
        var x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11")!;
        IntPtr Field(string name) => (IntPtr)x11.GetField(name, BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);
        // Maps the form's handle to the backend's window object, to get the outer X window that a
        // window manager would see.
        var hwnd = typeof(Form).Assembly.GetType("System.Windows.Forms.Hwnd")!.GetMethod("ObjectFromHandle")!.Invoke(null, new object[] { form.Handle });
        var window = (IntPtr)hwnd.GetType().GetProperty("WholeWindow", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(hwnd);
        // Writes the window into the root window's property as one 32-bit value, interning the
        // property name if needed.
        XChangeProperty(Field("DisplayHandle"), Field("RootWindow"), XInternAtom(Field("DisplayHandle"), "_NET_ACTIVE_WINDOW", false), (IntPtr)33, 32, 0, ref window, 1);
        // Flushes the request to the server at once, so the notification can arrive while the
        // caller pumps messages.
        XFlush(Field("DisplayHandle"));
    }

    /// <summary>
    /// Handles the batch-paste buffer dialog: it ticks every entry and confirms, so every matching
    /// copied item is pasted.
    /// </summary>
    private static void CheckAllAndOk(BufferForm buffer)
    {
        Find<CheckBox>(buffer, "checkAll").Checked = true;
        Find<Button>(buffer, "okButton").PerformClick();
    }

    /// <summary>
    /// Covers sorting, icons per level, the panel shown for each level, and search on Enter.
    /// </summary>
    [Fact]
    public void Tree_IsBuiltWithIcons_SearchFiltersOnEnter_SelectionShowsPanels() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var company = Node(tree, "ООО Ромашка");
        var department = Node(tree, "ООО Ромашка", "Цех 1");
        var workplace = Node(tree, "ООО Ромашка", "Цех 1", "Фрезеровщик");
        var danger = Node(tree, "ООО Ромашка", "Цех 1", "Фрезеровщик", "Пыль");

        // Companies appear sorted by name, not in the order they were saved.
        Assert.Equal(new[] { "ЗАО Василёк", "ООО Ромашка" }, tree.Nodes.Cast<TreeNode>().Select(o => o.Text));
        // Milling received noise before dust, yet its dangers are listed alphabetically.
        Assert.Equal(new[] { "Пыль", "Шум" }, workplace.Nodes.Cast<TreeNode>().Select(o => o.Text));
        // The image index follows the node's depth: 0 for a company, up to 3 for a danger.
        Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { company, department, workplace, danger }.Select(o => o.ImageIndex));

        foreach (var (node, panel, field, text) in new[]
                 {
                     (company, "companyPanel", "companyShortName", "РМШ"), (department, "departmentPanel", "departmentName", "Цех 1"),
                     (workplace, "workplacePanel", "workplaceCode", "02"), (danger, "workplaceDangerPanel", "workplaceDangerName", "Пыль")
                 })
        {
            tree.SelectedNode = node;
            // Exactly one panel of the right pane is visible, and it is the one for the selected
            // node's level. The field that follows shows that node's own data.
            Assert.Equal(new[] { panel }, Find<SplitContainer>(form, "companiesSplitContainer").Panel2.Controls.OfType<Panel>().Where(o => o.Visible).Select(o => o.Name));
            Assert.Equal(text, Find<TextBox>(form, field).Text);
        }

        var search = Find<TextBox>(form, "companySearch");
        // The short-name query and the partial full-name query each leave only their own company,
        // so search matches both fields.
        search.Text = "ВСЛ";
        Key(search, "OnKeyDown", Keys.Enter);
        Assert.Equal(new[] { "ЗАО Василёк" }, tree.Nodes.Cast<TreeNode>().Select(o => o.Text));
        search.Text = "Ромаш";
        Key(search, "OnKeyDown", Keys.Enter);
        Assert.Equal(new[] { "ООО Ромашка" }, tree.Nodes.Cast<TreeNode>().Select(o => o.Text));
    });

    /// <summary>
    /// Covers creating a company, validation, saving, cancelling edits and deleting after
    /// confirmation.
    /// </summary>
    [Fact]
    public void Company_CreatedEditedValidatedSaved_CancelDropsChanges_DeletedAfterConfirmation() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var texts = new List<string>();
        // For the rest of the test, the delete question is confirmed with Yes and notices are
        // dismissed with OK.
        using var answers = Answer(texts, "Yes", "OK");

        Find<Button>(form, "createCompany").PerformClick();
        Assert.Equal("Новая организация", Find<TextBox>(form, "companyName").Text);
        var requisites = new[]
        {
            "companyName", "companyShortName", "companyInn", "companyOkpo", "companyOkogu", "companyOkved", "companyOkato", "companyAddress",
            "companyPhysicalAddress", "companyEmail", "companyChiefPosition", "companyChiefName", "companyNote"
        };
        // Each requisite gets a value built from its own field name, so two fields bound the wrong
        // way round would show up in the comparison below.
        foreach (var name in requisites)
            Type(form, name, name == "companyName" ? "ООО Лютик" : name + " Лютика");

        // A short name made only of a space counts as empty. Save then flags only the short-name
        // box and stores nothing.
        Type(form, "companyShortName", " ");
        Find<Button>(form, "save").PerformClick();
        // The form's error provider is private, so it is read by reflection to find which box got
        // the message.
        var errors = (ErrorProvider)typeof(MainForm).GetField("errorProvider", Private)!.GetValue(form);
        Assert.Equal(("Необходимо задать значение", ""), (errors.GetError(Find<TextBox>(form, "companyShortName")), errors.GetError(Find<TextBox>(form, "companyName"))));
        Assert.Null(Stored(provider, "ООО Лютик"));

        Type(form, "companyShortName", "ЛТК");
        // после сохранения подсказки наполняются заново, в потоке UI
        var changedOffTheUiThread = new List<bool>();
        // Records, for each change of either suggestion list, whether it happened on another
        // thread; InvokeRequired is true only off the UI thread.
        Find<TextBox>(form, "companySearch").AutoCompleteCustomSource.CollectionChanged += (_, _) => changedOffTheUiThread.Add(form.InvokeRequired);
        Find<SimpleAutocompleteTextBox>(form, "workplaceDangerSelector").AutocompleteItems.CollectionChanged += (_, _) => changedOffTheUiThread.Add(form.InvokeRequired);
        Save(form, texts);
        // Distinct must give exactly { false }: the lists did change, and none of the changes ran
        // off the UI thread.
        Assert.Equal(new[] { false }, changedOffTheUiThread.Distinct());
        var stored = Stored(provider, "ООО Лютик");
        // Skip(2) leaves out the name and short name, whose values were replaced above.
        Assert.Equal(
            new[] { "ООО Лютик", "ЛТК" }.Concat(requisites.Skip(2).Select(o => o + " Лютика")),
            new[] { stored.Name, stored.ShortName, stored.Inn, stored.Okpo, stored.Okogu, stored.Okved, stored.Okato, stored.Address, stored.PhysicalAddress, stored.Email, stored.ChiefPosition, stored.ChiefName, stored.Note });
        // After saving, the new company stays selected and the tree holds three companies.
        Assert.Equal((stored.Id, 3), (((Company)tree.SelectedNode.Tag).Id, tree.Nodes.Count));

        // The note is edited but not saved. Cancel discards it, save turns disabled, and the form
        // and the repository keep the saved note.
        Type(form, "companyNote", "черновик");
        Assert.True(Find<Button>(form, "cancel").Enabled);
        Find<Button>(form, "cancel").PerformClick();
        Assert.False(Find<Button>(form, "save").Enabled);
        Select(tree, "ООО Лютик");
        Assert.Equal("companyNote Лютика", Find<TextBox>(form, "companyNote").Text);
        Assert.Equal("companyNote Лютика", Stored(provider, "ООО Лютик").Note);

        // Earlier messages are cleared, so the delete confirmation must be the only text recorded.
        texts.Clear();
        Menu(tree, Node(tree, "ООО Лютик"), "deleteCompany");
        // Deletion completes asynchronously, so the test waits until the tree is back to two
        // companies.
        PumpUntil(() => tree.Nodes.Count == 2);
        Assert.Equal("Данные об организации будут удалены без возможности восстановления. Продолжить?", texts.Single());
        Assert.Null(Stored(provider, "ООО Лютик"));
    });

    /// <summary>
    /// Covers adding and editing a department, single and batch paste, and deleting a department
    /// with its workplaces.
    /// </summary>
    [Fact]
    public void Department_AddedEdited_CopiedPastedOnceAndSeveral_DeletedWithWorkplaces() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var texts = new List<string>();
        using var answers = Answer(texts, "Yes", "OK");

        // The department is added to the empty company, so afterwards it holds exactly one
        // department.
        Select(tree, "ЗАО Василёк");
        Find<Button>(form, "addDepartment").PerformClick();
        Assert.Equal("Новое подразделение", Find<TextBox>(form, "departmentName").Text);
        Type(form, "departmentName", "Склад");
        Type(form, "departmentAddress", "ул. Садовая, 1");
        Type(form, "departmentNote", "временно");
        Save(form, texts);
        var stored = Stored(provider, "ЗАО Василёк").Departments.Single();
        Assert.Equal(("Склад", "ул. Садовая, 1", "временно"), (stored.Name, stored.Address, stored.Note));

        // The copy goes back into its own company, which already has that name, so the copy is
        // named "Цех 1 (2)".
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 1"), "copyDepartment");
        Menu(tree, Node(tree, "ООО Ромашка"), "pasteDepartment");
        Assert.Equal("Цех 1 (2)", Find<TextBox>(form, "departmentName").Text);
        Save(form, texts);
        var original = Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 1");
        var copy = Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 1 (2)");
        Assert.Equal(original.Workplaces.Select(o => o.Name).OrderBy(o => o), copy.Workplaces.Select(o => o.Name).OrderBy(o => o));
        // The pasted workplaces get new ids, so no workplace is shared between the original and
        // the copy.
        Assert.Empty(copy.Workplaces.Select(o => o.Id).Intersect(original.Workplaces.Select(o => o.Id)));
        Assert.NotEqual(original.Id, copy.Id);

        Menu(tree, Node(tree, "ООО Ромашка", "Цех 2"), "copyDepartment");
        // The buffer now holds the first and second departments. Pasting both into the other
        // company gives its names no suffix, because none of them clash there.
        using (Dialogs.OnForm<BufferForm>(CheckAllAndOk))
        {
            Menu(tree, Node(tree, "ЗАО Василёк"), "pasteBatchDepartment");
        }
        Save(form, texts);
        Assert.Equal(new[] { "Склад", "Цех 1", "Цех 2" }, Stored(provider, "ЗАО Василёк").Departments.Select(o => o.Name).OrderBy(o => o));

        texts.Clear();
        // The ids are taken before deleting, to check afterwards that the department's workplaces
        // were deleted with it.
        var workplaceIds = Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 1 (2)").Workplaces.Select(o => o.Id).ToArray();
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 1 (2)"), "deleteDepartment");
        // The wait is over once the company shows two departments again: the first department and
        // the second one.
        PumpUntil(() => Node(tree, "ООО Ромашка").Nodes.Count == 2);
        Assert.Equal("Данные о подразделении будут удалены без возможности восстановления. Продолжить?", texts.Single());
        Assert.DoesNotContain("Цех 1 (2)", Stored(provider, "ООО Ромашка").Departments.Select(o => o.Name));
        Assert.Empty(Workplaces(provider).Where(o => workplaceIds.Contains(o.Id)));
    });

    /// <summary>
    /// Covers adding a workplace, choosing a profstandard and dangers, copying and pasting, and
    /// deleting.
    /// </summary>
    [Fact]
    public void Workplace_AddedEdited_ProfStandardAndDangersChosen_CopiedPasted_Deleted() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var texts = new List<string>();
        using var answers = Answer(texts, "Yes", "OK");
        var dangers = Find<CheckedListBox>(form, "workplaceDangers");

        Select(tree, "ООО Ромашка", "Цех 2");
        Find<Button>(form, "addWorkplace").PerformClick();
        Assert.Equal("Новое рабочее место", Find<TextBox>(form, "workplaceName").Text);
        Type(form, "workplaceCode", "05");
        Find<NumericUpDown>(form, "workplaceEmployeeCount").Value = 250;

        var profStandard = Find<SimpleAutocompleteTextBox>(form, "workplaceProfStandardCodeSearch");
        // Picking 01.001 copies the entry's description into the name and its code into the
        // classifier field. Only dust, which carries that code, is listed, and it starts
        // unchecked.
        profStandard.SelectItem(profStandard.GetSuggestions("01.001").Single());
        Assert.Equal(("Токарь-универсал", "01.001"), (Find<TextBox>(form, "workplaceName").Text, Find<TextBox>(form, "workplaceClassifierCode").Text));
        Assert.Equal(new[] { "Пыль: Химические" }, dangers.Items.Cast<string>());
        Assert.Equal(CheckState.Unchecked, dangers.GetItemCheckState(0));
        // The classifier code is overwritten after the pick, and 7231 is what gets stored.
        Type(form, "workplaceClassifierCode", "7231");

        var selector = Find<SimpleAutocompleteTextBox>(form, "workplaceDangerSelector");
        // Archived dangers are not suggested.
        Assert.Empty(selector.GetSuggestions("Стар"));
        selector.SelectItem(selector.GetSuggestions("Шу").Single());
        // Appending noise puts a second item in the list, so checking all gives 2 and unchecking
        // all gives 0.
        Find<Button>(form, "appendWorkplaceDanger").PerformClick();
        var all = Find<CheckBox>(form, "checkWorkplaceDangers");
        all.Checked = true;
        Assert.Equal(2, dangers.CheckedItems.Count);
        all.Checked = false;
        Assert.Equal(0, dangers.CheckedItems.Count);
        dangers.SetItemChecked(dangers.Items.Cast<string>().ToList().IndexOf("Пыль: Химические"), true);
        // After one item is checked, the list's mouse-up handler is invoked as a click would do.
        // The check-all box then shows indeterminate, for one of two items checked.
        typeof(Control).GetMethod("OnMouseUp", Private)!.Invoke(dangers, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
        Assert.Equal(CheckState.Indeterminate, all.CheckState);
        Save(form, texts);

        var stored = Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 2").Workplaces.Single(o => o.Code == "05");
        // Only checked dangers are stored: dust, but not the appended noise. The count is
        // unsigned, hence 250u.
        Assert.Equal(("Токарь-универсал", "7231", 250u, "01.001"), (stored.Name, stored.ClassifierCode, stored.EmployeeCount, stored.ProfStandardCode?.Value));
        Assert.Equal(new[] { "Пыль" }, stored.Dangers.Select(o => o.Name));

        Menu(tree, Node(tree, "ООО Ромашка", "Цех 2", "Токарь-универсал"), "copyWorkplace");
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 1"), "pasteWorkplace");
        Save(form, texts);
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 1", "Токарь"), "copyWorkplace");
        // Inside the buffer dialog's scope, a department is created and saved in the empty
        // company. Batch paste then puts both copied workplaces into that department.
        using (Dialogs.OnForm<BufferForm>(CheckAllAndOk))
        {
            Menu(tree, Node(tree, "ЗАО Василёк"), "createDepartment");
            Save(form, texts);
            Menu(tree, Node(tree, "ЗАО Василёк", "Новое подразделение"), "pasteBatchWorkplace");
        }
        Save(form, texts);
        Assert.Equal(new[] { "Токарь", "Токарь-универсал" }, Stored(provider, "ЗАО Василёк").Departments.Single().Workplaces.Select(o => o.Name).OrderBy(o => o));
        var pasted = Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 1").Workplaces.Single(o => o.Name == "Токарь-универсал");
        Assert.Equal(("7231", "Пыль"), (pasted.ClassifierCode, pasted.Dangers.Single().Name));
        // The copy pasted into the first department is a new record, not the stored original.
        Assert.NotEqual(stored.Id, pasted.Id);

        texts.Clear();
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 2", "Токарь-универсал"), "deleteWorkplace");
        // The second department goes from three workplaces to two once the deletion lands.
        PumpUntil(() => Node(tree, "ООО Ромашка", "Цех 2").Nodes.Count == 2);
        Assert.Equal("Данные о рабочем месте будут удалены без возможности восстановления. Продолжить?", texts.Single());
        Assert.DoesNotContain(Workplaces(provider), o => o.Id == stored.Id);
    });

    /// <summary>
    /// Checks that edits made after switching nodes go to the record being shown and to no other.
    /// </summary>
    [Fact]
    public void EditsAfterSwitchingNodes_AreStoredOnTheRecordShownOnly() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var texts = new List<string>();
        using var answers = Answer(texts, "Yes", "OK");
        var save = Find<Button>(form, "save");

        // Showing the first department and then the second must leave the first one's address
        // null; only the second gets the edit.
        Select(tree, "ООО Ромашка", "Цех 1");
        Select(tree, "ООО Ромашка", "Цех 2");
        TypeAndLeave(Find<TextBox>(form, "departmentAddress"), "ул. Складская, 2", save);
        Save(form, texts);
        var departments = Stored(provider, "ООО Ромашка").Departments;
        Assert.Equal((null, "ул. Складская, 2"), (departments.Single(o => o.Name == "Цех 1").Address, departments.Single(o => o.Name == "Цех 2").Address));

        // рабочее место добавлено, пока было показано другое
        Select(tree, "ООО Ромашка", "Цех 2", "Сварщик");
        // The workplace is created from its department's menu while another workplace is selected.
        // The name and the arrow press must land on the new workplace, and the selected workplace
        // must keep its count of 1.
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 2"), "createWorkplace");
        TypeAndLeave(Find<TextBox>(form, "workplaceName"), "Электрик", save);
        Find<NumericUpDown>(form, "workplaceEmployeeCount").UpButton();
        Save(form, texts);
        Assert.Equal(new[] { "Маляр 1", "Сварщик 1", "Электрик 1" },
            Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 2").Workplaces.Select(o => $"{o.Name} {o.EmployeeCount}").OrderBy(o => o));
    });

    /// <summary>
    /// Checks that a count changed by the arrows, or typed after choosing a profstandard, is what
    /// gets stored.
    /// </summary>
    [Fact]
    public void EmployeeCount_ChangedByArrowsOrTypedAfterChoosingTheProfStandard_IsStored() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var texts = new List<string>();
        using var answers = Answer(texts, "Yes", "OK");
        var save = Find<Button>(form, "save");
        var count = Find<NumericUpDown>(form, "workplaceEmployeeCount");
        var id = ((Workplace)Select(tree, "ООО Ромашка", "Цех 2", "Сварщик").Tag).Id;

        // The welder was seeded with 1 employee, so two arrow presses store 3.
        count.UpButton();
        count.UpButton();
        Save(form, texts);
        Assert.Equal(3u, Workplaces(provider).Single(o => o.Id == id).EmployeeCount);

        var profStandard = Find<SimpleAutocompleteTextBox>(form, "workplaceProfStandardCodeSearch");
        profStandard.SelectItem(profStandard.GetSuggestions("01.001").Single());
        // After the profstandard pick, each typed count is saved and read back, so the pick
        // neither resets nor blocks later typing.
        foreach (var typed in new[] { "5", "6" })
        {
            TypeAndLeave(count.Controls.OfType<TextBox>().Single(), typed, save);
            Save(form, texts);
            Assert.Equal(uint.Parse(typed), Workplaces(provider).Single(o => o.Id == id).EmployeeCount);
        }
    });

    /// <summary>
    /// Covers adding, editing and removing directory items, an edit spreading across the company,
    /// copying, pasting and deleting.
    /// </summary>
    [Fact]
    public void WorkplaceDanger_ItemsAddedEditedRemoved_EditSpreadsOverCompany_CopiedPasted_Deleted() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var texts = new List<string>();
        using var answers = Answer(texts, "Yes", "OK");
        ListBox Items(string group) => Find<ListBox>(Find<DirectoryItemGroup>(form, group), "items");

        Select(tree, "ООО Ромашка", "Цех 1", "Токарь", "Шум");
        // Items are listed as value and factor: the turner's noise starts with its single seeded
        // consequence.
        Assert.Equal(new[] { "Тугоухость: 2" }, Items("workplaceDangerConsequencesInput").Items.Cast<object>().Select(o => o.ToString()));
        Button Button(string group, string name) => Find<Button>(Find<DirectoryItemGroup>(form, group), name);
        void Add(string group, string sample)
        {
            var input = Find<SimpleAutocompleteTextBox>(Find<DirectoryItemGroup>(form, group), "input");
            input.SelectItem(input.GetSuggestions(sample).Single());
        }

        // Each prefix matches the one vibration item in that list. The item is added, deleted as
        // the last entry, and added again, which exercises both buttons.
        var groups = new[]
        {
            ("workplaceDangerFactorsInput", "Дрож"), ("workplaceDangerSourcesInput", "Стан"), ("workplaceEstimationObjectsInput", "Рук"),
            ("workplaceDangerExposureInput", "Период"), ("workplaceFrequencyInput", "Еженед"), ("workplaceMeasuresInput", "Перч")
        };
        foreach (var (group, sample) in groups)
        {
            Add(group, sample);
            Items(group).SelectedIndex = Items(group).Items.Count - 1;
            Button(group, "deleteButton").PerformClick();
            Add(group, sample);
        }
        Add("workplaceDangerConsequencesInput", "Трав");
        Items("workplaceDangerConsequencesInput").SelectedIndex = 0;
        // Changes the factor of the first consequence to 4 through the edit dialog.
        using (Dialogs.OnForm<FactorDirectoryItemForm>(factor =>
               {
                   Find<NumericUpDown>(factor, "factorInput").Value = 4;
                   Find<Button>(factor, "okButton").PerformClick();
               }))
        {
            Button("workplaceDangerConsequencesInput", "editButton").PerformClick();
        }
        Save(form, texts);
        var consequences = Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 1").Workplaces.SelectMany(o => o.Dangers).Where(o => o.Name == "Шум")
            .Select(o => o.Consequences.First().ToString());
        // Both noise entries in the first department, the turner's and the milling one, now hold
        // the factor 4, so the edit spread beyond the workplace it was made on.
        Assert.Equal(new[] { "Тугоухость: 4", "Тугоухость: 4" }, consequences);

        Select(tree, "ООО Ромашка", "Цех 1", "Токарь", "Шум");
        Items("workplaceDangerConsequencesInput").SelectedIndex = 0;
        Button("workplaceDangerConsequencesInput", "deleteButton").PerformClick();
        // Deleting the first consequence leaves only the one added from dust, "Травма: 5".
        Assert.Equal(new[] { "Травма: 5" }, Items("workplaceDangerConsequencesInput").Items.Cast<object>().Select(o => o.ToString()));

        string[] offered = null;
        Items("workplaceMeasuresInput").SelectedIndex = 0;
        using (Dialogs.OnForm<MeasureForm>(measure =>
               {
                   offered = Find<ComboBox>(measure, "periodicityComboBox").Items.Cast<string>().Concat(Find<ComboBox>(measure, "responsibleComboBox").Items.Cast<string>()).ToArray();
                   Find<ComboBox>(measure, "periodicityComboBox").Text = "Ежемесячно";
                   Find<ComboBox>(measure, "responsibleComboBox").Text = "Мастер";
                   Find<Button>(measure, "okButton").PerformClick();
               }))
        {
            Find<Button>(Find<DirectoryItemGroup>(form, "workplaceMeasuresInput"), "editButton").PerformClick();
        }
        // The measure dialog offers exactly the periodicity and responsible person set on the
        // milling noise in Open.
        Assert.Equal(new[] { "Ежеквартально", "Механик" }, offered);
        Save(form, texts);

        var workplaces = Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 1").Workplaces;
        var turner = workplaces.Single(o => o.Name == "Токарь").Dangers.Single();
        Assert.Equal("Травма", turner.Consequences.Single().Value);
        // The stored turner noise holds each added vibration item. The new exposure and frequency
        // come last, and the new measure follows the seeded one.
        Assert.Equal(new[] { "Дрожание", "Станок", "Руки", "Периодически: 2", "Еженедельно: 0.5", "Беруши, Перчатки" },
            new object[] { turner.DangerFactors.Single(), turner.DangerSources.Single(), turner.EstimateObjects.Single(), turner.Exposures.Last(), turner.Frequencies.Last(), string.Join(", ", turner.Measures) }
                .Select(o => o.ToString()));
        // The measure edit, made on the turner, reached the first measure of every noise entry in
        // the department.
        foreach (var measure in workplaces.SelectMany(o => o.Dangers).Where(o => o.Name == "Шум").Select(o => o.Measures.First()))
            Assert.Equal(("Беруши", "Ежемесячно", "Мастер"), (measure.Value, measure.Periodicity, measure.Responsible));

        Menu(tree, Node(tree, "ООО Ромашка", "Цех 1", "Токарь", "Шум"), "copyWorkplaceDanger");
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 2", "Сварщик"), "pasteWorkplaceDanger");
        // Single paste asks first, naming both the danger and the target workplace.
        Assert.Contains("Создать копию опасности \"Шум\" для рабочего места \"Сварщик\"?", texts);
        Save(form, texts);
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 1", "Фрезеровщик", "Пыль"), "copyWorkplaceDanger");
        // The buffer now holds both the noise and the dust copies, so batch paste gives the
        // painter both dangers.
        using (Dialogs.OnForm<BufferForm>(CheckAllAndOk))
        {
            Menu(tree, Node(tree, "ООО Ромашка", "Цех 2", "Маляр"), "pasteBatchWorkplaceDanger");
        }
        Save(form, texts);
        var shop2 = Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 2").Workplaces;
        // The welder's pasted noise carries the edited consequence list, with only "Травма" left.
        Assert.Equal("Травма", shop2.Single(o => o.Name == "Сварщик").Dangers.Single().Consequences.Single().Value);
        Assert.Equal(new[] { "Пыль", "Шум" }, shop2.Single(o => o.Name == "Маляр").Dangers.Select(o => o.Name).OrderBy(o => o));

        texts.Clear();
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 2", "Маляр", "Шум"), "deleteWorkplaceDanger");
        // Deleting is stored at once: the painter keeps dust alone, and nothing remains to save.
        PumpUntil(() => Node(tree, "ООО Ромашка", "Цех 2", "Маляр").Nodes.Count == 1);
        Assert.Equal(new[] { "Пыль" }, Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 2").Workplaces.Single(o => o.Name == "Маляр").Dangers.Select(o => o.Name));
        Assert.False(Find<Button>(form, "save").Enabled);
    });

    /// <summary>
    /// Covers adding employees with Enter, cancelling with Escape, managing commissions, and OK
    /// saving while Cancel discards.
    /// </summary>
    [Fact]
    public void Commissions_EmployeesAddedByEnterOrCancelledByEscape_CommissionsManaged_OkSaves_CancelDrops() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var texts = new List<string>();
        using var answers = Answer(texts, "Yes", "OK");

        void AddEmployee(CommissionManager manager, string name, string post, Keys key)
        {
            // OK is read after the name is typed but before the post, and it must still be
            // disabled then.
            var okWasEnabled = true;
            using var filler = Dialogs.OnForm<EmployeeForm>(employee =>
            {
                Find<TextBox>(employee, "name").Text = name;
                okWasEnabled = Find<Button>(employee, "ok").Enabled;
                Find<TextBox>(employee, "post").Text = post;
                // The key goes to the post box's key-up handler: Enter adds the employee, and
                // Escape drops the dialog without adding.
                Key(Find<TextBox>(employee, "post"), "OnKeyUp", key);
            });
            Find<Button>(manager, "createEmployee").PerformClick();
            Assert.False(okWasEnabled);
        }

        Select(tree, "ООО Ромашка");
        using (Dialogs.OnForm<CommissionManager>(manager =>
               {
                   var employees = Find<ListBox>(manager, "availableEmployees");
                   var members = Find<ListBox>(manager, "commissionMembers");
                   AddEmployee(manager, "Иванов И.И.", "Директор", Keys.Enter);
                   AddEmployee(manager, "Лишний Л.Л.", "Стажёр", Keys.Escape);
                   AddEmployee(manager, "Петров П.П.", "Инженер", Keys.Enter);
                   AddEmployee(manager, "Сидоров С.С.", "Мастер", Keys.Enter);
                   // Three employees exist, because the one closed with Escape was not added.
                   Assert.Equal(3, employees.Items.Count);

                   void Create(string name)
                   {
                       Find<Button>(manager, "createCommission").PerformClick();
                       Find<TextBox>(manager, "commissionName").Text = name;
                       // The leave handler is invoked so the typed commission name is taken in, as
                       // it would be when focus moves away.
                       typeof(Control).GetMethod("OnLeave", Private)!.Invoke(Find<TextBox>(manager, "commissionName"), new object[] { EventArgs.Empty });
                   }

                   Create("Комиссия по охране труда");
                   // Employee 0 becomes chairman and employees 1 and 2 become members. Traced:
                   // members [1, 2] become [2, 1] after up, [1, 2] after down, [2] after removal
                   // and [2, 1] after the add, which is the stored order.
                   foreach (var (index, button) in new[] { (0, "setCommissionChairman"), (1, "addCommissionMember"), (2, "addCommissionMember") })
                   {
                       employees.SelectedIndex = index;
                       Find<Button>(manager, button).PerformClick();
                   }
                   members.SelectedIndex = 1;
                   Find<Button>(manager, "moveCommissionMemberUp").PerformClick();
                   Assert.Equal("Сидоров С.С. (Мастер)", members.Items[0].ToString());
                   members.SelectedIndex = 0;
                   Find<Button>(manager, "moveCommissionMemberDown").PerformClick();
                   members.SelectedIndex = 0;
                   Find<Button>(manager, "removeCommissionMember").PerformClick();
                   employees.SelectedIndex = 1;
                   Find<Button>(manager, "addCommissionMember").PerformClick();

                   Create("Новая комиссия");
                   // участник действующей комиссии входит и в новую, но один раз
                   var add = Find<Button>(manager, "addCommissionMember");
                   employees.SelectedIndex = 1;
                   Assert.True(add.Enabled);
                   add.PerformClick();
                   employees.SelectedIndex = 0;
                   // Selecting another employee and then the same one again refreshes the button,
                   // which now stays disabled: a person joins a commission only once.
                   employees.SelectedIndex = 1;
                   Assert.False(add.Enabled);
                   employees.SelectedIndex = 2;
                   Find<Button>(manager, "setCommissionChairman").PerformClick();
                   Find<Button>(manager, "markCommissionActive").PerformClick();
                   Find<Button>(manager, "ok").PerformClick();
               }))
        {
            Find<Button>(form, "manageCommissions").PerformClick();
        }
        Save(form, texts);

        var stored = Stored(provider, "ООО Ромашка");
        Assert.Equal(new[] { "Иванов И.И. (Директор)", "Петров П.П. (Инженер)", "Сидоров С.С. (Мастер)" }, stored.Employees.Select(o => o.ToString()).OrderBy(o => o));
        var first = stored.Commissions.OrderBy(o => o.Id).First();
        Assert.Equal(("Комиссия по охране труда", false, "Иванов И.И."), (first.Name, first.Active, first.Chairman?.Name));
        Assert.Equal(new[] { "Сидоров С.С.", "Петров П.П." }, first.OrderedMembers.Select(o => o.Employee.Name));
        Assert.Equal(("Новая комиссия", true), (stored.Commissions.OrderBy(o => o.Id).Last().Name, stored.Commissions.OrderBy(o => o.Id).Last().Active));

        // отметить активной - изменение: OK доступна, сохраняется
        var okEnabled = false;
        using (Dialogs.OnForm<CommissionManager>(manager =>
               {
                   Find<ListBox>(manager, "commissions").SelectedIndex = 0;
                   Find<Button>(manager, "markCommissionActive").PerformClick();
                   okEnabled = Find<Button>(manager, "ok").Enabled;
                   // Setting DialogResult closes the dialog as OK without clicking the button.
                   manager.DialogResult = DialogResult.OK;
               }))
        {
            Find<Button>(form, "manageCommissions").PerformClick();
        }
        Assert.True(okEnabled);
        Save(form, texts);
        Assert.True(Stored(provider, "ООО Ромашка").Commissions.OrderBy(o => o.Id).First().Active);

        Select(tree, "ООО Ромашка");
        // A commission created and then cancelled leaves nothing to save, and the company still
        // has two commissions.
        using (Dialogs.OnForm<CommissionManager>(manager =>
               {
                   Find<Button>(manager, "createCommission").PerformClick();
                   Find<Button>(manager, "cancel").PerformClick();
               }))
        {
            Find<Button>(form, "manageCommissions").PerformClick();
        }
        Assert.False(Find<Button>(form, "save").Enabled);
        Assert.Equal(2, ((Company)Select(tree, "ООО Ромашка").Tag).Commissions.Count);
    });

    /// <summary>
    /// Covers the fatal error, skipping incomplete data on consent, grid colours and sorting, and
    /// the replacement question.
    /// </summary>
    [Fact]
    public void Estimate_FatalErrorShown_MissingDataSkippedOnConsent_GridColouredAndSorted_ReplacementAsked() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var texts = new List<string>();
        var grid = Find<DataGridView>(form, "companyDangerEstimates");

        // Only OK is answered here, for the empty company's single notice.
        using (Answer(texts, "OK"))
        {
            Select(tree, "ЗАО Василёк");
            Find<Button>(form, "estimate").PerformClick();
            PumpUntil(() => texts.Count == 1);
        }
        Assert.Equal("Отсутствуют данные об опасностях", texts.Single());
        Assert.Equal(0, grid.Rows.Count);

        using var answers = Answer(texts, "Yes", "OK");
        Select(tree, "ООО Ромашка");
        Find<Button>(form, "estimate").PerformClick();
        const string skip = "Не все данные об опасностях рабочих мест заполнены. Исключить их из расчёта и продолжить оценку?";
        // Skip(1) leaves out the first notice. With the second department still present, accepting
        // the skip ends in the missing-data notice.
        Assert.Equal(new[] { skip, "Отсутствуют данные об опасностях" }, texts.Skip(1));
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 2"), "deleteDepartment");
        PumpUntil(() => Node(tree, "ООО Ромашка").Nodes.Count == 1);
        texts.Clear();
        Select(tree, "ООО Ромашка");
        Find<Button>(form, "estimate").PerformClick();
        // Once the second department is deleted, the same skip leads to a finished estimate.
        Assert.Equal(new[] { skip, "Готово" }, texts);
        // There is one column for each workplace that has dangers, then the measures and the
        // overall estimate.
        Assert.Equal(new[] { "Токарь", "Фрезеровщик", "Меры", "Интегральная оценка риска" }, grid.Columns.Cast<DataGridViewColumn>().Select(o => o.HeaderText));
        var resolver = provider.GetRequiredService<IRiskLevelResolver>();
        // Each row holds the danger name, a V in each workplace column where it counts, the
        // measures, and the value, coloured by the resolver's level for that value. Noise counts
        // only for the turner, dust only for milling.
        Assert.Equal(
            new[] { $"Пыль||V||7.5|{resolver.Resolve(7.5).Color}", $"Шум|V||Беруши|2|{resolver.Resolve(2).Color}" },
            grid.Rows.Cast<DataGridViewRow>().Select(o => $"{o.HeaderCell.Value}|{o.Cells[0].Value}|{o.Cells[1].Value}|{o.Cells[2].Value}|{o.Cells[3].Value}|{o.Cells[3].Style.BackColor}"));
        Save(form, texts);
        Assert.Equal(new[] { "Пыль", "Шум" }, Stored(provider, "ООО Ромашка").RiskEstimate.SharedDangerRiskEstimates.Select(o => o.DangerName).OrderBy(o => o));
        // After saving, the grid is filled from the stored estimate, with rows sorted by danger
        // name.
        Assert.Equal(new[] { "Пыль", "Шум" }, grid.Rows.Cast<DataGridViewRow>().Select(o => o.HeaderCell.Value)); // оценка, прочитанная из базы

        texts.Clear();
        Select(tree, "ООО Ромашка");
        Find<Button>(form, "estimate").PerformClick();
        // A second estimate on the same company first asks whether to replace the existing one.
        Assert.Equal("Существует ранее выполненная оценка опасностей, заменить?", texts.First());
    });

    /// <summary>
    /// Checks that the statistics dialog shows the company's three sets of chart data.
    /// </summary>
    [Fact]
    public void Statistics_ShowsTheCompanysThreeChartData() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var company = (Company)Select(tree, "ООО Ромашка").Tag;
        var factory = provider.GetRequiredService<ICompanyChartDataProviderFactory>();
        var shown = new List<string>();
        // Reads, through dynamic, each series as its name and label=value points. If Series is not
        // a sequence, the result is empty.
        string Describe(object data) => string.Join("; ", ((dynamic)data).Series is IEnumerable<object> series
            ? series.Select(s => (string)((dynamic)s).Name + ": " + string.Join(", ", ((IEnumerable<object>)((dynamic)s).Points).Select(p => $"{((dynamic)p).Label}={((dynamic)p).Value}")))
            : Array.Empty<string>());

        using (Dialogs.OnForm<CompanyChartsForm>(charts =>
               {
                   var panels = new[] { "totalDangersChart", "departmentDangersChart", "overallIndicatorsChart" }.Select(o => charts.Controls.Find(o, true).Single()).ToArray();
                   // Chart data arrives asynchronously, so the test waits until all three panels
                   // have some.
                   PumpUntil(() => panels.All(o => o.GetType().GetProperty("Data")!.GetValue(o) != null));
                   shown.Add(charts.Text);
                   shown.AddRange(panels.Select(o => Describe(o.GetType().GetProperty("Data")!.GetValue(o))));
                   using var bitmap = new System.Drawing.Bitmap(panels[0].Width, panels[0].Height);
                   panels[0].DrawToBitmap(bitmap, new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size));
                   // Records whether the first chart's bitmap holds any SteelBlue pixel, as
                   // evidence that the chart was drawn.
                   shown.Add(Enumerable.Range(0, bitmap.Width).Any(x => Enumerable.Range(0, bitmap.Height).Any(y => bitmap.GetPixel(x, y).ToArgb() == System.Drawing.Color.SteelBlue.ToArgb())).ToString());
                   charts.Close();
               }))
        {
            Find<Button>(form, "showStatistics").PerformClick();
        }

        var expected = new[] { ChartDataType.TotalDangersCount, ChartDataType.DepartmentDangersCount, ChartDataType.OverallCompanyIndicators }
            .Select(o => Describe(Task.Run(() => factory.Create(o).ProvideAsync(company)).Result));
        // The dialog title uses the company's short name. After the three descriptions comes the
        // pixel check's "True".
        Assert.Equal(new[] { "Статистика: РМШ" }.Concat(expected).Append("True"), shown);
        Assert.All(shown, o => Assert.NotEqual("", o));
    });

    /// <summary>
    /// Checks that Ctrl+C, Ctrl+V and Ctrl+Shift+V copy and paste nodes, and that Ctrl+S saves.
    /// </summary>
    [Fact]
    public void Keyboard_CtrlCCtrlVCtrlShiftVCopyAndPasteNodes_CtrlSSaves() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var texts = new List<string>();
        using var answers = Answer(texts, "Yes", "OK");
        var hook = provider.GetRequiredService<GlobalKeyboardHook>();
        void Send(int msg, int code)
        {
            var message = Message.Create(IntPtr.Zero, msg, (IntPtr)code, IntPtr.Zero);
            // Messages go straight to the hook's filter, with no window involved.
            hook.PreFilterMessage(ref message);
        }
        void Press(params int[] keys)
        {
            // Every key goes down in the given order and comes up in reverse: Ctrl, then C, down;
            // C, then Ctrl, up.
            foreach (var (msg, code) in keys.Select(o => (0x100, o)).Concat(Enumerable.Reverse(keys).Select(o => (0x101, o))))
                Send(msg, code);
        }
        void Ctrl(TreeNode node, char key)
        {
            tree.SelectedNode = node;
            Press(17, key);
        }
        void Store()
        {
            var count = texts.Count;
            // Ctrl+S is awaited only after the form has become active, since a plain test run has
            // no window manager to make it so.
            ActivateAsWindowManager(form);
            PumpUntil(() => Form.ActiveForm == form);
            Ctrl(tree.SelectedNode, 'S');
            PumpUntil(() => texts.Count > count && !Find<Button>(form, "save").Enabled);
        }

        Ctrl(Node(tree, "ООО Ромашка", "Цех 2"), 'C');
        Ctrl(Node(tree, "ЗАО Василёк"), 'V');
        Store();
        Ctrl(Node(tree, "ЗАО Василёк", "Цех 2", "Сварщик"), 'C');
        Ctrl(Node(tree, "ООО Ромашка", "Цех 1"), 'V');
        Store();
        // Ctrl зажат, C нажата дважды: копируются обе опасности
        Send(0x100, 17);
        foreach (var danger in new[] { Node(tree, "ООО Ромашка", "Цех 1", "Токарь", "Шум"), Node(tree, "ООО Ромашка", "Цех 1", "Фрезеровщик", "Пыль") })
        {
            tree.SelectedNode = danger;
            Send(0x100, 'C');
            Send(0x101, 'C');
        }
        Send(0x101, 17);
        using (Dialogs.OnForm<BufferForm>(CheckAllAndOk))
        {
            tree.SelectedNode = Node(tree, "ЗАО Василёк", "Цех 2", "Маляр");
            // Ctrl+Shift+V opens the buffer dialog, whose handler pastes every entry into the
            // painter.
            Press(17, 16, 'V');
        }
        Store();

        var vasilek = Stored(provider, "ЗАО Василёк").Departments.Single();
        // The pasted department keeps its name and both workplaces. The welder pasted into the
        // other company's first department is still there.
        Assert.Equal("Цех 2: Маляр, Сварщик", $"{vasilek.Name}: {string.Join(", ", vasilek.Workplaces.Select(o => o.Name).OrderBy(o => o))}");
        Assert.Equal(new[] { "Пыль", "Шум" }, vasilek.Workplaces.Single(o => o.Name == "Маляр").Dangers.Select(o => o.Name).OrderBy(o => o));
        Assert.Contains("Сварщик", Stored(provider, "ООО Ромашка").Departments.Single(o => o.Name == "Цех 1").Workplaces.Select(o => o.Name));
    });

    /// <summary>
    /// Checks which items the context menu offers at each tree level, and that each is enabled
    /// according to what can be done.
    /// </summary>
    [Fact]
    public void ContextMenu_OffersTheNodesGroup_EachItemEnabledByItsAvailability() => UiThread.Run(_ =>
    {
        using var form = Open(out var provider, out var tree);
        var menu = tree.ContextMenuStrip;
        string Offered(TreeNode node)
        {
            tree.SelectedNode = node;
            menu.Show(tree, System.Drawing.Point.Empty);
            // «Сформировать отчеты» и «Параметры мероприятий» - работы другой задачи: здесь только их наличие
            var items = menu.Items.OfType<ToolStripMenuItem>().Where(o => o.Available)
                .Select(o => (o.Name is "createReportsMenuItem" or "measureParametersBatchAssignMenuItem" ? "" : o.Enabled ? "+" : "-") + o.Name.Replace("MenuItem", ""));
            var result = string.Join(" ", items);
            menu.Close();
            return result;
        }

        // With the buffer empty, both paste entries on a company are disabled.
        Assert.Equal("+createDepartment -pasteDepartment -pasteBatchDepartment createReports measureParametersBatchAssign +deleteCompany",
            Offered(Node(tree, "ООО Ромашка")));
        // Nothing has been copied yet, so a department offers copy, create and delete, but no
        // paste.
        Assert.Equal("+copyDepartment +createWorkplace -pasteWorkplace -pasteBatchWorkplace +deleteDepartment", Offered(Node(tree, "ООО Ромашка", "Цех 1")));
        Assert.Equal("+copyWorkplace -pasteWorkplaceDanger -pasteBatchWorkplaceDanger +deleteWorkplace", Offered(Node(tree, "ООО Ромашка", "Цех 1", "Токарь")));
        Assert.Equal("+copyWorkplaceDanger +deleteWorkplaceDanger", Offered(Node(tree, "ООО Ромашка", "Цех 1", "Токарь", "Шум")));

        Menu(tree, Node(tree, "ООО Ромашка", "Цех 1", "Токарь", "Шум"), "copyWorkplaceDanger");
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 1", "Токарь"), "copyWorkplace");
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 1"), "copyDepartment");
        Assert.StartsWith("+createDepartment +pasteDepartment +pasteBatchDepartment", Offered(Node(tree, "ЗАО Василёк")));
        // вставка (Ctrl+V) берёт последнее скопированное, вставка из буфера - все подходящие
        Assert.Equal("+copyDepartment +createWorkplace -pasteWorkplace +pasteBatchWorkplace +deleteDepartment", Offered(Node(tree, "ООО Ромашка", "Цех 2")));
        Assert.Equal("+copyWorkplace -pasteWorkplaceDanger -pasteBatchWorkplaceDanger +deleteWorkplace", Offered(Node(tree, "ООО Ромашка", "Цех 1", "Фрезеровщик")));
        // Noise, the only copied danger, is already on milling, where batch paste stays disabled;
        // it is enabled on the welder, who has no dangers.
        Assert.Equal("+copyWorkplace -pasteWorkplaceDanger +pasteBatchWorkplaceDanger +deleteWorkplace", Offered(Node(tree, "ООО Ромашка", "Цех 2", "Сварщик")));
        Menu(tree, Node(tree, "ООО Ромашка", "Цех 1", "Фрезеровщик", "Пыль"), "copyWorkplaceDanger");
        // Once dust is copied last, single danger paste on the welder becomes enabled.
        Assert.Equal("+copyWorkplace +pasteWorkplaceDanger +pasteBatchWorkplaceDanger +deleteWorkplace", Offered(Node(tree, "ООО Ромашка", "Цех 2", "Сварщик")));

        Find<Button>(form, "createCompany").PerformClick();
        // A company that was just created and not yet saved cannot be deleted from the menu.
        Assert.EndsWith("-deleteCompany", Offered(tree.SelectedNode));
    });
}

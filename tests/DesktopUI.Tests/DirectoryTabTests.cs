/*
 * Drives the main form's directories tab end to end, the way a user would. Each test calls Start
 * to seed the database through the repositories and open the real MainForm. It then works the
 * controls by setting properties, clicking buttons and calling protected handlers such as
 * OnKeyDown, OnDrawItem and OnMouseUp through reflection. It checks what was stored by re-reading
 * the repositories after Invalidate. Modal windows block the test code, so a timer that answers
 * them (AnswerAll or Dialogs.OnForm) must be started before the action that opens them; its ticks
 * then run inside the modal loop.
 */
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Dialogs.Directories;
using RiskManagement.DesktopUI.Dialogs.Tools;
using RiskManagement.DesktopUI.Hooks;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using Xunit;
using static DesktopUI.Tests.MainFormTests;

namespace DesktopUI.Tests;

/// <summary> Вкладка «Справочники»: поиск, правка опасности и ее справочников, архив, глобальный профстандарт, инструменты. </summary>
public class DirectoryTabTests
{
    /// <summary> База: «Шум» (01.001, источник «Станок», фактор «Вращение» от него и по элементу каждого справочника),
    /// «Пыль» (02.002), архивная «Шумовая нагрузка», профстандарты без опасностей 03.003 и 05.005; организация, у
    /// рабочего места которой профстандарт 01.001 и опасность «Шум». Окно собрано как в Main и загружено. </summary>
    private static MainForm Start(out IServiceProvider provider)
    {
        provider = StartServices();
        var dangers = provider.GetRequiredService<ISearchableRepository<Danger>>();
        // "Шум" gets one element in each directory list, so every editor group on the tab has an
        // existing item to show. Its factor is added only after the first save, so that it can
        // point to the stored source.
        var noise = new Danger
        {
            Name = "Шум", Category = "Физические", ProfStandardCodes = { new ProfStandardCode { Value = "01.001", Description = "Токарь" } }, DangerSources = { new DangerSource { Value = "Станок" } },
            Frequencies = { new Frequency { Value = "Ежедневно", Factor = 2 } }, Exposures = { new Exposure { Value = "Длительное", Factor = 3 } },
            Consequences = { new Consequence { Value = "Тугоухость", Factor = 4 } }, EstimateObjects = { new EstimateObject { Value = "Цех" } },
            Measures = { new Measure { Value = "Беруши", Periodicity = "Ежегодно" } }
        };
        // C# does not allow an out parameter inside a lambda, so the provider is copied into a
        // local that the seeding lambda can capture.
        var services = provider;
        // Task.Run moves the awaits off the calling thread, so their continuations never need the
        // thread that Wait is blocking.
        Task.Run(async () =>
        {
            await dangers.SaveAsync(noise);
            // Single holds here because only one danger has been saved so far. Reading it back
            // gives the stored instance, whose DangerSources entry the new factor then refers to.
            noise = dangers.GetAll().Single();
            noise.DangerFactors.Add(new DangerFactor { Value = "Вращение", DangerSources = { noise.DangerSources[0] } });
            await dangers.SaveAsync(noise);
            // "Пыль" has its own profession standard and no sources. "Шумовая нагрузка" is
            // archived, so the danger list hides it until archived items are shown.
            await dangers.SaveAsync(new Danger { Name = "Пыль", Category = "Химические", ProfStandardCodes = { new ProfStandardCode { Value = "02.002", Description = "Слесарь" } } });
            await dangers.SaveAsync(new Danger { Name = "Шумовая нагрузка", Category = "Физические", IsArchived = true });
            var profStandards = services.GetRequiredService<IExtendedDirectoryRepository<ProfStandardCode>>();
            await profStandards.SaveAsync(new ProfStandardCode { Value = "03.003", Description = "Сварщик" });
            await profStandards.SaveAsync(new ProfStandardCode { Value = "05.005", Description = "Маляр" });
            // The workplace takes the prof standard 01.001 that was stored with "Шум", and a
            // DangerWrapper mapped from the stored danger. This is the link that the unlinking
            // test expects to be removed.
            var stored = dangers.GetAll().Single(o => o.Name == "Шум");
            var workplace = new Workplace { Name = "Токарь", Code = "01", EmployeeCount = 3, ProfStandardCode = profStandards.Get(o => o.Value == "01.001") };
            workplace.Dangers.Add(services.GetRequiredService<IMapper>().Map<DangerWrapper>(stored));
            var company = new Company { Name = "ООО Ромашка", ShortName = "РМШ" };
            company.Departments.Add(new Department { Name = "Цех 1", Workplaces = { workplace } });
            await services.GetRequiredService<ISearchableRepository<Company>>().SaveAsync(company);
        }).Wait();

        // The form is not ready until the company tree has nodes and the tab control is enabled
        // again after loading. Tests that touch it earlier would see empty lists.
        var form = Program.CreateMainForm(provider);
        form.Show();
        PumpUntil(() => Find<TreeView>(form, "companyTree").Nodes.Count > 0 && Find<TabControl>(form, "tab").Enabled);
        return form;
    }

    [Fact]
    public void Find_ArchiveRestore_GlobalProfStandard() => UiThread.Run(_ =>
    {
        using var form = Start(out var provider);
        var list = Find<ListBox>(form, "dangerList");
        var search = Find<TextBox>(form, "dangerSearch");
        string[] Names() => list.Items.Cast<Danger>().Select(o => o.Name).ToArray();
        // Only unarchived dangers are listed, in this order; later steps pick dangers by these
        // indexes.
        Assert.Equal(new[] { "Пыль", "Шум" }, Names());

        // поиск: каждая из клавиш Enter, Escape, Backspace, Delete применяет введенный текст
        foreach (var (text, key, expected) in new[] { ("шу", Keys.Enter, "Шум"), ("", Keys.Escape, "Пыль,Шум"), ("ыл", Keys.Back, "Пыль"), ("", Keys.Delete, "Пыль,Шум") })
        {
            // The search text is matched ignoring case and anywhere in the name. For example, "шу"
            // keeps only "Шум" and "ыл" keeps only "Пыль", while an empty text brings both back.
            search.Text = text;
            Key(search, key);
            Assert.Equal(expected, string.Join(",", Names()));
        }

        // контекстное меню: показать архивные (серые), восстановить, архивировать, скрыть; каждое изменение сохранено
        // (сохраненное читается, когда окно снова доступно: сброс кэша во время сохранения теряет опасности)
        var texts = new List<string>();
        // The answerer is started before the first menu action, because the archive confirmation
        // is a modal message that would otherwise block the test.
        using var answers = AnswerAll(texts);
        Menu(list, "Показать архивные элементы");
        Assert.Equal(new[] { "Пыль", "Шум", "Шумовая нагрузка" }, Names());
        // With archived items shown, row 2 is "Шумовая нагрузка" and is drawn grey, while the
        // unarchived row 1 keeps a white background.
        Assert.Equal(Color.FromArgb(180, 180, 180).ToArgb(), Draw(list, 2));
        Assert.Equal(Color.White.ToArgb(), Draw(list, 1));

        // Restoring sends no message. That is why texts still holds exactly one entry, the archive
        // question, when it is checked below.
        list.SelectedIndex = 2;
        Menu(list, "Восстановить выбранные элементы");
        PumpUntil(() => Find<TabControl>(form, "tab").Enabled && !Stored(provider, "Шумовая нагрузка").IsArchived);
        // Rows 0 and 2 ("Пыль" and "Шумовая нагрузка") are archived together. The wait checks both
        // stored flags, not just the list.
        list.ClearSelected();
        list.SetSelected(0, true);
        list.SetSelected(2, true);
        Menu(list, "Архивировать выбранные элементы");
        PumpUntil(() => Find<TabControl>(form, "tab").Enabled && Stored(provider, "Пыль").IsArchived && Stored(provider, "Шумовая нагрузка").IsArchived);
        Assert.Equal("Выбранные опасности перестанут отображаться в общем перечне. Продолжить?", texts.Single());
        Menu(list, "Скрыть архивные элементы");
        Assert.Equal(new[] { "Шум" }, Names());
        // Archived items are shown again so that the archived "Пыль" stays at row 0 for the
        // failing restore below.
        Menu(list, "Показать архивные элементы");

        // сохранение не удалось: ошибка показана, в списке - сохраненное, окно снова доступно
        void Sql(string sql)
        {
            // The context from the factory is used as a DbContext so that raw SQL can run against
            // the same database the repositories use.
            using var context = (DbContext)provider.GetRequiredService<IAppDbContextFactory>().Create();
            context.Database.ExecuteSqlRaw(sql);
        }
        // This SQLite trigger aborts every UPDATE on Dangers, so the next save fails. It is
        // dropped right after the check, so later saves in the test work again.
        Sql("CREATE TRIGGER fail BEFORE UPDATE ON Dangers BEGIN SELECT RAISE(ABORT, 'fail'); END");
        list.ClearSelected();
        list.SetSelected(0, true);
        Menu(list, "Восстановить выбранные элементы");
        PumpUntil(() => Find<TabControl>(form, "tab").Enabled && texts.Count == 2);
        // After the failed restore, the error text is the second message, and row 0 is still drawn
        // grey: the list shows the stored, still archived state.
        Assert.Equal(("Произошла ошибка сохранения данных", Color.FromArgb(180, 180, 180).ToArgb()), (texts[1], Draw(list, 0)));
        Sql("DROP TRIGGER fail");

        // глобальный профстандарт: его опасности выделены; открытая опасность получает его (поле мигает), сохраняется
        var global = Find<SimpleAutocompleteTextBox>(form, "globalProfStandard");
        var drop = Find<Button>(form, "dropGlobalProfStandard");
        // Choosing a global prof standard enables its drop button, and dangers linked to it are
        // highlighted. Here row 1 ("Шум") has 01.001, and row 0 ("Пыль") does not, yet.
        global.SelectItem("01.001: Токарь");
        Assert.Equal(("01.001", true), (form.GlobalProfStandardCode.Value, drop.Enabled));
        Assert.Equal(Color.LightSeaGreen.ToArgb(), Draw(list, 1));
        Assert.NotEqual(Color.LightSeaGreen.ToArgb(), Draw(list, 0));

        var input = Find<DirectoryItemGroup>(form, "dangerProfStandardCodeInput");
        var blinked = false;
        // The handler is added before the danger is opened, so it catches the brief gold
        // background set when the global standard is added to the field.
        input.BackColorChanged += (_, _) => blinked |= input.BackColor == Color.Gold;
        list.ClearSelected();
        // Opening "Пыль" adds 01.001 to its prof standards beside 02.002. This marks the form as
        // changed (an asterisk in the title) and disables the list until the change is saved or
        // cancelled.
        list.SelectedIndex = 0;
        Assert.Equal(new[] { "01.001: Токарь", "02.002: Слесарь" }, Items(input).OrderBy(o => o));
        Assert.Equal((@"АРМ ""Безопасность""*", false), (form.Text, list.Enabled));
        PumpUntil(() => blinked);
        // The save reply is the third message, and the list is enabled again once saving finishes.
        Find<Button>(form, "save").PerformClick();
        PumpUntil(() => texts.Count == 3 && list.Enabled);
        Assert.Contains("01.001", Stored(provider, "Пыль").ProfStandardCodes.Select(o => o.Value));

        // Dropping the global standard clears the property and the text and disables the button.
        // The row for "Шум" then loses its highlight.
        drop.PerformClick();
        Assert.Equal((null, "", false), (form.GlobalProfStandardCode, global.Text, drop.Enabled));
        Assert.NotEqual(Color.LightSeaGreen.ToArgb(), Draw(list, 1));
    });

    [Fact]
    public void CreateAndEditDanger_ItemsOfEveryKind_CtrlSSaves_CancelRestores_RemovedSourceLeavesFactors() => UiThread.Run(_ =>
    {
        using var form = Start(out var provider);
        var list = Find<ListBox>(form, "dangerList");
        var name = Find<TextBox>(form, "dangerName");
        var save = Find<Button>(form, "save");
        var cancel = Find<Button>(form, "cancel");
        Find<TextBox>(form, "dangerSearch").Text = "Вибрация";
        // The text typed into the search box becomes the name of the new danger. The new danger
        // opens in edit mode, with save and cancel enabled and the list locked.
        Find<Button>(form, "createDanger").PerformClick();
        Assert.Equal(("Вибрация", @"АРМ ""Безопасность""*", true, true, false), (name.Text, form.Text, save.Enabled, cancel.Enabled, list.Enabled));
        Edit(name, "Вибрация общая");
        Edit(Find<TextBox>(form, "dangerCategory"), "Физические");

        // по каждому виду: существующий элемент из подсказок, новый через форму, изменение нового, удаление существующего
        void Value<T>(string value, Action<T> more = null) where T : Form => Dialogs.OnForm<T>(f =>
        {
            // This runs from a timer tick while the modal directory form is shown; clicking OK
            // closes it and returns control to the code that opened it.
            Find<TextBox>(f, "valueTextBox").Text = value;
            more?.Invoke(f);
            Find<Button>(f, "okButton").PerformClick();
        });
        // The factor is the length of the typed value. For example, "Еженедельно 2" has 13
        // characters, so its factor is 13; the asserts below expect this for the edited values.
        void Factor<T>(string value) where T : Form => Value<T>(value, f => Find<NumericUpDown>(f, "factorInput").Value = value.Length);
        // Sources come before factors on purpose. By the time the factor form opens, the danger's
        // only source is "Пресс 2", so checking item 0 links the factor to it. For the prof
        // standard, Substring(6) is empty for "07.007" and " 2" for "07.007 2", which gives the
        // descriptions "Штукатур" and "Штукатур 2".
        var kinds = new (string Group, string Typed, string Existing, string New, Action<string> Dialog)[]
        {
            ("dangerProfStandardCodeInput", "02.0", "02.002: Слесарь", "07.007", v => Value<ProfStandardCodeForm>("07.007", f => Find<TextBox>(f, "descriptionTextBox").Text = "Штукатур" + v.Substring(6))),
            ("dangerFrequencyInput", "Ежедн", "Ежедневно", "Еженедельно", Factor<FactorDirectoryItemForm>),
            ("dangerExposuresInput", "Длит", "Длительное", "Кратковременное", Factor<FactorDirectoryItemForm>),
            ("dangerConsequencesInput", "Туго", "Тугоухость", "Травма", Factor<FactorDirectoryItemForm>),
            ("dangerSourcesInput", "Стан", "Станок", "Пресс", v => Value<SimpleDirectoryItemForm>(v)),
            ("dangerEstimationObjectsInput", "Це", "Цех", "Участок", v => Value<SimpleDirectoryItemForm>(v)),
            ("dangerMeasuresInput", "Беру", "Беруши", "Наушники", v => Value<MeasureForm>(v, f => (Find<ComboBox>(f, "periodicityComboBox").Text, Find<ComboBox>(f, "responsibleComboBox").Text) = ("Ежемесячно", "Мастер"))),
            ("dangerFactorsInput", "Вращ", "Вращение", "Удар", v => Value<DangerFactorForm>(v, f => Find<CheckedListBox>(f, "sourcesList").SetItemChecked(0, true))),
        };
        foreach (var (group, typed, existing, added, dialog) in kinds)
        {
            // Each kind goes through four steps: type a prefix and press Enter to add the
            // suggested existing item; add a new value through its form; edit the new value;
            // delete the existing one.
            var input = Find<DirectoryItemGroup>(form, group);
            var text = Find<SimpleAutocompleteTextBox>(input, "input").Controls.OfType<TextBox>().Single();
            text.Text = typed;
            // While the prefix is typed, a suggestion list box is the only visible list box on the
            // form, and the first match is selected in it.
            Assert.Equal(existing, (string)form.Controls.OfType<ListBox>().Single(o => o.Visible).SelectedItem);
            Key(text, Keys.Enter);
            // The responder is set up before Enter, because a value that is not among the
            // suggestions opens the creation form modally.
            dialog(added);
            text.Text = added;
            Key(text, Keys.Enter);
            var items = Find<ListBox>(input, "items");
            // Display strings are cut at ':' or '(' before comparing. This leaves, for example,
            // "02.002" from "02.002: Слесарь".
            Assert.Equal(new[] { existing.Split(':')[0], added }, Items(input).Select(o => o.Split(':', '(')[0].Trim()));

            // Editing the new item (index 1) adds " 2" to its value. Then deleting the existing
            // item (index 0) leaves only the edited one.
            items.SelectedIndex = 1;
            dialog(added + " 2");
            Find<Button>(input, "editButton").PerformClick();
            items.SelectedIndex = 0;
            Find<Button>(input, "deleteButton").PerformClick();
            Assert.Equal(1, items.Items.Count);
        }
        Assert.Equal(@"АРМ ""Безопасность""*", form.Text);

        var texts = new List<string>();
        using var answers = AnswerAll(texts);
        Activate(form);
        // Ctrl+S goes through the global keyboard hook, so the form must first be made the active
        // window.
        PressCtrl(provider.GetRequiredService<GlobalKeyboardHook>(), 'S');
        PumpUntil(() => texts.Count == 1 && list.Enabled);
        var danger = Stored(provider, "Вибрация общая");
        Assert.Equal(("Готово", "Физические", @"АРМ ""Безопасность"""), (texts[0], danger.Category, form.Text));
        // The code stays "07.007", because the dialog always types it, while the description took
        // the " 2" suffix from the edit pass.
        Assert.Equal("07.007: Штукатур 2", danger.ProfStandardCodes.Single().ToString());
        // Factors come from value lengths: 13 for "Еженедельно 2", 17 for "Кратковременное 2", and
        // 8 for "Травма 2".
        Assert.Equal(("Еженедельно 2", 13d), (danger.Frequencies.Single().Value, danger.Frequencies.Single().Factor));
        Assert.Equal(("Кратковременное 2", 17d), (danger.Exposures.Single().Value, danger.Exposures.Single().Factor));
        Assert.Equal(("Травма 2", 8d), (danger.Consequences.Single().Value, danger.Consequences.Single().Factor));
        Assert.Equal(("Пресс 2", "Участок 2"), (danger.DangerSources.Single().Value, danger.EstimateObjects.Single().Value));
        Assert.Equal(("Наушники 2", "Ежемесячно", "Мастер"), (danger.Measures.Single().Value, danger.Measures.Single().Periodicity, danger.Measures.Single().Responsible));
        Assert.Equal(("Удар 2", "Пресс 2"), (danger.DangerFactors.Single().Value, danger.DangerFactors.Single().DangerSources.Single().Value));
        // список и подсказки обновлены (подсказки - в фоне, после сохранения)
        Assert.Contains("Вибрация общая", list.Items.Cast<Danger>().Select(o => o.Name));
        // The suggestions are rebuilt in the background after the save, so they are polled and not
        // read once.
        PumpUntil(() => Find<SimpleAutocompleteTextBox>(form, "workplaceDangerSelector").GetSuggestions("Вибрация").Contains("Вибрация общая: Физические")
                        && Find<SimpleAutocompleteTextBox>(Find<DirectoryItemGroup>(form, "dangerFrequencyInput"), "input").GetSuggestions("Еженед").Contains("Еженедельно 2"));

        // пустое наименование отмечено и не сохраняется
        Edit(name, "");
        save.PerformClick();
        // The error provider is a private field of MainForm, so it is read through reflection.
        var errors = (ErrorProvider)typeof(MainForm).GetField("errorProvider", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form);
        Assert.Equal(("Необходимо задать значение", true), (errors.GetError(name), save.Enabled));
        // The stored category is unchanged, which shows that the invalid name was not saved.
        Assert.Equal("Физические", Stored(provider, "Вибрация общая").Category);

        // отмена возвращает сохраненное
        Edit(name, "Вибрация местная");
        Assert.True(cancel.Enabled);
        cancel.PerformClick();
        Assert.Equal(("Вибрация общая", false, true), (name.Text, save.Enabled, list.Enabled));

        // удаленный источник опасности уходит из ее факторов; сохранено кнопкой
        list.ClearSelected();
        // The row is found by name, because the new danger has been added to the list and shifted
        // the indexes.
        list.SelectedIndex = list.Items.Cast<Danger>().ToList().FindIndex(o => o.Name == "Шум");
        var sources = Find<DirectoryItemGroup>(form, "dangerSourcesInput");
        Find<ListBox>(sources, "items").SelectedIndex = 0;
        Find<Button>(sources, "deleteButton").PerformClick();
        // After the source is deleted, the factor "Вращение" stays on the danger, but its link to
        // the source is gone even before saving.
        Assert.Equal(("Вращение", 0), (Items(Find<DirectoryItemGroup>(form, "dangerFactorsInput")).Single(), ((Danger)list.SelectedItem).DangerFactors.Single().DangerSources.Count));
        save.PerformClick();
        PumpUntil(() => texts.Count == 2 && list.Enabled);
        var noise = Stored(provider, "Шум");
        Assert.Equal((0, "Вращение", 0), (noise.DangerSources.Count, noise.DangerFactors.Single().Value, noise.DangerFactors.Single().DangerSources.Count));
    });

    [Fact]
    public void CtrlS_StoresTheTextTypedInTheFocusedField() => UiThread.Run(_ =>
    {
        using var form = Start(out var provider);
        var list = Find<ListBox>(form, "dangerList");
        // Row 1 is "Шум" with the seeded data.
        list.SelectedIndex = 1;
        var name = Find<TextBox>(form, "dangerName");
        var texts = new List<string>();
        using var answers = AnswerAll(texts);
        Activate(form);
        // The pump lets activation finish before focus is set. The name is then set without
        // WriteValue, so only the save triggered by Ctrl+S can push the typed text into the
        // binding.
        UiThread.Pump();
        name.Focus();
        name.Text = "Шум производственный";
        PressCtrl(provider.GetRequiredService<GlobalKeyboardHook>(), 'S');
        PumpUntil(() => texts.Count == 1 && list.Enabled);
        Assert.Equal(("Готово", "Шум производственный"), (texts[0], name.Text));
        Assert.Equal("Физические", Stored(provider, "Шум производственный").Category);
    });

    [Fact]
    public void UnlinkingAProfStandardThatWorkplacesUse_AsksAndSavingRemovesTheDangerFromThoseWorkplaces() => UiThread.Run(_ =>
    {
        using var form = Start(out var provider);
        var list = Find<ListBox>(form, "dangerList");
        list.SelectedIndex = 1;
        var input = Find<DirectoryItemGroup>(form, "dangerProfStandardCodeInput");
        // "Шум" has a single prof standard, 01.001, which is also the workplace's standard.
        // Deleting it therefore asks about workplaces, and AnswerAll answers Yes.
        Find<ListBox>(input, "items").SelectedIndex = 0;
        var texts = new List<string>();
        using var answers = AnswerAll(texts);
        Find<Button>(input, "deleteButton").PerformClick();
        Assert.Equal("Удалить также связь с опасностью для рабочих мест организаций, которые связаны с данным профстандартом?", texts.Single());

        Find<Button>(form, "save").PerformClick();
        PumpUntil(() => texts.Count == 2 && list.Enabled);
        var companies = provider.GetRequiredService<ISearchableRepository<Company>>();
        // The company repository is invalidated so that the workplace is read from the database
        // and not from a cached copy.
        companies.Invalidate();
        Assert.Empty(companies.GetAll().Single().Departments.Single().Workplaces.Single().Dangers);
        Assert.Empty(Stored(provider, "Шум").ProfStandardCodes);
    });

    [Fact]
    public void Toolbar_CreateBySample_AssignBySample_BatchAssign_BatchUnlink() => UiThread.Run(_ =>
    {
        using var form = Start(out var provider);
        var profStandards = provider.GetRequiredService<IExtendedDirectoryRepository<ProfStandardCode>>();
        // This lists the names of the dangers linked to a prof standard, sorted and joined, so
        // several links compare as one string.
        string Linked(string code) => string.Join(",", profStandards.Get(code).Dangers.Select(o => o.Name).OrderBy(o => o));
        var toolStrip = Find<ToolStrip>(form, "toolStrip");
        var texts = new List<string>();
        using var answers = AnswerAll(texts);
        void Run(string button, Func<bool> done)
        {
            // A toolbar action counts as finished only when its own condition holds and the
            // toolbar is enabled again.
            toolStrip.Items[button].PerformClick();
            PumpUntil(() => done() && toolStrip.Enabled);
        }

        // «Создать профстандарт по образцу»: код, наименование, опасности образца
        using var create = Dialogs.OnForm<CreateProfStandardBySample>(f =>
        {
            Find<SimpleAutocompleteTextBox>(f, "sampleProfStandard").SelectItem("01.001: Токарь");
            (Find<TextBox>(f, "code").Text, Find<TextBox>(f, "description").Text) = ("04.004", "Фрезеровщик");
            Find<Button>(f, "apply").PerformClick();
        });
        // Creating from the sample copies the sample's only danger, "Шум", to 04.004 and sends one
        // "Готово" reply.
        Run("createProfStandardBySample", () => texts.Count == 1);
        Assert.Equal("Готово", texts[0]);
        Assert.Equal(("Готово", "Шум", "Фрезеровщик"), (texts[0], Linked("04.004"), profStandards.Get("04.004").Description));

        // «Привязка опасностей по образцу»: цель без новых опасностей отклонена; 02.002 получает «Шум» и становится глобальным
        using var assign = Dialogs.OnForm<AssignDangersBySampleForm>(f =>
        {
            Find<SimpleAutocompleteTextBox>(f, "sourceProfstandard").SelectItem("01.001: Токарь");
            var target = Find<SimpleAutocompleteTextBox>(f, "targetProfstandard");
            var dangers = Find<CheckedListBox>(f, "sourceDangers");
            target.SelectItem("04.004: Фрезеровщик");
            dangers.SetItemChecked(0, true);
            Find<Button>(f, "apply").PerformClick();
            target.SelectItem("02.002: Слесарь");
            Find<Button>(f, "apply").PerformClick();
            f.Close(); // при отказе окно осталось бы открытым
        });
        Run("assignDangersBySample", () => form.GlobalProfStandardCode != null);
        // The first apply is rejected, because 04.004 already has every checked danger. The second
        // apply asks for confirmation, and no other message follows before the form closes.
        Assert.Equal(new[] { "Для целевого профстандарта не заданы новые опасности", "Связать выбранные опасности с выбранным целевым профстанадртом?" }, texts.Skip(1));
        // After the assignment, 02.002 carries both its own "Пыль" and the sample's "Шум", and it
        // has become the global prof standard.
        Assert.Equal(("Пыль,Шум", "02.002"), (Linked("02.002"), form.GlobalProfStandardCode.Value));

        // пакетное связывание: «Пыль» с 03.003
        using var batch = Dialogs.OnForm<DangersBatchAssignForm>(f =>
        {
            Find<SimpleAutocompleteTextBox>(f, "dangerFilter").SelectItem("Пыль: Химические");
            Find<SimpleAutocompleteTextBox>(f, "profStandardFilter").SelectItem("03.003: Сварщик");
            Find<Button>(f, "apply").PerformClick();
        });
        // The batch link adds two messages, the second of which is "Готово".
        Run("dangersBatchAssign", () => texts.Count == 5);
        Assert.Equal(("Готово", "Пыль"), (texts[4], Linked("03.003")));

        // пакетное удаление связей: 05.005 без опасностей отклонен; отмеченный 03.003 теряет связи
        using var unlink = Dialogs.OnForm<DangersBatchUnlinkForm>(f =>
        {
            Find<SimpleAutocompleteTextBox>(f, "profStandardFilter").SelectItem("05.005: Маляр");
            Find<Button>(f, "apply").PerformClick();
            var items = Find<CheckedListBox>(f, "profStandards");
            items.SetItemChecked(items.Items.Cast<ProfStandardCode>().ToList().FindIndex(o => o.Value == "03.003"), true);
            // This produces the mouse-up that a real click on the checked list would cause, after
            // the box is checked in code.
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(items, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
            Find<Button>(f, "apply").PerformClick();
        });
        // Three messages come from this form: the rejection for 05.005, then two more, ending with
        // "Готово". After that, "Пыль" keeps only 02.002.
        Run("dangersBatchUnlink", () => texts.Count == 8);
        Assert.Equal("Ни один из выбранных профстандартов не связан с опасностями", texts[5]);
        Assert.Equal(("Готово", "", "02.002"), (texts[7], Linked("03.003"), string.Join(",", Stored(provider, "Пыль").ProfStandardCodes.Select(o => o.Value))));
    });

    // ---- помощники: ввод, как его делает пользователь, и чтение сохраненного ----

    internal static void Key(Control control, Keys key) =>
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(control, new object[] { new KeyEventArgs(key) });

    /// <summary> Ввод в поле с привязкой, как при уходе фокуса из поля. </summary>
    private static void Edit(TextBox box, string text)
    {
        box.Text = text;
        // WriteValue pushes the text through the first binding right away, as losing focus would;
        // without it, the bound object keeps its old value.
        box.DataBindings[0].WriteValue();
    }

    internal static Danger Stored(IServiceProvider provider, string name)
    {
        var repository = provider.GetRequiredService<ISearchableRepository<Danger>>();
        // The cache is invalidated so that each call reads the database state after a save and not
        // an earlier copy.
        repository.Invalidate();
        return repository.GetAll().Single(o => o.Name == name);
    }

    private static string[] Items(DirectoryItemGroup group) => Find<ListBox>(group, "items").Items.Cast<object>().Select(o => o.ToString()).ToArray();

    /// <summary> Открывает контекстное меню списка (как правой кнопкой) и выбирает пункт. </summary>
    private static void Menu(ListBox list, string item)
    {
        // Showing the menu lets its opening logic run first, which sets whether each item is
        // enabled. The menu is closed before the click, so it is no longer open when the action
        // runs.
        list.ContextMenuStrip.Show(list, new Point(5, 5));
        var menuItem = list.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(o => o.Text == item);
        Assert.True(menuItem.Enabled, item);
        list.ContextMenuStrip.Close();
        menuItem.PerformClick();
    }

    /// <summary> Рисует строку списка (OwnerDraw) и отдает цвет ее фона у правого края. </summary>
    private static int Draw(ListBox list, int index)
    {
        // The row is drawn into a 300-pixel-wide bitmap. The pixel checked is near the right edge,
        // at half the row height, so it shows the background and not the text.
        using var bitmap = new Bitmap(300, list.ItemHeight);
        using var graphics = Graphics.FromImage(bitmap);
        var bounds = new Rectangle(0, 0, 300, list.ItemHeight);
        typeof(ListBox).GetMethod("OnDrawItem", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(list, new object[] { new DrawItemEventArgs(graphics, list.Font, bounds, index, DrawItemState.None) });
        // This returns the colour as an ARGB int, so callers compare it with Color.ToArgb().
        return bitmap.GetPixel(298, list.ItemHeight / 2).ToArgb();
    }

    /// <summary> Отвечает на каждое сообщение: «Да», если это вопрос, иначе «OK»; тексты - в список. </summary>
    internal static System.Windows.Forms.Timer AnswerAll(List<string> texts)
    {
        // The message text is read from a private field of the message box form through
        // reflection.
        var field = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)!
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            // The open forms are copied first, because clicking a button closes its box and
            // changes Application.OpenForms during the loop.
            foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(o => o.GetType().Name == "MessageBoxForm" && o.Visible).ToArray())
            {
                texts.Add((string)field.GetValue(box));
                // When a box has a "Yes" button it is clicked, otherwise "OK" is; a box with
                // neither would throw from First.
                var buttons = box.Controls.OfType<Button>().ToArray();
                (buttons.FirstOrDefault(o => o.Text == "Yes") ?? buttons.First(o => o.Text == "OK")).PerformClick();
            }
        };
        timer.Start();
        return timer;
    }

    /// <summary>
    /// These are the Xlib calls needed to set a property on the root window of the default display.
    /// </summary>
    [DllImport("libX11")] private static extern IntPtr XOpenDisplay(IntPtr name);
    [DllImport("libX11")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
    [DllImport("libX11")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
    [DllImport("libX11")] private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int count);
    [DllImport("libX11")] private static extern int XCloseDisplay(IntPtr display);

    /// <summary> Делает окно активным так, как это делает оконный менеджер (под Xvfb его нет): _NET_ACTIVE_WINDOW корня. </summary>
    private static void Activate(Form form)
    {
        // The property on the root window is set to this form's handle, a single 32-bit value. The
        // display connection is closed right after, and the wait ends once WinForms reports the
        // form as active.
        var display = XOpenDisplay(IntPtr.Zero);
        var window = form.Handle;
        XChangeProperty(display, XDefaultRootWindow(display), XInternAtom(display, "_NET_ACTIVE_WINDOW", false), (IntPtr)33, 32, 0, ref window, 1);
        XCloseDisplay(display);
        PumpUntil(() => Form.ActiveForm == form);
    }
}

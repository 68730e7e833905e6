using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.Application.Implementation.Enums;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.Entities;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.Interfaces;
using Xunit;

namespace DesktopUIControls.Tests;

public class ControlsTests
{
    private class Directory<T> : IExtendedDirectoryRepository<T> where T : class
    {
        private readonly Dictionary<string, T> _items;
        public Directory(Dictionary<string, T> items) => _items = items;
        public T Get(string sample) => _items.TryGetValue(sample, out var item) ? item : null;
        public IReadOnlyCollection<string> GetValues() => _items.Keys.ToArray();
        public IReadOnlyCollection<T> GetAll(Predicate<T> predicate = null) => throw new NotSupportedException();
        public Task<T> GetAsync(ulong id) => throw new NotSupportedException();
        public Task SaveAsync(T entity) => throw new NotSupportedException();
        public Task DeleteAsync(T entity) => throw new NotSupportedException();
        public IReadOnlyCollection<T> GetAllDeep(Predicate<T> predicate = null) => throw new NotSupportedException();
        public T Get(Func<T, bool> predicate) => throw new NotSupportedException();
    }

    private static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true).Single();

    [Fact]
    public void AutocompleteBox_ShowsOwnSuggestionsFilledFromPoolThread_OnlyWhileTyping() => UiThread.Run(form =>
    {
        var items = new AutoCompleteStringCollection();
        var box = new SimpleAutocompleteTextBox { AutocompleteItems = items, Width = 300 };
        string selected = null;
        box.OnItemSelected += (_, text) => selected = text;
        form.Controls.Add(box);

        Task.Run(() => items.AddRange(new[] { "01.001: Электромонтер", "02.002: Монтажник", "03.003: Электросварщик" })).Wait();
        Find<TextBox>(box, "textBox").Text = "элек";
        UiThread.Pump();
        var list = Find<ListBox>(form, "suggestions");
        Assert.True(list.Visible);
        Assert.Equal(new[] { "01.001: Электромонтер", "03.003: Электросварщик" }, list.Items.Cast<string>());

        box.SelectItem((string)list.Items[1]);
        Assert.Equal("03.003: Электросварщик", selected);
        Assert.Equal(string.Empty, box.Text);
        Assert.False(list.Visible);

        box.Text = "элек";
        UiThread.Pump();
        Assert.False(list.Visible);
    });

    [Fact]
    public void WorkplaceHandler_AddsAndDeletesWrappersOfDirectoryItems_AndReportsTheWrappers() => UiThread.Run(form =>
    {
        var mapper = new ServiceCollection().AddRiskManagementDomain().BuildServiceProvider().GetRequiredService<IMapper>();
        var repository = new Directory<Consequence>(new() { ["Травма"] = new Consequence { Id = 5, Value = "Травма", Factor = 2 } });
        var group = new DirectoryItemGroup();
        var danger = new DangerWrapper { Id = 1, Name = "Падение" };
        var changes = new List<(IDirectoryItem Item, DirectoryItemChangeType Type)>();
        form.Controls.Add(group);

        var handler = new RiskManagement.DesktopUI.Handlers.Workplace.ConsequencesInputHandler(repository, group,
            new AutoCompleteStringCollection(), () => danger, (item, type) => changes.Add((item, type)), mapper);
        handler.RefreshInputItems();

        Find<TextBox>(group, "textBox").Text = "Нет в справочнике";
        Find<Button>(group, "addButton").PerformClick();
        Find<TextBox>(group, "textBox").Text = "Травма";
        Find<Button>(group, "addButton").PerformClick();

        var wrapper = Assert.Single(danger.Consequences);
        Assert.Equal((5ul, 2d), (wrapper.Id, wrapper.Factor));
        Assert.Equal((wrapper, DirectoryItemChangeType.Add), Assert.Single(changes));
        var list = Find<ListBox>(group, "items");
        Assert.Same(wrapper, Assert.Single(list.Items.Cast<object>()));

        list.SelectedIndex = 0;
        Find<Button>(group, "deleteButton").PerformClick();
        Assert.Empty(danger.Consequences);
        Assert.Equal((wrapper, DirectoryItemChangeType.Delete), changes[1]);
        Assert.Empty(list.Items);
    });

    [Fact]
    public void ProfStandardHandler_AddsCodeFromSuggestionText_AndGlobalCodeOnlyOnce() => UiThread.Run(form =>
    {
        var code = new ProfStandardCode { Id = 7, Value = "40.002", Description = "Сварщик" };
        var global = new ProfStandardCode { Id = 8, Value = "16.001", Description = "Монтажник" };
        var repository = new Directory<ProfStandardCode>(new() { [code.Value] = code });
        var group = new DirectoryItemGroup();
        var danger = new Danger { Id = 1, Name = "Ожог" };
        var changes = new List<(IDirectoryItem Item, DirectoryItemChangeType Type)>();
        form.Controls.Add(group);

        var handler = new RiskManagement.DesktopUI.Handlers.Directories.ProfStandardCodeInputHandler(
            repository, group, new AutoCompleteStringCollection(), () => danger,
            (item, type) => changes.Add((item, type)));

        Find<TextBox>(group, "textBox").Text = code.ToString();
        Find<Button>(group, "addButton").PerformClick();
        Assert.True(handler.CanHandle<ProfStandardCode>());
        Assert.True(handler.AddItemIfNone(global));
        Assert.False(handler.AddItemIfNone(global));

        Assert.Equal(new[] { code, global }, danger.ProfStandardCodes);
        Assert.Equal(new[] { (IDirectoryItem)code, global }, changes.Select(o => o.Item));
        Assert.All(changes, o => Assert.Equal(DirectoryItemChangeType.Add, o.Type));
        Assert.Equal(2, Find<ListBox>(group, "items").Items.Count);
    });
}

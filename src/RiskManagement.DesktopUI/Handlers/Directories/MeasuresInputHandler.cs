using RiskManagement.Application.Implementation.Enums;
using RiskManagement.Application.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Dialogs.Directories;
using RiskManagement.DesktopUI.Extensions;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.Interfaces;

namespace RiskManagement.DesktopUI.Handlers.Directories;

/// <summary>
/// Реализует методы обработки ввода для компонента мероприятий справочной опасности, обрабатывая все события ввода для данного компонента.
/// </summary>
internal class MeasuresInputHandler : ADirectoryInputHandler<Danger, Measure>
{
    /// <summary>
    /// Used only to read the current company's lists when building the form.
    /// </summary>
    private readonly IUiProvider _uiProvider;   // Объект для работы с пользовательским интерфейсом

    /// <summary>
    /// Основной конструктор.
    /// </summary>
    /// <param name="uiProvider">Объект для работы с пользовательским интерфейсом.</param>
    /// <param name="directoryRepository">Репозиторий для работы со справочниками.</param>
    /// <param name="input">Компонент группового ввода элементов справочника.</param>
    /// <param name="autoCompleteSource">Коллекция строк, представляющих список автозаполнения для компонента ввода.</param>
    /// <param name="dangerProvider">Функция, отдающая объект опасности, мероприятия которой изменяются при вводе.</param>
    /// <param name="dangerChangeHandler">Метод, который будет вызван после завершения ввода. Может отсутствовать.</param>
    public MeasuresInputHandler(IUiProvider uiProvider,
        ISimpleDirectoryRepository<Measure> directoryRepository,
        DirectoryItemGroup input,
        AutoCompleteStringCollection autoCompleteSource,
        Func<Danger> dangerProvider,
        Action<IDirectoryItem, DirectoryItemChangeType> dangerChangeHandler)
            : base(directoryRepository, input, autoCompleteSource, dangerProvider, dangerChangeHandler)
        => _uiProvider = uiProvider;

    protected override void RefreshInputItemsInternal()
        => _input.SetItems(Danger.Measures.ToArray());

    protected override void Input_OnAdd(object sender, string e)
    {
        // Получение или создание справочника
        var directoryItem = _directoryRepository.Get(e);
        if (directoryItem is null)
        {
            // Same flow as the other simple handlers, but the form is built with lists from the
            // current company.
            using var form = CreateForm();

            form.SetItem(new Measure { Value = e });
            form.ShowDialog();

            // Cancelling leaves the danger untouched and sends no notification.
            if (form.DialogResult != DialogResult.OK)
                return;

            directoryItem = form.GetResult<Measure>();
        }

        // Отмена добавления, если справочник уже существует
        if (!Danger.Measures.Contains(directoryItem))
            Danger.Measures.Add(directoryItem);

        // Runs even when the measure was already attached, so Add may be reported for an existing
        // item.
        RefreshInputItemsInternal();

        _changeHandler?.Invoke(directoryItem, DirectoryItemChangeType.Add);
    }

    protected override void Input_OnEdit(object sender, EventArgs e)
    {
        var directoryItem = _input.SelectedItem as Measure;
        using var form = CreateForm();

        form.SetItem(directoryItem);
        form.ShowDialog();

        // Редактирование
        if (form.DialogResult == DialogResult.OK)
        {
            // The result is not read back; the selected instance given to the form is what gets
            // reported as edited.
            form.GetResult<Measure>();

            RefreshInputItemsInternal();

            _changeHandler?.Invoke(directoryItem, DirectoryItemChangeType.Edit);
        }
    }

    protected override void Input_OnDelete(object sender, EventArgs e)
    {
        // With nothing selected this is null, and the null is still passed to Remove and to the
        // handler.
        var directoryItem = _input.SelectedItem as Measure;
        Danger.Measures.Remove(directoryItem);

        RefreshInputItemsInternal();

        _changeHandler?.Invoke(directoryItem, DirectoryItemChangeType.Delete);
    }

    protected override bool CanHandleDirectoryItem<TDirectoryItemType>()
        => typeof(TDirectoryItemType) == typeof(Measure);

    /// <summary>
    /// Both arguments come from the company through GetPeriodicities with different keys; with no
    /// company loaded the form gets two empty arrays.
    /// </summary>
    private MeasureForm CreateForm() => new(
        _uiProvider.Company?.GetPeriodicities(Constants.Measures.Periodicities) ?? Array.Empty<string>(),
        _uiProvider.Company?.GetPeriodicities(Constants.Measures.Responsibles) ?? Array.Empty<string>());
}

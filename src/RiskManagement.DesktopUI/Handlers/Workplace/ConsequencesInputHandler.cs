using AutoMapper;
using RiskManagement.Application.Implementation.Enums;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Dialogs.Directories;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.Interfaces;

namespace RiskManagement.DesktopUI.Handlers.Workplace;

/// <summary>
/// Реализует методы обработки ввода для компонента последствия опасности рабочего места, обрабатывая все события ввода для данного компонента.
/// </summary>
internal class ConsequencesInputHandler : ADirectoryInputHandler<DangerWrapper, Consequence>
{
    private readonly IMapper _mapper;           // Объект сопоставления типов

    /// <summary>
    /// Основной конструктор.
    /// </summary>
    /// <param name="directoryRepository">Репозиторий для работы со справочниками.</param>
    /// <param name="input">Компонент группового ввода элементов справочника.</param>
    /// <param name="autoCompleteSource">Коллекция строк, представляющих список автозаполнения для компонента ввода.</param>
    /// <param name="dangerProvider">Функция, отдающая опасность рабочего места, коллекция которой изменяется при вводе.</param>
    /// <param name="dangerChangeHandler">Метод, который будет вызван после завершения ввода. Может отсутствовать.</param>
    /// <param name="mapper">Объект сопоставления типов.</param>
    public ConsequencesInputHandler(ISimpleDirectoryRepository<Consequence> directoryRepository,
        DirectoryItemGroup input,
        AutoCompleteStringCollection autoCompleteSource,
        Func<DangerWrapper> dangerProvider,
        Action<IDirectoryItem, DirectoryItemChangeType> dangerChangeHandler,
        IMapper mapper) : base(directoryRepository, input, autoCompleteSource, dangerProvider, dangerChangeHandler) =>
        _mapper = mapper;

    /// <summary>
    /// With no danger the list is cleared with an empty array instead of throwing.
    /// </summary>
    protected override void RefreshInputItemsInternal()
        => _input.SetItems(Danger?.Consequences.ToArray() ?? Array.Empty<ConsequenceWrapper>());

    protected override void Input_OnAdd(object sender, string e)
    {
        var directoryItem = _directoryRepository.Get(e);
        // Unknown text is ignored silently; no form is offered to create a consequence here.
        if (directoryItem is null)
            return;

        // Преобразование в объект обертки
        var directoryItemWrapper = _mapper.Map<ConsequenceWrapper>(directoryItem);

        // Отмена добавления, если справочник уже существует
        if (Danger?.Consequences.Contains(directoryItemWrapper) != true)
            Danger?.Consequences.Add(directoryItemWrapper);

        // Map creates a new wrapper, so the duplicate check above depends on the wrapper's
        // equality. With no danger nothing is added, yet the list refreshes and Add is still
        // reported.
        RefreshInputItemsInternal();

        _changeHandler?.Invoke(directoryItemWrapper, DirectoryItemChangeType.Add);
    }

    protected override void Input_OnEdit(object sender, EventArgs e)
    {
        // Hard cast: a selection of another type throws InvalidCastException, while null passes
        // through.
        var directoryItemWrapper = (ConsequenceWrapper)_input.SelectedItem;
        using var form = new FactorDirectoryItemForm();

        // The form edits a Consequence mapped from the wrapper, not the wrapper itself.
        form.SetItem(_mapper.Map<Consequence>(directoryItemWrapper));
        form.ShowDialog();

        // Редактирование
        if (form.DialogResult == DialogResult.OK)
        {
            // Mapping into the existing wrapper keeps the same instance in the danger's
            // collection, so the list and handler see the updated object.
            _mapper.Map(form.GetResult<Consequence>(), directoryItemWrapper);

            RefreshInputItemsInternal();

            _changeHandler?.Invoke(directoryItemWrapper, DirectoryItemChangeType.Edit);
        }
    }

    protected override void Input_OnDelete(object sender, EventArgs e)
    {
        var directoryItemWrapper = (ConsequenceWrapper)_input.SelectedItem;
        // Nothing is removed when there is no danger, but the refresh and the Delete notification
        // still run.
        Danger?.Consequences.Remove(directoryItemWrapper);

        RefreshInputItemsInternal();

        _changeHandler?.Invoke(directoryItemWrapper, DirectoryItemChangeType.Delete);
    }

    protected override bool CanHandleDirectoryItem<TDirectoryItemType>()
        => typeof(TDirectoryItemType) == typeof(Consequence);
}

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
/// Реализует методы обработки ввода для компонента факторы опасности опасности рабочего места, обрабатывая все события ввода для данного компонента.
/// </summary>
internal class DangerFactorsInputHandler : ADirectoryInputHandler<DangerWrapper, DangerFactor>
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
    public DangerFactorsInputHandler(ISimpleDirectoryRepository<DangerFactor> directoryRepository,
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
        => _input.SetItems(Danger?.DangerFactors.ToArray() ?? Array.Empty<DangerFactorWrapper>());

    protected override void Input_OnAdd(object sender, string e)
    {
        var directoryItem = _directoryRepository.Get(e);
        // Unknown text is ignored silently; no form is offered to create a danger factor here.
        if (directoryItem is null)
            return;

        // Преобразование в объект обертки
        var directoryItemWrapper = _mapper.Map<DangerFactorWrapper>(directoryItem);

        // Отмена добавления, если справочник уже существует
        if (Danger?.DangerFactors.Contains(directoryItemWrapper) != true)
            Danger?.DangerFactors.Add(directoryItemWrapper);

        // The mapped wrapper is a new object, so the duplicate check depends on the wrapper's
        // equality. Without a danger nothing is added, but Add is still reported.
        RefreshInputItemsInternal();

        _changeHandler?.Invoke(directoryItemWrapper, DirectoryItemChangeType.Add);
    }

    protected override void Input_OnEdit(object sender, EventArgs e)
    {
        // Hard cast: a selection of another type throws InvalidCastException, while null passes
        // through.
        var directoryItemWrapper = (DangerFactorWrapper)_input.SelectedItem;
        using var form = new DangerFactorForm();

        // The form also receives the danger's current sources as DangerSource objects. Danger is
        // read here without a null check, so editing requires a danger to be set.
        form.SetItem(_mapper.Map<DangerFactor>(directoryItemWrapper), _mapper.Map<DangerSource[]>(Danger.DangerSources));
        form.ShowDialog();

        // Редактирование
        if (form.DialogResult == DialogResult.OK)
        {
            // Copies the result into the existing wrapper, so the instance in the danger's
            // collection keeps its identity.
            _mapper.Map(form.GetResult<DangerFactor>(), directoryItemWrapper);

            RefreshInputItemsInternal();

            _changeHandler?.Invoke(directoryItemWrapper, DirectoryItemChangeType.Edit);
        }
    }

    protected override void Input_OnDelete(object sender, EventArgs e)
    {
        var directoryItemWrapper = (DangerFactorWrapper)_input.SelectedItem;
        // Nothing is removed when there is no danger, yet the list refreshes and Delete is still
        // reported.
        Danger?.DangerFactors.Remove(directoryItemWrapper);

        RefreshInputItemsInternal();

        _changeHandler?.Invoke(directoryItemWrapper, DirectoryItemChangeType.Delete);
    }

    protected override bool CanHandleDirectoryItem<TDirectoryItemType>()
        => typeof(TDirectoryItemType) == typeof(DangerFactor);
}

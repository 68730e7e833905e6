/*
 * Shared base for handlers that keep a group-input control in step with a danger's directory
 * items. The constructor stores the repository, control and callbacks, gives the control its
 * autocomplete list and subscribes to the control's add, edit and delete events. Subclasses supply
 * the event handlers, the list refresh and the item-type check that the public members forward to.
 */
using RiskManagement.Application.Implementation.Enums;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.Entities.Interfaces;

namespace RiskManagement.DesktopUI.Abstractions;

/// <summary>
/// Основа обработчиков ввода: связывает компонент группового ввода с коллекцией справочников опасности.
/// </summary>
/// <typeparam name="TDanger">Тип опасности (справочная опасность или опасность рабочего места).</typeparam>
/// <typeparam name="TItem">Тип элемента справочника.</typeparam>
internal abstract class ADirectoryInputHandler<TDanger, TItem> : IDirectoryInputHandler
    where TItem : class
{
    private readonly Func<TDanger> _dangerProvider;

    protected readonly ISimpleDirectoryRepository<TItem> _directoryRepository;
    protected readonly DirectoryItemGroup _input;
    protected readonly Action<IDirectoryItem, DirectoryItemChangeType> _changeHandler;

    protected ADirectoryInputHandler(ISimpleDirectoryRepository<TItem> directoryRepository,
        DirectoryItemGroup input,
        AutoCompleteStringCollection autoCompleteSource,
        Func<TDanger> dangerProvider,
        Action<IDirectoryItem, DirectoryItemChangeType> changeHandler)
    {
        _directoryRepository = directoryRepository;
        _input = input;
        _dangerProvider = dangerProvider;
        _changeHandler = changeHandler;

        _input.AutocompleteItems = autoCompleteSource;
        // These delegates bind to the subclass overrides before the derived constructor body has
        // run, so anything those overrides read must be ready before the control raises an event.
        _input.OnAdd += Input_OnAdd;
        _input.OnEdit += Input_OnEdit;
        _input.OnDelete += Input_OnDelete;
    }

    /// <summary> Опасность, справочники которой изменяются вводом (берется заново при каждом обращении). </summary>
    protected TDanger Danger => _dangerProvider();

    public DirectoryItemGroup Input => _input;

    public void RefreshInputItems() => RefreshInputItemsInternal();

    public bool CanHandle<TDirectoryItemType>() => CanHandleDirectoryItem<TDirectoryItemType>();

    /// <summary>
    /// By default nothing is added and the method returns false; only subclasses that override it
    /// add items.
    /// </summary>
    public virtual bool AddItemIfNone(object item) => false;

    protected abstract void RefreshInputItemsInternal();

    protected abstract void Input_OnAdd(object sender, string e);

    protected abstract void Input_OnEdit(object sender, EventArgs e);

    protected abstract void Input_OnDelete(object sender, EventArgs e);

    protected abstract bool CanHandleDirectoryItem<TDirectoryItemType>();
}

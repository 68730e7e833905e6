using RiskManagement.Application.Implementation.Enums;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Dialogs.Directories;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.Interfaces;

namespace RiskManagement.DesktopUI.Handlers.Directories;

/// <summary>
/// Реализует методы обработки ввода для компонента коды профстандартов, обрабатывая все события ввода для данного компонента.
/// </summary>
internal class ProfStandardCodeInputHandler : ADirectoryInputHandler<Danger, ProfStandardCode>
{
    /// <summary>
    /// Основной конструктор.
    /// </summary>
    /// <param name="directoryRepository">Репозиторий профстандартов.</param>
    /// <param name="input">Компонент группового ввода элементов справочника.</param>
    /// <param name="autoCompleteSource">Коллекция строк «код: описание» для автозаполнения.</param>
    /// <param name="dangerProvider">Функция, отдающая объект опасности, коды которой изменяются при вводе.</param>
    /// <param name="dangerChangeHandler">Метод, который будет вызван после завершения ввода. Может отсутствовать.</param>
    public ProfStandardCodeInputHandler(IExtendedDirectoryRepository<ProfStandardCode> directoryRepository,
        DirectoryItemGroup input,
        AutoCompleteStringCollection autoCompleteSource,
        Func<Danger> dangerProvider,
        Action<IDirectoryItem, DirectoryItemChangeType> dangerChangeHandler)
            : base(directoryRepository, input, autoCompleteSource, dangerProvider, dangerChangeHandler)
    {
    }

    /// <summary>
    /// Добавляет код профстандарта к опасности, если его там нет, и сообщает об изменении.
    /// </summary>
    public override bool AddItemIfNone(object item)
    {
        // Returns false with no side effects when there is no danger, the item is not a
        // ProfStandardCode, or a code with the same Id is already attached; duplicates are found
        // by Id, not by instance.
        if (Danger is null || item is not ProfStandardCode code || Danger.ProfStandardCodes.Any(o => o.Id == code.Id))
            return false;

        Danger.ProfStandardCodes.Add(code);

        RefreshInputItemsInternal();

        _changeHandler?.Invoke(code, DirectoryItemChangeType.Add);

        return true;
    }

    protected override void RefreshInputItemsInternal()
        => _input.SetItems(Danger.ProfStandardCodes.ToArray());

    /// <summary>
    /// Добавляет код профстандарта; текст подсказки имеет вид «код: описание», новый код вводится в форме.
    /// </summary>
    protected override void Input_OnAdd(object sender, string e)
    {
        // The typed text has the form «code: description»; the parse result may be null or carry
        // an empty value.
        var parsed = ProfStandardCode.FromString(e);
        // When the parsed value is blank, the whole typed text is used as the code and looked up
        // unchanged.
        var code = string.IsNullOrWhiteSpace(parsed?.value) ? e : parsed.Value.value;
        var directoryItem = _directoryRepository.Get(code);
        if (directoryItem is null)
        {
            using var form = new ProfStandardCodeForm();

            // The new code is prefilled with the parsed description, which is null when parsing
            // failed.
            form.SetItem(new ProfStandardCode { Value = code, Description = parsed?.alias });
            form.ShowDialog();

            if (form.DialogResult != DialogResult.OK)
                return;

            directoryItem = form.GetResult<ProfStandardCode>();
        }

        // Отмена добавления, если код уже связан с опасностью
        if (Danger.ProfStandardCodes.Any(o => o.Id == directoryItem.Id))
            return;

        // Reached only when no attached code shares the Id, so refresh and Add are reported only
        // for real additions.
        Danger.ProfStandardCodes.Add(directoryItem);

        RefreshInputItemsInternal();

        _changeHandler?.Invoke(directoryItem, DirectoryItemChangeType.Add);
    }

    /// <summary>
    /// Изменяет код и наименование профстандарта (сохраняются вместе с опасностью).
    /// </summary>
    protected override void Input_OnEdit(object sender, EventArgs e)
    {
        var directoryItem = _input.SelectedItem as ProfStandardCode;
        using var form = new ProfStandardCodeForm();

        form.SetItem(directoryItem);
        form.ShowDialog();

        // No result is taken from the form; the selected instance itself is refreshed and reported
        // as edited.
        if (form.DialogResult == DialogResult.OK)
        {
            RefreshInputItemsInternal();

            _changeHandler?.Invoke(directoryItem, DirectoryItemChangeType.Edit);
        }
    }

    protected override void Input_OnDelete(object sender, EventArgs e)
    {
        // A missing selection gives null, which is still passed to Remove and to the handler.
        var directoryItem = _input.SelectedItem as ProfStandardCode;
        Danger.ProfStandardCodes.Remove(directoryItem);

        RefreshInputItemsInternal();

        _changeHandler?.Invoke(directoryItem, DirectoryItemChangeType.Delete);
    }

    protected override bool CanHandleDirectoryItem<TDirectoryItemType>()
        => typeof(TDirectoryItemType) == typeof(ProfStandardCode);
}

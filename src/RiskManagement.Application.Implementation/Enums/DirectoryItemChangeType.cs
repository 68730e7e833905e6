namespace RiskManagement.Application.Implementation.Enums;

/// <summary> Способ изменения элемента справочника. </summary>
public enum DirectoryItemChangeType
{
    /// <summary> Добавление. </summary>
    Add,

    /// <summary> Изменение. </summary>
    Edit,

    /// <summary> Удаление. </summary>
    Delete
}

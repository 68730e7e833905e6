using RiskManagement.DesktopUI.Controls;

namespace RiskManagement.DesktopUI.Abstractions;

/// <summary>
/// Обработчик ввода элементов справочника одного вида для компонента группового ввода.
/// </summary>
public interface IDirectoryInputHandler
{
    /// <summary> Компонент группового ввода, с которым работает обработчик. </summary>
    DirectoryItemGroup Input { get; }

    /// <summary> Обновляет список элементов компонента ввода. </summary>
    void RefreshInputItems();

    /// <summary> Отвечает, работает ли обработчик с элементами справочника данного типа. </summary>
    bool CanHandle<TDirectoryItemType>();

    /// <summary>
    /// Добавляет элемент к опасности, если его там нет.
    /// </summary>
    /// <returns>True, если элемент был добавлен.</returns>
    bool AddItemIfNone(object item);
}

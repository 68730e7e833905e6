namespace RiskManagement.DesktopUI.Extensions;

/// <summary>
/// Typed access to the ListBox multi-selection.
/// </summary>
public static class ListBoxExtension
{
    /// <summary> Выбранные элементы списка, приведенные к типу <typeparamref name="T"/>. </summary>
    public static IEnumerable<T> Select<T>(this ListBox.SelectedObjectCollection items) => items.Cast<T>();
}

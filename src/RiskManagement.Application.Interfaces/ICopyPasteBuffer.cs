namespace RiskManagement.Application.Interfaces;

/// <summary> Буфер скопированных элементов (последний скопированный — первый). </summary>
public interface ICopyPasteBuffer
{
    bool Any { get; }

    IReadOnlyCollection<object> Items { get; }

    bool HasItem<T>();

    void Push(object item);

    /// <summary>
    /// Returns the most recently pushed item as T without removing it.
    /// </summary>
    T Peek<T>() where T : class;

    IReadOnlyCollection<T> Select<T>();

    void Clear();
}

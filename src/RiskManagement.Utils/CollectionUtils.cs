namespace RiskManagement.Utils;

public static class CollectionUtils
{
    /// <summary>
    /// Items are appended in enumeration order, and duplicates are kept.
    /// </summary>
    public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
    {
        // items может быть выборкой из самого list: сначала материализуем
        foreach (var item in items.ToArray())
        {
            list.Add(item);
        }
    }
}

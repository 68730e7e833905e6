namespace RiskManagement.Utils;

using System.IO;

public static class StringUtils
{
    /// <summary>
    /// Возвращает имя, не совпадающее ни с одним из существующих: при совпадении добавляет номер "(2)", "(3)"...
    /// </summary>
    public static string ToUniqueName(this string name, IEnumerable<string> existingNames)
    {
        // Matching ignores case. With "A" and "a (2)" existing, "a" gives "a (3)".
        var existing = new HashSet<string>(existingNames, StringComparer.OrdinalIgnoreCase);
        if (!existing.Contains(name))
        {
            return name;
        }

        var number = 2;
        while (existing.Contains($"{name} ({number})"))
        {
            number++;
        }

        return $"{name} ({number})";
    }

    /// <summary>
    /// Возвращает имя файла (или путь), не совпадающее с существующими; номер ставится перед расширением.
    /// </summary>
    public static string ToUniqueName(this string fileName, Func<IEnumerable<string>> existingNames)
    {
        var existing = new HashSet<string>(existingNames(), StringComparer.OrdinalIgnoreCase);
        // The number goes before the extension, so a taken "r.txt" gives "r (2).txt". A name
        // without an extension just gets the suffix.
        var extension = Path.GetExtension(fileName);
        var baseName = fileName.Substring(0, fileName.Length - extension.Length);
        var result = fileName;
        // The first check is on fileName itself, so numbering starts at 2.
        for (var number = 2; existing.Contains(result); number++)
        {
            result = $"{baseName} ({number}){extension}";
        }

        return result;
    }
}

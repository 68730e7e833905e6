using RiskManagement.Reporting.Interfaces.Exceptions;

namespace RiskManagement.Reporting.Interfaces.Helpers;

public static class TemplatePath
{
    /// <summary>
    /// Возвращает полный путь к шаблону отчёта: папка Templates рядом со сборкой, затем сама папка сборки.
    /// </summary>
    public static string Resolve(string templateName, string assemblyFolder)
    {
        // The Templates subfolder is checked first, so a copy there wins over one beside the
        // assembly. A rooted templateName makes both candidates the same path.
        foreach (var path in new[] { Path.Combine(assemblyFolder, "Templates", templateName), Path.Combine(assemblyFolder, templateName) })
        {
            if (File.Exists(path))
            {
                return path;
            }
        }

        // Thrown only after both locations are missing.
        throw new ReportingException($"Не найден шаблон отчёта \"{templateName}\"");
    }
}

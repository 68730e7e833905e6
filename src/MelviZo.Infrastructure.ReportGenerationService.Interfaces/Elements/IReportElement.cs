/*
 * Shared contract for every report element: a name and whether it carries data.
 */
namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements
{
    public interface IReportElement
    {
        string Name { get; }

        bool HasData { get; }
    }
}

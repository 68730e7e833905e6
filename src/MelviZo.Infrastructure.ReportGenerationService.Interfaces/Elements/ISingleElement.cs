namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements
{
    /// <summary>
    /// Marker interface that adds no members to IReportElement.
    /// </summary>
    public interface ISingleElement : IReportElement
    {
    }
}

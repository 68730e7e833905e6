/*
 * Contract that fills a template with report elements and asynchronously returns the generated
 * reports, Docx by default.
 */
using System.Threading.Tasks;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;

namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces
{
    public interface IReportGenerationService
    {
        Task<Report[]> ProcessAsync(Template template, IReportElement[] elements, ReportOutputFormat format = ReportOutputFormat.Docx);
    }
}

/*
 * A generated report: a template's name and bytes plus the output format, from which the file name
 * is built.
 */
namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces
{
    public class Report : Template
    {
        public ReportOutputFormat Format { get; }

        /// <summary>
        /// Blank names become "default", e.g. name "" with Pdf gives "default.pdf".
        /// </summary>
        public string FileName => $"{(string.IsNullOrWhiteSpace(Name) ? "default" : Name)}.{Format.ToString().ToLower()}";

        public Report(ReportOutputFormat format, string name, byte[] body) : base(name, body)
        {
            Format = format;
        }
    }
}

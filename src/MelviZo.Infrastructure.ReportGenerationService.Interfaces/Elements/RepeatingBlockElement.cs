/*
 * A named block holding rows of report elements, each row being its own element array.
 */
using System.Linq;

namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements
{
    public class RepeatingBlockElement : IReportElement
    {
        public string Name { get; }
        public bool HasData => Rows?.Any() ?? false;

        public IReportElement[][] Rows { get; }

        public RepeatingBlockElement(string name, IReportElement[][] rows)
        {
            Name = name;
            // A null rows argument becomes an empty array, so HasData is then false instead of
            // throwing.
            Rows = rows ?? new IReportElement[][] { };
        }
    }
}

/*
 * Groups child report elements under a name with an Active flag. Whether the block has data
 * depends only on its children, never on Active.
 */
using System.Linq;

namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements
{
    public class ConditionalBlockElement : IReportElement
    {
        public string Name { get; }
        public bool HasData => Elements?.Any() ?? false;

        public bool Active { get; }

        public IReportElement[] Elements { get; }

        public ConditionalBlockElement(string name, bool active, IReportElement[] elements = null)
        {
            Name = name;
            Active = active;
            // A null argument becomes an empty array, so Elements is never null and HasData is
            // then false.
            Elements = elements ?? new IReportElement[] { };
        }
    }
}

/*
 * Holds a labelled text value that counts as data only when the value is non-blank, e.g. "  " or
 * null counts as empty.
 */
namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements
{
    public class SimpleFieldElement : ISingleElement
    {
        public string Name { get; }
        public bool HasData => !string.IsNullOrWhiteSpace(Value);

        public string Value { get; }

        public SimpleFieldElement(string label, string value)
        {
            Name = label;
            Value = value;
        }
    }
}

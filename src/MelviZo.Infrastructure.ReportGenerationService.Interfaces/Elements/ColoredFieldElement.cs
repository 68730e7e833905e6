/*
 * Carries a labelled text value together with a colour, as a single report element.
 */
using System.Drawing;

namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements
{
    public class ColoredFieldElement : ISingleElement
    {
        public string Name { get; }
        /// <summary>
        /// True for blank text whenever the colour is not empty, e.g. an empty value with Color.Red
        /// still counts as data.
        /// </summary>
        public bool HasData => !string.IsNullOrWhiteSpace(Value) || !Color.IsEmpty;

        public string Value { get; }

        public Color Color { get; }

        public ColoredFieldElement(string label, string value, Color color)
        {
            Name = label;
            Value = value;
            Color = color;
        }
    }
}

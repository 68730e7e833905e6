/*
 * Replaces the contents of a colored-field bookmark with the element's text. It shades either the
 * enclosing table cell or the new run with the element's color, then removes the bookmark markers.
 * Without data, the contents are purged instead.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using Microsoft.Extensions.Logging;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl.Processors
{
    internal class ColoredFieldProcessor : AElementProcessor<ColoredFieldElement>, IReportElementProcessor
    {
        public ColoredFieldProcessor(IReportElement element, ReportElementProcessorFactory processorFactory, ILogger logger)
            : base(element, processorFactory)
        {
        }

        public void Process(BookmarkDescriptor bookmarkDescriptor, WordprocessingDocument wordDoc)
        {
            if (!_element.HasData)
            {
                Purge(bookmarkDescriptor);
            }
            else
            {
                // Formatting is copied from the first Run after the start marker, preferring
                // paragraph-mark run properties over run properties. If there is no such run, the
                // new run is left unformatted.
                var properties =
                    bookmarkDescriptor.Start.NextSibling<Run>()?.ChildElements.FirstOrDefault(o =>
                        o is ParagraphMarkRunProperties)
                    ?? bookmarkDescriptor.Start.NextSibling<Run>()?.ChildElements.FirstOrDefault(o =>
                        o is RunProperties);

                // Each line becomes a Text, with a Break between lines. Empty lines are dropped,
                // so "a\n\nb" yields a, Break, b.
                var lines = _element.Value.Split(new[] {"\n"}, StringSplitOptions.RemoveEmptyEntries);
                var lineIdx = 0;
                var newRun = new Run
                {
                    RunProperties = (RunProperties) properties?.Clone()
                };
                var shading = new Shading
                {
                    Val = ShadingPatternValues.Clear,
                    Fill = $"{_element.Color.R:X2}{_element.Color.G:X2}{_element.Color.B:X2}"
                };
                // Only when Start's grandparent is a TableCell is the cell shaded; otherwise the
                // run's own properties get the shading.
                if (bookmarkDescriptor.Start.Parent?.Parent is TableCell tableCell)
                {
                    tableCell.TableCellProperties ??= new TableCellProperties();
                    tableCell.TableCellProperties.Shading = shading;
                }
                else
                {
                    if (newRun.RunProperties == null)
                    {
                        newRun.RunProperties = new RunProperties();
                    }

                    newRun.RunProperties.Shading = shading;
                }

                foreach (var line in lines)
                {
                    var text = new Text(line);
                    if (lineIdx++ > 0)
                    {
                        newRun.AppendChild(new Break());
                    }

                    newRun.AppendChild(text);
                }

                // Inserted before StartContainer, the new run lies outside the range Artifacts
                // covers, so the removal below keeps it.
                bookmarkDescriptor.StartContainer.InsertBeforeSelf(newRun);

                foreach (var o in bookmarkDescriptor.Artifacts)
                {
                    o.Remove();
                }
            }

            // StartContainer may be Start's parent, in which case that whole element is removed.
            bookmarkDescriptor.StartContainer.Remove();
            bookmarkDescriptor.EndContainer.Remove();
        }
    }
}

/*
 * Replaces a bookmark with the element's text value and copies run formatting from the template,
 * so the inserted text looks like the placeholder. With no data, the base class's Purge is called
 * instead. In both cases the containers are removed.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using Microsoft.Extensions.Logging;
using DocumentFormat.OpenXml;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl.Processors;

internal class SimpleFieldProcessor : AElementProcessor<SimpleFieldElement>, IReportElementProcessor 
{
    public SimpleFieldProcessor(IReportElement element, ReportElementProcessorFactory processorFactory, ILogger logger)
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
            // Looks at the first Run sibling after the bookmark start and prefers its
            // ParagraphMarkRunProperties child over its RunProperties.
            var runProperty = bookmarkDescriptor.Start.NextSibling<Run>()?.ChildElements
                             ?.FirstOrDefault(childEl => childEl is ParagraphMarkRunProperties)
                             ?? bookmarkDescriptor.Start.NextSibling<Run>()?.ChildElements
                             ?.FirstOrDefault(childEl => childEl is RunProperties);

            // Environment.NewLine differs by platform. Empty entries are dropped, so blank lines
            // disappear: "A", newline, newline, "B" becomes the two lines A and B.
            var lines = _element.Value.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            //insert before, to preserve original word artifacts orientation, placing current field instead artifacts
            var lineIdx = 0;
            // The properties are cloned so the template run keeps its own.
            var newRun = new Run { RunProperties = (RunProperties?)runProperty?.Clone() };
            foreach (var line in lines)
            {
                var text = new Text(line);
                // All lines share one run, separated by Break elements. An empty value produces an
                // empty run.
                if (lineIdx++ > 0) newRun.AppendChild(new Break());
                newRun.AppendChild(text);
            }
            bookmarkDescriptor.StartContainer.InsertBeforeSelf(newRun);
            
            foreach (var artefact in bookmarkDescriptor.Artifacts)
            {
                artefact.Remove();
            }
        }
        
        bookmarkDescriptor.StartContainer.Remove();
        bookmarkDescriptor.EndContainer.Remove();
    }
}

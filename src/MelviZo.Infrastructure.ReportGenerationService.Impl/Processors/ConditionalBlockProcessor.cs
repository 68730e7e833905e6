/*
 * Fills or drops a conditional region of a Word document that is marked by a bookmark pair, then
 * tidies the whitespace and containers left around it. When the element is active, each nested
 * bookmark is matched by name to a child element and handed to the processor the shared factory
 * builds for it, so nested blocks recurse through the same factory. When it is inactive, the
 * region's artifacts are deleted instead. The cleanup after the branch runs in both cases.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using Microsoft.Extensions.Logging;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl.Processors;

internal class ConditionalBlockProcessor : AElementProcessor<ConditionalBlockElement>, IReportElementProcessor
{
    private readonly ILogger _logger;
    public ConditionalBlockProcessor(IReportElement element, ReportElementProcessorFactory processorFactory, ILogger logger)
        : base(element, processorFactory)
    {
        _logger = logger;
    }

    public void Process(BookmarkDescriptor bookmarkDescriptor, WordprocessingDocument wordDoc)
    {
        if (!_element.Active)
        {
            foreach (var artefact in bookmarkDescriptor.Artifacts)
            {
                artefact.Remove();
            }
        }
        else
        {
            foreach (var item in bookmarkDescriptor.NestedItems)
            {
                // If several child elements share a name, the first one is used and the later ones
                // are never reached.
                var relatedElement = _element.Elements.FirstOrDefault(o => o.Name == item.Name);
                if (relatedElement == null)
                {
                    _logger.LogWarning($"No data found for bookmark: {item.Name}");
                    continue;
                }

                var processor = _elementProcessorFactory.Create(relatedElement);
                processor.Process(item, wordDoc);
            }
        }

        // A whitespace-only run directly beside the start marker would leave a stray blank once
        // the block is gone, so it is dropped on each side.
        var precedence = bookmarkDescriptor.Start.PreviousSibling();
        if (precedence is Run && string.IsNullOrWhiteSpace(precedence.InnerText))
            precedence.Remove();
        var succedence = bookmarkDescriptor.Start.NextSibling();
        if (succedence is Run && string.IsNullOrWhiteSpace(succedence.InnerText))
            succedence.Remove();

        // An empty paragraph right after the end marker is removed as well, so the document has no
        // blank line where the block was.
        var aftermath = bookmarkDescriptor.End.NextSibling();
        if (aftermath is Paragraph && string.IsNullOrWhiteSpace(aftermath.InnerText))
            aftermath.Remove();


        // The parent is read before the containers are removed. If it has no descendants left
        // afterwards, it is deleted too, so no empty node remains.
        var parentNode = bookmarkDescriptor.Start.Parent;
        bookmarkDescriptor.StartContainer.Remove();
        bookmarkDescriptor.EndContainer.Remove();
        if (!parentNode.Descendants().Any())
            parentNode.Remove();
    }
}

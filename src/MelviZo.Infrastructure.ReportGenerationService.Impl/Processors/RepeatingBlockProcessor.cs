/*
 * Expands a repeating block once per data row. The content between the bookmark containers is
 * cloned into a template before anything is filled. The first row fills the original content. For
 * each further row, a fresh copy of the template is inserted before the end bookmark and scanned
 * for its own nested bookmarks, which the next row then fills. Each column is dispatched by name
 * through the factory, so blocks can nest.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using Microsoft.Extensions.Logging;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl.Processors;

internal class RepeatingBlockProcessor : AElementProcessor<RepeatingBlockElement>, IReportElementProcessor
{
    private readonly BookmarkExtractor _bookmarkExtractor;
    private readonly ILogger _logger;
    public RepeatingBlockProcessor(IReportElement element, ReportElementProcessorFactory processorFactory, ILogger logger)
        : base(element, processorFactory)
    {
        _bookmarkExtractor = new BookmarkExtractor();
        _logger = logger;
    }
    
    public void Process(BookmarkDescriptor bookmarkDescriptor, WordprocessingDocument wordDoc)
    {
        if (!_element.HasData)
        {
            Purge(bookmarkDescriptor);
        }
        else
        {
            var blockContents = new List<OpenXmlElement>();
            // Throws ReportingException when nothing follows the start container.
            var element = bookmarkDescriptor.StartContainer.NextSibling()
                            ?? throw new ReportingException("No sibling element found for bookmark: " + bookmarkDescriptor.Name);
            // Clones each sibling from the one after the start container up to, but not including,
            // the one just before the end container. That last sibling is then removed from the
            // document and is not added to the template.
            while (element != bookmarkDescriptor.EndContainer.PreviousSibling())
            {
                var clone = element.CloneNode(true);
                blockContents.Add(clone);
                element = element.NextSibling();
            }
            bookmarkDescriptor.EndContainer.PreviousSibling().Remove();

            // The first row is filled against the bookmarks already present in the document.
            var previousItems = new List<BookmarkDescriptor>(bookmarkDescriptor.NestedItems);

            // With zero rows the loop body never runs, and the original block content is left as
            // it is.
            var rowCount = _element.Rows.Length;
            for (var rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                var row = _element.Rows[rowIndex];
                foreach (var column in row)
                {
                    // The first descriptor with a matching name wins. A column with no matching
                    // bookmark is logged and skipped.
                    var item = previousItems.FirstOrDefault(o => o.Name == column.Name);
                    if (item == null)
                    {
                        _logger.LogWarning($"Nested bookmark \"{column.Name}\" is not found for \"{bookmarkDescriptor.Name}\"");
                        continue;
                    }
                    var processor = _elementProcessorFactory.Create(column);
                    processor.Process(item, wordDoc);
                }
                
                //Insert next row copy before block end
                
                //stop when it is last row
                if (rowIndex == rowCount - 1) break;

                //find new bookmark descriptors
                previousItems = new List<BookmarkDescriptor>();
                foreach (var item in blockContents)
                {
                    // Each template node is cloned again, so the stored clones are never inserted
                    // and stay reusable for every later row. Example: three rows give the original
                    // content plus two inserted copies.
                    var container = item.CloneNode(true);
                    bookmarkDescriptor.End.InsertBeforeSelf(container);
                    var newItems = _bookmarkExtractor.ExtractBookmarkDescriptors(container);
                    if (newItems != null && newItems.Any())
                    {
                        previousItems.AddRange(newItems);    
                    }
                }
            }
        }

        bookmarkDescriptor.StartContainer.Remove();
        bookmarkDescriptor.EndContainer.Remove();
    }
}

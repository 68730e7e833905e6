/*
 * Handles a bookmark for which the factory received no report element. It passes the bookmark to
 * the base class's Purge and then deletes the start and end containers, so the marker leaves
 * nothing behind.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using MelviZo.Infrastructure.ReportGenerationService.Impl.Processors;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions;
using Microsoft.Extensions.Logging;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl.Processors;

internal class EmptyFieldProcessor : AElementProcessor<IReportElement>, IReportElementProcessor
{
    /// <summary>
    /// The base gets a new EmptyFieldElement because the factory uses this constructor when it has
    /// no element to wrap.
    /// </summary>
    public EmptyFieldProcessor(ReportElementProcessorFactory processorFactory, ILogger logger)
        : base(new EmptyFieldElement(), processorFactory)
    {
    }

    public void Process(BookmarkDescriptor bookmarkDescriptor, WordprocessingDocument wordDoc)
    {
        Purge(bookmarkDescriptor);
        bookmarkDescriptor.StartContainer.Remove();
        bookmarkDescriptor.EndContainer.Remove();
    }
}

/*
 * Common base for element processors that checks the element handed in has the processor's
 * expected type T, stores it typed, and offers Purge for clearing bookmark contents.
 */
using DocumentFormat.OpenXml;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions;
using Microsoft.Extensions.Logging;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl.Processors
{
    internal class AElementProcessor<T> where T : IReportElement
    {
        protected readonly T _element;
        protected readonly ReportElementProcessorFactory _elementProcessorFactory;

        protected AElementProcessor(IReportElement element, ReportElementProcessorFactory processorFactory)
        {
            // A mismatched element type fails at construction with ReportingException, not later
            // during processing.
            _element = element is T casted
                ? casted
                : throw new ReportingException($"Unexpected report element type: {element}");
            _elementProcessorFactory = processorFactory;
        }

        protected void Purge(BookmarkDescriptor bookmarkDescriptor)
        {
            // Removes every element between the bookmark's start and end markers but leaves the
            // markers themselves.
            foreach (var p in bookmarkDescriptor.Artifacts)
            {
                p.Remove();
            }
        }
    }
}

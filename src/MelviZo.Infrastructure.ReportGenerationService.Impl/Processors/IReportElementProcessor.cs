/*
 * Common contract for every element processor: fill one bookmark inside the open document.
 */
using DocumentFormat.OpenXml.Packaging;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl.Processors;

internal interface IReportElementProcessor
{
    void Process(BookmarkDescriptor bookmarkDescriptor, WordprocessingDocument wordDoc);
}

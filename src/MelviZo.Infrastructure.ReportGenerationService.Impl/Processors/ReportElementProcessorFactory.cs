/*
 * Chooses the processor for a report element by its runtime type. It passes itself to each
 * processor, which uses it to build processors for nested elements. Each processor gets a logger
 * categorised by its own processor type.
 */
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions;
using Microsoft.Extensions.Logging;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl.Processors;

internal class ReportElementProcessorFactory
{
    private readonly ILoggerFactory _loggerFactory;

    public ReportElementProcessorFactory(ILoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory;
    }

    public IReportElementProcessor Create(IReportElement? reportElement)
    {
        // A missing element still gets a processor, so its bookmark is cleared instead of causing
        // a failure.
        if (reportElement == null)
            return new EmptyFieldProcessor(this, _loggerFactory.CreateLogger<EmptyFieldProcessor>());
        if (reportElement is SimpleFieldElement simple)
            return new SimpleFieldProcessor(simple, this, _loggerFactory.CreateLogger<SimpleFieldProcessor>());
        if (reportElement is RepeatingBlockElement repeatingBlock)
            return new RepeatingBlockProcessor(repeatingBlock, this, _loggerFactory.CreateLogger<RepeatingBlockProcessor>());
        if (reportElement is ConditionalBlockElement conditionalBlock)
            return new ConditionalBlockProcessor(conditionalBlock, this, _loggerFactory.CreateLogger<ConditionalBlockProcessor>());
        if (reportElement is ImageElement image)
            return new ImageProcessor(image, this, _loggerFactory.CreateLogger<ImageProcessor>());
        if (reportElement is ColoredFieldElement coloredField)
            return new ColoredFieldProcessor(coloredField, this, _loggerFactory.CreateLogger<ColoredFieldProcessor>());
        // Any other element type is rejected; the message includes the element's ToString.
        throw new ReportingException($"Unexpected report element type: {reportElement}");
    }
}

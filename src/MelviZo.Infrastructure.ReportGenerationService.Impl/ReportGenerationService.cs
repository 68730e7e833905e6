/*
 * Public entry point that fills a Word template with report elements and returns it as DOCX, PDF
 * or both. FillTemplateAsync loads the template bytes into a writable package, extracts the
 * top-level bookmark descriptors and hands each to the processor the factory builds for the
 * element of the same name. ProcessAsync copies the filled package, adds a report for each
 * requested format flag and converts to PDF through a LibreOfficeWrapper disposed after the
 * conversion. Errors leave as ReportingException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using MelviZo.Infrastructure.ReportGenerationService.Impl.Processors;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions;
using Microsoft.Extensions.Logging;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl
{
    public class ReportGenerationService : IReportGenerationService
    {
        private readonly ILogger _logger;
        private readonly ReportElementProcessorFactory _elementProcessorFactory;
        private readonly BookmarkExtractor _bookmarkExtractor;
        private readonly string _libreOfficeHome;

        public ReportGenerationService(ILoggerFactory loggerFactory, string libreOfficeHome)
        {
            // Only the directory is checked here; the executable inside it is checked when
            // LibreOfficeWrapper is created for a PDF request.
            if (!Directory.Exists(libreOfficeHome))
            {
                throw new Exception("LibreOffice is not found on this path: \"" + libreOfficeHome + "\"");
            }

            _logger = loggerFactory.CreateLogger(typeof(ReportGenerationService));
            _elementProcessorFactory = new ReportElementProcessorFactory(loggerFactory);
            _bookmarkExtractor = new BookmarkExtractor();
            _libreOfficeHome = libreOfficeHome;
        }

        public async Task<Report[]> ProcessAsync(Template template, IReportElement[] elements,
            ReportOutputFormat format)
        {
            try
            {
                using (var filledTemplateStream = await FillTemplateAsync(template.Body, elements))
                {
                    using (var templateMemorySteam = new MemoryStream())
                    {
                        await filledTemplateStream.CopyToAsync(templateMemorySteam);
                        templateMemorySteam.Seek(0, SeekOrigin.Begin);

                        var res = new List<Report>();
                        // Format is a flag set, so Docx | Pdf produces two reports in that order,
                        // both with the template name. A value with neither flag gives an empty
                        // array.
                        if (format.HasFlag(ReportOutputFormat.Docx))
                        {
                            res.Add(new Report(
                                ReportOutputFormat.Docx,
                                template.Name,
                                templateMemorySteam.ToArray()
                            ));
                        }

                        if (format.HasFlag(ReportOutputFormat.Pdf))
                        {
                            using (var loWrapper = new LibreOfficeWrapper(_libreOfficeHome))
                            {
                                using (var resultMemoryStream = new MemoryStream())
                                {
                                    // The PDF must be copied out before the wrapper is disposed,
                                    // since disposal closes the returned stream and deletes its
                                    // file.
                                    var pdfStream = await loWrapper.ConvertToPdf(templateMemorySteam);
                                    await pdfStream.CopyToAsync(resultMemoryStream);
                                    resultMemoryStream.Seek(0, SeekOrigin.Begin);
                                    res.Add(new Report(
                                        ReportOutputFormat.Pdf,
                                        template.Name,
                                        resultMemoryStream.ToArray()
                                    ));
                                }
                            }
                        }

                        return res.ToArray();
                    }
                }
            }
            catch (MissingDataException missingDataError)
            {
                // ReSharper disable once SwitchStatementMissingSomeCases
                switch (missingDataError.Kind)
                {
                    // Missing image data gets a message naming the field, and every other kind
                    // gets a generic insufficient-data message. Both keep the original as the
                    // inner exception.
                    case MissingDataException.MissingDataKind.Image:
                        throw new ReportingException(
                            "Для формирования отчёта недостаточно данных: отсутствует изображение для поля \"" +
                            missingDataError.Field + "\".",
                            missingDataError);
                    default:
                        throw new ReportingException(
                            "Для формирования отчёта недостаточно данных",
                            missingDataError);
                }
            }
            catch (Exception unexpectedError) when (unexpectedError is not ReportingException)
            {
                throw new ReportingException(
                    "При формировании отчёта возникла непредвиденная ошибка. Детали приведены в журнале приложения.",
                    unexpectedError);
            }
        }

        private async Task<Stream> FillTemplateAsync(byte[] templateBody, IReportElement[] elements)
        {
            var memoryStream = new MemoryStream();
            await memoryStream.WriteAsync(templateBody, 0, templateBody.Length);

            // Markup compatibility content in all parts is processed for Office 2007, so
            // later-version markup is resolved before bookmarks are read.
            var openSettings = new OpenSettings
            {
                MarkupCompatibilityProcessSettings =
                    new MarkupCompatibilityProcessSettings(MarkupCompatibilityProcessMode.ProcessAllParts,
                        DocumentFormat.OpenXml.FileFormatVersions.Office2007)
            };
            using (var wordprocessingDocument = WordprocessingDocument.Open(memoryStream, true, openSettings))
            {
                var descriptors =
                    _bookmarkExtractor.ExtractBookmarkDescriptors(wordprocessingDocument.MainDocumentPart.Document);

                // Only top-level descriptors are iterated here, in the order their bookmarks
                // appear in the XML.
                foreach (var bookmarkDescriptor in descriptors)
                {
                    // The first element with the bookmark's name is used. With no match, element
                    // is null and is still passed to the factory.
                    var element = elements.FirstOrDefault(o => o.Name == bookmarkDescriptor.Name);
                    if (element?.HasData == false)
                    {
                        _logger.LogWarning("No data found for bookmark: " + bookmarkDescriptor.Name);
                    }

                    var processor = _elementProcessorFactory.Create(element);
                    processor.Process(bookmarkDescriptor, wordprocessingDocument);
                }
            }

            // Disposing the package above writes its changes into memoryStream, so the stream is
            // rewound only afterwards. The caller owns and disposes it.
            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }
    }
}

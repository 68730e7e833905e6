/*
 * Builds small Word templates in memory, runs them through the report service and checks the
 * output document. Bookmarks mark the placeholders: the prefix of a bookmark name picks the kind
 * of element, and the rest must match the name of the supplied element. The helpers P, Cell,
 * Table, Mark and Block compose paragraphs, table cells and bookmarks into a body, and
 * WriteTemplate packs the body into docx bytes. The tests cover filling a docx, producing a PDF
 * through the LibreOffice install at a fixed path, and rejecting bad input.
 */
using System.Drawing;
using System.Drawing.Imaging;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions;
using Microsoft.Extensions.Logging;
using Xunit;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using Service = MelviZo.Infrastructure.ReportGenerationService.Impl.ReportGenerationService;

namespace ReportGeneration.Tests;

public class ReportGenerationServiceTests
{
    private const string LibreOfficeHome = "/usr/lib/libreoffice/program";

    /// <summary>
    /// Gives every bookmark in a template its own id. xUnit creates a new instance for each test,
    /// so numbering restarts per test.
    /// </summary>
    private int _bookmarkId;

    private static IReportGenerationService CreateService() => new Service(new LoggerFactory(), LibreOfficeHome);

    // A bookmark around a bold placeholder run (template rule: the start is never the last child of its paragraph).
    private OpenXmlElement[] Mark(string name, string placeholder)
    {
        var id = (++_bookmarkId).ToString();
        return new OpenXmlElement[]
        {
            new BookmarkStart { Id = id, Name = name },
            new Run(new RunProperties(new Bold()), new Text(placeholder)),
            new BookmarkEnd { Id = id }
        };
    }

    /// <summary>
    /// A string becomes a run with Space = Preserve so that edge spaces such as the one in
    /// "Организация: " survive. Arrays from Mark or Block are flattened in place, and any other
    /// object is added as an element.
    /// </summary>
    private static Paragraph P(params object[] parts) => new(parts.SelectMany(o => o switch
    {
        string s => new OpenXmlElement[] { new Run(new Text(s) { Space = SpaceProcessingModeValues.Preserve }) },
        OpenXmlElement[] a => a,
        _ => new[] { (OpenXmlElement)o }
    }));

    private static TableCell Cell(params object[] parts) =>
        new(new TableCellProperties(new TableCellWidth { Width = "2000", Type = TableWidthUnitValues.Dxa }), P(parts));

    /// <summary>
    /// Properties and a two-column grid come before the rows, as the schema orders a table.
    /// </summary>
    private static Table Table(params OpenXmlElement[] content) =>
        new(new OpenXmlElement[] { new TableProperties(), new TableGrid(new GridColumn { Width = "2000" }, new GridColumn { Width = "2000" }) }
            .Concat(content));

    // Block bookmarks: start and end are siblings around the content.
    private OpenXmlElement[] Block(string name, params OpenXmlElement[] content)
    {
        var id = (++_bookmarkId).ToString();
        return new OpenXmlElement[] { new BookmarkStart { Id = id, Name = name } }
            .Concat(content).Append(new BookmarkEnd { Id = id }).ToArray();
    }

    private static byte[] WriteTemplate(params OpenXmlElement[] bodyContent)
    {
        using var ms = new MemoryStream();
        // The document is disposed before ToArray so the package is fully written into the stream.
        using (var doc = WordprocessingDocument.Create(ms, WordprocessingDocumentType.Document))
        {
            doc.AddMainDocumentPart().Document = new Document(new Body(bodyContent));
        }
        return ms.ToArray();
    }

    private byte[] SimpleTemplate() => WriteTemplate(P("Организация: ", Mark("Field_CompanyName", "[name]"), "."));

    [Fact]
    public async Task ProcessAsync_FillsDocxTemplate()
    {
        // Covers every element kind. Field_Orphan has no matching element. The repeating block
        // wraps the row with the fields plus a second "sacrificial" row. The two conditional
        // blocks sit at body level after the other content.
        var template = WriteTemplate(new OpenXmlElement[]
        {
            P("Организация: ", Mark("Field_CompanyName", "[name]"), "."),
            P(Mark("Field_Address", "[address]")),
            P("До ", Mark("Field_Orphan", "[orphan]"), "после"),
            Table(new TableRow(Cell(Mark("ColoredField_Level", "[level]")), Cell("Уровень"))),
            Table(new OpenXmlElement[] { new TableRow(Cell("№"), Cell("Опасность")) }.Concat(Block("RepeatingBlock_Row",
                new TableRow(Cell(Mark("Field_RowNum", "[n]")), Cell(Mark("Field_RowName", "[danger]"))),
                new TableRow(Cell("sacrificial"), Cell("sacrificial")))).ToArray()),
            P("Логотип: ", Mark("Image_Logo", "[logo]")),
        }.Concat(Block("ConditionalBlock_Shown", P("Показано: ", Mark("Field_Inner", "[inner]"))))
         .Concat(Block("ConditionalBlock_Hidden", P("Скрыто: ", Mark("Field_HiddenText", "[hidden]"))))
         .ToArray());

        var image = new MemoryStream();
        // A 400 x 200 PNG gives the image a 2:1 aspect to check the scaling.
        using (var bitmap = new Bitmap(400, 200)) bitmap.Save(image, ImageFormat.Png);
        image.Position = 0;

        var elements = new IReportElement[]
        {
            new SimpleFieldElement("CompanyName", "ООО «Ромашка»"),
            new SimpleFieldElement("Address", "г. Москва" + Environment.NewLine + "ул. Ленина, 1"),
            new ColoredFieldElement("Level", "Высокий", System.Drawing.Color.FromArgb(0x12, 0xAB, 0xCD)),
            new RepeatingBlockElement("Row", new[] { "Шум", "Вибрация", "Пыль" }
                .Select((o, i) => new IReportElement[] { new SimpleFieldElement("RowNum", $"{i + 1}"), new SimpleFieldElement("RowName", o) })
                .ToArray()),
            new ImageElement("Logo", "logo.png", image, new SizeF(1, 1)),
            new ConditionalBlockElement("Shown", true, new IReportElement[] { new SimpleFieldElement("Inner", "внутри") }),
            new ConditionalBlockElement("Hidden", false, new IReportElement[] { new SimpleFieldElement("HiddenText", "скрыто") }),
        };

        var reports = await CreateService().ProcessAsync(new Template("Реестр опасностей", template), elements);

        var report = Assert.Single(reports);
        Assert.Equal(ReportOutputFormat.Docx, report.Format);
        Assert.Equal("Реестр опасностей.docx", report.FileName);

        using var doc = WordprocessingDocument.Open(new MemoryStream(report.Body), false);
        var body = doc.MainDocumentPart!.Document.Body!;
        var paragraphs = body.Elements<Paragraph>().Select(o => o.InnerText).ToArray();
        // No bookmark or "[" placeholder may remain, and the result must pass the Open XML schema
        // validator.
        Assert.Empty(body.Descendants<BookmarkStart>());
        Assert.DoesNotContain("[", body.InnerText);
        Assert.Empty(new OpenXmlValidator().Validate(doc));

        // simple field: placeholder's formatting kept; a multi-line value becomes line breaks
        var name = body.Descendants<Run>().Single(o => o.InnerText == "ООО «Ромашка»");
        Assert.NotNull(name.RunProperties?.Bold);
        Assert.Equal("Организация: ООО «Ромашка».", paragraphs[0]);
        // Environment.NewLine is split into Text, Break, Text inside one run. InnerText ignores
        // the Break, so the two lines join below.
        Assert.Equal(new[] { "Text", "Break", "Text" }, body.Elements<Paragraph>().ElementAt(1).Descendants<Run>().Single()
            .ChildElements.Where(o => o is not RunProperties).Select(o => o.GetType().Name));
        Assert.Equal("г. Москваул. Ленина, 1", paragraphs[1]);
        // a bookmark with no element is emptied
        Assert.Equal("До после", paragraphs[2]);

        var tables = body.Elements<Table>().ToArray();
        var coloredCell = tables[0].Descendants<TableCell>().First();
        Assert.Equal("Высокий", coloredCell.InnerText);
        // The colour (0x12, 0xAB, 0xCD) becomes the cell shading fill in hex, "12ABCD".
        Assert.Equal("12ABCD", coloredCell.TableCellProperties!.Shading!.Fill!.Value);

        // one row per data row, values in place, the sacrificial row gone
        Assert.Equal(new[] { "№Опасность", "1Шум", "2Вибрация", "3Пыль" },
            tables[1].Elements<TableRow>().Select(o => o.InnerText));

        // image inserted and scaled to the 1" x 1" boundary (400 x 200 px keeps its aspect)
        var extent = body.Descendants<DW.Extent>().Single();
        // 1 inch is 914400 EMU. The width reaches the limit and the height is half of it, 457200.
        // The lower bounds allow a slightly smaller result from rounding.
        Assert.InRange(extent.Cx!.Value, 904000L, 914400L);
        Assert.InRange(extent.Cy!.Value, 452000L, 457200L);
        Assert.Single(doc.MainDocumentPart.ImageParts);

        Assert.Contains("Показано: внутри", paragraphs);
        Assert.DoesNotContain(paragraphs, o => o.StartsWith("Скрыто"));
    }

    [Fact]
    public async Task ProcessAsync_MakesPdfWithLibreOffice()
    {
        var template = new Template("Карта", SimpleTemplate());
        var elements = new IReportElement[] { new SimpleFieldElement("CompanyName", "ООО «Ромашка»") };

        // This and the next call need LibreOffice at LibreOfficeHome; "%PDF-" is the PDF file
        // signature.
        var pdf = Assert.Single(await CreateService().ProcessAsync(template, elements, ReportOutputFormat.Pdf));
        Assert.Equal("Карта.pdf", pdf.FileName);
        Assert.Equal("%PDF-", System.Text.Encoding.ASCII.GetString(pdf.Body, 0, 5));

        // The format flags combine, and the docx comes first; "PK" is the zip signature that
        // starts a docx.
        var both = await CreateService().ProcessAsync(template, elements, ReportOutputFormat.Docx | ReportOutputFormat.Pdf);
        Assert.Equal(new[] { "Карта.docx", "Карта.pdf" }, both.Select(o => o.FileName));
        Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(both[0].Body, 0, 2));
        Assert.Equal("%PDF-", System.Text.Encoding.ASCII.GetString(both[1].Body, 0, 5));
    }

    [Fact]
    public async Task ProcessAsync_RefusesBadInput()
    {
        // An image element with no data fails wrapped in ReportingException. The message quotes
        // the element's name, and the inner exception is MissingDataException.
        var noImage = await Assert.ThrowsAsync<ReportingException>(() => CreateService().ProcessAsync(
            new Template("Отчёт", WriteTemplate(P("Логотип: ", Mark("Image_Logo", "[logo]")))),
            new IReportElement[] { new ImageElement("Logo", null, null) }));
        Assert.Contains("\"Logo\"", noImage.Message);
        Assert.IsType<MissingDataException>(noImage.InnerException);

        // A bookmark named "_GoBack" is refused, and its name appears in the message.
        var badName = await Assert.ThrowsAsync<ReportingException>(() => CreateService().ProcessAsync(
            new Template("Отчёт", WriteTemplate(P("Поле: ", Mark("_GoBack", "[x]")))), new IReportElement[0]));
        Assert.Contains("_GoBack", badName.Message);

        // The constructor checks the LibreOffice path at once and names it in the exception.
        var noLibreOffice = Assert.ThrowsAny<Exception>(() => new Service(new LoggerFactory(), "/nonexistent/libreoffice"));
        Assert.Contains("/nonexistent/libreoffice", noLibreOffice.Message);
    }
}

/*
 * Replaces a bookmark with an inline picture built from the element's image stream. Process copies
 * the bytes into a new image part and reads the pixel size and resolution from them. It can scale
 * the pixel size to fit a boundary, then converts it to EMUs and builds a Drawing whose blip
 * points at the part's relationship id. The drawing goes into a new run before the start
 * container, and then the artifacts and both containers are removed. Drawing ids come from a
 * counter shared by all instances and guarded by a lock.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Pictures;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions;
using Microsoft.Extensions.Logging;
using static MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements.ImageElement;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using Pic = DocumentFormat.OpenXml.Drawing.Pictures;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl.Processors;

internal class ImageProcessor : AElementProcessor<ImageElement>, IReportElementProcessor
{
    /// <summary>
    /// In OpenXML drawing measurements, one inch is 914400 EMUs.
    /// </summary>
    private const double ENGLISH_METRIC_UNITS_PER_INCH = 914400;
    /// <summary>
    /// Fallback DPI used when the image reports a resolution of zero or less.
    /// </summary>
    private const double DEFAULT_RESOLUTION = 200;
    /// <summary>
    /// Because the counter is static, ids keep rising across every image the process handles, not
    /// just within one document. It is only changed under _syncO.
    /// </summary>
    private static UInt32Value _imageCounter = 0;
    private static readonly object _syncO = new object();

    public ImageProcessor(IReportElement element, ReportElementProcessorFactory processorFactory, ILogger logger) 
        : base(element, processorFactory)
    {
    }
    
    public void Process(BookmarkDescriptor bookmarkDescriptor, WordprocessingDocument wordDoc)
    {
        // An image without data cannot be rendered, so the method fails with MissingDataException
        // instead of leaving the bookmark in place.
        if (!_element.HasData)
            throw new MissingDataException("Element image is empty", _element.Name, MissingDataException.MissingDataKind.Image);

        // The part is always registered as GIF, whatever format the stream actually holds.
        var imagePart = wordDoc.MainDocumentPart.AddImagePart(ImagePartType.Gif);
        
        int width = 0;
        int height = 0;
        double wDpi = 0;
        double hDpi = 0;
        using (var stream = _element.Stream)
        {
            imagePart.FeedData(stream);
            // FeedData reads the stream to its end, so the stream is rewound before System.Drawing
            // reads the same bytes for size and resolution.
            stream.Seek(0, SeekOrigin.Begin);
            using (var image = System.Drawing.Image.FromStream(stream))
            {
                width = image.Width;
                height = image.Height;
                wDpi = image.HorizontalResolution > 0 ? image.HorizontalResolution : DEFAULT_RESOLUTION;
                hDpi = image.VerticalResolution > 0 ? image.VerticalResolution : DEFAULT_RESOLUTION;
            }
        }
        
        var rId = wordDoc.MainDocumentPart.GetIdOfPart(imagePart);
        
        // Pixels divided by DPI give inches, so the boundary is compared in inches. Example:
        // 800x600 px at 200 DPI is 4x3 in. Against a 2x2 boundary, max mode gives widthRate 0.5
        // and heightRate about 0.67, so the rate is 0.5 and the result is 400x300 px.
        if (_element.BoundarySize is { Width: var fitW, Height: var fitH })
        {
            var imgW = width / wDpi;
            var imgH = height / hDpi;
                
            double rate;
            // In max mode the image can only shrink: a side that already fits keeps rate 1, so an
            // image smaller than the box is never enlarged.
            if (_element.IsBoundaryMax)
            {
                var widthRate = imgW > fitW ? fitW / imgW : 1;
                var heightRate = imgH > fitH ? fitH / imgH : 1;
                rate = Math.Min(widthRate, heightRate);
            }
            else
            {
                // Otherwise the image is scaled up or down to the largest size that fits both
                // sides while keeping its aspect ratio. For example, a 4x3 in image in an 8x8 box
                // gets rate 2.
                rate = Math.Min(fitW / imgW, fitH / imgH);
            }
            // The cast to int truncates, so each side can lose a fraction of a pixel.
            width = (int)(width * rate);
            height = (int)(height * rate);
        }

        var element = CreateOpenXmlImageElement(rId, _element, width, height, wDpi, hDpi);

        // In WordprocessingML a drawing has to sit inside a run. The run is placed before the
        // start container so it takes the bookmark's place.
        var wordCtrl = new DocumentFormat.OpenXml.Wordprocessing.Run(element);
        bookmarkDescriptor.StartContainer.InsertBeforeSelf(wordCtrl);

        foreach (var artefact in bookmarkDescriptor.Artifacts)
        {
            artefact.Remove();
        }
        
        bookmarkDescriptor.StartContainer.Remove();
        bookmarkDescriptor.EndContainer.Remove();
    }


    /// <summary>
    /// Builds an inline, not floating, drawing with zero margins and a locked aspect ratio. Inline
    /// and Transform2D get the same EMU size. The counter is incremented and used for both ids
    /// inside the lock, so two concurrent calls never read the same value.
    /// </summary>
    private Drawing CreateOpenXmlImageElement(string imagePartId, ImageElement image, double width, double height, double wDpi, double hDpi)
    {
        Drawing element;
        lock (_syncO)
        {
            _imageCounter += 1;
            var (eW, eH) = GetEmuSize(width, height, wDpi, hDpi);
            element = new Drawing(
                new DW.Inline(
                    new DW.Extent { Cx = eW, Cy = eH },
                    new DW.EffectExtent
                    {
                        LeftEdge = 0L,
                        TopEdge = 0L,
                        RightEdge = 0L,
                        BottomEdge = 0L
                    },
                    new DW.DocProperties
                    {
                        Id = _imageCounter,
                        Name = Guid.NewGuid().ToString()
                    },
                    new DW.NonVisualGraphicFrameDrawingProperties(
                        new GraphicFrameLocks { NoChangeAspect = true }),
                    new Graphic(
                        new GraphicData(
                            new Pic.Picture(
                                new Pic.NonVisualPictureProperties(
                                    new Pic.NonVisualDrawingProperties
                                    {
                                        Id = _imageCounter,
                                        Name = image.FileName
                                    },
                                    new Pic.NonVisualPictureDrawingProperties()),
                                new Pic.BlipFill(
                                    new Blip(
                                        new BlipExtensionList(
                                            new BlipExtension
                                            {
                                                Uri = Guid.NewGuid().ToString()
                                            })
                                    )
                                    {
                                        // Links the picture to the image part added in Process
                                        // through that part's relationship id.
                                        Embed = imagePartId
                                    },
                                    new Stretch(
                                        new FillRectangle())),
                                new Pic.ShapeProperties(
                                    new Transform2D(
                                        new Offset { X = 0L, Y = 0L },
                                        new Extents { Cx = eW, Cy = eH }),
                                    new PresetGeometry(
                                        new AdjustValueList()
                                    )
                                    { Preset = ShapeTypeValues.Rectangle }))
                        )
                        {
                            // DrawingML picture namespace; it tells readers that the graphic data
                            // holds a picture element.
                            Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture"
                        })
                )
                {
                    DistanceFromTop = 0,
                    DistanceFromBottom = 0,
                    DistanceFromLeft = 0,
                    DistanceFromRight = 0
                });
        }

        return element;
    }
    
    /// <summary>
    /// Converts pixels to EMUs by way of inches. Example: 400 px at 200 DPI is 2 in, which is
    /// 1828800 EMUs. Any fraction is truncated.
    /// </summary>
    private (Int64Value W, Int64Value H) GetEmuSize(double width, double height, double wDpi, double hDpi)
    {
        return (W: (long)(width * ENGLISH_METRIC_UNITS_PER_INCH / wDpi), 
                H: (long)(height * ENGLISH_METRIC_UNITS_PER_INCH / hDpi));
    }

}

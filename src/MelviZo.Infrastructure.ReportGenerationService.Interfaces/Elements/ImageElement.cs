/*
 * Describes a named image for a report, held as a stream, with an optional size boundary and an
 * IsBoundaryMax flag.
 */
using System;
using System.Drawing;
using System.IO;

namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements
{
    public class ImageElement : ISingleElement
    {
        public string Name { get; }
        /// <summary>
        /// Depends only on the stream, so a null stream is accepted but marks the image as having
        /// no data.
        /// </summary>
        public bool HasData => Stream != null;
        public string FileName { get; }

        public Stream Stream { get; }

        public SizeF? BoundarySize { get; }

        public bool IsBoundaryMax { get; }

        public ImageElement(string name, string fileName, Stream stream, SizeF? boundarySize = null, bool isBoundaryMax = true)
        {
            // The name is mandatory: a null or blank name throws ArgumentException.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Image name shall be specified");
            }

            Name = name;
            // A blank file name falls back to the element name, e.g. name "logo" with fileName ""
            // gives FileName "logo".
            FileName = !string.IsNullOrWhiteSpace(fileName) ? fileName : name;
            Stream = stream;
            BoundarySize = boundarySize;
            IsBoundaryMax = isBoundaryMax;
        }
    }
}

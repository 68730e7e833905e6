/*
 * Document format flags, with Docx as the zero value and Pdf as the first bit.
 */
using System;

namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces
{
    [Flags]
    public enum ReportFormat
    {
        Docx = 0,
        Pdf = 1
    }
}

/*
 * Output format flags with None as zero, so Docx | Pdf gives 3.
 */
using System;

namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces
{
    [Flags]
    public enum ReportOutputFormat
    {
        None = 0,
        Docx = 1,
        Pdf = 2
    }
}

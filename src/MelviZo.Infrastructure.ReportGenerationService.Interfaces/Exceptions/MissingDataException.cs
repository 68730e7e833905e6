/*
 * A reporting error that records which field lacked data and whether that field was an image or a
 * plain field, optionally wrapping an inner exception.
 */
using System;

namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions
{
    public class MissingDataException : ReportingException
    {
        public string Field { get; }

        public MissingDataKind Kind { get; }

        public MissingDataException(string msg, string field, MissingDataKind kind) : base(msg)
        {
            Field = field;
            Kind = kind;
        }

        public MissingDataException(string msg, string field, MissingDataKind kind, Exception inner) : base(msg, inner)
        {
            Field = field;
            Kind = kind;
        }

        /// <summary>
        /// The two missing-data cases that Kind can report.
        /// </summary>
        public enum MissingDataKind
        {
            Image,
            Field
        }
    }
}

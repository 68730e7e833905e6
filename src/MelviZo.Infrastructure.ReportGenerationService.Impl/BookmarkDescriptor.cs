/*
 * Describes one template bookmark by its start and end markers and the bookmarks nested inside it,
 * and works out which document elements lie between the markers. Artifacts is recomputed on every
 * read, so it reflects the current tree after earlier edits.
 */
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl
{
    internal class BookmarkDescriptor
    {
        public string Name { get; }
        public BookmarkStart Start { get; }
        public BookmarkEnd End { get; }
        public BookmarkDescriptor[] NestedItems { get; }

        /// <summary>
        /// When Start has no following sibling, its parent is returned instead, so removing the
        /// container removes that whole parent.
        /// </summary>
        public OpenXmlElement StartContainer =>
            Start.NextSibling() != null
                ? Start
                : Start.Parent;

        public OpenXmlElement EndContainer => End;

        public OpenXmlElement[] Artifacts => GetArtifacts();

        public BookmarkDescriptor(string name, BookmarkStart start, BookmarkEnd end,
            BookmarkDescriptor[] nestedItems = null)
        {
            Name = name;
            Start = start;
            End = end;
            NestedItems = nestedItems ?? new BookmarkDescriptor[0];
        }

        private OpenXmlElement[] GetArtifacts()
        {
            var res = new System.Collections.Generic.List<OpenXmlElement>();

            // ElementsAfter yields Start's following siblings, and only those before End in
            // document order are kept.
            res.AddRange(Start.ElementsAfter().TakeWhile(o => o.IsBefore(End)));
            if (Start.Parent?.Descendants().Contains(End) == true)
            {
                return res.ToArray();
            }
            // End lies outside Start's parent, so the parent's following siblings are scanned.
            // Only their descendants that precede End are added, not the siblings themselves, and
            // the scan stops at the sibling that contains End.
            for (var sibling = Start.Parent?.NextSibling(); sibling != null && sibling != End; sibling = sibling.NextSibling())
            {
                var descendants = sibling.Descendants();
                res.AddRange(descendants.TakeWhile(o => o.IsBefore(End)));
                if (descendants.Contains(End))
                {
                    break;
                }
            }

            return res.ToArray();
        }
    }
}

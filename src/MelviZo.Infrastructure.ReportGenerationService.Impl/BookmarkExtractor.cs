/*
 * Finds the named bookmarks of a Word document and arranges them into a tree by nesting.
 * FindBookmarks walks the element tree to pair each BookmarkStart with its BookmarkEnd by id,
 * keyed by the short element name. GetPairs scans the raw inner XML with a regex to learn which
 * bookmark ranges enclose which. NestBookmarkDescriptors then joins the two by name, returning
 * top-level descriptors whose NestedItems hold the enclosed ones. Bookmark names must carry one of
 * the known prefixes, and each short name may occur only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl
{
    internal class BookmarkExtractor
    {
        private readonly Regex _reElementFullName;
        private readonly Regex _reBookmarkBackreference;
        private readonly Regex _reBookmarkName;

        public BookmarkExtractor()
        {
            // The prefix selects the element kind, and group 2 is the short name, which must begin
            // with a Latin or Cyrillic letter. Case is ignored, and characters after the allowed
            // run are dropped: "Image_logo_2" gives "logo_2".
            _reElementFullName = new Regex(
                @"^(Field|ColoredField|RepeatingBlock|ConditionalBlock|Image)_([a-zа-яё][-_a-zа-яё0-9]*)",
                RegexOptions.IgnoreCase);
            // Matches a bookmarkStart tag and captures its id in group 3. It then runs lazily to
            // the first bookmarkEnd carrying the same id; group 2 is the start tag itself.
            _reBookmarkBackreference =
                new Regex(
                    @"((\<w:bookmarkStart.*?w:id=""(\d+)"".*?\/>)(.|\s)*?\<w:bookmarkEnd.*?w:id=""\3"".*?\/>)");
            _reBookmarkName = new Regex(@"name=""(.*?)""");
        }


        public BookmarkDescriptor[] ExtractBookmarkDescriptors(OpenXmlElement documentPart)
        {
            var flatDescriptors = FindBookmarks(documentPart)
                .Select(o => new BookmarkDescriptor(o.Key, o.Value.Item1, o.Value.Item2))
                .ToArray();
            var raw = GetPairs(documentPart.InnerXml);

            return NestBookmarkDescriptors(flatDescriptors, raw);
        }

        /// <summary>
        /// Matches do not overlap, so a bookmark lying inside another is consumed by the outer
        /// match. Recursing on the text between the outer start and end tags finds those inner
        /// pairs and stores them as Nested.
        /// </summary>
        private RawXmlBookmarkPair[] GetPairs(string input, List<RawXmlBookmarkPair> result = null)
        {
            result = result ?? new List<RawXmlBookmarkPair>();
            var matches = _reBookmarkBackreference.Matches(input);
            foreach (Match match in matches)
            {
                var tagStart = match.Success ? match.Groups[2].Value : null;
                var tagName = match.Success ? _reBookmarkName.Match(tagStart).Groups[1].Value : null;
                var tagEndStart = match.Value.LastIndexOf("<w:bookmarkEnd");
                // For a match "<start/>X<end/>" the mid section is "X", running from after the
                // start tag up to the last bookmarkEnd in the match.
                var midSection = match.Value.Substring(tagStart.Length, tagEndStart - tagStart.Length);

                result.Add(new RawXmlBookmarkPair(ExtractElementName(tagName), midSection, GetPairs(midSection)));
            }

            return result.ToArray();
        }

        private BookmarkDescriptor[] NestBookmarkDescriptors(BookmarkDescriptor[] descriptors,
            RawXmlBookmarkPair[] pairs, List<BookmarkDescriptor> result = null)
        {
            result = result ?? new List<BookmarkDescriptor>();
            foreach (var pair in pairs)
            {
                // A raw pair whose name has no tree-based descriptor throws a plain Exception
                // rather than ReportingException.
                var descriptor = descriptors.FirstOrDefault(o => o.Name == pair.Name) ??
                                 throw new Exception($"Descriptor named \"{pair.Name}\" isn't found");
                var nestedDescriptors = NestBookmarkDescriptors(descriptors, pair.Nested);
                // A new descriptor is built because the flat one has no nested items. The returned
                // array holds only the pairs passed in; nested ones live in NestedItems.
                result.Add(new BookmarkDescriptor(descriptor.Name, descriptor.Start, descriptor.End, nestedDescriptors));
            }

            return result.ToArray();
        }

        private Dictionary<string, (BookmarkStart, BookmarkEnd)> FindBookmarks(OpenXmlElement documentPart,
            Dictionary<string, (BookmarkStart, BookmarkEnd)> pairedBookmarks = null,
            Dictionary<string, BookmarkStart> startingBookmarks = null)
        {
            pairedBookmarks = pairedBookmarks ?? new Dictionary<string, (BookmarkStart, BookmarkEnd)>();
            startingBookmarks = startingBookmarks ?? new Dictionary<string, BookmarkStart>();

            foreach (var p in documentPart.Elements())
            {
                var start = p as BookmarkStart;
                if (start != null)
                {
                    // Starts are collected by id across the whole recursion and never removed, and
                    // a repeated id makes Dictionary.Add throw.
                    startingBookmarks.Add(start.Id, start);
                }

                var end = p as BookmarkEnd;
                if (end != null)
                {
                    foreach (var bm in startingBookmarks)
                    {
                        if (end.Id == bm.Key)
                        {
                            var bookmarkNameValue = ExtractElementName(bm.Value.Name);
                            if (string.IsNullOrWhiteSpace(bookmarkNameValue))
                            {
                                throw new ReportingException(
                                    $"Element with an empty name or unknown one encountered: {bm.Value.Name}");
                            }

                            // Duplicated elements in template for some unknown reason
                            if (pairedBookmarks.ContainsKey(bookmarkNameValue))
                            {
                                throw new ReportingException("Duplicating elements found: " + bookmarkNameValue);
                            }

                            // The key is the short name without its prefix, so "Field_x" and
                            // "Image_x" collide and raise the duplicate error above.
                            pairedBookmarks.Add(bookmarkNameValue, (bm.Value, end));
                        }
                    }
                }

                // Recursion is depth-first in document order, so starts inside an element are
                // recorded before ends that follow them.
                FindBookmarks(p, pairedBookmarks, startingBookmarks);
            }

            return pairedBookmarks;
        }


        private string ExtractElementName(string fullName)
        {
            var m = _reElementFullName.Match(fullName);
            if (!m.Success)
            {
                throw new ReportingException("Unable to parse element name: " + fullName +
                                             ". Perhaps, some prefix is missing (\"Field_*\" or alike)");
            }

            return m.Groups[2].Value;
        }

        private class RawXmlBookmarkPair
        {
            public string Name { get; set; }
            public string Body { get; set; }
            public RawXmlBookmarkPair[] Nested { get; set; }

            public RawXmlBookmarkPair(string name, string body, RawXmlBookmarkPair[] nested = null)
            {
                Name = name;
                Body = body;
                Nested = nested ?? new RawXmlBookmarkPair[0];
            }
        }
    }
}

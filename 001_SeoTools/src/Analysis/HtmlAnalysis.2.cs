/*
 * Counts anchor links in a parsed HTML document: all of them, or only those internal or external
 * to a page URL, optionally counting each distinct link once. GetAllLinks lazily yields usable
 * href values, and each count method enumerates it once. Internal and external distinct counts
 * resolve hrefs to absolute URIs through UriUtils.ParseUrl, while their plain counts test raw
 * hrefs with UriUtils.IsInternalUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelDna.Integration;
using HtmlAgilityPack;
using SeoTools.Utils;

namespace SeoTools.Analysis
{
    /// <summary>
    ///     Methods to do some analysis of HTML content.
    /// </summary>
    public static class HtmlAnalysis
    {
        public static int LinkCount(HtmlDocument doc, bool distinct)
        {
            var allLinks = GetAllLinks(doc);
            // Distinct mode drops everything from the last '#', so "page#a" and "page#b" count as
            // one, while "page" and "/page" stay separate because hrefs are not resolved against
            // any base.
            if (distinct)
                return allLinks.Select(a => {
                                                   var hashPos = a.LastIndexOf('#');
                                                   if (hashPos > -1)
                                                       a = a.Substring(0, hashPos);
                                                   return a;
                                               }).Distinct()
                               .Count();

            return allLinks.Count();
        }

        public static int LinkCountInternal(HtmlDocument doc, string pageUrl, bool distinct)
        {
            // pageUrl must be an absolute URI, since the Uri constructor throws on relative or
            // malformed input.
            var baseUri = new Uri(pageUrl);
            var allLinks = GetAllLinks(doc);
            if (distinct)
                return allLinks.Select(uri => {
                                           var parsed = UriUtils.ParseUrl(uri, baseUri, true, out var isInternal);
                                           // External links map to null and are filtered out next,
                                           // so only resolved internal URIs reach Distinct.
                                           return isInternal ? parsed.AbsoluteUri : null;
                                       })
                               .Where(uri => uri != null)
                               .Distinct()
                               .Count();

            return allLinks.Count(uri => UriUtils.IsInternalUrl(uri, baseUri));
        }

        public static int LinkCountExternal(HtmlDocument doc, string pageUrl, bool distinct)
        {
            var baseUri = new Uri(pageUrl);
            var allLinks = GetAllLinks(doc);
            if (distinct)
                return allLinks.Select(uri => {
                                           var parsed = UriUtils.ParseUrl(uri, baseUri, true, out var isInternal);
                                           return isInternal ? null : parsed.AbsoluteUri;
                                       })
                               .Where(uri => uri != null)
                               .Distinct()
                               .Count();

            // Uses the negated predicate, so plain internal and external counts add up to
            // LinkCount with distinct false.
            return allLinks.Count(uri => !UriUtils.IsInternalUrl(uri, baseUri));
        }

        private static IEnumerable<string> GetAllLinks(HtmlDocument doc)
        {
            var dom = doc.DocumentNode;
            // SelectNodes returns null rather than an empty list when no anchor exists.
            var links = dom.SelectNodes("//a");
            if (links != null)
                foreach (var node in links)
                {
                    var href = node.Attributes["href"];
                    if (href != null)
                    {
                        var url = href.Value;
                        // Skips empty hrefs and script or data URLs; only the data: prefix is
                        // matched ignoring case.
                        if (!string.IsNullOrEmpty(url) && !url.StartsWith("javascript:") &&
                            !url.StartsWith("data:", StringComparison.InvariantCultureIgnoreCase))
                            yield return url;
                    }
                }
        }
    }
}

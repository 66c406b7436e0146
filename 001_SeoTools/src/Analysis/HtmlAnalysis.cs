/*
 * Counts the links on a parsed HTML page: all links, internal ones or external ones. Each count
 * can be every occurrence or distinct targets only. Every count reads the same href list, which
 * skips empty values, in-page anchors starting with # and javascript: links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using SeoTools.Utils;

namespace SeoTools.Analysis {
  public static class HtmlAnalysis {
    public static int LinkCount(HtmlDocument doc, bool distinct) {
      if (distinct) {
        return _LinkHrefs(doc)
          .Select(e => {
            var index = e.LastIndexOf('#');
            if (index > -1) {
              e = e.Substring(0, index);
            }

            return e;
          })
          .Distinct()
          .Count();
      }

      return _LinkHrefs(doc).Count();
    }

    public static int LinkCountInternal(HtmlDocument doc, string pageUrl, bool distinct) {
      var pageUri = new Uri(pageUrl);

      if (distinct) {
        return _LinkHrefs(doc)
          .Select(e => {
            // Each href is parsed against the page URL and compared by its AbsoluteUri, so
            // different spellings of the same target count once.
            var href = e.ParseUrl(pageUri, true, out var isInternal);
            if (isInternal) {
              return href.AbsoluteUri;
            }

            return null;
          })
          .Where(e => e != null)
          .Distinct()
          .Count();
      }

      // Non-distinct counting tests each href with IsInternalUrl instead, and repeated links each
      // count.
      return _LinkHrefs(doc)
        .Count(e => e.IsInternalUrl(pageUri));
    }

    public static int LinkCountExternal(HtmlDocument doc, string pageUrl, bool distinct) {
      var pageUri = new Uri(pageUrl);

      if (distinct) {
        return _LinkHrefs(doc)
          .Select(e => {
            var href = e.ParseUrl(pageUri, true, out var isInternal);
            if (!isInternal) {
              return href.AbsoluteUri;
            }

            return null;
          })
          .Where(e => e != null)
          .Distinct()
          .Count();
      }

      return _LinkHrefs(doc)
        .Count(e => !e.IsInternalUrl(pageUri));
    }

    private static IEnumerable<string> _LinkHrefs(HtmlDocument doc) {
      // SelectNodes returns null rather than an empty collection when no link matches, which is
      // why the null check is needed.
      var nodes = doc.DocumentNode.SelectNodes("//a[@href!='']");
      if (nodes != null) {
        foreach (var node in nodes) {
          if (node.Attributes["href"] != null) {
            var href = node.Attributes["href"].Value;
            if (!string.IsNullOrEmpty(href) && !href.StartsWith("#") &&
                !href.StartsWith("javascript:", StringComparison.InvariantCultureIgnoreCase)) {
              yield return href;
            }
          }
        }
      }
    }
  }
}

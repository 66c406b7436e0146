/*
 * Measures the visible text of a parsed HTML page: word count, byte size in a given encoding,
 * occurrences of a string, and keyword density. Every measure runs over GetTextNodes. It yields
 * each non-blank text node outside script and style elements, with tags and entities removed and
 * whitespace normalized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using HtmlAgilityPack;
using SeoTools.Utils;

namespace SeoTools.Analysis {
  public static class HtmlTextAnalysis {
    public static readonly char[] SPLIT_WORDS = {' ', ',', ';', '"', '(', ')'};

    public static int WordCount(HtmlDocument doc) {
      return GetTextNodes(doc)
        .Sum(text => text.Split(SPLIT_WORDS, StringSplitOptions.RemoveEmptyEntries).Length);
    }

    public static UI.TaskPaneWizard.ResultCell[,] KeywordDensity(HtmlDocument doc, int noWords, int minPhraseLength, int minOccurrences) {
      var textNodes = GetTextNodes(doc);
      var counter = new HashCounter<string>();
      // Phrases are built inside each text node separately, so no phrase spans two nodes. For
      // example, "Hello <b>world</b>" with noWords 2 yields no phrase. Filtering and counting
      // otherwise match TextAnalysis.KeywordDensity.
      foreach (var text in textNodes) {
        _Permutations(text, noWords)
          .Select(e => e.ToLower())
          .Select(e => e.EatLeft(c => !char.IsLetterOrDigit(c)))
          .Select(e => e.EatRight(c => !char.IsLetterOrDigit(c)))
          .Where(e => e.Length >= minPhraseLength)
          .Where(e => e.Any(char.IsLetterOrDigit))
          .Where(e => e.Count(f => f.Equals(' ')) == noWords - 1)
          .Each(e => counter.Add(e));
      }

      // Shares are taken over the phrases kept from all nodes together, counted before the
      // minOccurrences cut.
      var total = (double) counter.Values.Sum();
      var selection = counter.Keys
        .Where(e => counter[e] >= minOccurrences)
        .OrderByDescending(e => counter[e]).ThenBy(e => e)
        .Select(e => new UI.TaskPaneWizard.ResultCell[] {
          new UI.TaskPaneWizard.ResultCell(e),
          new UI.TaskPaneWizard.ResultCell(counter[e]),
          new UI.TaskPaneWizard.ResultCell(counter[e] / total),
        })
        .ToList();

      return UI.TaskPaneWizard.TaskPaneWizardUtils.ConvertToResultCellArray(selection);
    }

    private static List<string> _Permutations(string line, int ofLength, char separator = ' ') {
      var results = new List<string>();
      var parts = line.Split(separator).Select(e => e.Trim()).Where(e => !string.IsNullOrEmpty(e)).ToList();
      // Fewer words in a node than ofLength make the bound zero or negative, so that node gives no
      // phrases.
      for (int i = 0, loopTo = parts.Count() - ofLength + 1; i < loopTo; i++) {
        results.Add(string.Join(separator.ToString(), parts.Skip(i).Take(ofLength).ToArray()));
      }

      return results;
    }

    public static int CalculateTextSize(HtmlDocument doc, Encoding encoding) {
      // Sums the encoded byte length of each cleaned node, so removed markup and the space between
      // nodes are not counted. GetBytes adds no byte order mark; "é" counts 2 bytes in UTF-8.
      return GetTextNodes(doc)
        .Sum(text => encoding.GetBytes(text).Length);
    }

    public static int CountOccurrencesInText(HtmlDocument doc, string countOccurrencesOfString, bool ignoreCase) {
      // Matches are counted within each node, so a string split across two nodes is not found.
      return GetTextNodes(doc)
        .Sum(text => text.CountOccurrences(countOccurrencesOfString, ignoreCase));
    }

    public static IEnumerable<string> GetTextNodes(HtmlDocument doc) {
      return GetTextNodes(doc.DocumentNode);
    }

    public static IEnumerable<string> GetTextNodes(HtmlNode root) {
      // The path starts with //, so it searches the whole document that root belongs to, not only
      // the nodes under root. SelectNodes returns null when nothing matches.
      var matchNodes = root.SelectNodes("//text()[normalize-space(.) != '']");
      if (matchNodes == null) {
        yield break;
      }

      foreach (var matchNode in matchNodes) {
        var parentNode = matchNode.ParentNode;
        // Only the direct parent is checked: text directly inside script or style is skipped, and
        // a text node with no parent is kept.
        if (parentNode == null || (!parentNode.Name.Equals("script", StringComparison.CurrentCultureIgnoreCase) &&
                                   !parentNode.Name.Equals("style", StringComparison.CurrentCultureIgnoreCase))) {
          // Each node is cleaned with the same steps TextAnalysis.GetText uses, and nodes that
          // clean down to nothing are dropped below.
          var text = matchNode.InnerText.Trim();

          text = text.StripTags();
          text = WebUtility.HtmlDecode(text);

          text = text.NormalizeWhitespace();
          text = text.Replace("\0", "");
          text = text.Trim();

          if (!text.Equals("")) {
            yield return text;
          }
        }
      }
    }
  }
}

/*
 * Computes keyword density for a block of text. Markup is stripped and whitespace is normalized.
 * Every run of noWords consecutive words becomes a phrase, which is lowercased, trimmed of leading
 * and trailing non-alphanumeric characters, filtered and counted. The result has one row per
 * phrase with its count and its share of all counted phrases, sorted by count with ties in
 * alphabetical order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using SeoTools.Utils;

namespace SeoTools.Analysis {
  public static class TextAnalysis {
    public static readonly char[] SPLIT_WORDS = {' ', ',', ';', '"', '(', ')'};

    public static UI.TaskPaneWizard.ResultCell[,] KeywordDensity(string text, int noWords, int minPhraseLength, int minOccurrences) {
      var txt = GetText(text);
      var counter = new HashCounter<string>();
      // Example with noWords 2 on "Red cat, red cat!": the raw phrases are "Red cat,", "cat, red"
      // and "red cat!". Trimming gives "red cat" twice and "cat, red" once. The space-count check
      // drops phrases that lost a word in trimming, such as "- cat" becoming "cat".
      _Permutations(txt, noWords)
        .Select(e => e.ToLower())
        .Select(e => e.EatLeft(c => !char.IsLetterOrDigit(c)))
        .Select(e => e.EatRight(c => !char.IsLetterOrDigit(c)))
        .Where(e => e.Length >= minPhraseLength)
        .Where(e => e.Any(char.IsLetterOrDigit))
        .Where(e => e.Count(f => f.Equals(' ')) == noWords - 1)
        .Each(e => counter.Add(e));

      // The total covers every phrase that passed the filters, counted before the minOccurrences
      // cut, so each share is out of all kept phrases, not only the listed ones.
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

    /// <summary>
    /// Sliding window over space-separated words. Four words with ofLength 2 give three phrases.
    /// Fewer words than ofLength give none, because the loop bound is then zero or negative.
    /// </summary>
    private static List<string> _Permutations(string line, int ofLength, char separator = ' ') {
      var results = new List<string>();
      var parts = line.Split(separator).Select(e => e.Trim()).Where(e => !string.IsNullOrEmpty(e)).ToList();
      for (int i = 0, loopTo = parts.Count() - ofLength + 1; i < loopTo; i++) {
        results.Add(string.Join(separator.ToString(), parts.Skip(i).Take(ofLength).ToArray()));
      }

      return results;
    }

    /// <summary>
    /// Tags are stripped before entities are decoded, so text that decodes to angle brackets never
    /// passes through StripTags.
    /// </summary>
    public static string GetText(string text) {
      text = StringUtils.StripTags(text);
      text = WebUtility.HtmlDecode(text);

      text = StringUtils.NormalizeWhitespace(text);
      text = text.Replace("\0", "");
      text = text.Trim();

      return text;
    }

  }
}

/*
 * Computes keyword density for phrases of a fixed word count. GetText strips tags, decodes HTML
 * entities and normalizes whitespace. _Permutations slides a window of noWords words across the
 * cleaned text. KeywordDensity lowercases each phrase, trims non-alphanumeric characters from its
 * ends, filters and counts it. It returns rows of phrase, count and share of all counted phrases,
 * ordered by count descending and then alphabetically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeoTools.Utils;
using ExcelDna.Integration;
using SeoTools.UI.TaskPaneWizard;
using System.Web.UI;
using System.Net;
using System.Web;

namespace SeoTools.Analysis
{
    public static class TextAnalysis
    {
        public static readonly char[] SPLIT_WORDS = { ' ', ',', ';', '\"', '(', ')' };


        public static ResultCell[,] KeywordDensity(string text, int noWords, int minPhraseLength, int minOccurrences)
        {
            // clean the text
            string keywordDensityText = GetText(text);

            HashCounter<string> counter = new HashCounter<string>();
            // Trimming can shrink a phrase, so the space-count check drops any phrase that lost a
            // word: with noWords 2, the phrase "a -" trims to "a", has no space and is discarded.
            _Permutations(keywordDensityText, noWords)
                .Select(e => e.ToLower())
                .Select(e => e.EatLeft(c => !Char.IsLetterOrDigit(c)))
                .Select(e => e.EatRight(c => !Char.IsLetterOrDigit(c)))
                .Where(e => e.Length >= minPhraseLength)
                .Where(e => e.Any(Char.IsLetterOrDigit))
                .Where(e => e.Count(f => f.Equals(' ')) == noWords - 1)
                .Each(e => counter.Add(e));

            // The total includes phrases that minOccurrences removes later, so the shares in the
            // result need not add up to 1.
            double total = counter.Values.Sum();
            ResultCell[,] result = counter.Keys
                .Where(e => counter[e] >= minOccurrences)
                .OrderByDescending(e => counter[e])
                .ThenBy(e => e)
                .Select(e => new ResultCell[] { new ResultCell(e), new ResultCell(counter[e]), new ResultCell(counter[e] / total) })
                .ToList()
                .ConvertToResultCellArray();
            return result;
        }

        // permutations based on words (space separated)
        private static List<string> _Permutations(string line, int ofLength, char separator = ' ')
        {
            List<string> result = new List<string>();
            List<string> lineWords = line.Split(separator).Select(e => e.Trim()).Where(e => !String.IsNullOrEmpty(e)).ToList();
            // A text of 5 words with ofLength 2 gives n = 4 windows; with fewer words than
            // ofLength, n is zero or negative and the list stays empty.
            for (int i = 0, n = lineWords.Count() - ofLength + 1; i < n; ++i)
                result.Add(String.Join(separator.ToString(), lineWords.Skip(i).Take(ofLength).ToArray()));
            return result;
        }

        public static string GetText(string text)
        {
            // Tags are stripped before entities are decoded, so an encoded "&lt;b&gt;" survives as
            // literal text rather than being removed.
            text = StringUtils.StripTags(text);

            text = WebUtility.HtmlDecode(text);
            text = StringUtils.NormalizeWhitespace(text);
            text = text.Replace("\0", "");

            text = text.Trim();

            return text;
        }
    }
}

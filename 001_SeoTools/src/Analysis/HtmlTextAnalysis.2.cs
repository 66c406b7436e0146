using HtmlAgilityPack;
using System.Collections.Generic;
using System.Linq;
using System;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using System.Text;

namespace SeoTools.Analysis
{
    public static class HtmlTextAnalysis
    {
        /// <summary>
        /// Array of chars to use to split up sentences to words.
        /// </summary>
        public static readonly char[] SPLIT_WORDS = { ' ', ',', '.', '!', '?', '\t', '\r', '\n', '"' };

        /// <summary>
        /// Calculates the number of words in the text of <c>doc</c>.
        /// </summary>
        /// <param name="doc">HtmlDocument to check number of words in.</param>
        /// <returns>Number of words in text of <c>doc</c>.</returns>
        public static int WordCount(HtmlDocument doc)
        {
            // Splits on punctuation as well as whitespace, so this count can differ from the
            // space-separated word count used for keyword density.
            return GetTextNodes(doc).Sum(i => i.Split(SPLIT_WORDS, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        /// <summary>
        /// Calculates the keyword density in the text of <c>doc</c>.
        /// </summary>
        /// <param name="doc">HtmlDocument to calculate keyword density of.</param>
        /// <param name="noWords">Number to use as N in N-gram, i.e. 3 give trigrams.</param>
        /// <param name="minPhraseLength">Minimum number of letters in the phrase.</param>
        /// <param name="minOccurrences">Minimum number of occurrences of the phrase.</param>
        /// <returns>Keyword density of <c>doc</c>.</returns>
        public static ResultCell[,] KeywordDensity(
            HtmlDocument doc, 
            int noWords,
            int minPhraseLength,
            int minOccurrences)
        {
            // Select all text in <c>doc</c>.
            var keywords = GetTextNodes(doc)
                .SelectMany(i => GetNGrams(i, noWords))
                .Select(i => i.ToLower())
                .Select(i => i.EatLeft(j => !char.IsLetterOrDigit(j)))
                .Select(i => i.EatRight(j => !char.IsLetterOrDigit(j)))
                .Where(i => i.Length >= minPhraseLength)
                .Where(i => i.Any(char.IsLetterOrDigit))
                .Where(i => i.Count(j => j.Equals(' ')) == noWords - 1);

            // Create a hash counter to count keywords.
            var keywordCounter = new HashCounter<string>();
            // The query is lazy and runs here. After edge punctuation is trimmed, a phrase whose
            // outer word was only punctuation has fewer spaces and fails the word-count filter, so
            // only phrases of exactly noWords words are counted.
            foreach (var keyword in keywords)
            {
                keywordCounter.Add(keyword);
            }

            // Includes phrases later dropped by minOccurrences, so the shares need not sum to 1;
            // for example, 3 of 200 phrases gives 0.015. When nothing is counted, no rows are
            // built, so there is no division by zero.
            double totalCount = keywordCounter.Values.Sum();

            // Create a result table.
            var tableData = keywordCounter.Keys
                .Where(i => keywordCounter[i] >= minOccurrences)
                .OrderByDescending(i => keywordCounter[i])
                .ThenBy(i => i)
                .Select(i => new[] 
                { 
                    new ResultCell(i), 
                    new ResultCell(keywordCounter[i]),
                    new ResultCell(keywordCounter[i] / totalCount)
                })
                .ToList();

            // Rows are ordered by count descending, with ties broken alphabetically.
            return TaskPaneWizardUtils.ToResultGridFromRows(tableData);
        }

        /// <summary>
        /// Gets all N-grams of <c>a</c> with length <c>i</c>.
        /// </summary>
        /// <param name="a">Text to get N-grams from.</param>
        /// <param name="i">Number to use as N in N-grams built up from text.</param>
        /// <returns>List of N_grams of <c>a</c> with length <c>i</c>.</returns>
        static List<string> GetNGrams(string a, int i, char split = ' ')
        {
            List<string> ngrams = new List<string>();

            List<string> words = Enumerable.ToList(a.Split(split).Select(w => w.Trim()).Where(w => !string.IsNullOrEmpty(w)));

            int j = 0;
            // With 5 words and i = 3 this gives 3 trigrams; with fewer than i words it is zero or
            // less and no N-grams are returned.
            int runs = words.Count() - i + 1;

            while (j < runs)
            {
                ngrams.Add(string.Join(split.ToString(), words.Skip(j).Take(i).ToArray()));
                j++;
            }

            return ngrams;
        }

        /// <summary>
        /// Calculates the size in bytes of <c>doc</c>.
        /// </summary>
        /// <param name="doc">HtmlDocument to calculate text size of.</param>
        /// <param name="encoding">Encoding to use when converting text to count bytes.</param>
        /// <returns>Size of <c>doc</c> in bytes.</returns>
        public static int CalculateTextSize(HtmlDocument doc, Encoding encoding)
        {
            var countLength = GetTextNodes(doc).Sum(i => encoding.GetBytes(i).Length);
            return countLength;
        }

        public static int CountOccurrencesInText(HtmlDocument doc, string countOccurrencesOfString, bool ignoreCase)
        {
            // Counted per text node, so a match spanning two nodes is not counted.
            return GetTextNodes(doc).Sum(i => i.CountOccurrences(countOccurrencesOfString, ignoreCase));
        }
        public static IEnumerable<string> GetTextNodes(HtmlDocument doc)
        {
            return GetTextNodes(doc.DocumentNode);
        }

        /// <summary>
        /// Only the direct parent is checked for script or style.
        /// </summary>
        public static IEnumerable<string> GetTextNodes(HtmlNode root)
        {
            // Get all text from nodes, skip text inside script and style nodes.
            var query = from i in root.DescendantsAndSelf()
                        where i.NodeType == HtmlNodeType.Text
                        let parent = i.ParentNode
                        where parent == null
                              || (!parent.Name.Equals("script", StringComparison.CurrentCultureIgnoreCase)
                                  && !parent.Name.Equals("style", StringComparison.CurrentCultureIgnoreCase))
                        select i.InnerText.Trim();

            foreach (var text in query)
            {
                var s = text.StripTags();
                s = System.Net.WebUtility.HtmlDecode(s);
                s = s.NormalizeWhitespace();
                s = s.Replace("", "");
                s = s.Trim();
                // Nodes left empty after cleanup are dropped, so they add no words or bytes.
                if (!string.IsNullOrEmpty(s))
                {
                    yield return s;
                }
            }
        }
    }
}

using HtmlAgilityPack;
using SeoTools.Utils.Linq;
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace SeoTools.Utils
{
	public static class HtmlDocumentUtils
	{
		public static string GetInnerText(HtmlDocument doc, string xpath, string attribute = null)
		{
			return HtmlDocumentUtils.GetInnerText(doc.DocumentNode, xpath, attribute);
		}

		/// <summary>
		/// Empty strings are dropped before joining, so blank nodes add no extra separators.
		/// </summary>
		public static string GetInnerText(HtmlNode doc, string xpath, string attribute = null)
		{
			return string.Join(Module1.adf<string>(447102577u), (from text in HtmlDocumentUtils.GetInnerTexts(doc, xpath, attribute, Module1.adc<string>(1410008014u))
																 where !string.IsNullOrEmpty(text)
																 select text).ToArray<string>());
		}

		public static string[] GetInnerTexts(HtmlDocument doc, string xpath, string attribute = null, string mode = "text")
		{
			return HtmlDocumentUtils.GetInnerTexts(doc.DocumentNode, xpath, attribute, mode);
		}

		/// <summary>
		/// Prefixes are removed in a fixed order: count, then name, then join. Combined prefixes
		/// only take effect when nested in that order.
		/// </summary>
		public static string[] GetInnerTexts(HtmlNode doc, string xpath, string attribute = null, string mode = "text")
		{
			bool count = false;
			bool nameOnly = false;
			bool join = false;
			if (xpath.StartsWith(Module1.adh<string>(3934442222u)))
			{
				// Drops a six-character prefix and the final character, so a 20-character input
				// leaves 13.
				xpath = xpath.Substring(6, xpath.Length - 7);
				count = true;
			}
			if (xpath.StartsWith(Module1.adh<string>(2997978657u)))
			{
				xpath = xpath.Substring(5, xpath.Length - 6);
				nameOnly = true;
			}
			if (xpath.StartsWith(Module1.ade<string>(2148852487u)))
			{
				xpath = xpath.Substring(4, xpath.Length - 5);
				join = true;
			}
			string[] result = new string[0];
			HtmlNodeCollection nodes = doc.SelectNodes(xpath);
			// An attribute takes precedence over mode and the name and join prefixes. Missing
			// attributes yield empty strings, so each result still lines up with its node.
			if (nodes != null && !string.IsNullOrEmpty(attribute))
			{
				result = (from node in new LinqWrapper<HtmlNode>(nodes)
						  select (node.Attributes[attribute] == null) ? "" : node.Attributes[attribute].Value.Trim()).ToArray<string>();
			}
			else if (nodes != null && mode.Equals(Module1.adh<string>(2321089292u)))
			{
				result = (from node in new LinqWrapper<HtmlNode>(nodes)
						  select node.OuterHtml).ToArray<string>();
			}
			else if (nodes != null && mode.Equals(Module1.adf<string>(2800166243u)))
			{
				// Matches of the pattern become line breaks before tags are stripped, so these
				// breaks survive the stripping.
				result = new LinqWrapper<HtmlNode>(nodes)
					.Select(node => node.OuterHtml)
					.Select(text => new Regex(Module1.ade<string>(3068032947u)).Replace(text, Environment.NewLine))
					.Select(text => StringUtils.StripTags(text))
					.Select(text => WebUtility.HtmlDecode(text))
					.ToArray<string>();
			}
			else if (nameOnly && nodes != null)
			{
				result = new string[]
				{
					nodes.Select((HtmlNode node) => node.Name).FirstOrDefault<string>()
				};
			}
			else if (join && nodes != null)
			{
				// When a node with that element name is directly followed by a text node, that
				// trailing text is appended to the node's text.
				result = (from node in new LinqWrapper<HtmlNode>(nodes)
						  select WebUtility.HtmlDecode(StringUtils.StripTags(node.InnerText + ((node.Name == Module1.ade<string>(995783050u) && node.NextSibling != null && node.NextSibling.NodeType == HtmlNodeType.Text) ? node.NextSibling.InnerText : "")))).ToArray<string>();
			}
			else if (nodes != null)
			{
				// Same as the join branch, but whitespace is also normalized for each item.
				result = (from node in new LinqWrapper<HtmlNode>(nodes)
						  select StringUtils.NormalizeWhitespace(WebUtility.HtmlDecode(StringUtils.StripTags(node.InnerText + ((node.Name == Module1.adf<string>(3057185960u) && node.NextSibling != null && node.NextSibling.NodeType == HtmlNodeType.Text) ? node.NextSibling.InnerText : ""))))).ToArray<string>();
			}
			// The count covers every item, including empty ones.
			if (count)
			{
				return new string[]
				{
					result.Length.ToString()
				};
			}
			// All items are joined into one string, so the caller gets a single element.
			if (join)
			{
				return new string[]
				{
					string.Join(Module1.adh<string>(2836216150u), result)
				};
			}
			return result;
		}
	}
}

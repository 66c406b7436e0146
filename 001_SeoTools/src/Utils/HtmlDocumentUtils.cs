/*
 * Runs a path expression against a parsed HTML page and turns the matched nodes into strings:
 * attribute values, outer or inner HTML, text with line breaks kept, tag-stripped text, the first
 * element's name, a count, or one comma-joined line. The document overloads only pass on the root
 * node. GetInnerText joins the non-empty strings from GetInnerTexts with "; ".
 */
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
		public static String GetInnerText(HtmlDocument doc, String xpath, string attribute = null)
		{
			return GetInnerText(doc.DocumentNode, xpath, attribute);
		}

		public static String GetInnerText(HtmlNode doc, String xpath, string attribute = null)
		{

			var join = GetInnerTexts(doc, xpath, attribute, "text");

			return String.Join("; ", join.Where(e => !String.IsNullOrEmpty(e)).ToArray());
		}

		// The node's own text without tags, decoded, trimmed and with its whitespace normalised, e.g. the
		// anchor text of a link.
		public static String GetInnerText(this HtmlNode node)
		{
			return StringUtils.NormalizeWhitespace(WebUtility.HtmlDecode(StringUtils.StripTags(node.InnerText))).Trim();
		}

		public static String[] GetInnerTexts(HtmlDocument doc, String xpath, String attribute = null, String mode = "text")
		{
			return GetInnerTexts(doc.DocumentNode, xpath, attribute, mode);
		}

		public static String[] GetInnerTexts(HtmlNode doc, String xpath, String attribute = null, String mode = "text")
		{
			var countOnly = false;
			var name = false;
			var outputCsv = false;

			// The wrappers count(...), name(...) and csv(...) are removed by dropping the prefix
			// and the last character, so 'count(//a)' is searched as '//a'; the checks run in this
			// order.
			if (xpath.StartsWith("count(") == true)
			{
				xpath = xpath.Substring(6, xpath.Length - 7);
				countOnly = true;
			}
			if (xpath.StartsWith("name(") == true)
			{
				xpath = xpath.Substring(5, xpath.Length - 6);
				name = true;
			}

			if (xpath.StartsWith("csv(") == true)
			{
				xpath = xpath.Substring(4, xpath.Length - 5);
				outputCsv = true;
			}

			var retval = new String[] { };

			var texts = doc.SelectNodes(xpath);

			// With no match the path is tried again in lower case; if that still finds nothing the
			// result stays empty, so count gives "0" and csv gives one empty string.
			if (texts == null)
			{
				texts = doc.SelectNodes(xpath.ToLower());
			}

			if (texts != null)
			{
				// A non-empty attribute takes priority over every mode; a node without that
				// attribute gives an empty string, so it is still counted.
				if (!String.IsNullOrEmpty(attribute))
				{
					retval = new LinqWrapper<HtmlNode>(texts).Select(e => e.Attributes[attribute] != null ? e.Attributes[attribute].Value.Trim() : "").ToArray();
				}
				else if (mode.Equals("html"))
				{
					//Outer HTML
					retval = texts.Select(e => e.OuterHtml).ToArray();
				}
				else if (mode.Equals("innerhtml"))
				{
					retval = texts.Select(e => e.InnerHtml).ToArray();
				}
				else if (mode.Equals("formatted"))
				{
					retval = texts.Select(e => e.OuterHtml)
						.Select(e => new Regex(@"<(br|BR)\b[^>]*>").Replace(e, Environment.NewLine))
						.Select(e => StringUtils.StripTags(e))
						.Select(e => WebUtility.HtmlDecode(e)).ToArray();
				} else if (name)
				{
					retval = new String[] { texts.Select(n => n.Name).FirstOrDefault() };
				}
				else if (outputCsv)
				{
					// For a link element, the text node right after it is appended before tags are
					// stripped and entities decoded; the default branch below does the same and
					// also normalises whitespace.
					retval = texts.Select(e => WebUtility.HtmlDecode(
					    StringUtils.StripTags(e.InnerText +
						    (e.Name == "link" && e.NextSibling != null && e.NextSibling.NodeType == HtmlNodeType.Text
							    ? e.NextSibling.InnerText
							    : ""))
						)).ToArray();
				}
				else
				{
					retval = texts.Select(e => StringUtils.NormalizeWhitespace(WebUtility.HtmlDecode(StringUtils.StripTags(e.InnerText +
						    (e.Name == "link" && e.NextSibling != null && e.NextSibling.NodeType == HtmlNodeType.Text
							    ? e.NextSibling.InnerText
							    : ""))))).ToArray();
				}
			}

			if (countOnly)
			{
				return new string[] { retval.Length.ToString() };
			}

			if (outputCsv)
			{
				return new string[] { String.Join(", ", retval) };
			}

			return retval;
		}
	}
}

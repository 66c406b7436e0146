/*
 * Holds a map from lower-case two-letter country codes to English country names, with a lookup
 * that ignores case and a list sorted by name for pickers. The map is built on the first read of
 * Codes, and that same instance serves every later call. Resolve and GetListItems both read
 * through Codes, so neither needs a set-up call first and either may be the first to trigger the
 * build.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SeoTools.Utils
{
	public static class ISOCountryCodes
	{
		/// <summary>
		/// Null until Codes first runs _BuildDictionary; after that it holds the one shared map,
		/// whose keys are all lower case and are compared case-sensitively.
		/// </summary>
		private static IDictionary<String, String> _codes;

		public static List<ListItem> GetListItems()
		{
			// Each entry becomes an item whose Value is the code in upper case and whose Label is
			// the country name, so 'us' gives Value 'US' and Label 'United States'; items are
			// ordered by name using the default string comparison, which puts 'Afghanistan' before
			// 'Albania'.
			var items = Codes.Keys.Select(key => new ListItem() { Label = Codes[key], Value = key.ToUpper() }).OrderBy(e => e.Label)
				.ToList();

			// A blank first item with a null Value is placed ahead of the sorted names so that a
			// picker can show no choice, which makes the list one entry longer than Codes.
			items.Insert(0, new ListItem() { Label = "", Value = null });

			return items;
		}

		/// <summary>
		/// Builds the map on the first read and returns that same object after that; callers get
		/// the live dictionary, so anything they add or remove changes later lookups and picker
		/// lists.
		/// </summary>
		public static IDictionary<String, String> Codes
		{
			get
			{
				if (_codes == null)
				{
					_BuildDictionary();
				}
				return _codes;
			}
		}

		public static String Resolve(String code)
		{
			// The input is lowered first because every key is lower case, so 'US', 'Us' and 'us'
			// all give 'United States'; a code that is not in the map, such as 'xx', gives null
			// instead of throwing, and code must not be null because ToLower is called on it.
			code = code.ToLowerInvariant();
			if (!Codes.ContainsKey(code))
			{
				return null;
			}
			return Codes[code.ToLower()];
		}

		private static void _BuildDictionary()
		{
			// Uses the default case-sensitive comparer, which is why the keys are written in lower
			// case and Resolve lowers its input; a key added here with capitals would never be
			// found by Resolve.
			_codes = new Dictionary<string, string>();
			// Each code may appear only once, because Add throws on a repeated key and that would
			// surface on the first read of Codes from any caller.
			_codes.Add("ad", "Andorra");
			_codes.Add("ae", "United Arab Emirates");
			_codes.Add("af", "Afghanistan");
			_codes.Add("ag", "Antigua and Barbuda");
			_codes.Add("ai", "Anguilla");
			_codes.Add("al", "Albania");
			_codes.Add("am", "Armenia");
			_codes.Add("an", "Netherlands Antilles");
			_codes.Add("ao", "Angola");
			_codes.Add("aq", "Antarctica");
			_codes.Add("ar", "Argentina");
			_codes.Add("as", "American Samoa");
			_codes.Add("at", "Austria");
			_codes.Add("au", "Australia");
			_codes.Add("aw", "Aruba");
			_codes.Add("az", "Azerbaijan");
			_codes.Add("ba", "Bosnia and Herzegovina");
			_codes.Add("bb", "Barbados");
			_codes.Add("bd", "Bangladesh");
			_codes.Add("be", "Belgium");
			_codes.Add("bf", "Burkina Faso");
			_codes.Add("bg", "Bulgaria");
			_codes.Add("bh", "Bahrain");
			_codes.Add("bi", "Burundi");
			_codes.Add("bj", "Benin");
			_codes.Add("bl", "Saint Barthélemy");
			_codes.Add("bm", "Bermuda");
			_codes.Add("bn", "Brunei Darussalam");
			_codes.Add("bo", "Bolivia");
			_codes.Add("bq", "Bonaire, St. Eustatius, and Saba");
			_codes.Add("br", "Brazil");
			_codes.Add("bs", "Bahamas");
			_codes.Add("bt", "Bhutan");
			_codes.Add("bv", "Bouvet Island");
			_codes.Add("bw", "Botswana");
			_codes.Add("by", "Belarus");
			_codes.Add("bz", "Belize");
			_codes.Add("ca", "Canada");
			_codes.Add("cc", "Cocos Islands");
			_codes.Add("cf", "Central African Republic");
			_codes.Add("cg", "Congo");
			_codes.Add("ch", "Switzerland");
			_codes.Add("ci", "Côte D'Ivoire");
			_codes.Add("ck", "Cook Islands");
			_codes.Add("cl", "Chile");
			_codes.Add("cm", "Cameroon");
			_codes.Add("cn", "China");
			_codes.Add("co", "Colombia");
			_codes.Add("cr", "Costa Rica");
			_codes.Add("cu", "Cuba");
			_codes.Add("cv", "Cape Verde");
			_codes.Add("cw", "Curaçao");
			_codes.Add("cx", "Christmas Island");
			_codes.Add("cy", "Cyprus");
			_codes.Add("cz", "Czech Republic");
			_codes.Add("de", "Germany");
			_codes.Add("dj", "Djibouti");
			_codes.Add("dk", "Denmark");
			_codes.Add("dm", "Dominica");
			_codes.Add("do", "Dominican Republic");
			_codes.Add("dz", "Algeria");
			_codes.Add("ec", "Ecuador");
			_codes.Add("ee", "Estonia");
			_codes.Add("eg", "Egypt");
			_codes.Add("eh", "Western Sahara");
			_codes.Add("er", "Eritrea");
			_codes.Add("es", "Spain");
			_codes.Add("et", "Ethiopia");
			_codes.Add("fi", "Finland");
			_codes.Add("fj", "Fiji");
			_codes.Add("fk", "Falkland Islands");
			_codes.Add("fm", "Micronesia");
			_codes.Add("fo", "Faeroe Islands");
			_codes.Add("fr", "France");
			_codes.Add("ga", "Gabon");
			_codes.Add("gb", "United Kingdom");
			_codes.Add("gd", "Grenada");
			_codes.Add("ge", "Georgia");
			_codes.Add("gf", "French Guiana");
			_codes.Add("gg", "Guernsey");
			_codes.Add("gh", "Ghana");
			_codes.Add("gi", "Gibraltar");
			_codes.Add("gl", "Greenland");
			// Names are kept exactly as written, including commas and inverted word order, and
			// GetListItems sorts by this text, so 'Gambia, The' is listed among the G names.
			_codes.Add("gm", "Gambia, The");
			_codes.Add("gn", "Guinea");
			_codes.Add("gp", "Guadeloupe");
			_codes.Add("gq", "Equatorial Guinea");
			_codes.Add("gr", "Greece");
			_codes.Add("gs", "South Georgia and The South Sandwich Islands");
			_codes.Add("gt", "Guatemala");
			_codes.Add("gu", "Guam");
			_codes.Add("gw", "Guinea-Bissau");
			_codes.Add("gy", "Guyana");
			_codes.Add("hk", "Hong Kong");
			_codes.Add("hm", "Heard Island and Mcdonald Islands");
			_codes.Add("hn", "Honduras");
			_codes.Add("hr", "Croatia");
			_codes.Add("ht", "Haiti");
			_codes.Add("hu", "Hungary");
			_codes.Add("id", "Indonesia");
			_codes.Add("ie", "Ireland");
			_codes.Add("il", "Israel");
			_codes.Add("im", "Isle Of Man");
			_codes.Add("in", "India");
			_codes.Add("io", "British Indian Ocean Territory");
			_codes.Add("iq", "Iraq");
			_codes.Add("ir", "Iran");
			_codes.Add("is", "Iceland");
			_codes.Add("it", "Italy");
			_codes.Add("je", "Jersey");
			_codes.Add("jm", "Jamaica");
			_codes.Add("jo", "Jordan");
			_codes.Add("jp", "Japan");
			_codes.Add("ke", "Kenya");
			_codes.Add("kg", "Kyrgyzstan");
			_codes.Add("kh", "Cambodia");
			_codes.Add("ki", "Kiribati");
			_codes.Add("km", "Comoros");
			_codes.Add("kn", "Saint Kitts and Nevis");
			_codes.Add("kp", "North Korea");
			_codes.Add("kr", "South Korea");
			_codes.Add("kw", "Kuwait");
			_codes.Add("ky", "Cayman Islands");
			_codes.Add("kz", "Kazakhstan");
			_codes.Add("la", "Lao People'S Democratic Republic");
			_codes.Add("lb", "Lebanon");
			_codes.Add("lc", "Saint Lucia");
			_codes.Add("li", "Liechtenstein");
			_codes.Add("lk", "Sri Lanka");
			_codes.Add("lr", "Liberia");
			_codes.Add("ls", "Lesotho");
			_codes.Add("lt", "Lithuania");
			_codes.Add("lu", "Luxembourg");
			_codes.Add("lv", "Latvia");
			_codes.Add("ly", "Libya");
			_codes.Add("ma", "Morocco");
			_codes.Add("mc", "Monaco");
			_codes.Add("md", "Moldova");
			_codes.Add("me", "Montenegro");
			_codes.Add("mf", "Saint Martin");
			_codes.Add("mg", "Madagascar");
			_codes.Add("mh", "Marshall Islands");
			_codes.Add("mk", "Macedonia");
			_codes.Add("ml", "Mali");
			_codes.Add("mm", "Myanmar");
			_codes.Add("mn", "Mongolia");
			_codes.Add("mo", "Macao");
			_codes.Add("mp", "Northern Mariana Islands");
			_codes.Add("mq", "Martinique");
			_codes.Add("mr", "Mauritania");
			_codes.Add("ms", "Montserrat");
			_codes.Add("mt", "Malta");
			_codes.Add("mu", "Mauritius");
			_codes.Add("mv", "Maldives");
			_codes.Add("mw", "Malawi");
			_codes.Add("mx", "Mexico");
			_codes.Add("my", "Malaysia");
			_codes.Add("mz", "Mozambique");
			_codes.Add("na", "Namibia");
			_codes.Add("nc", "New Caledonia");
			_codes.Add("ne", "Niger");
			_codes.Add("nf", "Norfolk Island");
			_codes.Add("ng", "Nigeria");
			_codes.Add("ni", "Nicaragua");
			_codes.Add("nl", "Netherlands");
			_codes.Add("no", "Norway");
			_codes.Add("np", "Nepal");
			_codes.Add("nr", "Nauru");
			_codes.Add("nu", "Niue");
			_codes.Add("nz", "New Zealand");
			_codes.Add("om", "Oman");
			_codes.Add("pa", "Panama");
			_codes.Add("pe", "Peru");
			_codes.Add("pf", "French Polynesia");
			_codes.Add("pg", "Papua New Guinea");
			_codes.Add("ph", "Philippines");
			_codes.Add("pk", "Pakistan");
			_codes.Add("pl", "Poland");
			_codes.Add("pm", "Saint Pierre and Miquelon");
			_codes.Add("pn", "Pitcairn");
			_codes.Add("pr", "Puerto Rico");
			_codes.Add("ps", "Palestinian Territories");
			_codes.Add("pt", "Portugal");
			_codes.Add("pw", "Palau");
			_codes.Add("py", "Paraguay");
			_codes.Add("qa", "Qatar");
			_codes.Add("re", "Réunion");
			_codes.Add("ro", "Romania");
			_codes.Add("rs", "Serbia");
			_codes.Add("ru", "Russian Federation");
			_codes.Add("rw", "Rwanda");
			_codes.Add("sa", "Saudi Arabia");
			_codes.Add("sb", "Solomon Islands");
			_codes.Add("sc", "Seychelles");
			_codes.Add("sd", "Sudan");
			_codes.Add("se", "Sweden");
			_codes.Add("sg", "Singapore");
			_codes.Add("sh", "Saint Helena");
			_codes.Add("si", "Slovenia");
			_codes.Add("sj", "Svalbard and Jan Mayen");
			_codes.Add("sk", "Slovakia");
			_codes.Add("sl", "Sierra Leone");
			_codes.Add("sm", "San Marino");
			_codes.Add("sn", "Senegal");
			_codes.Add("so", "Somalia");
			_codes.Add("sr", "Suriname");
			_codes.Add("ss", "South Sudan");
			_codes.Add("st", "Sao Tome and Principe");
			_codes.Add("sv", "El Salvador");
			_codes.Add("sx", "Sint Maarten");
			_codes.Add("sy", "Syrian Arab Republic");
			_codes.Add("sz", "Swaziland");
			_codes.Add("tc", "Turks and Caicos Islands");
			_codes.Add("td", "Chad");
			_codes.Add("tf", "French Southern Territories");
			_codes.Add("tg", "Togo");
			_codes.Add("th", "Thailand");
			_codes.Add("tj", "Tajikistan");
			_codes.Add("tk", "Tokelau");
			_codes.Add("tl", "Timor-Leste");
			_codes.Add("tm", "Turkmenistan");
			_codes.Add("tn", "Tunisia");
			_codes.Add("to", "Tonga");
			_codes.Add("tr", "Turkey");
			_codes.Add("tt", "Trinidad and Tobago");
			_codes.Add("tv", "Tuvalu");
			_codes.Add("tw", "Taiwan");
			_codes.Add("tz", "Tanzania");
			_codes.Add("ua", "Ukraine");
			_codes.Add("ug", "Uganda");
			_codes.Add("um", "United States Minor Outlying Islands");
			_codes.Add("us", "United States");
			_codes.Add("uy", "Uruguay");
			_codes.Add("uz", "Uzbekistan");
			_codes.Add("va", "Vatican City");
			_codes.Add("vc", "Saint Vincent and The Grenadines");
			_codes.Add("ve", "Venezuela");
			// Entries need not be in code order: lookups do not depend on insertion order and
			// GetListItems sorts by name, so 'wf' placed before 'vg' changes no output.
			_codes.Add("wf", "Wallis and Futuna");
			_codes.Add("vg", "Virgin Islands, British");
			_codes.Add("vi", "Virgin Islands, U.S.");
			_codes.Add("vn", "Viet Nam");
			_codes.Add("ws", "Samoa");
			_codes.Add("vu", "Vanuatu");
			_codes.Add("ye", "Yemen");
			_codes.Add("yt", "Mayotte");
			_codes.Add("za", "South Africa");
			_codes.Add("zm", "Zambia");
			_codes.Add("zw", "Zimbabwe");
		}
	}
}

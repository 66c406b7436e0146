/*
 * Holds a map from language codes and language-region codes to readable names such as
 * 'English/United States', with a lookup that ignores case. The map is filled on the first read of
 * Codes and then reused for every call. Resolve reads through Codes, so no set-up call is needed.
 */
using System;
using System.Collections.Generic;

namespace SeoTools.Utils
{
	public static class ISOLocaleCodes
	{
		/// <summary>
		/// Null until the first read of Codes; after that it holds the shared map, whose comparer
		/// ignores case, so keys keep their mixed case as written.
		/// </summary>
		private static IDictionary<String, String> _codes;

		/// <summary>
		/// Returns the same mutable dictionary on every read, so changes a caller makes show up in
		/// later Resolve results.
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
			// Lowering does not affect matching because the comparer ignores case: 'EN-us' becomes
			// 'en-us' and still resolves to 'English/United States'. A code must match a whole
			// key, so 'en_US' gives null, and 'en' on its own also gives null because only
			// regional forms of English are listed. The code must not be null, because ToLower is
			// called on it.
			code = code.ToLower();
			if (!Codes.ContainsKey(code))
			{
				return null;
			}
			return Codes[code.ToLower()];
		}

		private static void _BuildDictionary()
		{
			// OrdinalIgnoreCase compares character by character without culture rules, so
			// 'Cy-az-AZ' and 'cy-az-az' count as one key; two entries that differ only in case
			// would make Add throw on the first read.
			_codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			_codes.Add("af-ZA", "Afrikaans/South Africa");
			_codes.Add("sq", "Albanian");
			_codes.Add("sq-AL", "Albanian/Albania");
			_codes.Add("ar-DZ", "Arabic/Algeria");
			_codes.Add("ar-BH", "Arabic/Bahrain");
			_codes.Add("ar-EG", "Arabic/Egypt");
			_codes.Add("ar-IQ", "Arabic/Iraq");
			_codes.Add("ar-JO", "Arabic/Jordan");
			_codes.Add("ar-KW", "Arabic/Kuwait");
			_codes.Add("ar-LB", "Arabic/Lebanon");
			_codes.Add("ar-LY", "Arabic/Libya");
			_codes.Add("ar-MA", "Arabic/Morocco");
			_codes.Add("ar-OM", "Arabic/Oman");
			_codes.Add("ar-QA", "Arabic/Qatar");
			_codes.Add("ar-SA", "Arabic/Saudi Arabia");
			_codes.Add("ar-SY", "Arabic/Syria");
			_codes.Add("ar-TN", "Arabic/Tunisia");
			_codes.Add("ar-AE", "Arabic/United Arab Emirates");
			_codes.Add("ar-YE", "Arabic/Yemen");
			_codes.Add("hy-AM", "Armenian/Armenia");
			// These codes put a script tag, 'Cy' or 'Lt', before the language and region, and they
			// only match as whole strings, so 'az-Cyrl-AZ' does not find this entry.
			_codes.Add("Cy-az-AZ", "Azeri (Cyrillic)/Azerbaijan");
			_codes.Add("Lt-az-AZ", "Azeri (Latin)/Azerbaijan");
			_codes.Add("eu-ES", "Basque/Basque");
			_codes.Add("be-BY", "Belarusian/Belarus");
			_codes.Add("bg-BG", "Bulgarian/Bulgaria");
			_codes.Add("ca-ES", "Catalan/Catalan");
			// Bare language codes such as 'zh' are keys separate from their regional forms, and
			// Resolve never falls back from 'zh-XX' to 'zh', so a region that is not listed gives
			// null.
			_codes.Add("zh", "Chinese");
			_codes.Add("zh-CN", "Chinese/China");
			_codes.Add("zh-HK", "Chinese/Hong Kong SAR");
			_codes.Add("zh-MO", "Chinese/Macau SAR");
			_codes.Add("zh-SG", "Chinese/Singapore");
			_codes.Add("zh-TW", "Chinese/Taiwan");
			_codes.Add("zh-CHS", "Chinese (Simplified)");
			_codes.Add("zh-CHT", "Chinese (Traditional)");
			_codes.Add("hr-HR", "Croatian/Croatia");
			_codes.Add("cs-CZ", "Czech/Czech Republic");
			_codes.Add("da-DK", "Danish/Denmark");
			_codes.Add("div-MV", "Dhivehi/Maldives");
			_codes.Add("nl-BE", "Dutch/Belgium");
			_codes.Add("nl-NL", "Dutch/The Netherlands");
			_codes.Add("en-AU", "English/Australia");
			_codes.Add("en-BZ", "English/Belize");
			_codes.Add("en-CA", "English/Canada");
			_codes.Add("en-CB", "English/Caribbean");
			_codes.Add("en-IE", "English/Ireland");
			_codes.Add("en-JM", "English/Jamaica");
			_codes.Add("en-NZ", "English/New Zealand");
			_codes.Add("en-PH", "English/Philippines");
			_codes.Add("en-ZA", "English/South Africa");
			_codes.Add("en-TT", "English/Trinidad and Tobago");
			_codes.Add("en-GB", "English/United Kingdom");
			_codes.Add("en-US", "English/United States");
			_codes.Add("en-ZW", "English/Zimbabwe");
			_codes.Add("et-EE", "Estonian/Estonia");
			_codes.Add("fo-FO", "Faroese/Faroe Islands");
			_codes.Add("fa-IR", "Farsi/Iran");
			_codes.Add("fi-FI", "Finnish/Finland");
			_codes.Add("fr-BE", "French/Belgium");
			_codes.Add("fr-CA", "French/Canada");
			_codes.Add("fr-FR", "French/France");
			_codes.Add("fr-LU", "French/Luxembourg");
			_codes.Add("fr-MC", "French/Monaco");
			_codes.Add("fr-CH", "French/Switzerland");
			_codes.Add("gl-ES", "Galician/Galician");
			_codes.Add("ka-GE", "Georgian/Georgia");
			_codes.Add("de-AT", "German/Austria");
			_codes.Add("de-DE", "German/Germany");
			_codes.Add("de-LI", "German/Liechtenstein");
			_codes.Add("de-LU", "German/Luxembourg");
			_codes.Add("de-CH", "German/Switzerland");
			_codes.Add("el-GR", "Greek/Greece");
			_codes.Add("gu-IN", "Gujarati/India");
			_codes.Add("he-IL", "Hebrew/Israel");
			_codes.Add("hi-IN", "Hindi/India");
			_codes.Add("hu-HU", "Hungarian/Hungary");
			_codes.Add("is-IS", "Icelandic/Iceland");
			_codes.Add("id-ID", "Indonesian/Indonesia");
			_codes.Add("it-IT", "Italian/Italy");
			_codes.Add("it-CH", "Italian/Switzerland");
			_codes.Add("ja-JP", "Japanese/Japan");
			_codes.Add("kn-IN", "Kannada/India");
			_codes.Add("kk-KZ", "Kazakh/Kazakhstan");
			// Some bare codes here, such as 'rw', 'se' and 'sa', are also keys in ISOCountryCodes,
			// where they name a country, so the same input resolves to different text in each map.
			_codes.Add("rw", "Kinyarwanda");
			_codes.Add("kok-IN", "Konkani/India");
			_codes.Add("ko-KR", "Korean/Korea");
			_codes.Add("ky-KZ", "Kyrgyz/Kazakhstan");
			_codes.Add("lv-LV", "Latvian/Latvia");
			_codes.Add("lt-LT", "Lithuanian/Lithuania");
			// Not every name takes the 'Language/Region' form: this entry and the Chinese script
			// entries have no slash, so anything that splits names on '/' can get a single part.
			_codes.Add("mk-MK", "Macedonian (FYROM)");
			_codes.Add("ms-BN", "Malay/Brunei");
			_codes.Add("ms-MY", "Malay/Malaysia");
			_codes.Add("mr-IN", "Marathi/India");
			_codes.Add("mn-MN", "Mongolian/Mongolia");
			_codes.Add("se", "Northern Sami");
			_codes.Add("nb-NO", "Norwegian (Bokmål)/Norway");
			_codes.Add("nn-NO", "Norwegian (Nynorsk)/Norway");
			_codes.Add("pl-PL", "Polish/Poland");
			_codes.Add("pt-BR", "Portuguese/Brazil");
			_codes.Add("pt-PT", "Portuguese/Portugal");
			_codes.Add("pa-IN", "Punjabi/India");
			_codes.Add("ro-RO", "Romanian/Romania");
			_codes.Add("ru-RU", "Russian/Russia");
			_codes.Add("sm", "Samoan");
			_codes.Add("sg", "Sango");
			_codes.Add("sa", "Sanskrit");
			_codes.Add("sa-IN", "Sanskrit/India");
			_codes.Add("sc", "Sardinian");
			_codes.Add("sr", "Serbian");
			_codes.Add("Cy-sr-SP", "Serbian (Cyrillic)/Serbia");
			_codes.Add("Lt-sr-SP", "Serbian (Latin)/Serbia");
			_codes.Add("sn", "Shona");
			_codes.Add("sd", "Sindhi");
			_codes.Add("si", "Sinhala");
			_codes.Add("sk", "Slovak");
			_codes.Add("sk-SK", "Slovak/Slovakia");
			_codes.Add("sl", "Slovenian");
			_codes.Add("sl-SI", "Slovenian/Slovenia");
			_codes.Add("so", "Somali");
			_codes.Add("st", "Sotho");
			_codes.Add("es-AR", "Spanish/Argentina");
			_codes.Add("es-BO", "Spanish/Bolivia");
			_codes.Add("es-CL", "Spanish/Chile");
			_codes.Add("es-CO", "Spanish/Colombia");
			_codes.Add("es-CR", "Spanish/Costa Rica");
			_codes.Add("es-DO", "Spanish/Dominican Republic");
			_codes.Add("es-EC", "Spanish/Ecuador");
			_codes.Add("es-SV", "Spanish/El Salvador");
			_codes.Add("es-GT", "Spanish/Guatemala");
			_codes.Add("es-HN", "Spanish/Honduras");
			_codes.Add("es-MX", "Spanish/Mexico");
			_codes.Add("es-NI", "Spanish/Nicaragua");
			_codes.Add("es-PA", "Spanish/Panama");
			_codes.Add("es-PY", "Spanish/Paraguay");
			_codes.Add("es-PE", "Spanish/Peru");
			_codes.Add("es-PR", "Spanish/Puerto Rico");
			_codes.Add("es-ES", "Spanish/Spain");
			_codes.Add("es-UY", "Spanish/Uruguay");
			_codes.Add("es-VE", "Spanish/Venezuela");
			_codes.Add("su", "Sundanese");
			_codes.Add("sw", "Swahili");
			_codes.Add("sw-KE", "Swahili/Kenya");
			_codes.Add("ss", "Swati");
			_codes.Add("sv", "Swedish");
			_codes.Add("sv-FI", "Swedish/Finland");
			_codes.Add("sv-SE", "Swedish/Sweden");
			_codes.Add("syr-SY", "Syriac/Syria");
			_codes.Add("tl", "Tagalog");
			_codes.Add("ty", "Tahitian");
			_codes.Add("tg", "Tajik");
			_codes.Add("ta", "Tamil");
			_codes.Add("ta-IN", "Tamil/India");
			_codes.Add("tt", "Tatar");
			_codes.Add("tt-RU", "Tatar/Russia");
			_codes.Add("te", "Telugu");
			_codes.Add("te-IN", "Telugu/India");
			_codes.Add("th", "Thai");
			_codes.Add("th-TH", "Thai/Thailand");
			_codes.Add("ti", "Tigrinya");
			// 'to' maps to the text 'Tonga' here as a language name, the same text the country map
			// gives for its own 'to' key.
			_codes.Add("to", "Tonga");
			_codes.Add("ts", "Tsonga");
			_codes.Add("tn", "Tswana");
			_codes.Add("tr", "Turkish");
			_codes.Add("tr-TR", "Turkish/Turkey");
			_codes.Add("tk", "Turkmen");
			_codes.Add("tw", "Twi");
			_codes.Add("ug", "Uighur");
			_codes.Add("uk", "Ukrainian");
			_codes.Add("uk-UA", "Ukrainian/Ukraine");
			_codes.Add("ur", "Urdu");
			_codes.Add("ur-PK", "Urdu/Pakistan");
			_codes.Add("uz", "Uzbek");
			_codes.Add("Cy-uz-UZ", "Uzbek (Cyrillic)/Uzbekistan");
			_codes.Add("Lt-uz-UZ", "Uzbek (Latin)/Uzbekistan");
			_codes.Add("wa", "Walloon");
			_codes.Add("ve", "Venda");
			_codes.Add("vi", "Vietnamese");
			_codes.Add("vi-VN", "Vietnamese/Vietnam");
			_codes.Add("vo", "Volapük");
			_codes.Add("wo", "Wolof");
			_codes.Add("xh", "Xhosa");
			_codes.Add("yi", "Yiddish");
			_codes.Add("yo", "Yoruba");
			_codes.Add("za", "Zhuang");
			_codes.Add("zu", "Zulu");
		}

		

	}
}

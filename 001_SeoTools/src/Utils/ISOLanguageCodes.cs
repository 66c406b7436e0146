/*
 * Maps two-letter ISO 639-1 language codes to English language names. The table is built only
 * once, on first use. The Codes property builds the shared dictionary lazily through
 * _BuildDictionary on its first read and returns that same instance on every later read. Resolve
 * lowercases its input before looking it up there, so callers can pass codes in any letter case. A
 * code that is not in the table resolves to null rather than throwing.
 */
using System;
using System.Collections.Generic;

namespace SeoTools.Utils
{
    public static class ISOLanguageCodes
    {
        /// <summary>
        /// Null until the first read of Codes; after that it holds the one dictionary every caller
        /// shares.
        /// </summary>
        private static IDictionary<string, string> _codes;

        /// <summary>
        /// Returns the live dictionary, not a copy, so anything a caller adds or removes changes
        /// what every later Resolve sees. Its keys are lowercase and it uses the default
        /// case-sensitive string comparer, so direct lookups here must already be lowercase, unlike
        /// calls to Resolve.
        /// </summary>
        public static IDictionary<string, string> Codes
        {
            get
            {
                // The null check runs on each read; once _codes is set, later reads go straight to
                // the return.
                if (_codes == null)
                {
                    _BuildDictionary();
                }

                return _codes;
            }
        }

        /// <summary>
        /// Returns the language name for a code, or null when the code is not listed.
        /// </summary>
        public static string Resolve(string code)
        {
            // Lowercasing first makes lookups case-insensitive: "EN" becomes "en" and resolves to
            // "English". A null code throws NullReferenceException here, before any lookup.
            code = code.ToLowerInvariant();
            // Reading Codes here also triggers the one-time build if no earlier call has done it.
            if (!Codes.ContainsKey(code))
            {
                // Unknown codes, including longer tags such as "en-us", return null instead of the
                // KeyNotFoundException the indexer would raise.
                return null;
            }

            return Codes[code.ToLower()];
        }

        /// <summary>
        /// Fills the table with one entry per two-letter code. Dictionary.Add throws
        /// ArgumentException on a repeated key, so listing a code twice would make the first read
        /// of Codes fail.
        /// </summary>
        private static void _BuildDictionary()
        {
            _codes = new Dictionary<string, string>();
            // Keys must stay lowercase, since Resolve lowercases its input before matching.
            _codes.Add("aa", "Afar");
            _codes.Add("ab", "Abkhazian");
            _codes.Add("ae", "Avestan");
            _codes.Add("af", "Afrikaans");
            _codes.Add("ak", "Akan");
            _codes.Add("am", "Amharic");
            _codes.Add("an", "Aragonese");
            _codes.Add("ar", "Arabic");
            _codes.Add("as", "Assamese");
            _codes.Add("av", "Avaric");
            _codes.Add("ay", "Aymara");
            _codes.Add("az", "Azerbaijani");
            _codes.Add("ba", "Bashkir");
            _codes.Add("be", "Belarusian");
            _codes.Add("bg", "Bulgarian");
            _codes.Add("bh", "Bihari languages");
            _codes.Add("bi", "Bislama");
            _codes.Add("bm", "Bambara");
            _codes.Add("bn", "Bengali");
            _codes.Add("bo", "Tibetan");
            _codes.Add("br", "Breton");
            _codes.Add("bs", "Bosnian");
            _codes.Add("ca", "Catalan");
            _codes.Add("ce", "Chechen");
            _codes.Add("ch", "Chamorro");
            _codes.Add("co", "Corsican");
            _codes.Add("cr", "Cree");
            _codes.Add("cs", "Czech");
            _codes.Add("cu", "Church Slavic");
            _codes.Add("cv", "Chuvash");
            _codes.Add("cy", "Welsh");
            _codes.Add("da", "Danish");
            _codes.Add("de", "German");
            _codes.Add("dv", "Divehi");
            _codes.Add("dz", "Dzongkha");
            _codes.Add("ee", "Ewe");
            _codes.Add("el", "Greek");
            _codes.Add("en", "English");
            _codes.Add("eo", "Esperanto");
            _codes.Add("es", "Spanish");
            _codes.Add("et", "Estonian");
            _codes.Add("eu", "Basque");
            _codes.Add("fa", "Persian");
            _codes.Add("ff", "Fulah");
            _codes.Add("fi", "Finnish");
            _codes.Add("fj", "Fijian");
            _codes.Add("fo", "Faroese");
            _codes.Add("fr", "French");
            _codes.Add("fy", "Western Frisian");
            _codes.Add("ga", "Irish");
            _codes.Add("gd", "Gaelic");
            _codes.Add("gl", "Galician");
            _codes.Add("gn", "Guarani");
            _codes.Add("gu", "Gujarati");
            _codes.Add("gv", "Manx");
            _codes.Add("ha", "Hausa");
            _codes.Add("he", "Hebrew");
            _codes.Add("hi", "Hindi");
            _codes.Add("ho", "Hiri Motu");
            _codes.Add("hr", "Croatian");
            _codes.Add("ht", "Haitian");
            _codes.Add("hu", "Hungarian");
            _codes.Add("hy", "Armenian");
            _codes.Add("hz", "Herero");
            _codes.Add("ia", "Interlingua");
            _codes.Add("id", "Indonesian");
            _codes.Add("ie", "Interlingue");
            _codes.Add("ig", "Igbo");
            _codes.Add("ii", "Sichuan Yi");
            _codes.Add("ik", "Inupiaq");
            _codes.Add("io", "Ido");
            _codes.Add("is", "Icelandic");
            _codes.Add("it", "Italian");
            _codes.Add("iu", "Inuktitut");
            _codes.Add("ja", "Japanese");
            _codes.Add("jv", "Javanese");
            _codes.Add("ka", "Georgian");
            _codes.Add("kg", "Kongo");
            _codes.Add("ki", "Kikuyu");
            _codes.Add("kj", "Kuanyama");
            _codes.Add("kk", "Kazakh");
            _codes.Add("kl", "Kalaallisut");
            _codes.Add("km", "Central Khmer");
            _codes.Add("kn", "Kannada");
            _codes.Add("ko", "Korean");
            _codes.Add("kr", "Kanuri");
            _codes.Add("ks", "Kashmiri");
            _codes.Add("ku", "Kurdish");
            _codes.Add("kv", "Komi");
            _codes.Add("kw", "Cornish");
            _codes.Add("ky", "Kirghiz");
            _codes.Add("la", "Latin");
            _codes.Add("lb", "Luxembourgish");
            _codes.Add("lg", "Ganda");
            _codes.Add("li", "Limburgan");
            _codes.Add("ln", "Lingala");
            _codes.Add("lo", "Lao");
            _codes.Add("lt", "Lithuanian");
            _codes.Add("lu", "Luba-Katanga");
            _codes.Add("lv", "Latvian");
            _codes.Add("mg", "Malagasy");
            _codes.Add("mh", "Marshallese");
            _codes.Add("mi", "Maori");
            _codes.Add("mk", "Macedonian");
            _codes.Add("ml", "Malayalam");
            _codes.Add("mn", "Mongolian");
            _codes.Add("mr", "Marathi");
            _codes.Add("ms", "Malay");
            _codes.Add("mt", "Maltese");
            _codes.Add("my", "Burmese");
            _codes.Add("na", "Nauru");
            // Values need not be unique: both "nb" and "no" map to "Norwegian", so a name cannot
            // be turned back into a single code.
            _codes.Add("nb", "Norwegian");
            _codes.Add("nd", "North Ndebele");
            _codes.Add("ne", "Nepali");
            _codes.Add("ng", "Ndonga");
            _codes.Add("nl", "Dutch");
            _codes.Add("nn", "Norwegian Nynorsk");
            _codes.Add("no", "Norwegian");
            _codes.Add("nr", "South Ndebele");
            _codes.Add("nv", "Navajo");
            _codes.Add("ny", "Chichewa");
            _codes.Add("oc", "Occitan");
            _codes.Add("oj", "Ojibwa");
            _codes.Add("om", "Oromo");
            _codes.Add("or", "Oriya");
            _codes.Add("os", "Ossetian");
            _codes.Add("pa", "Panjabi");
            _codes.Add("pi", "Pali");
            _codes.Add("pl", "Polish");
            _codes.Add("ps", "Pushto");
            _codes.Add("pt", "Portuguese");
            _codes.Add("qu", "Quechua");
            _codes.Add("rm", "Romansh");
            _codes.Add("rn", "Rundi");
            _codes.Add("ro", "Romanian");
            _codes.Add("ru", "Russian");
            _codes.Add("rw", "Kinyarwanda");
            _codes.Add("sa", "Sanskrit");
            _codes.Add("sc", "Sardinian");
            _codes.Add("sd", "Sindhi");
            _codes.Add("se", "Northern Sami");
            _codes.Add("sg", "Sango");
            _codes.Add("si", "Sinhala");
            _codes.Add("sk", "Slovak");
            _codes.Add("sl", "Slovenian");
            _codes.Add("sm", "Samoan");
            _codes.Add("sn", "Shona");
            _codes.Add("so", "Somali");
            _codes.Add("sq", "Albanian");
            _codes.Add("sr", "Serbian");
            _codes.Add("ss", "Swati");
            _codes.Add("st", "Sotho");
            _codes.Add("su", "Sundanese");
            _codes.Add("sv", "Swedish");
            _codes.Add("sw", "Swahili");
            _codes.Add("ta", "Tamil");
            _codes.Add("te", "Telugu");
            _codes.Add("tg", "Tajik");
            _codes.Add("th", "Thai");
            _codes.Add("ti", "Tigrinya");
            _codes.Add("tk", "Turkmen");
            _codes.Add("tl", "Tagalog");
            _codes.Add("tn", "Tswana");
            _codes.Add("to", "Tonga");
            _codes.Add("tr", "Turkish");
            _codes.Add("ts", "Tsonga");
            _codes.Add("tt", "Tatar");
            _codes.Add("tw", "Twi");
            _codes.Add("ty", "Tahitian");
            _codes.Add("ug", "Uighur");
            _codes.Add("uk", "Ukrainian");
            _codes.Add("ur", "Urdu");
            _codes.Add("uz", "Uzbek");
            // Lookups do not depend on the order of these lines; only the key strings matter.
            _codes.Add("wa", "Walloon");
            _codes.Add("ve", "Venda");
            _codes.Add("vi", "Vietnamese");
            // Names may contain non-ASCII characters such as the umlaut here, so the file's
            // encoding has to keep them intact.
            _codes.Add("vo", "Volapük");
            _codes.Add("wo", "Wolof");
            _codes.Add("xh", "Xhosa");
            _codes.Add("yi", "Yiddish");
            _codes.Add("yo", "Yoruba");
            _codes.Add("za", "Zhuang");
            _codes.Add("zh", "Chinese");
            _codes.Add("zu", "Zulu");
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace SeoTools.Utils
{
    /// <summary>
    /// Static lookup between two-letter codes and country names. The table is built lazily on first
    /// use and then reused.
    /// </summary>
    public static class ISOCountryCodes
    {
        /// <summary>
        /// Stays null until Codes is first read, so read it only through Codes.
        /// </summary>
        private static IDictionary<string, string> codes;

        /// <returns>The normalized country code (i.e., us, ca, etc).</returns>
        internal static string NormalizeCode(string code)
        {
            // Every key in Codes is stored in lower case, so any lookup must pass through here
            // first. For example, "US" or "Us" becomes "us". The code must not be null, because
            // ToLower is called on it directly.
            return code.ToLowerInvariant();
        }

        /// <summary>
        /// Abstract ListItem collection to be displayed by UI. 
        /// </summary>
        public static List<ListItem> GetListItems()
        {
            // Sorting happens before the placeholder is inserted, so the empty entry stays at
            // index 0 whatever the labels sort to. OrderBy compares labels with the default string
            // comparer and keeps equal labels in their enumeration order. Values are upper-cased
            // for display, so key "gb" gives Label "United Kingdom" and Value "GB". A selected
            // Value must go through Resolve or NormalizeCode before it is used as a key.
            var listItems = Codes.Keys
                .Select(code => new ListItem() { Label = Codes[code], Value = code.ToUpper() })
                .OrderBy(item => item.Label).ToList();

            //Placeholder for no selection
            listItems.Insert(0, new ListItem() { Label = "", Value = null });

            // The list holds one entry per code plus the placeholder, so its count is Codes.Count
            // + 1. The placeholder's Value is null, so it must not be handed to Resolve.
            return listItems;
        }

        /// <summary>
        /// Collection of ISO COUNTRY CODES.
        /// </summary>
        public static IDictionary<string, string> Codes
        {
            get
            {
                // The first access builds the table, and later calls return the same instance.
                // Callers therefore share one dictionary, and any change made through it is seen
                // by all later lookups and list builds.
                if (codes == null)
                {
                    // Add throws ArgumentException on a repeated key, so each code may appear only
                    // once. Keys must be lower case, or NormalizeCode output will never match
                    // them. Entry order here does not affect the picker, which sorts by label, so
                    // a new entry can go anywhere.
                    codes = new Dictionary<string, string>();
                    codes.Add("af", "Afghanistan");
                    codes.Add("ax", "Aland Islands");
                    codes.Add("al", "Albania");
                    codes.Add("dz", "Algeria");
                    codes.Add("as", "American Samoa");
                    codes.Add("ad", "Andorra");
                    codes.Add("ao", "Angola");
                    codes.Add("ai", "Anguilla");
                    codes.Add("aq", "Antarctica");
                    codes.Add("ag", "Antigua And Barbuda");
                    codes.Add("ar", "Argentina");
                    codes.Add("am", "Armenia");
                    codes.Add("aw", "Aruba");
                    codes.Add("au", "Australia");
                    codes.Add("at", "Austria");
                    codes.Add("az", "Azerbaijan");
                    codes.Add("bs", "Bahamas");
                    codes.Add("bh", "Bahrain");
                    codes.Add("bd", "Bangladesh");
                    codes.Add("bb", "Barbados");
                    codes.Add("by", "Belarus");
                    codes.Add("be", "Belgium");
                    codes.Add("bz", "Belize");
                    codes.Add("bj", "Benin");
                    codes.Add("bm", "Bermuda");
                    codes.Add("bt", "Bhutan");
                    codes.Add("bo", "Bolivia");
                    codes.Add("ba", "Bosnia And Herzegovina");
                    codes.Add("bw", "Botswana");
                    codes.Add("bv", "Bouvet Island");
                    codes.Add("br", "Brazil");
                    codes.Add("io", "British Indian Ocean Territory");
                    codes.Add("bn", "Brunei Darussalam");
                    codes.Add("bg", "Bulgaria");
                    codes.Add("bf", "Burkina Faso");
                    codes.Add("bi", "Burundi");
                    codes.Add("kh", "Cambodia");
                    codes.Add("cm", "Cameroon");
                    codes.Add("ca", "Canada");
                    codes.Add("cv", "Cape Verde");
                    codes.Add("ky", "Cayman Islands");
                    codes.Add("cf", "Central African Republic");
                    codes.Add("td", "Chad");
                    codes.Add("cl", "Chile");
                    codes.Add("cn", "China");
                    codes.Add("cx", "Christmas Island");
                    codes.Add("cc", "Cocos (Keeling) Islands");
                    codes.Add("co", "Colombia");
                    codes.Add("km", "Comoros");
                    codes.Add("cg", "Congo");
                    codes.Add("cd", "Congo, Democratic Republic");
                    codes.Add("ck", "Cook Islands");
                    codes.Add("cr", "Costa Rica");
                    codes.Add("ci", "Cote D\\'Ivoire");
                    codes.Add("hr", "Croatia");
                    codes.Add("cu", "Cuba");
                    codes.Add("cy", "Cyprus");
                    codes.Add("cz", "Czech Republic");
                    codes.Add("dk", "Denmark");
                    codes.Add("dj", "Djibouti");
                    codes.Add("dm", "Dominica");
                    codes.Add("do", "Dominican Republic");
                    codes.Add("ec", "Ecuador");
                    codes.Add("eg", "Egypt");
                    codes.Add("sv", "El Salvador");
                    codes.Add("gq", "Equatorial Guinea");
                    codes.Add("er", "Eritrea");
                    codes.Add("ee", "Estonia");
                    codes.Add("et", "Ethiopia");
                    codes.Add("fk", "Falkland Islands (Malvinas)");
                    codes.Add("fo", "Faroe Islands");
                    codes.Add("fj", "Fiji");
                    codes.Add("fi", "Finland");
                    codes.Add("fr", "France");
                    codes.Add("gf", "French Guiana");
                    codes.Add("pf", "French Polynesia");
                    codes.Add("tf", "French Southern Territories");
                    codes.Add("ga", "Gabon");
                    codes.Add("gm", "Gambia");
                    codes.Add("ge", "Georgia");
                    codes.Add("de", "Germany");
                    codes.Add("gh", "Ghana");
                    codes.Add("gi", "Gibraltar");
                    codes.Add("gr", "Greece");
                    codes.Add("gl", "Greenland");
                    codes.Add("gd", "Grenada");
                    codes.Add("gp", "Guadeloupe");
                    codes.Add("gu", "Guam");
                    codes.Add("gt", "Guatemala");
                    codes.Add("gg", "Guernsey");
                    codes.Add("gn", "Guinea");
                    codes.Add("gw", "Guinea-Bissau");
                    codes.Add("gy", "Guyana");
                    codes.Add("ht", "Haiti");
                    codes.Add("hm", "Heard Island & Mcdonald Islands");
                    codes.Add("va", "Holy See (Vatican City State)");
                    codes.Add("hn", "Honduras");
                    codes.Add("hk", "Hong Kong");
                    codes.Add("hu", "Hungary");
                    codes.Add("is", "Iceland");
                    codes.Add("in", "India");
                    codes.Add("id", "Indonesia");
                    codes.Add("ir", "Iran, Islamic Republic Of");
                    codes.Add("iq", "Iraq");
                    codes.Add("ie", "Ireland");
                    codes.Add("im", "Isle Of Man");
                    codes.Add("il", "Israel");
                    codes.Add("it", "Italy");
                    codes.Add("jm", "Jamaica");
                    codes.Add("jp", "Japan");
                    codes.Add("je", "Jersey");
                    codes.Add("jo", "Jordan");
                    codes.Add("kz", "Kazakhstan");
                    codes.Add("ke", "Kenya");
                    codes.Add("ki", "Kiribati");
                    codes.Add("kr", "Korea");
                    codes.Add("kw", "Kuwait");
                    codes.Add("kg", "Kyrgyzstan");
                    codes.Add("la", "Lao People\\'s Democratic Republic");
                    codes.Add("lv", "Latvia");
                    codes.Add("lb", "Lebanon");
                    codes.Add("ls", "Lesotho");
                    codes.Add("lr", "Liberia");
                    codes.Add("ly", "Libyan Arab Jamahiriya");
                    codes.Add("li", "Liechtenstein");
                    codes.Add("lt", "Lithuania");
                    codes.Add("lu", "Luxembourg");
                    codes.Add("mo", "Macao");
                    codes.Add("mk", "Macedonia");
                    codes.Add("mg", "Madagascar");
                    codes.Add("mw", "Malawi");
                    codes.Add("my", "Malaysia");
                    codes.Add("mv", "Maldives");
                    codes.Add("ml", "Mali");
                    codes.Add("mt", "Malta");
                    codes.Add("mh", "Marshall Islands");
                    codes.Add("mq", "Martinique");
                    codes.Add("mr", "Mauritania");
                    codes.Add("mu", "Mauritius");
                    codes.Add("yt", "Mayotte");
                    codes.Add("mx", "Mexico");
                    codes.Add("fm", "Micronesia, Federated States Of");
                    codes.Add("md", "Moldova");
                    codes.Add("mc", "Monaco");
                    codes.Add("mn", "Mongolia");
                    codes.Add("me", "Montenegro");
                    codes.Add("ms", "Montserrat");
                    codes.Add("ma", "Morocco");
                    codes.Add("mz", "Mozambique");
                    codes.Add("mm", "Myanmar");
                    codes.Add("na", "Namibia");
                    codes.Add("nr", "Nauru");
                    codes.Add("np", "Nepal");
                    codes.Add("nl", "Netherlands");
                    codes.Add("an", "Netherlands Antilles");
                    codes.Add("nc", "New Caledonia");
                    codes.Add("nz", "New Zealand");
                    codes.Add("ni", "Nicaragua");
                    codes.Add("ne", "Niger");
                    codes.Add("ng", "Nigeria");
                    codes.Add("nu", "Niue");
                    codes.Add("nf", "Norfolk Island");
                    codes.Add("mp", "Northern Mariana Islands");
                    codes.Add("no", "Norway");
                    codes.Add("om", "Oman");
                    codes.Add("pk", "Pakistan");
                    codes.Add("pw", "Palau");
                    codes.Add("ps", "Palestinian Territory, Occupied");
                    codes.Add("pa", "Panama");
                    codes.Add("pg", "Papua New Guinea");
                    codes.Add("py", "Paraguay");
                    codes.Add("pe", "Peru");
                    codes.Add("ph", "Philippines");
                    codes.Add("pn", "Pitcairn");
                    codes.Add("pl", "Poland");
                    codes.Add("pt", "Portugal");
                    codes.Add("pr", "Puerto Rico");
                    codes.Add("qa", "Qatar");
                    codes.Add("re", "Reunion");
                    codes.Add("ro", "Romania");
                    codes.Add("ru", "Russian Federation");
                    codes.Add("rw", "Rwanda");
                    codes.Add("bl", "Saint Barthelemy");
                    codes.Add("sh", "Saint Helena");
                    codes.Add("kn", "Saint Kitts And Nevis");
                    codes.Add("lc", "Saint Lucia");
                    codes.Add("mf", "Saint Martin");
                    codes.Add("pm", "Saint Pierre And Miquelon");
                    codes.Add("vc", "Saint Vincent And Grenadines");
                    codes.Add("ws", "Samoa");
                    codes.Add("sm", "San Marino");
                    codes.Add("st", "Sao Tome And Principe");
                    codes.Add("sa", "Saudi Arabia");
                    codes.Add("sn", "Senegal");
                    codes.Add("rs", "Serbia");
                    codes.Add("sc", "Seychelles");
                    codes.Add("sl", "Sierra Leone");
                    codes.Add("sg", "Singapore");
                    codes.Add("sk", "Slovakia");
                    codes.Add("si", "Slovenia");
                    codes.Add("sb", "Solomon Islands");
                    codes.Add("so", "Somalia");
                    codes.Add("za", "South Africa");
                    codes.Add("gs", "South Georgia And Sandwich Isl.");
                    codes.Add("es", "Spain");
                    codes.Add("lk", "Sri Lanka");
                    codes.Add("sd", "Sudan");
                    codes.Add("sr", "Suriname");
                    codes.Add("sj", "Svalbard And Jan Mayen");
                    codes.Add("sz", "Swaziland");
                    codes.Add("se", "Sweden");
                    codes.Add("ch", "Switzerland");
                    codes.Add("sy", "Syrian Arab Republic");
                    codes.Add("tw", "Taiwan");
                    codes.Add("tj", "Tajikistan");
                    codes.Add("tz", "Tanzania");
                    codes.Add("th", "Thailand");
                    codes.Add("tl", "Timor-Leste");
                    codes.Add("tg", "Togo");
                    codes.Add("tk", "Tokelau");
                    codes.Add("to", "Tonga");
                    codes.Add("tt", "Trinidad And Tobago");
                    codes.Add("tn", "Tunisia");
                    codes.Add("tr", "Turkey");
                    codes.Add("tm", "Turkmenistan");
                    codes.Add("tc", "Turks And Caicos Islands");
                    codes.Add("tv", "Tuvalu");
                    codes.Add("ug", "Uganda");
                    codes.Add("ua", "Ukraine");
                    codes.Add("ae", "United Arab Emirates");
                    codes.Add("gb", "United Kingdom");
                    codes.Add("us", "United States");
                    codes.Add("um", "United States Outlying Islands");
                    codes.Add("uy", "Uruguay");
                    codes.Add("uz", "Uzbekistan");
                    codes.Add("vu", "Vanuatu");
                    codes.Add("ve", "Venezuela");
                    codes.Add("vn", "Viet Nam");
                    codes.Add("vg", "Virgin Islands, British");
                    codes.Add("vi", "Virgin Islands, U.S.");
                    codes.Add("wf", "Wallis And Futuna");
                    codes.Add("eh", "Western Sahara");
                    codes.Add("ye", "Yemen");
                    codes.Add("zm", "Zambia");
                    codes.Add("zw", "Zimbabwe");
                    codes.Add("xk", "Republic of Kosovo");
                }
                return codes;
            }
        }

        /// <summary>
        /// Resolves an ISO Code to a ISO Code Database Label.
        /// </summary>
        /// <param name="code">ISO Code to be resolved.</param>
        /// <returns>Database Label</returns>
        public static string Resolve(string code)
        {
            // Any letter case is accepted. A code that is not in the table, including "", returns
            // null rather than throwing. A null code throws inside NormalizeCode. For example,
            // "DE" gives "Germany" and "zz" gives null.
            code = NormalizeCode(code);
            if (!Codes.ContainsKey(code))
                return null;
            else
                return Codes[NormalizeCode(code)];
        }
    }
}

using System.Collections.Generic;

namespace SeoTools.Utils
{
  /// <summary>
  /// Turns three-letter currency codes into readable names, ignoring the case of the code.
  /// </summary>
  public static class ISOCurrencyCodes
  {
    private static IDictionary<string, string> _codes;
    /// <summary>
    /// Every read returns the same mutable dictionary instance, so entries a caller adds or removes
    /// are seen by every later lookup, including Resolve.
    /// </summary>
    public static IDictionary<string, string> Codes
    {
      get
      {
        // The table is built on the first read of Codes and reused after that; _codes stays null
        // until then.
        if (_codes == null)
        {
          // _codes is assigned before the entries are added. If an Add threw, _codes would already
          // be non-null, and later reads would return the partly filled table.
          _codes = new Dictionary<string, string>();
          // Keys must be lowercase because Resolve lowercases its input and the default comparer
          // matches keys exactly. Add throws on a repeated key, so each code may appear only once.
          _codes.Add("aed".ToLower(), "United Arab Emirates dirham");
          _codes.Add("afn".ToLower(), "Afghanistan afghani");
          _codes.Add("all".ToLower(), "Albania lek");
          _codes.Add("amd".ToLower(), "Armenia dram");
          _codes.Add("ang".ToLower(), "Netherlands Antilles guilder");
          _codes.Add("aoa".ToLower(), "Angola kwanza");
          _codes.Add("ars".ToLower(), "Argentina peso");
          _codes.Add("aud".ToLower(), "Australia dollar");
          _codes.Add("awg".ToLower(), "Aruba guilder");
          _codes.Add("azn".ToLower(), "Azerbaijan new manat");
          _codes.Add("bam".ToLower(), "Bosnia and Herzegovina convertible marka");
          _codes.Add("bbd".ToLower(), "Barbados dollar");
          _codes.Add("bdt".ToLower(), "Bangladesh taka");
          _codes.Add("bgn".ToLower(), "Bulgaria lev");
          _codes.Add("bhd".ToLower(), "Bahrain dinar");
          _codes.Add("bif".ToLower(), "Burundi franc");
          _codes.Add("bmd".ToLower(), "Bermuda dollar");
          _codes.Add("bnd".ToLower(), "Brunei Darussalam dollar");
          _codes.Add("bob".ToLower(), "Bolivia bolíviano");
          _codes.Add("brl".ToLower(), "Brazil real");
          _codes.Add("bsd".ToLower(), "Bahamas dollar");
          _codes.Add("btn".ToLower(), "Bhutan ngultrum");
          _codes.Add("bwp".ToLower(), "Botswana pula");
          _codes.Add("byn".ToLower(), "Belarus ruble (new rouble)");
          _codes.Add("bzd".ToLower(), "Belize dollar");
          _codes.Add("cad".ToLower(), "Canada dollar");
          _codes.Add("cdf".ToLower(), "Congo Democratic Republic franc");
          _codes.Add("ced".ToLower(), "CED");
          _codes.Add("chf".ToLower(), "Switzerland franc");
          _codes.Add("clp".ToLower(), "Chile peso");
          _codes.Add("cny".ToLower(), "China yuan renminbi");
          _codes.Add("cop".ToLower(), "Colombia peso");
          _codes.Add("crc".ToLower(), "Costa Rica colon");
          _codes.Add("cuc".ToLower(), "Cuba convertible peso");
          _codes.Add("cup".ToLower(), "Cuba peso");
          _codes.Add("cve".ToLower(), "Cape Verde escudo");
          _codes.Add("czk".ToLower(), "Czech Republic koruna");
          _codes.Add("djf".ToLower(), "Djibouti franc");
          _codes.Add("dkk".ToLower(), "Denmark krone");
          _codes.Add("dop".ToLower(), "Dominican Republic peso");
          _codes.Add("dzd".ToLower(), "Algeria dinar");
          // Some codes map to text in capitals rather than a readable name, and callers get that
          // text back as it is.
          _codes.Add("eek".ToLower(), "EEK");
          _codes.Add("egp".ToLower(), "Egypt pound");
          _codes.Add("ern".ToLower(), "Eritrea nakfa");
          _codes.Add("etb".ToLower(), "Ethiopia birr");
          _codes.Add("eur".ToLower(), "Euro Member Countries");
          _codes.Add("fjd".ToLower(), "Fiji dollar");
          _codes.Add("fkp".ToLower(), "Falkland Islands (Malvinas) pound");
          _codes.Add("gbp".ToLower(), "United Kingdom pound");
          _codes.Add("gel".ToLower(), "Georgia lari");
          _codes.Add("ggp".ToLower(), "Guernsey pound");
          _codes.Add("ghs".ToLower(), "Ghana cedi");
          _codes.Add("gip".ToLower(), "Gibraltar pound");
          _codes.Add("gmd".ToLower(), "Gambia dalasi");
          _codes.Add("gnf".ToLower(), "Guinea franc");
          _codes.Add("grd".ToLower(), "GRD");
          _codes.Add("gtq".ToLower(), "Guatemala quetzal");
          _codes.Add("gyd".ToLower(), "Guyana dollar");
          _codes.Add("hkd".ToLower(), "Hong Kong dollar");
          _codes.Add("hnl".ToLower(), "Honduras lempira");
          _codes.Add("hrk".ToLower(), "Croatia kuna");
          _codes.Add("htg".ToLower(), "Haiti gourde");
          _codes.Add("huf".ToLower(), "Hungary forint");
          _codes.Add("idr".ToLower(), "Indonesia rupiah");
          _codes.Add("ils".ToLower(), "Israel shekel");
          _codes.Add("imp".ToLower(), "Isle of Man pound");
          _codes.Add("inr".ToLower(), "India rupee");
          _codes.Add("iqd".ToLower(), "Iraq dinar");
          _codes.Add("irr".ToLower(), "Iran rial");
          _codes.Add("isk".ToLower(), "Iceland krona");
          _codes.Add("jep".ToLower(), "Jersey pound");
          _codes.Add("jmd".ToLower(), "Jamaica dollar");
          _codes.Add("jod".ToLower(), "Jordan dinar");
          _codes.Add("jpy".ToLower(), "Japan yen");
          _codes.Add("kes".ToLower(), "Kenya shilling");
          _codes.Add("kgs".ToLower(), "Kyrgyzstan som");
          _codes.Add("khr".ToLower(), "Cambodia riel");
          _codes.Add("kmf".ToLower(), "Comoros franc");
          _codes.Add("kpw".ToLower(), "Korea (North) won");
          _codes.Add("krw".ToLower(), "Korea (South) won");
          _codes.Add("kwd".ToLower(), "Kuwait dinar");
          _codes.Add("kyd".ToLower(), "Cayman Islands dollar");
          _codes.Add("kzt".ToLower(), "Kazakhstan tenge");
          _codes.Add("lak".ToLower(), "Laos kip");
          _codes.Add("lbp".ToLower(), "Lebanon pound");
          _codes.Add("lkr".ToLower(), "Sri Lanka rupee");
          _codes.Add("lrd".ToLower(), "Liberia dollar");
          _codes.Add("lsl".ToLower(), "Lesotho loti");
          _codes.Add("ltl".ToLower(), "LTL");
          _codes.Add("lvl".ToLower(), "LVL");
          _codes.Add("lyd".ToLower(), "Libya dinar");
          _codes.Add("mad".ToLower(), "Morocco dirham");
          _codes.Add("mdl".ToLower(), "Moldova leu");
          _codes.Add("mga".ToLower(), "Madagascar ariary");
          _codes.Add("mkd".ToLower(), "Macedonia denar");
          _codes.Add("mmk".ToLower(), "Myanmar kyat");
          _codes.Add("mnt".ToLower(), "Mongolia tughrik");
          _codes.Add("mop".ToLower(), "Macau pataca");
          _codes.Add("mro".ToLower(), "Mauritania ouguiya");
          _codes.Add("mtl".ToLower(), "MTL");
          _codes.Add("mur".ToLower(), "Mauritius rupee");
          _codes.Add("mvr".ToLower(), "Maldives rufiyaa");
          _codes.Add("mwk".ToLower(), "Malawi kwacha");
          _codes.Add("mxn".ToLower(), "Mexico peso");
          _codes.Add("myr".ToLower(), "Malaysia ringgit");
          _codes.Add("mzn".ToLower(), "Mozambique metical");
          _codes.Add("nad".ToLower(), "Namibia dollar");
          _codes.Add("ngn".ToLower(), "Nigeria naira");
          _codes.Add("nio".ToLower(), "Nicaragua cordoba");
          _codes.Add("nok".ToLower(), "Norway krone");
          _codes.Add("npr".ToLower(), "Nepal rupee");
          _codes.Add("nzd".ToLower(), "New Zealand dollar");
          _codes.Add("omr".ToLower(), "Oman rial");
          _codes.Add("pab".ToLower(), "Panama balboa");
          _codes.Add("pen".ToLower(), "Peru sol");
          _codes.Add("pgk".ToLower(), "Papua New Guinea kina");
          _codes.Add("php".ToLower(), "Philippines peso");
          _codes.Add("pkr".ToLower(), "Pakistan rupee");
          _codes.Add("pln".ToLower(), "Poland zloty");
          _codes.Add("pyg".ToLower(), "Paraguay guarani");
          _codes.Add("qar".ToLower(), "Qatar riyal");
          _codes.Add("ron".ToLower(), "Romania new leu");
          _codes.Add("rsd".ToLower(), "Serbia dinar");
          _codes.Add("rub".ToLower(), "Russia rouble");
          _codes.Add("rur".ToLower(), "RUR");
          _codes.Add("rwf".ToLower(), "Rwanda franc");
          _codes.Add("sar".ToLower(), "Saudi Arabia riyal");
          _codes.Add("sbd".ToLower(), "Solomon Islands dollar");
          _codes.Add("scr".ToLower(), "Seychelles rupee");
          _codes.Add("sdg".ToLower(), "Sudan pound");
          _codes.Add("sek".ToLower(), "Sweden krona");
          _codes.Add("sgd".ToLower(), "Singapore dollar");
          _codes.Add("shp".ToLower(), "Saint Helena pound");
          _codes.Add("skk".ToLower(), "SKK");
          _codes.Add("sll".ToLower(), "Sierra Leone leone");
          _codes.Add("sos".ToLower(), "Somalia shilling");
          _codes.Add("spl".ToLower(), "Seborga luigino");
          _codes.Add("srd".ToLower(), "Suriname dollar");
          _codes.Add("srl".ToLower(), "SRL");
          _codes.Add("std".ToLower(), "São Tomé and Príncipe dobra");
          _codes.Add("svc".ToLower(), "El Salvador colon");
          _codes.Add("syp".ToLower(), "Syria pound");
          _codes.Add("szl".ToLower(), "Swaziland lilangeni");
          _codes.Add("thb".ToLower(), "Thailand baht");
          _codes.Add("tjs".ToLower(), "Tajikistan somoni");
          _codes.Add("tmm".ToLower(), "TMM");
          _codes.Add("tmt".ToLower(), "Turkmenistan manat");
          _codes.Add("tnd".ToLower(), "Tunisia dinar");
          _codes.Add("top".ToLower(), "Tonga pa'anga");
          _codes.Add("try".ToLower(), "Turkey lira");
          _codes.Add("ttd".ToLower(), "Trinidad and Tobago dollar");
          _codes.Add("tvd".ToLower(), "Tuvalu dollar");
          _codes.Add("twd".ToLower(), "Taiwan new dollar");
          _codes.Add("tzs".ToLower(), "Tanzania shilling");
          _codes.Add("uah".ToLower(), "Ukraine hryvnia");
          _codes.Add("ugs".ToLower(), "UGS");
          _codes.Add("ugx".ToLower(), "Uganda shilling");
          _codes.Add("usd".ToLower(), "United States dollar");
          _codes.Add("uyu".ToLower(), "Uruguay peso");
          _codes.Add("uzs".ToLower(), "Uzbekistan som");
          // Values need not be unique. Different codes share a name here, and also for zmk/zmw and
          // xaf/xof, so a name cannot be mapped back to one code.
          _codes.Add("veb".ToLower(), "Venezuela bolivar");
          _codes.Add("vef".ToLower(), "Venezuela bolivar");
          _codes.Add("vnd".ToLower(), "Viet Nam dong");
          _codes.Add("vuv".ToLower(), "Vanuatu vatu");
          _codes.Add("wst".ToLower(), "Samoa tala");
          _codes.Add("xaf".ToLower(), "Communauté Financière Africaine");
          // Codes starting with x include metals and multi-country units, so not every value names
          // a single country's currency.
          _codes.Add("xag".ToLower(), "Silver Ounces");
          _codes.Add("xau".ToLower(), "Gold Ounces");
          _codes.Add("xcd".ToLower(), "East Caribbean dollar");
          _codes.Add("xdr".ToLower(), "International Monetary Fund (IMF) DSunits");
          _codes.Add("xof".ToLower(), "Communauté Financière Africaine");
          _codes.Add("xpf".ToLower(), "Comptoirs Français du Pacifique francs");
          _codes.Add("yer".ToLower(), "Yemen rial");
          _codes.Add("zar".ToLower(), "South Africa rand");
          _codes.Add("zmk".ToLower(), "Zambia kwacha");
          _codes.Add("zmw".ToLower(), "Zambia kwacha");
          _codes.Add("zwd".ToLower(), "Zimbabwe dollar");
        }

        return _codes;
      }
    }

    /// <summary>
    /// Returns the name for a code in any case, for example "USD", "usd" or "Usd" all give "United
    /// States dollar". Returns null when the code is not in the table. code must not be null,
    /// because ToLowerInvariant is called on it first.
    /// </summary>
    public static string Resolve(string code)
    {
      code = code.ToLowerInvariant();
      // Checking first means an unknown code returns null instead of the KeyNotFoundException the
      // indexer would throw.
      if (!Codes.ContainsKey(code))
        return null;

      return Codes[code];
    }
  }
}

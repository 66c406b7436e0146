using System.Collections.Generic;

namespace SeoTools.Utils {
	public static class ISOCurrencyCodes
	{
		private static IDictionary<string, string> _codes;
		public static IDictionary<string, string> Codes
		{
			get
			{
				if (_codes == null)
					_BuildDictionary();

				return _codes;
			}
		}

	    public static string Resolve(string code)
	    {
			code = code.ToUpperInvariant();
			if (!Codes.ContainsKey(code))
				return null;

		    return Codes[code.ToUpperInvariant()];
	    }
		private static void _BuildDictionary()
		{

		_codes = new Dictionary<string, string>();

		_codes.Add("AED",
			"AED (UAE Dirham)"); // United Arab Emirates, united arab emirates, dirham, Currency #AED
		_codes.Add("AFN", "AFN (Afghani)"); // Afghanistan, afghanistan, afghani, Currency #AFN
		_codes.Add("ALL", "ALL (Lek)"); // Albania, albania, lek, Currency #ALL
		_codes.Add("AMD", "AMD (Armenian Dram)"); // Armenia, armenia, dram, Currency #AMD
		_codes.Add("ANG",
			"ANG (Netherlands Antillean Guilder)"); // Netherlands Antilles, netherlands antilles, netherlands antillean guilder, Currency #ANG
		_codes.Add("AOA", "AOA (Kwanza)"); // Angola, angola, kwanza, Currency #AOA
		_codes.Add("ARS", "ARS (Argentine Peso)"); // Argentina, argentina, argentine peso, Currency #ARS
		_codes.Add("AUD", "AUD (Australian Dollar)"); // Australia, australia, australian dollar, Currency #AUD
		_codes.Add("AWG", "AWG (Aruban Florin)"); // Aruba, aruba, aruban florin, Currency #AWG
		_codes.Add("AZN", "AZN (Azerbaijanian Manat)"); // Azerbaijan, azerbaijan, azerbaijanian manat, Currency #AZN
		_codes.Add("BAM",
			"BAM (Convertible Mark)"); // Bosnia and Herzegovina, bosnia and herzegovina, convertible mark, Currency #BAM
		_codes.Add("BBD", "BBD (Barbados Dollar)"); // Barbados, barbados, barbados dollar, Currency #BBD
		_codes.Add("BDT", "BDT (Taka)"); // Bangladesh, bangladesh, taka, Currency #BDT
		_codes.Add("BGN", "BGN (Bulgarian Lev)"); // Bulgaria, bulgaria, bulgarian lev, Currency #BGN
		_codes.Add("BHD", "BHD (Bahraini Dinar)"); // Bahrain, bahrain, bahraini dinar, Currency #BHD
		_codes.Add("BIF", "BIF (Burundi Franc)"); // Burundi, burundi, burundi franc, Currency #BIF
		_codes.Add("BMD", "BMD (Bermudian Dollar)"); // Bermuda, bermuda, bermudian dollar (customarily known as bermuda dollar), Currency #BMD
		_codes.Add("BND", "BND (Brunei Dollar)"); // Brunei Darussalam, brunei darussalam, brunei dollar, Currency #BND
		_codes.Add("BOB", "BOB (Boliviano)"); // Bolivia, "bolivia, plurinational state of", boliviano, Currency #BOB
		_codes.Add("BOV", "BOV (Mvdol)"); // Bolivia, "bolivia, plurinational state of", mvdol, Fund #BOV
		_codes.Add("BRL", "BRL (Brazilian Real)"); // Brazil, brazil, brazilian real, Currency #BRL
		_codes.Add("BSD", "BSD (Bahamian Dollar)"); // Bahamas, bahamas, bahamian dollar, Currency #BSD
		_codes.Add("BTN", "BTN (Ngultrum)"); // Bhutan, bhutan, ngultrum, Currency #BTN
		_codes.Add("BWP", "BWP (Pula)"); // Botswana, botswana, pula, Currency #BWP
		_codes.Add("BYR", "BYR (Belarussian Ruble)"); // Belarus, belarus, belarussian ruble, Currency #BYR
		_codes.Add("BZD", "BZD (Belize Dollar)"); // Belize, belize, belize dollar, Currency #BZD
		_codes.Add("CAD", "CAD (Canadian Dollar)"); // Canada, canada, canadian dollar, Currency #CAD
		_codes.Add("CDF", "CDF (Congolese Franc)"); // Congo, "congo, democratic republic of the", franc congolais, Currency #CDF
		_codes.Add("CHE", "CHE (WIR Euro)"); // Switzerland, switzerland, wir euro, Fund #CHE
		_codes.Add("CHF", "CHF (Swiss Franc)"); // Switzerland, switzerland, swiss franc, Currency #CHF
		_codes.Add("CHW", "CHW (WIR Franc)"); // Switzerland, switzerland, wir franc, Fund #CHW
		_codes.Add("CLF", "CLF (Unidad de Fomento)"); // Chile, chile, unidad de fomento, Fund #CLF
		_codes.Add("CLP", "CLP (Chilean Peso)"); // Chile, chile, chilean peso, Currency #CLP
		_codes.Add("CNY", "CNY (Yuan Renminbi)"); // China, "china, people's republic of", yuan renminbi, Currency #CNY
		_codes.Add("COP", "COP (Colombian Peso)"); // Colombia, colombia, colombian peso, Currency #COP
		_codes.Add("COU", "COU (Unidad de Valor Real)"); // Colombia, colombia, unidad de valor real, Fund #COU
		_codes.Add("CRC", "CRC (Costa Rican Colon)"); // Costa Rica, costa rica, costa rican colon, Currency #CRC
		_codes.Add("CUC", "CUC (Peso Convertible)"); // Cuba, cuba, peso convertible, Currency #CUC
		_codes.Add("CUP", "CUP (Cuban Peso)"); // Cuba, cuba, cuban peso, Currency #CUP
		_codes.Add("CVE", "CVE (Cabo Verde Escudo)"); // Cabo Verde, cabo verde, cabo verde escudo, Currency #CVE
		_codes.Add("CZK", "CZK (Czech Koruna)"); // Czechia, czechia, czech koruna, Currency #CZK
		_codes.Add("DJF", "DJF (Djibouti Franc)"); // Djibouti, djibouti, djibouti franc, Currency #DJF
		_codes.Add("DKK", "DKK (Danish Krone)"); // Denmark, denmark, danish krone, Currency #DKK
		_codes.Add("DOP", "DOP (Dominican Peso)"); // Dominican Republic, dominican republic, dominican peso, Currency #DOP
		_codes.Add("DZD", "DZD (Algerian Dinar)"); // Algeria, algeria, algerian dinar, Currency #DZD
		_codes.Add("EGP", "EGP (Egyptian Pound)"); // Egypt, egypt, egyptian pound, Currency #EGP
		_codes.Add("ERN", "ERN (Nakfa)"); // Eritrea, eritrea, nakfa, Currency #ERN
		_codes.Add("ETB", "ETB (Ethiopian Birr)"); // Ethiopia, ethiopia, ethiopian birr, Currency #ETB
		_codes.Add("EUR", "EUR (Euro)"); // "Aland Islands, american samoa, andorra, austria, belgium, bl, cyprus, estonia, european union, finland, france, french guiana, french southern territories, germany, gibraltar, greece, guadeloupe, guernsey, holy see, ireland, island, italy, jersey, latvia, li, lithuania, luxembourg, malta, martinique, mayotte, monaco, montenegro, netherlands, northern mariana islands, portugal, reunion, saint martin (french part), saint pierre and miquelon, san marino, slovakia, slovenia, spain, zz99zzzz"
		_codes.Add("FJD", "FJD (Fiji Dollar)"); // Fiji, fiji, fiji dollar, Currency #FJD
		_codes.Add("FKP",
			"FKP (Falkland Islands Pound)"); // Falkland Islands (malvinas), falkland islands (malvinas), falkland islands pound, Currency #FKP
		_codes.Add("GBP", "GBP (Pound Sterling)"); // United Kingdom, united kingdom, pound sterling, Currency #GBP
		_codes.Add("GEL", "GEL (Lari)"); // Georgia, georgia, lari, Currency #GEL
		_codes.Add("GHS", "GHS (Ghana Cedi)"); // Ghana, ghana, ghana cedi, Currency #GHS
		_codes.Add("GIP", "GIP (Gibraltar Pound)"); // Gibraltar, gibraltar, gibraltar pound, Currency #GIP
		_codes.Add("GMD", "GMD (Dalasi)"); // Gambia, gambia, dalasi, Currency #GMD
		_codes.Add("GNF", "GNF (Guinea Franc)"); // Guinea, guinea, guinea franc, Currency #GNF
		_codes.Add("GTQ", "GTQ (Quetzal)"); // Guatemala, guatemala, quetzal, Currency #GTQ
		_codes.Add("GYD", "GYD (Guyana Dollar)"); // Guyana, guyana, guyana dollar, Currency #GYD
		_codes.Add("HKD",
			"HKD (Hong Kong Dollar)"); // Hong Kong, "hong kong, china", hong kong dollar, Currency #HKD
		_codes.Add("HNL", "HNL (Lempira)"); // Honduras, honduras, lempira, Currency #HNL
		_codes.Add("HRK", "HRK (Croatian Kuna)"); // Croatia, croatia, croatian kuna, Currency #HRK
		_codes.Add("HTG", "HTG (Gourde)"); // Haiti, haiti, gourde, Currency #HTG
		_codes.Add("HUF", "HUF (Forint)"); // Hungary, hungary, forint, Currency #HUF
		_codes.Add("IDR", "IDR (Rupiah)"); // Indonesia, indonesia, rupiah, Currency #IDR
		_codes.Add("ILS", "ILS (New Israeli Sheqel)"); // Israel, israel, new israeli sheqel, Currency #ILS
		_codes.Add("INR", "INR (Indian Rupee)"); // India, india, indian rupee, Currency #INR
		_codes.Add("IQD", "IQD (Iraqi Dinar)"); // Iraq, iraq, iraqi dinar, Currency #IQD
		_codes.Add("IRR", "IRR (Iranian Rial)"); // Iran, "iran, islamic republic of", iranian rial, Currency #IRR
		_codes.Add("ISK", "ISK (Iceland Krona)"); // Iceland, iceland, iceland krona, Currency #ISK
		_codes.Add("JMD", "JMD (Jamaican Dollar)"); // Jamaica, jamaica, jamaican dollar, Currency #JMD
		_codes.Add("JOD", "JOD (Jordanian Dinar)"); // Jordan, jordan, jordanian dinar, Currency #JOD
		_codes.Add("JPY", "JPY (Yen)"); // Japan, japan, yen, Currency #JPY
		_codes.Add("KES", "KES (Kenyan Shilling)"); // Kenya, kenya, kenyan shilling, Currency #KES
		_codes.Add("KGS", "KGS (Som)"); // Kyrgyzstan, kyrgyzstan, som, Currency #KGS
		_codes.Add("KHR", "KHR (Riel)"); // Cambodia, cambodia, riel, Currency #KHR
		_codes.Add("KMF", "KMF (Comoro Franc)"); // Comoros, comoros, comoro franc, Currency #KMF
		_codes.Add("KPW", "KPW (North Korean Won)"); // Korea, "korea, democratic people's republic of", north korean won, Currency #KPW
		_codes.Add("KRW", "KRW (Won)"); // Korea, "korea, republic of", won, Currency #KRW
		_codes.Add("KWD", "KWD (Kuwaiti Dinar)"); // Kuwait, kuwait, kuwaiti dinar, Currency #KWD
		_codes.Add("KYD", "KYD (Cayman Islands Dollar)"); // Cayman Islands, cayman islands, cayman islands dollar, Currency #KYD
		_codes.Add("KZT", "KZT (Tenge)"); // Kazakhstan, kazakhstan, tenge, Currency #KZT
		_codes.Add("LAK", "LAK (Kip)"); // Lao People's Democratic Republic, "lao people's democratic republic", kip, Currency #LAK
		_codes.Add("LBP", "LBP (Lebanese Pound)"); // Lebanon, lebanon, lebanese pound, Currency #LBP
		_codes.Add("LKR",
			"LKR (Sri Lanka Rupee)"); // Sri Lanka, sri lanka, sri lanka rupee, Currency #LKR
		_codes.Add("LRD", "LRD (Liberian Dollar)"); // Liberia, liberia, liberian dollar, Currency #LRD
		_codes.Add("LSL", "LSL (Loti)"); // Lesotho, lesotho, loti, Currency #LSL
		_codes.Add("LYD", "LYD (Libyan Dinar)"); // LibyanArabJamahiriya, libyan arab jamahiriya, libyan dinar, Currency #LYD
		_codes.Add("MAD", "MAD (Moroccan Dirham)"); // Morocco, morocco, moroccan dirham, Currency #MAD
		_codes.Add("MDL", "MDL (Moldovan Leu)"); // Moldova, "moldova, republic of", moldovan leu, Currency #MDL
		_codes.Add("MGA", "MGA (Malagasy Ariary)"); // Madagascar, madagascar, malagasy ariary, Currency #MGA
		_codes.Add("MKD",
			"MKD (Denar)"); // MACEDONIA, "north macedonia, the former yugoslav republic of", denar, Currency #MKD
		_codes.Add("MMK", "MMK (Kyat)"); // Myanmar, myanmar, kyat, Currency #MMK
		_codes.Add("MNT", "MNT (Tugrik)"); // Mongolia, mongolia, tugrik, Currency #MNT
		_codes.Add("MOP",
			"MOP (Pataca)"); // Macao, "macao, china", pataca, Currency #MOP
		_codes.Add("MRO",
			"MRO (Ouguiya)"); // Mauritania (obsolete code-2017-11-28), mauritania (obsolete code-2017-11-28), ouguiya, Currency #MRO
		_codes.Add("MUR", "MUR (Mauritius Rupee)"); // Mauritius, mauritius, mauritius rupee, Currency #MUR
		_codes.Add("MWK", "MWK (Kwacha)"); // Malawi, malawi, kwacha, Currency #MWK
		_codes.Add("MVR", "MVR (Rufiyaa)"); // Maldives, maldives, rufiyaa, Currency #MVR
		_codes.Add("MXN", "MXN (Mexican Peso)"); // Mexico, mexico, mexican peso, Currency #MXN
		_codes.Add("MXV",
			"MXV (Mexican Unidad de Inversion)"); // Mexico, mexico, mexican unidad de inversion, Fund #MXV
		_codes.Add("MYR", "MYR (Malaysian Ringgit)"); // Malaysia, malaysia, malaysian ringgit, Currency #MYR
		_codes.Add("MZN", "MZN (Mozambique Metical)"); // Mozambique, mozambique, mozambique metical, Currency #MZN
		_codes.Add("NAD", "NAD (Namibia Dollar)"); // Namibia, namibia, namibia dollar, Currency #NAD
		_codes.Add("NGN", "NGN (Naira)"); // Nigeria, nigeria, naira, Currency #NGN
		_codes.Add("NIO", "NIO (Cordoba Oro)"); // Nicaragua, nicaragua, cordoba oro, Currency #NIO
		_codes.Add("NOK", "NOK (Norwegian Krone)"); // Norway, norway, norwegian krone, Currency #NOK
		_codes.Add("NPR", "NPR (Nepalese Rupee)"); // Nepal, nepal, nepalese rupee, Currency #NPR
		_codes.Add("NZD", "NZD (New Zealand Dollar)"); // Cook Islands, New Zealand, new zealand dollar, Currency #NZD
		_codes.Add("OMR", "OMR (Rial Omani)"); // Oman, oman, rial omani, Currency #OMR
		_codes.Add("PAB", "PAB (Balboa)"); // Panama, panama, balboa, Currency #PAB
		_codes.Add("PEN", "PEN (Nuevo Sol)"); // Peru, peru, nuevo sol, Currency #PEN
		_codes.Add("PGK", "PGK (Kina)"); // Papua New Guinea, papua new guinea, kina, Currency #PGK
		_codes.Add("PHP", "PHP (Philippine Peso)"); // Philippines, philippines, philippine peso, Currency #PHP
		_codes.Add("PKR", "PKR (Pakistan Rupee)"); // Pakistan, pakistan, pakistan rupee, Currency #PKR
		_codes.Add("PLN", "PLN (Zloty)"); // Poland, poland, zloty, Currency #PLN
		_codes.Add("PYG", "PYG (Guarani)"); // Paraguay, paraguay, guarani, Currency #PYG
		_codes.Add("QAR", "QAR (Qatari Rial)"); // Qatar, qatar, qatari rial, Currency #QAR
		_codes.Add("RON", "RON (New Romanian Leu)"); // Romania, romania, new romanian leu, Currency #RON
		_codes.Add("RSD", "RSD (Serbian Dinar)"); // Serbia, serbia, serbian dinar, Currency #RSD
		_codes.Add("RUB", "RUB (Russian Ruble)"); // Russia, russian federation, russian ruble, Currency #RUB
		_codes.Add("RWF", "RWF (Rwanda Franc)"); // Rwanda, rwanda, rwanda franc, Currency #RWF
		_codes.Add("SAR", "SAR (Saudi Riyal)"); // Saudi Arabia, saudi arabia, saudi riyal, Currency #SAR
		_codes.Add("SBD", "SBD (Solomon Islands Dollar)"); // Solomon Islands, solomon islands, solomon islands dollar, Currency #SBD
		_codes.Add("SCR",
			"SCR (Seychelles Rupee)"); // Seychelles, seychelles, seychelles rupee, Currency #SCR
		_codes.Add("SDG", "SDG (Sudanese Pound)"); // Sudan, sudan, sudanese pound, Currency #SDG
		_codes.Add("SEK", "SEK (Swedish Krona)"); // Sweden, sweden, swedish krona, Currency #SEK
		_codes.Add("SGD", "SGD (Singapore Dollar)"); // Singapore, "singapore, republic of", singapore dollar, Currency #SGD
		_codes.Add("SHP", "SHP (Saint Helena Pound)"); // Saint Helena, saint helena, saint helena pound, Currency #SHP
		_codes.Add("SLL", "SLL (Leone)"); // Sierra Leone, sierra leone, leone, Currency #SLL
		_codes.Add("SOS", "SOS (Somali Shilling)"); // Somalia, somalia, somali shilling, Currency #SOS
		_codes.Add("SRD", "SRD (Surinam Dollar)"); // Suriname, suriname, surinam dollar, Currency #SRD
		_codes.Add("SSP", "SSP (South Sudanese Pound)"); // South Sudan, south sudan, south sudanese pound, Currency #SSP
		_codes.Add("STD", "STD (Dobra)"); // Sao Tome and Principe, sao tome and principe, dobra, Currency #STD
		_codes.Add("SVC",
			"SVC (El Salvador Colon)"); // El Salvador, el salvador, el salvador colon, Currency #SVC
		_codes.Add("SYP", "SYP (Syrian Pound)"); // Syria, "syrian arab republic", syrian pound, Currency #SYP
		_codes.Add("SZL", "SZL (Lilangeni)"); // Eswatini, eswatini, lilangeni, Currency #SZL
		_codes.Add("THB", "THB (Baht)"); // Thailand, thailand, baht, Currency #THB
		_codes.Add("TJS", "TJS (Somoni)"); // Tajikistan, tajikistan, somoni, Currency #TJS
		_codes.Add("TMT", "TMT (Turkmenistan New Manat)"); // Turkmenistan, turkmenistan, turkmenistan new manat, Currency #TMT
		_codes.Add("TND", "TND (Tunisian Dinar)"); // Tunisia, tunisia, tunisian dinar, Currency #TND
		_codes.Add("TOP", "TOP (Pa’anga)"); // Tonga, tonga, paanga, Currency #TOP
		_codes.Add("TRY", "TRY (Turkish Lira)"); // Turkey, turkey, turkish lira, Currency #TRY
		_codes.Add("TTD", "TTD (Trinidad and Tobago Dollar)"); // Trinidad and Tobago, trinidad and tobago, trinidad and tobago dollar, Currency #TTD
		_codes.Add("TWD", "TWD (New Taiwan Dollar)"); // Taiwan, "taiwan, province of china", new taiwan dollar, Currency #TWD
		_codes.Add("TZS",
			"TZS (Tanzanian Shilling)"); // Tanzania, "tanzania, united republic of", tanzanian shilling, Currency #TZS
		_codes.Add("UAH", "UAH (Hryvnia)"); // Ukraine, ukraine, hryvnia, Currency #UAH
		_codes.Add("UGX", "UGX (Uganda Shilling)"); // Uganda, uganda, uganda shilling, Currency #UGX
		_codes.Add("USD",
			"USD (US Dollar)"); // "United States Minor Outlying Islands Virgin Islands United States american samoa, british indian ocean territory, caribbean netherlands, ecuador, el salvador, marshall islands, micronesia (federated states of), northern mariana islands, palau, panama, puerto rico, timor-leste, turks and caicos islands, united states, united states minor outlying islands, virgin islands (british), virgin islands (u.s.)"
		_codes.Add("UYI", "UYI (Uruguay Peso)"); // Uruguay, uruguay, uruguay peso en unidades indexadas, Fund #UYI
		_codes.Add("UYU", "UYU (Peso Uruguayo)"); // Uruguay, uruguay, peso uruguayo, Currency #UYU
		_codes.Add("UZS", "UZS (Uzbekistan Sum)"); // Uzbekistan, uzbekistan, uzbekistan sum, Currency #UZS
		_codes.Add("VEF", "VEF (Bolivar)"); // Venezuela, "venezuela, bolivarian republic of", bolivar, Currency #VEF
		_codes.Add("VND", "VND (Dong)"); // Viet Nam, viet nam, dong, Currency #VND
		_codes.Add("WST", "WST (Tala)"); // Samoa, samoa, tala, Currency #WST
		_codes.Add("VUV", "VUV (Vatu)"); // Vanuatu, vanuatu, vatu, Currency #VUV
		_codes.Add("XAF", "XAF (CFA Franc BEAC)"); // Cameroon, cameroon, cfa franc beac, Currency #XAF
		_codes.Add("XAG", "XAG (Silver)"); // Member Countries, member countries, silver, Precious Metal #XAG
		_codes.Add("XAU", "XAU (Gold)"); // Member Countries, member countries, gold, Precious Metal #XAU
		_codes.Add("XCD", "XCD (East Caribbean Dollar)"); // Anguilla, anguilla, east caribbean dollar, Currency #XCD
		_codes.Add("XDR",
			"XDR (SDR (Special Drawing Right))"); // Member Countries, "internationa; monetary fund (imf) members", special drawing rights, Special Drawing Rights #XDR
		_codes.Add("XOF",
			"XOF (CFA Franc)"); // Benin, cfa franc bceao, cfa franc bceao, Currency #XOF
		_codes.Add("XPD", "XPD (Palladium)"); // Member Countries, member countries, palladium, Precious Metal #XPD
		_codes.Add("XPF", "XPF (CFP Franc)"); // French Polynesia, french polynesia, cfp franc, Currency #XPF
		_codes.Add("XPT", "XPT (Platinum)"); // Member Countries, member countries, platinum, Precious Metal #XPT
		_codes.Add("XSU", "XSU (Sucre)"); // Member Countries, "sistema unitario de compensacion regional de pagos sucre", sucre, Fund #XSU
		_codes.Add("XUA",
			"XUA (ADB Unit of Account)"); // Member Countries, member countries in asian development bank (adb), adb unit of account, Member Countries in Asian Development Bank (ADB) #XUA
		_codes.Add("YER", "YER (Yemeni Rial)"); // Yemen, yemen, yemeni rial, Currency #YER
		_codes.Add("ZAR", "ZAR (Rand)"); // South Africa, south africa, rand, Currency #ZAR
		_codes.Add("ZMW", "ZMW (Zambian Kwacha)"); // Zambia, zambia, zambian kwacha, Currency #ZMW
		_codes.Add("ZWL", "ZWL (Zimbabwe Dollar)"); // Zimbabwe, zimbabwe, zimbabwe dollar, Currency #ZWL

		}
	}}

using System.Collections.Generic;


namespace SeoTools.Utils {

    /// <summary>
    /// Static lookup from a locale code to its matching value. The table is built on the first read
    /// of Codes and is shared by every caller.
    /// </summary>
    public static class ISOLocaleCodes {
        /// <summary>
        /// Stays null until Initialise runs. Initialise assigns it before adding anything, so the
        /// null check in Codes starts a fill only on the first read.
        /// </summary>
        private static IDictionary<string, string> codes;

        /// <summary>
        /// Returns the live dictionary, not a copy. Entries a caller adds or removes are seen by
        /// Resolve and by every other caller. Keys are compared with the default case-sensitive
        /// ordinal string comparer, and only Resolve lowers its input.
        /// </summary>
        public static IDictionary<string, string> Codes {
            get {
                // Once Initialise has assigned codes, this check is false. The Codes.Add calls
                // made inside Initialise therefore do not start Initialise again.
                if (codes == null)
                    Initialise();
                return codes;
            }
        }

        /// <summary>
        /// Returns the value stored for code, or null when no key matches. Case is ignored only on
        /// the input side. "EN-US" and "en-us" both lower to "en-us", which is found only if the
        /// key was added in lowercase. A null code throws NullReferenceException from NormalizeCode
        /// before the table is read or built.
        /// </summary>
        public static string Resolve(string code) {

            // The code is lowered once here, before any lookup, so ContainsKey and the indexer
            // below work on the lowered text.
            code = NormalizeCode(code);

            // The second NormalizeCode call acts on an already lowered string and returns the same
            // text, so ContainsKey and the indexer look up the same key. The ContainsKey test
            // keeps the indexer from throwing KeyNotFoundException and gives null for an unknown
            // code instead.
            return !Codes.ContainsKey(code) ? null : Codes[NormalizeCode(code)];
        }


        /// <summary>
        /// Fills the table with a fixed list of pairs. On each line, the first Module1 call gives
        /// the key and the second gives its value. This runs from the Codes getter on its first
        /// read.
        /// </summary>
        static void Initialise() {
            // This must come before the first Add because each Add below goes through the Codes
            // getter. If codes were still null, that getter would call Initialise again and
            // recurse until the stack overflows.
            codes = new Dictionary<string, string>();

            // Dictionary.Add throws ArgumentException for a key already present and
            // ArgumentNullException for a null key, so every key here must be distinct and
            // non-null. If any Add throws, codes is already set. Later reads then see only the
            // entries added before that line, and Initialise does not run again. Every key must
            // also be in lowercase, or Resolve can never reach it. Two keys that differ only in
            // case can both be added, but Resolve reaches at most the all-lowercase one.
            Codes.Add(SeoTools.Utils.Module1.adf<string>(1421042166u), SeoTools.Utils.Module1.ade<string>(2385797149u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3288235169u), SeoTools.Utils.Module1.adg<string>(3436176356u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(2284967044u), SeoTools.Utils.Module1.adf<string>(981660610u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(628215988u), SeoTools.Utils.Module1.adh<string>(1735854008u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(1122915457u), SeoTools.Utils.Module1.adf<string>(3591743993u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(771803940u), SeoTools.Utils.Module1.ade<string>(2853575103u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(1097598858u), SeoTools.Utils.Module1.adc<string>(3698729617u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3686245618u), SeoTools.Utils.Module1.adc<string>(3228900957u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(2922192651u), SeoTools.Utils.Module1.ade<string>(3637119274u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(686813194u), SeoTools.Utils.Module1.adf<string>(3452434919u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3022975032u), SeoTools.Utils.Module1.adh<string>(4145769892u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(224960808u), SeoTools.Utils.Module1.adf<string>(2609380998u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(6497092u), SeoTools.Utils.Module1.adh<string>(3182921693u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(3994192429u), SeoTools.Utils.Module1.adf<string>(412473218u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(2533924168u), SeoTools.Utils.Module1.adf<string>(2372447589u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(1696177222u), SeoTools.Utils.Module1.adf<string>(2646314118u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(723921261u), SeoTools.Utils.Module1.adh<string>(863215958u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(2014738997u), SeoTools.Utils.Module1.adg<string>(2130655037u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(3537028326u), SeoTools.Utils.Module1.adh<string>(1366093235u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(3916798499u), SeoTools.Utils.Module1.adh<string>(3400782872u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(881904067u), SeoTools.Utils.Module1.adf<string>(3158337985u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(3562545379u), SeoTools.Utils.Module1.adh<string>(3175194850u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(2267361352u), SeoTools.Utils.Module1.adf<string>(1318666212u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(521993472u), SeoTools.Utils.Module1.ade<string>(895953342u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(1612600417u), SeoTools.Utils.Module1.adg<string>(3098238125u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(2449901776u), SeoTools.Utils.Module1.adh<string>(1927330553u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(4212799512u), SeoTools.Utils.Module1.ade<string>(714311964u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(167628023u), SeoTools.Utils.Module1.adg<string>(2821047243u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(1156641854u), SeoTools.Utils.Module1.adc<string>(4136354611u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(309705483u), SeoTools.Utils.Module1.adf<string>(2827307931u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(3232331526u), SeoTools.Utils.Module1.adc<string>(1917076987u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(2889447254u), SeoTools.Utils.Module1.ade<string>(110864936u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(4209359641u), SeoTools.Utils.Module1.adc<string>(4237447190u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3653494722u), SeoTools.Utils.Module1.adf<string>(2780871573u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(3764952872u), SeoTools.Utils.Module1.adg<string>(1404967721u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3516112322u), SeoTools.Utils.Module1.adf<string>(4113271098u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(1240048353u), SeoTools.Utils.Module1.adc<string>(3872141678u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(1744715938u), SeoTools.Utils.Module1.ade<string>(1883756849u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(985204398u), SeoTools.Utils.Module1.adh<string>(275468707u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3337761290u), SeoTools.Utils.Module1.adg<string>(616643930u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(879757657u), SeoTools.Utils.Module1.adf<string>(3747755782u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3939631298u), SeoTools.Utils.Module1.adf<string>(651854485u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(2727348210u), SeoTools.Utils.Module1.adg<string>(956471287u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(3973234257u), SeoTools.Utils.Module1.adf<string>(2175974990u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(1897544585u), SeoTools.Utils.Module1.adc<string>(582290046u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(764942802u), SeoTools.Utils.Module1.ade<string>(979374817u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(19098612u), SeoTools.Utils.Module1.ade<string>(3202092216u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(4121272676u), SeoTools.Utils.Module1.adg<string>(1508268052u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(4021622311u), SeoTools.Utils.Module1.adc<string>(1477072436u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(1918811176u), SeoTools.Utils.Module1.adh<string>(986469549u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(603516459u), SeoTools.Utils.Module1.adh<string>(216165930u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(1724910333u), SeoTools.Utils.Module1.adf<string>(2140265799u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3924800085u), SeoTools.Utils.Module1.adc<string>(1172743687u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(977830582u), SeoTools.Utils.Module1.adg<string>(1740818078u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(3946840717u), SeoTools.Utils.Module1.adg<string>(1247680788u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(2218883658u), SeoTools.Utils.Module1.adh<string>(2697634172u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(964748403u), SeoTools.Utils.Module1.adg<string>(1912819503u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(1440849698u), SeoTools.Utils.Module1.adf<string>(3007077815u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(869781418u), SeoTools.Utils.Module1.adh<string>(365804155u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(470905760u), SeoTools.Utils.Module1.ade<string>(325289995u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(3843164038u), SeoTools.Utils.Module1.adg<string>(2905656082u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(2640338570u), SeoTools.Utils.Module1.adf<string>(1684181528u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(969947828u), SeoTools.Utils.Module1.adf<string>(2381950827u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(4289692646u), SeoTools.Utils.Module1.ade<string>(3905336167u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(4055803669u), SeoTools.Utils.Module1.adh<string>(2169314997u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(4072179117u), SeoTools.Utils.Module1.adf<string>(347030384u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(2984578687u), SeoTools.Utils.Module1.adc<string>(2736109326u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(1869926960u), SeoTools.Utils.Module1.adh<string>(2459921868u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(1847884698u), SeoTools.Utils.Module1.adg<string>(3210884202u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(2351970191u), SeoTools.Utils.Module1.ade<string>(3002531155u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(4110465081u), SeoTools.Utils.Module1.adc<string>(2459225129u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(435151481u), SeoTools.Utils.Module1.ade<string>(796189204u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(336090117u), SeoTools.Utils.Module1.adc<string>(1871151045u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(4193112886u), SeoTools.Utils.Module1.adh<string>(2694304768u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3501482985u), SeoTools.Utils.Module1.adf<string>(1306715116u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(1863505038u), SeoTools.Utils.Module1.adc<string>(3421845420u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3236387347u), SeoTools.Utils.Module1.adg<string>(2785752133u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(4221219020u), SeoTools.Utils.Module1.adg<string>(74192911u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(537527435u), SeoTools.Utils.Module1.adf<string>(1250775520u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(1085373384u), SeoTools.Utils.Module1.adh<string>(1663108316u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(1414313467u), SeoTools.Utils.Module1.adf<string>(769709225u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(11368807u), SeoTools.Utils.Module1.ade<string>(781325206u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(4027941104u), SeoTools.Utils.Module1.ade<string>(2619686126u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(537415116u), SeoTools.Utils.Module1.adg<string>(1163071949u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3605945398u), SeoTools.Utils.Module1.adh<string>(918121296u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(1149339022u), SeoTools.Utils.Module1.adf<string>(2217659729u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(3501923969u), SeoTools.Utils.Module1.adf<string>(3628677113u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(180291428u), SeoTools.Utils.Module1.adh<string>(1323186880u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(1953762234u), SeoTools.Utils.Module1.adh<string>(612311337u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(1541674036u), SeoTools.Utils.Module1.adc<string>(676521487u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(3095198912u), SeoTools.Utils.Module1.adc<string>(2814238934u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(1498984395u), SeoTools.Utils.Module1.adf<string>(955454657u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(2497237450u), SeoTools.Utils.Module1.adg<string>(533924217u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(3375919478u), SeoTools.Utils.Module1.adc<string>(2060664939u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3704165301u), SeoTools.Utils.Module1.adg<string>(167451623u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(4150628800u), SeoTools.Utils.Module1.adc<string>(559327075u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(630890489u), SeoTools.Utils.Module1.ade<string>(3622320846u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(2872520360u), SeoTools.Utils.Module1.ade<string>(1111922636u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(215327349u), SeoTools.Utils.Module1.ade<string>(1262390138u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3910622154u), SeoTools.Utils.Module1.adf<string>(288642930u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3150335601u), SeoTools.Utils.Module1.adc<string>(2466086267u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(2339997681u), SeoTools.Utils.Module1.ade<string>(4171943255u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(4237101386u), SeoTools.Utils.Module1.adh<string>(3430496910u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(24040071u), SeoTools.Utils.Module1.adf<string>(1900884532u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(3107150008u), SeoTools.Utils.Module1.adf<string>(466109053u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(223200096u), SeoTools.Utils.Module1.adf<string>(4290737221u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(265290033u), SeoTools.Utils.Module1.ade<string>(3601279908u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(1913386490u), SeoTools.Utils.Module1.adh<string>(3583464539u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(2997942702u), SeoTools.Utils.Module1.ade<string>(2184691853u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(4273420922u), SeoTools.Utils.Module1.adg<string>(1390949102u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(337527146u), SeoTools.Utils.Module1.adc<string>(781044635u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(1330053915u), SeoTools.Utils.Module1.adf<string>(1225793496u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(1954520367u), SeoTools.Utils.Module1.adc<string>(837262284u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(4276511994u), SeoTools.Utils.Module1.ade<string>(377504809u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(1706218841u), SeoTools.Utils.Module1.adf<string>(1515138811u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(331692678u), SeoTools.Utils.Module1.adg<string>(3215557075u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(456605815u), SeoTools.Utils.Module1.ade<string>(2665724000u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(1868925636u), SeoTools.Utils.Module1.adc<string>(1933178820u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(48484399u), SeoTools.Utils.Module1.adh<string>(594721581u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3175589092u), SeoTools.Utils.Module1.adc<string>(171058592u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(2480799091u), SeoTools.Utils.Module1.adh<string>(769676405u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(399637290u), SeoTools.Utils.Module1.adf<string>(1571078407u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(2306633462u), SeoTools.Utils.Module1.ade<string>(3421149980u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(1783029792u), SeoTools.Utils.Module1.adf<string>(1555599621u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(1069117364u), SeoTools.Utils.Module1.adc<string>(1450678896u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(335229958u), SeoTools.Utils.Module1.ade<string>(43818909u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(912526304u), SeoTools.Utils.Module1.adc<string>(3056539908u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3205213471u), SeoTools.Utils.Module1.adf<string>(1261502687u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(1852144413u), SeoTools.Utils.Module1.ade<string>(2086439165u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3269543677u), SeoTools.Utils.Module1.adf<string>(1337672688u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(2661410287u), SeoTools.Utils.Module1.adh<string>(4123782697u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3037689524u), SeoTools.Utils.Module1.adf<string>(4171658552u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(1556376446u), SeoTools.Utils.Module1.adf<string>(662581652u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(458150374u), SeoTools.Utils.Module1.ade<string>(1865837166u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(890011823u), SeoTools.Utils.Module1.adf<string>(1603259908u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(2089077822u), SeoTools.Utils.Module1.adh<string>(3203715554u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(4255397515u), SeoTools.Utils.Module1.adc<string>(2110021450u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(2090489048u), SeoTools.Utils.Module1.ade<string>(2585423780u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(2801101978u), SeoTools.Utils.Module1.adf<string>(2858265503u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(78114040u), SeoTools.Utils.Module1.ade<string>(3988724857u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(2184720489u), SeoTools.Utils.Module1.ade<string>(2835655420u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(1132963574u), SeoTools.Utils.Module1.adh<string>(514374345u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(3986956533u), SeoTools.Utils.Module1.adg<string>(3742100349u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(150557785u), SeoTools.Utils.Module1.adc<string>(1353016886u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(1410336467u), SeoTools.Utils.Module1.adf<string>(88642641u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(3374272939u), SeoTools.Utils.Module1.adg<string>(3253635932u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3744348196u), SeoTools.Utils.Module1.adh<string>(1752250430u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(1137672399u), SeoTools.Utils.Module1.adg<string>(3554191179u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(1620660388u), SeoTools.Utils.Module1.ade<string>(797733439u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(2956140337u), SeoTools.Utils.Module1.adf<string>(2310532445u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(2643179692u), SeoTools.Utils.Module1.adh<string>(3169604077u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(2685220703u), SeoTools.Utils.Module1.ade<string>(1398059212u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3140989855u), SeoTools.Utils.Module1.adg<string>(2499911378u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(1548526714u), SeoTools.Utils.Module1.ade<string>(1164170235u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(4238989282u), SeoTools.Utils.Module1.adh<string>(403245036u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(3697923252u), SeoTools.Utils.Module1.adf<string>(4088289074u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(3740829607u), SeoTools.Utils.Module1.adg<string>(3938659392u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(1939329536u), SeoTools.Utils.Module1.ade<string>(2032647331u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(3957622751u), SeoTools.Utils.Module1.ade<string>(2183114833u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3169027093u), SeoTools.Utils.Module1.adg<string>(2727092658u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(2873144719u), SeoTools.Utils.Module1.adh<string>(2111080255u));
            Codes.Add(SeoTools.Utils.Module1.adc<string>(1029155735u), SeoTools.Utils.Module1.adg<string>(2381896555u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(459382049u), SeoTools.Utils.Module1.adg<string>(2161277274u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(3239020365u), SeoTools.Utils.Module1.adf<string>(701818533u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(2866862081u), SeoTools.Utils.Module1.adf<string>(19528020u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(410255705u), SeoTools.Utils.Module1.ade<string>(3401686062u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(3528433902u), SeoTools.Utils.Module1.adh<string>(2591970337u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(1095547188u), SeoTools.Utils.Module1.adh<string>(1493744265u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3270715263u), SeoTools.Utils.Module1.adc<string>(138854926u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(2441251903u), SeoTools.Utils.Module1.ade<string>(4206271171u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(727566157u), SeoTools.Utils.Module1.adc<string>(1541479768u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(1214808029u), SeoTools.Utils.Module1.adg<string>(3100325999u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(1990229558u), SeoTools.Utils.Module1.adf<string>(2703477643u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3419638530u), SeoTools.Utils.Module1.adg<string>(921872050u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(190849331u), SeoTools.Utils.Module1.adf<string>(2852289955u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(79691060u), SeoTools.Utils.Module1.adg<string>(2509257124u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3571617482u), SeoTools.Utils.Module1.ade<string>(1365275531u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(1571600400u), SeoTools.Utils.Module1.adh<string>(2514952505u));
            Codes.Add(SeoTools.Utils.Module1.ade<string>(3354103953u), SeoTools.Utils.Module1.adc<string>(3996197228u));
            Codes.Add(SeoTools.Utils.Module1.adf<string>(630400151u), SeoTools.Utils.Module1.adc<string>(1920507556u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(4199607195u), SeoTools.Utils.Module1.adc<string>(3010613966u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(1642314455u), SeoTools.Utils.Module1.adf<string>(2103332679u));
            Codes.Add(SeoTools.Utils.Module1.adg<string>(3396208373u), SeoTools.Utils.Module1.adh<string>(2353189998u));
            Codes.Add(SeoTools.Utils.Module1.adh<string>(446151391u), SeoTools.Utils.Module1.ade<string>(881122129u));
        }

        /// <summary>
        /// Brings a code to the form the table keys are expected to have by lowering every letter.
        /// Resolve relies on this step to ignore case.
        /// </summary>
        internal static string NormalizeCode(string a) {
            // String.ToLowerInvariant() uses the invariant culture, so the result does not depend
            // on the calling thread's culture and an uppercase "I" always lowers to "i".
            return a.ToLowerInvariant();
        }
    }
}

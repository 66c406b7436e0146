using System.Collections.Generic;
using static Module1;

namespace SeoTools.Utils
{
    /// <summary>
    /// Static lookup from short language codes to full regional locale codes. Read it through
    /// Resolve, which lower-cases the input and returns null for any code not in the table.
    /// </summary>
    public static class ISOLanguageCodes
    {
        /// <summary>
        /// Stays null until Codes is first read. After that it holds the single table for the rest
        /// of the process.
        /// </summary>
        private static IDictionary<string, string> _codes;

        /// <summary>
        /// Builds the table on first access and returns the same dictionary instance on every later
        /// read. Callers get the mutable dictionary itself, so an Add or Remove made through Codes
        /// changes what every later Resolve call sees.
        /// </summary>
        public static IDictionary<string, string> Codes
        {
            get
            {
                if (_codes == null)
                {
                    // The dictionary uses the default case-sensitive comparer. Resolve lower-cases
                    // the caller's code before looking it up, so any key added here that contains
                    // an upper-case letter can never be matched.
                    _codes = new Dictionary<string, string>();

                    // Each entry pairs a short code (key) with its full regional code (value).
                    // Keys must be unique: Dictionary.Add throws ArgumentException on a repeated
                    // key, and that exception escapes from the Codes getter on first access.
                    // Values may repeat.
                    _codes.Add(ade<string>(1712248409u), ade<string>(3400141827u));
                    _codes.Add(adf<string>(3384544227u), adg<string>(385983030u));
                    _codes.Add(adh<string>(707986960u), adg<string>(4089185578u));
                    _codes.Add(adc<string>(4131595497u), adc<string>(1417424218u));
                    _codes.Add(adh<string>(814718830u), ade<string>(2841832360u));
                    _codes.Add(ade<string>(3205213471u), ade<string>(614515041u));
                    _codes.Add(adf<string>(3541779945u), ade<string>(2105870298u));
                    _codes.Add(adf<string>(3089223364u), adf<string>(2133066322u));
                    _codes.Add(adg<string>(2789033005u), ade<string>(2908878387u));
                    _codes.Add(adc<string>(3605549188u), ade<string>(3443702368u));
                    _codes.Add(adg<string>(3675487129u), adc<string>(1880391740u));
                    _codes.Add(adf<string>(1480653549u), adh<string>(693726608u));
                    _codes.Add(adg<string>(863212575u), adh<string>(1100802963u));
                    _codes.Add(ade<string>(550557484u), adf<string>(479139981u));
                    _codes.Add(adg<string>(2294702717u), ade<string>(267509378u));
                    _codes.Add(adh<string>(3366671395u), ade<string>(2783440606u));
                    _codes.Add(adc<string>(1324243789u), adc<string>(13748364u));
                    _codes.Add(adg<string>(682561277u), adg<string>(1371760485u));
                    _codes.Add(adh<string>(533032136u), adf<string>(3912046880u));
                    _codes.Add(ade<string>(3795307951u), ade<string>(3026594993u));
                    _codes.Add(adc<string>(735118693u), adh<string>(1349571514u));
                    _codes.Add(adh<string>(1516799495u), ade<string>(1026956926u));
                    _codes.Add(adg<string>(348798794u), adg<string>(1952091613u));
                    _codes.Add(ade<string>(4186807253u), adg<string>(1376930483u));
                    _codes.Add(ade<string>(292571884u), adg<string>(1524871670u));
                    _codes.Add(adh<string>(155544520u), adc<string>(1181984382u));
                    _codes.Add(adf<string>(414921076u), ade<string>(3793763716u));
                    _codes.Add(adg<string>(2640594693u), adf<string>(3347611107u));
                    _codes.Add(adh<string>(1312130633u), adf<string>(2030690368u));
                    _codes.Add(adf<string>(1803260197u), adf<string>(847103155u));
                    _codes.Add(adc<string>(1765299352u), adf<string>(1560351240u));
                    _codes.Add(adf<string>(2763089026u), adh<string>(4102863537u));
                    _codes.Add(adc<string>(1811225294u), adh<string>(1940522870u));
                    _codes.Add(adf<string>(1516362740u), adc<string>(2360512107u));
                    _codes.Add(adc<string>(1618280831u), adc<string>(1045257568u));
                    _codes.Add(ade<string>(2060798307u), adh<string>(3712183604u));
                    _codes.Add(ade<string>(215327349u), adg<string>(256733335u));
                    _codes.Add(adh<string>(2042857301u), adc<string>(4171988846u));
                    _codes.Add(adg<string>(2340039446u), ade<string>(318179957u));
                    _codes.Add(adf<string>(358981480u), adg<string>(2559962854u));
                    _codes.Add(adh<string>(133557325u), adh<string>(2775720039u));
                    _codes.Add(ade<string>(1458928299u), ade<string>(4279461353u));
                    _codes.Add(adg<string>(2071498437u), ade<string>(3895104874u));
                    _codes.Add(adc<string>(2293725218u), adf<string>(1543648525u));
                    _codes.Add(ade<string>(1409801955u), adg<string>(2604603710u));
                    _codes.Add(adg<string>(2363900936u), adc<string>(2810808365u));
                    _codes.Add(adc<string>(721118884u), ade<string>(1411313405u));
                    _codes.Add(adh<string>(2468716746u), adc<string>(277961297u));
                    _codes.Add(adg<string>(2807028624u), adf<string>(1927090485u));
                    _codes.Add(adg<string>(2735046403u), adc<string>(3094553700u));
                    _codes.Add(adh<string>(404313071u), adg<string>(1209800679u));
                    _codes.Add(adf<string>(1386556904u), adc<string>(604202005u));
                    _codes.Add(adc<string>(622405862u), adc<string>(3583914762u));
                    _codes.Add(adf<string>(3360786132u), adg<string>(24183309u));
                    _codes.Add(adh<string>(806991987u), ade<string>(43818909u));
                    _codes.Add(adc<string>(3869762121u), adh<string>(594721581u));
                    _codes.Add(adg<string>(1358437739u), adg<string>(911830431u));
                    _codes.Add(adc<string>(2143276128u), adh<string>(986469549u));
                    _codes.Add(adc<string>(2049044687u), adh<string>(3609849173u));
                    _codes.Add(adc<string>(1288609554u), adf<string>(267188596u));
                    _codes.Add(ade<string>(2781929156u), ade<string>(3884295229u));
                    _codes.Add(adh<string>(2583175459u), adh<string>(710248329u));
                    _codes.Add(adh<string>(610049968u), adf<string>(1699660314u));
                    _codes.Add(adc<string>(864706836u), adg<string>(45459800u));
                    _codes.Add(adh<string>(1708276040u), adg<string>(242714716u));
                    _codes.Add(adc<string>(783146659u), adh<string>(454946269u));
                    _codes.Add(adh<string>(1089872015u), adg<string>(3048427271u));
                    _codes.Add(adg<string>(1264980279u), ade<string>(2091039085u));
                    _codes.Add(adc<string>(554567961u), adf<string>(3684616709u));
                    _codes.Add(adc<string>(1064789970u), ade<string>(3182628298u));
                    _codes.Add(adf<string>(2127234871u), adh<string>(3460210948u));
                    _codes.Add(adh<string>(473604060u), adg<string>(1430917085u));
                    _codes.Add(adg<string>(1436285831u), adh<string>(4234912006u));
                    _codes.Add(adg<string>(888466066u), adh<string>(489057746u));
                    _codes.Add(adh<string>(2635944727u), adg<string>(1135034711u));
                    _codes.Add(adh<string>(4073149499u), adh<string>(2200222369u));
                    _codes.Add(adc<string>(3703211198u), adg<string>(951798414u));
                    _codes.Add(adg<string>(3022975032u), adf<string>(1580581645u));
                    _codes.Add(adc<string>(312266987u), ade<string>(443006601u));
                    _codes.Add(adh<string>(1812871840u), adf<string>(878060727u));
                    _codes.Add(adf<string>(1609235456u), ade<string>(3283969456u));
                    _codes.Add(adc<string>(125132650u), adg<string>(3368171135u));
                    _codes.Add(adc<string>(2322498315u), adf<string>(123127903u));
                    _codes.Add(ade<string>(1871981321u), ade<string>(3559874739u));
                    _codes.Add(adh<string>(391120754u), adg<string>(2663760310u));
                    _codes.Add(adf<string>(691091366u), adh<string>(1276951121u));
                    _codes.Add(adg<string>(765977118u), adg<string>(75584912u));
                    _codes.Add(adg<string>(223526099u), adc<string>(4080136962u));
                    _codes.Add(adf<string>(4257331791u), adc<string>(3319701829u));
                    _codes.Add(adg<string>(1501706053u), ade<string>(1019846888u));
                    _codes.Add(adc<string>(689192751u), adf<string>(2830835621u));
                    _codes.Add(adc<string>(3073692753u), adf<string>(1450775809u));
                    _codes.Add(adc<string>(4184660110u), ade<string>(519318038u));
                    _codes.Add(ade<string>(207606174u), ade<string>(787502146u));
                    _codes.Add(ade<string>(3666814485u), adg<string>(873950322u));
                    _codes.Add(adh<string>(2206755878u), ade<string>(937969648u));
                    _codes.Add(adh<string>(2049390810u), adg<string>(380813032u));
                    _codes.Add(adc<string>(3734363852u), adh<string>(2090161095u));
                    _codes.Add(ade<string>(169256690u), adg<string>(35616929u));
                    _codes.Add(ade<string>(3311154549u), adf<string>(633927841u));
                    _codes.Add(ade<string>(3711886476u), adf<string>(1863951412u));
                    _codes.Add(adg<string>(1026564382u), ade<string>(4246710457u));
                    _codes.Add(adh<string>(3662618441u), adg<string>(533427092u));
                    _codes.Add(adc<string>(4268322311u), adf<string>(3776265496u));
                    _codes.Add(adh<string>(985276215u), ade<string>(3477997499u));
                    _codes.Add(adf<string>(337527146u), adf<string>(1503187715u));
                    _codes.Add(adg<string>(1976151851u), adg<string>(1163071949u));
                    _codes.Add(adg<string>(1125191840u), ade<string>(2257882035u));
                    _codes.Add(ade<string>(769582463u), adg<string>(909245432u));
                    _codes.Add(adh<string>(1771033520u), ade<string>(3661215897u));
                    _codes.Add(ade<string>(2607943383u), adf<string>(2029466439u));
                    _codes.Add(adh<string>(1612600417u), adc<string>(1991776026u));
                    _codes.Add(adc<string>(1317382651u), adh<string>(1450837910u));
                    _codes.Add(adf<string>(1305635284u), adh<string>(552883261u));
                    _codes.Add(adc<string>(3142581666u), adg<string>(2466505394u));
                    _codes.Add(ade<string>(1868925636u), adf<string>(3720325900u));
                    _codes.Add(adf<string>(3916798499u), adf<string>(2960641457u));
                    _codes.Add(adg<string>(3977235374u), adc<string>(1263544559u));
                    _codes.Add(adc<string>(4137405623u), adg<string>(2590585091u));
                    _codes.Add(adg<string>(264189955u), adg<string>(1649647240u));
                    _codes.Add(adg<string>(4150628800u), adg<string>(763889244u));
                    _codes.Add(adf<string>(1442496500u), adf<string>(2123563084u));
                    _codes.Add(adf<string>(1579501813u), adh<string>(3941101030u));
                    _codes.Add(adf<string>(533999745u), adh<string>(2310283643u));
                    _codes.Add(adf<string>(1764023316u), adc<string>(3868711109u));
                    _codes.Add(ade<string>(2692909093u), adc<string>(487007593u));
                    _codes.Add(ade<string>(684649538u), adh<string>(4179881369u));
                    _codes.Add(adg<string>(2236739115u), adf<string>(1859199793u));
                    _codes.Add(adg<string>(3883280789u), ade<string>(620659196u));
                    _codes.Add(adf<string>(787635869u), adc<string>(2151465811u));
                    _codes.Add(adc<string>(925683599u), adg<string>(2086014181u));
                    _codes.Add(adg<string>(3976738249u), ade<string>(2217409964u));
                    _codes.Add(adh<string>(596857651u), ade<string>(3032160796u));
                    _codes.Add(adg<string>(3169027093u), adg<string>(2727092658u));
                    _codes.Add(adh<string>(1023785131u), adg<string>(1538890289u));
                    _codes.Add(ade<string>(2357678958u), adg<string>(3299668789u));
                    _codes.Add(ade<string>(2127844334u), adh<string>(1932796027u));
                    _codes.Add(ade<string>(3948285571u), ade<string>(2307008379u));
                    _codes.Add(adg<string>(2861015226u), adc<string>(4292613827u));
                    _codes.Add(adh<string>(82924127u), adh<string>(2697634172u));
                    _codes.Add(adf<string>(2845234575u), adc<string>(1123387176u));
                    _codes.Add(adf<string>(580436103u), adf<string>(3933501214u));
                    _codes.Add(adg<string>(2062649816u), adf<string>(1865175341u));
                    _codes.Add(adc<string>(614493712u), adh<string>(3583464539u));
                    _codes.Add(adf<string>(3005997983u), adh<string>(1553172341u));
                    _codes.Add(adh<string>(30154859u), adf<string>(799442868u));
                    _codes.Add(ade<string>(1371452471u), ade<string>(602739513u));
                    _codes.Add(adf<string>(329103740u), adf<string>(3667913994u));
                    _codes.Add(ade<string>(757261368u), adg<string>(2959145559u));
                    _codes.Add(adg<string>(237544718u), adh<string>(4095136694u));
                    _codes.Add(adc<string>(1371498276u), adh<string>(1285745999u));
                    _codes.Add(adf<string>(980436681u), adh<string>(2094558534u));
                    _codes.Add(adh<string>(2643671570u), adh<string>(770744440u));
                    _codes.Add(adh<string>(2030733019u), adc<string>(875276076u));
                    _codes.Add(adg<string>(1950699612u), adh<string>(1805144997u));
                    _codes.Add(adf<string>(3714350352u), adg<string>(3541564561u));
                    _codes.Add(adc<string>(4223724914u), adh<string>(2924290229u));
                    _codes.Add(adh<string>(2172644401u), adg<string>(3442937103u));
                    _codes.Add(adf<string>(1790229269u), ade<string>(2843376595u));
                    _codes.Add(adf<string>(1966471463u), ade<string>(468647459u));
                    _codes.Add(ade<string>(1512654563u), adc<string>(206692827u));
                    _codes.Add(adf<string>(869781418u), ade<string>(1730168092u));
                    _codes.Add(adf<string>(3564314111u), adc<string>(591530741u));
                    _codes.Add(adc<string>(1453058453u), adf<string>(3001102267u));
                    _codes.Add(adg<string>(2553897980u), adc<string>(164197454u));
                    _codes.Add(adc<string>(1602178998u), ade<string>(2647804317u));
                    _codes.Add(ade<string>(4165799100u), adf<string>(3740556305u));
                    _codes.Add(adh<string>(4273420922u), ade<string>(3033705031u));
                    _codes.Add(adf<string>(2640338570u), adc<string>(40141904u));
                    _codes.Add(adc<string>(3019854661u), adg<string>(2609773708u));
                    _codes.Add(adc<string>(2259419528u), adh<string>(2681112451u));
                    _codes.Add(adg<string>(2215263876u), ade<string>(2464585919u));
                    _codes.Add(adc<string>(3854988833u), adf<string>(24279639u));
                    _codes.Add(adc<string>(3843368581u), adh<string>(2832886746u));
                    _codes.Add(adh<string>(3965224295u), adc<string>(3943410148u));
                    _codes.Add(adh<string>(1939329536u), adg<string>(270751954u));
                    _codes.Add(adg<string>(264687080u), ade<string>(3811683399u));
                    _codes.Add(adg<string>(2313394209u), ade<string>(1739433502u));
                    _codes.Add(adc<string>(2523632461u), adh<string>(293183762u));
                    _codes.Add(adh<string>(3651687493u), adc<string>(2318016734u));
                    _codes.Add(adc<string>(4161697139u), adh<string>(2792241760u));
                    // This value comes from the same call and argument as the value stored under
                    // the ade<string>(769582463u) key, so two codes resolve to the same result.
                    // Only keys need to be unique.
                    _codes.Add(adf<string>(3681089019u), adg<string>(909245432u));
                    _codes.Add(ade<string>(535693486u), adf<string>(1786557482u));
                    _codes.Add(adg<string>(681865404u), ade<string>(2480961367u));
                }

                return _codes;
            }
        }

        /// <summary>
        /// Returns the full code for a short code, ignoring letter case. An input that differs from
        /// a key only in case finds that key. A code absent from the table gives null rather than
        /// an exception. A null code throws NullReferenceException from NormalizeCode before any
        /// lookup happens.
        /// </summary>
        public static string Resolve(string code)
        {
            // Lower-casing here is the only thing that makes matching case-insensitive, since the
            // dictionary comparer is case-sensitive. The later lookups rely on this normalized
            // value.
            code = NormalizeCode(code);

            // Checking first avoids the KeyNotFoundException the indexer throws for a missing key.
            // This keeps "unknown code" as a null result for callers.
            if (!Codes.ContainsKey(code))
            {
                return null;
            }

            return Codes[NormalizeCode(code)];
        }

        /// <summary>
        /// ToLowerInvariant uses the invariant culture, so the result does not depend on the
        /// machine's settings. Under any culture, "I" becomes "i".
        /// No trimming is done, so a code with surrounding spaces will not match. value must
        /// not be null.
        /// </summary>
        internal static string NormalizeCode(string value)
        {
          return value.ToLowerInvariant();
        }
    }
}

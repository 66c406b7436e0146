using System.Collections.Generic;
using System.Linq;

namespace SeoTools.GoogleAdwords
{
	public partial class AdwordsManager
	{
		/// <summary>
		/// Public, static and not readonly, so any code can replace this dictionary or change its
		/// contents, and every caller in the AppDomain sees the result. Its keys come from
		/// ResultFieldKey, not from the selector used for GETKEYWORDSFIELDS.
		/// </summary>
		public static Dictionary<string, AdwordsManager.ResultField> GETCAMPAIGNFIELDS;

		/// <summary>
		/// Keyed through ResultFieldIdentifier, which differs from the selector behind
		/// GETCAMPAIGNFIELDS, so a key valid here need not be valid there. It is public and
		/// writable like the other tables, and any change is shared by all callers.
		/// </summary>
		public static Dictionary<string, AdwordsManager.ResultField> GETKEYWORDSFIELDS;

		/// <summary>
		/// The first element has a null Identifier and the rest carry concrete numbers. Index 0 is
		/// therefore the no-value entry, and a filter by number never matches it.
		/// </summary>
		public static List<AdwordsManager.AdwordsLanguage> LANGUAGES;

		/// <summary>
		/// Same layout as LANGUAGES: a null Identifier at index 0, then concrete numbers in
		/// written, not numeric, order.
		/// </summary>
		public static List<AdwordsManager.AdwordsLocation> LOCATIONS;

		/// <summary>
		/// Assigned in the same static constructor as GETCAMPAIGNFIELDS. Touching either one runs
		/// the constructor, so both are set together or, if it fails, neither is usable.
		/// </summary>
		public static string GETCAMPAIGNFIELDS_DEFAULTS;

		/// <summary>
		/// Set in the same static constructor as GETKEYWORDSFIELDS, so it shares that table's
		/// lifetime and failure behaviour.
		/// </summary>
		public static string GETKEYWORDSFIELDS_DEFAULTS;

		/// <summary>
		/// Runs once per AppDomain, before the first use of any static member of AdwordsManager,
		/// and the runtime serializes it across threads. An exception thrown anywhere in here, such
		/// as from ToDictionary below, surfaces as TypeInitializationException. Every later access
		/// to the type rethrows it, so the whole class stays unusable for the life of the
		/// AppDomain, not just the one list that failed.
		/// </summary>
		static AdwordsManager()
		{
			// The order written here is only the authoring order. Once the entries are copied into
			// the dictionary below, Dictionary<TKey,TValue> documents no enumeration order. Code
			// that must present the columns in this sequence cannot rely on GETCAMPAIGNFIELDS to
			// keep it.
			List<AdwordsManager.ResultField> resultFields = new List<AdwordsManager.ResultField>()
			{
                new AdwordsManager.ResultField()
                {
                    // Identifier and Title come from the same call here, so the column's title is
                    // the same text as its identifier. Several entries below do the same, while
                    // the rest give the column its own title.
                    Identifier = Module1.adc<string>(1738409866u),
                    Title = Module1.adc<string>(1738409866u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignIdCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adg<string>(3316371781u),
                    Title = Module1.adh<string>(2154804047u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignNameCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adf<string>(875829910u),
                    Title = Module1.adh<string>(4263367067u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignAdServingStatusCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adg<string>(4065622465u),
                    Title = Module1.adc<string>(3076190550u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignBudgetAmountCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adg<string>(4213563652u),
                    Title = Module1.adc<string>(1760936011u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignBudgetIdCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adh<string>(1841326901u),
                    Title = Module1.adh<string>(1841326901u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignBudgetNameCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adh<string>(96050801u),
                    Title = Module1.ade<string>(349806934u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignBudgetReferenceCountCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adg<string>(2137714161u),
                    Title = Module1.adc<string>(2645426694u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignBudgetStatusCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adc<string>(3755065506u),
                    Title = Module1.adf<string>(4261076522u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignBudgetDeliveryMethodCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adh<string>(1356039380u),
                    Title = Module1.adg<string>(1792518058u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignConversionOptimizerEligibleCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adc<string>(2860719942u),
                    Title = Module1.adg<string>(2002001841u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignEndDateCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adg<string>(1940459245u),
                    Title = Module1.ade<string>(3257815816u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignConversionRejectionReasonsCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.ade<string>(266385459u),
                    Title = Module1.adg<string>(1398008226u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignServingStatusCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.ade<string>(4188640664u),
                    Title = Module1.adh<string>(3348138903u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignStartDateCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adg<string>(1644576871u),
                    Title = Module1.adf<string>(4245597736u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignStatusCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.ade<string>(282760907u),
                    Title = Module1.adf<string>(7793965u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignTargetContentNetworkCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adh<string>(2956074694u),
                    Title = Module1.ade<string>(433228409u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignTargetGoogleSearchCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.ade<string>(3040302287u),
                    Title = Module1.adf<string>(1920108049u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignTargetPartnerSearchCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adf<string>(3331125433u),
                    Title = Module1.adf<string>(3331125433u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CampaignTargetSearchNetworkCell
                }
			};
			// ToDictionary throws if the key selector returns null for an entry or the same key
			// for two entries. Here that failure happens in the static constructor, so it takes
			// the type down with it. Each new field must therefore produce a key not already used
			// by the 19 entries above. Keys use the default string comparer, which is ordinal and
			// case-sensitive, so "Id" and "id" would be two separate keys.
			AdwordsManager.GETCAMPAIGNFIELDS = resultFields.ToDictionary<AdwordsManager.ResultField, string>(AdwordsManager.CellHandlers.Instance2.ResultFieldKey);
			// Assigned only after the dictionary is built. If ToDictionary throws, this line never
			// runs, and the whole type fails to initialise rather than leaving a half-set state.
			AdwordsManager.GETCAMPAIGNFIELDS_DEFAULTS = Module1.adf<string>(3516870865u);
			// These 10 entries are built separately from the campaign list, so an identifier
			// repeated between the two lists is allowed. Within this list, every entry must yield
			// a distinct, non-null key for the ToDictionary call below.
			List<AdwordsManager.ResultField> resultFields2 = new List<AdwordsManager.ResultField>()
			{
                new AdwordsManager.ResultField()
                {
                    // This uses the same Identifier expression as the first campaign entry but a
                    // different Title. The two dictionaries are keyed independently, so the repeat
                    // causes no clash. A lookup with that identifier returns different entries
                    // depending on which dictionary is asked.
                    Identifier = Module1.adc<string>(1738409866u),
                    Title = Module1.ade<string>(348164344u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.CriterionIdCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adf<string>(2907222663u),
                    Title = Module1.adf<string>(2907222663u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.AdGroupIdCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adc<string>(3053227579u),
                    Title = Module1.ade<string>(2588899781u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.KeywordTextCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.ade<string>(3508080241u),
                    Title = Module1.ade<string>(3508080241u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.KeywordMatchTypeCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adg<string>(2558173357u),
                    Title = Module1.ade<string>(1435830344u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.ApprovalStatusCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.ade<string>(2739367283u),
                    Title = Module1.adh<string>(3181662716u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.DisapprovalReasonsCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.ade<string>(1067849313u),
                    Title = Module1.adg<string>(2661473688u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.FirstPageCpcCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.adg<string>(2858728604u),
                    Title = Module1.adc<string>(546774051u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.QualityScoreCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.ade<string>(2489102858u),
                    Title = Module1.adc<string>(158505568u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.UserStatusCell
                },
                new AdwordsManager.ResultField()
                {
                    Identifier = Module1.ade<string>(2906210233u),
                    Title = Module1.adh<string>(3151948678u),
                    Help = "",
                    GetResultCell = AdwordsManager.CellHandlers.Instance2.SystemServingStatusCell
                }
			};
			// Keyed through ResultFieldIdentifier, whereas the campaign dictionary uses
			// ResultFieldKey, so the same lookup string is not guaranteed to work against both.
			// The null and duplicate rules of ToDictionary apply here too: the values the selector
			// returns must be distinct across these 10 entries, or the static constructor fails.
			AdwordsManager.GETKEYWORDSFIELDS = resultFields2.ToDictionary<AdwordsManager.ResultField, string>(AdwordsManager.CellHandlers.Instance2.ResultFieldIdentifier);
			// Runs after the keyword dictionary is built, so a duplicate or null key above stops
			// initialisation before this default is ever assigned.
			AdwordsManager.GETKEYWORDSFIELDS_DEFAULTS = Module1.adg<string>(536310468u);
			// This is kept as a List rather than a dictionary, so nothing here rejects a duplicate
			// identifier, and the written order is the order exposed. The concrete identifiers
			// fall between 1000 and 1044 but are not in numeric order (1019, 1020, 1038, 1017,
			// ...). Code that needs them sorted by number must sort them itself.
			List<AdwordsManager.AdwordsLanguage> adwordsLanguages = new List<AdwordsManager.AdwordsLanguage>()
			{
				new AdwordsManager.AdwordsLanguage()
				{
					// This is the only entry with a null Identifier, a long? with no value. It
					// sits first, ahead of every concrete language. Code that reads
					// Identifier.Value without checking HasValue throws InvalidOperationException
					// on this entry.
					Identifier = null,
					Title = Module1.adc<string>(3320871081u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1019),
					Title = Module1.adg<string>(242714716u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1020),
					Title = Module1.adc<string>(1906785280u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1038),
					Title = Module1.adg<string>(538597090u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1017),
					Title = Module1.ade<string>(1753140796u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1018),
					Title = Module1.adg<string>(2217650127u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1039),
					Title = Module1.adf<string>(3063017411u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1021),
					Title = Module1.adc<string>(2504100059u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1009),
					Title = Module1.adh<string>(2685509890u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1010),
					Title = Module1.adc<string>(1181984382u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1000),
					Title = Module1.adg<string>(2121309291u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1043),
					Title = Module1.ade<string>(1360642826u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1042),
					Title = Module1.adf<string>(3393040577u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1011),
					Title = Module1.adc<string>(3466720350u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1002),
					Title = Module1.adc<string>(3815924029u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1001),
					Title = Module1.adh<string>(1749046325u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1022),
					Title = Module1.ade<string>(675351343u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1027),
					Title = Module1.adh<string>(2477511624u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1023),
					Title = Module1.adh<string>(2060447057u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1024),
					Title = Module1.adh<string>(3320435636u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1026),
					Title = Module1.adg<string>(1470387943u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1025),
					Title = Module1.adc<string>(1701169553u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1004),
					Title = Module1.ade<string>(3577794422u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1005),
					Title = Module1.ade<string>(736831567u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1012),
					Title = Module1.adf<string>(3151138508u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1028),
					Title = Module1.ade<string>(3293234866u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1029),
					Title = Module1.adg<string>(242217591u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1013),
					Title = Module1.adg<string>(909245432u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1030),
					Title = Module1.adg<string>(1702937969u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1014),
					Title = Module1.ade<string>(2105870298u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1032),
					Title = Module1.adh<string>(536361540u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1031),
					Title = Module1.adf<string>(1476981762u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1035),
					Title = Module1.ade<string>(1030045396u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1033),
					Title = Module1.adf<string>(3721549829u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1034),
					Title = Module1.adf<string>(2083102274u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1003),
					Title = Module1.ade<string>(2664179765u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1015),
					Title = Module1.adf<string>(2216435800u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1044),
					Title = Module1.adc<string>(2980789857u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1037),
					Title = Module1.adc<string>(2344410274u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1036),
					Title = Module1.adh<string>(2872588996u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1041),
					Title = Module1.adc<string>(1169313118u)
				},
				new AdwordsManager.AdwordsLanguage()
				{
					Identifier = new long?((long)1040),
					Title = Module1.adf<string>(2123563084u)
				}
			};
			// The list built above is stored as is, so adding to or removing from LANGUAGES later
			// changes the one shared list that every caller sees.
			AdwordsManager.LANGUAGES = adwordsLanguages;
			// Same List rules as the languages: no duplicate check, and the written order is kept.
			// The concrete identifiers run from 2004 to 2894 and are not numerically sorted; for
			// example 2010 follows 2024 and 2854 follows 2100. An insertion therefore needs no
			// particular position for lookups, only for how the list reads.
			List<AdwordsManager.AdwordsLocation> adwordsLocations = new List<AdwordsManager.AdwordsLocation>()
			{
				new AdwordsManager.AdwordsLocation()
				{
					// As with the languages, only this first entry has a null Identifier, placed
					// ahead of every concrete location. Reading Identifier.Value on it throws
					// InvalidOperationException, so callers must check HasValue before using the
					// number.
					Identifier = null,
					Title = Module1.adf<string>(2452362321u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2004),
					Title = Module1.ade<string>(778269521u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2008),
					Title = Module1.adh<string>(997400497u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2012),
					Title = Module1.adh<string>(2831818711u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2016),
					Title = Module1.adg<string>(3969977502u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2020),
					Title = Module1.adf<string>(488787316u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2024),
					Title = Module1.ade<string>(4237477832u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2010),
					Title = Module1.adf<string>(1703332101u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2028),
					Title = Module1.adg<string>(2042069198u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2032),
					Title = Module1.adg<string>(3674095128u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2051),
					Title = Module1.adf<string>(1718810887u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2036),
					Title = Module1.adc<string>(371915205u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2040),
					Title = Module1.adg<string>(3526153941u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2031),
					Title = Module1.adg<string>(2737134277u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2048),
					Title = Module1.adf<string>(1806931984u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2050),
					Title = Module1.adg<string>(217461225u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2052),
					Title = Module1.adf<string>(338751075u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2112),
					Title = Module1.adc<string>(2630257633u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2056),
					Title = Module1.adh<string>(3938839661u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2084),
					Title = Module1.adh<string>(1214193641u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2204),
					Title = Module1.ade<string>(2732802812u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2064),
					Title = Module1.adc<string>(61776330u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2068),
					Title = Module1.adf<string>(1367550428u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2070),
					Title = Module1.adh<string>(1193274481u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2072),
					Title = Module1.ade<string>(910817340u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2076),
					Title = Module1.ade<string>(3200580766u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2096),
					Title = Module1.adc<string>(4089100124u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2100),
					Title = Module1.adg<string>(95469402u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2854),
					Title = Module1.adc<string>(2858836331u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2108),
					Title = Module1.adc<string>(430512411u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2116),
					Title = Module1.ade<string>(289483414u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2120),
					Title = Module1.adc<string>(3243674245u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2124),
					Title = Module1.adf<string>(1656895743u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2132),
					Title = Module1.adg<string>(3606089907u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2140),
					Title = Module1.adc<string>(3863951995u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2148),
					Title = Module1.adc<string>(3559623246u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2152),
					Title = Module1.adc<string>(4004109378u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2156),
					Title = Module1.adc<string>(2483239112u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2162),
					Title = Module1.adg<string>(3359521262u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2166),
					Title = Module1.ade<string>(3607877164u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2170),
					Title = Module1.adg<string>(1288344644u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2174),
					Title = Module1.adh<string>(2712962559u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2178),
					Title = Module1.adc<string>(4213155674u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2184),
					Title = Module1.adf<string>(742423440u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2188),
					Title = Module1.ade<string>(943568236u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2384),
					Title = Module1.ade<string>(4142701145u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2191),
					Title = Module1.adc<string>(1862961362u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2196),
					Title = Module1.ade<string>(3082864160u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2203),
					Title = Module1.adf<string>(1517586669u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2180),
					Title = Module1.adh<string>(244620991u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2208),
					Title = Module1.adf<string>(4127670052u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2262),
					Title = Module1.adg<string>(3314880406u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2212),
					Title = Module1.adg<string>(2229978368u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2214),
					Title = Module1.adg<string>(2476547013u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2218),
					Title = Module1.adh<string>(2670056204u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2818),
					Title = Module1.adf<string>(3915718667u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2222),
					Title = Module1.adg<string>(1729583206u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2226),
					Title = Module1.adg<string>(1910731629u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2232),
					Title = Module1.ade<string>(3349504033u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2233),
					Title = Module1.adf<string>(3217949368u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2231),
					Title = Module1.adc<string>(2173100237u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2242),
					Title = Module1.ade<string>(3650439037u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2246),
					Title = Module1.adc<string>(1412665104u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2250),
					Title = Module1.adh<string>(2559994930u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2258),
					Title = Module1.adg<string>(3819451316u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2260),
					Title = Module1.adc<string>(958005505u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2266),
					Title = Module1.adc<string>(1680308606u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2268),
					Title = Module1.adh<string>(1529991812u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2276),
					Title = Module1.adc<string>(2320118758u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2288),
					Title = Module1.adc<string>(1947952108u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2300),
					Title = Module1.adh<string>(1593817327u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2308),
					Title = Module1.ade<string>(3733860512u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2316),
					Title = Module1.ade<string>(1694361511u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2320),
					Title = Module1.adg<string>(1225012296u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2324),
					Title = Module1.adf<string>(2322483541u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2624),
					Title = Module1.adf<string>(3547755493u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2328),
					Title = Module1.adf<string>(3821622022u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2332),
					Title = Module1.adh<string>(1921739780u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2334),
					Title = Module1.adc<string>(1160190663u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2340),
					Title = Module1.adf<string>(2622556023u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2348),
					Title = Module1.adh<string>(3407316381u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2352),
					Title = Module1.adh<string>(2922028860u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2356),
					Title = Module1.adh<string>(1823802788u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2360),
					Title = Module1.ade<string>(641088997u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2368),
					Title = Module1.ade<string>(189686491u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2372),
					Title = Module1.adf<string>(255381597u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2376),
					Title = Module1.adh<string>(1308801229u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2380),
					Title = Module1.ade<string>(4250764810u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2388),
					Title = Module1.adg<string>(3425438609u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2392),
					Title = Module1.adh<string>(3683537601u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2400),
					Title = Module1.ade<string>(506996943u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2398),
					Title = Module1.adg<string>(4268444875u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2404),
					Title = Module1.adc<string>(4059276015u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2296),
					Title = Module1.adh<string>(1227385958u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2414),
					Title = Module1.adf<string>(2302253136u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2417),
					Title = Module1.adf<string>(3196495034u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2418),
					Title = Module1.ade<string>(2772118179u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2428),
					Title = Module1.adc<string>(3543521413u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2422),
					Title = Module1.adf<string>(4002615835u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2426),
					Title = Module1.adg<string>(1802758425u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2430),
					Title = Module1.ade<string>(1910330805u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2434),
					Title = Module1.ade<string>(4923858u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2438),
					Title = Module1.ade<string>(1225039322u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2440),
					Title = Module1.adh<string>(1491482896u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2442),
					Title = Module1.adh<string>(2266183954u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2807),
					Title = Module1.adc<string>(194139803u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2450),
					Title = Module1.ade<string>(1241414770u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2454),
					Title = Module1.adf<string>(295842407u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2458),
					Title = Module1.adc<string>(397257733u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2462),
					Title = Module1.adg<string>(1447719451u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2466),
					Title = Module1.adf<string>(1010314421u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2470),
					Title = Module1.adc<string>(51484623u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2584),
					Title = Module1.ade<string>(1391882272u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2478),
					Title = Module1.adf<string>(2467768163u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2480),
					Title = Module1.ade<string>(3864864096u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2484),
					Title = Module1.adh<string>(866420063u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2583),
					Title = Module1.adc<string>(1556253056u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2498),
					Title = Module1.ade<string>(556123287u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2492),
					Title = Module1.adg<string>(3380797753u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2496),
					Title = Module1.adg<string>(2251254859u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2499),
					Title = Module1.adg<string>(3084915379u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2504),
					Title = Module1.adh<string>(167668802u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2508),
					Title = Module1.ade<string>(3124880466u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2516),
					Title = Module1.adc<string>(1301280818u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2520),
					Title = Module1.adg<string>(1649647240u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2524),
					Title = Module1.adc<string>(28521652u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2528),
					Title = Module1.adc<string>(3419465863u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2540),
					Title = Module1.adf<string>(2223635277u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2554),
					Title = Module1.adf<string>(3438180062u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2558),
					Title = Module1.ade<string>(3977014899u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2562),
					Title = Module1.adc<string>(4055845446u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2566),
					Title = Module1.adh<string>(4063161287u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2570),
					Title = Module1.adh<string>(62004967u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2574),
					Title = Module1.adf<string>(4135949361u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2580),
					Title = Module1.adc<string>(3873192690u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2578),
					Title = Module1.adh<string>(3646096720u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2512),
					Title = Module1.adh<string>(1385819061u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2586),
					Title = Module1.adg<string>(3577555544u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2585),
					Title = Module1.adh<string>(1160231039u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2591),
					Title = Module1.adh<string>(3935510257u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2598),
					Title = Module1.adg<string>(3375627755u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2600),
					Title = Module1.ade<string>(2789650331u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2604),
					Title = Module1.adf<string>(3241707463u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2608),
					Title = Module1.adf<string>(3226228677u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2612),
					Title = Module1.adg<string>(3109970122u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2616),
					Title = Module1.adg<string>(3824124189u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2620),
					Title = Module1.adg<string>(466117744u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2634),
					Title = Module1.adh<string>(2581982125u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2642),
					Title = Module1.adc<string>(2698095534u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2643),
					Title = Module1.adh<string>(1960183053u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2646),
					Title = Module1.adf<string>(1887853604u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2654),
					Title = Module1.ade<string>(4109562718u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2659),
					Title = Module1.adc<string>(2107641893u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2662),
					Title = Module1.adf<string>(2819028622u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2666),
					Title = Module1.adc<string>(3621651021u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2670),
					Title = Module1.adf<string>(3708591845u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2882),
					Title = Module1.ade<string>(3506148475u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2674),
					Title = Module1.adc<string>(618975293u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2678),
					Title = Module1.ade<string>(3975470664u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2682),
					Title = Module1.adg<string>(3532914688u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2686),
					Title = Module1.adc<string>(1709081703u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2688),
					Title = Module1.adf<string>(1660423433u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2690),
					Title = Module1.adc<string>(3520558442u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2694),
					Title = Module1.adh<string>(2441138778u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2702),
					Title = Module1.adg<string>(1457065197u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2703),
					Title = Module1.ade<string>(2588512250u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2705),
					Title = Module1.adg<string>(1088504729u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2090),
					Title = Module1.adc<string>(5558681u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2706),
					Title = Module1.adc<string>(948646570u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2710),
					Title = Module1.ade<string>(1985098007u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2239),
					Title = Module1.adh<string>(3411648177u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2410),
					Title = Module1.ade<string>(4133048204u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2724),
					Title = Module1.adc<string>(2933535370u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2144),
					Title = Module1.adc<string>(2642928897u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2740),
					Title = Module1.ade<string>(1602285763u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2748),
					Title = Module1.adh<string>(214972596u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2752),
					Title = Module1.adc<string>(129614231u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2756),
					Title = Module1.ade<string>(75058355u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2762),
					Title = Module1.adc<string>(3497595471u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2834),
					Title = Module1.adf<string>(926944943u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2764),
					Title = Module1.adh<string>(1053499169u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2044),
					Title = Module1.ade<string>(1936359194u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2270),
					Title = Module1.adf<string>(3966979588u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2626),
					Title = Module1.adf<string>(2580871284u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2768),
					Title = Module1.adc<string>(3148391792u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2772),
					Title = Module1.adh<string>(3862889864u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2776),
					Title = Module1.adc<string>(103220691u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2780),
					Title = Module1.adf<string>(3764458497u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2788),
					Title = Module1.ade<string>(3239508602u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2792),
					Title = Module1.adh<string>(2122011203u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2795),
					Title = Module1.adf<string>(3066689198u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2798),
					Title = Module1.adg<string>(895922686u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2800),
					Title = Module1.ade<string>(1635036659u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2804),
					Title = Module1.adg<string>(57589293u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2784),
					Title = Module1.adg<string>(2140696656u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2826),
					Title = Module1.adc<string>(919873473u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2840),
					Title = Module1.adh<string>(2543473209u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2581),
					Title = Module1.ade<string>(3857754058u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2858),
					Title = Module1.ade<string>(1033166651u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2860),
					Title = Module1.adc<string>(2508581640u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2876),
					Title = Module1.adf<string>(3841852427u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2548),
					Title = Module1.adh<string>(3855163021u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2336),
					Title = Module1.adc<string>(4173039858u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2862),
					Title = Module1.adh<string>(2058185688u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2704),
					Title = Module1.adf<string>(2054665504u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2887),
					Title = Module1.adh<string>(3693400514u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2894),
					Title = Module1.adg<string>(2159388148u)
				},
				new AdwordsManager.AdwordsLocation()
				{
					Identifier = new long?((long)2716),
					Title = Module1.adf<string>(1457975286u)
				}
			};
			// The list built above is stored as is, so any change made through LOCATIONS later is
			// seen by every caller in the AppDomain.
			AdwordsManager.LOCATIONS = adwordsLocations;
		}
	}
}

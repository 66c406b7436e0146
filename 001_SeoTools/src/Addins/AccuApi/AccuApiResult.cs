using LiteDB;
using Newtonsoft.Json.Linq;

namespace SeoTools.Addins.AccuApi
{
	/// <summary>
	///     BsonSerializable results for the AccuRanker api.
	/// </summary>
	public class AccuApiResult
	{
		public string Data { get; set; }
		/// <summary>
		/// Parses Data anew on every access; edits aren't saved back.
		/// </summary>
		internal JObject Result => JObject.Parse(Data);
	}
}

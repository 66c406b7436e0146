using LiteDB;

namespace SeoTools
{
    public static class LiteDbExtensions
    {
        /// <summary>The value of a field of the document, as LiteDB 4 gave it with Get.</summary>
        public static BsonValue Get(this BsonDocument document, string key)
        {
            return document[key];
        }
    }
}

/*
 * Shape of a stored cache record: a LiteDB id, the Key the clear methods match on, and the cached
 * value.
 */
using LiteDB;

namespace SeoTools
{
  public class CachedUrl<T>
  {
    public ObjectId Id { get; set; }

    public string Key { get; set; }

    public T TaskValue { get; set; }
  }
}

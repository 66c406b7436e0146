// Stand-in for the add-in's hidden-string table (Module1). It decodes nothing: each method gives
// no hidden text, only default(T), or for a string the key as text, e.g. "Module1.adc:3681021706".
public static class Module1
{
    static T Key<T>(string method, uint key)
    {
        if (typeof(T) == typeof(string))
            return (T)(object)("Module1." + method + ":" + key);
        return default(T);
    }

    public static T adc<T>(uint key) => Key<T>("adc", key);
    public static T ade<T>(uint key) => Key<T>("ade", key);
    public static T adf<T>(uint key) => Key<T>("adf", key);
    public static T adg<T>(uint key) => Key<T>("adg", key);
    public static T adh<T>(uint key) => Key<T>("adh", key);
}

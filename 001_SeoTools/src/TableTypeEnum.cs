using System.ComponentModel;

namespace SeoTools
{
    /// <summary>
    /// Explicit values keep Dump at 0 and DumpTo at 1 whatever the member order.
    /// </summary>
    public enum TableTypeEnum
    {
        [Description("Dump")]
        Dump = 0,
        [Description("DumpTo")]
        DumpTo = 1
    }
}

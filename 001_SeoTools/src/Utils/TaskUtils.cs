/*
 * WhenAll for two tasks of different result types: awaits both and gives their results as a pair.
 */
using System.Threading.Tasks;

namespace SeoTools.Utils
{
    public static class TaskUtils
    {
        public static async Task<(T1, T2)> WhenAll<T1, T2>(Task<T1> task1, Task<T2> task2)
        {
            await Task.WhenAll(task1, task2);
            return (task1.Result, task2.Result);
        }
    }
}

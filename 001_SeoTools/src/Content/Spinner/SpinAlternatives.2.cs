using System;
using System.Collections.Generic;
using System.Linq;

namespace SeoTools.Content.Spinner
{
    public class SpinAlternatives : LinkedList<ISpinNode>, ISpinNode
    {
        public IEnumerable<string> Spin(Random random)
        {
            var arry = this.ToArray();
            var count = arry.Length;
            var order = Enumerable.Range(0, count).ToArray();
            if (random != null)
            {
                // Fisher–Yates shuffle of the indices, so every order of the count nodes is
                // equally likely. A null Random keeps list order.
                for(var l = count - 1; l > 0; l--)
                {
                    var next = random.Next(l + 1);
                    // Swapping an index with itself changes nothing, so it is skipped.
                    if (next == l)
                        continue;
                    var swap = order[next];
                    order[next] = order[l];
                    order[l] = swap;
                }
            }

            var i = 0;
            while(i < order.Length)
            {
                var node = arry[order[i]];
                // All alternatives are yielded in the shuffled order, each expanded recursively.
                foreach (var subItem in node.Spin(random))
                {
                    yield return subItem;
                }

                i++;
            }
        }
    }
}

/*
 * Expands a group of alternatives. It yields every variant of every alternative and keeps each
 * alternative's variants together. When a Random is given, it first shuffles the order in which
 * the alternatives are visited.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SeoTools.Content.Spinner
{
    public class SpinAlternatives : LinkedList<ISpinNode>, ISpinNode
    {
        public IEnumerable<string> Spin(Random random)
        {
            ISpinNode[] nodes = this.ToArray();
            int count = nodes.Length;

            // Original order, used as is when no Random is given.
            int[] indices = Enumerable.Range(0, count).ToArray();

            // The shuffle runs when enumeration starts, not when Spin is called, so each
            // enumeration gets its own order; for example, {a|b|c} may yield b, a, c.
            if (random != null)
            {
                // Fisher–Yates in-place shuffle using the provided Random.
                for (int i = count - 1; i > 0; i--)
                {
                    int swap = random.Next(i + 1);
                    if (swap != i)
                    {
                        int tmp = indices[swap];
                        indices[swap] = indices[i];
                        indices[i] = tmp;
                    }
                }
            }

            foreach (int idx in indices)
            {
                var node = nodes[idx];
                foreach (var entry in node.Spin(random))
                {
                    yield return entry;
                }
            }
        }
    }
}

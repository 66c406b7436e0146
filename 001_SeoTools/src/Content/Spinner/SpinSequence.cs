/*
 * Concatenates its nodes as a cartesian product. Each variant of the first node is joined with
 * every expansion of the rest, recursing down the list until the empty tail yields one empty
 * string. The rest is enumerated again for every variant, so two nodes with 2 and 3 variants give
 * 6 strings, and an empty sequence gives one empty string.
 */
using System;
using System.Collections.Generic;

namespace SeoTools.Content.Spinner
{
    public class SpinSequence : LinkedList<ISpinNode>, ISpinNode
    {
        public IEnumerable<string> Spin(Random random)
        {
            foreach (var str in _Spin(First, random))
            {
                yield return str;
            }
        }

        private IEnumerable<string> _Spin(LinkedListNode<ISpinNode> node, Random random)
        {
            if (node != null)
            {
                foreach (var root in node.Value.Spin(random))
                {
                    foreach (var rest in _Spin(node.Next, random))
                    {
                        yield return root + rest;
                    }
                }
            }
            else
            {
                yield return "";
            }
        }
    }
}

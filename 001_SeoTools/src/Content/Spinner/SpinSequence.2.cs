using System;
using System.Collections.Generic;

namespace SeoTools.Content.Spinner
{
    public class SpinSequence : LinkedList<ISpinNode>, ISpinNode
    {
        public IEnumerable<string> Spin(Random random)
        {
            foreach (var text in Spin(First, random))
                yield return text;
        }

        /// <summary>
        /// Counts multiply across pieces: 2 and 3 options give 6 texts.
        /// </summary>
        private IEnumerable<string> Spin(LinkedListNode<ISpinNode> node, Random random)
        {
            // Past the last node, one empty text ends each join, so an empty sequence yields one
            // variant.
            if (node == null) yield return "";
            else foreach (var text in node.Value.Spin(random))
                    foreach (var textNext in Spin(node.Next, random))
                        yield return text + textNext;
        }
    }
}

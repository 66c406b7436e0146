using System.Collections.Generic;

namespace SeoTools.Content.Spinner
{
    /// <summary>
    /// Spintax is a syntax used to describe the differences between several version of the same article/blog/story.
    /// It is made of one or more possible synonyms enclosed in braces and separated by pipes.
    /// </summary>

    public interface ISpinNode
    {
        /// <summary>
        /// A caller-supplied Random lets a fixed seed reproduce the same spins.
        /// </summary>
        IEnumerable<string> Spin(System.Random random);
    }
}

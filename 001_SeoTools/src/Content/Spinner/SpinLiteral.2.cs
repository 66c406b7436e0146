using System;
using System.Collections.Generic;

namespace SeoTools.Content.Spinner
{
    public class SpinLiteral : ISpinNode
    {

        public string Literal { get; set; }

        public SpinLiteral(string literal)
        {
            // A null literal throws here. The three replacements run in order, each working on the
            // previous result.
            Literal = literal.Replace(Module1.adh<string>(2292628244u), Module1.adh<string>(3560158711u))
            .Replace(Module1.adc<string>(2426088691u), Module1.adg<string>(3649637139u))
            .Replace(Module1.adh<string>(2841741280u), Module1.adh<string>(1053373870u));
        }

        public IEnumerable<string> Spin(Random random)
        {
            yield return this.Literal;
        }
    }
}

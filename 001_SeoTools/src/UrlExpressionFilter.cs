/*
 * The arguments of a function that matches an expression against a URL's page (url, expression,
 * option), kept together as the parameters passed on with an error report.
 */
namespace SeoTools
{
    public class UrlExpressionFilter<TUrl, TExpression, TOption>
    {
        public UrlExpressionFilter(TUrl url, TExpression expression, TOption option)
        {
            Url = url;
            Expression = expression;
            Option = option;
        }

        public TUrl Url { get; }
        public TExpression Expression { get; }
        public TOption Option { get; }
    }
}

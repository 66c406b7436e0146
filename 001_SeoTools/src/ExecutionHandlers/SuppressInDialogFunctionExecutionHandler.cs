using System.Linq;
using ExcelDna.Registration;

namespace SeoTools.ExecutionHandlers
{
    public static class SuppressInDialogFunctionExecutionHandler
    {
        public static IFunctionExecutionHandler Selector(ExcelFunctionRegistration functionRegistration)
        {
            // Only string or object return types can carry placeholder text. Other functions keep
            // the attribute and get no handler.
            if (functionRegistration.CustomAttributes.OfType<SuppressInDialogAttribute>().Any() &&
                 (functionRegistration.FunctionLambda.ReturnType == typeof(string)
                 || functionRegistration.FunctionLambda.ReturnType == typeof(object)))
            {
                var handler = functionRegistration.CustomAttributes.OfType<SuppressInDialogAttribute>().First();

                // After the first instance is taken as the handler, every SuppressInDialog
                // attribute is dropped from the registration.
                functionRegistration.CustomAttributes.RemoveAll(a => a is SuppressInDialogAttribute);

                return handler;
            }

            return null;
        }
    }
}

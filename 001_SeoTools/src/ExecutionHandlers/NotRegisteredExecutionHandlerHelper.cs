using ExcelDna.Registration;
using System;
using System.Linq;

namespace SeoTools.ExecutionHandlers
{
    public static class NotRegisteredExecutionHandlerHelper
    {
        /// <summary>
        /// Created on first use and then shared by every registration the selector returns it for.
        /// </summary>
        static readonly Lazy<NotRegisteredExecutionHandler> NotRegisteredExecutionHandler
        = new Lazy<NotRegisteredExecutionHandler>(() => new NotRegisteredExecutionHandler());

        /// <summary>
        /// Functions without [Free] get the handler. Returning null leaves free functions unhooked.
        /// </summary>
        public static IFunctionExecutionHandler Selector(ExcelFunctionRegistration functionRegistration)
        {
            if (!functionRegistration.CustomAttributes.OfType<FreeAttribute>().Any())
            {
                return NotRegisteredExecutionHandler.Value;
            }

            return null;
        }
    }
}
namespace SeoTools.ExecutionHandlers
{
    [AttributeUsage(AttributeTargets.Method)]
    public class FreeAttribute : Attribute
    {
    }
}

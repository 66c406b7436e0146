using System;
using ExcelDna.Registration;

namespace SeoTools.ExecutionHandlers
{
    /// <summary>
    /// The attribute is itself the handler. The registration selector returns this instance from
    /// the function's attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SuppressInDialogAttribute : Attribute, IFunctionExecutionHandler
    {
        public SuppressInDialogAttribute()
        {
        }

        public void OnEntry(FunctionExecutionArgs args)
        {
            // Outside the licence dialog the flow is left unchanged, so the function runs
            // normally.
            if(SeoToolsUtils.IsLicenseDialog())
            {
                args.ReturnValue = SeoToolsConfig.RETURN_IF_IN_FUNCTION_WIZARD;
                args.FlowBehavior = FlowBehavior.Return;
            }
        }

        public void OnSuccess(FunctionExecutionArgs args)
        {
        }

        public void OnException(FunctionExecutionArgs args)
        {
        }

        public void OnExit(FunctionExecutionArgs args)
        {

        }
    }
}

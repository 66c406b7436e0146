using ExcelDna.Registration;

namespace SeoTools.ExecutionHandlers
{
    public class NotRegisteredExecutionHandler : IFunctionExecutionHandler
    {
        /// <summary>
        /// While the licence dialog is open, the function returns placeholder text without running.
        /// Otherwise the body runs only when RequireRegistration returns true for this function
        /// name.
        /// </summary>
        public void OnEntry(FunctionExecutionArgs args)
        {
            if (SeoToolsUtils.IsLicenseDialog())
            {
                args.ReturnValue = SeoToolsConfig.RETURN_IF_IN_FUNCTION_WIZARD;
                args.FlowBehavior = FlowBehavior.Return;
                return;
            }
            else if (SeoTools.Store.StoreManager.RequireRegistration(SeoToolsConfig.STORE_FEATURE_DEFAULT, args.FunctionName))
            {
                return;
            }
            else
            {
                args.ReturnValue = SeoToolsConfig.RETURN_IF_NOT_REGISTERED;
            }

            // Reached only from the else branch, so the body is skipped and EmptyTextB is
            // returned.
            args.FlowBehavior = FlowBehavior.Return;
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

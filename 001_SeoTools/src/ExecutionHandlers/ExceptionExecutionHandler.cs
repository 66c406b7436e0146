using ExcelDna.Registration;
using System;

namespace SeoTools.ExecutionHandlers
{
    public class ExceptionExecutionHandler : IFunctionExecutionHandler
    {
        public void OnEntry(FunctionExecutionArgs args)
        {

        }

        public void OnSuccess(FunctionExecutionArgs args)
        {

        }

        public void OnException(FunctionExecutionArgs args)
        {
            // When the function throws, a fixed message string is set as its return value.
            if (args.Exception != null)
                args.ReturnValue = Module1.adf<string>(3216798383u);
        }

        public void OnExit(FunctionExecutionArgs args)
        {

        }
    }
}

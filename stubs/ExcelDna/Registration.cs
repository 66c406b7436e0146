// Stand-in for Excel-DNA's ExcelDna.Registration: it finds the [ExcelFunction] methods, applies
// the async, parameter-conversion and execution-handler steps to their lambdas as Excel-DNA does,
// and keeps what RegisterFunctions registers (name -> compiled function) for the host to call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;

namespace ExcelDna.Registration
{
    public class ExcelParameterRegistration
    {
        public ExcelArgumentAttribute ArgumentAttribute { get; set; }
        public List<object> CustomAttributes { get; } = new List<object>();
    }

    public class ExcelReturnRegistration
    {
        public List<object> CustomAttributes { get; } = new List<object>();
    }

    public class ExcelFunctionRegistration
    {
        public LambdaExpression FunctionLambda { get; set; }
        public ExcelFunctionAttribute FunctionAttribute { get; set; }
        public List<ExcelParameterRegistration> ParameterRegistrations { get; set; }
        public ExcelReturnRegistration ReturnRegistration { get; set; } = new ExcelReturnRegistration();
        public List<object> CustomAttributes { get; set; }
    }

    public class ParameterConversionConfiguration
    {
        internal readonly List<Func<Type, ExcelReturnRegistration, LambdaExpression>> ReturnConversions = new List<Func<Type, ExcelReturnRegistration, LambdaExpression>>();

        public ParameterConversionConfiguration AddReturnConversion(Func<Type, ExcelReturnRegistration, LambdaExpression> returnConversion, Type targetTypeOrNull = null, bool handleSubTypes = false)
        {
            ReturnConversions.Add((type, registration) =>
                targetTypeOrNull == null || type == targetTypeOrNull || (handleSubTypes && targetTypeOrNull.IsAssignableFrom(type))
                    ? returnConversion(type, registration) : null);
            return this;
        }
    }

    public enum FlowBehavior { Default, Continue, RethrowException, Return, ThrowException }

    public class FunctionExecutionArgs
    {
        public FunctionExecutionArgs(string functionName, object[] arguments) { FunctionName = functionName; Arguments = arguments; }
        public string FunctionName { get; }
        public object[] Arguments { get; }
        public object ReturnValue { get; set; }
        public Exception Exception { get; set; }
        public FlowBehavior FlowBehavior { get; set; }
        public object Tag { get; set; }
    }

    public interface IFunctionExecutionHandler
    {
        void OnEntry(FunctionExecutionArgs args);
        void OnSuccess(FunctionExecutionArgs args);
        void OnException(FunctionExecutionArgs args);
        void OnExit(FunctionExecutionArgs args);
    }

    public class FunctionExecutionConfiguration
    {
        internal readonly List<Func<ExcelFunctionRegistration, IFunctionExecutionHandler>> Selectors = new List<Func<ExcelFunctionRegistration, IFunctionExecutionHandler>>();

        public FunctionExecutionConfiguration AddFunctionExecutionHandler(Func<ExcelFunctionRegistration, IFunctionExecutionHandler> handlerSelector)
        {
            Selectors.Add(handlerSelector);
            return this;
        }
    }

    public static class ExcelRegistration
    {
        internal static readonly List<Assembly> AddInAssemblies = new List<Assembly>();
        static readonly Dictionary<string, ExcelFunctionRegistration> Registered = new Dictionary<string, ExcelFunctionRegistration>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Delegate> Compiled = new Dictionary<string, Delegate>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The [ExcelFunction] methods of the loaded add-in assemblies, as registrations.</summary>
        public static IEnumerable<ExcelFunctionRegistration> GetExcelFunctions()
        {
            foreach (var method in AddInAssemblies.SelectMany(AddInHost.LoadableTypes).SelectMany(t => AddInHost.Loadable(() => t.GetMethods(BindingFlags.Public | BindingFlags.Static)) ?? new MethodInfo[0]))
            {
                var attribute = AddInHost.Loadable(() => method.GetCustomAttribute<ExcelFunctionAttribute>());
                if (attribute == null) continue;
                var parameters = method.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                yield return new ExcelFunctionRegistration
                {
                    FunctionLambda = Expression.Lambda(Expression.Call(method, parameters), method.Name, parameters),
                    FunctionAttribute = new ExcelFunctionAttribute
                    {
                        Name = attribute.Name ?? method.Name, Description = attribute.Description, Category = attribute.Category,
                        IsMacroType = attribute.IsMacroType, IsVolatile = attribute.IsVolatile
                    },
                    ParameterRegistrations = method.GetParameters().Select(p => new ExcelParameterRegistration
                    {
                        ArgumentAttribute = p.GetCustomAttribute<ExcelArgumentAttribute>() ?? new ExcelArgumentAttribute { Name = p.Name }
                    }).ToList(),
                    CustomAttributes = method.GetCustomAttributes().Where(a => !(a is ExcelFunctionAttribute)).Cast<object>().ToList()
                };
            }
        }

        /// <summary>
        /// Functions that return a Task or take a CancellationToken become functions that Excel
        /// calls without the token; the host runs the task and gets its result.
        /// </summary>
        public static IEnumerable<ExcelFunctionRegistration> ProcessAsyncRegistrations(this IEnumerable<ExcelFunctionRegistration> registrations, bool nativeAsyncIfAvailable = false)
        {
            foreach (var registration in registrations)
            {
                var lambda = registration.FunctionLambda;
                bool isTask = typeof(Task).IsAssignableFrom(lambda.ReturnType);
                var tokenIndexes = lambda.Parameters.Select((p, i) => p.Type == typeof(CancellationToken) ? i : -1).Where(i => i >= 0).ToList();
                if (isTask || tokenIndexes.Any())
                {
                    var token = Expression.Parameter(typeof(CancellationToken), "cancellationToken");
                    var outer = lambda.Parameters.Where(p => p.Type != typeof(CancellationToken)).ToArray();
                    var call = Expression.Invoke(lambda, lambda.Parameters.Select(p => p.Type == typeof(CancellationToken) ? (Expression)token : p));
                    Expression body;
                    if (isTask)
                    {
                        var inner = Expression.Lambda(typeof(Func<,>).MakeGenericType(typeof(CancellationToken), lambda.ReturnType), call, token);
                        body = Expression.Call(typeof(ExcelAsyncUtil).GetMethod(nameof(ExcelAsyncUtil.RunTask), BindingFlags.NonPublic | BindingFlags.Static), Expression.Convert(inner, typeof(Func<CancellationToken, Task>)));
                    }
                    else
                    {
                        var inner = Expression.Lambda<Func<CancellationToken, object>>(Expression.Convert(call, typeof(object)), token);
                        body = Expression.Call(typeof(ExcelAsyncUtil).GetMethod(nameof(ExcelAsyncUtil.RunFunction), BindingFlags.NonPublic | BindingFlags.Static), inner);
                    }
                    registration.FunctionLambda = Expression.Lambda(body, lambda.Name, outer);
                    registration.ParameterRegistrations = registration.ParameterRegistrations.Where((p, i) => !tokenIndexes.Contains(i)).ToList();
                }
                yield return registration;
            }
        }

        /// <summary>Applies the first return conversion that answers for the function's return type.</summary>
        public static IEnumerable<ExcelFunctionRegistration> ProcessParameterConversions(this IEnumerable<ExcelFunctionRegistration> registrations, ParameterConversionConfiguration configuration)
        {
            foreach (var registration in registrations)
            {
                var lambda = registration.FunctionLambda;
                var conversion = configuration.ReturnConversions.Select(c => c(lambda.ReturnType, registration.ReturnRegistration)).FirstOrDefault(c => c != null);
                if (conversion != null)
                    registration.FunctionLambda = Expression.Lambda(Expression.Invoke(conversion, lambda.Body), lambda.Name, lambda.Parameters);
                yield return registration;
            }
        }

        /// <summary>Wraps each function in the handlers that the selectors give for it.</summary>
        public static IEnumerable<ExcelFunctionRegistration> ProcessFunctionExecutionHandlers(this IEnumerable<ExcelFunctionRegistration> registrations, FunctionExecutionConfiguration configuration)
        {
            foreach (var registration in registrations)
            {
                var handlers = configuration.Selectors.Select(s => s(registration)).Where(h => h != null).ToList();
                if (handlers.Count > 0)
                {
                    var lambda = registration.FunctionLambda;
                    var arguments = Expression.NewArrayInit(typeof(object), lambda.Parameters.Select(p => Expression.Convert(p, typeof(object))));
                    var inner = Expression.Lambda<Func<object>>(Expression.Convert(lambda.Body, typeof(object)));
                    var body = Expression.Call(typeof(ExcelRegistration).GetMethod(nameof(Execute), BindingFlags.NonPublic | BindingFlags.Static),
                        Expression.Constant(registration.FunctionAttribute.Name), Expression.Constant(handlers), arguments, inner);
                    registration.FunctionLambda = Expression.Lambda(body, lambda.Name, lambda.Parameters);
                }
                yield return registration;
            }
        }

        static object Execute(string name, List<IFunctionExecutionHandler> handlers, object[] arguments, Func<object> function)
        {
            var args = new FunctionExecutionArgs(name, arguments);
            foreach (var handler in handlers)
            {
                handler.OnEntry(args);
                if (args.FlowBehavior == FlowBehavior.Return)
                    return args.ReturnValue;
            }
            try
            {
                args.ReturnValue = function();
                foreach (var handler in handlers) handler.OnSuccess(args);
            }
            catch (Exception ex)
            {
                args.Exception = ex;
                foreach (var handler in handlers) handler.OnException(args);
                if (args.FlowBehavior != FlowBehavior.Return && args.ReturnValue == null)
                    throw;
            }
            finally
            {
                foreach (var handler in handlers) handler.OnExit(args);
            }
            return args.ReturnValue;
        }

        public static void RegisterFunctions(this IEnumerable<ExcelFunctionRegistration> registrations)
        {
            foreach (var registration in registrations)
            {
                Registered[registration.FunctionAttribute.Name] = registration;
                Compiled[registration.FunctionAttribute.Name] = registration.FunctionLambda.Compile();
            }
        }

        /// <summary>The names of the registered worksheet functions.</summary>
        public static IEnumerable<string> RegisteredNames => Registered.Keys;

        /// <summary>
        /// Calls a registered function as Excel does: each argument (string, double, bool,
        /// ExcelMissing, ExcelEmpty or object[,]) is turned into the parameter's type first.
        /// </summary>
        public static object Call(string name, params object[] arguments)
        {
            if (!Compiled.TryGetValue(name, out var function))
                return ExcelError.ExcelErrorName;
            var parameters = Registered[name].FunctionLambda.Parameters;
            var values = parameters.Select((p, i) => ToParameter(i < arguments.Length ? arguments[i] : ExcelMissing.Value, p.Type)).ToArray();
            try
            {
                return function.DynamicInvoke(values) ?? ExcelEmpty.Value;
            }
            catch (TargetInvocationException)
            {
                return ExcelError.ExcelErrorValue;
            }
        }

        static object ToParameter(object value, Type type)
        {
            bool nothing = value == null || value is ExcelMissing || value is ExcelEmpty;
            if (type == typeof(object)) return value ?? ExcelMissing.Value;
            if (type == typeof(object[])) return value is object[,] a ? a.Cast<object>().ToArray() : new[] { value };
            if (type == typeof(object[,])) return value is object[,] b ? b : new object[,] { { value } };
            if (type == typeof(string)) return nothing ? "" : value is bool t ? (t ? "TRUE" : "FALSE") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            if (nothing) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(bool) && value is string s) return bool.Parse(s);
            if (type == typeof(DateTime) && value is double d) return DateTime.FromOADate(d);
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

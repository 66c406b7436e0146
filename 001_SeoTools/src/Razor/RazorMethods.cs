/*
 * Renders Razor templates for the Razor worksheet function, the connectors' expressions and the
 * string-builder tool. System.Web.Razor turns the template into C#, which is compiled once per
 * template text into a class over RazorTemplateBase. The template sees its model as dynamic: for a
 * DynamicDictionary (a connector model, a row of values) @Model.Name reads the key "Name", and
 * @Model.Dictionary the whole dictionary. Values are written as their text, not HTML-encoded.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Razor;
using Microsoft.CSharp;

namespace SeoTools.Razor
{
    public static class RazorMethods
    {
        private static readonly ConcurrentDictionary<string, Type> Compiled = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// The template's output for the model. A template that does not parse or compile throws
        /// InvalidOperationException with the first error.
        /// </summary>
        public static string Render(string template, object model)
        {
            var type = Compiled.GetOrAdd(template, Compile);
            var instance = (RazorTemplateBase)Activator.CreateInstance(type);
            instance.Model = model;
            instance.Execute();
            return instance.ToString();
        }

        public static string ProcessTemplate(string template, dynamic model)
        {
            return Render(template, (object)model);
        }

        private static Type Compile(string template)
        {
            var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
            {
                DefaultBaseClass = typeof(RazorTemplateBase).FullName,
                DefaultNamespace = "SeoTools.Razor.Compiled",
                DefaultClassName = "Template",
            };
            host.NamespaceImports.Add("System");
            host.NamespaceImports.Add("System.Linq");
            host.NamespaceImports.Add("System.Collections.Generic");

            GeneratorResults generated;
            using (var reader = new StringReader(template))
            {
                generated = new RazorTemplateEngine(host).GenerateCode(reader);
            }
            if (!generated.Success)
                throw new InvalidOperationException("Razor template error: " + generated.ParserErrors.First().Message);

            var parameters = new CompilerParameters { GenerateInMemory = true };
            parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "Microsoft.CSharp.dll", typeof(RazorMethods).Assembly.Location });
            using (var provider = new CSharpCodeProvider())
            {
                var results = provider.CompileAssemblyFromDom(parameters, generated.GeneratedCode);
                var error = results.Errors.Cast<CompilerError>().FirstOrDefault(e => !e.IsWarning);
                if (error != null)
                    throw new InvalidOperationException("Razor template error: " + error.ErrorText);
                return results.CompiledAssembly.GetType("SeoTools.Razor.Compiled.Template");
            }
        }
    }

    /// <summary>The base of every compiled template: the code System.Web.Razor generates writes through these members.</summary>
    public abstract class RazorTemplateBase
    {
        private readonly StringBuilder _output = new StringBuilder();

        public dynamic Model { get; set; }

        public abstract void Execute();

        public void WriteLiteral(object value) => _output.Append(value);

        public void Write(object value) => _output.Append(value);

        /// <summary>
        /// An attribute holding code: its prefix (` href="`), each value with its own prefix, then
        /// the suffix. A value is a tuple of its prefix and its text or object, as the generated
        /// code builds it.
        /// </summary>
        public void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params object[] values)
        {
            _output.Append(prefix.Item1);
            foreach (dynamic value in values)
                _output.Append((object)value.Item1.Item1).Append((object)value.Item2.Item1);
            _output.Append(suffix.Item1);
        }

        public override string ToString() => _output.ToString();
    }
}

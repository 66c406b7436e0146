// Stand-in for NVelocity (not served), not the library itself: NVelocityEngineFactory gives an
// engine that evaluates a Velocity template against a context in memory. It understands what the
// add-in's templates use: references $name, ${name}, $!name (nothing when unset), properties and
// method calls ($a.Name, $a.Split($1, ",")), dictionary keys as properties, #set, #if / #elseif /
// #else / #end with comparisons, && || !, #foreach ($x in $list) with $velocityCount, ## comments.
// A reference that cannot be resolved is written as it stands, as Velocity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace NVelocityTemplateEngine
{
    public interface INVelocityEngine
    {
        string Process(IDictionary context, string template);
    }

    public static class NVelocityEngineFactory
    {
        /// <summary>
        /// An engine for templates given as text. Each call parses its template anew, so
        /// cacheTemplate changes nothing here.
        /// </summary>
        public static INVelocityEngine CreateNVelocityMemoryEngine(bool cacheTemplate)
        {
            return new MemoryEngine();
        }
    }

    public class VelocityException : Exception
    {
        public VelocityException(string message, Exception inner = null) : base(message, inner) { }
    }

    internal class MemoryEngine : INVelocityEngine
    {
        public string Process(IDictionary context, string template)
        {
            var nodes = new Parser(template).ParseBlock(out var end);
            if (end != null) throw new VelocityException("#" + end + " without a matching #if or #foreach");
            var scope = new Dictionary<string, object>(StringComparer.Ordinal);
            foreach (DictionaryEntry e in context) scope[e.Key.ToString()] = e.Value;
            var sb = new StringBuilder();
            foreach (var n in nodes) n.Render(scope, sb);
            return sb.ToString();
        }
    }

    internal abstract class Node
    {
        public abstract void Render(Dictionary<string, object> scope, StringBuilder sb);
    }

    internal class TextNode : Node
    {
        public string Text;
        public override void Render(Dictionary<string, object> scope, StringBuilder sb) => sb.Append(Text);
    }

    internal class RefNode : Node
    {
        public Expr Ref;
        public string Source;
        public bool Quiet;
        public override void Render(Dictionary<string, object> scope, StringBuilder sb)
        {
            var value = Ref.Eval(scope);
            sb.Append(value == null ? (Quiet ? "" : Source) : Expr.Text(value));
        }
    }

    internal class SetNode : Node
    {
        public string Name;
        public Expr Value;
        public override void Render(Dictionary<string, object> scope, StringBuilder sb) => scope[Name] = Value.Eval(scope);
    }

    internal class IfNode : Node
    {
        public List<Tuple<Expr, List<Node>>> Branches = new List<Tuple<Expr, List<Node>>>();
        public List<Node> Else;
        public override void Render(Dictionary<string, object> scope, StringBuilder sb)
        {
            foreach (var b in Branches)
            {
                if (Expr.Truth(b.Item1.Eval(scope)))
                {
                    b.Item2.ForEach(n => n.Render(scope, sb));
                    return;
                }
            }
            Else?.ForEach(n => n.Render(scope, sb));
        }
    }

    internal class ForeachNode : Node
    {
        public string Name;
        public Expr List;
        public List<Node> Body;
        public override void Render(Dictionary<string, object> scope, StringBuilder sb)
        {
            var items = List.Eval(scope);
            if (items == null || items is string || !(items is IEnumerable enumerable)) return;
            var count = 0;
            foreach (var item in enumerable)
            {
                scope[Name] = item;
                scope["velocityCount"] = ++count;
                Body.ForEach(n => n.Render(scope, sb));
            }
        }
    }

    internal class Expr
    {
        public Func<Dictionary<string, object>, object> Eval;

        public static string Text(object value) => Convert.ToString(value, CultureInfo.CurrentCulture);

        public static bool Truth(object value) => value != null && !(value is bool b && !b);

        public static bool IsNumber(object v) => v is int || v is long || v is double || v is float || v is decimal || v is short || v is ushort || v is byte;

        public static int Compare(object a, object b)
        {
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            if (a is IComparable ca && b != null && a.GetType() == b.GetType()) return ca.CompareTo(b);
            throw new VelocityException("Cannot compare " + a + " with " + b);
        }

        public static bool Same(object a, object b)
        {
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a) == Convert.ToDouble(b);
            if (a == null || b == null) return a == b;
            return a.GetType() == b.GetType() ? a.Equals(b) : Text(a) == Text(b);
        }

        /// <summary>A dictionary key, then a property, field or get-method of that name, any case.</summary>
        public static object Member(object target, string name)
        {
            if (target == null) return null;
            if (target is IDictionary dict)
                return dict.Contains(name) ? dict[name] : null;
            var type = target.GetType();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase;
            var property = type.GetProperty(name, flags);
            if (property != null && property.GetIndexParameters().Length == 0) return property.GetValue(target);
            var field = type.GetField(name, flags);
            if (field != null) return field.GetValue(target);
            var getter = type.GetMethod("get" + name, flags, null, Type.EmptyTypes, null);
            return getter?.Invoke(target, null);
        }

        /// <summary>A public method of that name and number of parameters; the arguments are converted to its parameter types.</summary>
        public static object Call(object target, string name, object[] args)
        {
            if (target == null) return null;
            var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Length)
                .OrderBy(m => m.Name == name ? 0 : 1).ToList();
            foreach (var method in methods)
            {
                var parameters = method.GetParameters();
                var converted = new object[args.Length];
                var fits = true;
                for (var i = 0; i < args.Length && fits; i++)
                    fits = TryConvert(args[i], parameters[i].ParameterType, out converted[i]);
                if (!fits) continue;
                try
                {
                    return method.Invoke(method.IsStatic ? null : target, converted);
                }
                catch (TargetInvocationException ex)
                {
                    throw new VelocityException("$" + name + " failed: " + ex.InnerException?.Message, ex.InnerException);
                }
            }
            return null;
        }

        private static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (value == null) return !type.IsValueType;
            if (type.IsInstanceOfType(value)) return true;
            try
            {
                result = type == typeof(string) ? Text(value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return false;
            }
        }
    }

    internal class Parser
    {
        private readonly string _s;
        private int _p;

        public Parser(string s)
        {
            _s = s;
        }

        private static readonly string[] Directives = { "foreach", "elseif", "else", "end", "set", "if" };

        /// <summary>Nodes up to the end of the text or to #else, #elseif or #end, whose name comes back in end.</summary>
        public List<Node> ParseBlock(out string end)
        {
            var nodes = new List<Node>();
            var text = new StringBuilder();
            end = null;
            while (_p < _s.Length)
            {
                var c = _s[_p];
                if (c == '#' && At("##"))
                {
                    while (_p < _s.Length && _s[_p] != '\n') _p++;
                    _p++;
                    continue;
                }
                if (c == '#' && DirectiveAt(out var name))
                {
                    Flush(nodes, text);
                    _p += 1 + (At("#{") ? name.Length + 2 : name.Length);
                    if (name == "end" || name == "else" || name == "elseif")
                    {
                        end = name;
                        if (name != "elseif") EatLineEnd();
                        return nodes;
                    }
                    nodes.Add(Directive(name));
                    continue;
                }
                if (c == '$' && RefAt())
                {
                    Flush(nodes, text);
                    var start = _p;
                    var quiet = _s[_p + 1] == '!';
                    var expr = Reference();
                    nodes.Add(new RefNode { Ref = expr, Quiet = quiet, Source = _s.Substring(start, _p - start) });
                    continue;
                }
                text.Append(c);
                _p++;
            }
            Flush(nodes, text);
            return nodes;
        }

        private Node Directive(string name)
        {
            SkipSpaces();
            Expect('(');
            if (name == "set")
            {
                SkipSpaces();
                var target = ReferenceName();
                SkipSpaces();
                Expect('=');
                var value = Expression();
                Expect(')');
                EatLineEnd();
                return new SetNode { Name = target, Value = value };
            }
            if (name == "foreach")
            {
                SkipSpaces();
                var variable = ReferenceName();
                SkipSpaces();
                if (!At("in")) throw Error("'in' expected");
                _p += 2;
                var list = Expression();
                Expect(')');
                EatLineEnd();
                var body = ParseBlock(out var end);
                if (end != "end") throw Error("#foreach without #end");
                return new ForeachNode { Name = variable, List = list, Body = body };
            }
            var node = new IfNode();
            var condition = Expression();
            Expect(')');
            EatLineEnd();
            while (true)
            {
                var body = ParseBlock(out var end);
                node.Branches.Add(Tuple.Create(condition, body));
                if (end == "elseif")
                {
                    SkipSpaces();
                    Expect('(');
                    condition = Expression();
                    Expect(')');
                    EatLineEnd();
                    continue;
                }
                if (end == "else")
                {
                    node.Else = ParseBlock(out end);
                }
                if (end != "end") throw Error("#if without #end");
                return node;
            }
        }

        private Expr Expression()
        {
            var left = And();
            while (Token("||"))
            {
                var l = left; var r = And();
                left = new Expr { Eval = s => Expr.Truth(l.Eval(s)) || Expr.Truth(r.Eval(s)) };
            }
            return left;
        }

        private Expr And()
        {
            var left = Comparison();
            while (Token("&&"))
            {
                var l = left; var r = Comparison();
                left = new Expr { Eval = s => Expr.Truth(l.Eval(s)) && Expr.Truth(r.Eval(s)) };
            }
            return left;
        }

        private Expr Comparison()
        {
            var left = Unary();
            foreach (var op in new[] { "==", "!=", "<=", ">=", "<", ">" })
            {
                if (!Token(op)) continue;
                var l = left; var r = Unary();
                switch (op)
                {
                    case "==": return new Expr { Eval = s => Expr.Same(l.Eval(s), r.Eval(s)) };
                    case "!=": return new Expr { Eval = s => !Expr.Same(l.Eval(s), r.Eval(s)) };
                    case "<=": return new Expr { Eval = s => Expr.Compare(l.Eval(s), r.Eval(s)) <= 0 };
                    case ">=": return new Expr { Eval = s => Expr.Compare(l.Eval(s), r.Eval(s)) >= 0 };
                    case "<": return new Expr { Eval = s => Expr.Compare(l.Eval(s), r.Eval(s)) < 0 };
                    default: return new Expr { Eval = s => Expr.Compare(l.Eval(s), r.Eval(s)) > 0 };
                }
            }
            return left;
        }

        private Expr Unary()
        {
            if (Token("!"))
            {
                var e = Unary();
                return new Expr { Eval = s => !Expr.Truth(e.Eval(s)) };
            }
            return Primary();
        }

        private Expr Primary()
        {
            SkipSpaces();
            if (_p >= _s.Length) throw Error("expression expected");
            var c = _s[_p];
            if (c == '(')
            {
                _p++;
                var e = Expression();
                Expect(')');
                return e;
            }
            if (c == '"' || c == '\'')
            {
                var end = _s.IndexOf(c, _p + 1);
                if (end < 0) throw Error("unclosed string");
                var literal = _s.Substring(_p + 1, end - _p - 1);
                _p = end + 1;
                if (c == '"' && literal.Contains("$"))
                {
                    // Double-quoted strings are templates themselves.
                    var inner = new Parser(literal).ParseBlock(out _);
                    return new Expr { Eval = s => { var sb = new StringBuilder(); inner.ForEach(n => n.Render(s, sb)); return sb.ToString(); } };
                }
                return new Expr { Eval = s => literal };
            }
            if (c == '[')
            {
                _p++;
                var items = new List<Expr>();
                SkipSpaces();
                if (At("]")) { _p++; return new Expr { Eval = s => new ArrayList() }; }
                var first = Expression();
                if (Token(".."))
                {
                    var last = Expression();
                    Expect(']');
                    return new Expr { Eval = s => Range(first.Eval(s), last.Eval(s)) };
                }
                items.Add(first);
                while (Token(",")) items.Add(Expression());
                Expect(']');
                return new Expr { Eval = s => new ArrayList(items.Select(i => i.Eval(s)).ToList()) };
            }
            if (c == '$') return Reference();
            if (char.IsDigit(c) || c == '-')
            {
                var start = _p++;
                while (_p < _s.Length && (char.IsDigit(_s[_p]) || (_s[_p] == '.' && _p + 1 < _s.Length && char.IsDigit(_s[_p + 1])))) _p++;
                var number = _s.Substring(start, _p - start);
                object value = number.Contains(".") ? (object)double.Parse(number, CultureInfo.InvariantCulture) : int.Parse(number, CultureInfo.InvariantCulture);
                return new Expr { Eval = s => value };
            }
            if (Token("true")) return new Expr { Eval = s => true };
            if (Token("false")) return new Expr { Eval = s => false };
            throw Error("unexpected '" + c + "'");
        }

        private static ArrayList Range(object from, object to)
        {
            int a = Convert.ToInt32(from), b = Convert.ToInt32(to);
            var list = new ArrayList();
            for (var i = a; a <= b ? i <= b : i >= b; i += a <= b ? 1 : -1) list.Add(i);
            return list;
        }

        /// <summary>$name, $!name, ${name}, followed by .member or .method(args) parts.</summary>
        private Expr Reference()
        {
            _p++;
            if (At("!")) _p++;
            var braced = At("{");
            if (braced) _p++;
            var name = Identifier();
            Expr expr = new Expr { Eval = s => s.TryGetValue(name, out var v) ? v : null };
            while (At(".") && _p + 1 < _s.Length && IsIdentStart(_s[_p + 1]))
            {
                _p++;
                var member = Identifier();
                var target = expr;
                if (At("("))
                {
                    _p++;
                    var args = new List<Expr>();
                    SkipSpaces();
                    if (!At(")"))
                    {
                        args.Add(Expression());
                        while (Token(",")) args.Add(Expression());
                    }
                    Expect(')');
                    expr = new Expr { Eval = s => Expr.Call(target.Eval(s), member, args.Select(a => a.Eval(s)).ToArray()) };
                }
                else
                {
                    expr = new Expr { Eval = s => Expr.Member(target.Eval(s), member) };
                }
            }
            if (braced) Expect('}');
            return expr;
        }

        private string ReferenceName()
        {
            if (!At("$")) throw Error("$name expected");
            _p++;
            var braced = At("{");
            if (braced) _p++;
            var name = Identifier();
            if (braced) Expect('}');
            return name;
        }

        private string Identifier()
        {
            var start = _p;
            while (_p < _s.Length && (char.IsLetterOrDigit(_s[_p]) || _s[_p] == '_')) _p++;
            if (_p == start) throw Error("name expected");
            return _s.Substring(start, _p - start);
        }

        private static bool IsIdentStart(char c) => char.IsLetter(c) || c == '_';

        private bool RefAt()
        {
            var i = _p + 1;
            if (i < _s.Length && _s[i] == '!') i++;
            if (i < _s.Length && _s[i] == '{') i++;
            // $1, $2 … name the cell values, so a name may start with a digit too.
            return i < _s.Length && (IsIdentStart(_s[i]) || char.IsDigit(_s[i]));
        }

        private bool DirectiveAt(out string name)
        {
            var braced = At("#{");
            var i = _p + (braced ? 2 : 1);
            foreach (var d in Directives)
            {
                if (string.CompareOrdinal(_s, i, d, 0, d.Length) != 0) continue;
                var after = i + d.Length;
                if (braced && (after >= _s.Length || _s[after] != '}')) continue;
                if (!braced && after < _s.Length && char.IsLetterOrDigit(_s[after])) continue;
                name = d;
                return true;
            }
            name = null;
            return false;
        }

        /// <summary>A directive alone on its line takes its line break with it.</summary>
        private void EatLineEnd()
        {
            var i = _p;
            while (i < _s.Length && (_s[i] == ' ' || _s[i] == '\t')) i++;
            if (i < _s.Length && _s[i] == '\r') i++;
            if (i < _s.Length && _s[i] == '\n') _p = i + 1;
        }

        private static void Flush(List<Node> nodes, StringBuilder text)
        {
            if (text.Length == 0) return;
            nodes.Add(new TextNode { Text = text.ToString() });
            text.Clear();
        }

        private bool At(string token) => string.CompareOrdinal(_s, _p, token, 0, token.Length) == 0;

        private bool Token(string token)
        {
            SkipSpaces();
            if (!At(token)) return false;
            _p += token.Length;
            return true;
        }

        private void Expect(char c)
        {
            SkipSpaces();
            if (_p >= _s.Length || _s[_p] != c) throw Error("'" + c + "' expected");
            _p++;
        }

        private void SkipSpaces()
        {
            while (_p < _s.Length && char.IsWhiteSpace(_s[_p])) _p++;
        }

        private VelocityException Error(string message) => new VelocityException("Template error at " + _p + ": " + message);
    }
}

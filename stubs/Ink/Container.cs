// Stand-in for the ink runtime's content (Ink.Runtime.Container and the compiled-ink JSON objects it holds).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Ink.Runtime
{
    public class Container
    {
        internal Container parent;
        internal string name;
        internal int countFlags;
        internal List<object> content = new List<object>();
        string _path;

        public Dictionary<string, Container> namedContent { get; } = new Dictionary<string, Container>();

        internal bool visitsCounted => (countFlags & 1) != 0;
        internal bool turnsCounted => (countFlags & 2) != 0;
        internal bool countAtStartOnly => (countFlags & 4) != 0;

        /// <summary>
        /// Paths here are dotted strings of child names, or content indices for unnamed children,
        /// while ink's runtime builds Path objects made of components.
        /// </summary>
        internal string path
        {
            get
            {
                if (_path == null)
                {
                    if (parent == null) _path = "";
                    else
                    {
                        string part = name ?? parent.content.IndexOf(this).ToString(CultureInfo.InvariantCulture);
                        _path = parent.path.Length == 0 ? part : parent.path + "." + part;
                    }
                }
                return _path;
            }
        }

        internal static Container ParentOf(object obj) => obj is Container c ? c.parent : ((InkItem)obj).parent;
    }

    internal abstract class InkItem
    {
        internal Container parent;
    }

    internal sealed class InkValue : InkItem
    {
        internal object value;
        internal InkValue(object value) { this.value = value; }
    }

    internal sealed class InkGlue : InkItem { }

    internal sealed class InkCommand : InkItem
    {
        internal string name;
        internal InkCommand(string name) { this.name = name; }
    }

    internal sealed class InkNative : InkItem
    {
        internal string name;
        internal InkNative(string name) { this.name = name; }
    }

    internal enum InkDivertKind { Normal, Function, Tunnel }

    internal sealed class InkDivert : InkItem
    {
        internal string target;
        internal InkDivertKind kind;
        internal bool isVariable;
        internal bool conditional;
        internal InkPointer resolved;
        internal bool isResolved;
    }

    internal sealed class InkChoicePoint : InkItem
    {
        internal string target;
        internal int flags;
    }

    internal sealed class InkAssign : InkItem
    {
        internal string name;
        internal bool global;
        internal bool isNew;
    }

    internal sealed class InkVarRef : InkItem
    {
        internal string name;
        internal bool readCount;
    }

    internal sealed class InkTagItem : InkItem
    {
        internal string text;
    }

    internal sealed class InkUnsupported : InkItem
    {
        internal string what;
    }

    internal sealed class InkDivertTarget
    {
        internal string path;
        internal InkDivertTarget(string path) { this.path = path; }
        public override bool Equals(object obj) => obj is InkDivertTarget d && d.path == path;
        public override int GetHashCode() => path.GetHashCode();
        public override string ToString() => path;
    }

    internal sealed class InkVoid
    {
        internal static readonly InkVoid instance = new InkVoid();
    }

    internal struct InkPointer
    {
        internal Container container;
        internal int index;
        internal InkPointer(Container container, int index) { this.container = container; this.index = index; }
        internal bool isNull => container == null;
        internal object element => container != null && index >= 0 && index < container.content.Count ? container.content[index] : null;
        internal string pathString => container == null ? null : (container.path.Length == 0 ? index.ToString(CultureInfo.InvariantCulture) : container.path + "." + index.ToString(CultureInfo.InvariantCulture));
    }

    internal static class InkJson
    {
        /// <summary>
        /// Here "void" is read as a command, while ink's own reader turns it into a void value,
        /// which this code builds only in ReadValue.
        /// </summary>
        static readonly HashSet<string> commands = new HashSet<string>
        {
            "ev", "/ev", "out", "pop", "->->", "~ret", "du", "str", "/str", "nop", "choiceCnt", "turn", "turns",
            "readc", "rnd", "srnd", "visit", "seq", "thread", "done", "end", "void", "#", "/#", "listInt", "range", "lrnd"
        };

        /// <summary>
        /// Ink's list operators and functions, such as L^ and LIST_COUNT, are absent, so they load
        /// as InkUnsupported.
        /// </summary>
        static readonly HashSet<string> natives = new HashSet<string>
        {
            "+", "-", "/", "*", "%", "_", "==", ">", "<", ">=", "<=", "!=", "!", "&&", "||", "MIN", "MAX", "POW",
            "FLOOR", "CEILING", "INT", "FLOAT", "?", "!?"
        };

        internal static Container ParseContainer(JArray array)
        {
            var container = new Container();
            for (int i = 0; i < array.Count - 1; i++)
            {
                object item = ParseItem(array[i]);
                if (item is Container child)
                {
                    child.parent = container;
                    if (child.name != null) container.namedContent[child.name] = child;
                }
                else ((InkItem)item).parent = container;
                container.content.Add(item);
            }
            if (array.Count > 0 && array[array.Count - 1] is JObject terminator)
            {
                foreach (var property in terminator.Properties())
                {
                    if (property.Name == "#f") container.countFlags = (int)property.Value;
                    else if (property.Name == "#n") container.name = (string)property.Value;
                    else if (property.Value is JArray namedArray)
                    {
                        var named = ParseContainer(namedArray);
                        named.name = property.Name;
                        named.parent = container;
                        container.namedContent[property.Name] = named;
                    }
                }
            }
            else if (array.Count > 0 && array[array.Count - 1].Type != JTokenType.Null)
            {
                object item = ParseItem(array[array.Count - 1]);
                if (item is Container child) child.parent = container;
                else ((InkItem)item).parent = container;
                container.content.Add(item);
            }
            return container;
        }

        static object ParseItem(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Array:
                    return ParseContainer((JArray)token);
                case JTokenType.Integer:
                case JTokenType.Float:
                case JTokenType.Boolean:
                    return new InkValue(ReadValue(token));
                case JTokenType.String:
                    string s = (string)token;
                    if (s.StartsWith("^", StringComparison.Ordinal)) return new InkValue(s.Substring(1));
                    if (s == "\n") return new InkValue("\n");
                    if (s == "<>") return new InkGlue();
                    if (commands.Contains(s)) return new InkCommand(s);
                    if (natives.Contains(s)) return new InkNative(s);
                    // Unknown strings become InkUnsupported items rather than stopping the load,
                    // while ink's own reader throws for a token it cannot convert.
                    return new InkUnsupported { what = s };
                case JTokenType.Object:
                    return ParseObject((JObject)token);
            }
            return new InkUnsupported { what = token.ToString() };
        }

        static object ParseObject(JObject obj)
        {
            JToken t;
            if (obj.TryGetValue("^->", out t)) return new InkValue(new InkDivertTarget((string)t));
            if (obj.TryGetValue("->", out t))
            {
                return new InkDivert
                {
                    target = (string)t, kind = InkDivertKind.Normal,
                    isVariable = obj["var"] != null && (bool)obj["var"], conditional = obj["c"] != null && (bool)obj["c"]
                };
            }
            if (obj.TryGetValue("f()", out t))
                return new InkDivert { target = (string)t, kind = InkDivertKind.Function, conditional = obj["c"] != null && (bool)obj["c"] };
            if (obj.TryGetValue("->t->", out t))
                return new InkDivert { target = (string)t, kind = InkDivertKind.Tunnel, conditional = obj["c"] != null && (bool)obj["c"] };
            if (obj.TryGetValue("VAR=", out t))
                return new InkAssign { name = (string)t, global = true, isNew = obj["re"] == null || !(bool)obj["re"] };
            if (obj.TryGetValue("temp=", out t))
                return new InkAssign { name = (string)t, global = false, isNew = obj["re"] == null || !(bool)obj["re"] };
            if (obj.TryGetValue("VAR?", out t)) return new InkVarRef { name = (string)t };
            if (obj.TryGetValue("CNT?", out t)) return new InkVarRef { name = (string)t, readCount = true };
            if (obj.TryGetValue("*", out t))
                return new InkChoicePoint { target = (string)t, flags = obj["flg"] != null ? (int)obj["flg"] : 0 };
            if (obj.TryGetValue("#", out t)) return new InkTagItem { text = (string)t };
            // List values and variable pointers, which ink writes as objects keyed list and ^var,
            // end here as InkUnsupported, while ink's reader builds values from them.
            return new InkUnsupported { what = obj.ToString(Newtonsoft.Json.Formatting.None) };
        }

        internal static object ReadValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Integer: return (int)token;
                case JTokenType.Float: return (float)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.String:
                    string s = (string)token;
                    if (s.StartsWith("^", StringComparison.Ordinal)) return s.Substring(1);
                    if (s == "\n") return "\n";
                    if (s == "void") return InkVoid.instance;
                    return s;
                case JTokenType.Object:
                    var obj = (JObject)token;
                    if (obj.TryGetValue("^->", out var t)) return new InkDivertTarget((string)t);
                    break;
            }
            // List values, which ink keeps in saved variable state, reach this exception here.
            throw new StoryException("Unsupported value in ink JSON: " + token.ToString(Newtonsoft.Json.Formatting.None));
        }

        internal static JToken WriteValue(object value)
        {
            switch (value)
            {
                case int i: return new JValue(i);
                case float f: return new JValue(f);
                case bool b: return new JValue(b);
                case string s: return new JValue(s == "\n" ? s : "^" + s);
                case InkDivertTarget d: return new JObject { ["^->"] = d.path };
                case InkVoid _: return new JValue("void");
            }
            throw new StoryException("Cannot save value of type " + value.GetType().Name);
        }
    }

    internal class StoryException : Exception
    {
        internal StoryException(string message) : base(message) { }
    }
}

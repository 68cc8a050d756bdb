// Stand-in for the ink runtime (Ink.Runtime.Story): an interpreter of the compiled-ink JSON format (inkVersion 19-21).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Ink.Runtime
{
    /// <summary>
    /// Interprets the compiled-ink JSON. The constructor parses the root container, and ResetState
    /// runs any "global decl" block once to fill globals and their defaults before pointing at the
    /// root. Continue calls Step repeatedly. Each Step enters nested containers, performs one
    /// element (a value, glue, tag, divert, choice point, assignment, variable read, operator or
    /// command) and advances, popping callstack frames when a container runs out. Continue
    /// snapshots the state at the first newline and rolls back to it as soon as a later step adds
    /// anything but glue. CleanText then joins the strings and collapses whitespace. Choices are
    /// gathered into the state, but unlike the ink runtime's Story, this stub has no currentChoices
    /// or ChooseChoiceIndex, so the only choice ever followed is a default one when every pending
    /// choice is invisible.
    /// </summary>
    public class Story
    {
        internal readonly int inkVersion;
        readonly Container root;
        StoryState _state;
        InkPointer divertedPointer;
        bool hasDiverted;

        public event ErrorHandler onError;

        public Story(string jsonString)
        {
            var json = JObject.Parse(jsonString);
            inkVersion = json["inkVersion"] != null ? (int)json["inkVersion"] : 0;
            if (inkVersion < 19 || inkVersion > 21)
                throw new StoryException("Unsupported ink format version " + inkVersion + " (this runtime reads 19 to 21)");
            root = InkJson.ParseContainer((JArray)json["root"]);
            ResetState();
        }

        public StoryState state => _state;

        public VariablesState variablesState => _state.variables;

        public bool canContinue => !_state.top.pointer.isNull;

        public List<string> currentTags
        {
            get
            {
                var tags = new List<string>();
                foreach (var item in _state.output)
                    if (item is InkTag tag) tags.Add(tag.text);
                return tags;
            }
        }

        public void ResetState()
        {
            _state = new StoryState(this);
            if (root.namedContent.TryGetValue("global decl", out var decl))
            {
                _state.top.pointer = new InkPointer(decl, 0);
                while (!_state.top.pointer.isNull) Step();
                _state.ForceEnd();
            }
            _state.defaultGlobals = new Dictionary<string, object>(_state.globals);
            _state.evalStack.Clear();
            _state.output.Clear();
            _state.top.pointer = new InkPointer(root, 0);
        }

        public Container KnotContainerWithName(string name)
        {
            return root.namedContent.TryGetValue(name, out var container) ? container : null;
        }

        /// <summary>
        /// Takes no arguments list, unlike the ink runtime's ChoosePathString, which also accepts
        /// extra params to pass to the knot or stitch it diverts to.
        /// </summary>
        public void ChoosePathString(string path, bool resetCallstack = true)
        {
            if (resetCallstack) _state.ForceEnd();
            var pointer = PointerAtPath(path, null);
            if (pointer.isNull) throw new StoryException("ChoosePathString: no content at path '" + path + "'");
            _state.choices.Clear();
            _state.top.pointer = pointer;
            VisitChangedContainers();
        }

        void FollowChoice(Choice choice, bool incrementTurn)
        {
            _state.callstack = StoryState.CopyFrames(choice.thread);
            _state.choices.Clear();
            _state.top.pointer = PointerAtPath(choice.targetPath, null);
            if (incrementTurn) _state.currentTurnIndex++;
            VisitChangedContainers();
        }

        bool TryFollowDefaultInvisibleChoice()
        {
            if (_state.choices.Count == 0) return false;
            foreach (var choice in _state.choices)
                if (!choice.isInvisibleDefault) return false;
            FollowChoice(_state.choices[0], false);
            return true;
        }

        public string Continue()
        {
            if (!canContinue) throw new StoryException("Can't continue - should check canContinue before calling Continue");
            var st = _state;
            st.output.Clear();
            StoryState snapshot = null;
            string error = null;
            try
            {
                while (!_state.top.pointer.isNull)
                {
                    Step();
                    if (_state.top.pointer.isNull) TryFollowDefaultInvisibleChoice();
                    if (snapshot == null)
                    {
                        if (OutputEndsInNewline()) snapshot = _state.Copy();
                        continue;
                    }
                    if (OutputInString()) continue;
                    if (OutputEndsInNewline() && _state.output.Count == snapshot.output.Count) continue;
                    if (_state.output.Count > 0 && _state.output[_state.output.Count - 1] is InkGlueMark)
                    {
                        snapshot = null;
                        continue;
                    }
                    _state.Restore(snapshot);
                    break;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                _state.ForceEnd();
            }
            if (error != null)
            {
                if (onError == null) throw new StoryException(error);
                onError(error, ErrorType.Error);
            }
            return CleanText();
        }

        bool OutputEndsInNewline()
        {
            var output = _state.output;
            return output.Count > 0 && output[output.Count - 1] is string s && s == "\n";
        }

        bool OutputInString()
        {
            foreach (var item in _state.output)
                if (item is InkStringBegin) return true;
            return false;
        }

        string CleanText()
        {
            var raw = new StringBuilder();
            foreach (var item in _state.output)
                if (item is string s) raw.Append(s);
            var lines = raw.ToString().Split('\n');
            var text = new StringBuilder();
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) text.Append('\n');
                var words = lines[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                text.Append(string.Join(" ", words));
            }
            return text.ToString();
        }

        internal Container ContainerAtPath(string path)
        {
            var pointer = PointerAtPath(path, null, out bool isContainer);
            return isContainer ? pointer.container : null;
        }

        internal InkPointer PointerAtPath(string path, object origin) => PointerAtPath(path, origin, out bool isContainer);

        InkPointer PointerAtPath(string path, object origin, out bool isContainer)
        {
            isContainer = false;
            if (string.IsNullOrEmpty(path)) return default;
            bool relative = path[0] == '.';
            var parts = (relative ? path.Substring(1) : path).Split('.');
            object current;
            int start = 0;
            if (!relative || origin == null) current = root;
            else if (origin is Container c) current = c;
            else
            {
                current = Container.ParentOf(origin);
                start = 1;
            }
            for (int i = start; i < parts.Length; i++)
            {
                if (!(current is Container container)) return default;
                string part = parts[i];
                if (part == "^") current = container.parent;
                else if (int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index))
                {
                    if (index == container.content.Count && i == parts.Length - 1) return new InkPointer(container, index);
                    current = index >= 0 && index < container.content.Count ? container.content[index] : null;
                }
                else current = container.namedContent.TryGetValue(part, out var named) ? named : null;
                if (current == null) return default;
            }
            isContainer = current is Container;
            if (current is Container target) return new InkPointer(target, 0);
            var parent = Container.ParentOf(current);
            return new InkPointer(parent, parent.content.IndexOf(current));
        }

        void Step()
        {
            var frame = _state.top;
            var pointer = frame.pointer;
            object obj = pointer.element;
            while (obj is Container c)
            {
                Visit(c, true);
                pointer = new InkPointer(c, 0);
                obj = pointer.element;
            }
            frame.pointer = pointer;
            hasDiverted = false;
            if (obj != null) Perform(obj);
            _state.previousPointer = pointer;
            if (hasDiverted)
            {
                hasDiverted = false;
                _state.top.pointer = divertedPointer;
                VisitChangedContainers();
                return;
            }
            if (!_state.top.pointer.isNull) Advance();
        }

        void Advance()
        {
            var frame = _state.top;
            var pointer = frame.pointer;
            pointer.index++;
            while (pointer.index >= pointer.container.content.Count)
            {
                var container = pointer.container;
                var parent = container.parent;
                int index = parent == null ? -1 : parent.content.IndexOf(container);
                if (index < 0)
                {
                    frame.pointer = default;
                    if (_state.callstack.Count > 1)
                    {
                        _state.callstack.RemoveAt(_state.callstack.Count - 1);
                        if (frame.isFunction)
                        {
                            _state.inExpression = frame.savedInExpression;
                            if (_state.inExpression) _state.evalStack.Add(InkVoid.instance);
                        }
                        Advance();
                    }
                    return;
                }
                pointer = new InkPointer(parent, index + 1);
            }
            frame.pointer = pointer;
        }

        void VisitChangedContainers()
        {
            var current = _state.top.pointer;
            if (current.isNull) return;
            var previous = new HashSet<Container>();
            for (var c = _state.previousPointer.container; c != null; c = c.parent) previous.Add(c);
            object child = current.element;
            bool allAtStart = true;
            for (var ancestor = current.container; ancestor != null && (!previous.Contains(ancestor) || ancestor.countAtStartOnly); ancestor = ancestor.parent)
            {
                bool atStart = allAtStart && (child == null ? current.index == 0 : ancestor.content.Count > 0 && ancestor.content[0] == child);
                if (!atStart) allAtStart = false;
                Visit(ancestor, atStart);
                child = ancestor;
            }
        }

        void Visit(Container c, bool atStart)
        {
            if (c.countAtStartOnly && !atStart) return;
            if (c.visitsCounted)
            {
                _state.visitCounts.TryGetValue(c.path, out int count);
                _state.visitCounts[c.path] = count + 1;
            }
            if (c.turnsCounted) _state.turnIndices[c.path] = _state.currentTurnIndex;
        }

        int VisitCount(Container c) => _state.visitCounts.TryGetValue(c.path, out int count) ? count : 0;

        void Divert(InkPointer target)
        {
            divertedPointer = target;
            hasDiverted = true;
        }

        object Pop()
        {
            var stack = _state.evalStack;
            if (stack.Count == 0) throw new StoryException("Evaluation stack is empty");
            object value = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            return value;
        }

        void Push(object value) => _state.evalStack.Add(value);

        Container TargetContainer(object value)
        {
            if (!(value is InkDivertTarget target)) throw new StoryException("Expected a divert target, got " + value);
            var container = ContainerAtPath(target.path);
            if (container == null) throw new StoryException("Divert target not found: " + target.path);
            return container;
        }

        void Perform(object obj)
        {
            var st = _state;
            switch (obj)
            {
                case InkValue v:
                    if (st.inExpression) Push(v.value);
                    else Output(v.value);
                    return;
                case InkGlue _:
                    Output(InkGlueMark.instance);
                    return;
                case InkTagItem tag:
                    if (!st.inExpression) Output(new InkTag(tag.text));
                    return;
                case InkDivert d:
                    PerformDivert(d);
                    return;
                case InkChoicePoint cp:
                    PerformChoicePoint(cp);
                    return;
                case InkAssign a:
                    object value = Pop();
                    if (!a.global) st.top.temps[a.name] = value;
                    else if (a.isNew || st.globals.ContainsKey(a.name)) st.globals[a.name] = value;
                    else throw new StoryException("Variable not declared: " + a.name);
                    return;
                case InkVarRef r:
                    if (r.readCount)
                    {
                        var pointer = PointerAtPath(r.name, r, out bool isContainer);
                        if (!isContainer) throw new StoryException("Read count target not found: " + r.name);
                        Push(VisitCount(pointer.container));
                    }
                    else if (st.top.temps.TryGetValue(r.name, out var temp)) Push(temp);
                    else if (st.globals.TryGetValue(r.name, out var global)) Push(global);
                    else throw new StoryException("Variable not found: " + r.name);
                    return;
                case InkNative n:
                    PerformNative(n.name);
                    return;
                case InkCommand command:
                    PerformCommand(command.name);
                    return;
                case InkUnsupported u:
                    throw new StoryException("Unsupported ink content: " + u.what);
            }
        }

        void PerformDivert(InkDivert d)
        {
            if (d.conditional && !IsTrue(Pop())) return;
            InkPointer target;
            if (d.isVariable)
            {
                object value;
                if (!_state.top.temps.TryGetValue(d.target, out value) && !_state.globals.TryGetValue(d.target, out value))
                    throw new StoryException("Divert variable not found: " + d.target);
                if (!(value is InkDivertTarget dt)) throw new StoryException("Variable " + d.target + " is not a divert target");
                target = PointerAtPath(dt.path, null);
            }
            else
            {
                if (!d.isResolved)
                {
                    d.resolved = PointerAtPath(d.target, d);
                    d.isResolved = true;
                }
                target = d.resolved;
            }
            if (target.isNull) throw new StoryException("Divert target not found: " + d.target);
            if (d.kind != InkDivertKind.Normal)
            {
                var frame = new InkFrame { isFunction = d.kind == InkDivertKind.Function, savedInExpression = _state.inExpression };
                _state.callstack.Add(frame);
                if (frame.isFunction) _state.inExpression = false;
            }
            Divert(target);
        }

        void PerformChoicePoint(InkChoicePoint cp)
        {
            var pointer = PointerAtPath(cp.target, cp);
            if (pointer.isNull) throw new StoryException("Choice target not found: " + cp.target);
            bool show = true;
            if ((cp.flags & 1) != 0 && !IsTrue(Pop())) show = false;
            string choiceOnly = (cp.flags & 4) != 0 ? AsText(Pop()) : "";
            string start = (cp.flags & 2) != 0 ? AsText(Pop()) : "";
            if ((cp.flags & 16) != 0 && VisitCount(pointer.container) > 0) show = false;
            if (!show) return;
            _state.choices.Add(new Choice
            {
                text = (start + choiceOnly).Trim(' ', '\t'),
                targetPath = pointer.container.path,
                isInvisibleDefault = (cp.flags & 8) != 0,
                thread = StoryState.CopyFrames(_state.callstack)
            });
        }

        void PerformCommand(string name)
        {
            var st = _state;
            switch (name)
            {
                case "ev": st.inExpression = true; break;
                case "/ev": st.inExpression = false; break;
                case "out":
                    object value = Pop();
                    if (!(value is InkVoid)) Output(AsText(value));
                    break;
                case "pop": Pop(); break;
                case "du": Push(st.evalStack.Count > 0 ? st.evalStack[st.evalStack.Count - 1] : throw new StoryException("Evaluation stack is empty")); break;
                case "nop": break;
                case "void": Push(InkVoid.instance); break;
                case "str":
                    st.inExpression = false;
                    st.output.Add(InkStringBegin.instance);
                    break;
                case "/str":
                    {
                        int begin = st.output.LastIndexOf(InkStringBegin.instance);
                        if (begin < 0) throw new StoryException("Unmatched /str");
                        var sb = new StringBuilder();
                        for (int i = begin + 1; i < st.output.Count; i++)
                            if (st.output[i] is string s) sb.Append(s);
                        st.output.RemoveRange(begin, st.output.Count - begin);
                        st.inExpression = true;
                        Push(sb.ToString());
                        break;
                    }
                case "#":
                    st.output.Add(InkTagBegin.instance);
                    break;
                case "/#":
                    {
                        int begin = st.output.LastIndexOf(InkTagBegin.instance);
                        if (begin < 0) throw new StoryException("Unmatched /#");
                        var sb = new StringBuilder();
                        for (int i = begin + 1; i < st.output.Count; i++)
                            if (st.output[i] is string s) sb.Append(s);
                        st.output.RemoveRange(begin, st.output.Count - begin);
                        st.output.Add(new InkTag(sb.ToString().Trim()));
                        break;
                    }
                case "done":
                    st.top.pointer = default;
                    break;
                case "end":
                    st.ForceEnd();
                    break;
                case "~ret":
                case "->->":
                    {
                        object returnTarget = name == "->->" && st.evalStack.Count > 0 ? Pop() : null;
                        var frame = st.top;
                        if (st.callstack.Count < 2 || frame.isFunction != (name == "~ret"))
                            throw new StoryException("Found " + name + " outside of a " + (name == "~ret" ? "function" : "tunnel"));
                        st.callstack.RemoveAt(st.callstack.Count - 1);
                        st.inExpression = frame.savedInExpression;
                        if (returnTarget is InkDivertTarget dt)
                        {
                            var target = PointerAtPath(dt.path, null);
                            if (target.isNull) throw new StoryException("Tunnel return target not found: " + dt.path);
                            Divert(target);
                        }
                        break;
                    }
                case "choiceCnt": Push(st.choices.Count); break;
                case "turn": Push(st.currentTurnIndex + 1); break;
                case "turns":
                    {
                        var container = TargetContainer(Pop());
                        Push(st.turnIndices.TryGetValue(container.path, out int turn) ? st.currentTurnIndex - turn : -1);
                        break;
                    }
                case "readc": Push(VisitCount(TargetContainer(Pop()))); break;
                case "visit": Push(VisitCount(st.top.pointer.container) - 1); break;
                case "seq":
                    {
                        int count = ToInt(Pop());
                        int seqCount = ToInt(Pop());
                        Push(Shuffle(count, seqCount));
                        break;
                    }
                case "rnd":
                    {
                        int max = ToInt(Pop());
                        int min = ToInt(Pop());
                        if (max < min) throw new StoryException("RANDOM: max is smaller than min");
                        int next = new Random(st.storySeed + st.previousRandom).Next();
                        st.previousRandom = next;
                        Push(min + (int)((uint)next % (uint)(max - min + 1)));
                        break;
                    }
                case "srnd":
                    st.storySeed = ToInt(Pop());
                    st.previousRandom = 0;
                    Push(InkVoid.instance);
                    break;
                default:
                    throw new StoryException("Unsupported ink command: " + name);
            }
        }

        int Shuffle(int count, int seqCount)
        {
            if (count <= 0) return 0;
            int loopIndex = seqCount / count;
            int iteration = seqCount % count;
            int seed = loopIndex + _state.storySeed;
            foreach (char ch in _state.top.pointer.container.path) seed += ch;
            var random = new Random(seed);
            var unpicked = new List<int>();
            for (int i = 0; i < count; i++) unpicked.Add(i);
            for (int i = 0; ; i++)
            {
                int chosen = random.Next() % unpicked.Count;
                if (i == iteration) return unpicked[chosen];
                unpicked.RemoveAt(chosen);
            }
        }

        void Output(object item)
        {
            var output = _state.output;
            if (!(item is string || item is InkGlueMark || item is InkTag)) item = AsText(item);
            if (item is string s && s == "\n")
            {
                if (output.Count == 0) return;
                var last = output[output.Count - 1];
                if (last is InkGlueMark || last is InkStringBegin || last is InkTagBegin) return;
                if (last is string ls && ls == "\n") return;
                bool hasText = false;
                for (int i = output.Count - 1; i >= 0 && !(output[i] is string ps && ps == "\n"); i--)
                    if (output[i] is string ts && ts.Trim().Length > 0) { hasText = true; break; }
                if (!hasText) return;
                output.Add(s);
                return;
            }
            if (item is InkGlueMark)
            {
                while (output.Count > 0 && output[output.Count - 1] is string ns && ns == "\n") output.RemoveAt(output.Count - 1);
                output.Add(item);
                return;
            }
            if (item is string)
                while (output.Count > 0 && output[output.Count - 1] is InkGlueMark) output.RemoveAt(output.Count - 1);
            output.Add(item);
        }

        static string AsText(object value)
        {
            switch (value)
            {
                case string s: return s;
                case int i: return i.ToString(CultureInfo.InvariantCulture);
                case float f: return f.ToString(CultureInfo.InvariantCulture);
                case bool b: return b ? "true" : "false";
                case InkVoid _: return "";
                case null: return "";
            }
            return value.ToString();
        }

        static bool IsTrue(object value)
        {
            switch (value)
            {
                case bool b: return b;
                case int i: return i != 0;
                case float f: return f != 0f;
                case string s: return s.Length > 0;
                case InkVoid _: return false;
            }
            return value != null;
        }

        static int ToInt(object value)
        {
            switch (value)
            {
                case int i: return i;
                case float f: return (int)f;
                case bool b: return b ? 1 : 0;
            }
            throw new StoryException("Expected a number, got " + value);
        }

        static float ToFloat(object value) => value is float f ? f : ToInt(value);

        void PerformNative(string name)
        {
            switch (name)
            {
                case "_":
                    {
                        object a = Pop();
                        Push(a is float f ? (object)(-f) : -ToInt(a));
                        return;
                    }
                case "!": Push(!IsTrue(Pop())); return;
                case "FLOOR": { object a = Pop(); Push(a is float f ? (object)(float)Math.Floor(f) : ToInt(a)); return; }
                case "CEILING": { object a = Pop(); Push(a is float f ? (object)(float)Math.Ceiling(f) : ToInt(a)); return; }
                case "INT": Push(ToInt(Pop())); return;
                case "FLOAT": Push(ToFloat(Pop())); return;
            }
            object right = Pop();
            object left = Pop();
            Push(Binary(name, left, right));
        }

        static object Binary(string op, object a, object b)
        {
            if (op == "&&") return IsTrue(a) && IsTrue(b);
            if (op == "||") return IsTrue(a) || IsTrue(b);
            if (a is InkDivertTarget || b is InkDivertTarget)
            {
                if (op == "==") return Equals(a, b);
                if (op == "!=") return !Equals(a, b);
                throw new StoryException("Operator " + op + " is not defined for divert targets");
            }
            if (a is string || b is string)
            {
                string sa = AsText(a), sb = AsText(b);
                switch (op)
                {
                    case "+": return sa + sb;
                    case "==": return sa == sb;
                    case "!=": return sa != sb;
                    case "?": return sa.Contains(sb);
                    case "!?": return !sa.Contains(sb);
                }
                throw new StoryException("Operator " + op + " is not defined for strings");
            }
            if (a is float || b is float)
            {
                float x = ToFloat(a), y = ToFloat(b);
                switch (op)
                {
                    case "+": return x + y;
                    case "-": return x - y;
                    case "*": return x * y;
                    case "/": return x / y;
                    case "%": return x % y;
                    case "==": return x == y;
                    case "!=": return x != y;
                    case "<": return x < y;
                    case ">": return x > y;
                    case "<=": return x <= y;
                    case ">=": return x >= y;
                    case "MIN": return Math.Min(x, y);
                    case "MAX": return Math.Max(x, y);
                    case "POW": return (float)Math.Pow(x, y);
                }
                throw new StoryException("Operator " + op + " is not defined for numbers");
            }
            if (a is bool ba && b is bool bb)
            {
                if (op == "==") return ba == bb;
                if (op == "!=") return ba != bb;
            }
            int m = ToInt(a), n = ToInt(b);
            switch (op)
            {
                case "+": return m + n;
                case "-": return m - n;
                case "*": return m * n;
                case "/":
                    if (n == 0) throw new StoryException("Division by zero");
                    return m / n;
                case "%":
                    if (n == 0) throw new StoryException("Division by zero");
                    return m % n;
                case "==": return m == n;
                case "!=": return m != n;
                case "<": return m < n;
                case ">": return m > n;
                case "<=": return m <= n;
                case ">=": return m >= n;
                case "MIN": return Math.Min(m, n);
                case "MAX": return Math.Max(m, n);
                case "POW": return (float)Math.Pow(m, n);
            }
            throw new StoryException("Operator " + op + " is not defined for numbers");
        }
    }
}

// Stand-in for the ink runtime's story state (Ink.Runtime.StoryState, VariablesState, Choice): callstack, variables, visit counts, JSON save.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ink.Runtime
{
    /// <summary>
    /// Holds everything a running story changes: a callstack of frames (pointer, function flag,
    /// saved expression mode, temporaries), the evaluation stack, an output list of strings and
    /// marker singletons, globals with their declared defaults, visit and turn counts, pending
    /// choices and the random seed. Story.Continue takes a Copy, which duplicates every collection
    /// except defaultGlobals, and Restore puts those copies back to undo steps past a line's end.
    /// ToJson writes one flow named DEFAULT_FLOW with a single thread. LoadJson reads that shape,
    /// falling back to the first flow or the root object, and rebuilds pointers by resolving
    /// container paths through the story.
    /// </summary>
    internal sealed class InkFrame
    {
        internal InkPointer pointer;
        internal bool isFunction;
        internal bool savedInExpression;
        internal Dictionary<string, object> temps = new Dictionary<string, object>();

        internal InkFrame Copy()
        {
            return new InkFrame
            {
                pointer = pointer, isFunction = isFunction, savedInExpression = savedInExpression,
                temps = new Dictionary<string, object>(temps)
            };
        }
    }

    internal sealed class InkTagBegin
    {
        internal static readonly InkTagBegin instance = new InkTagBegin();
    }

    internal sealed class InkStringBegin
    {
        internal static readonly InkStringBegin instance = new InkStringBegin();
    }

    internal sealed class InkGlueMark
    {
        internal static readonly InkGlueMark instance = new InkGlueMark();
    }

    internal sealed class InkTag
    {
        internal string text;
        internal InkTag(string text) { this.text = text; }
    }

    public class Choice
    {
        public string text { get; internal set; }
        /// <summary>
        /// Choices built by Story.PerformChoicePoint leave index at 0, and only LoadJson sets it;
        /// the ink runtime numbers each visible choice by its position when currentChoices is read.
        /// </summary>
        public int index { get; internal set; }
        internal string targetPath;
        internal bool isInvisibleDefault;
        internal List<InkFrame> thread;
    }

    public class VariablesState
    {
        readonly StoryState state;

        internal VariablesState(StoryState state) { this.state = state; }

        public object this[string variableName]
        {
            get => state.globals.TryGetValue(variableName, out var value) ? value : null;
            set
            {
                if (!state.defaultGlobals.ContainsKey(variableName))
                    throw new StoryException("Cannot assign to a variable (" + variableName + ") that hasn't been declared in the story");
                if (value is double d) value = (float)d;
                else if (value is long l) value = (int)l;
                // Only int, float, bool and string values get through, so divert targets and
                // lists, which the ink runtime's setter also accepts, are rejected here.
                if (!(value is int || value is float || value is bool || value is string))
                    throw new StoryException("Invalid value passed to VariableState: " + (value == null ? "null" : value.ToString()));
                state.globals[variableName] = value;
            }
        }
    }

    public class StoryState
    {
        internal readonly Story story;
        internal List<InkFrame> callstack = new List<InkFrame> { new InkFrame() };
        internal List<object> evalStack = new List<object>();
        internal List<object> output = new List<object>();
        internal Dictionary<string, object> globals = new Dictionary<string, object>();
        internal Dictionary<string, object> defaultGlobals = new Dictionary<string, object>();
        internal Dictionary<string, int> visitCounts = new Dictionary<string, int>();
        internal Dictionary<string, int> turnIndices = new Dictionary<string, int>();
        internal List<Choice> choices = new List<Choice>();
        internal int currentTurnIndex = -1;
        internal int storySeed = Environment.TickCount % 100;
        internal int previousRandom;
        internal bool inExpression;
        internal InkPointer previousPointer;
        internal VariablesState variables;

        internal StoryState(Story story)
        {
            this.story = story;
            variables = new VariablesState(this);
        }

        internal InkFrame top => callstack[callstack.Count - 1];

        public string currentPathString => top.pointer.pathString;

        public int VisitCountAtPathString(string pathString)
        {
            var container = story.ContainerAtPath(pathString);
            if (container == null) return 0;
            return visitCounts.TryGetValue(container.path, out int count) ? count : 0;
        }

        internal void ForceEnd()
        {
            callstack = new List<InkFrame> { new InkFrame() };
            choices.Clear();
            previousPointer = default;
            inExpression = false;
        }

        internal StoryState Copy()
        {
            var copy = new StoryState(story)
            {
                callstack = CopyFrames(callstack),
                evalStack = new List<object>(evalStack),
                output = new List<object>(output),
                globals = new Dictionary<string, object>(globals),
                defaultGlobals = defaultGlobals,
                visitCounts = new Dictionary<string, int>(visitCounts),
                turnIndices = new Dictionary<string, int>(turnIndices),
                choices = new List<Choice>(choices),
                currentTurnIndex = currentTurnIndex,
                storySeed = storySeed,
                previousRandom = previousRandom,
                inExpression = inExpression,
                previousPointer = previousPointer
            };
            return copy;
        }

        internal void Restore(StoryState from)
        {
            callstack = from.callstack;
            evalStack = from.evalStack;
            output = from.output;
            globals = from.globals;
            visitCounts = from.visitCounts;
            turnIndices = from.turnIndices;
            choices = from.choices;
            currentTurnIndex = from.currentTurnIndex;
            storySeed = from.storySeed;
            previousRandom = from.previousRandom;
            inExpression = from.inExpression;
            previousPointer = from.previousPointer;
        }

        internal static List<InkFrame> CopyFrames(List<InkFrame> frames)
        {
            var list = new List<InkFrame>(frames.Count);
            foreach (var frame in frames) list.Add(frame.Copy());
            return list;
        }

        public string ToJson()
        {
            var flow = new JObject
            {
                ["callstack"] = new JObject
                {
                    ["threads"] = new JArray(new JObject { ["callstack"] = WriteFrames(callstack), ["threadIndex"] = 0 }),
                    ["threadCounter"] = 0
                },
                ["outputStream"] = WriteOutput(),
                ["currentChoices"] = WriteChoices()
            };
            var root = new JObject
            {
                ["flows"] = new JObject { ["DEFAULT_FLOW"] = flow },
                ["currentFlowName"] = "DEFAULT_FLOW",
                ["variablesState"] = WriteValues(globals),
                ["evalStack"] = new JArray(evalStack.ConvertAll(InkJson.WriteValue)),
                ["visitCounts"] = JObject.FromObject(visitCounts),
                ["turnIndices"] = JObject.FromObject(turnIndices),
                ["turnIdx"] = currentTurnIndex,
                ["storySeed"] = storySeed,
                ["previousRandom"] = previousRandom,
                ["inkSaveVersion"] = 10,
                ["inkFormatVersion"] = story.inkVersion
            };
            return root.ToString(Formatting.None);
        }

        public void LoadJson(string json)
        {
            // No inkSaveVersion check is made before reading, whereas the ink runtime throws when
            // that field is missing or older than it can load.
            var root = JObject.Parse(json);
            JObject flow = root;
            if (root["flows"] is JObject flows)
            {
                string flowName = (string)root["currentFlowName"] ?? "DEFAULT_FLOW";
                flow = flows[flowName] as JObject ?? flows.PropertyValues()[0] as JObject ?? root;
            }
            var threads = (flow["callstack"] ?? flow["callstackThreads"])?["threads"] as JArray;
            callstack = threads != null && threads.Count > 0 ? ReadFrames((JArray)threads[0]["callstack"]) : new List<InkFrame> { new InkFrame() };
            if (callstack.Count == 0) callstack.Add(new InkFrame());
            output = new List<object>();
            if (flow["outputStream"] is JArray outputArray)
                foreach (var token in outputArray)
                {
                    object item = ReadOutputItem(token);
                    if (item != null) output.Add(item);
                }
            choices = new List<Choice>();
            if (flow["currentChoices"] is JArray choiceArray)
            {
                foreach (JObject c in choiceArray)
                {
                    choices.Add(new Choice
                    {
                        text = (string)c["text"],
                        index = c["index"] != null ? (int)c["index"] : 0,
                        targetPath = (string)c["targetPath"],
                        isInvisibleDefault = c["isInvisibleDefault"] != null && (bool)c["isInvisibleDefault"],
                        thread = c["threadAtGeneration"]?["callstack"] is JArray t ? ReadFrames(t) : CopyFrames(callstack)
                    });
                }
            }
            globals = new Dictionary<string, object>(defaultGlobals);
            if (root["variablesState"] is JObject vars)
                foreach (var p in vars.Properties()) globals[p.Name] = InkJson.ReadValue(p.Value);
            evalStack = new List<object>();
            if (root["evalStack"] is JArray stack) foreach (var token in stack) evalStack.Add(InkJson.ReadValue(token));
            visitCounts = root["visitCounts"] is JObject visits ? visits.ToObject<Dictionary<string, int>>() : new Dictionary<string, int>();
            turnIndices = root["turnIndices"] is JObject turns ? turns.ToObject<Dictionary<string, int>>() : new Dictionary<string, int>();
            currentTurnIndex = root["turnIdx"] != null ? (int)root["turnIdx"] : -1;
            storySeed = root["storySeed"] != null ? (int)root["storySeed"] : 0;
            previousRandom = root["previousRandom"] != null ? (int)root["previousRandom"] : 0;
            inExpression = false;
            previousPointer = default;
        }

        static JObject WriteValues(Dictionary<string, object> values)
        {
            var obj = new JObject();
            foreach (var pair in values) obj[pair.Key] = InkJson.WriteValue(pair.Value);
            return obj;
        }

        static JArray WriteFrames(List<InkFrame> frames)
        {
            var array = new JArray();
            foreach (var frame in frames)
            {
                var obj = new JObject
                {
                    ["exp"] = frame.savedInExpression,
                    ["type"] = frame.isFunction ? 1 : 0,
                    ["temp"] = WriteValues(frame.temps)
                };
                if (!frame.pointer.isNull)
                {
                    obj["cPath"] = frame.pointer.container.path;
                    obj["idx"] = frame.pointer.index;
                }
                array.Add(obj);
            }
            return array;
        }

        List<InkFrame> ReadFrames(JArray array)
        {
            var frames = new List<InkFrame>();
            foreach (JObject obj in array)
            {
                var frame = new InkFrame
                {
                    savedInExpression = obj["exp"] != null && (bool)obj["exp"],
                    isFunction = obj["type"] != null && (int)obj["type"] == 1
                };
                if (obj["cPath"] != null && obj["cPath"].Type == JTokenType.String)
                {
                    var container = story.ContainerAtPath((string)obj["cPath"]);
                    if (container != null) frame.pointer = new InkPointer(container, obj["idx"] != null ? (int)obj["idx"] : 0);
                }
                if (obj["temp"] is JObject temps)
                    foreach (var p in temps.Properties()) frame.temps[p.Name] = InkJson.ReadValue(p.Value);
                frames.Add(frame);
            }
            return frames;
        }

        JArray WriteOutput()
        {
            var array = new JArray();
            foreach (var item in output)
            {
                switch (item)
                {
                    case string s: array.Add(s == "\n" ? s : "^" + s); break;
                    case InkGlueMark _: array.Add("<>"); break;
                    case InkTag tag: array.Add(new JObject { ["#"] = tag.text }); break;
                    case InkTagBegin _: array.Add("#"); break;
                    case InkStringBegin _: array.Add("str"); break;
                }
            }
            return array;
        }

        static object ReadOutputItem(JToken token)
        {
            if (token is JObject obj) return obj["#"] != null ? new InkTag((string)obj["#"]) : null;
            if (token.Type != JTokenType.String) return null;
            string s = (string)token;
            if (s == "<>") return InkGlueMark.instance;
            if (s == "#") return InkTagBegin.instance;
            if (s == "str") return InkStringBegin.instance;
            return s.StartsWith("^", StringComparison.Ordinal) ? s.Substring(1) : s;
        }

        JArray WriteChoices()
        {
            var array = new JArray();
            foreach (var choice in choices)
            {
                array.Add(new JObject
                {
                    ["text"] = choice.text,
                    ["index"] = choice.index,
                    ["targetPath"] = choice.targetPath,
                    ["isInvisibleDefault"] = choice.isInvisibleDefault,
                    ["threadAtGeneration"] = new JObject { ["callstack"] = WriteFrames(choice.thread) }
                });
            }
            return array;
        }
    }
}

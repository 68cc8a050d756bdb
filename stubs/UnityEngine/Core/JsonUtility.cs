// Stand-in for Unity's UnityEngine.JsonUtility on Newtonsoft.Json, with Unity's field rules and {"instanceID":n} references.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || obj is string || t.IsArray || obj is IList || t.IsEnum) return "{}";
            JObject json = WriteObject(obj, 0);
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            using (JsonTextWriter w = new JsonTextWriter(sw))
            {
                w.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                w.Indentation = 4;
                json.WriteTo(w);
                w.Flush();
                return sw.ToString();
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = SerializedFields.NewInstance(type);
            if (string.IsNullOrEmpty(json)) return target;
            // Malformed JSON raises Newtonsoft's JsonReaderException here, and the same holds for
            // FromJsonOverwrite; Unity's JsonUtility throws ArgumentException with a JSON parse
            // error message instead.
            return Read(JObject.Parse(json), target, null, 0);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (objectToOverwrite.GetType().IsValueType) throw new ArgumentException("FromJsonOverwrite needs a reference type");
            if (string.IsNullOrEmpty(json)) return;
            Read(JObject.Parse(json), objectToOverwrite, null, 0);
        }

        // ---- writing ----

        static JObject WriteObject(object obj, int depth)
        {
            JObject json = new JObject();
            foreach (FieldInfo f in SerializedFields.Fields(obj.GetType()))
            {
                if (!SerializedFields.CanSerialize(f.FieldType, false)) continue;
                json[f.Name] = WriteValue(f.GetValue(obj), f.FieldType, depth);
            }
            return json;
        }

        static JToken WriteValue(object value, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                return new JObject { ["instanceID"] = o != null ? o.GetInstanceID() : 0 };
            }
            if (type == typeof(string)) return new JValue((string)value ?? "");
            if (type.IsEnum) return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (type.IsPrimitive) return new JValue(value);
            if (type.IsArray || SerializedFields.IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                JArray array = new JArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value) array.Add(WriteValue(item, element, depth + 1));
                return array;
            }
            if (depth >= MaxDepth) return new JObject();
            if (value == null)
            {
                try { value = SerializedFields.NewInstance(type); }
                catch (Exception) { return new JObject(); }
            }
            return WriteObject(value, depth + 1);
        }

        // ---- reading ----

        // Fills the fields named in the JSON; other fields keep their values. refs resolves {"$ref":"path"}.
        internal static object Read(JObject json, object target, Func<string, Type, Object> refs, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Fields(target.GetType()))
            {
                if (!SerializedFields.CanSerialize(f.FieldType, false)) continue;
                JToken token = json[f.Name];
                if (token == null)
                {
                    foreach (FormerlySerializedAsAttribute old in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                        if ((token = json[old.oldName]) != null) break;
                }
                if (token == null) continue;
                try
                {
                    f.SetValue(target, ReadValue(token, f.FieldType, f.GetValue(target), refs, depth));
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is JsonException || e is ArgumentException)
                {
                }
            }
            return target;
        }

        static object ReadValue(JToken token, Type type, object existing, Func<string, Type, Object> refs, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (!(token is JObject o)) return null;
                Object found = null;
                // The {"$ref":path} form, resolved through refs or else through Resources.Load,
                // belongs to this stub alone; Unity's JsonUtility reads and writes object
                // references only as {"instanceID":n}.
                if (o["$ref"] != null && refs != null) found = refs((string)o["$ref"], type);
                else if (o["$ref"] != null) found = Resources.Load((string)o["$ref"], type);
                else if (o["instanceID"] != null) found = Object.FindByInstanceId((int)o["instanceID"]);
                return found != null && type.IsInstanceOfType(found) ? found : null;
            }
            if (token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            if (type.IsEnum)
            {
                if (token.Type == JTokenType.String) return Enum.Parse(type, (string)token, true);
                return Enum.ToObject(type, token.ToObject<long>());
            }
            if (type.IsPrimitive) return token.ToObject(type);
            if (type.IsArray || SerializedFields.IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                JArray array = token as JArray ?? new JArray();
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(element, array.Count);
                    for (int i = 0; i < array.Count; i++) result.SetValue(ReadValue(array[i], element, null, refs, depth + 1), i);
                    return result;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in array) list.Add(ReadValue(item, element, null, refs, depth + 1));
                return list;
            }
            if (!(token is JObject obj) || depth >= MaxDepth) return existing;
            object target = existing ?? SerializedFields.NewInstance(type);
            return Read(obj, target, refs, depth + 1);
        }
    }
}

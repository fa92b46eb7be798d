// Stand-in for Unity's engine (JsonUtility), written for this project: Unity's serializer rules over JSON -
// public and [SerializeField] fields (not static/readonly/[NonSerialized]), nested [Serializable] classes and
// structs, arrays and List<T>, enums as numbers, engine objects as {"instanceID":n}; properties and
// dictionaries are skipped. A null nested object is written as a default one, a null string as "", a null
// array as []. Reading leaves fields missing from the JSON as they are. Built on System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        #region Writing

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            Type type = obj.GetType();
            // A top-level array or List throws in this stub, unlike Unity, which writes "{}" for
            // it.
            if (Serial.IsLeaf(type) || type.IsArray || Serial.ElementType(type) != null)
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types or primitives; pass an object.");
            }
            var options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(writer, obj, type, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void WriteObject(Utf8JsonWriter _w, object _obj, Type _type, int _depth)
        {
            _w.WriteStartObject();
            if (_depth <= MaxDepth)
            {
                foreach (FieldInfo f in Serial.SerializedFields(_type))
                {
                    _w.WritePropertyName(f.Name);
                    WriteValue(_w, f.GetValue(_obj), f.FieldType, _depth + 1);
                }
            }
            _w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter _w, object _value, Type _type, int _depth)
        {
            if (_type == typeof(string))
            {
                _w.WriteStringValue((string)_value ?? "");
            }
            else if (_type == typeof(bool))
            {
                _w.WriteBooleanValue((bool)_value);
            }
            else if (_type == typeof(float))
            {
                WriteReal(_w, (float)_value, ((float)_value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (_type == typeof(double))
            {
                WriteReal(_w, (double)_value, ((double)_value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (_type.IsEnum)
            {
                _w.WriteNumberValue(Convert.ToInt64(_value, CultureInfo.InvariantCulture));
            }
            else if (_type == typeof(ulong))
            {
                _w.WriteNumberValue((ulong)_value);
            }
            else if (_type.IsPrimitive)
            {
                _w.WriteNumberValue(Convert.ToInt64(_value, CultureInfo.InvariantCulture));
            }
            else if (typeof(Object).IsAssignableFrom(_type))
            {
                _w.WriteStartObject();
                _w.WriteNumber("instanceID", _value is Object o && o ? o.GetInstanceID() : 0);
                _w.WriteEndObject();
            }
            else if (Serial.ElementType(_type) != null)
            {
                Type element = Serial.ElementType(_type);
                _w.WriteStartArray();
                if (_value != null)
                {
                    foreach (object item in (IList)_value)
                    {
                        WriteValue(_w, item, element, _depth + 1);
                    }
                }
                _w.WriteEndArray();
            }
            else
            {
                WriteObject(_w, _value ?? Serial.Create(_type), _type, _depth);
            }
        }

        private static void WriteReal(Utf8JsonWriter _w, double _value, string _text)
        {
            if (double.IsNaN(_value) || double.IsInfinity(_value))
            {
                _w.WriteNumberValue(0);
            }
            else
            {
                _w.WriteRawValue(_text);
            }
        }

        #endregion

        #region Reading

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object target = Serial.Create(type);
            Read(json, target, type);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException("objectToOverwrite");
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            Read(json, objectToOverwrite, objectToOverwrite.GetType());
        }

        private static void Read(string _json, object _target, Type _type)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(_json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                ReadObject(doc.RootElement, _target, _type, 0);
            }
        }

        private static void ReadObject(JsonElement _element, object _target, Type _type, int _depth)
        {
            if (_depth > MaxDepth)
            {
                return;
            }
            foreach (FieldInfo f in Serial.SerializedFields(_type))
            {
                JsonElement value;
                if (!_element.TryGetProperty(f.Name, out value))
                {
                    continue;
                }
                object current = f.GetValue(_target);
                bool ok;
                object read = ReadValue(value, f.FieldType, current, _depth + 1, out ok);
                if (ok)
                {
                    f.SetValue(_target, read);
                }
            }
        }

        private static object ReadValue(JsonElement _e, Type _type, object _current, int _depth, out bool _ok)
        {
            _ok = true;
            JsonValueKind kind = _e.ValueKind;
            if (_type == typeof(string))
            {
                if (kind == JsonValueKind.String) return _e.GetString();
                if (kind == JsonValueKind.Number || kind == JsonValueKind.True || kind == JsonValueKind.False) return _e.GetRawText();
                if (kind == JsonValueKind.Null) return "";
            }
            else if (_type == typeof(bool))
            {
                if (kind == JsonValueKind.True || kind == JsonValueKind.False) return _e.GetBoolean();
                if (kind == JsonValueKind.Number) return _e.GetDouble() != 0;
            }
            else if (_type.IsEnum)
            {
                long number;
                if (kind == JsonValueKind.Number && _e.TryGetInt64(out number)) return Enum.ToObject(_type, number);
                object parsed;
                if (kind == JsonValueKind.String && Enum.TryParse(_type, _e.GetString(), true, out parsed)) return parsed;
            }
            else if (_type.IsPrimitive)
            {
                string text = kind == JsonValueKind.Number ? _e.GetRawText() : kind == JsonValueKind.String ? _e.GetString() : null;
                if (text != null)
                {
                    try
                    {
                        if (_type == typeof(float) || _type == typeof(double))
                        {
                            return Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), _type, CultureInfo.InvariantCulture);
                        }
                        decimal whole = decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                        return Convert.ChangeType(decimal.Truncate(whole), _type, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (typeof(Object).IsAssignableFrom(_type))
            {
                // References to engine objects cannot be rebuilt from an id: left as they are.
            }
            else if (Serial.ElementType(_type) != null)
            {
                Type element = Serial.ElementType(_type);
                if (kind == JsonValueKind.Null)
                {
                    return Serial.NewList(_type, element, 0);
                }
                if (kind == JsonValueKind.Array)
                {
                    int count = _e.GetArrayLength();
                    IList list = Serial.NewList(_type, element, count);
                    int i = 0;
                    foreach (JsonElement item in _e.EnumerateArray())
                    {
                        bool itemOk;
                        object value = ReadValue(item, element, null, _depth + 1, out itemOk);
                        if (!itemOk)
                        {
                            value = element.IsValueType ? Activator.CreateInstance(element) : null;
                        }
                        if (_type.IsArray)
                        {
                            list[i++] = value;
                        }
                        else
                        {
                            list.Add(value);
                        }
                    }
                    return list;
                }
            }
            else if (Serial.IsPlain(_type))
            {
                if (kind == JsonValueKind.Object)
                {
                    object target = _current ?? Serial.Create(_type);
                    ReadObject(_e, target, _type, _depth);
                    return target;
                }
                if (kind == JsonValueKind.Null)
                {
                    return _current ?? Serial.Create(_type);
                }
            }
            _ok = false;
            return _current;
        }

        #endregion
    }
}

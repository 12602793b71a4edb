// Stand-in for Prime31's Json (Prime31.Json): encode objects to JSON text, decode JSON text to
// Dictionary<string,object> / List<object> / string / long / double / bool / null, and fill typed
// objects from decoded dictionaries by public field and property name. Parsing and writing are
// handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Prime31
{
    public static class Json
    {
        /// <summary>The decoded value, or null when the text is not valid JSON.</summary>
        public static object decode(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                    return ToObject(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes null, strings, numbers, bools, enums (as numbers), dictionaries (as objects),
        /// lists and arrays (a byte[] too, as an array of numbers), and any other object as an
        /// object of its public fields and readable properties.
        /// </summary>
        public static string encode(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    Write(writer, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>A T filled from a decoded dictionary, key by member name; null when obj is none.</summary>
        public static T decodeObject<T>(object jsonObject)
        {
            return (T)ConvertTo(jsonObject, typeof(T));
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                        dict[property.Name] = ToObject(property.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                        list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (element.TryGetInt64(out l))
                        return l;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            switch (value)
            {
                case string s: writer.WriteStringValue(s); return;
                case char c: writer.WriteStringValue(c.ToString()); return;
                case bool b: writer.WriteBooleanValue(b); return;
                case float f: writer.WriteNumberValue(f); return;
                case double d: writer.WriteNumberValue(d); return;
                case decimal m: writer.WriteNumberValue(m); return;
                case ulong ul: writer.WriteNumberValue(ul); return;
                case Enum e: writer.WriteNumberValue(Convert.ToInt64(e, CultureInfo.InvariantCulture)); return;
            }

            if (value.GetType().IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                return;
            }

            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in dictionary)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
                return;
            }

            IEnumerable enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                writer.WriteStartArray();
                foreach (object item in enumerable)
                    Write(writer, item);
                writer.WriteEndArray();
                return;
            }

            writer.WriteStartObject();
            Type type = value.GetType();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                writer.WritePropertyName(field.Name);
                Write(writer, field.GetValue(value));
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                writer.WritePropertyName(property.Name);
                Write(writer, property.GetValue(value, null));
            }
            writer.WriteEndObject();
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;

            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                type = underlying;

            if (type.IsInstanceOfType(value) && !(value is IList) && !(value is IDictionary))
                return value;
            if (type == typeof(object))
                return value;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type.IsEnum)
            {
                string name = value as string;
                if (name != null)
                    return Enum.Parse(type, name, true);
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            IList list = value as IList;
            if (list != null)
            {
                if (type.IsArray)
                {
                    Type elementType = type.GetElementType();
                    Array array = Array.CreateInstance(elementType, list.Count);
                    for (int i = 0; i < list.Count; i++)
                        array.SetValue(ConvertTo(list[i], elementType), i);
                    return array;
                }
                Type itemType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    result.Add(ConvertTo(item, itemType));
                return result;
            }

            IDictionary<string, object> dict = value as IDictionary<string, object>;
            if (dict != null)
            {
                if (typeof(IDictionary).IsAssignableFrom(type))
                {
                    Type valueType = type.IsGenericType ? type.GetGenericArguments()[1] : typeof(object);
                    IDictionary result = (IDictionary)Activator.CreateInstance(type);
                    foreach (KeyValuePair<string, object> pair in dict)
                        result[pair.Key] = ConvertTo(pair.Value, valueType);
                    return result;
                }

                object obj = Activator.CreateInstance(type);
                foreach (KeyValuePair<string, object> pair in dict)
                {
                    FieldInfo field = type.GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                    if (field != null)
                    {
                        field.SetValue(obj, ConvertTo(pair.Value, field.FieldType));
                        continue;
                    }
                    PropertyInfo property = type.GetProperty(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                    if (property != null && property.CanWrite)
                        property.SetValue(obj, ConvertTo(pair.Value, property.PropertyType), null);
                }
                return obj;
            }

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

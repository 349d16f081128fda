// Stand-in for Unity's UnityEngine.JsonUtility (engine not in the project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine {

	/// JSON of the fields Unity serializes: public or [SerializeField] instance fields (not [NonSerialized]),
	/// of primitive, string, enum (as its number), [Serializable] class or struct, List<T> and T[] types.
	/// Reading, an asset reference given as a name is a blank placeholder of its type with that name.
	public static class JsonUtility {
		const int kMaxDepth = 10;

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint) {
			if (obj == null) return "";
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) {
				WriteObject(w, obj, obj.GetType(), 0);
			}
			return System.Text.Encoding.UTF8.GetString(ms.ToArray());
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type) {
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object obj = Activator.CreateInstance(type, true);
			using (var doc = Parse(json)) ReadInto(obj, doc.RootElement, 0);
			return obj;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite) {
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
			using (var doc = Parse(json)) ReadInto(objectToOverwrite, doc.RootElement, 0);
		}

		static JsonDocument Parse(string json) {
			try {
				return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			} catch (JsonException e) {
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
		}

		/// The serialized fields of a type, base class fields first.
		internal static List<FieldInfo> Fields(Type type) {
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) chain.Insert(0, t);
			var list = new List<FieldInfo>();
			foreach (var t in chain)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) list.Add(f);
			return list;
		}
		/// Does Unity serialize this field?
		internal static bool IsSerialized(FieldInfo f) {
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType, true);
		}

		static bool Serializable(Type t, bool allowCollection) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return Serializable(t.GetElementType(), false);
			if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], false);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth) {
			w.WriteStartObject();
			if (obj == null && depth <= kMaxDepth) try { obj = Activator.CreateInstance(type, true); } catch (MissingMethodException) { }
			if (obj != null && depth <= kMaxDepth)
				foreach (var f in Fields(type)) {
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
				}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth) {
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(float) || t == typeof(double)) w.WriteRawValue(Number(Convert.ToDouble(v), t == typeof(float) ? (float)v : 0, t == typeof(float)));
			else if (t == typeof(char)) w.WriteNumberValue((int)(char)v);
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
			else if (typeof(Object).IsAssignableFrom(t)) {
				w.WriteStartObject();
				w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
				w.WriteEndObject();
			} else if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var e in (IEnumerable)v) WriteValue(w, e, et, depth);
				w.WriteEndArray();
			} else WriteObject(w, v, t, depth);
		}

		static string Number(double d, float f, bool isFloat) {
			if (double.IsNaN(d) || double.IsInfinity(d)) return "0";
			string s = isFloat ? f.ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
			return s.Contains('.') || s.Contains('E') ? s : s + ".0";
		}

		static void ReadInto(object obj, JsonElement e, int depth) {
			if (e.ValueKind != JsonValueKind.Object || depth > kMaxDepth) return;
			foreach (var f in Fields(obj.GetType())) {
				if (!TryProperty(e, f, out var v)) continue;
				object old = f.GetValue(obj);
				if (TryRead(v, f.FieldType, old, depth + 1, out var value)) f.SetValue(obj, value);
			}
		}

		static bool TryProperty(JsonElement e, FieldInfo f, out JsonElement v) {
			if (e.TryGetProperty(f.Name, out v)) return true;
			foreach (Serialization.FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(Serialization.FormerlySerializedAsAttribute), false))
				if (e.TryGetProperty(a.oldName, out v)) return true;
			return false;
		}

		static bool TryRead(JsonElement v, Type t, object old, int depth, out object value) {
			value = null;
			try {
				if (t == typeof(string)) {
					value = v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? "" : v.GetRawText();
					return true;
				}
				if (t == typeof(bool)) {
					if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) value = v.GetBoolean();
					else if (v.ValueKind == JsonValueKind.Number) value = v.GetDouble() != 0;
					else return false;
					return true;
				}
				if (t.IsEnum) {
					// A string holding an enum name is parsed here, ignoring case, whereas Unity's
					// JsonUtility reads enum fields only from numbers.
					if (v.ValueKind == JsonValueKind.Number) value = Enum.ToObject(t, v.GetInt64());
					else if (v.ValueKind == JsonValueKind.String) value = Enum.Parse(t, v.GetString(), true);
					else return false;
					return true;
				}
				if (t.IsPrimitive) {
					double d;
					if (v.ValueKind == JsonValueKind.Number) d = v.GetDouble();
					else if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { }
					else return false;
					value = t == typeof(char) ? (object)(char)(int)d : t == typeof(float) || t == typeof(double) ? Convert.ChangeType(d, t, CultureInfo.InvariantCulture) : Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture);
					return true;
				}
				// An asset reference written as the asset's name (the content's JSON) is a blank placeholder of the field's type, so named.
				if (typeof(Object).IsAssignableFrom(t)) {
					if (v.ValueKind != JsonValueKind.String) return false;
					value = AssetBundle.Placeholder(t, v.GetString());
					return value != null;
				}
				if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
					if (v.ValueKind != JsonValueKind.Array) return false;
					Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					var items = new List<object>();
					foreach (var item in v.EnumerateArray()) items.Add(TryRead(item, et, null, depth, out var x) ? x : Default(et));
					if (t.IsArray) {
						var a = Array.CreateInstance(et, items.Count);
						for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
						value = a;
					} else {
						var l = (IList)Activator.CreateInstance(t);
						foreach (var x in items) l.Add(x);
						value = l;
					}
					return true;
				}
				if (v.ValueKind != JsonValueKind.Object) return false;
				// As the engine's serializer, a class without a parameterless constructor is made without one.
				value = old ?? (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t));
				ReadInto(value, v, depth);
				return true;
			} catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidOperationException || ex is ArgumentException) {
				return false;
			}
		}

		static object Default(Type t) {
			if (t == typeof(string)) return "";
			if (t.IsValueType) return Activator.CreateInstance(t);
			return typeof(Object).IsAssignableFrom(t) ? null : Activator.CreateInstance(t, true);
		}
	}
}

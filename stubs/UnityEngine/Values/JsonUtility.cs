// Stand-in for UnityEngine.JsonUtility: Unity's JSON over public and [SerializeField] fields, by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			// An engine object other than a MonoBehaviour or ScriptableObject is written here like
			// any other object; Unity's ToJson throws an ArgumentException for such engine types.
			Type type = obj.GetType();
			if (IsLeaf(type) || IsSequence(type)) return "{}";
			using (MemoryStream stream = new MemoryStream())
			{
				JsonWriterOptions options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
					WriteObject(writer, obj, type, 0);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (type == null) throw new ArgumentNullException("type");
			// Only UnityEngine.Object types are refused here; Unity throws this same
			// ArgumentException for an abstract type too, which this stub instead passes on to
			// Create.
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object target = Create(type);
			using (JsonDocument doc = Parse(json))
				Populate(doc.RootElement, target, type, 0);
			return target;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
			// Any object is overwritten here, engine objects included; Unity throws an
			// ArgumentException for an engine object that is neither a MonoBehaviour nor a
			// ScriptableObject when this runs outside the Editor.
			using (JsonDocument doc = Parse(json))
				Populate(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
		}

		static JsonDocument Parse(string json)
		{
			try { return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
		}

		// ---- which fields and types Unity serializes ----

		static bool IsLeaf(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string); }
		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool IsSequence(Type t) { return t.IsArray || IsList(t); }
		static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }
		static bool IsMarkedSerializable(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

		static bool CanSerialize(Type t)
		{
			if (IsLeaf(t)) return true;
			if (t.IsArray && t.GetArrayRank() != 1) return false;
			if (IsSequence(t)) { Type e = ElementType(t); return !IsSequence(e) && CanSerialize(e); }
			if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
			return IsMarkedSerializable(t);
		}

		// Public or [SerializeField] instance fields, base classes first; engine classes that are not
		// [Serializable] (Object, Component, MonoBehaviour, ...) contribute none of theirs.
		static List<FieldInfo> Fields(Type type)
		{
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
			List<FieldInfo> fields = new List<FieldInfo>();
			Assembly engine = typeof(JsonUtility).Assembly;
			foreach (Type t in chain)
			{
				bool engineType = t.Assembly == engine;
				if (engineType && !IsMarkedSerializable(t)) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
					if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (CanSerialize(f.FieldType)) fields.Add(f);
				}
			}
			return fields;
		}

		static object Create(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		// ---- writing ----

		static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
		{
			ISerializationCallbackReceiver receiver = obj as ISerializationCallbackReceiver;
			if (receiver != null) receiver.OnBeforeSerialize();
			w.WriteStartObject();
			foreach (FieldInfo f in Fields(type))
			{
				if (depth >= MaxDepth && !IsLeaf(f.FieldType) && !IsSequence(f.FieldType)) continue;
				w.WritePropertyName(f.Name);
				WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1);
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t == typeof(float)) WriteReal(w, (float)v);
			else if (t == typeof(double)) WriteReal(w, (double)v);
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t == typeof(char)) w.WriteNumberValue((int)(char)v);
			else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
			else if (IsSequence(t))
			{
				Type e = ElementType(t);
				w.WriteStartArray();
				if (v != null)
					foreach (object item in (IEnumerable)v)
						if (depth < MaxDepth || IsLeaf(e)) WriteValue(w, e, item, depth);
				w.WriteEndArray();
			}
			else WriteObject(w, v ?? Create(t), t, depth);
		}

		static void WriteReal(Utf8JsonWriter w, double d)
		{
			if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteRawValue(double.IsNaN(d) ? "NaN" : d > 0 ? "Infinity" : "-Infinity", true);
			else w.WriteNumberValue(d);
		}

		static void WriteReal(Utf8JsonWriter w, float f)
		{
			if (float.IsNaN(f) || float.IsInfinity(f)) WriteReal(w, (double)f);
			else w.WriteNumberValue(f);
		}

		// ---- reading: fields absent from the JSON, or of another kind, keep their value ----

		static void Populate(JsonElement element, object target, Type type, int depth)
		{
			if (element.ValueKind != JsonValueKind.Object) return;
			foreach (FieldInfo f in Fields(type))
			{
				JsonElement value;
				if (!element.TryGetProperty(f.Name, out value)) continue;
				f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target), depth + 1));
			}
			ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
			if (receiver != null) receiver.OnAfterDeserialize();
		}

		static object ReadValue(JsonElement el, Type t, object existing, int depth)
		{
			try
			{
				if (t == typeof(string)) return el.ValueKind == JsonValueKind.String ? el.GetString() : existing;
				if (t == typeof(bool))
				{
					if (el.ValueKind == JsonValueKind.True || el.ValueKind == JsonValueKind.False) return el.GetBoolean();
					if (el.ValueKind == JsonValueKind.Number) return el.GetDouble() != 0;
					return existing;
				}
				if (IsLeaf(t))
				{
					if (el.ValueKind != JsonValueKind.Number) return existing;
					if (t == typeof(float)) return (float)el.GetDouble();
					if (t == typeof(double)) return el.GetDouble();
					if (t == typeof(ulong)) { ulong u; return el.TryGetUInt64(out u) ? u : (ulong)el.GetDouble(); }
					long l;
					if (!el.TryGetInt64(out l)) l = (long)el.GetDouble();
					if (t.IsEnum) return Enum.ToObject(t, l);
					if (t == typeof(char)) return (char)l;
					return Convert.ChangeType(l, t);
				}
				if (IsSequence(t))
				{
					if (el.ValueKind != JsonValueKind.Array) return existing;
					Type e = ElementType(t);
					IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
					foreach (JsonElement item in el.EnumerateArray())
						items.Add(ReadValue(item, e, IsLeaf(e) ? Activator.CreateInstance(e) : null, depth));
					if (!t.IsArray) return items;
					Array array = Array.CreateInstance(e, items.Count);
					items.CopyTo(array, 0);
					return array;
				}
				if (el.ValueKind != JsonValueKind.Object || depth > MaxDepth) return existing ?? Create(t);
				object target = existing ?? Create(t);
				Populate(el, target, t, depth);
				return target;
			}
			catch (Exception ex) when (ex is OverflowException || ex is FormatException || ex is InvalidCastException)
			{
				return existing;
			}
		}
	}
}

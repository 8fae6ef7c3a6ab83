// Stand-in for the SimpleJSON plugin (JSON, JSONNode, JSONClass), parsing with System.Text.Json.
using System;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON {
	public static class JSON {
		public static JSONNode Parse(string aJSON) {
			using (JsonDocument doc = JsonDocument.Parse(aJSON, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip })) {
				return JSONNode.Wrap(doc.RootElement.Clone());
			}
		}
	}

	// A node wraps one JSON value; a missing key or index gives an empty node that equals null.
	public class JSONNode {
		internal JsonElement value;	// ValueKind Undefined for a missing node

		internal JSONNode(JsonElement value) { this.value = value; }

		internal static JSONNode Wrap(JsonElement e) {
			return e.ValueKind == JsonValueKind.Object ? new JSONClass(e) : new JSONNode(e);
		}

		static readonly JSONNode missing = new JSONNode(default(JsonElement));
		internal bool IsMissing { get { return value.ValueKind == JsonValueKind.Undefined; } }

		public JSONNode this[int aIndex] {
			get {
				if (value.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < value.GetArrayLength()) return Wrap(value[aIndex]);
				return missing;
			}
		}

		public JSONNode this[string aKey] {
			get {
				JsonElement e;
				if (value.ValueKind == JsonValueKind.Object && value.TryGetProperty(aKey, out e)) return Wrap(e);
				return missing;
			}
		}

		public int Count {
			get {
				if (value.ValueKind == JsonValueKind.Array) return value.GetArrayLength();
				if (value.ValueKind == JsonValueKind.Object) { int n = 0; foreach (JsonProperty p in value.EnumerateObject()) n++; return n; }
				return 0;
			}
		}

		// The value as a number: a JSON number, or a JSON string holding one; NaN otherwise.
		double Number() {
			double d;
			if (value.ValueKind == JsonValueKind.Number) return value.GetDouble();
			if (value.ValueKind == JsonValueKind.String && double.TryParse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
			if (value.ValueKind == JsonValueKind.True) return 1;
			return double.NaN;
		}

		public int AsInt {
			get { double d = Number(); return double.IsNaN(d) ? 0 : (int)d; }
		}

		public float AsFloat {
			get { double d = Number(); return double.IsNaN(d) ? 0f : (float)d; }
		}

		public bool AsBool {
			get {
				bool b;
				if (value.ValueKind == JsonValueKind.True) return true;
				if (value.ValueKind == JsonValueKind.String && bool.TryParse(value.GetString(), out b)) return b;
				double d = Number();
				return !double.IsNaN(d) && d != 0;
			}
		}

		// The object itself; a new empty object for a missing node; null for a plain value or an array.
		public JSONClass AsObject {
			get {
				if (IsMissing) return new JSONClass(JSONClass.Empty);
				return this as JSONClass;
			}
		}

		public static bool operator ==(JSONNode a, object b) {
			if (b == null && (object)a != null && a.IsMissing) return true;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) {
			return !(a == b);
		}
	}

	public class JSONClass : JSONNode {
		internal static readonly JsonElement Empty = JsonDocument.Parse("{}").RootElement.Clone();

		internal JSONClass(JsonElement value) : base(value) {}
	}
}

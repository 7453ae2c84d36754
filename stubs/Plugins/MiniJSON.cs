// Stand-in for MiniJSON: Serialize and Deserialize, handing on to System.Text.Json. Objects come
// back as Dictionary<string, object>, arrays as List<object>, numbers as long or double.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize (string json)
		{
			if (json == null) return null;
			try {
				using (JsonDocument d = JsonDocument.Parse (json)) return Valor (d.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object Valor (JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> o = new Dictionary<string, object> ();
				foreach (JsonProperty p in e.EnumerateObject ()) o [p.Name] = Valor (p.Value);
				return o;
			case JsonValueKind.Array:
				List<object> l = new List<object> ();
				foreach (JsonElement x in e.EnumerateArray ()) l.Add (Valor (x));
				return l;
			case JsonValueKind.String: return e.GetString ();
			case JsonValueKind.Number:
				long n;
				return e.TryGetInt64 (out n) ? (object)n : e.GetDouble ();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}

		public static string Serialize (object o) { return JsonSerializer.Serialize (Normalizar (o)); }

		static object Normalizar (object o)
		{
			if (o is IDictionary) {
				Dictionary<string, object> d = new Dictionary<string, object> ();
				foreach (DictionaryEntry e in (IDictionary)o) d [e.Key.ToString ()] = Normalizar (e.Value);
				return d;
			}
			if (o is IList) {
				List<object> l = new List<object> ();
				foreach (object x in (IList)o) l.Add (Normalizar (x));
				return l;
			}
			if (o is float || o is double) return System.Convert.ToDouble (o);
			if (o is char) return o.ToString ();
			// Other types go to System.Text.Json as they are, so an object is written with its
			// public properties, unlike MiniJSON, which writes the value's ToString() as a JSON
			// string.
			return o;
		}
	}
}

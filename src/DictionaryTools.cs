/*
 * Merge returns a new dictionary with every pair of a, then those of b, whose values win on shared
 * keys; b may be null but a may not.
 */
using System.Collections.Generic;

public class DictionaryTools {

	public static Dictionary<string, string> Merge(Dictionary<string, string> a, Dictionary<string, string> b) {
		Dictionary<string, string> c = new Dictionary<string, string>();
		foreach (var kvp in a) {
			c.Add(kvp.Key, kvp.Value);
		}
		if(b != null) {
			foreach (var kvp in b) {
				if(!c.ContainsKey(kvp.Key)) {
					c.Add(kvp.Key, kvp.Value);
				} else {
					c[kvp.Key] = kvp.Value;
				}
			}
		}
		
		return c;
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// Parses "key=value;key=value" text. Keys are trimmed and lowercased with the invariant culture,
/// values are kept as written, and repeated keys keep every occurrence in order. For example, "A =
/// 1; b=x=y;a=2" gives ("a"," 1"), ("b","x=y"), ("a","2"), and GetValue("a") returns "1".
/// </summary>
internal sealed class KeyValueParser {

	internal readonly string Source;
	private List<KeyValuePair<string, string>> pairs;
	private Dictionary<string, List<KeyValuePair<string, string>>> pairsByKey;
	internal KeyValueParser() : this(null) {
	}
	internal KeyValueParser(string a) {
		Source = a;
		pairs = new List<KeyValuePair<string, string>>();
		pairsByKey = new Dictionary<string, List<KeyValuePair<string, string>>>();
		Parse(a);
	}
	internal static string GetValueFrom(string a, string e) {
		KeyValueParser parser = new KeyValueParser(a);
		return parser.GetValue(e);
	}
	/// <summary>
	/// null returns the live list of all pairs. An unknown key returns a new empty list. Keys are
	/// stored lowercase but lookups are not lowered, so "A" finds nothing.
	/// </summary>
	internal List<KeyValuePair<string, string>> GetPairs(string a) {
		if (a == null) {
			return pairs;
		}
		if (!pairsByKey.ContainsKey(a)) {
			return new List<KeyValuePair<string, string>>();
		}
		return pairsByKey[a];
	}
	internal string GetValue(string a) {
		if (a == null) {
			throw new ArgumentNullException();
		}
		List<KeyValuePair<string, string>> e = GetPairs(a);
		if (e.Count == 0) {
			return string.Empty;
		}
		// Only the first occurrence counts, and only the value returned here is trimmed.
		return e[0].Value.Trim();
	}
	private void Parse(string a) {
		pairs.Clear();
		pairsByKey.Clear();
		if (a == null) {
			return;
		}
		foreach (string segment in a.Split(new[] { ';' })) {
			// A segment without '=' becomes a key with an empty value. A whitespace-only segment
			// becomes the empty key.
			if (segment.Length != 0) {
				string[] parts = segment.Split(new[] { '=' }, 2);
				if (parts.Length != 0) {
					KeyValuePair<string, string> pair = new KeyValuePair<string, string>(
						parts[0].Trim().ToLowerInvariant(), parts.Length < 2 ? string.Empty : parts[1]);
					pairs.Add(pair);
					List<KeyValuePair<string,string>> keyPairs;
					if (!pairsByKey.TryGetValue(pair.Key, out keyPairs)) {
						keyPairs = new List<KeyValuePair<string, string>>();
						pairsByKey.Add(pair.Key, keyPairs);
					}
					keyPairs.Add(pair);
				}
			}
		}
	}
}

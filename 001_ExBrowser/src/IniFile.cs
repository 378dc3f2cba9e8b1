/*
 * Reads a whole INI-style file in the constructor into sections of key/value entries. Section
 * names and keys are upper-cased with the invariant culture, so later lookups ignore case.
 * GetValue applies the same casing and throws for a missing section or key instead of returning a
 * default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

internal sealed class IniFile {
	private Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>();

	public IniFile(string path) {
		if (string.IsNullOrEmpty(path)) {
			throw new ArgumentNullException(ResourceStringLoader.ResolveString(2017509514), ResourceStringLoader.ResolveString(2017509621));
		}
		if (!File.Exists(path)) {
			throw new FileNotFoundException(ResourceStringLoader.ResolveString(2017509599), path);
		}
		Dictionary<string, string> entries = new Dictionary<string, string>();
		string sectionName = string.Empty;
		foreach (string line in File.ReadAllLines(path)) {
			if (string.IsNullOrEmpty(line.Trim()) || line.StartsWith(ResourceStringLoader.ResolveString(2017462347), StringComparison.OrdinalIgnoreCase)) {
				continue;
			}
			if (line.StartsWith(ResourceStringLoader.ResolveString(2017462220), StringComparison.OrdinalIgnoreCase) && line.EndsWith(ResourceStringLoader.ResolveString(2017463815), StringComparison.OrdinalIgnoreCase)) {
				// A section is stored only when the next header arrives. Entries before the first
				// header sit under the empty name, which is not stored here, so they are dropped.
				if (!string.IsNullOrEmpty(sectionName)) {
					_sections.Add(sectionName, entries);
				}
				sectionName = line.Substring(1, line.Length - 2).ToUpperInvariant();
				entries = new Dictionary<string, string>();
			} else {
				// Splits at the first '=' only: url=a=b gives key URL and value a=b. A line with
				// no '=' becomes a key with an empty value, and nothing is trimmed.
				string[] parts = line.Split(new char[] { '=' }, 2);
				string key = parts[0].ToUpperInvariant();
				string value = string.Empty;
				if (parts.Length > 1) {
					value = parts[1];
				}
				// Dictionary.Add throws ArgumentException for a repeated key in one section, and
				// also for a repeated section name when the section is stored.
				entries.Add(key, value);
			}
		}
		// With no header at all, every entry lands under the empty section name.
		_sections.Add(sectionName, entries);
	}

	public ReadOnlyCollection<string> GetSectionNames() {
		return new ReadOnlyCollection<string>(new List<string>(_sections.Keys));
	}

	public string GetValue(string section, string key) {
		if (string.IsNullOrEmpty(section)) {
			throw new ArgumentNullException(ResourceStringLoader.ResolveString(2017511224), ResourceStringLoader.ResolveString(2017511203));
		}
		string sectionKey = section.ToUpperInvariant();
		if (string.IsNullOrEmpty(key)) {
			throw new ArgumentNullException(ResourceStringLoader.ResolveString(2017511182), ResourceStringLoader.ResolveString(2017511289));
		}
		string entryKey = key.ToUpperInvariant();
		if (!_sections.ContainsKey(sectionKey)) {
			throw new ArgumentException(ResourceStringLoader.ResolveString(2017511234) + section, ResourceStringLoader.ResolveString(2017511329));
		}
		Dictionary<string, string> entries = _sections[sectionKey];
		if (!entries.ContainsKey(entryKey)) {
			throw new ArgumentException(ResourceStringLoader.ResolveString(2017511340) + key, ResourceStringLoader.ResolveString(2017511305));
		}
		return entries[entryKey];
	}
}

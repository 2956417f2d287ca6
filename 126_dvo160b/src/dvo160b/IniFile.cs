namespace dvo160b {
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// The daemon's INI file: [section] lines, then key=value lines; lines starting with ';' or '#'
	/// are comments. Section and key names are matched case aside.
	/// </summary>
	internal sealed class IniFile
	{
		private Dictionary<string, TypedList<string>> keys = new Dictionary<string, TypedList<string>>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Reads the file; lines before the first section are ignored.
		/// </summary>
		internal static IniFile Load(string fileName)
		{
			IniFile ini = new IniFile();
			string section = null;
			foreach (string rawLine in File.ReadAllLines(fileName))
			{
				string line = rawLine.Trim();
				if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
				{
					continue;
				}
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					section = line.Substring(1, line.Length - 2).Trim();
					if (!ini.keys.ContainsKey(section))
					{
						ini.keys[section] = new TypedList<string>();
					}
					continue;
				}
				int equals = line.IndexOf('=');
				if (section == null || equals <= 0)
				{
					continue;
				}
				string key = line.Substring(0, equals).Trim();
				if (!ini.values.ContainsKey(section + "\n" + key))
				{
					ini.keys[section].Add(key);
				}
				ini.values[section + "\n" + key] = line.Substring(equals + 1).Trim();
			}
			return ini;
		}

		/// <summary>
		/// Returns whether the file has the section.
		/// </summary>
		internal bool HasSection(string section)
		{
			return keys.ContainsKey(section);
		}

		/// <summary>
		/// Returns the value of a key of a section, or null when it is not set.
		/// </summary>
		internal string GetValue(string section, string key)
		{
			string value;
			return values.TryGetValue(section + "\n" + key, out value) ? value : null;
		}

		/// <summary>
		/// Returns the keys of a section in file order, or null when there is no such section.
		/// </summary>
		internal TypedList<string> GetKeys(string section)
		{
			TypedList<string> sectionKeys;
			return keys.TryGetValue(section, out sectionKeys) ? sectionKeys : null;
		}
	}

}

/*
 * Holds a titled list of input definitions. Each definition has a name, comma-separated allowed
 * values, a default, a description and a required flag. LoadFromXml builds one from the first
 * rsb:info element with a non-empty title, reading the XML from its title argument. An input named
 * SchemaDirectory gets a default under an install path read from the registry. Indexed getters
 * return null, or false for IsRequired, for an index outside the list.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Microsoft.Win32;

namespace QueryEngine {
	internal class InputSchema {
		private String title;
		List<InputEntry> inputs = new List<InputEntry>();

		public InputSchema(String title) {
			this.title = title;
		}

		private struct InputEntry {
			public string Name;
			public string Values;
			public string DefaultValue;
			public string Description;
			public bool Required;
		}

		/// <summary>
		/// Puts a space before every uppercase letter and trims the ends: "ServerName" becomes
		/// "Server Name" and "URL" becomes "U R L"; null or empty input gives null.
		/// </summary>
		public static string SplitWords(String text) {
			if (!string.IsNullOrEmpty(text)) {
				StringBuilder stringBuilder = new StringBuilder();
				foreach (char c in text) {
					if (char.IsUpper(c)) {
						stringBuilder.Append(" ");
					}
					stringBuilder.Append(c);
				}
				return stringBuilder.ToString().Trim(new char[] { ' ' });
			}
			return null;
		}
	

	public static InputSchema LoadFromXml(string productKey, string title, string info) {
		XmlReader xmlReader = XmlReader.Create(new StringReader(title));
		while (xmlReader.Read()) {
			// rsb:info elements without a title are skipped and scanning goes on; the first one
			// with a title ends the search, and no match returns null.
			if (xmlReader.NodeType == XmlNodeType.Element && string.Equals("rsb:info", xmlReader.Name, StringComparison.InvariantCultureIgnoreCase)) {
				string text = null;
				while (xmlReader.MoveToNextAttribute()) {
					if (xmlReader.Name.Equals("title", StringComparison.InvariantCultureIgnoreCase)) {
						text = xmlReader.Value;
						break;
					}
				}
				// Moves back from the attributes to the element, so ReadToDescendant searches
				// beneath it.
				xmlReader.MoveToElement();
				if (!string.IsNullOrEmpty(text)) {
					InputSchema newConnectionFormatAttribute = new InputSchema(text);
					if (xmlReader.ReadToDescendant("input")) {
						do {
							string value = null;
							string value2 = null;
							string value3 = null;
							string value4 = null;
							string value5 = null;
							while (xmlReader.MoveToNextAttribute()) {
								if (xmlReader.Name.Equals("name", StringComparison.InvariantCultureIgnoreCase)) {
									value = xmlReader.Value;
								}
								else if (xmlReader.Name.Equals("default", StringComparison.InvariantCultureIgnoreCase)) {
									value2 = xmlReader.Value;
								}
								else if (xmlReader.Name.Equals("values", StringComparison.InvariantCultureIgnoreCase)) {
									value3 = xmlReader.Value;
								}
								else if (xmlReader.Name.Equals("desc", StringComparison.InvariantCultureIgnoreCase)) {
									value5 = xmlReader.Value;
								}
								else if (xmlReader.Name.Equals("required", StringComparison.InvariantCultureIgnoreCase)) {
									value4 = xmlReader.Value;
								}
							}
							// The install path is the default value of HKLM\Software\<productKey>,
							// with the Wow6432Node view as fallback. With path C:\App and info
							// Sales the default becomes C:\App\db\Sales, and without info
							// C:\App\db. With no key or value the XML default stays.
							if (string.Equals(value, "SchemaDirectory", StringComparison.InvariantCultureIgnoreCase)) {
								RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\" + productKey);
								if (registryKey == null) {
									registryKey = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\" + productKey);
								}
								if (registryKey != null) {
									string path = registryKey.GetValue(null) as string;
									if (!string.IsNullOrEmpty(path)) {
										if (!string.IsNullOrEmpty(info)) {
											value2 = string.Format("{0}\\db\\{1}", path, info);
										}
										else {
											value2 = string.Format("{0}\\db", path);
										}
									}
								}
							}
							xmlReader.MoveToElement();
							// required counts as true only for the text "true" in any case, so a
							// missing attribute gives false.
							newConnectionFormatAttribute.AddInput(value, value3, value2, value5, string.Equals("true", value4, StringComparison.InvariantCultureIgnoreCase));
						}
						while (xmlReader.ReadToNextSibling("input"));
					}
					// A matching element with no input children still yields an empty schema.
					return newConnectionFormatAttribute;
				}
			}
		}
		return null;
	}
		public String Title {
			get {
				return this.title;
			}
		}

		public void AddInput(String name, String values, String defaultValue, String description, bool required) {
			InputEntry attribute;
			attribute.Name = name;
			attribute.Values = values;
			attribute.DefaultValue = defaultValue;
			attribute.Description = description;
			attribute.Required = required;
			inputs.Add(attribute);
		}

		public int Count() {
			return inputs.Count;
		}

		public String GetName(int i) {
			if (-1 >= i || i >= inputs.Count) {
				return null;
			}

			return inputs[i].Name;
		}

		/// <summary>
		/// Splits on commas and trims spaces, so "a, b ,c" gives a, b, c; an entry without values
		/// gives null.
		/// </summary>
		public String[] GetValues(int i) {
			if (-1 >= i || i >= inputs.Count) {
				return null;
			}

			string strValues = inputs[i].Values;
			if (strValues != null) {
				string[] strs = strValues.Split(',');
				List<string> enums = new List<string>();
				foreach (string str in strs) {
					enums.Add(str.Trim(' '));
				}
				return enums.ToArray();
			}
			return null;
		}

		public String GetDefaultValue(int i) {
			if (-1 >= i || i >= inputs.Count) {
				return null;
			}

			return inputs[i].DefaultValue;
		}

		public String GetDescription(int i) {
			if (-1 >= i || i >= inputs.Count) {
				return null;
			}

			return inputs[i].Description;
		}

		public bool IsRequired(int i) {
			if (-1 >= i || i >= inputs.Count) {
				return false;
			}

			return inputs[i].Required;
		}

		public override string ToString() {
			return SplitWords(this.title);
		}
	}
}

/*
 * Reads configuration by key. Keys starting with '_' go to settings.rx; all others are normalized
 * with StringUtil2.Ct and looked up in configElements, returning null when absent. GetNumber falls
 * back to defaultValue on any exception, and SetConfig discards any exception from settings.PP.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Remoting.Messaging;

namespace QueryRewriting
{
	internal class SettingsAccessor : IConfigStore
	{
		private IConnectionHost settings;
		private PropertyDictionary<string, string> configElements;

		public string GetConfig(string key)
		{
			if(key.StartsWith("_")) {
				return settings.rx(key);
			}
			else {
				var normalizedKey = StringUtil2.Ct(key);
				if(configElements.ContainsKey(normalizedKey))
					return configElements.Y(normalizedKey);
				return null;
			}
		}

		public bool GetFlag(string key, bool defaultValue)
		{
			return StringUtil2.uN(GetConfig(key), defaultValue);
		}

		public int GetNumber(string key, int defaultValue)
		{
			try {
				return StringUtil2.uB(GetConfig(key), defaultValue);
			}
			catch(System.Exception) {
				return defaultValue;
			}
		}

		public void SetConfig(string key, string value)
		{
			try {
				settings.PP(key, value);
			}
			catch(System.Exception) {}
		}

		public IConnectionHost GetSettings()
		{
			return settings;
		}

	}
}

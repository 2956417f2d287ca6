/*
 * Each method answers one yes/no question about a connection property key, mostly by matching the
 * key with StringUtil.nk against a name list from DriverConfig. IsIgnoredKey also consults the
 * connection's instance store. IsLogSetting adds the connection's LogSettings array to a fixed
 * list. IsHiddenProperty reads the connection's HideProperties value once and keeps the parsed
 * list in a field.
 */
namespace QueryRewriting
{
	internal class ConnectionPropertyFilter
	{
		private DataConnection connection;
		/// <summary>
		/// Null until IsHiddenProperty first runs, then filled and never rebuilt, so a later change
		/// to HideProperties is not seen by the same filter.
		/// </summary>
		private string[] hiddenProperties;
		public ConnectionPropertyFilter (DataConnection connection)
		{
			this.connection = connection;
		}
		public virtual bool IsIgnoredKey (string key)
		{
			string[] secretKeys = DriverConfig.GetSecretKeys ();
			for (int i = 0; i < secretKeys.Length; i++)
			{
				if (StringUtil.nk (key, secretKeys[i]))
				{
					return true;
				}
			}
			// Reached only when no secret key matched; if the connection has an instance store,
			// its Rn result decides, otherwise the answer is false.
			if (connection.GetInstanceStore () != null)
			{
				return connection.GetInstanceStore ().Rn (key);
			}
			return false;
		}
		public virtual bool IsExternalTokenValue (string key, string value)
		{
			if (StringUtil.uu (value))
			{
				return false;
			}
			if (StringUtil.nk ("OAuthSettingsLocation", key) || StringUtil.nk ("CredentialsLocation", key))
			{
				if (StringUtil.aD (value, "externalToken://", true))
				{
					return true;
				}
			}
			return false;
		}
		public virtual bool IsMaskedKey (string key)
		{
			string[] passwordKeys = DriverConfig.GetPasswordKeys ();
			for (int i = 0; i < passwordKeys.Length; i++)
			{
				if (StringUtil.nk (key, passwordKeys[i]))
				{
					return true;
				}
			}
			return false;
		}
		public virtual bool IsHiddenKey (string key)
		{
			string[] hiddenKeys = DriverConfig.GetHiddenProperties ();
			for (int i = 0; i < hiddenKeys.Length; i++)
			{
				if (StringUtil.nk (key, hiddenKeys[i]))
				{
					return true;
				}
			}
			return false;
		}
		public virtual bool IsHiddenProperty (string key)
		{
			// The HideProperties key itself always counts as hidden, before the cached list is
			// consulted.
			if (StringUtil.nk ("HideProperties", key))
			{
				return true;
			}
			if (hiddenProperties == null)
			{
				string value = connection.GetLocalProperty ("HideProperties");
				if (!StringUtil.uu (value))
				{
					hiddenProperties = StringUtil.FQ (value, ",");
				}
				else
				{
					// An empty array rather than null marks the cache as filled, so the connection
					// is not asked again when the property is absent.
					hiddenProperties = new string[0];
				}
			}
			return StringUtil.ns (hiddenProperties, key) > -1;
		}
		public virtual bool IsRestrictedKey (string key)
		{
			string[] ignoredKeys = DriverConfig.GetIgnoredProperties ();
			for (int i = 0; i < ignoredKeys.Length; i++)
			{
				if (StringUtil.nk (key, ignoredKeys[i]))
				{
					return true;
				}
			}
			return false;
		}
		public virtual bool IsLogSetting (string key)
		{
			// These names count as log settings whatever the configuration; the connection's
			// LogSettings array can only add more.
			if (StringUtil.nk ("Logfile", key) || StringUtil.nk ("LogPrefix", key) || StringUtil.nk ("Verbosity", key) || StringUtil.nk ("schemacacheduration", key) || StringUtil.nk ("HideProperties", key) || StringUtil.nk ("CustomizedLog", key) || StringUtil.nk ("Other", key))
			{
				return true;
			}
			string[] logKeys = connection.GetStringArrayProperty (ConnectionFlag.LogSettings);
			// The null test in the loop condition lets a missing LogSettings array fall through to
			// false.
			for (int i = 0; logKeys != null && i < logKeys.Length; i++)
			{
				if (StringUtil.nk (key, logKeys[i]))
				{
					return true;
				}
			}
			return false;
		}
		public virtual bool IsOtherSetting (string key)
		{
			return StringUtil.nk ("rtk", key) || StringUtil.nk ("oemkey", key);
		}
		public virtual bool IsPrivateKey (string key)
		{
			// Keys whose first character is an underscore are private; for example "_x" gives
			// true, while null and "" give false.
			return key != null && key.Length >= 1 && key[0] == '_';
		}
	}
}

/*
 * Rebuilds a connection string from a key/value table, masking values and dropping keys according
 * to bit flags. The table is either the connection's own values or the pairs parsed from a
 * supplied string. Build collects and optionally sorts the keys, applies the skip flags, and
 * passes each remaining key to AppendValue, which masks the value and writes it. Values under a
 * few keys are themselves parsed and rebuilt by a child masker with the same connection and flags.
 * SetFlags and AddExcludedKey take effect only if called before Build.
 */
using System;
namespace QueryRewriting
{
	internal sealed class ConnectionStringMasker
	{
		private DataConnection connection;
		private LookupTable<string, object> values;
		/// <summary>
		/// Keys added through AddExcludedKey; stays null until the first one is added.
		/// </summary>
		private ValueList<string> extraKeys;
		/// <summary>
		/// Bit 1 sorts keys, 16 and 32 mask values, 256 to 4096 each skip one kind of key, and 8192
		/// drops non-string values.
		/// </summary>
		private int flags;
		public ConnectionStringMasker (DataConnection connection)
		{
			this.connection = connection;
			values = connection.connectionValues;
		}
		public ConnectionStringMasker (DataConnection connection, string connectionString)
		{
			this.connection = connection;
			values = ParseConnectionString (connectionString);
		}
		/// <summary>
		/// Used only by AppendValue for nested strings, so the child inherits the parent's flags.
		/// </summary>
		private ConnectionStringMasker (DataConnection connection, LookupTable<string, object> values, int flags)
		{
			this.connection = connection;
			this.values = values;
			this.flags = flags;
		}
		public void SetFlags (int flags)
		{
			this.flags = flags;
		}
		public void AddExcludedKey (string key)
		{
			if (extraKeys == null)
			{
				extraKeys = new ValueList<string> ();
			}
			extraKeys.Add (key);
		}
		public string Build ()
		{
			ConnectionStringWriter writer = new ConnectionStringWriter ();
			StringList2 keys = new StringList2 ();
			IStreamSource keySource = values.Jn ();
			while (keySource.cb ())
			{
				string name = (string)keySource.cI ();
				keys.Add (name);
			}
			// Without bit 1, keys keep the order in which the table yields them.
			if ((this.flags & 1) > 0)
			{
				keys.Sort ();
			}
			for (int i = 0; i < keys.D (); i++)
			{
				string key = (string)keys.r (i);
				// A key matching an entry here is written at once, whether or not a flag below
				// would skip it.
				if (extraKeys != null)
				{
					Enumerator2<string> enumerator = extraKeys.M ();
					try
					{
						while (enumerator.MoveNext ())
						{
							if (StringUtil.nk (enumerator.Current, key))
							{
								AppendValue (writer, key);
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose ();
						}
					}
				}
				// Each skip flag is independent; a key is dropped as soon as any enabled check
				// matches it.
				if ((this.flags & 256) > 0 && this.connection.GetKeywordRegistry ().IsPrivateKey (key))
				{
					continue;
				}
				if ((this.flags & 512) > 0 && this.connection.GetKeywordRegistry ().IsLogSetting (key))
				{
					continue;
				}
				if ((this.flags & 1024) > 0 && this.connection.GetKeywordRegistry ().IsOtherSetting (key))
				{
					continue;
				}
				if ((this.flags & 2048) > 0 && this.connection.GetKeywordRegistry ().IsHiddenKey (key))
				{
					continue;
				}
				if ((this.flags & 4096) > 0 && this.connection.GetKeywordRegistry ().IsHiddenProperty (key))
				{
					continue;
				}
				AppendValue (writer, key);
			}
			return writer.Build ();
		}
		private void AppendValue (ConnectionStringWriter writer, string key)
		{
			// Compared with case-sensitive string.Equals, unlike the other key comparisons in this
			// class.
			if (key.Equals ("connectionobject"))
			{
				return;
			}
			object value = values.t (key);
			if (value == null)
			{
				return;
			}
			string text;
			if (value is string)
			{
				text = (string)value;
			}
			else
			{
				// A non-string value is either dropped (bit 8192) or written as its hash code, so
				// the object itself never reaches the output.
				if ((this.flags & 8192) > 0)
				{
					return;
				}
				text = string.Concat (value.GetHashCode ());
			}
			// Masking applies only to string values that pass the uu check; hash-code text is
			// never masked.
			if (value is string && !StringUtil.uu ((string)value))
			{
				if ((this.flags & 16) > 0)
				{
					// With bit 16, an ignored key's value is fully replaced; otherwise an
					// external-token value keeps its scheme marker and hides the rest.
					if (this.connection.GetKeywordRegistry ().IsIgnoredKey (key))
					{
						text = "*****";
					}
					else if (this.connection.GetKeywordRegistry ().IsExternalTokenValue (key, text))
					{
						text = "externalToken://*****";
					}
				}
				// Bit 32 is applied after bit 16, so a key matched by both ends as ***** even if
				// it first got the externalToken form.
				if ((this.flags & 32) > 0 && this.connection.GetKeywordRegistry ().IsMaskedKey (key))
				{
					text = "*****";
				}
			}
			// The text, possibly already masked, is parsed as a connection string and rebuilt with
			// the same flags before being written.
			if (StringUtil.nk ("cacheconnection", key) || StringUtil.nk ("other", key) || StringUtil.nk ("profilesettings", key) || StringUtil.nk ("ssoproperties", key))
			{
				text = new ConnectionStringMasker (this.connection, ParseConnectionString (text), this.flags).Build ();
			}
			writer.Append (key, text);
		}
		private LookupTable<string, object> ParseConnectionString (string connectionString)
		{
			LookupTable<string, object> result = new LookupTable<string, object> ();
			// If the parser throws, the pairs read before the failure are kept and the rest are
			// lost.
			try
			{
				ConnectionStringParser parser = new ConnectionStringParser (connectionString);
				PagingToken pair;
				while ((pair = parser.ReadPair ()) != null)
				{
					result.j (pair.token, pair.nextToken);
				}
			}
			catch (System.Exception)
			{
			}
			return result;
		}
	}
}

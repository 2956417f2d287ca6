/*
 * Answers property lookups for a connection. A few reserved names map to computed values; any
 * other name reads the connection option.
 */
using System;
using System.Collections;
namespace DataProvider
{
	internal class PropertyProvider : IQueryHelper
	{
		internal ConnectionContext connection;
		public PropertyProvider(ConnectionContext owner)
		{
			connection = owner;
		}

		/// <summary>
		/// Returns a one-element list holding the value, or null when no value was found.
		/// </summary>
		public ArrayList GetValues(string name)
		{
			string value = null;
			if (name.Equals("_hashcode"))
			{
				value = connection.GetInstanceId();
			}
			else if (StringSlicer.I(name, "connectionobject"))
			{
				value = connection.GetSqlState();
			}
			else if (name.Equals("_defaultlocation"))
			{
				value = connection.GetConnectionOption("Location");
				// An empty Location falls back to a value derived from GetServerVersion2. If that
				// throws, the value stays null and the method returns null.
				if (value == null || value.Length <= 0)
				{
					try
					{
						value = new PathSeparators(connection.GetServerVersion2()).d();
					}
					catch (Exception)
					{
					}
				}
				else if (value.StartsWith("file://"))
				{
					value = StringUtil.x(value);
				}
			}
			else
			{
				value = connection.GetConnectionOption(name);
			}

			if (value == null)
			{
				return null;
			}

			TypeMappingList values = new TypeMappingList();
			values.Add((object)value);
			return values;
		}

		public string SetProperty(string name, string value)
		{
			// Only names starting with "_" are stored, except "_hashcode". Returning null signals
			// that nothing was stored.
			if (name.StartsWith("_") && !name.Equals("_hashcode"))
			{
				connection.SetConnectionProperty(name, (object)value);
				return value;
			}

			return null;
		}

		public string[] GetPropertyNames()
		{
			RecordList2<string> names = connection.GetWarningMessages();
			// "connectionobject" is added to the names returned by GetWarningMessages.
			names.Add("connectionobject");
			string[] result = names.ToTypedArray(typeof(string));
			return result;
		}

		public string GetConnectionKey()
		{
			return "_connection";
		}
	}
}

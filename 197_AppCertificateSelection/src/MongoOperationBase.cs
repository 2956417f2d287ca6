/*
 * Shared groundwork for MongoDB operations. Initialize builds connectionParams from the context,
 * the '_connection' settings and a catalog name, and stores the context that FindTable uses later.
 * The static helpers work on BSON paths and values. BuildPath and its wrappers turn a
 * '$.'-prefixed path into a key sequence, and GetValueByKeys walks a BsonDocument/BsonArray tree
 * along such keys. NormalizeValue strips ObjectId(...) or ISODate(...) wrappers and quotes from
 * literal values. Subclasses must call Initialize before they read connectionParams or context.
 */
namespace App.CertificateSelection
{
	using System;

	internal class MongoOperationBase
	{
		protected internal void Initialize(ExecutionContext ec)
		{
			context = ec;
			connectionParams = ec.OP();

			// The parameters go through MongoHelper.W first and then receive the '_connection'
			// settings, so ApplyConnectionSettings works on whatever W produced.
			MongoHelper.W(ec.Oi(),connectionParams, false);
			MongoConnectionSettings.ApplyConnectionSettings(ec,connectionParams);

			// mongodbcatalog is set only when GetDBName finds a name.
			string dbName = GetDBName(ec);

			if (!MongoHelper.PX(dbName))
			{
				connectionParams.Nr("mongodbcatalog", dbName);
			}
		}

		/// <summary>
		/// Returns the part of the '_query' MONGODB_QUERY_TABLE value before its first '.', so
		/// 'sales.orders' gives 'sales'. Returns null when there is no language service, when
		/// either entry is missing, or when the value has no '.'.
		/// </summary>
		private string GetDBName(ExecutionContext ec)
		{
			ILanguageService languageService = (ILanguageService)ec.Ow("language.service");

			string tableName = null;
			if (languageService != null)
			{
				OperationParams props = languageService.OT("_connection");
				OperationParams querys = languageService.OT("_query");

				if (props != null && querys != null)
				{
					string bsonPath = querys.gc("MONGODB_QUERY_TABLE");
					if (!MongoHelper.PX(bsonPath))
					{
						int index = bsonPath.IndexOf('.');
						if (index > - 1)
						{
							tableName = bsonPath.Substring(0,(index) - (0));
						}
					}
				}
			}
			return tableName;
		}

		/// <summary>
		/// Removes one matching pair of single or double quotes, so 'abc' in quotes becomes abc.
		/// Mismatched quote characters and values shorter than two characters come back unchanged.
		/// </summary>
		private static string StripQuotes(string value)
		{
			string result;
			if (value != null && value.Length >= 2)
			{
				char char0 = value[0];
				char char1 = value[value.Length - 1];
				if (char0 == char1 && (char0 == '\'' || char0 == '"'))
				{
					result = value.Substring(1 ,(value.Length - 1) - (1));
				}
				else
				{
					result = value;
				}
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Trims the value, then checks its upper-cased form against begin and end, so both must be
		/// upper case to match. On a match it returns the trimmed text between them in its original
		/// case. For example, ' ObjectId('abc') ' trims to 15 characters and Substring(9, 5)
		/// returns 'abc' with its quotes.
		/// </summary>
		protected internal static string StripWrapper(string value, string begin, string end)
		{
			string result;
			if (value != null)
			{
				value = value.Trim();
				string clone = value.ToUpper();
				if (clone.StartsWith(begin) && clone.EndsWith(end))
				{
					result = value.Substring(begin.Length ,(value.Length - end.Length) - (begin.Length));
				}
				else
				{
					result = value;
				}
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Only types for which StringUtil.n returns true against 'bson:ObjectId' or 'Datetime' are
		/// unwrapped and then unquoted; every other value passes through unchanged.
		/// </summary>
		internal static string NormalizeValue(string value, string dataType)
		{
			string result;
			if (StringUtil.n(dataType, "bson:ObjectId"))
			{
				result = StripQuotes(StripWrapper(value, "OBJECTID" + "(", ")"));
			}
			else if (StringUtil.n(dataType, "Datetime"))
			{
				result = StripQuotes(StripWrapper(value, "ISODATE" + "(", ")"));
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Runs a TablesCommand and returns the first 'tablename' that equals tableName exactly;
		/// the comparison is case-sensitive. Throws MongoBsonException when none matches. It needs
		/// Initialize first because it uses context and connectionParams.
		/// </summary>
		protected internal string FindTable(string tableName)
		{
			OperationParams[] tablesS = context.Ph(new TablesCommand(), connectionParams);
			for (int i = 0; i < tablesS.Length; i++)
			{
				string name = tablesS[i].gc("tablename");
				if (name.Equals(tableName))
				{
					string result = name;
					return result;
				}
			}
			throw new MongoBsonException("The table " + tableName + " does not exist.");
		}

		/// <summary>
		/// Takes the '.'-joined path from GetFieldPath and keeps what comes before its first '.'; a
		/// one-key path such as '$.orders' is returned whole.
		/// </summary>
		public static string GetDatabaseName(string bsonpath)
		{
			string table = GetFieldPath(bsonpath);
			int pointIndex = table.IndexOf(".");
			string result;
			if (pointIndex == - 1)
			{
				result = table;
			}
			else
			{
				result = table.Substring(0 ,(pointIndex) - (0));
			}
			return result;
		}

		public static string GetFieldPath(string bsonpath)
		{
			string result = BuildPath(bsonpath, ".");
			return result;
		}

		/// <summary>
		/// Requires a '$.' prefix and throws MongoBsonException otherwise. Brackets are turned into
		/// dots, so '$.a[2].b' becomes 'a.2.b' before MongoHelper.BM is applied. Each resulting key
		/// is appended to the builder, with appendedColumn added first whenever sd.A() is non-zero.
		/// </summary>
		public static string BuildPath(string bsonpath, string appendedColumn)
		{
			PathBuilder sd = new PathBuilder("");
			if (MongoHelper.PX(bsonpath))
			{
				throw new MongoBsonException("The bsonpath is null or empty.");
			}
			if (!bsonpath.StartsWith("$."))
			{
				throw new MongoBsonException("The bsonpath [" + bsonpath + "] is invalid.");
			}
			bsonpath = bsonpath.Substring(2).Replace("[", ".").Replace("]", "");
			string[] sKeys = MongoHelper.BM(bsonpath, ".");
			for (int i = 0; i < sKeys.Length; i++)
			{
				// Numeric keys are rewritten from their int value, so '02' becomes '2'. Negative
				// numbers such as '-1' also pass IsArrayIndex, and they are rejected here.
				if (IsArrayIndex(sKeys[i]))
				{
					int index = int.Parse(sKeys[i]);
					if (index < 0)
					{
						throw new MongoBsonException("Invalid key index to access array, it should be start from 1.");
					}
					sKeys[i] = Convert.ToString(index);
				}
				if (sd.A() != 0)
				{
					sd.rT(appendedColumn);
				}
				sd.rT(sKeys[i]);
			}
			string result = sd.ToString();
			return result;
		}

		/// <summary>
		/// True for any text that int.TryParse accepts, including signed values such as '-3' and
		/// values with surrounding whitespace.
		/// </summary>
		public static bool IsArrayIndex(string value)
		{
			int test = 0;
			bool result;
			if (int.TryParse(value, out test))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Resolves keys one level at a time: with more than one key it steps into the child for
		/// the first key and recurses on the rest. At the last key, a numeric key reads from a
		/// BsonArray at the index MongoHelper.t gives, and any exception there yields "". A node
		/// that is not a BsonValue always yields "", because the key list is never empty at that
		/// point.
		/// </summary>
		public static object GetValueByKeys(object mNode, string[] lKeys)
		{
			object result;
			if (lKeys == null || lKeys.Length == 0)
			{
				throw new MongoBsonException("The keys cannot be null or empty.");
			}

			if (mNode is BsonValue)
			{
				if (lKeys.Length > 1)
				{
					//Go into the first level node, then loop this
					object childNode = GetValueByKey(mNode, lKeys[0]);
					string[] leftKeys = new string[lKeys.Length - 1];
					for (int i = 0; i < leftKeys.Length; i++)
					{
						leftKeys[i] = lKeys[i + 1];
					}
					result = GetValueByKeys(childNode, leftKeys);
				}
				else
				{
					if (IsArrayIndex(lKeys[0]))
					{
						BsonArray listNode = (BsonArray)mNode;
						int index = MongoHelper.t(lKeys[0],-1);
						try
						{
							result = listNode.GetValueAt(index);
						}
						catch (Exception)
						{
							result = "";
						}

					}
					else
					{
						BsonDocument objNode = (BsonDocument)mNode;
						result = objNode.GetValue(lKeys[0]);
					}
				}
			}
			else
			{
				if (lKeys.Length > 0)
				{
					result = "";
				}
				else
				{
					result = mNode;
				}
			}
			return result;
		}

		/// <summary>
		/// A numeric key casts the node to BsonArray and throws MongoBsonException when
		/// MongoHelper.t returns -1 for it; any other key casts the node to BsonDocument. A node of
		/// the other type makes the cast throw InvalidCastException.
		/// </summary>
		public static object GetValueByKey(object node, string key)
		{
			object result;
			if (IsArrayIndex(key))
			{
				BsonArray listNode = (BsonArray)node;
				int index = MongoHelper.t(key,-1);
				if (index == -1)
				{
					throw new MongoBsonException("The index key " + key + " is not a valid array index.");
				}
				result = listNode.GetValue(key);
			}
			else
			{
				BsonDocument objNode = (BsonDocument)node;
				result = objNode.GetValue(key);
			}
			return result;
		}

		/// <summary>
		/// Filled by subclasses' Accept callbacks. context and connectionParams stay null until
		/// Initialize runs.
		/// </summary>
		protected internal ResultList results = new ResultList();
		protected internal ExecutionContext context = null;
		protected internal OperationParams connectionParams = null;
	}

}

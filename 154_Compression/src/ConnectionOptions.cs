/*
 * Holds plain option records with public fields and defaults: connection settings, query display
 * settings, and ColumnRef. ColumnRef.ParseRelationships reads text split on '|' into pieces of the
 * form [*][@]name(table.column). ToString passes the same pieces back to a DecimalBuilder in the
 * same order.
 */
using System;


namespace Compression
{
	class ConnectionOptions
	{
		public ConnectionOptions() {}

		public int retryCount = -1;

		public string serverName = null;
		public string databaseName = null;
		public string userName = null;
		public string passwordText = null;

		public string hostName = null;
		public string protocolName = null;

		public int timeoutSeconds = 60;
		public int pageSize = -1;

		public string domainName = null;
		public string cubeName = null;
		public string catalogName = null;
		public string pathName = null;
		public string workingFolder = null;
		public string notes = null;
		public string encodingName = null;
		public string quoteChar = null;

		public static int KindNone = 0;
		public static int KindLocal = 1;
		public static int KindRemote = 2;
	}

	sealed class QueryOptions
	{
		public QueryOptions() {}

		public bool isEnabled;
		public bool isStrict;

		public string filterText = null;
		public string prefixText = "";
		public string formatText = "";
		public string wildcardText = "*";
		public string joinText = "";
		public bool includeHidden = false;
		public string orderText = "";
		public string limitText = "";
		public string nameText = "";
		public string errorText = "";
		public string dimensionText = "";
		public string keyText = "";
		public string typeText = "";
		public string aliasText = "";
		public string groupText = "";
		public string headerText = "";
		public string whereText = "";
		/// <summary>
		/// settings and parameters get fresh objects for each QueryOptions, so two instances never
		/// share them.
		/// </summary>
		public BatchPartList settings = new BatchPartList();
		public bool useCache = true;
		public bool allowRows = true;
		public bool showHeaders = false;
		public bool showTotals = false;
		public bool logQueries = false;
		public int maxDepth = -1;
		public ColumnSchema parameters = new ColumnSchema();
	}

	sealed class ColumnRef
	{
		public int prefixKind;
		public bool isAtPrefixed;

		public override string ToString() 
		{
			DecimalBuilder builder = new DecimalBuilder();

			// prefixKind 0 corresponds to a leading '*' in ParseRelationships, and isAtPrefixed
			// corresponds to a leading '@' on the name.
			if (prefixKind == 0)
			{
				builder.dt("*");
			}

			if (isAtPrefixed)
			{
				builder.dt("@");
			}

			builder.dt(functionName).dt("(");
			builder.dt(tableName).dt(".").dt(columnName);
			builder.dt(")");

			return builder.ToString();
		}

		public static EntryList<ColumnRef> ParseRelationships(string text) 
		{
			if (StringUtil.Ts(text))
			{
				// Text for which StringUtil.Ts holds throws a CodedException. A split that yields
				// no pieces returns null rather than an empty list.
				throw new CodedException("Parse", "The relationship can not be empty");
			}

			string[] parts = StringUtil.VS(text, true, "|");

			if (parts == null || parts.Length == 0)
			{
				return null;
			}

			EntryList<ColumnRef> result = new EntryList<ColumnRef>();

			foreach (string part in parts) 
			{
				string item = part;

				int open = item.IndexOf("(");
				int close = item.IndexOf(")");

				// A piece needs '(' after its first character and ')' after that. Pieces without
				// both are skipped without error, so the result can be an empty list.
				if (open > 0 && close > open)
				{
					ColumnRef entry = new ColumnRef();

					string name = "";
					int kind;

					// A leading '*' gives kind 0 and the name is read with StringHelper2.G from
					// index 1 instead of 0. Any other start gives kind 1.
					if (item.StartsWith("*"))
					{
						kind = 0;
						name = StringHelper2.G(item, 1, open);
					}
					else
					{
						kind = 1;
						name = StringHelper2.G(item, 0, open);
					}

					if (name.StartsWith("@"))
					{
						entry.isAtPrefixed = true;
						name = StringHelper2.l(name, 1);
					}

					entry.functionName = name;
					entry.prefixKind = kind;

					item = StringHelper2.G(item, open + 1, close);

					if (!StringUtil.Ts(item))
					{
						string[] joinParts = StringUtil.VS(item, true, ".");

						// tableName and columnName are filled only when there are exactly two
						// dot-separated parts. Otherwise both keep their initial empty strings,
						// and the entry is still added.
						if (joinParts.Length == 2)
						{
							entry.tableName = joinParts[0];
							entry.columnName = joinParts[1];
						}
					}

					result.Add(entry);
				}
			}

			return result;
		}

		public string functionName = "";
		public string label = "";
		public string tableName = "";
		public string columnName = "";
	}
}

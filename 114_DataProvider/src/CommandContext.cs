/*
 * Holds the connection, target table and command for one operation, plus optional pre- and
 * post-command cursors. It gives null-safe access to the table's name parts, reads result rows
 * from the post cursor, can log the last row at high verbosity, and closes both cursors.
 */
using System;

namespace DataProvider
{
	internal class CommandContext
	{
		public CommandContext(MongoConnection connection, TableRef table, CommandText command)
		{
			this.connection = connection;
			this.table = table;
			this.command = command;
		}

		public string GetCatalogName()
		{
			string result = (this.table == null) ? null : this.table.GetCatalog();
			return result;
		}

		public string GetSchemaName()
		{
			string result = (this.table == null) ? null : this.table.GetSchema();
			return result;
		}

		public string GetServerName()
		{
			// Returns the table's own name, or null when no table was given.
			string result = (this.table == null) ? null : this.table.GetName();
			return result;
		}

		public TableRef GetRequest()
		{
			TableRef result = this.table;
			return result;
		}

		public void SetPostCommand(IRecordCursor cursor)
		{
			this.postCommand = cursor;
		}

		public void SetPreCommand(IRecordCursor cursor)
		{
			this.preCommand = cursor;
		}

		public ItemList<IPropertyBag> GetLastResults()
		{
			// Rows are available only when the post cursor is a CacheResult; any other cursor, or
			// none, yields null.
			bool flag = this.postCommand is CacheResult;
			ItemList<IPropertyBag> result;
			if (flag)
			{
				result = ((CacheResult)this.postCommand).GetRows();
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns an empty list when the filter is empty, there are no rows, or the filter fails
		/// to match itself; otherwise it returns the rows. The last row is logged only when
		/// Verbosity (default 1) is at least 5 and a log file is set. For example, a row {a: 1, b:
		/// 2} logs "[LastResults] a : 1 ; b : 2".
		/// </summary>
		public ItemList<IPropertyBag> LogLastResults(string filter)
		{
			ItemList<IPropertyBag> lastResults = this.GetLastResults();
			bool flag = NameUtil.IsNullOrEmpty(filter) || lastResults == null || lastResults.GetCount() <= 0;
			ItemList<IPropertyBag> result;
			if (flag)
			{
				result = new ItemList<IPropertyBag>();
			}
			else
			{
				flag = (filter != null && !filter.Equals("") && !ColumnDefinitionBuilder.Matches(filter, filter));
				if (flag)
				{
					result = new ItemList<IPropertyBag>();
				}
				else
				{
					int verbosity = this.connection.GetIntSetting("Verbosity", 1);
					string logFile = this.connection.GetLogFileName();
					flag = (verbosity < 5 || NameUtil.IsNullOrEmpty(logFile));
					if (!flag)
					{
						try
						{
							string text = "";
							IPropertyBag lastRow = lastResults.GetAt(lastResults.GetCount() - 1);
							string[] names = lastRow.GetNames();
							for (int i = 0; i < names.Length; i++)
							{
								bool hasText = text.Length > 0;
								if (hasText)
								{
									text += " ; ";
								}
								text = text + names[i] + " : " + lastRow.GetValue(names[i], 0);
							}
							this.connection.Log("[LastResults] " + text + "\r\n", 5);
						}
						catch (DataAccessException)
						{
						}
					}
					result = lastResults;
				}
			}
			return result;
		}

		/// <summary>
		/// Each close is guarded on its own, so a failure closing the pre cursor does not stop the
		/// post cursor from closing. The fields are not cleared afterwards.
		/// </summary>
		public void ReleaseCommands()
		{
			bool flag = this.preCommand != null;
			if (flag)
			{
				try
				{
					this.preCommand.Close();
				}
				catch (Exception)
				{
				}
			}
			flag = (this.postCommand != null);
			if (flag)
			{
				try
				{
					this.postCommand.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private MongoConnection connection;

		private TableRef table;

		private CommandText command;

		private IRecordCursor preCommand;

		private IRecordCursor postCommand;
	}
}

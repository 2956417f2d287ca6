using System;

using evdefen.wpi;
using cos160P;

namespace cos160P 
{
	/// <summary>
	/// Lists the tables and views of the data source.
	/// </summary>
	class TableLister
	{
		/// <summary>
		/// Retrieves and sets the available tables and/or views in the data source metadata result set.
		/// </summary>
		/// <param name="catalog">The context that configures the connection.</param>
		/// <param name="result">The result set to add metadata to.</param>
		/// <param name="criteria">The search criteria.</param>
		public static void GetTables(ExportContext catalog, RequestContext result, string criteria)
		{
			CacheConnection statement = null;
			bool statement_opened = false;
			System.Exception statement_exception = null;

			RowList<HOT> metadata = new RowList<HOT>();
			
			try
			{
				// An empty or missing criteria string reuses the request's connection, which this
				// method never opens or closes; only a connection built from criteria is opened
				// here and so closed below.
				if(criteria == null || criteria.Length == 0)
				{
					statement = ConnectionFactory.R(result);
				}
				else
				{
					statement = ConnectionFactory.y(criteria);
					catalog.V(statement);
					statement.OpenConnection();
					statement_opened = true;
				}
				
				// Only "TABLES", "VIEWS" and "ALL" add rows; any other value yields an empty
				// listing, not an error.
				string types = result.Og("tableorview");

				if(types.Equals("TABLES") || types.Equals("ALL"))
				{
					RowList<HOT> tables = statement.GetSchemaRows(GP.R, null, false, true);
					
					foreach(HOT table in tables)
					{
						table.SetAttr("type", "table");
						metadata.Add(table);
					}
				}

				if(types.Equals("VIEWS") || types.Equals("ALL"))
				{
					RowList<HOT> views = statement.GetSchemaRows(GP.W, null, false, true);
					
					foreach(HOT view in views)
					{
						view.SetAttr("type", "view");
						metadata.Add(view);
					}
				}
				
			}
			catch(System.Exception ex)
			{
				// Only the message is carried over, so the inner exception's stack is not kept.
				throw new MelmeTroException("gettables", ex.Message);
			}
			finally
			{
				// This runs even after a failure, so whatever rows were gathered before the error
				// are still sorted and written out.
				if(statement != null)
				{
					result.OO().SetAttr("data:connection", statement.BuildConnectionString(false));
				}

				string [] order = { "tablename" };

				// Rows are ordered by table name so tables and views come out interleaved by name
				// rather than grouped by type.
				SortByKeys(order, metadata);

				foreach(HOT o in metadata)
				{
					ConnectionFactory.V(o, result.OF());

					result.TB("type", o.GetAttr("type"));
					result.TB("tablename", o.GetAttr("tablename"));

					result.OL();
				}
				
				try
				{
					// The flag is set only after OpenConnection succeeds, so a connection that
					// failed to open is never closed here.
					if(statement_opened && statement != null)
					{
						statement.CloseConnection();
					}
				}
				catch(System.Exception ex)
				{
					// A close failure is held and thrown after the finally block, so it does not
					// hide the rows already written to the result.
					statement_exception = ex;
				}
			}
			
			if(statement_exception != null)
			{
				throw new MelmeTroException("gettables", statement_exception.Message);
			}
		}

		/// <summary>
		/// Sorts the metadata results by the keys provided.
		/// </summary>
		/// <param name="keys">The keys to sort the metadata by.</param>
		/// <param name="metadata">The metadata to sort.</param>
		public static void SortByKeys(string [] keys, RowList<HOT> metadata)
		{
			if(keys == null)
				return;
			
			// If a key is missing or reading it throws, the comparison of that pair falls back to
			// the last computed value, 0 when the first key fails.
			metadata.M(delegate(HOT lhs, HOT rhs)
			{
				int c = 0;
				
				try
				{
					for (int i = 0; i < keys.Length; ++i) 
					{
						string v1 = lhs.GetAttr(keys[i]);
						string v2 = rhs.GetAttr(keys[i]);

						// This is an ordinal-culture string comparison, so "Zeta" sorts before
						// "alpha" under the current culture only if the culture says so; no case
						// folding is applied here.
						c = v1.CompareTo(v2);

						if(c != 0)
							break;
					}
				}
				catch(MelmeTroException)
				{}
				
				return c;
			});
		}
	}
}

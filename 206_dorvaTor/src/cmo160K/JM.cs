/*
 * Runs the getdeleted command. It obtains a data source from the request context, or from a named
 * pool that it opens itself, and writes the result to the context. On failure it calls DR on the
 * data source and raises a Qkt. It always closes the result and any pool connection it opened.
 */
using cmo160K;
using System;

namespace cmo160K
{
	/// <summary>
	/// getdeleted command
	/// </summary>
	internal class JM
	{
		/// <summary>
		/// Execute getdeleted
		/// </summary>
		/// <param name="connection">Real connection if using connection pool, real can override this with null.</param>
		/// <param name="context">RequestContext</param>
		/// <param name="poolName">Connection pool name</param>
		public static void w(LO connection, QkD context, string poolName)
		{
			OF dataSource = null;
			string table = "";
			bool opened = false;
			Nc result = null;
			Exception closeError = null;
			try
			{
				if (poolName == null || poolName.Length <= 0)
				{
					// Without a pool name the data source comes from the context and is neither
					// opened nor closed here.
					dataSource = Ht.j(context);
				}
				else
				{
					dataSource = Ht.t(poolName);
					connection.B(dataSource);
					dataSource.Mj();
					opened = true;
				}
				QaL<NW> parameters = Ht.I(context);
				result = Ht.j(dataSource, "getdeleted", parameters, 4);
				// table is read only after the query succeeds, so if Ht.j throws, DR receives an
				// empty table name.
				table = context.nl("param:table");
				Ht.u(result, context);
			}
			catch (Exception ex)
			{
				if (dataSource != null)
				{
					dataSource.DR(table, false);
				}
				throw new Qkt("getdeleted", ex.Message);
			}
			finally
			{
				try
				{
					if (result != null)
					{
						result.Close();
					}
				}
				catch (Exception ex)
				{
					closeError = ex;
				}
				try
				{
					if (opened && dataSource != null)
					{
						dataSource.MY();
					}
				}
				catch (Exception ex)
				{
					closeError = ex;
				}
			}
			// Close errors are raised only when the command itself succeeded, because a Qkt thrown
			// from the catch leaves the method before this point; a later close error replaces an
			// earlier one.
			if (closeError != null)
			{
				throw new Qkt("getdeleted", closeError.Message);
			}
		}
	}
}

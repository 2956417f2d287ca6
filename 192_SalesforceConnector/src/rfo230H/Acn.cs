namespace rfo230H
{
	using System;

	/// <summary>
	/// Aggregate DataAccess components like caches, schema mapping, security etc.
	/// </summary>
	/// <seealso cref="rfo230H.tE" />
	internal sealed class Acn : tE
	{
		/// <summary>
		/// Gets the cache component.
		/// </summary>
		/// <returns>The cache component.</returns>
		public tE NZ()
		{
			tE retval = null;

			return retval;
		}

		/// <summary>
		/// Gets the map component.
		/// </summary>
		/// <returns>The map component.</returns>
		public int sd()
		{
			int retval = 0;

			return retval;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is enabled.
		/// </summary>
		/// <returns>The value.</returns>
		public bool sN()
		{
			bool retval = false;

			return retval;
		}

		/// <summary>
		/// Gets the supported queries.
		/// </summary>
		/// <returns>The supported queries.</returns>
		public IZW[] ss()
		{
			IZW[] retval = new IZW[0];
			return retval;
		}

		/// <summary>
		/// Gets the field names in a table.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <returns>The field names.</returns>
		public ARf[] sT(string table)
		{
			ARf[] retval = new ARf[0];
			return retval;
		}

		/// <summary>
		/// Gets the procedure parameters.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="procedureName">Name of the procedure.</param>
		/// <param name="restrictions">The restrictions.</param>
		/// <returns>The procedure parameters.</returns>
		public ARZ[] K(string table, string schema, string procedureName, string[] restrictions)
		{
			ARZ[] retval = new ARZ[0];
			return retval;
		}

		/// <summary>
		/// Returns a list of fields in a view/table.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="tableName">The view/table to analyze.</param>
		/// <param name="columnName">The columnname.</param>
		/// <returns>The column structure.</returns>
		public IZf[] b(string table, string schema, string tableName, string columnName)
		{
			IZf[] retval = new IZf[0];
			return retval;
		}

		/// <summary>
		/// Gets the restrictions.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="tableName">Name of the table.</param>
		/// <returns>The restrictions.</returns>
		public ARP[] NH(string table, string schema, string tableName)
		{
			ARP[] retval = new ARP[0];
			return retval;
		}

		/// <summary>
		/// Gets the parameters.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="indexType">Type of the index.</param>
		/// <returns>The parameters.</returns>
		public ARI[] r(string table, string schema, string tableName, int indexType)
		{
			ARI[] retval = new ARI[0];
			return retval;
		}

		/// <summary>
		/// Gets the indexes in a table.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="tableName">The table.</param>
		/// <returns>The indexes.</returns>
		public ARB[] Nl(string table, string schema, string tableName)
		{
			ARB[] retval = new ARB[0];
			return retval;
		}

		/// <summary>
		/// Gets the foreign keys in a table.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="tableName">The table.</param>
		/// <returns>The foreign keys.</returns>
		public ARg[] NX(string table, string schema, string tableName)
		{
			ARg[] retval = new ARg[0];
			return retval;
		}

		/// <summary>
		/// Gets the primary keys in a table.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="tableName">The table.</param>
		/// <returns>The primary keys.</returns>
		public ARJ[] NK(string table, string schema, string tableName)
		{
			ARJ[] retval = new ARJ[0];
			return retval;
		}

		/// <summary>
		/// Gets the record iterator.
		/// </summary>
		/// <param name="query">The query statement.</param>
		/// <returns>The record iterator.</returns>
		public Pg sJ(ARL query)
		{
			// Returning null here means an iterator built through this component set alone yields
			// nothing.
			Pg retval = null;

			return retval;
		}

		/// <summary>
		/// Builds the simple ds.
		/// </summary>
		/// <param name="it">The iterator.</param>
		/// <returns>The simple ds.</returns>
		public ARc sc(Pg it)
		{
			ARc retval = null;
			return retval;
		}

		/// <summary>
		/// Builds the record reader.
		/// </summary>
		/// <param name="it">The execution iterator.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="mode">The data reader mode.</param>
		/// <returns>
		/// The record reader.
		/// </returns>
		public sR Nb(Pg it, ARQ schema, int mode)
		{
			// Callers such as the cross apply code treat a null reader as an empty result.
			sR retval = null;

			return retval;
		}

		/// <summary>
		/// Noes the cache.
		/// </summary>
		public void sm()
		{
		}

		/// <summary>
		/// Noes the map.
		/// </summary>
		public void sA()
		{
		}

		/// <summary>
		/// Noes the security.
		/// </summary>
		public void sf()
		{
		}

		/// <summary>
		/// Noes the autonumber.
		/// </summary>
		public void sP()
		{
		}

		/// <summary>
		/// Noes the string split.
		/// </summary>
		/// <param name="op">if set to <c>true</c> [op].</param>
		public void sv(bool op)
		{
		}

		/// <summary>
		/// Noes the global filter.
		/// </summary>
		public void sg()
		{
		}

		/// <summary>
		/// Nunlls the blanks pad.
		/// </summary>
		public void sH()
		{
		}

		/// <summary>
		/// Noes step table.
		/// </summary>
		public void sl()
		{
		}

		/// <summary>
		/// Noes the max size.
		/// </summary>
		/// <param name="size">The size.</param>
		public void sE(int size)
		{
		}

		/// <summary>
		/// Noes the field norm.
		/// </summary>
		/// <param name="iter">The iter.</param>
		public void sZ(Pg iter)
		{
		}
	}
}

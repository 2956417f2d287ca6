using System;
using System.Collections;
using System.Collections.Generic;
using dxo220r;

namespace dxo220r
{
	/// <summary>
	/// Processes data schema lookups for exec operations.
	/// </summary>
	internal sealed class DSi : Mq
	{
		private Duf schema;
		private DPf schemaName;
		private XTO<string, JA> tableMap;
		/// <summary>
		/// Holds the translated form of alias and function nodes, which the type visitor reads.
		/// </summary>
		private Mz cache;
		private AP visitor;
		private bool guessOnFailure;

		/// <summary>
		/// Constructs an instance for the specified tables, account, and schema.
		/// </summary>
		/// <param name="loader">The loader to pull ambient properties (like connection) from.</param>
		/// <param name="schema">The schema to search for columns.</param>
		/// <param name="tableMap">A mapping of table names to their results.</param>
		/// <param name="guess">
		///  <code>true</code> to attempt to guess optimal metadata if lookup fails,
		///  <code>false</code>to fail if lookup fails.
		/// </param>
		public DSi(un loader, Duf schema, XTO<string, JA> tableMap, bool guess)
		{
			this.schema = schema;
			this.tableMap = tableMap;
			cache = new Mz();
			// schema must not be null, even though GetColumnMetadata checks it again.
			this.schemaName = schema.CB();
			visitor = new DST(loader, schema, schemaName, tableMap);
			guessOnFailure = guess;
		}

		/// <inherit/>
		public override DAO uC(DPf qualifier, Dkn column)
		{
			// Order matters if these node types overlap; anything not matched is handled as a
			// plain column.
			if (column is DMD) // alias
			{
				return GetAliasMetadata((DMD)column);
			}
			if (column is DkW) // literal
			{
				return GetLiteralMetadata((DkW)column);
			}
			if (column is DPh) // function
			{
				return GetFunctionMetadata((DPh)column);
			}
			return GetColumnMetadata(qualifier, column);
		}

		/// <summary>
		/// Retrieves an approximate schema system proxy for the specified literal data.
		/// </summary>
		/// <param name="lit">The literal to match to metadata.</param>
		/// <returns>Guessed metadata for the literal.</returns>
		private DAO GetLiteralMetadata(DkW lit)
		{
			DLr vals = lit.tP();
			int scal = PT.s(vals.tw());
			int prec = PT.U(vals.tw(), scal);
			int nul = PT.Q(vals.tw());
			// Scale, precision and nullability come only from the literal's value type, with no
			// table behind it.
			DAO meta = new DAO(-1, "", "", null, null, lit.d(), lit.o(), vals.tw(), 0, scal, prec, nul, false, false, false, true, true, false, false, null, null, (Hashtable)null);
			return meta;
		}

		/// <summary>
		/// Retrieves an approximate schema system proxy for the specified function.
		/// </summary>
		/// <param name="fun">The function to match to metadata.</param>
		/// <returns>Guessed metadata for the function.</returns>
		private DAO GetFunctionMetadata(DPh fun)
		{
			// The cached node is cast without a check, so the cache must map a DPh to a zk.
			zk expr = (zk)cache.Dj(fun);
			DuL typeInfo = expr.lx(visitor);
			DAO meta = new DAO(-1, "", "", null, null, fun.d(), fun.o(), typeInfo.bnl, 0, typeInfo.f, typeInfo.u, typeInfo.P, false, false, false, true, true, false, false, null, null, (Hashtable)null);
			return meta;
		}

		/// <summary>
		/// Retrieves an approximate schema system proxy for the specified alias.
		/// </summary>
		/// <param name="alias">The alias to match to metadata.</param>
		/// <returns>Guessed metadata for the alias.</returns>
		private DAO GetAliasMetadata(DMD alias)
		{
			// Alias expressions can be turned into metadata, albeit without a table
			WC expr = (WC)cache.Dj(alias);
			DuL typeInfo = expr.lx(visitor);
			DAO meta = new DAO(-1, "", "", null, null, alias.d(), alias.o(), typeInfo.bnl, 0, typeInfo.f, typeInfo.u, typeInfo.P, false, false, false, true, true, false, false, null, null, (Hashtable)null);
			return meta;
		}

		/// <summary>
		/// Retrieves an approximate schema system proxy for the specified column,
		///  and associated details.
		/// </summary>
		/// <param name="qualifier">The table or other scope the column is referenced against.</param>
		/// <param name="column">The column to match to metadata.</param>
		/// <returns>Column metadata for the column, or guessed metadata for the column.</returns>
		private DAO GetColumnMetadata(DPf qualifier, Dkn column)
		{
			DPf tab;
			if (column.tD() != null)
			{
				// Hu may return null for an unknown table; null is then returned below.
				tab = schema.Hu(column.tD().T());
			}   // column qualifier overrides table qualifier
			else if (qualifier != null)
			{
				tab = schema.Hu(qualifier.T());
			}
			else
			{
				// With no qualifier at all, columns resolve against the schema's own name.
				tab = schemaName;
			}
			if (tab == null)
			{
				return null;
			}
			string tabName = tab.E();
			string tabNameLower = tabName.ToLower();
			if (tableMap.ContainsKey(tabNameLower))
			{
				JA resultsInfoImpl = tableMap.T(tabNameLower);
				string colName = column.d();
				if (resultsInfoImpl != null && resultsInfoImpl.Q(colName))
				{
					DAO meta = resultsInfoImpl.o(colName);
					// When CI() is true, a copy is returned with the writable flags cleared.
					if (schema != null && schema.CI())
					{   // non-writable
						DAO metaObject = new DAO(-1, meta.tB(), meta.tj(), meta.tq(), meta.tI(), meta.tZ(), 0, meta.ef(), meta.eu(), meta.eP(), false, false, false, true, false, false, false, meta.ee(), meta.eO(), DAW.i(meta));
						return metaObject;
					}
					return meta;
				}
				// if lookup failed, guess generic metadata
				if (guessOnFailure)
				{
					DAO metaObject = new DAO(-1, "", "", tabName, colName, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, (IList<string>)null);
					return metaObject;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Resolves column metadata from the retrieved results of each table.
	/// </summary>
	internal sealed class DST : AL
	{
		private XTO<string, JA> tableMap;
		private string defaultTable;

		public DST(un loader, Duf sch, DPf tableRef, XTO<string, JA> tableMap) : base(loader, sch, null)
		{
			// Lower-cased to match the lower-case keys of tableMap.
			defaultTable = tableRef != null ? tableRef.E().ToLower() : null;
			this.tableMap = tableMap;
		}

		public override DAO lq(Dkn column)
		{
			string schemaName = defaultTable;
			if (column.tD() != null)
			{
				schemaName = column.tD().E().ToLower();
			}
			if (!nG.FR(schemaName) && tableMap.ContainsKey(schemaName))
			{
				JA resultsMap = tableMap.T(schemaName);
				// The column's own flag picks reported-name or internal-name matching; there is no
				// fallback between them.
				if (column.tH())
				{
					int index = resultsMap.i(null, column.o());
					if (index > -1)
					{
						DAO meta = resultsMap.g(index);
						return meta;
					}
				}
				else // default to internal names
				{
					int index = resultsMap.i(column.d(), null);
					if (index > -1)
					{
						DAO meta = resultsMap.g(index);
						return meta;
					}
				}
			}
			// Returned for an empty or unknown table key, or when the column is not found.
			return null;
		}
	}
}

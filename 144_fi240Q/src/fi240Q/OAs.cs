/*
 * Executes statements over a connection of its own or one shared through B(jL). Plain queries go
 * straight to that connection. When the query's I() is an OZY, formula columns are expanded into
 * their column arguments, paging and the default schema are applied, and the source query is run;
 * OtM then evaluates the formulas over its rows with OAN and OAY. Each result is also stored in
 * the connection's cache by fR.
 */
using System;

namespace fi240Q
{
	internal class OAs : OAe
	{
		/// <summary>
		/// Formula function names; OAL, OAN and F all test function names against this list.
		/// </summary>
		public static readonly string[] I = new string[]{"JSON_EXTRACT", "JSON_AVG", "JSON_COUNT",
			"JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT", "EXPR"};
		internal static readonly OVU D = new OAL();
		private FGG paging;
		private bool resolveFunctionFields = true;
		private jL ownConnection;
		private jL sharedConnection;
		private OZW formulaQuery;
		private FMP<string, LK> schemaCache;

		public OAs()
		{

		}

		public void B(jL connection)
		{
			sharedConnection = connection;
		}

		/// <summary>
		/// Closes only the connection this statement opened; a shared connection is left open.
		/// </summary>
		public override void XU()
		{
			if (ownConnection != null)
			{
				ownConnection.JV();
			}
			ownConnection = null;
			base.XU();
		}

		/// <summary>
		/// Builds, once, a map from lower-cased table name to column metadata for each table the
		/// query uses. A missing catalog or schema is filled with the connection's default, and
		/// tables with no metadata are left out.
		/// </summary>
		protected internal override FMP<string, LK> XH()
		{
			if (schemaCache == null)
			{
				FMP<string, LK> tables = new FMP<string, LK>();
				OLd<FBO> tableNames = FBG.iN(this.P.B());
				OLj<FBO> enumerator = tableNames.n();
				try
				{
					while (enumerator.MoveNext())
					{
						FBO current = enumerator.Current;
						string catalogName = current.e();
						string schemaName = current.j();
						string tableName = current.u();
						if (catalogName == null)
						{
							catalogName = E.Nk();
						}
						if (schemaName == null)
						{
							schemaName = E.NU();
						}
						FFt[] metadata = ActiveConnection().b(catalogName, schemaName, tableName, null);
						if (metadata != null && metadata.Length > 0)
						{
							tables.T(current.u().ToLower(), new LK(metadata));
						}
					}
				}
				finally
				{
					if (enumerator != null)
						((IDisposable)enumerator).Dispose();
				}
				schemaCache = tables;
			}
			return schemaCache;
		}

		/// <summary>
		/// Adds to the base checks: LL.l permission is required when byd is set, and a null query
		/// or a kind-1 query without B() is rejected.
		/// </summary>
		protected internal override void XS()
		{
			base.XS();
			if (byd && !E.du(LL.l))
			{
				throw j("CacheQueryStatement", "CACHE QUERY");
			}
			if (P == null)
			{
				throw xG.C("ExecutionException", "Invalid query [{0}].", "<NULL>");
			}
			if (P.g() == (FBA)1 && P.B() == null)
			{
				throw xG.C("ExecutionException", "Invalid query [{0}].", P.F());
			}
		}

		/// <summary>
		/// Does not call the base, so z and XO do not run here. It captures the paging settings
		/// and, when no connection was supplied, opens one of its own.
		/// </summary>
		protected internal override void XY()
		{
			paging = E.PV();
			if (sharedConnection == null && ownConnection == null)
			{
				ownConnection = E.dl(true);
				ownConnection.JY();
			}
		}

		protected internal override PY XG()
		{
			if (P.I() is OZY)
			{
				return ExecuteWithFormulas();
			}
			return ExecuteDirect();
		}

		/// <summary>
		/// Stores the result in the connection's cache under the table kn() resolves.
		/// </summary>
		protected internal override PY fR(PY result)
		{
			result = base.fR(result);
			OhY cache = E.dV();
			cache.L(kn(), this.P, result);
			return result;
		}

		PY ExecuteDirect()
		{
			bxs = ActiveConnection().JZ(new Fhs(P, bxv, null, null));
			return ActiveConnection().MU(bxs, bxr, this.W);
		}

		PY ExecuteWithFormulas()
		{
			XH();
			// XH must have found metadata for at least one table, or formula execution stops here.
			if (schemaCache == null || schemaCache.e() == 0)
			{
				throw xG.C("ExecutionException", "Unable to get schema.");
			}
			formulaQuery = Nh.y(P, schemaCache, null);
			OZW.u(formulaQuery, E, OYd.Q("FormulaAlias"));
			// The source query fetches the columns the formulas take as arguments, with paging and
			// the default schema added before it runs with mode 1.
			OZW expanded = F(formulaQuery);
			OZW sourceQuery = (OZW)expanded.bU();
			sourceQuery = v(sourceQuery, paging.T, paging.Y);
			sourceQuery = v(sourceQuery, E.NU());
			bxs = ActiveConnection().JZ(new Fhs(sourceQuery, 1, null, null));
			PY sourceResult = ActiveConnection().MU(bxs, bxr, this.W);
			FFt[] functionFields = null;
			// Failures while resolving function fields are ignored; OAY then uses the result
			// fields in their place.
			if (resolveFunctionFields)
			{
				try
				{
					OGh connection = new OGh((RI)E, formulaQuery.B());
					functionFields = (FFt[])connection.o().h(typeof(FFt));
				}
				catch (Exception)
				{
				}
			}
			OAN functions = new OAN();
			OAY column = new OAY(formulaQuery.B().bX(), expanded.B().bX(), functionFields, sourceResult.Wi());
			PY result = new OtM(E, sourceResult).n(functions, column, formulaQuery.B(), true).j();
			return result;
		}

		/// <summary>
		/// A shared connection takes priority over the owned one.
		/// </summary>
		jL ActiveConnection()
		{
			return sharedConnection == null ? ownConnection : sharedConnection;
		}

		/// <summary>
		/// Replaces each column that calls a listed function with the column arguments of that
		/// call. Example: columns a and JSON_SUM(b, c), with b and c as columns, become a, b, c;
		/// arguments that are not columns are dropped.
		/// </summary>
		static OZW F(OZW query)
		{
			OLd<OYZ> columns = new OLd<OYZ>();
			OLj<OYZ> enumerator = query.B().bX().n();
			try
			{
				while (enumerator.MoveNext())
				{
					OYZ v = enumerator.Current;
					if (!(v is OLB))
					{
						columns.Add(v);
						continue;
					}
					OLB function = (OLB)v;
					string name = function.C();
					OLd<OYx> arguments = function.D();
					bool keep = true;
					for (int index = 0; index < I.Length; index++)
					{
						if (jF.on(I[index], name))
						{
							OLj<OYx> argumentEnumerator = arguments.n();
							try
							{
								while (argumentEnumerator.MoveNext())
								{
									OYx argument = argumentEnumerator.Current;
									if (argument is OYZ)
									{
										columns.Add((OYZ)argument);
									}
								}
							}
							finally
							{
								if (argumentEnumerator != null)
									((IDisposable)argumentEnumerator).Dispose();
							}
							keep = false;
						}
					}
					if (keep)
					{
						columns.Add(v);
					}
				}
			}
			finally
			{
				if (enumerator != null)
					((IDisposable)enumerator).Dispose();
			}
			OZW copy = (OZW)query.bU();
			copy.B().Xc(columns);
			return copy;
		}

		static OZW v(OZW query, int offset, bool C)
		{
			// Rewrites only when offset is positive or C is false; OAx receives the offset and the
			// negation of C.
			if (offset > 0 || !C)
			{
				query = (OZW)query.bU();
				OAx rewriter = new OAx();
				rewriter.n(offset);
				rewriter.B(!C);
				rewriter.Wl(query);
			}
			return query;
		}

		static OZW v(OZW query, string schema)
		{
			// An empty schema, as judged by jF.oI, leaves the query unchanged; otherwise FFB
			// applies it with mode 7.
			if (!jF.oI(schema))
			{
				query = (OZW)query.bU();
				FFB rewriter = new FFB();
				rewriter.n(7);
				rewriter.B(null);
				rewriter.F(schema);
				rewriter.Wl(query);
			}
			return query;
		}
	}
}

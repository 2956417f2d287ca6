/*
 * Abstract base for user-defined view providers. Subclasses fill O with view names and s with the
 * definition text at the same index through qD, and implement Cp for create, alter and drop. Cf
 * turns a definition into column metadata by parsing it and running it once through CJW, then
 * caches the result per view index in buw. Ep swaps a column reference that names a known view for
 * a nested query, which CCv relies on. EC, EE and vO only pass the action codes v, G and buv to
 * Cp.
 */
namespace ljo230d
{
	internal abstract class CCF : CCY
	{
		protected internal string[] O = null;

		protected internal string[] s = null;

		/// <summary>
		/// buw parallels O: buw[i] holds the columns of view i and is filled lazily by Cf. CCl's
		/// Reset clears it together with O and s, so the indexes stay aligned.
		/// </summary>
		protected internal uNu[][] buw = null;

		protected internal oC bux;

		protected internal string p;

		protected internal bool l;

		/// <summary>
		/// Action codes handed to Cp: v for create, G for alter and buv for drop, as EC, EE and vO
		/// below show.
		/// </summary>
		protected internal static readonly int v = 0;

		protected internal static readonly int G = 1;

		protected internal static readonly int buv = 2;

		protected internal abstract void qD();

		protected internal abstract bool Cp(int action, string name, CoN definition);

		public CCF(oC connection)
		{
			this.bux = connection;
		}

		public override void vS(string schema)
		{
			this.p = schema;
		}

		public override string[] vA(string type)
		{
			// The type argument is ignored; every call returns the name list that qD loaded.
			this.qD();
			return this.O;
		}

		public override uNu[] Cf(string catalog, string schema, string view)
		{
			this.qD();
			bool noView = vE.qq(view);
			uNu[] result;
			if (noView)
			{
				result = null;
			}
			else
			{
				// Only requests for the schema stored by vS are answered. Any other schema yields
				// null, as do a view argument failing vE.qq and a name not found in O.
				bool sameSchema = vE.pb(schema, this.p);
				if (sameSchema)
				{
					int index = vE.pj(this.O, view);
					bool unknown = index < 0;
					if (unknown)
					{
						result = null;
					}
					else
					{
						// The cache is sized to O.Length at first use, so it fits only while O is
						// not replaced.
						bool noCache = this.buw == null;
						if (noCache)
						{
							this.buw = new uNu[this.O.Length][];
						}
						uNu[] columns = this.buw[index];
						bool notCached = columns == null;
						if (notCached)
						{
							uNu[] sourceColumns = this.GetViewColumns(this.s[index]);
							columns = new uNu[sourceColumns.Length];
							// Catalog, schema and view are rewritten only on a cache miss, so
							// later calls get back the columns stamped with the names passed on
							// the first call.
							bool lowerCase = this.bux.bld.bmt;
							if (lowerCase)
							{
								catalog = vE.ol(catalog);
								schema = vE.ol(schema);
								view = vE.ol(view);
							}
							for (int i = 0; i < sourceColumns.Length; i++)
							{
								uNu column = sourceColumns[i];
								string columnName = column.XA();
								if (lowerCase)
								{
									columnName = vE.ol(columnName);
								}
								// Each column is copied with the view's catalog, schema and name
								// in place of its source table, and with its name possibly passed
								// through vE.ol. The remaining properties are read from the source
								// column.
								columns[i] = uNu.P(column, column.s(), catalog, schema, view, view, columnName, columnName, column.r(), column.F(), column.V(), column.T(), column.z(), column.hh(), column.hI(), column.hW(), column.hj(), column.hq(), column.hA(), column.ho(), column.hG(), column.hY());
							}
							this.buw[index] = columns;
						}
						result = columns;
					}
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		public override Col Ep(Col column, bool force)
		{
			this.qD();
			// force lets CCv expand a reference whatever its schema; otherwise only columns whose
			// g() matches p through vE.pb are candidates.
			bool applies = force || vE.pb(column.g(), this.p);
			Col result;
			if (applies)
			{
				int index = vE.pj(this.O, column.U());
				bool unknown = index < 0;
				if (unknown)
				{
					// Returning the very same Col object means "not a view", because CCv tests
					// reference identity to detect an expansion.
					result = column;
				}
				else
				{
					string definition = this.s[index];
					CxH query = this.ParseViewQuery(definition);
					// The replacement keeps the column's other parts but gets the NESTED_QUERY
					// prefix and carries the parsed view query's g() part. For example, a
					// reference to SalesView becomes NESTED_QUERYSalesView.
					result = new Col(column.e(), column.g(), "NESTED_QUERY" + column.U(), column.J(), column.o(), column.N(), query.g(), column.i(), column.ek(), column.ee());
				}
			}
			else
			{
				result = column;
			}
			return result;
		}

		public override bool qn()
		{
			return this.l;
		}

		public override bool EC(string name, CoN definition)
		{
			bool result = this.Cp(CCF.v, name, definition);
			return result;
		}

		public override bool EE(string name, CoN definition)
		{
			bool result = this.Cp(CCF.G, name, definition);
			return result;
		}

		public override bool vO(string name)
		{
			bool result = this.Cp(CCF.buv, name, null);
			return result;
		}

		public void Rb()
		{
		}

		private uNu[] GetViewColumns(string definition)
		{
			GI reader = null;
			CJW executor = null;
			CxH query = this.ParseViewQuery(definition);
			// A view may not refer to other user views. A check-mode CCv walks the parsed query
			// against a list holding only this provider and records whether anything would expand.
			Car<CCY> self = new Car<CCY>();
			self.Add(this);
			CCv expander = new CCv(true, false);
			expander.s(self, query);
			bool containsViews = expander.e();
			uNu[] result;
			if (containsViews)
			{
				throw CNC.P("CustomizedSchemaDataContext", "The query \"{0}\" is an invalid user defined view's query. The query contains other user defined views.", new object[]
				{
					definition
				});
			}
			// The query runs once and only the column metadata from the reader's EW is kept. Fa
			// failures are rewrapped, and in finally the reader and then the executor are released
			// even when execution fails.
			try
			{
				executor = new CJW();
				executor.P(this.bux);
				executor.Rl(query);
				executor.K(1);
				executor.vC();
				executor.r(2);
				reader = executor.Rq(new uCN());
				result = reader.EW();
			}
			catch (Fa ex)
			{
				throw CNC.P("CustomizedSchemaDataContext", "Retrieving view columns failed.", ex, new object[0]);
			}
			finally
			{
				bool hasReader = reader != null;
				if (hasReader)
				{
					reader.Ek();
				}
				bool hasExecutor = executor != null;
				if (hasExecutor)
				{
					executor.vp();
				}
			}
			return result;
		}

		private CxH ParseViewQuery(string definition)
		{
			// Three checks, each throwing: a null definition, a parse that left an error in cno,
			// and a statement whose g() part is null, which is not a select.
			bool missing = definition == null;
			if (missing)
			{
				throw CNC.P("ViewDefinition", "The defined query is null.", new object[0]);
			}
			CxH query = CxH.T(definition);
			bool hasError = query.cno != null;
			if (hasError)
			{
				throw CNC.P("ViewDefinition", "Invalid view query. Query:{0}, Error:{1}", new object[]
				{
					query.e(),
					vE.nc(query.cno)
				});
			}
			bool notSelect = query.g() == null;
			if (notSelect)
			{
				throw CNC.P("ViewDefinition", "The view query must be a select query. Query:{0}.", new object[]
				{
					query.e()
				});
			}
			return query;
		}
	}
}

namespace EvdeFen.ODBCm.OracleSalesCloud
{
    using System;
	
	/// <summary>
	/// An 'INSERT INTO' statement, with VALUES or a sub-select as input
	/// </summary>
	class Insert:CoC
	{
		/// <summary>
		/// If this is an insert-select and the insert is based on a subselect
		/// </summary>
		private CJS subSelect;
		
		/// <summary>
		/// The column list and the values of the "VALUES(...)" part of the statement
		/// </summary>
		private Cod<Con> columns;
		
		/// <summary>
		/// For the insert - select method, every where predicate is saved for the insert
		/// </summary>
		private Cor whereClause;
		
		/// <summary>
		/// The insert method
		/// </summary>
        protected string insertMethod = "INSERT";
		
		/// <summary>
		/// If the insert method was DEFAULT then it will be set
		/// </summary>
		private bool defaultValues = false;
		
		/// <summary>
		/// Constructs an empty Insert object
		/// </summary>
		/// <param name="catalog">support objects</param>
		public Insert(CCJ catalog):base(catalog)
		{ }
		public override void pX(WZ visitor) { }

		public override Cod<Con> pf()
		{
			if (columns != null)
			{
				return columns;
			}
			else
			{
				return base.pf();
			}
		}
		
		public override void pw(Cod<Con> values)
		{
			this.columns = values;
		}
		
		public String GetInsertMethod()
		{
			return insertMethod;
		}

        public Insert(CAE q, CCJ catalog):base(catalog)
		{
			q.g();
			ParseTableName(q);
			
            // With DEFAULT VALUES no column list is read and columns stays null.
            if (ParseDefaultValues(q))
            {
                // do not parse the column list
            }
            else
            {
                ParseColumns(q);
            }

			// Parse: [VALUES](('string 2.0', 'asdasd', NULL)) | SELECT * FROM B WHERE B.COL1 = 37)

			CAC T = q.S();
			// For INSERT ... SELECT the column list and the select list must have the same length
			// and neither may use *.
			if (T.Equals("SELECT"))
			{
				subSelect = CmG.R(q, catalog);

				// A missing column list leaves columns null, so this comparison fails when the
				// column list is omitted before SELECT.
				if (subSelect.pf().e() != columns.e())
				{
					throw q.v(CmT.l("SQL column count does not match.", new object[] {}));
				}
                
				for (int i = 0; i < columns.e(); i++)
				{
				    if (columns.j(i).D().Equals("*") || subSelect.pf().j(i).D().Equals("*"))
                    {
                        throw CmT.N("QueryException", "Column name '*' cannot be used for INSERT-SELECT query.", new object[] { });
                    }
				}
			}
			else
			{
                // DEFAULT VALUES skips both the VALUES list and any trailing clause.
                if (!this.IsDefaultValues())
                {
                    ParseValues(q);
                    // read the where clause if it exists
                    CmG.W(this, q);
                }
			}
		}
		
		public override Cor pX()
		{
			return whereClause;
		}
		
		public override void py(Cor expr)
		{
			whereClause = expr;
		}
	
		/// <summary>
		/// A second condition is joined to the existing one with AND.
		/// </summary>
		public override void pu(Cor expr)
		{
			if (whereClause == null)
			{
				whereClause = expr;
			}
			else
			{
                whereClause = new CoH(whereClause, CJK.AND, expr);
			}
		}
		
		/// <summary>
		/// </summary>
		/// <returns> A empty Insert query object for copying</returns>
		public override object pG()
		{
			Insert n = new Insert(null);
			n.pV(this);
			return n;
		}
		
		protected override void pV(CoC o)
		{
			base.pV(o);
			Insert ins = (Insert) o;
			this.insertMethod = ins.insertMethod;
			this.subSelect = ins.subSelect == null ? null : (CJS) ins.subSelect.pG();
			// Columns, subselect and WHERE clause are deep-copied; the flags and method are copied
			// by value.
			this.columns = ins.columns == null ? null : (Cod<Con>) ins.columns.pG();
			this.defaultValues = ins.defaultValues;
			this.whereClause = ins.whereClause == null ? null : (Cor) ins.whereClause.pG();
		}
		
		/// <exception cref="EvdeFen.ODBCm.OracleSalesCloud.QueryException">on parse fail</exception>
		private void ParseTableName(CAE q)
		{
			q.c("INTO");
			String[] tableParts = CmG.j(q);
			if (WI.pm(tableParts[2]))
			{
				throw q.v(CmT.l("Expected table name but statement ended prematurely.", new object[] {}));
			}
			bjo = tableParts[2];
			h = new CmI(tableParts[0], tableParts[1], bjo, bjo);
		}
		
		/// <summary>
		/// Checks if the The method of insertion was "INSERT [INTO] ... [DEFAULT] VALUES"
		/// </summary>
		/// <param name="q"></param>
		/// <returns></returns>
		private bool ParseDefaultValues(CAE q)
		{
	        CAC t = q.S();		
			if (t.Equals("DEFAULT"))
			{
                q.g();
                q.g("VALUES");

                defaultValues = true;
				return true;
			}
			// else
			return false;
		}
		
		/// <exception cref="EvdeFen.ODBCm.OracleSalesCloud.QueryException">on fail</exception>
		private void ParseColumns(CAE q)
		{
			if (!q.g().Equals("("))
			{
				throw q.v(CmT.l("Expected '('. Found: {0}", new object[] {q.e()}));
			}
			columns = CmG.j(q, this);


			q.c(")");

		}

		
		/// <param name="q">query to read from</param>
		/// <exception cref="EvdeFen.ODBCm.OracleSalesCloud.QueryException">  on fail</exception>
		private void ParseValues(CAE q)
		{
			if (!q.g().Equals("VALUES"))
			{
				throw q.v(CmT.l("Expected 'VALUES'. Found: {0}", new object[] {q.e()}));
			}
			if (!q.g().Equals("("))
			{
				throw q.v(CmT.l("Expected '('. Found: {0}", new object[] {q.e()}));
			}
			int subVals = 0;
			while (true)
			{
				Cov element = CmG.I(q, this);
				if (element == null)
				{
					throw q.v(CmT.l("Expected value but statement ended prematurely.", new object[] {}));
				}

				// More values than columns is rejected as soon as the extra value is read.
				if (subVals >= columns.e())
				{
					throw q.v(CmT.l("VALUE clause has more values than the column list.", new object[] {}));
				}

				ColumnExpr inner = (ColumnExpr) (columns.j(subVals));
				// The column is replaced with a new one carrying the value; its table and any
				// explicit target name are not kept.
				inner = new ColumnExpr(inner.D(), element);

				columns.O(subVals, inner);

				subVals++;
				CAC t = q.S();
				if (t.Equals(","))
				{
					q.g();
					continue;
				}
				else
				{
					break;
				}
			}
			q.c(CAC.C.K);
            // Fewer values than columns is also rejected, with the same message as for too many.
            if (subVals < columns.e())
            {
                throw q.v(CmT.l("VALUE clause has more values than the column list.", new object[] { }));
            }

        }

        /// <returns> The member subselect, if one exists</returns>
        public CJS GetSubSelect()
        {
            return subSelect;
        }

        public bool IsDefaultValues()
        {
            return defaultValues;
        }
    }
}

using System;

namespace  EvdeFen.ODBCm.OracleSalesCloud
{
	/// <summary>
	/// Represents an EXEC or EXECUTE stored procedure call with named parameters.
	/// </summary>
	class ExecProcedure: CoC
	{
		/// <summary>
		/// Parses an 'EXEC' query
		/// </summary>
		/// <param name="q">The query to parse as an 'EXEC' query</param>
		/// <param name="catalog">support objects</param>
		public ExecProcedure(CAE q, CCJ catalog)
			: base(catalog)
		{
			q.g();
			ParseProcedureName(q);
			ParseParameters(q);
		}

		/// <summary>
		/// Empty object constructor
		/// </summary>
		/// <param name="catalog">support objects</param>
		private ExecProcedure(CCJ catalog)
			: base(catalog)
		{

		}

        public override void pX(WZ visitor) { }


		/// <returns>list of parameters in the exec call</returns>
		public override Cod<Con> pf()
		{
			if (procedureParameters != null)
			{
				return procedureParameters;
			}
			else
			{
				return base.pf();
			}
		}

		/// <returns>empty object copy onto</returns>
		public override object pG()
		{
			ExecProcedure n = new ExecProcedure(null);
			n.pV(this);
			return n;
		}
		
		/// <summary>
		/// Copies the given object on top of this one
		/// </summary>
		/// <param name="o">the object to copy from</param>
		protected override void pV(CoC o)
		{
			base.pV(o);
			ExecProcedure n = (ExecProcedure)o;
			procedureParameters = n.procedureParameters == null ? null : (Cod<Con>)n.procedureParameters.pG();
		}


		/// <summary> [EXEC | EXECUTE] schemaPath.stored proc name </summary>
		private void ParseProcedureName(CAE q)
		{
			String[] tableParts = CmG.j(q);
			// A null or empty procedure name means the statement ended early.
			if (tableParts[2] == null || 0 == tableParts[2].Length)
			{
				throw q.v(CmT.l("Expected stored procedure name but statement ended prematurely.", new object[] { }));
			}
			bjo = tableParts[2];

			h = new CmI(tableParts[0], tableParts[1], bjo, bjo);
		}

		private void ParseParameters(CAE q)
		{
			// A statement with nothing left after the name has no parameters.
			if (q.Bm())
			{
				// no parameters
				return;
			}

			// An empty next token is consumed and leaves the parameter list null, so pf() falls
			// back to the base list.
			if (q.S().b())
			{
				q.g();
				return;
			}

			procedureParameters = new Cod<Con>();

			while (true)
			{
				// Each parameter is written as name = expression and the list is comma-separated.
				string colName = q.g().K;
				q.c("=");
				ColumnExpr p = new ColumnExpr(colName, CmG.I( q, this));
				procedureParameters.Add(p);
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
		}
		private Cod<Con> procedureParameters;
	}
}

/*
 * Parses and holds an UPDATE-style statement. After the target table, it reads one of two forms.
 * One is a parenthesised column list, optionally set from a nested query. The other is
 * comma-separated assignments followed by options, an optional FROM list and a WHERE clause. The
 * target is stored in the inherited epi and eph fields, the assignments double as the column list,
 * and vo merges extra conditions into the WHERE clause.
 */
using System;

namespace eg220n
{
	internal class EqP : EnZ
	{
		public EqP(cIP context) : base(context)
		{
		}

		public ERS D()
		{
			ERS result = this.options;
			return result;
		}

		public EqP(Eqb parser, cIP context) : base(context)
		{
			// Consumes the leading keyword before the table name is read.
			parser.B();
			this.ParseTableName(parser);
			EqE eqE = parser.i();
			// SET is optional; the token after it decides which form follows.
			bool flag = eqE.V("SET");
			if (flag)
			{
				parser.B();
				eqE = parser.i();
			}
			bool flag2 = eqE.V("(");
			if (flag2)
			{
				parser.B();
				this.assignments = Emw.s(parser, (EnZ)this);
				parser.M(EqE.K.p);
				bool flag3 = parser.i().V("=");
				if (flag3)
				{
					parser.B();
				}
				bool flag4 = Emw.c(parser);
				if (flag4)
				{
					this.sourceQuery = Emw.gg(parser, context);
					// The source query must have as many columns as the list, so (a, b) = SELECT
					// x, y, z is rejected.
					bool flag5 = this.sourceQuery.Xz().M() != this.assignments.M();
					if (flag5)
					{
						throw parser.Y(EVb.e("SQL column count does not match.", new object[0]));
					}
					for (int i = 0; i < this.assignments.M(); i++)
					{
						// Columns are paired by position, and '*' is rejected on either side at
						// any position.
						bool flag6 = !this.assignments.w(i).K().Equals("*") && !this.sourceQuery.Xz().w(i).K().Equals("*");
						if (!flag6)
						{
							throw EVb.j("QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
						}
					}
				}
			}
			else
			{
				this.ParseAssignments(parser);
				this.options = Emw.Q(parser, this);
				eqE = parser.i();
				bool flag7 = eqE.V("FROM");
				if (flag7)
				{
					parser.B();
					// A temporary ERm is used only to parse the FROM list, and only its tables are
					// kept.
					ERm erm = new ERm(null);
					Emw.c(context, erm, parser);
					this.fromTables = erm.p();
				}
				this.whereClause = Emw.B(parser, (EnZ)this);
				Emw.R((EnZ)this, parser);
			}
		}

		/// <summary>
		/// Visits the statement, the target table, each assignment and the WHERE clause in that
		/// order. The assignments list is enumerated directly, so it must be set.
		/// </summary>
		public override void vn(Enw visitor)
		{
			visitor.vu((EnZ)this);
			visitor.vu(this.epi);
			EIS<EIJ> assignmentEnumerator = this.assignments.Q();
			try
			{
				while (assignmentEnumerator.MoveNext())
				{
					EIJ assignment = assignmentEnumerator.Current;
					visitor.vu(assignment);
				}
			}
			finally
			{
				if (assignmentEnumerator != null)
				{
					((IDisposable)assignmentEnumerator).Dispose();
				}
			}
			visitor.vu(this.whereClause);
		}

		public override EIT<EIJ> Xz()
		{
			EIT<EIJ> result;
			if (this.assignments != null)
			{
				result = this.assignments;
			}
			else
			{
				result = base.Xz();
			}
			return result;
		}

		public override void vy(EIT<EIJ> columns)
		{
			this.assignments = columns;
		}

		public override EIq Pk()
		{
			EIq result = this.whereClause;
			return result;
		}

		public override void vq(EIq condition)
		{
			this.whereClause = condition;
		}

		public override void vo(EIq condition)
		{
			bool flag = this.whereClause == null;
			if (flag)
			{
				this.whereClause = condition;
			}
			else
			{
				this.whereClause = new EIl(this.whereClause, Eou.erj, condition);
			}
		}

		public ERR p()
		{
			ERR result = this.sourceQuery;
			return result;
		}

		public EIT<ERZ> Q()
		{
			EIT<ERZ> result = this.fromTables;
			return result;
		}

		public override object XS()
		{
			EqP eqP = new EqP(null);
			eqP.vI(this);
			return eqP;
		}

		protected override void vI(EnZ eval)
		{
			base.vI(eval);
			EqP eqP = (EqP)eval;
			this.sourceQuery = ((eqP.sourceQuery == null) ? null : ((ERR)eqP.sourceQuery.XS()));
			this.assignments = ((eqP.assignments == null) ? null : ((EIT<EIJ>)eqP.assignments.XS()));
			this.whereClause = ((eqP.whereClause == null) ? null : ((EIq)eqP.whereClause.XS()));
			this.fromTables = (EIT<ERZ>)eqP.fromTables.XS();
			this.options = ((eqP.options == null) ? null : ((ERS)eqP.options.XS()));
		}

		/// <summary>
		/// Rejects a missing name, then rebuilds the target with the name as its own alias, so any
		/// alias on the parsed reference is dropped.
		/// </summary>
		private void ParseTableName(Eqb parser)
		{
			ERZ erz = Emw.j(parser, this.epf);
			bool flag = cwn.sH(erz.x());
			if (flag)
			{
				throw parser.Y(EVb.e("Expected table name but statement ended prematurely.", new object[0]));
			}
			this.eph = erz.x();
			this.epi = new ERZ(erz.e(), erz.V(), this.eph, this.eph);
		}

		/// <summary>
		/// Each parsed item is re-wrapped as an Eow built from its left side's PC() and K() and
		/// from eiu.s(). Parsing stops at the first token that is not a comma.
		/// </summary>
		private void ParseAssignments(Eqb parser)
		{
			this.assignments = new EIT<EIJ>();
			while (true)
			{
				EIu eiu = (EIu)Emw.U(parser, (EnZ)this);
				Eow eow = (Eow)eiu.e();
				Eow value = new Eow(eow.PC(), eow.K(), eiu.s());
				this.assignments.Add(value);
				EqE eqE = parser.i();
				bool flag = !eqE.V(",");
				if (!flag)
				{
					parser.B();
				}
				else
				{
					break;
				}
			}
		}

		private EIq whereClause;

		private EIT<EIJ> assignments;

		private ERR sourceQuery;

		/// <summary>
		/// Starts empty, so Q() returns an empty list when there is no FROM.
		/// </summary>
		private EIT<ERZ> fromTables = new EIT<ERZ>();

		private ERS options;
	}
}

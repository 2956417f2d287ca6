/*
 * Checks a parsed statement and decides, node by node, which columns, comparisons, tables,
 * grouping expressions and orderings it accepts and which it hands on to the base validator. Ns
 * runs first: it caches the statement's table and its two expressions, which NM and NN read later.
 * Nq turns two command kinds into a one-column select and sends it back through Ns. Every refusal
 * returns false after calling D with Xcm.b and Q on the refused node. Failed metadata lookups are
 * swallowed and count as refusals in NM.
 */
using System;

namespace dgp220H
{
	//
	// Decides which parts of a statement can be evaluated by the server.
	//
    internal sealed class MongoQueryValidator : XeN
    {
		/// <summary>
		/// Set by Ns and read by NM, NN and NE. Those hooks rely on Ns having run first, and NN
		/// uses the table without a null check.
		/// </summary>
		private XgD table;
		private XqT primaryExpression;
		private XqT secondaryExpression;
		//
		// Validate the request.
		//
		protected internal override Xeq Ns(Xgv statement)
        {
            this.table = statement.bl();
			this.primaryExpression = statement.B();
			this.secondaryExpression = statement.L();
			Xeq result = null;

            // Xgh statements end here with Xcm.a, and no table lookup is done.
            if (statement is Xgh)
            {
				result = D(Xcm.a);
            }
			else if (lgj.U(this.table, this.buv) != null)
			{
				// Both branches run the statement wrapped in an Xcg with 1. The only difference is
				// whether lbw or lbj runs it, chosen by whether the table's e() is set.
				if (this.table.e() != null)
				{
					lbw command = new lbw();
					command.Ed(this.buv);

					try
					{
						result = command.Nu(new Xcg(new XgT(((XbD)(statement))), 1));
					}
					catch (Exception ex)
					{
						// Any failure is rethrown as SystemException with the message built by
						// aZX.D, and the cause is kept as the inner exception.
						throw new System.SystemException(aZX.D(ex), ex);
					}
				}
				else
				{
					lbj command = new lbj();
					command.Ed(this.buv);

					try
					{
						result = command.Nu(new Xcg(new XgT(((XbD)(statement))), 1));
					}
					catch (Exception ex)
					{
						throw new System.SystemException(aZX.D(ex), ex);
					}
				}
			}
			else
			{
				try
				{
					// The boolean property under the empty name defaults to false, so the base
					// validator is used. If the property is true, or reading it throws, the result
					// becomes Xcm.c instead.
					bool passThrough = yh.@or(this.Ng().si(""), false);
					if (!passThrough)
					{
						return base.Ns(statement);
					}
				}
				catch (Exception ex)
				{
					// Do nothing.
				}
				result = D(Xcm.c);
			}

            return result;
        }

		public override Xeq Nq(Xcg command)
		{
			// For command kinds Xsv.R and Xsv.Q, a select with a single Xsy column is built from
			// the inner statement's bl() and bZ(). It is then validated through Ns, so the cached
			// fields describe this new query.
			if (command.h().o() == Xsv.R || command.h().o() == Xsv.Q)
			{
				Xgb query = new Xgb((qa)null);
				Xqe<Xqj> columns = new Xqe<Xqj>();
				columns.Add(new Xsy());
				query.gs(columns);

				query.gN(command.h().I().bl());
				query.gO(command.h().I().bZ());

				return (Ns(query));
			}
			else
			{
				return (base.Nq(command));
			}
		}

		protected internal override bool NO(Xqj column)
		{
			// Applies only when Xse.Q accepts the column's name. The function is refused if its
			// first argument is a literal or another function, or if it is a column reference that
			// lqO.o flags for the first character of PeriodsSeparator (default ".").
			if (column is XqZ && Xse.Q(column.K()))
			{
				XqZ function = (XqZ)(column);
				XqT argument = function.X().K(0);
				if ((argument is Xsj || argument is XqZ))
				{
					D(Xcm.b);
					Q(column);

					return false;
				}
				else if ((argument is XhX))
				{
					XhX reference = (XhX)(argument);
					string separator = ".";
					if (null != this.buv)
					{
						separator = yh.oL(this.buv.si("PeriodsSeparator"), ".");
					}
					if ((lqO.o(reference.K(), separator[0])))
					{
						D(Xcm.b);
						Q(column);

						return false;
					}
				}
			}
			return base.NO(column);
		}

		/// <summary>
		/// Only comparisons get the checks below, and every refusal also passes the cached
		/// secondary and primary expressions to Q.
		/// </summary>
		protected internal override bool NM(XqT expression)
		{

			if (!(expression is Xqq))
			{
				return (base.NM(expression));
			}
			Xqq comparison = (Xqq)(expression);
			XqT left = comparison.Q();
			XqT right = comparison.v();

			// A function on the left is accepted only if its yh.bh name matches an entry in lqh.H
			// or lqh.v. Both lists are scanned in full, without stopping early.
			if ((left is XqZ))
			{
				string functionName = yh.bh(((XqZ)(left)).K());

				bool isKnownFunction = false;
				string[] names = lqh.H;
				int count = names.Length;
				int index = 0;
				while ((index < count))
				{
					string name = names[index];
					if ((yh.oC(name, functionName)))
					{
						isKnownFunction = true;
					}

					index++;
				}
				names = lqh.v;
				count = names.Length;
				index = 0;
				while ((index < count))
				{
					string name = names[index];
					if ((yh.oC(name, functionName)))
					{
						isKnownFunction = true;
					}

					index++;
				}

				if (isKnownFunction)
				{
					return true;
				}

				D(Xcm.b);
				Q(expression);

				if (null != this.secondaryExpression)
				{
					Q(this.secondaryExpression);
				}
				if (null != this.primaryExpression)
				{
					Q(this.primaryExpression);
				}
				return false;
			}

			// A comparison with a column reference on the right, or anything other than a column
			// reference on the left, is refused.
			if ((right is XhX))
			{
				D(Xcm.b);
				Q(expression);

				if (null != this.secondaryExpression)
				{
					Q(this.secondaryExpression);
				}
				if (null != this.primaryExpression)
				{
					Q(this.primaryExpression);
				}
				return false;
			}

			if (!(left is XhX))
			{
				D(Xcm.b);
				Q(expression);

				if (null != this.secondaryExpression)
				{
					Q(this.secondaryExpression);
				}
				if (null != this.primaryExpression)
				{
					Q(this.primaryExpression);
				}
				return false;
			}
			XhX reference = (XhX)(left);
			XFN columnInfo = null;

			if (null != this.buv)
			{
				try
				{
					// The database comes from the table's qualifier, or else the "database"
					// property. The table comes from the reference's qualifier, or else the
					// statement's table.
					string database = (null != this.table.L() ? this.table.L() : this.buv.si("database"));
					OO metadata = DT.T(this.buv, null, database, ((null == reference.kM()) ? this.table.Y() : reference.kM().Y()));
					columnInfo = metadata.o(reference.K());

				}
				catch (Exception ex)
				{
					// Do nothing.
				}
			}

			if (null == columnInfo)
			{
				D(Xcm.b);
				Q(expression);

				if (null != this.secondaryExpression)
				{
					Q(this.secondaryExpression);
				}
				if (null != this.primaryExpression)
				{
					Q(this.primaryExpression);
				}

				return false;
		}

			// Refused cases are BIT against a column whose S() is 16 that is neither binary nor
			// accepted by lrZ.R; BYTES, CHAR, CLOB or DECIMAL against a binary column or one whose
			// S() is 6, 7, 8, 11, 12, 15 or 16; and TIMESTAMP against an Xgs right side. For
			// example, a CHAR comparison on a column with S() of 12 is refused.
			bool supported = true;

			/*
			 * A native BYTES column resolve will fail for certain data types.
			 */
			bool isBinary = (yh.oC(lrZ.K(7), columnInfo.U()) || yh.oC(lrZ.K(7), columnInfo.gH("other:datasourcedatatype")));
			if ((expression.T() == XNu.BIT))
			{
				if ((columnInfo.S() == 16) && (!isBinary && !lrZ.R(columnInfo.U())))
				{
					supported = false;
				}
			}
			else if ((expression.T() == XNu.BYTES || expression.T() == XNu.CHAR || expression.T() == XNu.CLOB || expression.T() == XNu.DECIMAL))
			{
				if (columnInfo.S() == 8 || columnInfo.S() == 11 || columnInfo.S() == 12 || columnInfo.S() == 15 || columnInfo.S() == 7 || columnInfo.S() == 6 || columnInfo.S() == 16 || isBinary)
				{
					supported = false;
				}
			}
			else if ((expression.T() == XNu.TIMESTAMP) && ((right is Xgs)))
			{
				supported = false;
			}
			if (supported)
			{
				return true;
			}

			D(Xcm.b);
			Q(expression);

			if (null != this.secondaryExpression)
			{
				Q(this.secondaryExpression);
			}
			if (null != this.primaryExpression)
			{
				Q(this.primaryExpression);
			}

			return false;
		}

		/// <summary>
		/// Tables flagged by oL() pass only if lgj.U resolves them and e().Q().or() is true.
		/// Otherwise e() is refused.
		/// </summary>
		protected internal override bool NE(XgD tableReference)
		{
			if (tableReference.oL())
			{
				if ((lgj.U(tableReference, this.buv) != null) && (tableReference.e().Q().@or()))
				{
					return true;
				}

				D(Xcm.b);
				Q(tableReference.e());

				return false;
			}
			else
			{
				return (base.NE(tableReference));
			}
		}

		/// <summary>
		/// Only plain column references are passed to the base check.
		/// </summary>
		protected internal override bool NA(XqT expression)
		{
			if (!(expression is XhX))
			{
				D(Xcm.b);
				Q(expression);

				return false;
			}

			return (base.NA(expression));
		}

		/// <summary>
		/// Ordering by a function is always refused.
		/// </summary>
		protected internal override bool NN(XgX ordering)
		{
			XqT expression = ordering.h();

			if ((expression is XqZ))
			{
				D(Xcm.b);
				Q(ordering);

				return false;
			}
			else if ((expression is XhX))
			{
				XFN match = null;
				XFN[] columns = new XFN[0];
				try
				{
					// If the column list can't be read it stays empty, no match is found, and the
					// base check decides.
					columns = this.Ng().ux(null, ((null != this.table.L()) ? this.table.L() : this.Ng().si("database")), this.table.Y());
				}
				catch (Exception ex)
				{
					// Do nothing.
				}
				foreach (XFN column in columns)
				{
					if ((yh.oC(column.X(), ((XhX)(expression)).K())))
					{
						match = column;
						break;
					}
				}

				if ((null != match) && (!(yh.bD(match.gH("__SOURCE_BSON_TYPE_NAME")))))
				{
					int bsonType = lrZ.C(match.gH("__SOURCE_BSON_TYPE_NAME"));
					// A column whose __SOURCE_BSON_TYPE_NAME maps through lrZ.C to 4 can't be
					// ordered here.
					if (bsonType == 4)
					{
						D(Xcm.b);
						Q(ordering);

						return false;
					}
				}
			}

			return (base.NN(ordering));
		}
	}
}

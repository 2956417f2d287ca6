/*
 * Handles statements aimed at the table store reached through R.Ei().cb(). Prepare normalizes the
 * target table name and rebuilds h and the statement around it. It also registers the listed
 * columns in a SymbolTable and builds a ValueConverter for each literal column whose known type
 * code is 5, 6, 7, 8 or 15. CreateCommand then sends inserts to BindValues and create, release and
 * remove statements to the store. Any other statement is forwarded as a normal command.
 */
namespace QueryEngine {
using System;
using System.Text;

internal sealed class ResultBindingCommand : CommandBase
{
	private SymbolTable symbols = null;
	private ValueConverter[] converters = null;

	/// <summary>
	/// Runs validation and Prepare and stores a one-row request in cnr, but returns null instead of
	/// a result set.
	/// </summary>
	public override IResultSet Execute()
	{
		ValidateOperation();
		ValidateSetup();
		Prepare();
		cnr = new DbCommandRequest(this.f, 1);
		IResultSet rt = null;
		return rt;
	}

	protected internal override void Prepare()
	{
		if (null != this.f.U())
		{
			string tableName = this.f.U().vT();
			if (null != tableName)
			{
				tableName = SchemaUtil.r(tableName);
				this.h = new IQueryClause(this.h.t(), this.h.L(), tableName);
				// Naming the LastResultInfo table first creates the results table if it does not
				// already exist.
				if (StringHelper.mK("LastResultInfo", tableName))
				{
					BulkRowsTable results = R.H();
					if (!results.TableExistsByName("LastResultInfo"))
					{
						results.CreateResultsTable();
					}
				}
				ColumnCheck command = (ColumnCheck)this.f.vg();
				command.U().vw(this.h);
				this.f = command;

				if (null != this.f.o())
				{
					ColumnSet knownCols = GetKnownColumns();
					IReferenceList<INode> cols = this.f.o().vv();
					int count = cols.H();
					converters = new ValueConverter[count];

					this.symbols = R.Ei().cb().GetOrCreateTable(this.h,true);
					for (int i = 0; i < count; i++)
					{
						INode col = cols.r(i);
						this.symbols.TryAddNamed(col);
						// Converters are only built for non-parameter columns that hold a string
						// literal and appear in the known columns. Every other slot stays null,
						// and GetValue reads a null slot as no conversion.
						if (!col.vO() && col.B().S() is string)
						{
							// Grab the corresponding real column
							if (null != knownCols && knownCols.x(col.C()))
							{
								ColumnDefinition cd = knownCols.B(col.C());
								int st = cd.G();
								if (7 == st || 8 == st || 15 == st || 6 == st || 5 == st)
								{
									// Date/Time/DateTime conversion
									int auto = cd.W();
									converters[i] = new ValueConverter(R.GetSecondaryCommand(), R.GetPrimaryCommand(), st,  auto);
								}
							}
						}
					}
				}
			}
		}
	}

	protected internal override IResultSet CreateCommand()
	{
		CachedTableStore factory = R.Ei().cb();
		ColumnSpec stmt = this.f.U();
		IResultSet rt;

		// Only the insert branch depends on Prepare having set symbols; the store branches return
		// a CountCursor of 0.
		if (stmt is IBulkInsert)
		{
			rt = BindValues((IBulkInsert) stmt, this.symbols);
		}
		else if (stmt is ConnectionOption)
		{
			factory.CreateTable((ConnectionOption) stmt);
			rt = new CountCursor(0);
		}
		else if (stmt is IBulkDelete)
		{
			factory.ReleaseTable((IBulkDelete) stmt);
			rt = new CountCursor(0);
		}
		else if (stmt is RemoveRequest)
		{
			factory.RemoveTable((RemoveRequest) stmt);
			rt = new CountCursor(0);
		}
		else
		{
			rt = factory.CreateCommandWith(new DbCommandRequest(this.f, cno, null, null), this.X, cnn);
		}
		return rt;
	}

	private IResultSet BindValues(IBulkInsert stmt, SymbolTable lqe)
	{
		if (null != symbols)
		{
			IReferenceList<INode> cols = stmt.vv();
			int parmCounter = 0, k;
			// The buffer has one slot per column in the symbol table, and each value goes to the
			// slot found by column name, not by position. For example, with columns (a, ?, b) and
			// one parameter, a and b come from their literals and ? takes X entry 0; a second
			// marker would throw.
			NodeList buf = new NodeList(lqe.LookupCount());
			buf.S(lqe.LookupCount());
			for (int i = 0; i < cols.H(); i++)
			{
				INode col = cols.r(i);
				k = lqe.IndexOf(col.C());
				string s = null;

				if (col.vO())
				{
					if (parmCounter >= this.X.H())
					{
						string EvdeFenStatement = "EvdeFenStatement";
						string __st = "Unable to bind the parameter: {0}.";
						throw new ConnectionException(EvdeFenStatement, ErrorFactory.y(__st, new object[] {((ParameterMarker)col.vT()).M()}));
					}
					QueryParameter2 parm = this.X.r(parmCounter++);
					if (null == parm)
					{
						string EvdeFenStatement = "EvdeFenStatement";
						string __st = "Unable to bind the parameter: {0}.";
						throw new ConnectionException(EvdeFenStatement, ErrorFactory.y(__st, new object[] {((ParameterMarker)col.vT()).M()}));
					}
					else
					{
						s = ColumnSchema.e(parm.a(), null, ConfigurationLookup.v.o(SettingKey.Wmz, ColumnSchema.P), System.Globalization.CultureInfo.CurrentCulture);
					}
				}
				else
				{
					s = GetValue(col, i);
					// Someone wants to insert a real null, let them have it.
					if (this.p("NULL_VALUE") && s == null)
					{
						s = NullMarker.c;
					}
				}
				buf.F(k, s);
			}
			lqe.AddCommandEntry(buf);
		}
		// When symbols is null nothing is stored, yet a count of 1 is still returned.
		IResultSet rt = new CountCursor(1);
		return rt;
	}

	private ColumnSet GetKnownColumns()
	{
		ColumnSet rt = null;
		try
		{
			// A failed lookup is reported through R.Ju and yields null, which only means Prepare
			// builds no converters.
			rt = R.G(this.h.t(),this.h.L(), this.h.a());
		}
		catch (System.Exception e)
		{
			R.Ju(StringHelper.Cd(e),1);
		}
		return rt;
	}

	private string GetValue(INode col, int n)
	{
		ColumnSchema wbr = col.B();
		object wnt = wbr.S();

		string rt;
		if (wbr.j() == LiteralKind.Null)
		{
			rt = null;
		}
		else if (wnt is string)
		{
			if (null != converters[n])
			{
				rt = converters[n].Convert((string)wnt);
			}
			else
			{
				rt = wbr.S((string)null);
			}
		}
		else
		{
			rt = wbr.S((string)null);
		}
		return rt;
	}
}
}

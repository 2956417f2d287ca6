/*
 * Reads a table through the base query, or through a CachedResultSet when cached entries lack some
 * of the selected columns. PrepareExecution sets __ifEq when the first cached entry has no value
 * for one of the source's columns. It then adds to the source the WHERE clause that
 * BuildFilterQuery builds from that entry. BuildResult chooses its result from __ifEq, so it must
 * run after PrepareExecution.
 */
namespace QueryEngine {
using System;
using System.Globalization;

internal sealed class TableReaderCommand : QueryCommand
{
	private bool __ifEq = false;

	protected internal override void PrepareExecution()
	{
		base.PrepareExecution();

		cY();

		ColumnSet cnn = null;
		string __tname = this.h == null ? null : this.h.a();

		if (null != cnq && null != __tname)
		{
			// cnq is searched with the lower-cased table name, so only a lower-case key matches.
			string name = __tname.ToLower();
			if (cnq.ContainsKey(name))
			{
				cnn = cnq.U(name);
			}
		}
		ColumnDef fromPart = this.f.i();
		if (null != fromPart && fromPart.PJ())
		{
			Off<IEntry> file = GetCachedEntries();
			if (null != file && file.S() > 0)
			{
				IEntry fit = file.PQ(0);
				if (null != cnn && this.f.i().vv().H() > 0)
				{
					IReferenceEnumerator<INode> e2 = this.f.i().vv().S();
					try
					{
						while (e2.MoveNext())
						{
							INode rup = e2.Current;
							if (null == fit.hA(rup.C()))
							{
								__ifEq = true;
								break;
							}
						}
					}
					finally
					{
						// Disposal runs even when the loop stops early at the first missing value.
						if (null != e2)
						{
							((IDisposable)e2).Dispose();
						}
					}

					if (__ifEq)
					{
						ColumnCheck fromPart1 = BuildFilterQuery(__tname, cnn, fit);
						ErrorFormatter2 fromBuilder = ErrorFormatter2.B();

						fromPart.vc(false);
						fromBuilder.d(fromPart);
						fromBuilder.L(fromPart1.i().vP());

						L(ColumnCheck.n(fromBuilder.x()));
					}
				}
				else if (null == cnn)
				{
					string @f = "";
					const string __st = "The table '{0}' was not found in the metadata database.";
					object __oj = __tname;
					throw new ConnectionException(@f, ErrorFactory.y(__st, new object[] { __oj }));
				}
			}
		}
	}

	protected internal override IResultSet BuildResult()
	{
		IResultSet rt = null;
		if (!__ifEq)
		{
			rt = base.BuildResult();
		}
		else
		{
			Off<IEntry> file;
			BatchRequest yfbEnv = R.GetAttributes();

			if (null != yfbEnv)
			{
				file = GetCachedEntries();
			}
			else
			{
				// Without attributes the cached result set is built over an empty list.
				file = new Off<IEntry>();
			}

			ColumnCheck fromPart = GetSourceCommand();
			rt = new CachedResultSet(file, fromPart.U(), (IProviderContext)R, this);
		}
		return rt;
	}

	private Off<IEntry> GetCachedEntries()
	{
		string __tname = this.h == null ? null : this.h.a();
		Off<IEntry> rt;
		BatchRequest yfbEnv = R.GetAttributes();
		if (null != yfbEnv)
		{
			if (null != this.h && !StringHelper.Ev(__tname))
			{
				rt = yfbEnv.KN(__tname);
			}
			else
			{
				rt = yfbEnv.L();
			}
		}
		else
		{
			rt = null;
		}
		return rt;
	}

	private static ColumnCheck BuildFilterQuery(string tableName, ColumnSet knownCols, IEntry filePart)
	{
		TextBuilder buf = new TextBuilder();
		// Example: table T with Id (type code 2, value 5) and a text column Name (value O'Neil),
		// both selected by knownCols.Wd, gives SELECT * FROM [T] WHERE [Id] = 5 AND [Name] =
		// 'O''Neil'.
		buf.Ys("SELECT * FROM [").Ys(tableName).Ys("] WHERE ");
		bool firstTime = true;
		int i;

		for (i = 0;i < knownCols.k(); i++)
		{
			if (knownCols.Wd(i))
			{
				if (!firstTime)
				{
					buf.Ys(" AND ");
				}
				string columnName = knownCols.H(i);
				buf.Ys("[").Ys(columnName).Ys("] = ");
				bool needsquote;
				// The listed type codes are written without quotes when numeric or boolean; every other
				// value is quoted and has single quotes doubled.
				switch (knownCols.L(i))
				{
					case 2:
					case 3:
					case 7:
					case 8:
					case 10:
					case 11:
					case 12:
					case 15:
						needsquote = false;
						break;
					default:
						needsquote = true;
						break;
				}
				if (needsquote)
				{
					buf.Ys("'").Ys(EscapeLiteral(filePart.hA(columnName))).Ys("'");
				}
				else
				{
					// A numeric or boolean value is written as is and any other value is quoted; a
					// null value leaves the comparison with no right-hand side.
					string value = filePart.hA(columnName);
					if (value == null || IsPlainLiteral(value))
					{
						buf.Ys(value);
					}
					else
					{
						buf.Ys("'").Ys(EscapeLiteral(value)).Ys("'");
					}
				}
				firstTime = false;
			}
		}

		// If knownCols.Wd selects no column, no WHERE condition can be built, so the method
		// throws.
		if (firstTime)
		{
			throw new ConnectionException("", ErrorFactory.y("Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] { tableName }));
		}

		ColumnCheck rt = ColumnCheck.n(buf.ToString());

		return rt;
	}

	private static bool IsPlainLiteral(string value)
	{
		decimal parsed;
		bool flag;
		// Parses as an invariant-culture decimal with NumberStyles.Float, so 1e3 and -2.5 count
		// but 1,000 does not; true and false match in any letter case.
		return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) || bool.TryParse(value, out flag);
	}

	private static string EscapeLiteral(string value)
	{
		// Doubling each single quote keeps the value inside the SQL string literal.
		return value == null ? null : value.Replace("'", "''");
	}
}
}

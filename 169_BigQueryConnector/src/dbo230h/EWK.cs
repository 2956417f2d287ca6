/*
 * Formats SQL statements for BigQuery by overriding hooks of the base formatter EWh. Literals are
 * converted using the target column's metadata in currentColumn, which each caller sets just
 * before formatting a value and tZ clears afterwards. INSERT and MERGE rows go through an EWE, so
 * dotted column names become nested tuples. Errors raised while formatting are stored in
 * pendingError instead of thrown, and P rethrows them. The class also builds ALTER TABLE text,
 * expands an INSERT fed by a source reader into one row per reader row, and prints a placeholder
 * condition.
 */
using System;
using System.rQ;
using System.oi;
using b.K;
using System.bU;
using System.hN;
using System.BC;
using System.ph;
using System.Td;
using System.xP;
using System.wK;
using System.Linq;
using System.UV;
using System.WB;
using System.aT;
using System.RC;
using System.gg;
using System.fa;
using System.ED;
using System.LC;
using dbo230h;
using wh229Ns;
using System.NC;
using System.ST;
using System.Ic;
using System.Vb;
using System.RT;
using System.pC;
using System.DK;
using System.hg;
using System.US;
using System.wE;
using System.fK;
namespace dbo230h
{
	internal sealed class EWK : EWh
	{

		/// <summary>
		/// Reader supplying rows for up; set through E.
		/// </summary>
		private bW sourceReader;

		/// <summary>
		/// Created in H only for SDK and SDO statements. th or tC fills its root list, which te
		/// later depends on.
		/// </summary>
		private EWE rowBuilder;

		/// <summary>
		/// Column metadata for the literal about to be formatted. It is null when unknown, and tZ
		/// always clears it.
		/// </summary>
		private SZu currentColumn;

		private hP jsonParser;

		public void E(bW e)
		{
			sourceReader = e;
		}

		public void P()
		{
			if (pendingError != null)
			{
				throw pendingError;
			}
		}

		/// <summary>
		/// Lets string-returning overrides record a failure and return "", so formatting can
		/// finish. P throws the error afterwards.
		/// </summary>
		private PP pendingError = null;

		public EWK(Sfi e) : base(e)
		{
		}

		public void H(Sfv e)
		{
			// An Sij or SOR statement without a condition gets a ZC condition, which xy prints as
			// its x text.
			if (e.xM() == null && (e is Sij || e is SOR))
			{
				e.tw(new EWK.ZC());
			}
			if (e is SDK || e is SDO)
			{
				rowBuilder = new EWE(this.xl(e.xe()));
			}
			// X formats the statement, so rowBuilder must already exist when the overrides run.
			X(e);
		}

		private void ValidateJsonValue(string value)
		{
			if (jsonParser == null)
			{
				jsonParser = new hP();
			}
			// The parser is reused, so it is reset and its options are set again on each call.
			jsonParser.i();
			jsonParser.U(false);
			jsonParser.W(false);
			value = value.Trim();
			jsonParser.a(value);
			try
			{
				jsonParser.L();
				jsonParser.O();
			}
			catch (WfZ)
			{
				throw new PP("GoogleBigQuery", "Could not parse aggregate " + value + " as JSON value");
			}
		}

		private SiS ConvertLiteral(Sjx literal)
		{
			SjE value = literal.uw();
			int columnType;
			bool withTimeZone, repeated, json, interval;
			SfR<SiS> arguments;
			Pa date;
			// With no metadata, the type is -99 and every flag is false, which matches none of the
			// codes below. The value then falls through to a plain String literal.
			if (currentColumn != null)
			{
				columnType = currentColumn.I();
				withTimeZone = aa.Pg(currentColumn.xn("other:timestamp"), false);
				repeated = aa.PV(currentColumn.xn("other:mode"), "REPEATED");
				json = aa.PV(currentColumn.xn("other:dataType"), "JSON");
				interval = aa.PV(currentColumn.xn("other:dataType"), "INTERVAL");
			}
			else
			{
				columnType = -99;
				withTimeZone = false;
				repeated = false;
				json = false;
				interval = false;
			}
			// A NULL literal is returned unchanged, whatever the column type.
			if (value.k() == SjW.Null)
			{
				return literal;
			}
			// Checks run in this order, so a type code matched here wins over the interval,
			// repeated and json flags.
			if (columnType == 11 || columnType == 12 || columnType == 10 || columnType == 2 || columnType == 8 || columnType == 15 || columnType == 7 || columnType == 21)
			{
				return new Sjx(new SjE(SjW.Number, value.m("")));
			}
			if (columnType == 3)
			{
				return new Sjx(new SjE(SjW.Boolean, value.m("")));
			}
			if (columnType == 6)
			{
				date = Pa.G(value.m(""));
				// Example: a parsed value prints as "2020-01-02 03:04:05.000000", with the offset
				// appended only when other:timestamp is set.
				string format = withTimeZone ? "yyyy-MM-dd HH:mm:ss.ffffffzzz" : "yyyy-MM-dd HH:mm:ss.ffffff";
				return new Sjx(new SjE(SjW.DateTime, date.yj(format)));
			}
			if (columnType == 5)
			{
				date = Pa.G(value.m(""));
				return new Sjx(new SjE(SjW.DateTime, date.yj("yyyy-MM-dd")));
			}
			if (columnType == 17)
			{
				date = Pa.G(value.m(""));
				return new Sjx(new SjE(SjW.DateTime, date.yj("")));
			}
			// Type code 1 is wrapped in a FROM_BASE64 call that takes the text as a string.
			if (columnType == 1)
			{
				arguments = new SfR<SiS>();
				arguments.Add(new Sjx(new SjE(SjW.String, value.m(""))));
				return new SiZ("FROM_BASE64", arguments);
			}
			// Becomes CAST with "INTERVAL" as the second argument.
			if (interval)
			{
				arguments = new SfR<SiS>();
				arguments.Add(new Sjx(new SjE(SjW.String, value.m(""))));
				arguments.Add(new Sjx(new SjE(SjW.String, "INTERVAL")));
				return new SiZ("CAST", arguments);
			}
			if (repeated)
			{
				// Repeated columns are only checked as JSON. Returning null tells tZ to emit the
				// raw text.
				ValidateJsonValue(value.m(""));
				return null;
			}
			if (json)
			{
				arguments = new SfR<SiS>();
				arguments.Add(new Sjx(new SjE(SjW.String, value.m(""))));
				return new SiZ("PARSE_JSON", arguments);
			}
			return new Sjx(new SjE(SjW.String, value.m("")));
		}

		public override string tZ(Sjx e)
		{
			// Only literals for which ug() holds are converted, and only when column metadata is
			// known.
			if (currentColumn != null && e.ug())
			{
				try
				{
					SiS converted = ConvertLiteral(e);
					if (converted == null)
					{
						return e.uw().m("");
					}
					if (!(converted is Sjx))
					{
						try
						{
							// Clearing the column first means any nested literal that reaches tZ
							// during Oy is left unconverted.
							currentColumn = null;
							return Oy(converted);
						}
						catch (PP ex)
						{
							pendingError = ex;
							return "";
						}
						catch (System.Exception ex)
						{
							pendingError = new PP("GoogleBigQuery", aa.KD(ex), ex);
							return "";
						}
					}
					e = (Sjx)converted;
				}
				catch (PP ex)
				{
					if (pendingError == null)
					{
						pendingError = ex;
					}
				}
			}
			currentColumn = null;
			return base.tZ(e);
		}

		public override string te(SfR<Sih> e)
		{
			// Metadata is found by the lower-cased table name. When the lookup gives null, no
			// literal is converted.
			ma columns = elu.k(cbo.xe().nU().ToLower());
			KKl builder = new KKl();
			rowBuilder.J();
			SfZ<Sih> items = e.P();
			try
			{
				while (items.MoveNext())
				{
					Sih item = items.Current;
					SiS value = item.uK();
					if (columns != null && value is Sjx)
					{
						// Only literal values get column context; expressions are formatted
						// without it.
						currentColumn = columns.Q(item.A());
					}
					else
					{
						currentColumn = null;
					}
					// Values are stored by name. rowBuilder.m then writes them in schema order,
					// with NULL for columns the statement omits.
					rowBuilder.F(item.A(), Oy(item.uK()));
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable)items).Dispose();
				}
			}
			rowBuilder.m(builder);
			return builder.ToString();
		}

		public override string th(SfR<Sih> e)
		{
			// For SDO, the header comes from rowBuilder, which also records the roots that te
			// writes values for.
			if (cbo is SDO)
			{
				KKl builder = new KKl();
				rowBuilder.O(e, builder);
				return builder.ToString();
			}
			return base.th(e);
		}

		public override string tC(SfR<Sih> e)
		{
			if (e == null)
			{
				e = new SfR<Sih>();
			}
			SDE insert = (SDE)cbo;
			// When no columns are given, the list is built from the table schema, skipping names
			// that start with "_PARTITION".
			if (e.B() == 0)
			{
				string tableName = cbo.xe().Q();
				ma columns = elu.k(tableName.ToLower());
				SfR<SiS[]> rows = insert.k();
				SiS[] values = null;
				if (rows.B() > 0)
				{
					values = rows.P(0);
					// An empty first row counts as no values, so only bare column names are added.
					if (values.Length == 0)
					{
						values = null;
					}
				}
				int columnCount = 0;
				for (int i = 0; i < columns.s(); i++)
				{
					string name = columns.E(i);
					if (name.StartsWith("_PARTITION"))
					{
						continue;
					}
					columnCount++;
					if (values == null)
					{
						e.Add(new SDS(name));
					}
					else if (i < values.Length)
					{
						e.Add(new SDS(name, values[i]));
					}
				}
				// Example: with schema a, b and _PARTITIONTIME, two values give columnCount 2 and
				// pass, while three values throw.
				if (values != null && values.Length != columnCount)
				{
					throw new PP("GoogleBigQuery", string.Concat("Expected ", columnCount, " INSERT values but got ", values.Length));
				}
			}
			// SDK uses rowBuilder for the header too, so the rows from te follow the same root
			// order.
			if (cbo is SDK)
			{
				KKl builder = new KKl();
				rowBuilder.O(e, builder);
				return builder.ToString();
			}
			return base.tC(e);
		}

		public override string ta(SfR<Sih> e)
		{
			string tableName = null;
			ma columns = null;
			if (cbo is SOR)
			{
				SOR update = (SOR)cbo;
				tableName = update.xe().T();
				columns = elu.k(update.xe().nU().ToLower());
			}
			else
			{
				SDO merge = (SDO)cbo;
				tableName = merge.xe().T();
				columns = elu.k(merge.xe().nU().ToLower());
			}
			KKl builder = new KKl();
			int count = 0;
			SfZ<Sih> items = e.P();
			try
			{
				while (items.MoveNext())
				{
					Sih item = items.Current;
					if (count > 0)
					{
						builder.at(", ");
					}
					SiS value = item.uK();
					if (columns != null)
					{
						currentColumn = columns.Q(item.A());
					}
					// When aa.PV matches the column name to the table name, the column is written
					// as `table`.`column`.
					if (aa.PV(item.A(), tableName))
					{
						builder.at("`");
						builder.at(tableName);
						builder.at("`.");
					}
					builder.at("`");
					builder.at(item.A());
					builder.at("` = ");
					if (value.ug())
					{
						value = new Sjx(value.uw());
					}
					builder.at(Oy(value));
					count++;
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable)items).Dispose();
				}
			}
			return builder.ToString();
		}

		public override string up()
		{
			SDK insert = (SDK)cbo;
			// Runs only when the INSERT has a source query and the first rM call on the reader
			// returns true.
			if (sourceReader != null && sourceReader.rM() && insert.R() != null)
			{
				SfR<Sih> targetColumns = insert.xL();
				SfR<Sih> sourceColumns = insert.R().xL();
				ma columns = elu.k(insert.xe().nU().ToLower());
				if (p == null)
				{
					p = new KKl();
				}
				else
				{
					// p is reused and truncated to length zero.
					p.Y(0);
				}
				bool started = false;
				// The condition above already called rM once, so the body runs before the next
				// call.
				do
				{
					if (started)
					{
						p.at(", ");
					}
					started = true;
					rowBuilder.J();
					for (int i = 0; i < targetColumns.B(); i++)
					{
						Sih target = targetColumns.P(i);
						Sih source = sourceColumns.P(i);
						// Target and source columns are paired by list position. The ordinal comes
						// from the source column's name.
						int ordinal = sourceReader.rD(source.A());
						Sjx literal;
						try
						{
							currentColumn = columns.Q(target.A());
							string text;
							if (currentColumn.I() == 1)
							{
								// Type code 1 is read through EER.c instead of as text.
								text = EER.c(sourceReader, ordinal);
							}
							else if (sourceReader.rn(ordinal))
							{
								text = sourceReader.rt(ordinal);
							}
							else
							{
								text = null;
							}
							if (text == null)
							{
								literal = new Sjx(SjW.Null, (string)null);
							}
							else
							{
								literal = new Sjx(SjW.Unknown, text);
							}
						}
						catch (PP)
						{
							// Any PP while reading the value makes this column NULL.
							literal = new Sjx(SjW.Null, (string)null);
						}
						try
						{
							// tZ converts the literal using the currentColumn set above.
							rowBuilder.F(target.A(), tZ(literal));
						}
						catch (PP ex)
						{
							pendingError = ex;
							return "";
						}
					}
					try
					{
						// Each reader row becomes one parenthesized row, and rows are separated by
						// ", ".
						p.at("(");
						rowBuilder.m(p);
						p.at(")");
					}
					catch (PP ex)
					{
						pendingError = ex;
						return "";
					}
				}
				while (sourceReader.rM());
				M.Y(0);
			}
			return base.up();
		}

		public override string uh()
		{
			SiD statement = (SiD)cbo;
			try
			{
				// A fresh EWh, with W given this and ely set, formats the inner statement, and its
				// output replaces M.
				EWh inner = new EWh(this.t);
				inner.W(this);
				inner.ely = true;
				inner.X((Sfv)statement.X());
				M.Y(0);
				M.at(inner.v());
			}
			catch (PP ex)
			{
				// Only the first error is kept. Non-PP exceptions are wrapped in a PP.
				if (pendingError == null)
				{
					pendingError = ex;
				}
			}
			catch (System.Exception ex)
			{
				if (pendingError == null)
				{
					pendingError = new PP("GoogleBigQuery", aa.KD(ex), ex);
				}
			}
			return base.uh();
		}

		public override string uC()
		{
			SfY alter = (SfY)cbo;
			SYN action = alter.Q();
			SOi table = alter.xe();
			KKl builder = new KKl();
			builder.at("ALTER TABLE ");
			SfR<SiK> columns;
			SiK column;
			EEb columnType;
			Sih oldColumn, newColumn;
			SfG rename;
			string sourceProject, sourceDataset;
			SOi target;
			string targetProject, targetDataset;
			// IF EXISTS is allowed only for actions other than ADD COLUMN and DROP COLUMN; those
			// throw.
			if (alter.k())
			{
				if (SupportsIfExists(alter, action))
				{
					builder.at(" IF EXISTS ");
				}
				else
				{
					throw new PP("GoogleBigQuery", "ALTER TABLE IF EXISTS not supported with ADD COLUMN or DROP COLUMN");
				}
			}
			builder.at(this.tu(table));
			switch (action.O())
			{
				case Sfl.AddColumn:
					columns = action.X();
					for (int i = 0; i < columns.B(); i++)
					{
						if (i > 0)
						{
							builder.at(",");
						}
						builder.at(" ADD COLUMN ");
						if (action.c())
						{
							builder.at(" IF NOT EXISTS ");
						}
						column = columns.P(i);
						columnType = EEj.B(column);
						// Column names are taken from bzl and quoted with backticks.
						builder.at("`").at(column.bzl).at("` ");
						AppendColumnType(columnType, builder);
					}
					break;
				case Sfl.AlterColumn:
					columns = action.X();
					for (int i = 0; i < columns.B(); i++)
					{
						if (i > 0)
						{
							builder.at(",");
						}
						builder.at(" ALTER COLUMN ");
						if (action.v())
						{
							builder.at(" IF EXISTS ");
						}
						column = columns.P(i);
						columnType = EEj.B(column);
						builder.at("`").at(column.bzl).at("` ");
						builder.at(" SET DATA TYPE ");
						AppendColumnType(columnType, builder);
					}
					break;
				case Sfl.DropColumn:
					columns = action.X();
					for (int i = 0; i < columns.B(); i++)
					{
						if (i > 0)
						{
							builder.at(",");
						}
						builder.at(" DROP COLUMN ");
						if (action.v())
						{
							builder.at(" IF EXISTS ");
						}
						column = columns.P(i);
						builder.at("`").at(column.bzl).at("` ");
					}
					break;
				case Sfl.RenameColumn:
					oldColumn = ((Sfa)action).s();
					newColumn = ((Sfa)action).A();
					builder.at(" RENAME COLUMN ");
					if (action.v())
					{
						builder.at(" IF EXISTS ");
					}
					builder.at("`").at(oldColumn.A()).at("`");
					builder.at(" TO ");
					builder.at("`").at(newColumn.A()).at("`");
					break;
				case Sfl.RenameTable:
					rename = (SfG)action;
					// Missing project or dataset parts default to this.C and elz.
					sourceProject = aa.PJ(table.Y(), this.C);
					sourceDataset = aa.PJ(table.U(), elz);
					target = rename.H();
					targetProject = aa.PJ(target.Y(), this.C);
					targetDataset = aa.PJ(target.U(), elz);
					// Throws unless aa.SZ holds for one side or both projects are equal. The
					// dataset check below follows the same rule.
					if (!(aa.SZ(sourceProject) || aa.SZ(targetProject) || sourceProject.Equals(targetProject)))
					{
						throw new PP("GoogleBigQuery", "BigQuery does not support renaming tables across projects");
					}
					if (!(aa.SZ(sourceDataset) || aa.SZ(targetDataset) || sourceDataset.Equals(targetDataset)))
					{
						throw new PP("GoogleBigQuery", "BigQuery does not support renaming tables across datasets");
					}
					// Only the target's Q name is written; project and dataset are left out.
					builder.at(" RENAME TO `").at(target.Q()).at("`");
					break;
				default:
					throw new PP("GoogleBigQuery", "Unsupported ALTER TABLE action: " + action.O());
			}
			return builder.ToString();
		}

		private void AppendColumnType(EEb e, KKl n)
		{
			n.at(e.d);
			if (!aa.SZ(e.I))
			{
				n.at("(").at(e.I).at(")");
			}
			else if (!aa.SZ(e.P))
			{
				n.at("(").at(e.P);
				if (!aa.SZ(e.e))
				{
					n.at(", ").at(e.e);
				}
				n.at(")");
			}
		}

		private bool SupportsIfExists(SfY e, SYN n)
		{
			Sfl action = n.O();
			return action != Sfl.AddColumn && action != Sfl.DropColumn;
		}

		public override string xy(SiN e)
		{
			if (e is EWK.ZC)
			{
				return ((EWK.ZC)e).x;
			}
			return base.xy(e);
		}

		/// <summary>
		/// A condition with null operands that prints as x. ug returning false keeps tZ from trying
		/// to convert it.
		/// </summary>
		internal sealed class ZC : Siu
		{

			public string x;

			public ZC() : base((SiS)null, (string)null, (SiS)null)
			{
				this.x = "true";
			}

			public override bool ug()
			{
				return false;
			}

			public override SjE uw()
			{
				return null;
			}

			public override object xa()
			{
				return null;
			}

			public override bool uD()
			{
				return false;
			}

			public override void un()
			{
			}

			public override void ni(SYm e)
			{
			}
		}
	}
}

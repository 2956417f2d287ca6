/*
 * Wraps an inner YTC held in P. Most members forward to it and fall back to true, 0, an empty
 * array or null when it is missing. el decides how to handle a statement from the statement
 * itself, options read from the connection, and the query's m(). It either forwards, rebuilds the
 * result over the inner rows through SelectWithAliases, runs a copy rewritten by O, or returns an
 * empty cursor from d. O chains four rewrite passes over one copy and keeps the copy only if a
 * pass reports a change.
 */
using System;
using System.Data.Common;
using System.Xml.Schema;
namespace cao220w
{
	internal class PYC : YTC
	{
		protected internal YTC P;
		protected internal YWP h;
		private bool optionSet;
		public PYC(YWK connection, YTC inner)
		{
			// The connection must be a YWP; the cast throws InvalidCastException for any other
			// YWK.
			this.h = (YWP)connection;
			this.P = inner;
			this.optionSet = this.h.He("", false);
		}
		public virtual bool fp()
		{
			bool result;
			bool flag = this.P == null;
			if (flag)
			{
				result = true;
			}
			else
			{
				result = this.P.fp();
			}
			return result;
		}
		public virtual void Yg(bool value)
		{
			bool flag = this.P != null;
			if (flag)
			{
				this.P.Yg(value);
			}
		}
		public virtual void fk()
		{
			bool flag = this.P != null;
			if (flag)
			{
				this.P.fk();
			}
		}
		public virtual void fT()
		{
			bool flag = this.P != null;
			if (flag)
			{
				this.P.fT();
			}
		}
		public virtual void fM()
		{
			bool flag = this.P != null;
			if (flag)
			{
				this.P.fM();
			}
		}
		public virtual int fb()
		{
			int result;
			bool flag = this.P == null;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = this.P.fb();
			}
			return result;
		}
		public virtual void YH(int value)
		{
			bool flag = this.P != null;
			if (flag)
			{
				this.P.YH(value);
			}
		}
		public virtual void fa()
		{
		}
		public virtual PQM[] fJ()
		{
			bool flag = this.P != null;
			PQM[] result;
			if (flag)
			{
				result = this.P.fJ();
			}
			else
			{
				result = new PQM[0];
			}
			return result;
		}
		public virtual PBU[] YX(string catalog)
		{
			bool flag = this.P == null;
			PBU[] result;
			if (flag)
			{
				result = new PBU[0];
			}
			else
			{
				result = this.P.YX(catalog);
			}
			return result;
		}
		public virtual PBf[] QY(string catalog, string schema, string table, string[] types)
		{
			bool flag = this.P == null;
			PBf[] result;
			if (flag)
			{
				result = new PBf[0];
			}
			else
			{
				result = this.P.QY(catalog, schema, table, types);
			}
			return result;
		}
		public virtual PQU[] eH(string catalog, string schema, string table)
		{
			bool flag = this.P == null;
			PQU[] result;
			if (flag)
			{
				result = new PQU[0];
			}
			else
			{
				result = this.P.eH(catalog, schema, table);
			}
			return result;
		}
		public virtual PBP[] eo(string catalog, string schema, string table)
		{
			// Unlike the array members around them, eo and Ql return null rather than an empty
			// array when P is null.
			return (this.P == null) ? null : this.P.eo(catalog, schema, table);
		}
		public virtual PQW[] Ql(string catalog, string schema, string table, int kind)
		{
			return (this.P == null) ? null : this.P.Ql(catalog, schema, table, kind);
		}
		public virtual PQO[] ev(string catalog, string schema, string table)
		{
			bool flag = this.P == null;
			PQO[] result;
			if (flag)
			{
				result = new PQO[0];
			}
			else
			{
				result = this.P.ev(catalog, schema, table);
			}
			return result;
		}
		public virtual PBi[] ef(string catalog, string schema, string table)
		{
			bool flag = this.P == null;
			PBi[] result;
			if (flag)
			{
				result = new PBi[0];
			}
			else
			{
				result = this.P.ef(catalog, schema, table);
			}
			return result;
		}
		public virtual PBT[] eY(string catalog, string schema, string table)
		{
			bool flag = this.P == null;
			PBT[] result;
			if (flag)
			{
				result = new PBT[0];
			}
			else
			{
				result = this.P.eY(catalog, schema, table);
			}
			return result;
		}
		public virtual YWV YQ(PBs statement)
		{
			bool flag = this.P == null;
			YWV result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = this.P.YQ(statement);
			}
			return result;
		}
		public virtual PBY Ye(YWV command)
		{
			bool flag = this.P == null;
			PBY result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = this.P.Ye(command);
			}
			return result;
		}
		public virtual YRs el(YWV command, PBl parameters, int behavior)
		{
			PBs statement = command.Rf();
			// The call goes straight to P only when statement.x() is 1 and at least one of
			// optionSet, command.Rv() or a PAi source holds. If P is null, control falls through
			// to the handling below.
			bool flag = statement.x() != 1 || (!this.optionSet && !command.Rv() && !(statement.r().h() is PAi));
			YRs result;
			if (!flag)
			{
				flag = (this.P != null);
				if (flag)
				{
					result = this.P.el(command, parameters, behavior);
					return result;
				}
			}
			PAD query = statement.r();
			flag = (query.m() is PAA);
			if (flag)
			{
				result = this.SelectWithAliases(command, parameters, behavior);
			}
			else
			{
				// Unless optionSet, option (PQh)140 or a null m() applies, the query is rewritten
				// only when m().B() is not empty. An empty B() sends it to d, which does not call
				// P.
				flag = (this.optionSet || this.h.Hv((PQh)140, false) || query.m() == null || !query.m().B().Equals(""));
				if (flag)
				{
					PAD aliasedQuery = query;
					flag = (query.m() != null);
					if (flag)
					{
						aliasedQuery = this.O(query);
						// Parameters are applied to the rewritten copy through YnM.n unless YJf.V
						// accepts the behavior flags. The command is then pointed at the copy
						// before it runs.
						flag = YJf.V(behavior);
						if (!flag)
						{
							YnM.n(aliasedQuery, parameters, this.h.wu());
						}
						command.Rf().K(aliasedQuery);
					}
					YRs rows = null;
					flag = (this.P != null);
					if (flag)
					{
						rows = this.P.el(command, parameters, behavior);
					}
					try
					{
						PWx source = query.h();
						PAx table = null;
						flag = (source != null);
						if (flag)
						{
							table = source.pM();
						}
						flag = (table == null);
						if (flag)
						{
							table = new PAx("");
						}
						flag = (query.m() != null);
						if (flag)
						{
							PAD resolved = null;
							// YnT.F may build a new query from the rows; the original is kept when
							// the result equals it.
							flag = ((aliasedQuery.m() != null && aliasedQuery.m().j()) || (query.m() != null && query.m().j()));
							if (flag)
							{
								resolved = YnT.F(query, rows);
								flag = !resolved.Equals(query);
								if (flag)
								{
									query = resolved;
								}
							}
							flag = (query.h() is PAf);
							if (flag)
							{
								Peg<Pei> columns = query.h().pZ();
								int i = 0;
								while (i < columns.V())
								{
									Pei column = columns.j(i);
									// Each PAO in the select list is replaced in place by a PVl
									// named by its t() before the rows are wrapped.
									flag = (column is PAO);
									if (flag)
									{
										columns.d(i, new PVl(column.t()));
									}
									i++;
								}
							}
							result = new PsA(this.h, rows).P(new YVC(), query.h(), this.h.Hv((PQh)122, false)).K();
						}
						else
						{
							result = rows;
						}
					}
					catch (System.Exception)
					{
						// On any failure the inner rows are closed through la(), ignoring errors
						// from that call, and the original exception is rethrown.
						flag = (rows != null);
						if (flag)
						{
							try
							{
								rows.la();
							}
							catch (System.Exception)
							{
							}
						}
						throw;
					}
					return result;
				}
				result = this.d(query);
			}
			return result;
		}
		public virtual void fI()
		{
			bool flag = this.P != null;
			if (flag)
			{
				this.P.fI();
			}
		}
		public virtual void fS()
		{
			bool flag = this.P != null;
			if (flag)
			{
				this.P.fS();
			}
		}
		public virtual void fN()
		{
			bool flag = this.P != null;
			if (flag)
			{
				this.P.fN();
			}
		}
		public virtual YTC fD()
		{
			return this.P;
		}
		public virtual void Yo(YWV command)
		{
			bool flag = this.P != null;
			if (flag)
			{
				this.P.Yo(command);
			}
		}
		public virtual PAD O(PAD query)
		{
			PAD copy = (PAD)query.pT();
			Yxs resolver = this.h.lk(copy.h());
			PPP selectAliases = new PPP(copy.m().pZ());
			PYQ aliasResolver = new PYQ(copy, this.h.Hv((PQh)122, false));
			PYB columnExpander = new PYB(resolver, copy);
			PPY selectFiller = new PPY(copy, this.h.Hv((PQh)124, false), this.h);
			PAD result;
			try
			{
				// The non-short-circuit | runs all four passes on the copy in this order, even
				// after one has reported a change. PYQ and PYB already read the select list in
				// their constructors, before any pass ran.
				bool flag = selectAliases.lY(copy) | aliasResolver.lY(copy) | columnExpander.lY(copy) | selectFiller.lY(copy);
				if (flag)
				{
					PWi options = new PWi();
					options.V((PWT)9, true);
					copy.K(options.E(), null);
					result = copy;
				}
				else
				{
					result = query;
				}
			}
			catch (System.Exception ex)
			{
				// Any failure while rewriting is wrapped in YDD with the original exception kept
				// as the inner one.
				throw new YDD("FuncAliasContext", YTT.AW(ex), ex);
			}
			return result;
		}
		public virtual YRs d(PAD query)
		{
			bool flag = query != null && query.h() != null && query.h().pZ() != null;
			YRs result;
			if (flag)
			{
				Peg<Pei> columns = query.h().pZ();
				PeM<Pei> enumerator = columns.K();
				try
				{
					while (enumerator.MoveNext())
					{
						Pei current = enumerator.get_Current();
						// Any column for which POg.oK holds aborts with the table name error
						// before a cursor is built.
						flag = POg.oK(current);
						if (flag)
						{
							throw YQQ.L("Core", YQQ.i("The table name is not specified.", new object[0]), new object[0]);
						}
					}
				}
				finally
				{
					flag = (enumerator != null);
					if (flag)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
				// The cursor is built over an empty row set with no column descriptions and with
				// setting (PQh)125 set to Disable. A, i, G(false) and x() are called on it before
				// it is returned.
				YRs emptyRows = new PsA(this.h, null).n(new PQU[0], new gZl()).K();
				YQA settings = new YQA(this.h, null, new PQU[0]);
				settings.K((PQh)125, "Disable");
				PsC cursor = new PsC(this.h, query.h(), emptyRows);
				cursor.A(new PMs(emptyRows.lk()));
				cursor.i(settings);
				cursor.G(false);
				cursor.x();
				result = cursor;
			}
			else
			{
				// A null query, source or select list yields null instead of a cursor.
				result = null;
			}
			return result;
		}
		private YRs SelectWithAliases(YWV command, PBl parameters, int behavior)
		{
			YRs result = null;
			PBs statement = command.Rf();
			PAD query = statement.r();
			bool flag = this.P != null;
			if (flag)
			{
				result = this.P.el(command, parameters, behavior);
			}
			Peg<Pei> columns = new Peg<Pei>();
			PQU[] resultColumns = result.lk();
			int i = 0;
			while (i < resultColumns.Length)
			{
				PQU column = resultColumns[i];
				// Each column description of the inner result becomes a PVl carrying a Pes. These
				// form a new select over a copy of the source table, or over a table named DUMMY
				// when pM() is null.
				PVl reference = new PVl(new PAx(column.r(), column.F(), column.Ja()), column.j(), column.Jk());
				reference.q(new Pes(column));
				columns.Add(reference);
				i++;
			}
			PAe select = new PAe(null);
			select.bY(columns);
			PAx table = query.h().pM();
			PAx target = null;
			flag = (table == null);
			if (flag)
			{
				target = new PAx("DUMMY");
			}
			else
			{
				target = new PAx(table.K(), table.P());
			}
			select.bu(target);
			return new PsA(this.h, result).P(new YVC(), select, true).K();
		}
	}
}

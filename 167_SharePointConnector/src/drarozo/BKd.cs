/*
 * Decides, per query, which sort and filter expressions this source accepts and which are refused.
 * IX runs first for each query: it resets the per-query flags, marks tables whose name ends in
 * _Versions, and weighs the FullClientFilter pseudo-column against the fullclientfilter connection
 * setting. Ia, In, IY and II then read those flags, and the current statement's table name through
 * IsOneOfTables, to refuse expressions.
 */
using Com.Interfaces.Redistributable;
using CoreLibrary.Text.BE;
using Utilities;

namespace drarozo {
	class BKd : GsM
	{
		private bool isVersionsTable;

		/// <summary>
		/// A sort is accepted only when it is on a GEv column, the table is not in
		/// unsupportedTables, and full client filtering is off. With no WHERE clause, the
		/// fullclientfilter setting alone also refuses it.
		/// </summary>
		protected internal override bool Ia(GKv sortItem)
		{
			if(!(sortItem.s() is GEv))
			{
				return false;
			}
			if(IsOneOfTables(unsupportedTables))
			{
				return false;
			}
			if(fullClientFilter || (bxl.c().o().aO() == null && lT.DD(bxk.WX("fullclientfilter"), false)))
			{
				return false;
			}
			return true;
		}

		protected internal override bool IC(GIv expression)
		{
			return false;
		}

		protected internal override bool In(GIv expression)
		{
			if(IsOneOfTables(unsupportedTables))
			{
				return false;
			}
			return true;
		}

		protected internal override bool IM(GIv expression)
		{
			return false;
		}

		/// <summary>
		/// On a _Versions table, a GIw comparison is accepted outright only as an Eq whose column
		/// side names id. Every other comparison there goes through D before the base decision.
		/// </summary>
		protected internal override bool IY(GIv expression)
		{
			bool result;
			if(fullClientFilter)
			{
				result = false;
			}
			else if(expression is GIw)
			{
				GIw comparison = (GIw)expression;
				if(isVersionsTable)
				{
					if(comparison.Q() == GqG.Eq)
					{
						if(comparison.N() is GEv && lT.DW(comparison.D(), "id"))
						{
							return true;
						}
						if(comparison.x() is GEv && lT.DW(comparison.B(), "id"))
						{
							return true;
						}
					}
					D(expression);
				}
				else
				{
					try
					{
						yK columns = NB.J(bxk, bxl.c().o().e());
						GEv column = null;
						bool clientOnly = false;
						string text = null;
						// clientOnly marks comparisons that must not be accepted: any Like, a
						// constant whose text lT.ks accepts, or a list compared with any operator
						// other than In.
						if(comparison.Q() == GqG.Like)
						{
							clientOnly = true;
						}
						else if(comparison.x() is GEv)
						{
							column = (GEv)comparison.x();
							if(comparison.N() is Guq)
							{
								Guq constant = (Guq)comparison.N();
								if(constant.aZ())
								{
									text = constant.CP().D("");
								}
								else if(constant.h())
								{
									text = constant.o();
								}
								clientOnly = lT.ks(text);
							}
							else if(comparison.N() is GEh)
							{
								if(comparison.Q() != GqG.In)
								{
									clientOnly = true;
								}
							}
						}
						else if(comparison.N() is GEv)
						{
							column = (GEv)comparison.N();
							if(comparison.x() is Guq)
							{
								Guq constant = (Guq)comparison.x();
								if(constant.aZ())
								{
									text = constant.CP().D("");
								}
								else if(constant.h())
								{
									text = constant.o();
								}
								clientOnly = lT.ks(text);
							}
							else if(comparison.x() is GEh)
							{
								if(comparison.Q() != GqG.In)
								{
									clientOnly = true;
								}
							}
						}
						if(column != null)
						{
							// A known column must be Filterable, must not have the Lookup_Id
							// source type, and must not be clientOnly. Otherwise the comparison is
							// refused after D(expression, ATp.Yt). An unknown column skips this
							// test and falls to the base check.
							GZw columnInfo = columns.s(column.T(), column.L());

							if(columnInfo != null)
							{
								if(!(lT.Ds(columnInfo.br("Filterable"), true) && !lT.DW("Lookup_Id", columnInfo.br("other:datasourcedatatype")) && !clientOnly))
								{
									D(expression, ATp.Yt);
									return false;
								}
							}
						}
						else
						{
							D(expression, ATp.Yt);
							return false;
						}
					}
					catch(Jy) { }
				}
				result = base.IY(expression);
			}
			else if(expression is GIy)
			{
				result = false;
			}
			else
			{
				result = base.IY(expression);
			}
			return result;
		}
		protected internal override Gsp IX(GKu query)
		{
			// Both flags hold per-query state, so they are reset here before IY and Ia read them
			// for this query.
			isVersionsTable = false;
			fullClientFilter = false;
			if(bxl.c() != null && bxl.c().o() != null)
			{
				GuA table = bxl.c().o().au();
				if(lT.y(table.y(), "_Versions", true))
				{
					isVersionsTable = true;
				}
			}
			bool fullClientFilterSetting = lT.DD(bxk.WX("fullclientfilter"), false);
			if(query.aO() != null)
			{
				BKv mode = GetFullClientFilterMode(query.aO());
				// Example: a FullClientFilter comparison whose constant lT.DD turns into true
				// gives C and turns full client filtering on. A false constant gives D and keeps
				// it off even when the setting is true. With no such comparison the result is B,
				// and the setting decides.
				if(mode == BKv.C || (fullClientFilterSetting && mode == BKv.B))
				{
					fullClientFilter = true;
					ExcludeFromServerFilter(query.aO(), mode);
				}
			}
			Gsp plan = base.IX(query);
			return plan;
		}
		/// <summary>
		/// For tables where Ih holds and Is does not, the five listed names are refused. The name
		/// checked is the current statement's table, not the table argument.
		/// </summary>
		protected internal override bool II(GuA table)
		{
			if(table.Ih() && !table.Is())
			{
				return !IsOneOfTables(new string[]{"Groups", "Roles", "Users", "Lists", "Subsites"});
			}
			return base.II(table);
		}
		private bool IsOneOfTables(string[] tableNames)
		{
			if(bxl != null && bxl.c().A() != null)
			{
				GqZ statement = bxl.c().A();
				string tableName = statement.e();
				foreach(string name in tableNames)
				{
					if(BBN.B(tableName, name))
					{
						return true;
					}
				}
			}
			return false;
		}
		private bool fullClientFilter = false;
		private string[] unsupportedTables = new string[]{"Groups", "Roles", "Users", "Lists", "Subsites", "Documents", "VIEWS", "Attachments", "FileVersions", "GetValidTerms", "Permissions"};
		/// <summary>
		/// Returns C for a FullClientFilter comparison whose constant is true, D when the
		/// comparison is present with any other value, and B when it is absent. Across a GIu, C on
		/// either side wins over D; a GIy passes its inner result through.
		/// </summary>
		private BKv GetFullClientFilterMode(GIv expression)
		{
			if(expression is GIu)
			{
				GIu logical = (GIu)expression;
				BKv left = GetFullClientFilterMode(logical.J()), right = GetFullClientFilterMode(logical.x());
				if(left == BKv.C || right == BKv.C)
				{
					return BKv.C;
				}
				if(left == BKv.D || right == BKv.D)
				{
					return BKv.D;
				}
			}
			else if(expression is GIy)
			{
				return GetFullClientFilterMode(((GIy)expression).V());
			}
			else if(expression is GIw)
			{
				GIw comparison = (GIw)expression;
				bool found = false, enabled = false;
				if(comparison.x() is GEv)
				{
					GEv column = (GEv)comparison.x();
					if(lT.DW(column.T(), "FullClientFilter"))
					{
						found = true;
						if(comparison.N() is Guq)
						{
							Guq constant = (Guq)comparison.N();
							if(constant.aZ())
							{
								enabled = lT.DD(constant.CP().D(""), false);
							}
							else if(constant.h())
							{
								enabled = lT.DD(constant.o(), false);
							}
						}
					}
				}
				else if(comparison.N() is GEv)
				{
					GEv column = (GEv)comparison.N();
					if(lT.DW(column.T(), "FullClientFilter"))
					{
						found = true;
						if(comparison.x() is Guq)
						{
							Guq constant = (Guq)comparison.x();
							if(constant.aZ())
							{
								enabled = lT.DD(constant.CP().D(""), false);
							}
							else if(constant.h())
							{
								enabled = lT.DD(constant.o(), false);
							}
						}
					}
				}
				if(found)
				{
					if(enabled)
					{
						return BKv.C;
					}
					else
					{
						return BKv.D;
					}
				}
			}
			return BKv.B;
		}
		/// <summary>
		/// In mode B, every comparison leaf goes to D. In any other mode, only the leaves that are
		/// themselves FullClientFilter comparisons do.
		/// </summary>
		private void ExcludeFromServerFilter(GIv expression, BKv mode)
		{
			if(expression is GIu)
			{
				GIu logical = (GIu)expression;
				ExcludeFromServerFilter(logical.J(), mode);
				ExcludeFromServerFilter(logical.x(), mode);
			}
			else if(expression is GIy)
			{
				ExcludeFromServerFilter(((GIy)expression).V(), mode);
			}
			else if(expression is GIw)
			{
				if(mode == BKv.B)
				{
					D(expression);
				}
				else if(GetFullClientFilterMode(expression) != BKv.B)
				{
					D(expression);
				}
			}
		}
	}
}

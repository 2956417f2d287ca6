using System;
using System.Collections.Generic;

namespace rho230R
{

	/// <summary>
	/// класс содержит реализацию методов для преобразования синтаксического дерева,
	/// полученного при разборе команд, в более общее синтаксическое дерево.
	/// </summary>
	/// <version>$Date$ $Revision$</version>
	/// <module>c_odbc</module>
	internal sealed class tHB : tHi
	{

		/// <summary>
		/// Конструктор класса. Для указанного дерева разбора и языка запросов к ОД создает
		/// синтаксическое дерево для запроса к серверу СУБД
		/// </summary>
		/// <param name="conf">
		/// Синтаксическое дерево, полученное после разбора SQL-запроса исходного ОД
		/// </param>
		public tHB(tHM conf) : base(conf)
		{
		}

		/// <summary>
		/// Создает синтаксическое дерево (SQL-дерево) для запроса, полученного после
		/// разбора SQL-команды, работающей с ОД.
		/// </summary>
		/// <param name="pConf">
		/// Синтаксическое дерево (дерево разбора), полученное после разбора SQL-команды, работающей с ОД.
		/// </param>
		/// <param name="pTS">
		/// Объект с информацией о схеме ОД.
		/// </param>
		/// <returns>
		/// Синтаксическое дерево для запроса к серверу СУБД
		/// </returns>
		protected override LGK Ob(tHM pConf, tOt pTS)
		{
			LAQ<object> nestedExpandExcluded = pConf.w((tCD)0);
			// With no list 0 or an empty list 0, or when the source is an LGM, no nested query is
			// built and null is returned.
			if (nestedExpandExcluded == null || nestedExpandExcluded.Wa() == 0)
			{
				return null;
			}
			if (pConf.J() is LGM)
			{
				return null;
			}
			tHi.ie nestedExpandMap = BuildExpandMap(pConf, nestedExpandExcluded);
			LOj<LBt> templates = pConf.J().Wq();
			LGy from = (LGy)pConf.J().Wl();
			LOj<LBt> query = new LOj<LBt>();
			LOj<LBt> expandAsteriskExcludedList = new LOj<LBt>();
			LOz<LBt> iter = templates.P();
			using (iter as IDisposable)
			{
				while (iter.MoveNext())
				{
					LBt templatex = iter.get_Current();
					LOj<LBt> expanded = nestedExpandMap.P(templatex);
					if (expanded == null)
					{
						query.Add((LBt)templatex.Wl());
						continue;
					}
					LOz<LBt> expIter = expanded.P();
					using (expIter as IDisposable)
					{
						while (expIter.MoveNext())
						{
							LBt et = expIter.get_Current();
							// Columns produced by expansion, other than the template itself, are
							// kept so the outer query can leave them out when it expands "*".
							if (et != templatex)
							{
								expandAsteriskExcludedList.Add(et);
							}
							query.Add(et);
						}
					}
				}
			}
			bool emptyXPSintax = query.x() == 0;
			from = new tGj(from, true, (tGj.ii)1);
			from.Ud(query);
			string aut = tHi.K("mq1234567890");
			LGy assert = tHi.c(from, aut, null);
			LOj<LBt> qq = assert.Wq();
			// The inner select list is emptied and refilled with columns of the first leaf table
			// found.
			if (emptyXPSintax)
			{
				if (tOC.F)
				{
					tOC.g("\n[!!!] Mocking with nested query having an empty SELECT list.");
				}
				qq.Clear();
				LGB fromSomeColumn = FindLeafTableIn(from.o());
				if (fromSomeColumn != null)
				{
					LOj<LBt> u = tAK.u(pConf.V(), fromSomeColumn);
					query.K(u);
					if (tOC.F && u != null && u.x() > 0)
					{
						LOO a = LOO.H();
						WWM b = new WWM("[!!!] Empty SELECT list is expanded implicitly with:\"\n");
						LOz<LBt> uIter = u.P();
						using (uIter as IDisposable)
						{
							while (uIter.MoveNext())
							{
								LBt t = uIter.get_Current();
								b.kW("\t\tSqlColumn: ").kW(a.wH(t));
								b.kW("\n");
							}
						}
						tOC.g(b.ToString());
					}
				}
			}
			// Parameters are compared by reference. Each is added once and in the order first
			// seen; entries that are not LBt are skipped.
			HashSet<object> queryParameters = new HashSet<object>(); // дедупликация параметров
			WWW<object> parIter = nestedExpandExcluded.P();
			using (parIter as IDisposable)
			{
				while (parIter.MoveNext())
				{
					object parameterO = parIter.get_Current();
					if (!(parameterO is LBt) || queryParameters.Contains(parameterO))
					{
						continue;
					}
					qq.Add((LBt)parameterO);
					queryParameters.Add(parameterO);
				}
			}
			tGj mq = new tGj(assert, false, (tGj.ii)0);
			mq.o().K(expandAsteriskExcludedList);
			return mq;
		}

		private static LGB FindLeafTable(LGB f)
		{
			// Null inputs and nodes where Kr() or Ku() holds yield no leaf. The search is depth
			// first: first through V().B(), then through A().
			if (f == null || f.Kr() || f.Ku())
			{
				return null;
			}
			if (f.KC())
			{
				return f;
			}
			if (f.KG())
			{
				if (!f.KN())
				{
					return f;
				}
				LGB z = FindLeafTable(f.V().B());
				if (z != null)
				{
					return z;
				}
			}
			if (f.KK())
			{
				LGB au = FindLeafTable(f.A());
				if (au != null)
				{
					return au;
				}
			}
			return null;
		}

		private static LGB FindLeafTableIn(LOj<LGB> cols)
		{
			if (cols == null)
			{
				return null;
			}
			LOz<LGB> iter = cols.P();
			using (iter as IDisposable)
			{
				while (iter.MoveNext())
				{
					LGB a = iter.get_Current();
					LGB m = FindLeafTable(a);
					if (m != null)
					{
						return m;
					}
				}
			}
			return null;
		}

		private tHi.ie BuildExpandMap(tHM pConf, LAQ<object> excludedList)
		{
			LOj<LBt> tables = pConf.J().Wq();
			tHi.ie res = new tHi.ie();
			LOz<LBt> iter = tables.P();
			using (iter as IDisposable)
			{
				while (iter.MoveNext())
				{
					LBt table = iter.get_Current();
					LOj<LBt> expandedTable = new LOj<LBt>();
					// Each table maps to its own expanded list, which may be empty. Ob treats only
					// a null lookup result as "not expanded".
					tHi.u(table, excludedList, expandedTable, pConf, true);
					res.OG(table, expandedTable);
				}
			}

			return res;
		}
	}

}

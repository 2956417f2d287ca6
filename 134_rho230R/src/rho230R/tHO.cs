/*
 * Holds the base Ob, which builds nothing and returns null, plus static helpers for rewriting
 * expressions and for tying ORDER BY formulas to SELECT list entries. y rebuilds an expression,
 * substituting nodes found in a rename map. AreEquivalent compares two expressions by structure,
 * and FindEquivalent uses it to pick a matching select list entry. S, x and M decide for each
 * ORDER BY formula whether it joins the select list, which sort formula it gets, and under which
 * name it is referenced afterwards. M returns that mapping as the map type y takes.
 */
using System;

namespace rho230R
{
	/// <summary>
	/// Класс, от которого порождается класс <see cref="tHH"/>.
	/// класс содержит реализацию методов для преобразования синтаксического дерева,
	/// полученного при разборе команд, в более общее синтаксическое дерево.
	/// </summary>
	/// <version>$Date$ $Revision$</version>
	/// <module>c_odbc</module>
    internal class tHO : tHi
	{

		public tHO(tHM conf)
			: base(conf)
		{
		}

		protected override LGK Ob(tHM pConf, tOt pTS)
		{
			LGK mRes = null;
			return mRes;
		}

		/// <summary>
		/// Заменяет в выражении узлы, найденные в карте переименования.
		/// </summary>
		protected static LBL y(LBL node, tAG<LBt, LBt> renameMap)
		{
			LBL res;
			// The map lookup comes first, so a listed node of any kind, even a call, is replaced
			// whole and its children are not visited.
			if (node is LBt && renameMap.ContainsKey(node))
			{
				res = renameMap.o((LBt)node);
			}
			else if (node is LUS || node is LGO)
			{
				res = node;
			}
			else if (node is LBz)
			{
				LBz nodeE = (LBz)node;
				LOj<LBL> newParameters = new LOj<LBL>();
				LOz<LBL> iter = nodeE.Q().P();
				using (iter as IDisposable)
				{
					while (iter.MoveNext())
					{
						LBL p = iter.get_Current();
						LBL np = y(p, renameMap);
						newParameters.Add(np);
					}
				}
				LBz newNode = new LBz(nodeE.N(), ((LBt)nodeE).K(), newParameters);
				res = newNode;
			}
			else if (node is LBK)
			{
				LBK nodeE = (LBK)node;
				LBL xa = y(nodeE.g(), renameMap);
				LBL xb = y(nodeE.J(), renameMap);
				LBK op = new LBK(xa,nodeE.y(),xb);
				res = op;

			}
            else if (node is LBF)
            {
                LBF nodeE = (LBF)node;
                LBL xa = y(nodeE.H(), renameMap);
                LBL xb = y(nodeE.I(), renameMap);
                LBF mq = new LBF(xa, nodeE.K(), xb);
                res = mq;

            }
            else if (node is LBA)
			{
				LBA nodeE = (LBA)node;
				LBL arg = y(nodeE.J(), renameMap);
				LBA nf = new LBA(arg);
				res = nf;

			}
			else if (node is LBE)
			{
				LBE nodeE = (LBE)node;
				LBL[] args = new LBL[nodeE.I().Length];
				int indx = 0;
				foreach (LBL a in nodeE.I())
				{
					LBL na = y(a, renameMap);
					args[indx++] = na;
				}
				LBE nf = new LBE(args);
				res = nf;
			}
			else
			{
				// Any other node type is returned unchanged, so nothing beneath it is substituted.
				res = node;
			}
			return res;
		}

		/// <summary>
		/// ПОИСК в коллекции элементов выражения, которые бы были ЭКВИВАЛЕНТНЫ указанному узлу
		/// (выражению внутри выражения ORDER BY).
		/// </summary>
        private static LBt FindEquivalent(LBt attribute, LOj<LBt> availableAttributes)
        {
            // Returns the first match in list order. An entry whose K() equals the formula's N()
            // matches at once, unless both are calls; in that case the pair must pass the
            // structural test instead.
            LOz<LBt> iter = availableAttributes.P();
            using (iter as IDisposable)
            {
                while (iter.MoveNext()) {
                    LBt a = iter.get_Current();
                    if (tUO.c(a.K(), attribute.N()))
                    {
                        if (!(a is LBz && attribute is LBz))
                        {
                            return a;
                        }
                    }
                    if (AreEquivalent(a, attribute))
                    {
                        return a;
                    }
                }
            }
            return null;
        }


        private static bool AreEquivalent(LBL formula1, LBL formula2)
		{
			// Both sides must be of the same kind; a mixed pair falls through to the final false.
			// Names are compared with tUO.c.
			if (formula1 is LHL && formula2 is LHL)
			{
				return tUO.c(((LHL)formula1).N(), ((LHL)formula2).N());
			}
			else if (formula1 is LBz && formula2 is LBz)
			{
				LBz callFormula1 = (LBz)formula1;
				LBz callFormula2 = (LBz)formula2;
				if (!tUO.c(callFormula1.N(), callFormula2.N()))
				{
					return false;
				}
				LOj<LBL> parameters1 = callFormula1.Q();
				LOj<LBL> parameters2 = callFormula2.Q();
				if (parameters1.x() != parameters2.x())
				{
					return false;
				}

				for (int i = 0; i < parameters1.x(); i++)
				{
					if (!AreEquivalent(parameters1.L(i), parameters2.L(i)))
					{
						return false;
					}
				}
				return true;
			}
			else if (formula1 is LBM && formula2 is LBM)
			{
				return AreEquivalent(((LBM)formula1).ab(), ((LBM)formula2).ab());
			}
			else if (formula1 is LUS && formula2 is LUS)
			{
				// сопоставление двух столбцов
				LUS col1 = (LUS)formula1;
				LUS col2 = (LUS)formula2;
				// When A() holds on both columns, they are compared by x(), D() and w().
				// Otherwise, including when only one has A(), their Wz() values are compared by
				// P() and V().
				if (col1.A() && col2.A())
				{
					if (col1.x() != col2.x())
					{
						return false;
					}
					if (!tUO.c(col1.D(), col2.D()))
					{
						return false;
					}
					return object.Equals(col1.w(), col2.w());
				}
				else
				{
					LUD a = col1.Wz();
					LUD b = col2.Wz();
					return a.P() == b.P() && object.Equals(a.V(), b.V());
				}

			} else if (formula1 is LBK && formula2 is LBK)
			{
				// Operator nodes match only with the same operator and matching operands in the
				// same order, so a op b differs from b op a.
				return ((LBK)formula1).y() == ((LBK)formula2).y()
					&& AreEquivalent(((LBK)formula1).g(), ((LBK)formula2).g())
					&& AreEquivalent(((LBK)formula1).J(), ((LBK)formula2).J());
			}
            else if (formula1 is LBF && formula2 is LBF)
            {
                return ((LBF)formula1).K() == ((LBF)formula2).K()
                    && AreEquivalent(((LBF)formula1).H(), ((LBF)formula2).H())
                    && AreEquivalent(((LBF)formula1).I(), ((LBF)formula2).I());
            }
            else if (formula1 is LBA && formula2 is LBA)
            {
                LBA aa1 = (LBA)formula1;
                LBA aa2 = (LBA)formula2;
                return AreEquivalent(aa1.J(), aa2.J());
            }
			else if (formula1 is LBE && formula2 is LBE)
			{
				LBE aa1 = (LBE)formula1;
				LBE aa2 = (LBE)formula2;
				if (aa1.I().Length != aa2.I().Length)
				{
					return false;
				}
				for (int i = 0; i < aa1.I().Length; i++)
				{
					if (!AreEquivalent(aa1.I()[i], aa2.I()[i]))
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				return false;
			}
		}

		private static LBt CreateAliased(LBt orderByFormula)
		{
			// Each call yields a freshly generated alias, which M then uses as the name the
			// formula maps to.
			string alias = tHi.K("HPC0123456789");
			if (orderByFormula is LBz)
			{
				return new LBz(orderByFormula.N(), alias, (LOj<LBL>)((LBz)orderByFormula).Q().Wl(), true, ((LBz)orderByFormula).K());
			}
			else if (orderByFormula is LHL)
			{
				// путь {cnt} -> {cnt} AS {cnt_1}
				return new LHL(orderByFormula.aF(), orderByFormula.N(), alias, orderByFormula.aC(), true);
			}
			else
			{
				return (LBt)orderByFormula.Wl();
			}
		}

		/// <summary>
		/// Возвращает failed в случае, если эта ORDER BY формула
		/// требует, чтобы ее выразили через значение из SELECT списка,
		/// а ей это сделать невозможно.
		/// Формула orderby_item кладется в список SELECT за тем, чтобы ее можно было
		/// выразить через этот элемент в списке ORDER BY.
		/// </summary>
		internal static bool S(tHM pConf, LBt orderByFormula, bool removeOrderByClause, tAG<string, string> nameTable, LGB pFrom, LOj<LBt> sortFormulas, LOj<LBt> selectListElements, bool forceDirectMode, LOj<LBt> attrsToExpand)
		{
			LBt newFormula = null;
			// True means the formula goes into the select list. A call whose description has Em()
			// false is kept out of it.
			bool error = true;
			if (orderByFormula is LBz)
			{
				LBz orderbyz = (LBz)orderByFormula;
				GQ procedureDescription = tHi.H(orderbyz, pConf);
				if (procedureDescription == null)
				{
					return false;
				}
				if (!procedureDescription.Em())
				{
					error = false;
				}
				if (procedureDescription.El())
				{
					// For a call with El(), the nameTable path needs Em() and an entry under the
					// upper-cased procedure name. It then sorts by the mapped procedure applied to
					// a reference on pFrom, and forces a sort formula even when removal was
					// requested.
					bool table = removeOrderByClause;
					if (nameTable != null)
					{
						if (!error)
						{
							return false;
						}
						string procedureName = procedureDescription.EW().ToUpper();
						if (!nameTable.ContainsKey(procedureName))
						{
							return false;
						}
						string outTable = nameTable.o(procedureName);
						string alias = tHi.K("HPC0123456789");
						LBt table2 = new LHL(pFrom, ((LBt)orderbyz).K(), alias, (LBL)null, false);
						LOj<LBL> pars2 = new LOj<LBL>();
						pars2.Add(table2);
						newFormula = new LBz(outTable, ((LBt)orderbyz).K(), pars2);
						table = true;
						removeOrderByClause = false;
					}
					// The call is listed for expansion when removal was requested or when the
					// nameTable path built its formula.
					if (table && attrsToExpand != null)
					{
						attrsToExpand.Add(orderbyz);
					}
				}
			}
			if (error && selectListElements != null)
			{
				selectListElements.Add(orderByFormula);
			}
			if (!removeOrderByClause)
			{
				if (newFormula == null)
				{
					// Default sort formula: an LUp on pFrom when K() is "*"; nothing in direct
					// mode; otherwise an LHL on pFrom built from the formula's K() value.
					newFormula = tUO.c(orderByFormula.K(), "*") ? (LBt)new LUp(pFrom) : forceDirectMode ? null : new LHL(pFrom, orderByFormula.K());
				}
				if (newFormula != null)
				{
					sortFormulas.Add(newFormula);
				}
			}
			return true;
		}

		protected static bool x(tHM pConf, LOj<LBt> formulas, LGB pFrom, LOj<LBt> sortFormulas, LOj<LBt> selectListElements, tAG<string, string> nameTable, LOj<LBt> attrsToExpand)
		{
			// Formulas found among these parameters, compared by reference, are still sorted on
			// but are not added to the select list.
			LAQ<object> parameters = pConf.w((tCD)11);
			bool forceDirectMode = false;
			LOz<LBt> iter = formulas.P();
			using (iter as IDisposable)
			{
				while (iter.MoveNext())
				{
					LBt a = iter.get_Current();
					// One formula named "*" puts every formula into direct mode, in which S adds
					// no plain LHL sort formula.
					if (tUO.c(a.N(), "*"))
					{
						forceDirectMode = true;
						break;
					}
				}
			}
			iter = formulas.P();
			using (iter as IDisposable)
			{
				while (iter.MoveNext())
				{
					LBt a = iter.get_Current();
					bool addToSelect = true;
					if (parameters != null)
					{
						WWW<object> parIter = parameters.P();
						using (parIter as IDisposable)
						{
							while (parIter.MoveNext())
							{
								if (parIter.get_Current() == (object)a)
								{
									addToSelect = false;
									break;
								}
							}
						}
					}
					// Stops at the first failing formula. Entries that S already appended for
					// earlier formulas stay in the lists.
					if (!S(pConf, a, false, nameTable, pFrom, sortFormulas, addToSelect ? selectListElements : null, forceDirectMode, attrsToExpand))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Добиваемся того, чтобы все формулы из orderByFormulas стали ссылками на формулы из availableAttributes.
		/// (Заменяем каждую формулу из orderByFormulas на формулу из availableAttributes).
		/// </summary>
		/// <param name="orderByFormulas">формулы из SQL orderby list</param>
		/// <param name="selectListElements">SELECT список</param>
		/// <returns></returns>
		protected static tAG<LBt, LBt> M(tHM pConf, LOj<LBt> orderByFormulas, LGB pFrom, LOj<LBt> sortFormulas, LOj<LBt> selectListElements, tAG<string, string> nameTable, LOj<LBt> attrsToExpand)
		{
			// флаг, указывающий, есть ли знак "*" в списке колонок. Если он есть, то лишние колонки не добавляем.
			bool forceDirectMode = false;
			LOz<LBt> iter = selectListElements.P();
			using (iter as IDisposable)
			{
				while (iter.MoveNext())
				{
					LBt a = iter.get_Current();
					if (tUO.c(a.N(), "*"))
					{
						forceDirectMode = true;
						break;
					}
				}
			}
			// subsumed[k] is one plus the index of an earlier equivalent formula, or zero.
			// Example: for [a, b, a, a], index 3 is set to 1 and then to 3. It copies the name of
			// index 2, which already copied index 0.
			int[] subsumed = new int[orderByFormulas.x()];
			for (var i = 0; i < orderByFormulas.x(); ++i)
			{
				for (var ix = i + 1; ix < orderByFormulas.x(); ++ix)
				{
					if (AreEquivalent(orderByFormulas.L(i), orderByFormulas.L(ix)))
					{
						subsumed[ix] = i + 1;
					}
				}
			}
			String[] newORderByAttrNames = new string[orderByFormulas.x()];
			for (var i = 0; i < orderByFormulas.x(); ++i)
			{
				LBt obF = orderByFormulas.L(i);
				if (subsumed[i] > 0)
				{
					newORderByAttrNames[i] = newORderByAttrNames[subsumed[i] - 1];
					continue;
				}
				// selectListElements grows as S appends expansions, so a later formula can match
				// an alias created for an earlier one.
				LBt availableOrderByAttr = FindEquivalent(obF, selectListElements);
				string attrName;
				if (availableOrderByAttr == null)
				{
					// In direct mode, a non-call formula with no select list match gets no name
					// and is left out of the map.
					if (forceDirectMode && !(obF is LBz))
					{
						attrName = null;
						continue;
					}
					LBt expansion = CreateAliased(obF);
					// S runs with removal set, so the aliased copy joins the select list without a
					// sort formula, unless the nameTable path applies.
					attrName = expansion.K();
					// When S rejects the expansion, no alias is mapped and the formula stays as is.
					if (!S(pConf, expansion, true, nameTable, pFrom, sortFormulas, selectListElements, forceDirectMode, attrsToExpand))
					{
						attrName = null;
					}
				}
				else
				{
					attrName = availableOrderByAttr.K();
				}
				newORderByAttrNames[i] = attrName;
			}

			tAG<LBt, LBt> map = new tAG<LBt, LBt>();
			for (var i = 0; i < orderByFormulas.x(); ++i)
			{
				String sAttrName = newORderByAttrNames[i];
				if (sAttrName == null)
				{
					continue;
				}
				LBt origAttr = orderByFormulas.L(i);
				// Each mapped formula becomes a bare LHL with no table, using the chosen name as
				// both its name and alias.
				map.e(origAttr, new LHL((LGB)null, sAttrName, sAttrName, (LBL)null, false));
			}
			return map;
		}

	}
}

/*
 * Evaluates one comparison expression and also turns it into pushed-down conditions for a query.
 * The constructor picks a Comparator subclass from the operator and marks most ordinary operators
 * as optimizable. Ko binds that comparator to the session and both operands before any Pg call
 * reaches Compare. The internal p method builds an AWf for the right branch. For collection or
 * IN-list comparisons it may expand value rows into a values table through BuildValuesTable and
 * AddGroupedCondition. Otherwise it rewrites operands through ResolvePhysicalColumns and
 * ApplySwaps and attaches swap info from BuildSwapInfo.
 */
using System.Text.RegularExpressions;
using System;
using System.Text;

namespace rfo230H
{
	/// <summary>
	/// Defines COMPARE expression for all the comparison operations.
	/// </summary>
	class Acy : AMf, Asf, AsW
	{
		/// <summary>
		/// Operator taken from the expression; it selects the comparator and is the starting range
		/// operator in BuildSwapInfo.
		/// </summary>
		private IPV compareOperator;
		private Comparator comparator;
		private IWn filter;
		private bool isVirtual;
		/// <summary>
		/// Set in the constructor for eq, sin, gt, gteq, lt, lteq, neq, like, in, nin and snin. The
		/// collection case, seq, sneq and unrecognised operators leave it false, which keeps p from
		/// rewriting the condition's operands.
		/// </summary>
		private bool optimizable = false;


		/// <summary>
		/// Constructor.
		/// </summary>
		public Acy(IQf pExpr, Asf pResource, IWn pFilter, bool pVirtual): base(pExpr.a(), pResource, pExpr)
		{
			compareOperator = pExpr.M();
			filter = pFilter;
			isVirtual = pVirtual;

			// The collection check comes first, so when oP() is an IQk, ContainsComparator is used
			// whatever the operator is.
			if (t())
			{
				comparator = new ContainsComparator();
			}
			else if (compareOperator.Equals(IPV.eq) || compareOperator.Equals(IPV.sin))
			{
				comparator = new EqualTo();
				optimizable = true;
			}
			else if (compareOperator.Equals(IPV.gt))
			{
				comparator = new GreaterThan();
				optimizable = true;
			}
			else if (compareOperator.Equals(IPV.gteq))
			{
				comparator = new GreaterOrEqual();
				optimizable = true;
			}
			else if (compareOperator.Equals(IPV.lt))
			{
				comparator = new LessThan();
				optimizable = true;
			}
			else if (compareOperator.Equals(IPV.lteq))
			{
				comparator = new LessOrEqual();
				optimizable = true;
			}
			else if (compareOperator.Equals(IPV.neq))
			{
				comparator = new NotEqual();
				optimizable = true;
			}
			else if (compareOperator.Equals(IPV.seq))
			{
				comparator = new StrictEqualTo();
			}
			else if (compareOperator.Equals(IPV.sneq))
			{
				comparator = new StrictNotEqual();
			}
			else if (compareOperator.Equals(IPV.like))
			{
				// Backslash is the LIKE escape character used when the pattern is translated to a
				// regex.
				comparator = new LikeComparator("\\");
				optimizable = true;
			}
			else if (compareOperator.Equals(IPV.@in))
			{
				comparator = new InComparator();
				optimizable = true;
			}
			else if (compareOperator.Equals(IPV.nin))
			{
				comparator = new NotInComparator();
				optimizable = true;
			}
			else if (compareOperator.Equals(IPV.snin))
			{
				// snin gets AlwaysFalse, whose Evaluate yields AMx.o for every pair of values,
				// nulls included.
				comparator = new AlwaysFalse();
				optimizable = true;
			}
			else
			{
				// Default to non-optimized comparison.
				comparator = new UnknownComparator();
			}
		}


		public bool S()
		{
			bool result = optimizable;
			return result;
		}

		public override IWn og()
		{
			IWn result = filter;
			return result;
		}

		public IPV F()
		{
			IPV result = compareOperator;
			return result;
		}

		public bool t()
		{
			bool result = this.oP() is IQk;
			return result;
		}

		public bool e()
		{
			bool result = (compareOperator == IPV.@in);
			return result;
		}

		public bool u()
		{
			bool result = compareOperator == IPV.seq || compareOperator == IPV.sneq;
			return result;
		}

		public override void Ko(AQu pAqu)
		{
			base.Ko(pAqu);
			// Bind stores the session and the rU() flags of both operands; Compare reads them, so
			// Ko has to run before any evaluation.
			comparator.Bind(pAqu, UQ(), UT());

			// Update the return type according the virtual attributes.
			bool bWithAliasColumn = (UQ().UA() || UT().UA()) && (!rw() && !ry());
			if (bWithAliasColumn)
			{
				Ki(AMx.r);
			}
		}

		public override bool ro()
		{
			bool result = true;
			return result;
		}

		public override void Um()
		{
			// Every column from rr() is reset before the base resets itself.
			using (var columns = rr().a())
			{
				while (columns.MoveNext())
				{
					columns.Current.Um();
				}
			}
			base.Um();
		}

		public override bool ry()
		{
			bool result = (base.ry() || isVirtual);
			return result;
		}

		// Get the filter if there is one.
		public override bool rw()
		{
			bool result = (filter != null || base.rw());
			return result;
		}

		public override string rE()
		{
			// Null when there is no filter or the filter's x() is null; otherwise the name a() of
			// x().
			string result = (filter == null ? null : (filter.x() == null ? null : filter.x().a()));
			return result;
		}


		/// <summary>
		/// Constructs relnode of the right branch.
		/// </summary>
		internal AWf p(AWg pAwg, bool pDistinct, IfZ pProject, AcD pSwaps, Acs pResources, AQu pAqu, bool pIn)
		{
			// For strict seq/sneq comparisons, distinct is dropped unless the session's wP() set
			// contains the project.
			if (pDistinct && this.u() && !pAqu.wP().Contains(pProject))
			{
				pDistinct = false;
			}

			// A null flag defers the removal decision to ResolveRemoveDistinct at the end. A
			// non-distinct request starts with removal set to true.
			bool? bRemoveDistinct = pDistinct ? null : new bool?(true);

			if (this.t())
			{
				// Get the left and right side column
				Asg left = UQ();
				Asg right = UT();
				// Collection path with an AMJ on the left; it only applies when AkL.k accepts that
				// column for this project.
				if (right is AfW && left is AMJ)
				{
					if (AkL.k(pAwg.p(), ((AMJ)left).oH(), pProject))
					{
						// With distinct already set and pAwg.W() true, only the return type
						// changes to AMx.r. Control then falls through to the generic condition
						// below, as it also does when KK accepts the select.
						if (pDistinct && pAwg.W())
						{
							Ki(AMx.r);
						}
						else if (!KK(pAwg.R(ARD.Select)))
						{
							// Distinct is forced on and the removal decision deferred for the
							// values-table or IN-clause result built next.
							pDistinct = true;
							bRemoveDistinct = null;

							IQE leftValue = ((IQf)oP()).D();
							IQE[] values = { leftValue };
							object splitInfo = pAwg.q(oP());

							// A values table is tried only when the split info is an AkA whose t()
							// holds. S() and u() bracket the row fetch, so u() runs even if M or
							// BuildValuesTable throws.
							if (splitInfo is AkA && ((AkA)splitInfo).t())
							{
								((AfW)right).S();
								try
								{
									IcB<IcB<IQE>> valueRows = ((AfW)right).M(pIn);
									AWf valuesTable = BuildValuesTable((AkA)splitInfo, values, valueRows, pDistinct, bRemoveDistinct);
									if (valuesTable != null)
									{
										return valuesTable;
									}
								}
								finally
								{
									((AfW)right).u();
								}
							}

							// Fallback when no values table was built: the right side renders
							// itself as text placed after the rendered left value. A null
							// rendering becomes IN (NULL) with removal forced to false.
							string projStr = ((AfW)right).n(pIn);
							if (projStr == null)
							{
								bRemoveDistinct = false;
								projStr = "IN (NULL)";
							}

							StringBuilder orClause = new StringBuilder();
							InZ adapter = InZ.a();
							orClause.Append(adapter.DN(leftValue));
							orClause.Append(" ").Append(projStr);

							return new AWf(pDistinct, orClause.ToString(), bRemoveDistinct, (AWE)null);
						}
					}
				}
				else if (right is Aff && left is Afk)
				{
					if (pDistinct && pAwg.W())
					{
						Ki(AMx.r);
					}
					else if (!KK(pAwg.R(ARD.Select)))
					{
						pDistinct = true;
						bRemoveDistinct = null;

						Afk leftKey = (Afk)left;
						// The left key supplies one operand per column for this project; a null
						// result skips the values table.
						IQE[] values = leftKey.M(pProject);
						if (values != null)
						{
							((AfW)right).S();
							try
							{
								IcB<IcB<IQE>> valueRows = ((AfW)right).M(pIn);
								AWf valuesTable = BuildValuesTable(new AkA(AkA.fj.Person, (-1)), values, valueRows, pDistinct, bRemoveDistinct);
								if (valuesTable != null)
									return valuesTable;
							}
							finally
							{
								((AfW)right).u();
							}
						}
						// Reached when no values table resulted. The generic condition below is
						// then built with distinct on and removal false, because the operand
						// rewrite is skipped once distinct is set.
						bRemoveDistinct = false;
					}
				}
			}
			else if (this.e()) // For the in list
			{
				Asg left = UQ();
				if (left is AMJ && AkL.k(pAwg.p(), ((AMJ)left).oH(), pProject))
				{
					object splitInfo = pAwg.q(oP());
					if (splitInfo is AkA && ((AkA)splitInfo).t())
					{
						// When pIn is set, removal is turned off and the generic condition is
						// used. Otherwise each list item becomes a one-column row, so x IN (1, 2,
						// 3) yields rows [1], [2] and [3].
						if (pIn)
						{
							bRemoveDistinct = false;
						}
						else
						{
							IQE rightValue = ((IQf)oP()).q();
							// Only an IWH list on the right is expanded; any other right value
							// falls through to the generic condition.
							if (rightValue is IWH)
							{
								IQE leftValue = ((IQf)oP()).D();
								IQE[] values = { leftValue };
								IQE[] items = ((IWH)rightValue).x();

								IcB<IcB<IQE>> valueRows = new IcB<IcB<IQE>>();
								foreach (IQE item in items)
								{
									// Build element
									IcB<IQE> row = new IcB<IQE>();
									row.Add(item);

									valueRows.Add(row);
								}

								// Generate query plan
								AWf valuesTable = BuildValuesTable((AkA)splitInfo, values, valueRows, pDistinct, bRemoveDistinct);
								if (valuesTable != null)
									return valuesTable;
							}
						}
					}
				}
			}

			IQf condition = (IQf)oP();
			bool bLeftExpr = false;
			// Operands are rewritten only while distinct is off and the operator is optimizable.
			// Any change turns distinct on, including null from ResolvePhysicalColumns. A null
			// condition sets removal to false, and an IN condition sets bLeftExpr.
			if (!pDistinct && S())
			{
				condition = ResolvePhysicalColumns(condition, pResources);
				condition = ApplySwaps(condition, pSwaps);
				// Reference comparison detects a rewrite, because both helpers hand back the same
				// instance when nothing applies.
				if (!ReferenceEquals(condition, oP()))
				{
					pDistinct = true;
					bLeftExpr = condition != null && condition.M() == IPV.@in;
					bRemoveDistinct = condition == null ? new bool?(false) : null;
				}
			}

			bRemoveDistinct = ResolveRemoveDistinct(bRemoveDistinct);

			return new AWf(pDistinct, InZ.a().Dg(condition), bRemoveDistinct, BuildSwapInfo(pSwaps, pAqu), bLeftExpr);
		}

		private bool? ResolveRemoveDistinct(bool? pBRemoveDistinct)
		{
			// An explicit value is kept. A deferred value is resolved only when both operands
			// report rU() and neither is an AnP: this expression's Ky(null) is called, and removal
			// is true only if it returns the AMx.r instance itself. Any exception leaves the value
			// null.
			if (pBRemoveDistinct.HasValue)
				return pBRemoveDistinct;
			else
			{
				Asg leftColumn = UQ();
				Asg rightColumn = UT();
				if (rightColumn.rU() && leftColumn.rU()
					&& !(rightColumn is AnP) && !(leftColumn is AnP))
				{
					try
					{
						Asc status = Ky(null);
						pBRemoveDistinct = ReferenceEquals(status, AMx.r);
					}
					catch (Exception)
					{
					}
				}
			}
			return pBRemoveDistinct;
		}

		/// <summary>
		/// Each operand that is in pResources and is an AfL is replaced by an IkM literal built
		/// from its Ky(null) value's rH() and rf(). If such a value rP(), the whole result is null.
		/// Setting pExpr to null marks that a new IQf must be built.
		/// </summary>
		private IQf ResolvePhysicalColumns(IQf pExpr, Acs pResources)
		{
			IQE left = pExpr.D();
			IQE right = pExpr.q();
			IPV op = pExpr.M();

			Asg colLeft = UQ();

			// If left is a physical column
			if (pResources.Contains((Asf)colLeft) && (colLeft is AfL))
			{
				// Change the left column
				Asc status = colLeft.Ky(null);
				if (status.rP())
				{
					return null;
				}
				left = new IkM(new Iks(status.rH(), status.rf(), null));
				pExpr = null;
			}

			Asg colRight = UT();
			// If right is a physical column
			if (pResources.Contains((Asf)colRight) && (colRight is AfL))
			{
				// Change the right column
				Asc status = colRight.Ky(null);
				if (status.rP())
				{
					return null;
				}
				right = new IkM(new Iks(status.rH(), status.rf(), null));
				pExpr = null;
			}

			return (pExpr != null) ? pExpr : new IQf(left, op, right);
		}

		/// <summary>
		/// Replaces both operands by their swapped counterparts.
		/// </summary>
		private IQf ApplySwaps(IQf pExpr, AcD pSwaps)
		{
			if (pExpr == null)
			{
				return null;
			}

			if (pSwaps == null || pSwaps.S() == 0)
			{
				return pExpr;
			}

			// All-or-nothing: if either operand cannot be swapped, the original expression comes
			// back unchanged.
			IQE left = SwapOperand(UQ(), pExpr.D(), pSwaps);

			if (left == null)
			{
				return pExpr;
			}

			IQE right = SwapOperand(UT(), pExpr.q(), pSwaps);

			if (right == null)
			{
				return pExpr;
			}

			return new IQf(left, pExpr.M(), right);
		}

		private IQE SwapOperand(Asg pAsg, IQE pSrc, AcD pSwaps)
		{
			// An AMJ with rU() stays as it is. Any other AMJ must be a key of pSwaps, and its
			// mapped column becomes an IWE. An Afk with rU() stays too; any other operand returns
			// null, which cancels the swap.
			if (pAsg is AMJ)
			{
				if (pAsg.rU())
				{
					return pSrc;
				}

				AMJ key = (AMJ)pAsg;
				if (!pSwaps.ContainsKey(key))
				{
					return null;
				}

				AMJ swapped = pSwaps.rN(key);
				return new IWE(swapped.oH(), swapped.ol());
			}
			else if ((pAsg is Afk) && pAsg.rU())
			{
				return pSrc;
			}

			return null;
		}

		/// <summary>
		/// Adds one condition that matches the column tuple against a group of value rows.
		/// </summary>
		/// <param name="pConditions">Conditions to append to</param>
		/// <param name="pValueRows">Group of value rows</param>
		/// <param name="pStrArrayProNames">Column array</param>
		/// <param name="pBDistinct">Distinct or not</param>
		/// <param name="pBSwapValuesTable">Flag indicates remove distinct or not</param>
		private void AddGroupedCondition(IcB<AWk> pConditions, IcB<IcB<IQE>> pValueRows,
			IQE[] pStrArrayProNames, bool pBDistinct, bool? pBSwapValuesTable)
		{
			// Builds one tuple IN condition. For example, names [a, b] with rows [1, 2] and [3, 4]
			// give (a, b) IN ((1, 2), (3, 4)).
			IWH[] strArrayProValue = new IWH[pValueRows.Kw()];
			for (int i = 0; i < pValueRows.Kw(); i++)
			{
				IcB<IQE> oneRow = pValueRows.lZ(i);
				IQE[] rowValues = oneRow.q(typeof(IQE));
				strArrayProValue[i] = new IWH(rowValues);
			}
			IWH valuesList = new IWH(strArrayProValue);
			IWH namesList = new IWH(pStrArrayProNames);
			IQf inExpr = new IQf(namesList, IPV.@in, valuesList);
			pConditions.Add(new AWk(pBDistinct, InZ.a().Dg(inExpr), pBSwapValuesTable, true, null));
		}

		/// <summary>
		/// Create a values table holding the value rows of the in list.
		/// </summary>
		/// <param name="pSplit">Indicates how the rows are grouped</param>
		/// <param name="pNames">Operands the values are compared with</param>
		/// <param name="pValueRows">Value rows</param>
		/// <param name="pBDistinct">Distinct or not</param>
		/// <param name="pBSwapValuesTable">Flag indicates remove distinct or not</param>
		private AWf BuildValuesTable(AkA pSplit, IQE[] pNames, IcB<IcB<IQE>> pValueRows, bool pBDistinct, bool? pBSwapValuesTable)
		{
			// No rows give null, so callers fall back to their other condition.
			if (pValueRows == null || pValueRows.Kw() == 0)
			{
				return null;
			}

			IcB<AWk> conditions = new IcB<AWk>();
			bool bInclude = pSplit.j();
			// With e() set, rows are packed into groups of B() rows, and each group becomes one
			// tuple IN. A final partial group is flushed after the loop, so 5 rows with B() = 2
			// yield three conditions. With B() = -1 the size check never matches, so all rows form
			// one group.
			if (pSplit.e())
			{
				IcB<IcB<IQE>> group = new IcB<IcB<IQE>>();
				using (var rows = pValueRows.a())
				{
					while (rows.MoveNext())
					{
						group.Add(rows.Current);
						if (group.Kw() == pSplit.B())
						{
							AddGroupedCondition(conditions, group, pNames, pBDistinct, pBSwapValuesTable);
							group.Clear();
						}
					}
				}
				if (group.Kw() > 0)
				{
					AddGroupedCondition(conditions, group, pNames, pBDistinct, pBSwapValuesTable);
				}
			}
			else
			{
				// Otherwise each row becomes its own condition, with name = value pairs matched by
				// position and joined by AND. For example, row [1, 2] with names [a, b] gives a =
				// 1 AND b = 2.
				using (var rows = pValueRows.a())
				{
					while (rows.MoveNext())
					{
						IcB<IQE> oneRow = rows.Current;
						IQE value = oneRow.lZ(0);
						IQE name = pNames[0];
						IQn eqExpr = new IQf(name, IPV.eq, value);

						for (int i = 1; i < oneRow.Kw(); ++i)
						{
							value = oneRow.lZ(i);
							name = pNames[i];
							IQf eqExpression = new IQf(name, IPV.eq, value);
							eqExpr = new IQQ(eqExpr, IWg.and, eqExpression);
						}
						conditions.Add(new AWk(pBDistinct, InZ.a().Dg(eqExpr), pBSwapValuesTable, true, null));
					}
				}
			}

			// The ordering flag needs j() and a B() of -1 or above 1; a B() of 0 or 1 gives false.
			bool bOrder = bInclude && (pSplit.B() == -1 || pSplit.B() > 1);
			return new AWf(conditions, bOrder);
		}

		private AWE BuildSwapInfo(AcD pSwaps, AQu pAqu)
		{
			// Swap info is produced only when the session's wf().p() holds.
			if (!pAqu.wf().p())
			{
				return null;
			}

			AMJ swapColumn = null;
			AMJ keepColumn = null;
			IPV rangeOperator = compareOperator;

			if (UQ() is AMJ && UT() is AMJ)
			{
				AMJ left = (AMJ)UQ();
				AMJ right = (AMJ)UT();

				// Only one operand is swapped: the right one if it rU() and is not an AnP,
				// otherwise the left one on the same terms. For 5 < col, col is kept and < becomes
				// >, so the range reads col > 5.
				if (right.rU() && !(right is AnP))
				{
					keepColumn = left;
					swapColumn = right;
				}
				else if (left.rU() && !(left is AnP))
				{
					keepColumn = right;
					swapColumn = left;
					// With the fixed value on the left, an ordering operator is mirrored so the
					// range applies to the kept column.
					rangeOperator = MirrorOperator(compareOperator);
				}
			}

			if (swapColumn != null)
			{
				AWo argItem = new AWo(new AWB(swapColumn, pAqu.wH()), rangeOperator, AWI.a);

				AWu argVSwaps = new AWu();
				argVSwaps.Add(argItem);

				// The kept column is itself replaced by its mapping in pSwaps when one exists.
				if (pSwaps != null && pSwaps.ContainsKey(keepColumn))
				{
					keepColumn = pSwaps.rN(keepColumn);
				}

				return new AWE(new AWB(keepColumn, pAqu.wH()), argVSwaps);
			}

			return null;
		}

		/// <summary>
		/// Reverses the ordering operators; every other operator, equality included, comes back
		/// unchanged.
		/// </summary>
		private static IPV MirrorOperator(IPV op)
		{
			if (op.Equals(IPV.gt))
				return IPV.lt;
			if (op.Equals(IPV.gteq))
				return IPV.lteq;
			if (op.Equals(IPV.lt))
				return IPV.gt;
			if (op.Equals(IPV.lteq))
				return IPV.gteq;
			return op;
		}

		protected override Asc Pg(Asc pLd, Asc prd)
		{
			// Delegates to the comparator chosen in the constructor; PH takes the same path.
			Asc result = comparator.Compare(pLd, prd);
			return result;
		}

		protected override Asc PH(Asc pLd, Asc prd)
		{
			Asc result = this.Pg(pLd, prd);
			return result;
		}

		/// <summary>
		/// Regex metacharacters escaped before the LIKE wildcards are translated. Neither % nor _
		/// is in the set, so both survive for ReplaceUnescaped.
		/// </summary>
		private static Regex SpecialCharacters = new Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");

		/// <summary>
		/// Abstract definition for comparator.
		/// </summary>
		private abstract class Comparator
		{
			private const int DeletedNodeType = 5;

			private AQu session;
			/// <summary>
			/// Computed once, on the first comparison without a null shortcut. It is true when the
			/// left value's rH() equals DeletedNodeType and the right operand was bound with rU(),
			/// or the same with the sides reversed.
			/// </summary>
			private bool treatAsDeleted;

			/// <summary>
			/// Abstract method for comparison evaluation.
			/// </summary>
			protected abstract AMx Evaluate(Asc pLd, Asc prd, AQu pAqu);

			/// <summary>
			/// Returns the session.
			/// </summary>
			protected AQu Session()
			{
				AQu result = this.session;
				return result;
			}

			/// <summary>
			/// Optimizations for null-value checking.
			/// </summary>
			protected virtual bool HasNullOperand(Asc pLd, Asc prd)
			{
				// If either value rP(), Compare returns AMx.F without calling Evaluate; subclasses
				// narrow or switch off this shortcut.
				bool result = pLd.rP() ||
					prd.rP();
				return result;
			}

			public AMA Compare(Asc pLd, Asc prd)
			{
				if (HasNullOperand(pLd, prd))
				{
					return AMx.F;
				}
				else
				{
					if (firstCompare)
					{
						treatAsDeleted = (pLd.rH() == DeletedNodeType
							&& operandFlags[1])
							|| (prd.rH() == DeletedNodeType
							&& operandFlags[0]);
						firstCompare = false;
					}

					// The session's wK state is set to true for the evaluation and restored in
					// finally, even if Evaluate throws.
					if (treatAsDeleted)
					{
						bool oldState = session.wK();
						session.Ui(treatAsDeleted);
						try
						{
							return Evaluate(pLd, prd, session);
						}
						finally
						{
							session.Ui(oldState);
						}
					}
					else
					{
						return Evaluate(pLd, prd, session);
					}
				}
			}

			/// <summary>
			/// Binds the comparator to the session and both operands.
			/// </summary>
			public void Bind(AQu pAqu, Asg pLdAsg, Asg pRdAsg)
			{
				// The session is assigned before OnBind because LikeComparator.Compile reads
				// Session().
				session = pAqu;
				OnBind(pLdAsg, pRdAsg);

				operandFlags[0] = pLdAsg.rU();
				operandFlags[1] = pRdAsg.rU();
			}

			public virtual void OnBind(Asg pLdAsg, Asg pRdAsg)
			{
			}

			private bool[] operandFlags = new bool[2];

			/// <summary>
			/// The deleted state only needs to be evaluated once.
			/// </summary>
			private bool firstCompare = true;
		}


		/// <summary>
		/// Define GREATER THAN ONLY expression.
		/// </summary>
		private sealed class GreaterThan : Comparator
		{
			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				// Only the sign of Pd's result matters; a result of -3, for example, yields AMx.o
				// here.
				AMx result = pLd.Pd(prd, pAqu) > 0 ? AMx.r : AMx.o;
				return result;
			}
		}


		/// <summary>
		/// Define GREATER THAN OR EQ expression.
		/// </summary>
		private sealed class GreaterOrEqual : Comparator
		{
			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				AMx result = pLd.Pd(prd, pAqu) >= 0 ? AMx.r : AMx.o;
				return result;
			}
		}


		/// <summary>
		/// Define EQUAL TO expression.
		/// </summary>
		private class EqualTo : Comparator
		{
			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				AMx result = pLd.Pd(prd, pAqu) == 0 ? AMx.r : AMx.o;
				return result;
			}
		}


		/// <summary>
		/// Define NOT EQ expression.
		/// </summary>
		private class NotEqual : Comparator
		{
			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				AMx result = pLd.Pd(prd, pAqu) == 0 ? AMx.o : AMx.r;
				return result;
			}
		}


		/// <summary>
		/// Define LESS THAN ONLY expression.
		/// </summary>
		private sealed class LessThan : Comparator
		{
			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				AMx result = pLd.Pd(prd, pAqu) < 0 ? AMx.r : AMx.o;
				return result;
			}
		}


		/// <summary>
		/// Define LESS THAN OR EQ expression.
		/// </summary>
		private sealed class LessOrEqual : Comparator
		{
			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				AMx result = pLd.Pd(prd, pAqu) <= 0 ? AMx.r : AMx.o;
				return result;
			}
		}


		/// <summary>
		/// Define strict EQ expression.
		/// </summary>
		private sealed class StrictEqualTo : EqualTo
		{
			/// <summary>
			/// The strict variants switch off the null shortcut, so null values go straight to Pd.
			/// </summary>
			protected override bool HasNullOperand(Asc pLd, Asc prd)
			{
				bool result = false;
				return result;
			}
		}


		/// <summary>
		/// Define strict NOT EQ expression.
		/// </summary>
		private sealed class StrictNotEqual : NotEqual
		{
			protected override bool HasNullOperand(Asc pLd, Asc prd)
			{
				bool result = false;
				return result;
			}
		}


		/// <summary>
		/// Define LIKE expression.
		/// </summary>
		private sealed class LikeComparator : Comparator
		{
			private Regex pattern;
			private string escape;
			private bool patternBound;

			public LikeComparator(string pStr)
			{
				escape = pStr;
			}

			private string EscapeRegex(string pStr)
			{
				string result = SpecialCharacters.Replace(pStr, "\\$0");
				return result;
			}

			private string ReplaceUnescaped(string pStr, string pStr1, string pStr2)
			{
				int i = 0;
				// Only the first escape+wildcard pair is examined. The loop counts the run of
				// escape characters ending at it, and an odd count means the wildcard is literal.
				// For example, a\%b% with % becomes a%b.* because the prefix is converted, the
				// escape is dropped and the rest recurses. An even count, or no pair at all,
				// converts every wildcard.
				int li = pStr.IndexOf(escape + pStr1);
				int l = li;

				while (l >= 0)
				{
					if (!pStr.Substring(l, 1).Equals(escape))
					{
						break;
					}
					i++;
					l--;
				}

				if (i % 2 > 0)
				{
					string result = pStr.Substring(0, li);
					string temp = ReplaceUnescaped(pStr.Substring(li + 2), pStr1, pStr2);
					return result.Replace(pStr1, pStr2) + pStr1 + temp;
				}
				else
				{
					return pStr.Replace(pStr1, pStr2);
				}
			}

			private string ToRegex(string pStr)
			{
				// Metacharacters are escaped first so that the .* and . inserted for % and _ are
				// not escaped again. For example, a.c% becomes ^a\.c.*$.
				pStr = EscapeRegex(pStr);
				pStr = ReplaceUnescaped(pStr, "%", ".*");

				// '_' matches any single character
				pStr = ReplaceUnescaped(pStr, "_", ".");

				// EscapeRegex turned every [, ] and ^ into \[, \] and \^, and these lines turn
				// them back. Bracket classes in the pattern therefore reach the regex unescaped.
				pStr = pStr.Replace((escape + "["), "[");

				pStr = pStr.Replace((escape + "]"), "]");

				pStr = pStr.Replace((escape + "^"), "^");

				// Surround with ^ and $
				return ("^" + pStr + "$");
			}

			public override void OnBind(Asg pLeftColumn, Asg pRightColumn)
			{
				// When the right operand rU(), the pattern is compiled once at bind time from
				// Ky(null). Otherwise Evaluate recompiles it from each right value.
				if (pRightColumn.rU())
				{
					Asc result = pRightColumn.Ky(null);
					Compile(result);
					this.patternBound = true;
				}
			}

			private void Compile(Asc pLdAsc)
			{
				if (pLdAsc == null || pLdAsc.rP())
				{
					pattern = null;    // Not match for null.
				}
				else
				{
					string strFromDDFind = pLdAsc.rf().ToString();
					string strWithKeyWord = ToRegex(strFromDDFind);
					RegexOptions regexOptions = RegexOptions.Singleline;
					// Case-insensitive matching follows the session's wX(); Singleline lets . and
					// .* match newlines as well.
					if (Session().wX())
					{
						regexOptions |= RegexOptions.IgnoreCase;
					}
					pattern = new Regex(strWithKeyWord, regexOptions);
				}
			}

			protected override bool HasNullOperand(Asc pLd, Asc prd)
			{
				// Only a null left value takes the shortcut; a null right value reaches Compile,
				// and Evaluate then returns AMx.F.
				bool result = pLd.rP();
				return result;
			}

			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				if (!patternBound)
				{
					Compile(prd);
				}

				if (pattern == null)
				{
					return AMx.F;
				}
				else
				{
					// The whole text of the left value must match, because ToRegex anchors the
					// pattern with ^ and $.
					return pattern.IsMatch(pLd.rf().ToString()) ? AMx.r : AMx.o;
				}
			}
		}


		/// <summary>
		/// Comparison that never matches.
		/// </summary>
		private sealed class AlwaysFalse : Comparator
		{
			protected override bool HasNullOperand(Asc pLd, Asc prd)
			{
				bool result = false;
				return result;
			}
			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				AMx result = AMx.o;
				return result;
			}
		}


		/// <summary>
		/// Base for In-clause comparator
		/// </summary>
		private class InComparator : Comparator
		{
			protected override bool HasNullOperand(Asc pLd, Asc prd)
			{
				bool result = false;   // Null in the list is valid for in clause.
				return result;
			}

			protected virtual bool IsInList(Asc pLd, Asc prd, AQu pAqu)
			{
				// The right value must be an AMo. Its items are compared to the left value with
				// Pd, stopping at the first zero; a right value of any other type counts as not in
				// the list.
				if (!(prd is AMo))
				{
					return false;
				}

				using (var items = ((IcB<Asc>)(AMo)prd).a())
				{
					while (items.MoveNext())
					{
						if (items.Current.Pd(pLd, pAqu) == 0)
						{
							return true;
						}
					}
				}

				return false;
			}

			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				// With the shortcut off, a null left value yields AMx.o rather than AMx.F.
				AMx result = (pLd.rP() || !IsInList(pLd, prd, pAqu) ? AMx.o : AMx.r);
				return result;
			}
		}


		/// <summary>
		/// Looks the left operand up in the collection on the right.
		/// </summary>
		private sealed class ContainsComparator : InComparator
		{
			protected override bool HasNullOperand(Asc pLd, Asc prd)
			{
				// Only a null collection takes the shortcut; membership itself is decided by
				// Afg.oH.
				bool result = prd.rP();
				return result;
			}
			protected override bool IsInList(Asc pLd, Asc prd, AQu pAqu)
			{
				bool result = ((Afg)prd).oH(pLd); // Look in the collection for this.
				return result;
			}
		}


		/// <summary>
		/// NOT IN version of InComparator.
		/// </summary>
		private sealed class NotInComparator : InComparator
		{
			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				// A null left value also yields AMx.o here, so null is reported as neither in nor
				// not in the list.
				AMx result = pLd.rP() || IsInList(pLd, prd, pAqu)
					? AMx.o : AMx.r;
				return result;
			}
		}


		/// <summary>
		/// Comparison with an unknown result.
		/// </summary>
		private sealed class UnknownComparator : Comparator
		{
			protected override AMx Evaluate(Asc pLd, Asc prd, AQu pAqu)
			{
				// Non-null pairs yield AMx.F here, and pairs with a null reach AMx.F through the
				// inherited shortcut.
				AMx result = AMx.F;
				return result;
			}
		}
	}
}

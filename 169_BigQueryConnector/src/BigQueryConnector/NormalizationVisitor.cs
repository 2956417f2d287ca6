/*
 * Rewrites a query's first table reference and its iM() condition so that a comparison against a
 * subquery, or a CreateTableClause lookup, becomes a JoinDescriptor on that table. VisitNode
 * splits set operations, binds each QueryList and passes one-element arrays to NormalizeJoin.
 * NormalizeJoin recurses through composite and negated conditions and replaces the table, the
 * condition and the b()/O() pair in place. One ColumnSubstitutor is shared by every rebinding
 * step, and each step resets its target first.
 */
using System;

namespace BigQueryConnector {
	/// <summary>
	/// Folds joins against subqueries and lookup clauses into join descriptors
	/// on the outer table reference.
	/// </summary>
	internal sealed class NormalizationVisitor : ExpressionVisitor {
		/// <summary>
		/// Bushy for the Subquery and Lookup kinds and Linear for any other; this is the kind
		/// NormalizeJoin starts from.
		/// </summary>
		private readonly JoinKind type;
		private readonly NormalizationKind joinType;
		private readonly ColumnSubstitutor substitutor = new ColumnSubstitutor();

		public NormalizationVisitor(NormalizationKind joinType, ExpressionVisitor child, ConditionBatch<System.Exception> errors) : base(child, errors) {
			if (joinType == NormalizationKind.Subquery || joinType == NormalizationKind.Lookup) {
				type = JoinKind.Bushy;
			} else {
				type = JoinKind.Linear;
			}
			this.joinType = joinType;
		}

		/// <summary>
		/// Binds the specified query node and folds its joins into the first
		/// table reference.
		/// </summary>
		/// <param name="node"> The node to preprocess. </param>
		/// <param name="md"> The object that contains the metadata. </param>
		public override void VisitNode(CommandSource node, SchemaReader md) {
			// Nodes that are not a QueryNode are ignored; a SetOpNode itself is not changed, only
			// its O() and X() sides are visited.
			if (!(node is QueryNode)) {
				return;
			}
			if (node is SetOpNode) {
				VisitNode(((SetOpNode) node).O(), md);
				VisitNode(((SetOpNode) node).X(), md);
			} else {
				ScopeBinding bndVisitor = new ScopeBinding(this, f, md);
				node.nj(bndVisitor);

				QueryList op = (QueryList) node;
				ExpressionList<ColumnExpr> ifs 	= op.iH();
				Condition wz 		= op.iM();
				DatasetReference lt	= op.iu();
				if (lt == null) {
					return;
				}
				ExpressionList<DatasetReference> tabs = op.Q();
				// One-element arrays act as out parameters, so NormalizeJoin can swap in a new
				// table, condition and b()/O() values.
				DatasetReference[] tmpLop = new DatasetReference[] { lt };
				Condition[] whr = new Condition[] { wz };
				ConditionOperand[] op1Op2 = new ConditionOperand[2];
				NormalizeJoin(ifs, tmpLop, whr, type, op1Op2, md);
				lt = tmpLop[0];
				wz = whr[0];
				// This is a reference comparison: only a condition that NormalizeJoin replaced is
				// rebound to a reference named by the new table's y().
				if (!(wz == op.iM())) {
					String lNam = lt.y();
					wz = (Condition) ExprRebuilder.p((ConditionOperand) wz
							, null, substitutor.SetTargetReference(DatasetReference.W(lNam).U()));
				}
				tabs.c(0, lt);
				op.W(tabs);
				op.nP(wz);
				// Values taken from a folded subquery fill b() and O() only where the outer query
				// has none.
				if (null == op.b()) {
					op.m(op1Op2[0]);
				}
				if (null == op.O()) {
					op.X(op1Op2[1]);
				}
			}
		}

		private JoinKind ChooseJoinKind(DatasetReference lc, ColumnRef lk, DatasetReference rc, ColumnRef rk, SchemaReader md, JoinKind type) {
			// Without metadata, or for any kind but Bushy (including Negated), the kind passes
			// through unchanged.
			if (md == null) {
				return type;
			}
			if (!(type == JoinKind.Bushy)) {
				return type;
			}

			ConditionBatch<ColumnRecord> leftMeta = GetKeyColumns(md, null, lc.D(), lc.v());
			// Linear is chosen only when each side's batch is non-null with oo() equal to 1 and
			// both join columns' p() match that entry's Q() through StringUtils.BY.
			if (leftMeta == null || leftMeta.oo() != 1) {
				return type;
			} else {
				ConditionBatch<ColumnRecord> rightMeta = GetKeyColumns(md, null, rc.D(), rc.v());
				if (rightMeta == null || rightMeta.oo() != 1) {
					return type;
				} else {
					if ((StringUtils.BY(lk.p(), leftMeta.dC(0).Q())
							&& StringUtils.BY(rk.p(), rightMeta.dC(0).Q()))) {
						return JoinKind.Linear;
					} else {
						return type;
					}
				}
			}
		}

		private JoinKind ChooseJoinKind(ConditionOperand fe, SchemaReader md, DatasetReference nr, DatasetReference nt, JoinKind type) {
			JoinKind result;
			bool condition;
			if (fe is Comparison) {
				Comparison exp = (Comparison) fe;
				condition =(!(exp.h() is ColumnRef && exp.N() is ColumnRef));
				if (condition) {
					result = type;
				} else {
					ColumnRef cexp1 = (ColumnRef) exp.h();
					ColumnRef cexp2 = (ColumnRef) exp.N();
					// If cexp1 is qualified by nt's y(), the two columns are swapped so each is
					// checked against its own table.
					condition = !(cexp1.ig() == null) && StringUtils.BY(cexp1.ig().y(), nt.y());
					if (condition) {
						result = ChooseJoinKind(nr, cexp2, nt, cexp1, md, type);
					} else {
						result = ChooseJoinKind(nr, cexp1, nt, cexp2, md, type);
					}
				}
			} else if (fe is CompositeCondition) {
				CompositeCondition pred = (CompositeCondition) fe;
				ConditionOperand right, left;
				right = pred.N();
				left = pred.E();
				// Either side of a composite choosing Linear makes the whole condition Linear; the
				// N() side is tried first.
				JoinKind newType = ChooseJoinKind(right, md, nr, nt, type);
				condition = newType == JoinKind.Linear;
				if (condition) {
					result = JoinKind.Linear;
				} else {
					JoinKind lType = ChooseJoinKind(left, md, nr, nt, type);
					condition = lType == JoinKind.Linear;
					result = condition ? JoinKind.Linear : type;
				}
			} else {
				result = type;
			}
			return result;
		}

		private ConditionBatch<ColumnRecord> GetKeyColumns(SchemaReader md, String catalog, String schema, String table) {
			ConditionBatch<ColumnRecord> result = null;
			// An exception from the lookup leaves null, which makes the callers keep the original
			// kind; a null record array gives an empty batch.
			try {
				ColumnRecord[] pks = md.LookupFunctions(catalog, schema, table);
				result = new ConditionBatch<ColumnRecord>();
				if (pks != null) {
					foreach (ColumnRecord m in pks) {
						if (m.wk()) {
							result.Add(m);
						}
				   }
				}
			} catch (Exception) {
			}
			return result;
		}

        private void NormalizeJoin(ExpressionList<ColumnExpr> ifs
                         , DatasetReference[] tabOut
                         , Condition[] jcOut
                         , JoinKind type
                         , ConditionOperand[] op1Op2
                         , SchemaReader md) {
			Condition wz = jcOut[0];

			if ((wz is QualifiedComparison || wz is Comparison)) {
				DatasetReference leftTab = tabOut[0];
			        Comparison jc = (Comparison) wz;

				// Folding happens only when the right operand is a SubqueryHolder and the kind is
				// Subquery or All; any other comparison is left as it is.
				if (jc.N() is SubqueryHolder && (joinType == NormalizationKind.Subquery || joinType == NormalizationKind.All)) {
					SubqueryHolder rightTab = (SubqueryHolder) jc.N();
					QueryNode rightT = rightTab.A();

					// Folding requires that ContainsVolatileItem flags nothing in the subquery's
					// iH(), that uT() is empty, that both tables pass GG(), and that both join
					// operands are ColumnRef; otherwise it throws.
					bool condition 	= !(ExpressionInspector.ContainsVolatileItem(rightT.iH()))
							&& rightT.uT().t()==0
							&& rightT.iu().GG()
							&& leftTab.GG()
							&& jc.h() is ColumnRef && rightT.iH().D(0) is ColumnRef;
							
					if (!condition) {
						 throw ErrorFactory.t("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new Object[]{rightT.ToString()});
					}

					String sexp = leftTab.y();
					String jexp = rightT.iu().y();
                    // Equal aliases get suffixes so the two sides stay distinct; for example, two
                    // t aliases become t1 and t2.
                    if (sexp.Equals(jexp))  {
						sexp += "1";
						jexp += "2";
					}

					DatasetReference dPK		= DatasetReference.b(rightT.iu().G()
								   , rightT.iu().D()
								   , rightT.iu().v()).h(jexp).U();
					DatasetReference lFK 	= DatasetReference.b(leftTab.G()
								   , leftTab.D()
								   , sexp).U();
					DatasetReference newChild	= DatasetReference.b(dPK.G()
								   , leftTab.D()
								   , jexp).U();
					// The new condition always uses Equal, pairing the outer operand rebound to
					// lFK with the subquery's first item rebound to newChild.
					Comparison jsh	= new Comparison(ExprRebuilder.p(jc.h(), jc, substitutor.SetTargetReference(lFK))
							   , ComparisonOp.Equal
							   , jc.W()
							   , ExprRebuilder.p((ConditionOperand) rightT.iH().D(0), null, substitutor.SetTargetReference(newChild)));
					type = ChooseJoinKind(leftTab
							 , (ColumnRef) jc.h()
							 , rightT.iu()
							 , (ColumnRef) rightT.iH().D(0)
							 , md
							 , type);
					// The descriptor is attached through f() on a copy of the left table that
					// keeps its other properties but takes the alias sexp.
					JoinDescriptor outTree	= new JoinDescriptor(type, dPK, jsh);
					leftTab			= DatasetReference.b( leftTab.G(), leftTab.D(), leftTab.v()).h(sexp).f(outTree).b(leftTab.U()).A(leftTab.m()).N(leftTab.t()).W(leftTab.f()).m(leftTab.W()).U();
					tabOut[0]		= leftTab;
					// The subquery's own iM() condition, rebound to newChild, takes the place of
					// the folded comparison.
					jcOut[0]		= (Condition) ExprRebuilder.p((ConditionOperand) rightT.iM()
											  , null, substitutor.SetTargetReference(newChild));
					op1Op2[0]		= rightT.b();
					op1Op2[1]		= rightT.O();
					for (int i = 0; i < ifs.t(); i++) {
						ColumnExpr fi	= ifs.D(i);
						ColumnExpr fi2	= (ColumnExpr) ExprRebuilder.p((ConditionOperand) fi, null, substitutor.SetTargetReference(lFK));

						if (fi2 != fi) {
							ifs.c(i, fi2);
						}
					}
				}
			} else if (wz is CreateTableClause && (joinType == NormalizationKind.Lookup || joinType == NormalizationKind.All)) {
	            CreateTableClause lj = (CreateTableClause) wz;
	            QueryNode jc = lj.X();
				ExpressionList<DatasetReference> atList = new ExpressionList<DatasetReference>();
				DatasetReference leftTab = tabOut[0];
				atList.Add(DatasetReference.W(leftTab.v()).h(leftTab.y()).U());
				atList.Add(DatasetReference.W(jc.iu().v()).h(jc.iu().y()).U());
				// The lookup condition and both tables go to ExprRebuilder.f; volatile items, uT()
				// entries or a table failing GG() force the check to fail, which throws.
				bool condition = ExprRebuilder.f(jc.iM(), atList);
				condition = ExpressionInspector.ContainsVolatileItem(jc.iH()) || jc.uT().t()!=0 || !jc.iu().GG() ? false : condition;
				if (!condition) {
					 throw ErrorFactory.t("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new Object[]{jc.ToString()});
				}
				type = ChooseJoinKind((ConditionOperand) jc.iM()
						 , md
						 , leftTab, jc.iu()
						 , type);
	           	leftTab = ExprRebuilder.X(leftTab, jc.iu(), type, false, false, jc.iM());
				tabOut[0] = leftTab;
				// The clause is consumed, so the outer condition slot becomes null.
				jcOut[0]=null;
			} else if (wz is CompositeCondition) {
				CompositeCondition we = (CompositeCondition) wz;
				ConditionOperand weLeft	= we.N();
				Condition[] leftOut = new Condition[] { (Condition) weLeft };
				ConditionOperand weRight	= we.E();
				Condition[] rightOut = new Condition[] { (Condition) weRight };
				// Both sides share tabOut and op1Op2, so a table that the left side folds in is
				// the one the right side works on.
				NormalizeJoin(ifs, tabOut, leftOut, type, op1Op2, md);
				NormalizeJoin(ifs, tabOut, rightOut, type, op1Op2, md);
				// The compound is rebuilt only when both sides changed and neither became null; a
				// lone non-null side replaces the whole condition, and with both null none remains.
				if (!(leftOut[0] == weLeft || rightOut[0] == weRight) && leftOut[0] != null && rightOut[0] != null) {
					jcOut[0] = new CompositeCondition(leftOut[0], we.h (), rightOut[0]);
				} else if (leftOut[0]   != null && rightOut[0] == null) {
					jcOut[0] = leftOut[0];
				} else if (rightOut[0]  != null && leftOut[0] == null) {
					jcOut[0] = rightOut[0];
				} else if (leftOut[0] == null && rightOut[0] == null) {
					jcOut[0] = null;
				}
			} else if (wz is NotExpr && type == JoinKind.Bushy) {
				ConditionOperand arg = ((NotExpr) wz).Q();
				if (arg is Condition) {
					Condition[] argOut = new Condition[]{(Condition) arg};
					// Inside a NOT the kind becomes Negated, which ChooseJoinKind passes through
					// unchanged; when the inner condition changed, its result replaces the whole
					// NotExpr.
					NormalizeJoin(ifs, tabOut, argOut, JoinKind.Negated, op1Op2, md);
					if (!(argOut[0] == arg)) {
						jcOut[0] = argOut[0];
					}
				}
			}
		}
    }
}

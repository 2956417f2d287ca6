/*
 * Decides for each where-clause condition whether an ImapSearchBuilder can turn it into
 * server-side search text, and falls back to local evaluation when it cannot. ValidateQuery must
 * run first, because it creates the builder. IsExpressionAllowed compiles into that builder, and
 * ReportUnsupported reads the rejected terms from it. The canCompile field carries the last
 * compile result from IsExpressionAllowed into IsLimitAllowed.
 */
using System;
using EvdeFen.Raldebex;

namespace QueryEngine {
	/// <summary>
	/// Decides which conditions of a query can be searched on the mail server.
	/// </summary>
	internal class GmailSearchHandler : QueryValidator {
		protected internal ImapSearchBuilder searchBuilder = null;
		/// <summary>
		/// Starts true, so IsLimitAllowed allows a limit when no expression has been checked.
		/// </summary>
		private bool canCompile = true;
		protected internal override IMappingSource ValidateQuery(ColumnSource stmt) {
			ColumnCollection2 authenticationInfo = null;
			try {
				authenticationInfo = ColumnBinder.O(provider, stmt.M());
				// The result of StringUtil.Qn on this name against "Gmail" decides whether the
				// builder gets its Gmail search extensions.
				string productName = StringUtil.Qs(provider.Hb("EmailService"), "Gmail");
				bool limitsMembersOfSpecialFolders = StringUtil.Qn(productName, "Gmail");
				searchBuilder = new ImapSearchBuilder(limitsMembersOfSpecialFolders);
				searchBuilder.SetResolver(authenticationInfo);
			}catch(System.Exception) {
				// Failures are ignored here
			}
			IMappingSource rV = base.ValidateQuery(stmt);
			return rV;
		}
		protected internal override bool IsExpressionAllowed(ExpressionBase where) {
			try {
				// Compiles into a throwaway TextBuilder only to learn whether the condition is
				// supported; an exception counts as unsupported.
				this.canCompile = searchBuilder.AppendCondition(where, new TextBuilder(), false);
			} catch(System.Exception) {
				this.canCompile = false;
			}
			if(!this.canCompile) {
				this.ReportUnsupported();
			}
			return this.canCompile;
		}
		protected internal override bool IsLimitAllowed(ExpressionBase where) {
			if(!this.canCompile) {
				this.SetState(CacheDecision.Local);
			}
			return this.canCompile;
		}
		protected internal override object LookupFunction(string table, string col) {
			object result;
			if(StringUtil.Qn(col,"MsgId")) {
				result=new PlanCardinality(PlanCardinality.CardinalityKind.Repeated,-1);
			} else {
				result=null;
			}
			return result;
		}
		protected internal void ReportUnsupported() {	
			object offending;
			LeafExpression node;
			foreach (object term in searchBuilder.GetUnsupportedTerms()) {
				offending = term;
				if (term is LeafExpression) {
					node = (LeafExpression)term;
					if ((node is ChildRef || node.M() is ExpressionList)) {
						offending = node.M();
					}
					if (searchBuilder.HasAttachmentFolder() && node.L() is ResultColumn && node.M() is ColumnRef) {
						continue;
					}
				}
				RecordError(offending, ExecutionLevel.Local);
			}
		}
		
	}
}

/*
 * Defines the normalization steps that rewrite a parsed query tree in place, one class per
 * RuleKind. Each step derives from NormalizationRule, whose Run calls CanApply as a gate and then
 * Apply, so a tree that fails the gate is left untouched. Most steps build a NormalizerBase,
 * sometimes a chain of them, and call F with the tree and the shared options. Others walk the tree
 * with a visitor over a CommandParameter, or rewrite it directly. All steps add failures to the
 * error list handed in by their creator, and the visitor-based and direct steps catch exceptions
 * into it instead of letting them escape. FeatureScanner is the visitor that three CanApply checks
 * use to detect node kinds before deciding to run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
	#region Normalization Steps
	
	/// <summary>
	/// Base of every step: holds the kind, the options passed on to normalizers and the error list,
	/// all fixed at construction and read-only afterwards.
	/// </summary>
	internal abstract class NormalizationRule
	{
		protected internal readonly RuleKind kind;
		protected internal readonly IConnectionSource options;
		/// <summary>
		/// Shared with the creator and with the other steps it builds, so failures recorded by one
		/// step remain visible after the whole run; steps only ever add to it.
		/// </summary>
		protected internal readonly IList<Exception> errors;
        
		/// <summary>
		/// Performs the rewrite; Run calls it only after CanApply returned true, which is why
		/// overrides cast the tree to the type their CanApply checked.
		/// </summary>
		protected internal abstract void Apply(DbObject aTree);
		protected internal abstract bool CanApply(DbObject aTree);
        
		protected internal NormalizationRule(RuleKind aStepName, IConnectionSource aCharacterTable, IList<Exception> aExceptions)
		{
			kind = aStepName;
			options = aCharacterTable;
			errors = aExceptions;
		}
		
		/// <summary>
		/// A tree rejected by CanApply is skipped silently, with nothing added to errors.
		/// </summary>
		public void Run(DbObject aTree)
		{
			if (!CanApply(aTree))
			{
				return;
			}
			
			Apply(aTree);
		}

		/// <summary>
		/// True only for a ColumnSet whose fJ() list is non-empty and whose fu() is non-null. Most
		/// steps use this as their whole gate, which is what lets their Apply cast straight to
		/// ColumnSet.
		/// </summary>
		protected internal static bool IsSimpleNode(DbObject aTree)
		{
			return aTree is ColumnSet && aTree.fJ().fv() != 0 && aTree.fu() != null;
		}

		/// <summary>
		/// Accepts the three statement types listed. A DeleteSelect passes even with an empty fJ()
		/// list, the other two need at least one entry, and all three need a non-null fu().
		/// </summary>
		protected internal static bool HasCallTarget(DbObject aTree)
		{
			return (aTree is UnaryExpression
			         || aTree is DeleteStatement2
			         || aTree is DeleteSelect) &&
			(aTree.fJ().fv() != 0 || aTree is DeleteSelect) &&
				       aTree.fu() != null;
		}
		
		public RuleKind GetKind() {
			RuleKind result = kind;
			return result;
		}
	}

	/// <summary>
	/// One class serves the four OperandWrap kinds; the kind given at construction selects the
	/// JoinKind passed to mWi.
	/// </summary>
	internal sealed class OperandWrapRule : NormalizationRule
	{
		public OperandWrapRule(RuleKind aTypeCode, IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(aTypeCode, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			mWi _rule = null;
			
			// OperandWrapThird uses JoinKind.Right with no inner normalizer, while the other three
			// wrap a fresh mYW. Any kind outside these four leaves _rule null, and Apply does
			// nothing.
			if (RuleKind.OperandWrapThird == kind)
			{
				_rule = new mWi(null, errors, JoinKind.Right);
			} else if (RuleKind.OperandWrapSecond == kind)
			{
				_rule = new mWi(new mYW(null, errors), errors, JoinKind.Full);
			} else if (RuleKind.OperandWrapFirst == kind)
			{
				_rule = new mWi(new mYW(null, errors), errors, JoinKind.Cross);
			} else if (RuleKind.OperandWrapFourth == kind)
			{
				_rule = new mWi(new mYW(null, errors), errors, JoinKind.Left);
			}
			if (_rule == null)
			{
				return;
			}
			// CanApply has already confirmed a ColumnSet, so this cast holds.
			_rule.F((ColumnSet)aTree, options);
		}	// Apply
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			
			return result;
		}
	}
	
	internal sealed class ChainedWrapRule : NormalizationRule
	{
		public ChainedWrapRule(RuleKind aTypeCode, IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(aTypeCode, aCharacterTable, aExceptions) {}

		/// <summary>
		/// Each constructor takes the previously built normalizer as its first argument, so the
		/// chain is QueryNormalizer inside ColumnResolver inside uGX, and F is called on the
		/// outermost uGX.
		/// </summary>
		protected internal override void Apply(DbObject aTree)
		{
			NormalizerBase normalizer = new QueryNormalizer(null, errors);
			normalizer = new ColumnResolver(normalizer, errors);
			normalizer = new uGX(normalizer, errors);
			
			normalizer.F((ColumnSet) aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}
	
	internal sealed class BlockRule : NormalizationRule {
		public BlockRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Block, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// Block is both this step's kind and the kind handed to uGf; DeclarationChainRule and
			// ChainedDeclarationRule build uGf with their own kinds.
			var normalizer = new uGf(RuleKind.Block, null,
				                      errors);
			normalizer.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class ProgramRewriteRule : NormalizationRule
	{
		public ProgramRewriteRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.ProgramRewrite, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// The tree is wrapped in a CommandParameter because the visitor's VisitNode takes that
			// context rather than the node.
			var _callContext = new CommandParameter(aTree);
			
			try
			{
				var visitor = new mWr();
				visitor.VisitNode(_callContext);
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class ProgramRewriteAltRule : NormalizationRule
	{
		public ProgramRewriteAltRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.ProgramRewriteAlt, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			var _callContext = new CommandParameter(aTree);
			
			try
			{
				var visitor = new mYt();
				visitor.VisitNode(_callContext);
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}
	
	internal sealed class ChainRewriteRule : NormalizationRule
	{
		public ChainRewriteRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.ChainRewrite, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// A single uGX with no inner normalizer; ChainedWrapRule uses the same class as the
			// outer end of a longer chain.
			var normalizer = new uGX(null, errors);
			normalizer.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class UnwrapRule : NormalizationRule
	{
		public UnwrapRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Unwrap, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			try
			{
				mQualifySelect((ColumnSet)aTree);
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}

		/// <summary>
		/// Non-join statements are returned unchanged. For a JoinStatement, the fJ() list is
		/// renamed in place and then set back through KX, with fu() serving as the qualifier for
		/// entries that have none.
		/// </summary>
		static ColumnSet mQualifySelect(ColumnSet aStatement) {
			JoinStatement select;
			if (aStatement is JoinStatement)
				select = (JoinStatement)aStatement;
			else
				return aStatement;
			
			var columns = select.fJ();

			// IsSimpleNode has already required fu() to be non-null, so the qualifier comparisons
			// in mUniquifyNames can call C() on it.
			mUniquifyNames(columns, select.fu());
			select.KX(columns);
			return select;
		}
		/// <summary>
		/// Gives distinct names to entries that share a name and a matching qualifier, by appending
		/// the number of other entries that match. Entries are processed from last to first, and
		/// each renamed entry is written back before earlier ones are checked. Example with three
		/// unqualified entries named id: index 2 sees two matches and becomes id2; index 1 now sees
		/// only index 0 and becomes id1; index 0 sees none and stays id.
		/// </summary>
		static void mUniquifyNames(NodeList<Expression> aNames, TableInfo aContextSynonym)
		{
			if (aNames == null)
				return;
			var z = aNames.fv() - 1;
			while (z >= 0)
			{
				var column = aNames.A(z);
				// Only column expressions that are not ProjectionClause, and aggregate terms, are
				// renamed. Every other entry with a name still counts as a possible match for them
				// but keeps its own name.
				if ((column is ColumnExpression && !(column is ProjectionClause)) || column is AggregateTerm)
				{
					var name = column.n();
					var incr = 0;
					if (name != null)
					{
						for (var j = 0; j < aNames.fv(); j++) { 
							var other = aNames.A(j);
							if (j == z)
							{
								continue;
							}
							if (other.n() != null)
							{
								var matches = false;
								// Equal names count as a match only if the qualifiers agree under
								// LikeMatcher.M. Both qualifiers are compared when both exist, the
								// one present is compared against the context qualifier when only
								// one exists, and the match is unconditional when neither has one.
								if (name.Equals(other.n()))
								{
									if (other.fv() != null && column.fv() != null)
									{
										var a = other.fv().C();
										var b = column.fv().C();
										if (LikeMatcher.M(a, b))
										{
											matches = true;
										}
									}
									else if (other.fv() != null)
									{
										var a = other.fv().C();
										var b = aContextSynonym.C();
										if (LikeMatcher.M(a, b))
										{
											matches = true;
										}
									}
									else if (column.fv() != null)
									{
										var a = column.fv().C();
										var b = aContextSynonym.C();
										if (LikeMatcher.M(a, b))
										{
											matches = true;
										}
									}
									else
									{
										matches = true;
									}
								}
								if (matches)
								{
									incr++;
								}
							}
						}
						if (incr > 0)
						{
							// The count is appended to the original name, and the entry is rebuilt
							// as a new node of the same kind with its other parts taken from the
							// old one.
							var m = name + incr;
							if (column is ColumnExpression)
								column = new ColumnExpression(column.fv(), column.e(), m, column.fG());
							else if (column is AggregateTerm)
								column = new AggregateTerm(column.e(), m, ((AggregateTerm) column).V(), ((AggregateTerm) column).A());
							// Writing the rebuilt entry back at z before moving on is what lets
							// earlier entries compare against the new name.
							aNames.V(z, column);
						}
					}
				}
				z--;
			}
		}
		
	}
	
	internal sealed class MemberAccessRule : NormalizationRule
	{
		public MemberAccessRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.MemberAccess, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			var normalizer = new uGD(null, errors);
			normalizer.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}
	
	internal sealed class IndexRule : NormalizationRule
	{
		public IndexRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Index, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			var normalizer = new mYh(null, errors);
			normalizer.F((ColumnSet) aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}
	
	internal sealed class CallRule : NormalizationRule
	{
		public CallRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Call, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			try
			{
				var visitor = new usB();
				visitor.VisitNode(new CommandParameter(aTree));
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			// A wider gate than most steps: any ColumnSet, even one with an empty fJ() list or a
			// null fu(), and any DeleteStatement2.
			bool result = aTree is ColumnSet || aTree is DeleteStatement2;
			return result;
		}
	}

	internal sealed class SingleArgumentRule : NormalizationRule
	{
		public SingleArgumentRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.SingleArgument, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			NormalizerBase wrapper = new ColumnResolver3(null, errors);
			wrapper.F(aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			if (!IsSimpleNode(aTree))
				return false;
			var realtree = (ColumnSet) aTree;
			
			// A JoinStatement is excluded when fu().IC() holds and its H() list has exactly one
			// entry; every other simple node is accepted.
			if (realtree is JoinStatement && realtree.fu().IC() && (((JoinStatement)realtree).H().fv() == 1))
				return false;
			
			return true;
		}
	}
	
	internal sealed class ConditionRule : NormalizationRule
	{
		public ConditionRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Condition, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			var normalizer = new TreeNormalizer(null, errors);
			normalizer.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class LiteralRule : NormalizationRule
	{
		public LiteralRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Literal, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			PolicyTreePruner normalizer = null;

			// Simple nodes are rewritten by the mWQ visitor while normalizer stays null, so the
			// method returns after it. Only a tree that fails the simple check but has a call
			// target reaches PolicyTreePruner.
			if (IsSimpleNode(aTree)) {
				try
				{
					var visitor = new mWQ();
					visitor.VisitNode(new CommandParameter(aTree));

				}
				catch (Exception e)
				{
					errors.Add(e);
				}
			} else if (HasCallTarget(aTree))
				normalizer = new PolicyTreePruner(null, errors);
			if (normalizer == null)
				return;
			
			normalizer.F(aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree) 
		{
			bool result = IsSimpleNode(aTree) || HasCallTarget(aTree);
			return result;
		}
	}

	internal sealed class ReturnRule : NormalizationRule
	{
		public ReturnRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Return, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			mWP normalizer = new mWP(null, errors);
			normalizer.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class SingleChildRule : NormalizationRule
	{
		public SingleChildRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.SingleChild, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// mWe receives the tree uncast; CanApply has already required exactly one mh() entry.
			mWe normalizer = new mWe(null, errors);
			normalizer.F(aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			// The && chain reaches the casts only after IsSimpleNode has confirmed a ColumnSet,
			// and it then requires mh() to be present with exactly one entry.
			bool result = IsSimpleNode(aTree) && (((ColumnSet)aTree).mh() != null) && ((((ColumnSet)aTree).mh().fv() == 1));
			return result;
		}
	}
	
	internal sealed class DeclarationRule : NormalizationRule
	{
		public DeclarationRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Declaration, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			try
			{
				new uGK().VisitNode(new CommandParameter(aTree));
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			if (!(aTree is ColumnSet))
				return false;
			// Unlike IsSimpleNode, fu() is not checked here, so a ColumnSet with a non-empty fJ()
			// list and a null fu() is accepted.
			bool result = !(aTree.fJ().fv() == 0);
			return result;
		}
	}

	internal sealed class AssignmentRule : NormalizationRule
	{
		public AssignmentRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Assignment, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			var _Wvisitor = new mWA(null, errors);
			_Wvisitor.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}
	
	internal sealed class ScopeRule : NormalizationRule
	{
		public ScopeRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Scope, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// Built as mYv inside mYB inside a ColumnResolver created with its extra true
			// argument; F is called on that ColumnResolver.
			NormalizerBase _Wvisitor = new mYv(null, errors);
			_Wvisitor = new mYB(_Wvisitor, errors);
			_Wvisitor = new ColumnResolver(_Wvisitor, errors, true);
			
			_Wvisitor.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			// A fresh scanner is used for each check because its flags are never reset. If the
			// walk throws, the exception is recorded and the flag read below reflects only the
			// nodes visited before the failure.
			var _Wch = new FeatureScanner();
			
			try
			{
				aTree.Kf(_Wch);
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
			// The step runs only if the scan found a ColumnSet whose e() is true.
			bool result = _Wch.HasUnresolvedNodes();
			return result;
		}
	}
	
	internal sealed class SeparatorRule : NormalizationRule
	{
		internal static char[] Separators;

		public SeparatorRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Separator, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			mYO _Wvisitor = new mYO(null, errors);
			_Wvisitor.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class OperandSplitRule : NormalizationRule
	{
		public OperandSplitRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.OperandSplit, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			try
			{
				mSplitConditions((ColumnSet)aTree);
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}

		/// <summary>
		/// A two-sided source is handled by recursing into I() and U(). Anything else is treated as
		/// a JoinStatement, whose fw() and Y() conditions are each fed to the splitter with Q and
		/// replaced by its U() result through Kr and ci. A null condition is left as it is, and the
		/// single splitter instance is fed each condition before its result is read.
		/// </summary>
		static ColumnSet mSplitConditions(ColumnSet aStatement)
		{
			if (aStatement is IAliasedSource)
			{
				var left = ((IAliasedSource) aStatement).I();
				mSplitConditions(left);
				var right = ((IAliasedSource) aStatement).U();
				mSplitConditions(right);
				return aStatement;
			}
			
			// A ColumnSet that is neither a two-sided source nor a JoinStatement throws on this
			// cast, and Apply records the exception.
			var select = (JoinStatement) aStatement;
			var splitter = new usY();
			CaptureFilter condition = select.fw();
			if (condition != null)
			{
				splitter.Q(condition);
				select.Kr((CaptureFilter) splitter.U());
			}
			CaptureFilter otherCondition = select.Y();
			if (otherCondition != null)
			{
				splitter.Q(otherCondition);
				select.ci((CaptureFilter) splitter.U());
			}
			return select;
		}
	}

	internal sealed class TypeRule : NormalizationRule
	{
		public TypeRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Type, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			mYW normalizer = new mYW(null, errors);
			normalizer.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class DeclarationChainRule : NormalizationRule
	{
		public DeclarationChainRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.DeclarationChain, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// The same four-normalizer chain as ChainedDeclarationRule: uGf innermost, then
			// QueryNormalizer, ColumnResolver and uGX, with F called on uGX.
			NormalizerBase normalizer = new uGf(RuleKind.DeclarationChain, null, errors);
			normalizer = new QueryNormalizer(normalizer, errors);
			normalizer = new ColumnResolver(normalizer, errors);
			normalizer = new uGX(normalizer, errors);
			
			normalizer.F((ColumnSet)aTree, options);
		}

		protected internal override bool CanApply(DbObject aTree)
		{
			var _Wch = new FeatureScanner();
			
			try
			{
				aTree.Kf(_Wch);
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
			
			// The step runs only if the scan met a CastNode2 filter.
			bool result = _Wch.HasMarkedNodes();
			
			return result;
		}
	}
	
	/// <summary>
	/// Visitor that records three facts while walking a tree: a LiteralNode filter (flagged), a
	/// CastNode2 filter (marked) and a ColumnSet whose e() is true (unresolved). Flags only change
	/// from false to true, so an instance answers for one walk.
	/// </summary>
	internal sealed class FeatureScanner : IVisitor
	{
		public void Traverse(TableInfo aTable)
		{
			if (aTable == null)
				return;
			// When IN() is true, the L() subtree is walked by this same scanner, and any failure
			// there is wrapped in a CdcException with null message parts.
			if (aTable.IN())
			{
				try
				{
					aTable.L().Kf(this);
				}
				catch (Exception e)
				{
					throw new CdcException((string)null, (string)null, e);
				}
			}
			if (aTable.IV())
			{
				Traverse(aTable.H());
			}
			// Follows the ID() chain: each link's R().U() table is traversed and then becomes the
			// current table. The recursive call also follows that table's own chain, so later
			// links can be visited more than once; since visits only set flags to true, the
			// outcome is the same.
			while (aTable.ID())
			{
				ProjectionItem item = aTable.R();
				Traverse(item.U());
				aTable = item.U();
			}
		}
		
		public void Traverse(DbObject aNode)
		{
			if (aNode is ColumnSet && ((ColumnSet) aNode).e())
			{
				unresolved = true;
			}
		}
		
		public void Traverse(Expression aExpression) {}
		
		public void Traverse(CaptureFilter aFilter)
		{
			if (aFilter is LiteralNode)
			{
				flagged = true;
			}
			if (aFilter is CastNode2)
			{
				marked = true;
			}
		}

		public void Traverse(ColumnSpan aSpan)
		{
			// A span is scanned by building a TableInfo from its O() and W() parts and reusing the
			// table walk.
			Traverse(new TableInfo(aSpan.O(), aSpan.W()));
		}

		public bool HasFlaggedNodes()
		{
			bool result = flagged;
			return result;
		}
		
		public bool HasMarkedNodes()
		{
			bool result = marked;
			return result;
		}
		
		public bool HasUnresolvedNodes()
		{
			bool result = unresolved;
			return result;
		}
		
		private bool flagged = false;
		private bool marked = false;
		private bool unresolved = false;
	}
	
	internal sealed class ChainedDeclarationRule : NormalizationRule
	{
		public ChainedDeclarationRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.ChainedDeclaration, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// uGf is given ChainedDeclaration as its kind; otherwise the chain matches
			// DeclarationChainRule.
			NormalizerBase normalizer = new uGf(RuleKind.ChainedDeclaration, null, errors);
			normalizer = new QueryNormalizer(normalizer, errors);
			normalizer = new ColumnResolver(normalizer, errors);
			normalizer = new uGX(normalizer, errors);
			
			normalizer.F((ColumnSet)aTree, options);
		}

		protected internal override bool CanApply(DbObject aTree)
		{
			var _Wch = new FeatureScanner();
			
			try
			{
				aTree.Kf(_Wch);
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
			
			// The step runs only if the scan met a LiteralNode filter.
			bool result = _Wch.HasFlaggedNodes();
			
			return result;
		}
	}

	internal sealed class TransformRule : NormalizationRule
	{
		/// <summary>
		/// Override list handed to the mWs visitor; Normalizer supplies mWu.G for TransformFirst
		/// and mWu.J for TransformSecond.
		/// </summary>
		private readonly IList<mWG> mOverrideColumnTypes;

		public TransformRule(RuleKind aModel, IConnectionSource aCharacterTable, IList<Exception> aExceptions, IList<mWG> aOverrideColumnTypes)
			: base(aModel, aCharacterTable, aExceptions)
		{
			mOverrideColumnTypes = aOverrideColumnTypes;
		}
		
		protected internal override void Apply(DbObject aTree)
		{
			try
			{
				mApplyOverrides((ColumnSet) aTree, mOverrideColumnTypes);
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			// IsSimpleNode already implies a ColumnSet, so this accepts any ColumnSet, including
			// one with an empty fJ() list or a null fu().
			bool result = IsSimpleNode(aTree) || aTree is ColumnSet;
			return result;
		}

		/// <summary>
		/// Recurses into both sides of a two-sided source. Any other statement is visited with mWs
		/// and then cast to JoinStatement, so a non-join statement throws only after the visit has
		/// run, and Apply records the exception.
		/// </summary>
		static ColumnSet mApplyOverrides(ColumnSet aStatement, IList<mWG> aOverrideColumnTypes)
		{
			if (aStatement is IAliasedSource)
			{
				IAliasedSource source = (IAliasedSource) aStatement;
				var t1 = source.I();
				var t2 = source.U();
				mApplyOverrides(t1, aOverrideColumnTypes);
				mApplyOverrides(t2, aOverrideColumnTypes);
				return aStatement;
			}
			
			var _visitor = new mWs(aOverrideColumnTypes);
			var _callContext = new CommandParameter(aStatement);
			_visitor.VisitNode(_callContext);
			
			JoinStatement _castf = (JoinStatement) aStatement;
			return _castf;
		}

	}
	
	internal sealed class VisitorRule : NormalizationRule
	{
		public VisitorRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Visitor, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// The collector is built with the step's options and driven by the tree's own Kf walk,
			// the same walk the FeatureScanner checks use.
			DependencyCollector _visitor = new DependencyCollector(options);
			try
			{
				aTree.Kf(_visitor);
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class LoopRule : NormalizationRule
	{
		public LoopRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Loop, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			try
			{
				new uGN().VisitNode(new CommandParameter(aTree));
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}
	
	internal sealed class GuardRule : NormalizationRule
	{
		public GuardRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Guard, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			try
			{
				new uGO().VisitNode(new CommandParameter(aTree));
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class ParameterRule : NormalizationRule
	{
		public ParameterRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Parameter, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			NormalizerBase normalizer = new mYX(null, errors);
			normalizer.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class ArgumentChainRule : NormalizationRule
	{
		public ArgumentChainRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.ArgumentChain, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// ColumnResolver is created with its extra true argument and wrapped by uGX, on which
			// F is called.
			NormalizerBase normalizer = new ColumnResolver((NormalizerBase)null, errors, true);
			normalizer = new uGX(normalizer, errors);
			normalizer.F((ColumnSet)aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}

	internal sealed class ReorderRule : NormalizationRule {
		public ReorderRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Reorder, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// mYP wraps mYe as its inner normalizer, and the tree goes to F uncast.
			mYP tform = new mYP(new mYe(null, errors), errors);
			
			tform.F(aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			
			return result;
		}
	}
	
	internal sealed class ExpressionMarkRule : NormalizationRule
	{
		public ExpressionMarkRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions, RuleKind aMode)
			: base(aMode, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// ExpressionMarkFirst selects ExecutionMode.utf8; ExpressionMarkSecond, or any other
			// kind passed in, selects utf16.
			var _visitor = new ClauseRewriter(null, errors,
				                    (kind == RuleKind.ExpressionMarkFirst) ? ExecutionMode.utf8 : ExecutionMode.utf16);
			_visitor.F(aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}
	
	internal sealed class StatementMarkRule : NormalizationRule
	{
		public StatementMarkRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions, RuleKind aMode)
			: base(aMode, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			// StatementMarkFirst selects ExecutionMode.utf8; any other kind passed in selects
			// utf16.
			var _visitor = new ReplacementRewriter(null, errors, (kind == RuleKind.StatementMarkFirst) ? ExecutionMode.utf8 : ExecutionMode.utf16);
			_visitor.F(aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}
	
	internal sealed class FinalizeRule : NormalizationRule
	{
		/// <summary>
		/// Takes no options: the base receives null, F is called with null, and CanApply accepts
		/// any ColumnSet without the simple-node test.
		/// </summary>
		public FinalizeRule(IList<Exception> aExceptions)
			: base(RuleKind.Finalize, null, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			mYY normalizer = new mYY(null, errors);
			normalizer.F(aTree, null);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = aTree is ColumnSet;
			return result;
		}
	}

	internal sealed class ResolveRule : NormalizationRule
	{
		public ResolveRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Resolve, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			TableResolver normalizer = new TableResolver(null, errors);
			normalizer.F(aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			// Call-target statements are accepted as well as simple nodes, so TableResolver also
			// receives UnaryExpression, DeleteStatement2 and DeleteSelect trees.
			bool result = IsSimpleNode(aTree) || HasCallTarget(aTree);
			return result;
		}
	}
	
	internal sealed class ImportRule : NormalizationRule
	{
		public ImportRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Import, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			mYl normalizer = new mYl(null, errors);
			normalizer.F(aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			// The same wider gate as ResolveRule, so mYl also receives call-target statements
			// uncast.
			bool result = IsSimpleNode(aTree) || HasCallTarget(aTree);
			return result;
		}
	}

	internal sealed class CleanupRule : NormalizationRule
	{
		public CleanupRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Cleanup, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			try
			{
				// JoinReorderer visits the CommandParameter-wrapped tree, and failures are
				// recorded like those of the other visitor steps.
				new JoinReorderer().VisitNode(new CommandParameter(aTree));
			}
			catch (Exception e)
			{
				errors.Add(e);
			}
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}
	
	internal sealed class FallbackRule : NormalizationRule
	{
		public FallbackRule(IConnectionSource aCharacterTable, IList<Exception> aExceptions)
			: base(RuleKind.Resolve, aCharacterTable, aExceptions) {}

		protected internal override void Apply(DbObject aTree)
		{
			LongTextTruncator normalizerA = new LongTextTruncator(null, errors);
			normalizerA.F(aTree, options);
		}
		
		protected internal override bool CanApply(DbObject aTree)
		{
			bool result = IsSimpleNode(aTree);
			return result;
		}
	}
	#endregion - Normalization Steps
}

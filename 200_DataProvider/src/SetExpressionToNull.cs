/*
 * Defines normalization rules, each tagged with a StageKind, that pair a Matches test on a
 * statement with an ApplyRule body running one rewriter or a chain of them. A chain is built by
 * giving each new stage the previous one as its next stage, and Execute is called on the last one
 * built. Several Matches tests run an ExpressionFlagCollector and read one flag, and most others
 * accept whatever IsQuery accepts. Some rules record exceptions in Errors, while others have no
 * handler of their own.
 */
using System;

namespace DataProvider
{
	internal sealed class ChainedFilterStage : NormalizationRule
	{
		public ChainedFilterStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.ChainedFilter, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// ColumnExpander, with its flag set, is entered first and wraps TautologyInjector,
			// which wraps GroupByRewriter.
			RewriteStage stage = new GroupByRewriter(null, Errors);
			stage = new TautologyInjector(stage, Errors);
			stage = new ColumnExpander(stage, Errors, true);
			stage.Execute((SelectStatement)node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			var collector = new ExpressionFlagCollector();
			// A failed walk is recorded and the flags set before the failure still decide; here
			// only a distinct select qualifies.
			try { node.Accept(collector); } catch (Exception e) { Errors.Add(e); }
			return collector.HasExpression();
		}
	}

	internal sealed class PlainFilterStage : NormalizationRule
	{
		public PlainFilterStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.PlainFilter, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// CountDistinctRewriter runs alone, with no next stage.
			var rewriter = new CountDistinctRewriter(null, Errors);
			rewriter.Execute((SelectStatement)node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class BareFilterStage : NormalizationRule
	{
		public BareFilterStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.BareFilter, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// Unlike most rules here, the node is passed to Execute without a cast to
			// SelectStatement.
			var rewriter = new JoinConditionRewriter(null, Errors);
			rewriter.Execute(node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class AliasFilterStage : NormalizationRule
	{
		public AliasFilterStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.AliasFilter, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			var rewriter = new JoinChainCollapser(null, Errors);
			rewriter.Execute((SelectStatement)node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class ChainedResolveStage : NormalizationRule
	{
		public ChainedResolveStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.ChainedResolve, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// The same four-stage chain as ChainedResolveFlagStage, differing only in the kind
			// given to NormalizingRewriter.
			RewriteStage stage = new NormalizingRewriter(StageKind.ChainedResolve, null, Errors);
			stage = new NormalizationVisitor(stage, Errors);
			stage = new ColumnExpander(stage, Errors);
			stage = new SubqueryRewriter(stage, Errors);
			stage.Execute((SelectStatement)node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			var collector = new ExpressionFlagCollector();
			try { node.Accept(collector); } catch (Exception e) { Errors.Add(e); }
			// Applies when an IJoinNode predicate was found.
			return collector.HasJoinItem();
		}
	}

	internal sealed class ChainedResolveFlagStage : NormalizationRule
	{
		public ChainedResolveFlagStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.ChainedResolveFlag, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			RewriteStage stage = new NormalizingRewriter(StageKind.ChainedResolveFlag, null, Errors);
			stage = new NormalizationVisitor(stage, Errors);
			stage = new ColumnExpander(stage, Errors);
			stage = new SubqueryRewriter(stage, Errors);
			stage.Execute((SelectStatement)node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			var collector = new ExpressionFlagCollector();
			try { node.Accept(collector); } catch (Exception e) { Errors.Add(e); }
			// Applies when a ValuePredicate was found, which the collector reports through
			// HasBaseItem.
			return collector.HasBaseItem();
		}
	}

	internal sealed class SubtreeRewriteStage : NormalizationRule
	{
		/// <summary>
		/// Rule collections handed to every RuleSetRewriter this stage creates.
		/// </summary>
		private readonly RecordList2<IOrderedCollection> rules;

		/// <summary>
		/// The kind is supplied by the caller, so this one class can be registered under several
		/// kinds.
		/// </summary>
		public SubtreeRewriteStage(StageKind kind, ILookupProvider context, RecordList2<Exception> errors, RecordList2<IOrderedCollection> rules)
			: base(kind, context, errors)
		{
			this.rules = rules;
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// A failure is recorded and ends the rewrite, so branches not yet reached stay as they
			// were.
			try { RewriteTree((SelectStatement)node, rules); } catch (Exception e) { Errors.Add(e); }
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			// Also accepts any SelectStatement that IsQuery rejects.
			return IsQuery(node) || node is SelectStatement;
		}

		/// <summary>
		/// Compound statements are split and each side is rewritten on its own; any other statement
		/// is wrapped in a ParsedStatement and given one RuleSetRewriter. The input statement is
		/// returned, and ApplyRule ignores it.
		/// </summary>
		private static SelectStatement RewriteTree(SelectStatement statement, RecordList2<IOrderedCollection> rules)
		{
			if (statement is CompoundSource)
			{
				var compound = (CompoundSource)statement;
				var left = compound.GetLeft();
				var right = compound.GetRight();
				RewriteTree(left, rules);
				RewriteTree(right, rules);
				return statement;
			}
			var rewriter = new RuleSetRewriter(rules);
			var parsed = new ParsedStatement(statement);
			rewriter.VisitNode(parsed);
			return (DerivedTable)statement;
		}
	}

	internal sealed class ConsumerStage : NormalizationRule
	{
		public ConsumerStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.Consumer, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// The cleaner is built with this rule's lookup provider, and failures during its walk
			// are recorded rather than thrown.
			var cleaner = new QueryCleaner(Context);
			try { node.Accept(cleaner); } catch (Exception e) { Errors.Add(e); }
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class MacroExpandStage : NormalizationRule
	{
		public MacroExpandStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.MacroExpand, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			try { new TableReferenceRewriter2().VisitNode(new ParsedStatement(node)); } catch (Exception e) { Errors.Add(e); }
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class AltMacroExpandStage : NormalizationRule
	{
		public AltMacroExpandStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.AltMacroExpand, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			try { new ColumnWrapRewriter().VisitNode(new ParsedStatement(node)); } catch (Exception e) { Errors.Add(e); }
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class NullableStage : NormalizationRule
	{
		public NullableStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.Nullable, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			RewriteStage stage = new ExpressionRewriter(null, Errors);
			stage.Execute((SelectStatement)node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class ChainedBindStage : NormalizationRule
	{
		public ChainedBindStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.ChainedBind, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// ColumnExpander, with its flag set, is the inner stage; SubqueryRewriter is the outer
			// one that Execute enters.
			RewriteStage stage = new ColumnExpander((RewriteStage)null, Errors, true);
			stage = new SubqueryRewriter(stage, Errors);
			stage.Execute((SelectStatement)node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class ColumnStage : NormalizationRule
	{
		public ColumnStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.Column, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// AnonymousAliasRewriter is entered first, with UnnamedColumnNamer as its next stage.
			var rewriter = new AnonymousAliasRewriter(new UnnamedColumnNamer(null, Errors), Errors);
			rewriter.Execute(node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class DynamicStage : NormalizationRule
	{
		public DynamicStage(ILookupProvider context, RecordList2<Exception> errors, StageKind kind)
			: base(kind, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// Maps the kind to a clause: DynamicGroupBy and DynamicOrderBy pick their own clause,
			// and every other kind falls through to having.
			RewriteMode mode;
			if (Kind == StageKind.DynamicGroupBy)
				mode = RewriteMode.GroupBy;
			else if (Kind == StageKind.DynamicOrderBy)
				mode = RewriteMode.OrderBy;
			else
				mode = RewriteMode.Having;
			var rewriter = new NodeRewriter(null, Errors, mode);
			rewriter.Execute(node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class IndexStage : NormalizationRule
	{
		/// <summary>
		/// The kind is only passed to the base; ApplyRule does not depend on it.
		/// </summary>
		public IndexStage(ILookupProvider context, RecordList2<Exception> errors, StageKind kind)
			: base(kind, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			var rewriter = new JoinConditionRewriter2(null, Errors);
			rewriter.Execute(node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class ModeStage : NormalizationRule
	{
		public ModeStage(ILookupProvider context, RecordList2<Exception> errors, StageKind kind)
			: base(kind, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// The same mapping as DynamicStage, over the Mode kinds, feeding QueryNodeRewriter
			// instead.
			RewriteMode mode;
			if (Kind == StageKind.ModeGroupBy)
				mode = RewriteMode.GroupBy;
			else if (Kind == StageKind.ModeOrderBy)
				mode = RewriteMode.OrderBy;
			else
				mode = RewriteMode.Having;
			var rewriter = new QueryNodeRewriter(null, Errors, mode);
			rewriter.Execute(node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class QueryRootStage : NormalizationRule
	{
		/// <summary>
		/// Has no lookup provider, and the filler is also executed with a null context.
		/// </summary>
		public QueryRootStage(RecordList2<Exception> errors)
			: base(StageKind.QueryRoot, null, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			var filler = new EmptyClauseFiller(null, Errors);
			filler.Execute(node, null);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return node is SelectStatement;
		}
	}

	internal sealed class ScopeStage : NormalizationRule
	{
		public ScopeStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.Scope, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			var rewriter = new TableReferenceRewriter(null, Errors);
			rewriter.Execute(node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			// Also accepts nodes that IsFilterable accepts.
			return IsQuery(node) || IsFilterable(node);
		}
	}

	internal sealed class AltScopeStage : NormalizationRule
	{
		public AltScopeStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.AltScope, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			var rewriter = new SelectRewriter(null, Errors);
			rewriter.Execute(node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node) || IsFilterable(node);
		}
	}

	internal sealed class ReindexStage : NormalizationRule
	{
		public ReindexStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.Reindex, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			try { new OperandMerger().VisitNode(new ParsedStatement(node)); } catch (Exception e) { Errors.Add(e); }
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class RebuildStage : NormalizationRule
	{
		public RebuildStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.Rebuild, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			try { new ComparisonRewriter().VisitNode(new ParsedStatement(node)); } catch (Exception e) { Errors.Add(e); }
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class MarkerStage : NormalizationRule
	{
		public MarkerStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.Marker, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// Runs StringTruncator alone, which shortens long generated labels on function-call
			// select items.
			var truncator = new StringTruncator(null, Errors);
			truncator.Execute(node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}

	internal sealed class OrderStage : NormalizationRule
	{
		/// <summary>
		/// Registers under StageKind.AliasFilter, the same kind that AliasFilterStage uses.
		/// </summary>
		public OrderStage(ILookupProvider context, RecordList2<Exception> errors)
			: base(StageKind.AliasFilter, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			var wrapper = new SubqueryAliasWrapper(null, Errors);
			wrapper.Execute(node, Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			return IsQuery(node);
		}
	}
}

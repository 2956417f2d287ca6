/*
 * Builds a chain of document nodes from the tables on page 0 of the document model, one node per
 * table. Each node is created through the build context with the join kind that leads to its
 * table. Each node is set as parent of the node before it, so the first table's node is the root,
 * returned after it is initialized with the model. While walking, the builder works out which
 * tables stay visible after UNION, INTERSECT and EXCEPT and stores that set in the model's
 * context. It also sets bounds on the root from the statement's skip and take.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;


namespace QueryEngine
{
	internal class PlanBuilder : TranslatorBase<IDocumentNode2, IQueryContext>
	{
		private IDocumentModel model;
		private IDocumentNode2 root;
		private BuildContext context;

		public override IDocumentNode2 GetResult()
		{
			IDocumentNode2 result = root;
			return result;
		}

		internal PlanBuilder(IQueryContext queryContext, BuildContext buildContext, IDocumentModel documentModel) : base(queryContext)
		{
			context = buildContext;
			model = documentModel;
		}

		private IDocumentNode2 Build(SelectBuilderBase<IQueryContext> builder)
		{
			try
			{
				root = BuildChain(builder);
				root.Initialize(model, 0, null);
				return root;
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		private void ApplyBounds(IDocumentNode2 node, SelectBuilderBase<IQueryContext> builder)
		{
			// Width is 1 when the model context's depth counts as a single page, and the
			// statement's skip otherwise. Count is the take, and spacing is the fixed default of
			// 10.
			int width = PageOps.IsSinglePage(model.GetContext().GetDepth()) ? 1 : this.GetWidth(builder);
			int count = this.GetCount(builder);
			int spacing = defaultSpacing;
			int registered = model.GetContext().GetRegistry().GetCount();
			node.SetBounds(width, count, spacing, registered);
		}

		protected virtual IDocumentNode2 BuildChain(SelectBuilderBase<IQueryContext> builder)
		{
			IList<TableInfo> tables = model.GetPages(0);
			// Page 0 must hold at least one table. With exactly one table the loop is skipped and
			// that table alone is visible.
			TableInfo current = tables[0];
			ProjectionItem join = current.GetJoin();
			IDocumentNode2 first = CreateNode(builder.GetNode(), current, JoinKind.From);
			HashSet<TableInfo> visible = new HashSet<TableInfo>();
			bool union = false;
			bool except = false;
			IDocumentNode2 previous = first;
			for (int index = 1; index < tables.Count; index++)
			{
				if (union || except)
				{
				}
				else
				{
					visible.Add(current);
				}
				// The kind comes from the previous table's join, so every table except the last
				// needs a join.
				JoinKind kind = join.GetKind();
				// INTERSECT and EXCEPT drop every table seen before them. Later tables are still
				// added after INTERSECT, so A INTERSECT B leaves just {B}, but not after EXCEPT, so
				// A EXCEPT B leaves an empty set.
				if (kind == JoinKind.Intersect)
				{
					visible.Clear();
				}
				else if (kind == JoinKind.Except)
				{
					except = true;
					visible.Clear();
				}
				else if (kind == JoinKind.Union)
				{
					union = true;
				}
				TableInfo next = tables[index];
				IDocumentNode2 node = CreateNode(builder.GetNode(), next, kind);
				previous.SetParent(node);
				previous = node;
				join = next.GetJoin();
				current = next;
			}
			// After a UNION no further table is added: A UNION B leaves {A}.
			if (union || except)
			{
			}
			else
			{
				visible.Add(current);
			}
			model.GetContext().SetVisited(visible);
			ApplyBounds(first, builder);
			IDocumentNode2 result = first;
			return result;
		}

		protected virtual int GetWidth(SelectBuilderBase<IQueryContext> builder)
		{
			JoinStatement statement = (JoinStatement)builder.GetNode();
			int width = statement.GetSkip();
			return width;
		}

		protected virtual int GetCount(SelectBuilderBase<IQueryContext> builder)
		{
			JoinStatement statement = (JoinStatement)builder.GetNode();
			int count = statement.GetTake();
			return count;
		}

		private IDocumentNode2 CreateNode(DbObject node, TableInfo table, JoinKind kind)
		{
			IDocumentNode2 result = context.CreateContext(node, table, kind);
			return result;
		}

		protected override IDocumentNode2 TranslateExpr(SelectBuilderBase<IQueryContext> builder, IQueryContext queryContext)
		{
			IDocumentNode2 result = Build(builder);
			return result;
		}

		protected override IDocumentNode2 TranslateSource(IHandlerSet<IQueryContext> handlers, IQueryContext queryContext)
		{
			IDocumentNode2 result = null;
			return result;
		}

		protected override void Initialize(IQueryContext queryContext)
		{
		}

		private static int defaultSpacing = 10;
	}
}

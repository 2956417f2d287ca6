/*
 * Holds a subject, a scope and a list of child visitor nodes, and writes itself into an
 * ExecutionContext. Dispatch hands the visitor to every child before visiting this node, so
 * visitors see the tree in post-order. WriteSql first registers this node's fields with the
 * context, keyed by its inner-chain depth. It then walks the children depth-first, writing nested
 * ExpressionBase2 children before the parent, and finally marks the context completed.
 */
using System;
namespace QueryEngine
{
	internal abstract class ExpressionBase2<TNode> : DelegatingVisitor<TNode>
	{
		private TypedList<IVisitorNode<TNode>> children;

		private IQueryNode scope;

		private TNode subject;

		protected abstract void WriteNode(int depth, ExecutionContext context);

		protected ExpressionBase2(TNode subject, IQueryNode scope, IVisitorNode<TNode> inner) : base(inner)
		{
			this.children = new TypedList<IVisitorNode<TNode>>();
			this.scope = scope;
			this.subject = subject;
		}

		private QueryField GetRootField()
		{
			QueryField field = this.CreateRootNode(this.GetScope());
			return field;
		}

		protected TNode GetSubject()
		{
			TNode result = this.subject;
			return result;
		}

		public TypedList<IVisitorNode<TNode>> GetChildren()
		{
			TypedList<IVisitorNode<TNode>> result = this.children;
			return result;
		}

		public IQueryNode GetScope()
		{
			IQueryNode result = this.scope;
			return result;
		}

		/// <summary>
		/// The depth is the length of the GetInner chain, not the position in the child tree. For
		/// example, if the inner node itself has an inner node whose inner is null, the result is
		/// 2.
		/// </summary>
		protected int CountDepth()
		{
			int num = 0;
			for (IVisitorNode<TNode> node = this.GetInner(); node != null; node = node.GetInner())
			{
				num++;
			}
			int result = num;
			return result;
		}

		/// <summary>
		/// Any exception thrown by ClearChildren, including one from an override, is swallowed. The
		/// list may then be left only partly cleared.
		/// </summary>
		protected void TryClearChildren()
		{
			try
			{
				this.ClearChildren(this.children);
			}
			catch (System.Exception)
			{
			}
		}

		protected virtual void ClearChildren(TypedList<IVisitorNode<TNode>> list)
		{
			list.Clear();
		}

		/// <summary>
		/// Children are visited before this node, so a visitor sees each subject only after it has
		/// seen everything below it.
		/// </summary>
		protected override void Dispatch<TResult>(INodeVisitor<TResult, TNode> visitor)
		{
			using (Cursor2<IVisitorNode<TNode>> cursor = this.GetChildren().CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					IVisitorNode<TNode> current = cursor.Current;
					current.Accept<TResult>(visitor);
				}
			}
			visitor.Visit(this, this.GetSubject());
		}

		public void WriteSql(ExecutionContext context)
		{
			// Fields are registered with the context before any node text is written.
			this.WriteParameters(context);
			this.WriteTree(0, context);
			context.SetCompleted(true);
		}

		public void WriteParameters(ExecutionContext context)
		{
			TypedList<QueryField> fields = this.CollectNodes(context, this.GetScope());
			context.AddFields(this.CountDepth(), fields);
		}

		/// <summary>
		/// Only children that are ExpressionBase2 are written; other child nodes are passed over.
		/// The root starts at depth 0 and each level of nesting adds one.
		/// </summary>
		private void WriteTree(int depth, ExecutionContext context)
		{
			using (Cursor2<IVisitorNode<TNode>> cursor = this.GetChildren().CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					IVisitorNode<TNode> current = cursor.Current;
					if (current is ExpressionBase2<TNode>)
					{
						((ExpressionBase2<TNode>)current).WriteTree(depth + 1, context);
					}
				}
			}
			this.WriteNode(depth, context);
		}

		/// <summary>
		/// The base version builds its list from the stored scope through GetRootField, not from
		/// the node argument. The list therefore holds zero or one field, and is empty when
		/// CreateRootNode returns null.
		/// </summary>
		protected virtual TypedList<QueryField> CollectNodes(ExecutionContext context, IQueryNode node)
		{
			TypedList<QueryField> fields = new TypedList<QueryField>();
			QueryField field = this.GetRootField();
			TypedList<QueryField> result;
			if (field != null)
			{
				fields.Add(field);
			}
			result = fields;
			return result;
		}

		protected virtual QueryField CreateRootNode(IQueryNode node)
		{
			QueryField result = node.GetField();
			return result;
		}
	}
}

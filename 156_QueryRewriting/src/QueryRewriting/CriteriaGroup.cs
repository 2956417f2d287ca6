/*
 * Holds a value, a query context and a list of child visitables as one node of a tree. Visiting is
 * post-order: every child is visited before the mapper receives this node and its value. Bind
 * first stores this node's keys in the workspace model under a depth found by counting Clone()
 * steps. It then applies children before their parent, with depth rising from 0, and finally sets
 * the model flag.
 */
using System;

namespace QueryRewriting
{
	internal abstract class CriteriaGroup<T> : CriteriaGroupBase<T>
	{
		private ResultList<IVisitable<T>> children;

		private QueryNode context;

		private T value;

		protected CriteriaGroup(T value, QueryNode context, IVisitable<T> parent)
			: base(parent)
		{
			children = new ResultList<IVisitable<T>>();
			this.context = context;
			this.value = value;
		}

		private SelectQuery ResolveOwnKey()
		{
			SelectQuery result = ResolveKey(this.GetContext());
			return result;
		}

		internal T GetValue()
		{
			T result = value;
			return result;
		}

		public ResultList<IVisitable<T>> GetChildren()
		{
			ResultList<IVisitable<T>> result = children;
			return result;
		}

		public QueryNode GetContext()
		{
			QueryNode result = context;
			return result;
		}

		/// <summary>
		/// Follows Clone() from this node until it returns null and counts the non-null results.
		/// For example, if this.Clone() gives A and A.Clone() gives null, the depth is 1.
		/// </summary>
		protected int CountDepth()
		{
			int depth = 0;
			IVisitable<T> node = this.Clone();
			while (node != null)
			{
				node = node.Clone();
				depth++;
			}
			int result = depth;
			return result;
		}

		/// <summary>
		/// Any exception thrown by ClearChildrenList is caught and dropped, so callers never see a
		/// failure from here.
		/// </summary>
		protected void ClearChildren()
		{
			try
			{
				ClearChildrenList(children);
			}
			catch (Exception)
			{
			}
		}

		protected virtual void ClearChildrenList(ResultList<IVisitable<T>> list)
		{
			list.Clear();
		}

		protected override void ForEachChild<TResult>(IMapper<TResult, T> mapper)
		{
			using (RowEnumerator<IVisitable<T>> enumerator = GetChildren().c())
			{
				while (enumerator.MoveNext())
				{
					IVisitable<T> current = enumerator.Current;
					current.VisitWith<TResult>(mapper);
				}
			}
			mapper.Select(this, GetValue());
		}

		public void Bind(IWorkspaceModel model)
		{
			ComputeKeys(model);
			ApplyRecursive(0, model);
			model.SetModelFlag(true);
		}

		public void ComputeKeys(IWorkspaceModel model)
		{
			ResultList<SelectQuery> keys = CreateKeys(model, GetContext());
			model.SetModelItems(CountDepth(), keys);
		}

		/// <summary>
		/// Children that are not CriteriaGroup&lt;T&gt; are skipped. Nested groups run at depth + 1
		/// before this node's own ApplyAt(depth), so the deepest groups apply first.
		/// </summary>
		private void ApplyRecursive(int depth, IWorkspaceModel model)
		{
			using (RowEnumerator<IVisitable<T>> enumerator = GetChildren().c())
			{
				while (enumerator.MoveNext())
				{
					IVisitable<T> current = enumerator.Current;
					if (current is CriteriaGroup<T>)
					{
						((CriteriaGroup<T>)(object)current).ApplyRecursive(depth + 1, model);
					}
				}
			}
			ApplyAt(depth, model);
		}

		protected abstract void ApplyAt(int depth, IWorkspaceModel model);

		/// <summary>
		/// Both parameters are ignored: the key comes from this node's own context. The list is
		/// empty when ResolveKey returns null and holds one key otherwise.
		/// </summary>
		protected virtual ResultList<SelectQuery> CreateKeys(IWorkspaceModel model, QueryNode node)
		{
			ResultList<SelectQuery> keys = new ResultList<SelectQuery>();
			SelectQuery key = ResolveOwnKey();
			if (key != null)
			{
				keys.Add(key);
			}
			return keys;
		}

		protected virtual SelectQuery ResolveKey(QueryNode node)
		{
			SelectQuery result = node.Tv();
			return result;
		}
	}
}

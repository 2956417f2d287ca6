/*
 * Base for every rule the normalizer runs: Run calls Apply only when CanApply accepts the tree,
 * and the two static tests give subclasses shared preconditions. The kind, context and error list
 * are fixed at construction.
 */
namespace Compression
{
	internal abstract class NormalizationRule
	{
		protected internal readonly HAS kind;

		protected internal readonly EvaluationContext context;

		protected internal readonly RowList<System.Exception> errors;

		protected internal NormalizationRule(HAS kind, EvaluationContext context, RowList<System.Exception> errors)
		{
			this.kind = kind;
			this.context = context;
			this.errors = errors;
		}

		public void Run(IOperation tree)
		{
			if (CanApply(tree))
			{
				Apply(tree);
			}
		}

		protected internal abstract void Apply(IOperation tree);

		protected internal abstract bool CanApply(IOperation tree);

		/// <summary>
		/// True only for a SchemaRestrictions whose nU().j() is non-zero and whose nR() is
		/// non-null.
		/// </summary>
		protected internal static bool IsPlainTerm(IOperation tree)
		{
			bool result;
			if (tree is SchemaRestrictions)
			{
				bool flag = true;
				if (tree.nU().j() == 0)
				{
					flag = false;
				}
				if (tree.nR() == null)
				{
					flag = false;
				}
				result = flag;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Insert, update or merge operations with a non-null nR(); a MergeOperation also passes
		/// with an nU().j() of zero, where an UpdateOperation would not.
		/// </summary>
		protected internal static bool IsCompoundTerm(IOperation tree)
		{
			bool result;
			if (tree is InsertOperation || tree is UpdateOperation || tree is MergeOperation)
			{
				result = ((tree.nU().j() != 0 || tree is MergeOperation) && tree.nR() != null);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public HAS GetKind()
		{
			return kind;
		}
	}
}

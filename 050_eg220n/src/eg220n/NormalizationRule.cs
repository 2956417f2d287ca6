/*
 * Base class for the rules. Each rule holds an Enn kind and a context, and Run calls Execute only
 * after IsApplicable accepts the statement, so Execute may rely on that filter.
 */
namespace eg220n
{
	internal abstract class NormalizationRule
	{
		protected internal readonly Enn Kind;

		protected internal readonly cyb Context;

		protected internal abstract void Execute(EnZ statement);

		protected internal abstract bool IsApplicable(EnZ statement);

		protected internal NormalizationRule(Enn kind, cyb context)
		{
			Kind = kind;
			Context = context;
		}

		public void Run(EnZ statement)
		{
			if (IsApplicable(statement))
			{
				Execute(statement);
			}
		}

		/// <summary>
		/// Example: an ERR with Xz().M() of 3 but a null XG() yields false.
		/// </summary>
		protected internal static bool IsQueryWithSource(EnZ statement)
		{
			bool flag;
			bool flag1;
			if (!(statement is ERR))
			{
				flag1 = false;
			}
			else
			{
				flag = true;
				if (statement.Xz().M() == 0)
				{
					flag = false;
				}
				if (statement.XG() == null)
				{
					flag = false;
				}
				flag1 = flag;
			}
			return flag1;
		}

		/// <summary>
		/// An Eob passes even when Xz().M() is zero. Eoh and EqP need it non-zero, and all three
		/// need a non-null XG().
		/// </summary>
		protected internal static bool IsSourcedStatement(EnZ statement)
		{
			bool flag;
			if (!(statement is Eoh | statement is EqP | statement is Eob))
			{
				flag = false;
			}
			else
			{
				flag = (statement.Xz().M() != 0 || statement is Eob) && statement.XG() != null;
			}
			return flag;
		}

		public Enn GetKind()
		{
			return Kind;
		}
	}
}

namespace oto220r
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A TransformationVisitor that removes a single unnamed entry
	/// from the FromClause.
	/// </summary>

	internal sealed class JHC : JmH
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="JHC"/> class.
		/// </summary>
		/// <param name="parent"> the value to use </param>
		/// <param name="errors"> the value to use </param>
		public JHC(JmH parent, IList<Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// Rewrite the elements of an SQL fragment.
		/// </summary>
		/// <param name="fragment"> the value to use </param>
		/// <param name="context"> the value to use </param>
		public override void VM(JqF fragment, JmV context)
		{

			if (!(fragment is JCU))
			{
				return;
			}

			if (fragment is JCi)
			{
				VM(((JCi) fragment).Q(), context);
				VM(((JCi) fragment).I(), context);
				return;
			}

			JCN statement = (JCN) fragment;

			JHP scope = new JHP(this, this.Y, context);
			statement.MX(scope);

			// check the FromClause of the query expression
			if (statement.RJ() != null && statement.RJ().H() == 1 && (statement.RJ().m(0) is JoX) && (((JoX) statement.RJ().m(0)).l().Length == 0))
			{
				Jqd<JoJ> fromList = statement.RJ();
				fromList.Clear();
			}
		}
	}
}

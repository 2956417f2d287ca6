namespace oto220r
{
	using System;
	using System.Collections.Generic;


	/// <summary>
	/// A TransformationVisitor for aggregate functions in the select list.
	/// 
	/// Logic:
	///
	/// COUNT(DISTINCT column) is replaced by a literal, and functions that
	/// can be replaced by their column are replaced by it.
	/// </summary>
	internal sealed class JHF : JmH
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="JHF"/> class.
		/// </summary>
		/// <param name="parent">  the value To use </param>
		/// <param name="errors">  the value To use </param>
		public JHF(JmH parent, IList<Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// Rewrites the elements of an SQL fragment.
		/// </summary>
		/// <param name="fragment">  the value To use </param>
		/// <param name="context">  the value To use </param>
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

			// A statement that JKt.S accepts is emptied clause by clause, not left partly
			// rewritten.
			if (JKt.S(statement))
			{
				statement.Mz(null);
				statement.K(new Jqd<JCF>());
				((JCU) statement).H(null);
				((JCU) statement).K(null);
				statement.H(null);
				statement.w(new Jqd<JoJ>(), false);
				statement.sE(new Jqd<JFV>());
				return;
			}

			Jqd<JoW> selectList = statement.Lk();

			for (int i = 0; i < selectList.H(); i++)
			{
				JoW item = selectList.m(i);
				if (!(item is Jog))
				{
					continue;
				}
				Jog function = (Jog) item;
				string functionName = function.f();
				bool keep = false;
				// SUM and COUNT are kept as functions; only other functions accepted by JCd.C can
				// collapse to their column.
				if (bo.NL("SUM", bo.Np(functionName)))
				{
					keep = true;
				}
				if (bo.NL("COUNT", bo.Np(functionName)) || bo.NL("COUNT_BIG", bo.Np(functionName)))
				{
					// Only the first argument is read, and this throws when the argument list is
					// empty.
					JoJ argument = function.A().m(0);
					if (argument is Jog)
					{
						Jog inner = (Jog) argument;
						if (bo.NL("DISTINCT", inner.f()))
						{
							if (inner.A().m(0) is JmW)
							{
								// COUNT(DISTINCT column) becomes the string literal "1" under the
								// same name as the function.
								JmJ literal = new JmJ(Jmt.STRING, "1");
								selectList.d(i, new Joo(function.r(), new JmW(literal)));
								continue;
							}
						}
					}
					keep = true;
				}
				if (keep)
				{
					continue;
				}
				if (!JCd.C(functionName))
				{
					continue;
				}
				if (!(function.A().m(0) is JmW))
				{
					continue;
				}
				selectList.d(i, new Joo(function.r(), (JmW)(function.A().m(0))));
			}
		}
	}
}

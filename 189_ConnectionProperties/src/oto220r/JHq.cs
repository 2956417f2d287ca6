namespace oto220r
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A TransformationVisitor for normalization and partial normalization.
	/// 
	/// Normalization logic:
	///
	/// Combines prefixes of an expression
	/// </summary>
	internal sealed class JHq : JmH
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="JHq"/> class.
		/// </summary>
		/// <param name="parent"> the value to use </param>
		/// <param name="errors"> the value to use </param>
		public JHq(JmH parent, IList<Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// Rewrite the elements of an SQL fragment.
		/// </summary>
		/// <param name="fragment"> the value to use </param>
		/// <param name="context"> the value to use </param>
		public override void VM(JqF fragment, JmV context)
		{
			// Only JCU fragments are rewritten; any other fragment is left as it is.
			if (!(fragment is JCU))
			{
				return;
			}

			// A JCi holds two sub-statements, so each side is rewritten on its own and the JCi
			// itself is not touched.
			if (fragment is JCi)
			{
				VM(((JCi) fragment).Q(), context);
				VM(((JCi) fragment).I(), context);
				return;
			}

			JCN statement = (JCN) fragment;
			// Nested statements are rewritten before this select list, so the prefixes combined
			// below already come from rewritten children.
			JHP scope = new JHP(this, this.Y, context);
			statement.MX(scope);

			Jqd<JCF> columns = statement.r();
			bool changed = false;
			int index = 0;
			while (index < columns.H())
			{
				JCF column = columns.m(index);
				// A chained column is flattened first, so the JKt check below sees the flattened
				// column.
				if (column.AA())
				{
					JCF combined = CombinePrefixes(column);
					columns.d(index, combined);
					changed = true;
					column = combined;
				}
				if (JKt.r(column))
				{
					bool supported = JKt.I(column);
					if (supported)
					{
						JCF combined = CombinePrefixes(column);
						columns.d(index, combined);
						changed = true;
					}
					else
					{
						// An unsupported column stops the whole rewrite instead of leaving a
						// half-normalized statement.
						throw JPP.r("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { statement.ToString() });
					}
				}
				index++;
			}
			// The list is written back only when an entry was replaced, so an untouched statement
			// keeps its original list.
			if (changed)
			{
				statement.K(columns);
			}
			return;
		}

		/// <summary>
		/// Combine the prefixes of a select column.
		/// </summary>
		/// <param name="column"> the column Sql fragment </param>
		/// <returns> a combined prefix </returns>
		private static JCF CombinePrefixes(JCF column)
		{
			JCF result = column;
			// Recursion runs down the O() chain to its innermost column, and that column becomes
			// the base that suffixes are attached to.
			if (column.AA())
			{
                // Recursive
				result = CombinePrefixes(column.O());
			}
			else
			{
				// The innermost column is copied with both of its links cleared, so suffixes are
				// then added to a bare column.
				result = new JCF(column.A(), column.j(), column.t(), column.e(), null, null, column.l(), column.v(), column.y(), column.Z());
			}

			if (JKt.I(column))
			{
				Jqd<JFS> suffixList = new Jqd<JFS>();
				if (column.Ai())
				{
					suffixList.Add(column.Q());
					// The suffix list holds the column's own suffix first, then whatever JRJ.VD
					// adds from it; with no suffix the list is empty and the result stays the bare
					// base.
					JRJ.VD(suffixList, column.Q().Q());
				}

				for (int i = 0; i < suffixList.H(); i++)
				{
					JFS fragment = suffixList.m(i);
					JCF last = fragment.Q();
					// Each suffix column is reduced to the innermost column of its own chain
					// before it is attached.
					while (last.AA())
					{
						last = last.O();
					}
					JCF bareColumn = new JCF(last.A(), last.j(), last.t(), last.e(), null, null, last.l(), last.v(), last.y(), last.Z());

					result = JHo.g(result, bareColumn, fragment.H(), fragment.y(), fragment.v(), fragment.I());
				}
			}
			else
			{
				JFS fragment = column.Q();
				result = JHo.g(result, fragment.Q(), fragment.H(), fragment.y(), fragment.v(), fragment.I());
			}

			return result;
		}
	}
}

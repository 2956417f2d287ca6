/*
 * Captures the values of one row's flagged columns and turns them into a parameterized WHERE
 * predicate, which CursorCommand's positioned update appends after its SET list.
 */
using System;
namespace App.Keyed
{
	internal abstract class CursorState
	{
		public abstract string GetWhereClause();

		public abstract ParameterList<Parameter> GetParameters();
	}

	internal sealed class KeyPredicateState : CursorState
	{
		private String whereClause;
		private ParameterList<Parameter> parameters;
		private ParameterList<System.Object> keyValues = new ParameterList<System.Object>();
		private ParameterList<String> keyNames = new ParameterList<String>();

		/// <summary>
		/// Only columns whose IsFinal flag is set are kept, with their names and values at matching
		/// positions.
		/// </summary>
		public KeyPredicateState(IRowsetResult result, PacketHeader[] columns)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				if (columns[i].IsFinal)
				{
					keyNames.Add(columns[i].Label);
					keyValues.Add(result.dK(i));
				}
			}
		}

		/// <summary>
		/// Either getter builds both the clause and its parameters on first use, and later calls
		/// return the cached result.
		/// </summary>
		public override string GetWhereClause()
		{
			if (whereClause == null)
			{
				Build();
			}
			return whereClause;
		}

		public override ParameterList<Parameter> GetParameters()
		{
			if (parameters == null)
			{
				Build();
			}
			return parameters;
		}

		private void Build()
		{
			TextBuilder text = new TextBuilder();
			ParameterList<Parameter> keyParameters = new ParameterList<Parameter>();

			for (int i = 0; i < keyNames.O(); i++)
			{
				if (i != 0)
				{
					text.eL(" AND ");
				}
				String parameterName = "k" + i;
				text.eL(QuoteIdentifier(keyNames.Ma(i)) + "=@" + parameterName);
				keyParameters.Add(new Parameter(parameterName, keyValues.Ma(i)));
			}

			parameters = keyParameters;
			whereClause = text.ToString();
		}

		private static string QuoteIdentifier(string name)
		{
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}
	}
}

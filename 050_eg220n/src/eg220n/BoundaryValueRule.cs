/*
 * Walks an ERR statement recursively. An ERV is handled by recursing into the statements returned
 * by L() and w(). An ERm has its Pk() and i() expressions, when not null, passed through one EVh
 * converter, and each converted result is handed to vq and f respectively. Any exception is caught
 * and added to the shared errors list.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class BoundaryValueRule : NormalizationRule
	{
		private IList<Exception> errors;

		public BoundaryValueRule(cyb context, IList<Exception> errors)
		:base(Enn.bfu, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			try
			{
				BoundaryValueRule.NormalizeBoundaries((ERR)statement);
			}
			catch (Exception exception)
			{
				errors.Add(exception);
			}
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}

		private static ERR NormalizeBoundaries(ERR statement)
		{
			ERR result;
			if (statement is ERV)
			{
				ERR left = ((ERV)statement).L();
				BoundaryValueRule.NormalizeBoundaries(left);
				ERR right = ((ERV)statement).w();
				BoundaryValueRule.NormalizeBoundaries(right);
				result = statement;
			}
			else
			{
				// An ERR that is neither ERV nor ERm fails this cast, and Execute then records the
				// InvalidCastException in errors.
				ERm query = (ERm)statement;
				EVh converter = new EVh();
				EIq first = query.Pk();
				if (first != null)
				{
					converter.V((EID)first);
					query.vq((EIq)converter.V());
				}
				EIq second = query.i();
				if (second != null)
				{
					converter.V((EID)second);
					query.f((EIq)converter.V());
				}
				result = query;
			}
			return result;
		}
	}
}

/*
 * Applies a caller-chosen list of EmT mappings by running an EVT visitor over an ERD wrapper of
 * the statement. An ERV is split into L() and w(), and each part is handled recursively. Passing
 * the list in lets two rule kinds share this class, and exceptions go to the errors list.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class MappingRule : NormalizationRule
	{
		private IList<Exception> errors;

		private IList<EmT> mappings;

		public MappingRule(Enn kind, cyb context, IList<Exception> errors, IList<EmT> mappings)
		:base(kind, context)
		{
			this.errors = errors;
			this.mappings = mappings;
		}

		protected internal override void Execute(EnZ statement)
		{
			try
			{
				MappingRule.ApplyMappings((ERR)statement, mappings);
			}
			catch (Exception exception)
			{
				errors.Add(exception);
			}
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			// This reduces to statement is ERR, since IsQueryWithSource already requires ERR, so
			// neither Xz() nor XG() is checked here.
			return (NormalizationRule.IsQueryWithSource(statement) ? true : statement is ERR);
		}

		private static ERR ApplyMappings(ERR statement, IList<EmT> mappings)
		{
			ERV compound;
			ERR result;
			if (!(statement is ERV))
			{
				EVT visitor = new EVT(mappings);
				ERD tree = new ERD(statement);
				visitor.JJ(tree);
				// Any non-ERV statement is returned as it is, after the visitor has
				// already run.
				result = statement;
			}
			else
			{
				compound = (ERV)statement;
				ERR left = compound.L();
				ERR right = compound.w();
				MappingRule.ApplyMappings(left, mappings);
				MappingRule.ApplyMappings(right, mappings);
				result = statement;
			}
			return result;
		}
	}
}

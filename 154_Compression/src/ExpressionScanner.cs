/*
 * Walks an operation tree as an HSD visitor and records only three flags: an HgR operator, an HRX
 * operator, and a SchemaRestrictions whose a() is true. Flags are never reset, so each scan needs
 * a new instance.
 */
using System;

namespace Compression
{
	internal sealed class ExpressionScanner : HSD
	{
		private bool hasNegation = false;

		private bool hasRoot = false;

		private bool hasChanged = false;

		public void Visit(UriResolver table)
		{
			if (table == null)
			{
				return;
			}
			if (table.tW())
			{
				try
				{
					table.l().WK(this);
				}
				catch (Exception cause)
				{
					throw new CodedException((string)null, (string)null, cause);
				}
			}
			if (table.tt())
			{
				Visit(table.P());
			}
			// Follows the clause chain: each clause's s() is visited recursively and then becomes
			// the current table for the next te() test.
			while (table.te())
			{
				ClauseNode clause = table.v();
				Visit(clause.s());
				table = clause.s();
			}
		}

		public void VisitExpression(IOperation operation)
		{
			if (operation is SchemaRestrictions && ((SchemaRestrictions)operation).a())
			{
				hasChanged = true;
			}
		}

		public void VisitNode(EntityProperty property)
		{
		}

		public void VisitOperator(Direction node)
		{
			if (node is HgR)
			{
				hasNegation = true;
			}
			if (node is HRX)
			{
				hasRoot = true;
			}
		}

		public void VisitPath(Hgc path)
		{
			VisitOperator(UriResolver.f(path.m()).m(path.e()).m());
		}

		public bool HasNegation()
		{
			return hasNegation;
		}

		public bool HasRoot()
		{
			return hasRoot;
		}

		public bool HasChanged()
		{
			return hasChanged;
		}
	}
}

/*
 * Makes the column names of an ERm query distinct by appending a count of same-named peers.
 * Columns are scanned from last to first. Only EoX columns and Eow columns that are not EqI are
 * renamed. A renamed copy replaces the original at its index, and the list is then handed to vy.
 * Other statement types pass through unchanged, and exceptions go to the errors list.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class DuplicateColumnNameRule : NormalizationRule
	{
		private IList<Exception> errors;

		public DuplicateColumnNameRule(cyb context, IList<Exception> errors)
		:base(Enn.bfi, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			try
			{
				DuplicateColumnNameRule.NormalizeStatement((ERR)statement);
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

		private static ERR NormalizeStatement(ERR statement)
		{
			ERR result;
			if (statement is ERm)
			{
				ERm query = (ERm)statement;
				EIT<EIJ> columns = query.Xz();
				DuplicateColumnNameRule.MakeColumnNamesUnique(columns, query.XG());
				query.vy(columns);
				result = query;
				return result;
			}
			result = statement;
			return result;
		}

		private static void MakeColumnNamesUnique(EIT<EIJ> columns, ERZ source)
		{
			int index;
			EIJ other;
			if (columns == null)
			{
				return;
			}
			int last = columns.M() - 1;
			for (index = last; index >= 0; index--)
			{
				EIJ column = columns.w(index);
				// Columns skipped here can still count as duplicates of another column, because
				// the inner loop does not filter by type.
				if ((!(column is Eow) || column is EqI) && !(column is EoX))
				{
					continue;
				}
				string name = column.V();
				int duplicates = 0;
				// A column with a null name is never renamed, and other columns with a null V()
				// are never counted.
				if (name != null)
				{
					for (int i = 0; i < columns.M(); i++)
					{
						other = columns.w(i);
						if (i == index)
						{
							continue;
						}
						if (other.V() != null)
						{
							bool matches = false;
							if (name.Equals(other.V()))
							{
								// If the names are equal and either PC() is null, the non-null
								// PC().i() is checked with aKK.p against source.i(). Two null PC()
								// values count as a match, and two non-null ones are checked
								// against each other.
								if (other.PC() == null || column.PC() == null)
								{
									if (other.PC() != null)
									{
										if (aKK.p(other.PC().i(), source.i()))
										{
											matches = true;
										}
									}
									else if (column.PC() != null)
									{
										if (aKK.p(column.PC().i(), source.i()))
										{
											matches = true;
										}
									}
									else
									{
										matches = true;
									}
								}
								else if (aKK.p(other.PC().i(), column.PC().i()))
								{
									matches = true;
								}
							}
							if (matches)
							{
								duplicates++;
							}
						}
					}
					if (duplicates > 0)
					{
						// Example: with three Eow columns named x and no PC(), the column at index
						// 2 finds two matches and becomes x2. Index 1 then finds only one match,
						// since x2 no longer equals x, and becomes x1. Index 0 finds none, which
						// gives x, x1, x2.
						string newName = string.Concat(name, duplicates);
						if (column is Eow)
						{
							column = new Eow(column.PC(), column.K(), newName, column.PI());
						}
						else if (column is EoX)
						{
							column = new EoX(column.K(), newName, ((EoX)column).Y(), ((EoX)column).K());
						}
						columns.K(index, column);
					}
				}
			}
		}
	}
}

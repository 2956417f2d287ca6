/*
 * Rewrites a statement's expressions through the SS visitor overrides, using the statement's own
 * select list as the reference. The constructor sorts that select list into plain columns (CJJ and
 * CoZ) and functions (CJo), and the iX overrides consult these two lists according to which SS.Ks
 * value B holds. In Select, items may be replaced through Cml.b or Cml.l. In OrderBy, GroupBy and
 * Having, a bare column reference that matches a function's alias is swapped for that function. A
 * list is rebuilt only when an item changed, so an untouched list is returned as the same object.
 */
using System;

namespace eo160m
{
	internal class CCC : SS
	{
		private CCE catalog;
		private CAo options;
		private Cod<Con> columns;
		private Cod<CJo> functions;
		private CJH statement;
		public CCC(CJH statement, CCE catalog, CAo options)
		{
			this.catalog = catalog;
			this.options = options;
			this.statement = statement;
			this.CollectColumns();
		}
		/// <summary>
		/// Runs once from the constructor, so both lists reflect the select list before any
		/// rewriting. Select-list items of any other kind are left out of both lists.
		/// </summary>
		private void CollectColumns()
		{
			this.columns = new Cod<Con>();
			this.functions = new Cod<CJo>();
			CoQ<Con> enumerator = this.statement.D().pf().b();
			try
			{
				while (enumerator.MoveNext())
				{
					Con column = enumerator.Current;
					if (column is CJJ)
					{
						this.columns.Add(column);
					}
					else
					{
						if (column is CJo)
						{
							this.functions.Add((CJo)column);
						}
						else
						{
							if (column is CoZ)
							{
								this.columns.Add(column);
							}
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}
		/// <summary>
		/// Expansion is on unless options.K() returns true.
		/// </summary>
		private bool ShouldExpand()
		{
			bool result = !this.options.K();
			return result;
		}
		/// <summary>
		/// Asks the catalog whether a function of this name exists in the given scope. In Select, a
		/// function that is not found is expanded instead of kept.
		/// </summary>
		private bool HasFunction(string scope, CJo function)
		{
			bool result = this.catalog.Ck(scope, function.D());
			return result;
		}
		protected override Con iX(Con a)
		{
			if (this.B == SS.Ks.Select)
			{
				if (this.ShouldExpand())
				{
					a = Cml.b(a, this.columns);
				}
			}
			else
			{
				// In these clauses a CJJ can name a select-list function by its alias. For
				// example, a CJJ named total takes the place of the function whose alias t() is
				// total, if WI.FF accepts that pair.
				if (this.B == SS.Ks.OrderBy || this.B == SS.Ks.GroupBy || this.B == SS.Ks.Having)
				{
					bool found = false;
					CJo match = null;
					if (a is CJJ)
					{
						CoQ<CJo> enumerator = this.functions.b();
						try
						{
							while (enumerator.MoveNext())
							{
								CJo function = enumerator.Current;
								// Only functions that carry an alias qualify, and the first match
								// ends the search.
								if (function.EC() && WI.FF(function.t(), a.D()))
								{
									found = true;
									match = function;
									break;
								}
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((System.IDisposable)enumerator).Dispose();
							}
						}
					}
					if (found)
					{
						a = match;
					}
					else
					{
						// With no alias match, the same Cml.b expansion as in Select is used, and
						// any alias left on the result is then removed through StripAlias.
						if (this.ShouldExpand())
						{
							a = Cml.b(a, this.columns);
							if (a.EC())
							{
								a = CCC.StripAlias(a);
							}
						}
					}
				}
			}
			return a;
		}
		protected override CJr iX(CJr a)
		{
			// Only OrderBy items are rewritten. A new CJr is built only when the inner expression
			// changed, and it keeps the other three parts of the old one.
			if (this.B == SS.Ks.OrderBy)
			{
				if (a.S() is Con)
				{
					Con original = (Con)a.S();
					Con replaced = this.iX((Con)a.S());
					if (original != replaced)
					{
						a = new CJr(replaced, a.b(), a.U(), a.N());
					}
				}
			}
			return a;
		}
		protected override Cod<T> iX<T>(Cod<T> a)
		{
			// The new list is filled alongside the old one but returned only when changed is set;
			// otherwise the caller gets the original list object back.
			Cod<T> items = new Cod<T>();
			bool changed = false;
			CoQ<T> enumerator = a.b();
			try
			{
				while (enumerator.MoveNext())
				{
					T value = enumerator.Current;
					if (value is Con)
					{
						Con column = this.iX((Con)(object)value);
						if ((object)column != (object)value)
						{
							changed = true;
						}
						// A select-list function that the catalog does not know for scope g.Y() is
						// replaced by every item Cml.l produces for it, which may be several
						// items.
						if (this.B == SS.Ks.Select && column is CJo)
						{
							if (!this.HasFunction(this.g.Y(), (CJo)column))
							{
								CoQ<Con> expanded = Cml.l((Cov)column, this.columns).b();
								try
								{
									while (expanded.MoveNext())
									{
										Con item = expanded.Current;
										items.Add((T)(object)item);
									}
								}
								finally
								{
									if (expanded != null)
									{
										((System.IDisposable)expanded).Dispose();
									}
								}
								changed = true;
							}
							else
							{
								items.Add((T)(object)column);
							}
						}
						else
						{
							// A CJG in Select is always replaced this way.
							if (this.B == SS.Ks.Select && column is CJG)
							{
								CoQ<Con> expanded = Cml.l((Cov)column, this.columns).b();
								try
								{
									while (expanded.MoveNext())
									{
										Con item = expanded.Current;
										items.Add((T)(object)item);
									}
								}
								finally
								{
									if (expanded != null)
									{
										((System.IDisposable)expanded).Dispose();
									}
								}
								changed = true;
							}
							else
							{
								// Constants are removed from the select list, and the removal
								// counts as a change.
								if (this.B == SS.Ks.Select && column is CoZ)
								{
									changed = true;
								}
								else
								{
									items.Add((T)(object)column);
								}
							}
						}
					}
					else
					{
						if (value is CJr)
						{
							CJr order = this.iX((CJr)(object)value);
							if ((object)order != (object)value)
							{
								// A null result from the CJr override drops the item from the
								// list.
								if (order != null)
								{
									items.Add((T)(object)order);
								}
								changed = true;
							}
							else
							{
								items.Add(value);
							}
						}
						else
						{
							items.Add(value);
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			if (changed)
			{
				// If every item was removed, the select list would be empty, so a single constant
				// column COLUMN0 with the number 1 is added.
				if (this.B == SS.Ks.Select && 0 == items.e())
				{
					CoZ placeholder = new CoZ("COLUMN0", new Cmp(Cmd.Number, "1"));
					items.Add((T)(object)placeholder);
				}
				return items;
			}
			return a;
		}
		/// <summary>
		/// Rebuilds an aliased CJJ from pV, D and pJ, or an aliased CoZ from its EL literal,
		/// without passing the alias on. Any other kind, or any item without an alias, comes back
		/// unchanged.
		/// </summary>
		private static Con StripAlias(Con a)
		{
			Con result = a;
			if (a.EC())
			{
				if (a is CJJ)
				{
					CJJ reference = (CJJ)a;
					result = new CJJ(reference.pV(), reference.D(), reference.pJ());
				}
				else
				{
					if (a is CoZ)
					{
						CoZ constant = (CoZ)a;
						result = new CoZ((Cmp)constant.EL());
					}
				}
			}
			return result;
		}
	}
}

/*
 * Decides whether a parsed statement queries one table family and whether it stays within what the
 * family query path handles. Validate first walks the main table, the listed tables and the join
 * targets to spot unsupported constructs and fix the family from the first regular table with a
 * path. If a family was found, a second walk checks each table and join: one family only, no child
 * table under two aliases, and inner equality joins on key columns. Tables named in an accepted
 * join are recorded. Finally every family table must appear in one. Errors accumulate rather than
 * throw; FamilyPathMap later reads the collected tables and root alias.
 */
using System;
using ck230g;

namespace galdavo
{
	internal class FamilyQueryValidator
	{
		private dOn resolver;
		private IOF<string, SV> tableSchemas;
		private bTd statement;
		private bOy<blK> familyTables;
		/// <summary>
		/// Lowercased names of tables seen in an accepted join; only the keys are read, and every
		/// value is empty.
		/// </summary>
		private IOF<string, string> joinedTables;
		private bOy<object> errorNodes;
		private string errorMessage;
		/// <summary>
		/// Set once by the first qualifying table in DetectFamily; later tables cannot change
		/// familyName.
		/// </summary>
		private bool isFamilyQuery;
		private bool hasSpecialTables;
		/// <summary>
		/// Chooses which join check ValidateJoin applies, so it must be set before Validate.
		/// </summary>
		private bool requireParentRelation;
		private string familyName;
		/// <summary>
		/// Set only in ValidateTable, to the alias of a table that dIV.S accepts for the family.
		/// </summary>
		private string rootAlias;

		public FamilyQueryValidator(IOF<string, SV> schemas, dOn tableResolver, bTd query)
		{
			tableSchemas = schemas;
			resolver = tableResolver;
			this.statement = query;
			familyTables = new bOy<blK>();
			joinedTables = new IOF<string, string>();
			this.errorNodes = new bOy<object>();
			this.errorMessage = null;
			isFamilyQuery = false;
			familyName = null;
			rootAlias = null;
		}

		public void SetRequireParentRelation(bool value)
		{
			requireParentRelation = value;
		}

		public string GetErrorMessage()
		{
			return this.errorMessage;
		}

		public bOy<object> GetErrorNodes()
		{
			return this.errorNodes;
		}

		/// <summary>
		/// Only the first message is kept, but every offending node is collected, so a caller sees
		/// one message and all locations.
		/// </summary>
		private void AddError(string message, object node)
		{
			if (this.errorMessage == null)
			{
				this.errorMessage = message;
			}
			this.errorNodes.Add(node);
		}

		/// <summary>
		/// Statement checks run only for family queries. The all-joined check runs only if no table
		/// or join made ValidateStatement stop early.
		/// </summary>
		public void Validate()
		{
			DetectFamily(this.statement);
			if (isFamilyQuery && ValidateStatement(this.statement))
			{
				ValidateAllTablesJoined();
			}
		}

		public bool IsFamilyQuery()
		{
			return isFamilyQuery;
		}

		/// <summary>
		/// Falls back to the family name plus a suffix, so family "orders" gives "orders$root". A
		/// null familyName gives just "$root".
		/// </summary>
		public string GetRootAlias()
		{
			if (rootAlias == null)
			{
				return familyName + "$root";
			}
			return rootAlias;
		}

		public string GetFamilyName()
		{
			return familyName;
		}

		/// <summary>
		/// Always false before a family is detected. FamilyPathMap then treats every table as a
		/// child.
		/// </summary>
		public bool IsRootTable(blK table)
		{
			if (!isFamilyQuery)
			{
				return false;
			}
			return xF.No(table.A(), familyName);
		}

		/// <summary>
		/// Empty until ValidateStatement has run, and it runs only for family queries.
		/// </summary>
		public bOy<blK> GetFamilyTables()
		{
			return familyTables;
		}

		public bool HasSpecialTables()
		{
			return hasSpecialTables;
		}

		private bool IsRegularTable(blK table)
		{
			return !blE.c(table.A()) && !blE.X(table.A());
		}

		/// <summary>
		/// A WITH clause returns at once, so isFamilyQuery stays false and Validate does nothing
		/// else.
		/// </summary>
		private void DetectFamily(bTd query)
		{
			if (query.Q() != null && query.Q().M() > 0)
			{
				AddError("WITH clause is not supported without enhanced SQL mode", query.Q());
				return;
			}
			bTy<bqS> joins = null;
			bTy<blK> tables = null;
			if (query is brV)
			{
				joins = ((brV)query).Oh();
				if (query is blb)
				{
					tables = ((blb)query).X();
				}
			}
			// The main table is inspected first, so it is the first candidate to fix the family.
			if (query.tD() != null)
			{
				InspectTable(query.tD());
			}
			if (tables != null)
			{
				bTc<blK> tableEnumerator = tables.g();
				try
				{
					while (tableEnumerator.MoveNext())
					{
						InspectTable(tableEnumerator.Current);
					}
				}
				finally
				{
					if (tableEnumerator != null)
					{
						((IDisposable)tableEnumerator).Dispose();
					}
				}
			}
			if (joins != null)
			{
				bTc<bqS> joinEnumerator = joins.g();
				try
				{
					while (joinEnumerator.MoveNext())
					{
						bqS join = joinEnumerator.Current;
						if (join.c() != null)
						{
							InspectTable(join.c());
						}
					}
				}
				finally
				{
					if (joinEnumerator != null)
					{
						((IDisposable)joinEnumerator).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Tables with a non-null R() are skipped entirely. Errors for nested joins do not stop the
		/// walk, but a table-valued function ends it for that table.
		/// </summary>
		private void InspectTable(blK table)
		{
			if (table.R() != null)
			{
				return;
			}
			bool isMergedJoin = false;
			if (table.P() != null)
			{
				AddError("Nested joins are not supported without enhanced SQL mode", table);
				// A table whose name starts with this prefix still has its nested table inspected,
				// but cannot itself fix the family.
				if (table.A().StartsWith("mj123456790"))
				{
					isMergedJoin = true;
				}
				InspectTable(table.P());
			}
			if (table.H() != null)
			{
				AddError("Table valued functions are not supported", table);
				return;
			}
			if (table.o() != null)
			{
				blK joinedTable = table.o().c();
				if (joinedTable != null)
				{
					InspectTable(joinedTable);
				}
			}
			// Any non-regular table sets hasSpecialTables, even when it comes after the family is
			// found.
			if (IsRegularTable(table))
			{
				if (!isMergedJoin)
				{
					string path = resolver.VH(table.A());
					if (!xF.xu(path) && !isFamilyQuery)
					{
						isFamilyQuery = true;
						familyName = resolver.e(table.A());
					}
				}
			}
			else
			{
				hasSpecialTables = true;
			}
		}

		/// <summary>
		/// Non-INNER and non-equal joins are reported but checking goes on. Criteria that are not a
		/// single comparison between two columns stop it with false.
		/// </summary>
		private bool ValidateJoin(bqS join)
		{
			if (join.d() != bEc.Inner)
			{
				AddError("Non-INNER joins on child tables are not supported without enhanced SQL mode", join);
			}
			if (!(join.S() is bqJ))
			{
				AddError("Complex criteria on child table joins are not supported without enhanced SQL mode", join);
				return false;
			}
			bqJ comparison = (bqJ)join.S();
			if (comparison.c() != bEu.Equal)
			{
				AddError("Non-equals comparisons in child table joins are not supported without enhanced SQL mode", join);
			}
			if (!(comparison.L() is bqT))
			{
				AddError("Complex criteria on child table joins are not supported without enhanced SQL mode", join);
				return false;
			}
			bqT leftColumn = (bqT)comparison.L();
			if (!(comparison.X() is bqT))
			{
				AddError("Complex criteria on child table joins are not supported without enhanced SQL mode", join);
				return false;
			}
			bqT rightColumn = (bqT)comparison.X();
			if (requireParentRelation)
			{
				return ValidateParentChildJoin(leftColumn, rightColumn, join);
			}
			return ValidateKeyJoin(leftColumn, rightColumn, join);
		}

		/// <summary>
		/// Works out which side is the parent by path containment. It then requires the resolver's
		/// expected parent to match, both schemas to be present and non-empty, and key columns on
		/// both sides, with different key tests for parent and child.
		/// </summary>
		private bool ValidateParentChildJoin(bqT leftColumn, bqT rightColumn, bqS join)
		{
			blK leftTable = ResolveTable(leftColumn.Ov());
			blK rightTable = ResolveTable(rightColumn.Ov());
			string leftPath, rightPath;
			try
			{
				leftPath = resolver.VH(leftTable.A());
				rightPath = resolver.VH(rightTable.A());
			}
			catch (Fm)
			{
				AddError("Cannot resolve joined constituent to source table", join);
				return false;
			}
			bqT parentColumn, childColumn;
			blK parentTable, childTable;
			// With left path "orders/items" and right path "orders", the left contains the right,
			// so the right side is the parent. Equal paths also take this branch.
			if (leftPath.Contains(rightPath))
			{
				parentTable = rightTable;
				parentColumn = rightColumn;
				childTable = leftTable;
				childColumn = leftColumn;
			}
			else if (rightPath.Contains(leftPath))
			{
				parentTable = leftTable;
				parentColumn = leftColumn;
				childTable = rightTable;
				childColumn = rightColumn;
			}
			else
			{
				AddError("Cannot determine relationship between tables", join);
				return false;
			}
			// Containment alone could pair a table with a distant ancestor, so the child's
			// declared parent must match the chosen table's name.
			string expectedParent = resolver.Y(childTable.A());
			if (!xF.No(expectedParent, parentTable.A()))
			{
				AddError("Expected parent table different than actual table", join);
				return false;
			}
			// Schemas are looked up by lowercased name first, then by lowercased alias.
			SV parentSchema = tableSchemas.N(parentTable.A().ToLower());
			if (parentSchema == null)
			{
				parentSchema = tableSchemas.N(parentTable.f().ToLower());
			}
			SV childSchema = tableSchemas.N(childTable.A().ToLower());
			if (childSchema == null)
			{
				childSchema = tableSchemas.N(childTable.f().ToLower());
			}
			if (parentSchema == null || parentSchema.c() == 0 || childSchema == null || childSchema.c() == 0)
			{
				AddError("Cannot perform subquery child table join without enhanced SQL mode", join);
				return false;
			}
			bzJ parentKey = parentSchema.w(parentColumn.u());
			bzJ childKey = childSchema.w(childColumn.u());
			if (!dOu.k(parentKey) || !dOu.mS(childKey))
			{
				AddError("Child joins that are not on keys are not supported without enhanced SQL mode", join);
				return false;
			}
			// Only an accepted join records its tables, so a rejected join leaves them unjoined
			// for ValidateAllTablesJoined.
			joinedTables.d(parentTable.A().ToLower(), "");
			joinedTables.d(childTable.A().ToLower(), "");
			return true;
		}

		/// <summary>
		/// Used when no parent relation is required. Either side may be parent, but both columns
		/// must pass the same dOu.k key test, and neither table may have a non-null R().
		/// </summary>
		private bool ValidateKeyJoin(bqT leftColumn, bqT rightColumn, bqS join)
		{
			blK leftTable = ResolveTable(leftColumn.Ov());
			blK rightTable = ResolveTable(rightColumn.Ov());
			SV leftSchema = tableSchemas.N(leftTable.A().ToLower());
			if (leftSchema == null)
			{
				leftSchema = tableSchemas.N(leftTable.f().ToLower());
			}
			SV rightSchema = tableSchemas.N(rightTable.A().ToLower());
			if (rightSchema == null)
			{
				rightSchema = tableSchemas.N(rightTable.f().ToLower());
			}
			if (leftSchema == null || leftSchema.c() == 0 || leftTable.R() != null || rightSchema == null || rightSchema.c() == 0 || rightTable.R() != null)
			{
				AddError("Cannot perform subquery child table join without enhanced SQL mode", join);
				return false;
			}
			bzJ leftKey = leftSchema.w(leftColumn.u());
			bzJ rightKey = rightSchema.w(rightColumn.u());
			if (!dOu.k(leftKey) || !dOu.k(rightKey))
			{
				AddError("Child joins that are not on keys are not supported without enhanced SQL mode", join);
				return false;
			}
			joinedTables.d(leftTable.A().ToLower(), "");
			joinedTables.d(rightTable.A().ToLower(), "");
			return true;
		}

		/// <summary>
		/// Stops at the first failing table or join, so later tables are neither checked nor added
		/// to familyTables.
		/// </summary>
		private bool ValidateStatement(bTd query)
		{
			bTy<bqS> joins = null;
			bTy<blK> tables = null;
			if (query is brV)
			{
				joins = ((brV)query).Oh();
				if (query is blb)
				{
					tables = ((blb)query).X();
				}
			}
			if (query.tD() != null && !ValidateTable(query.tD(), query))
			{
				return false;
			}
			if (tables != null)
			{
				bTc<blK> tableEnumerator = tables.g();
				try
				{
					while (tableEnumerator.MoveNext())
					{
						if (!ValidateTable(tableEnumerator.Current, query))
						{
							return false;
						}
					}
				}
				finally
				{
					if (tableEnumerator != null)
					{
						((IDisposable)tableEnumerator).Dispose();
					}
				}
			}
			if (joins != null)
			{
				bTc<bqS> joinEnumerator = joins.g();
				try
				{
					while (joinEnumerator.MoveNext())
					{
						bqS join = joinEnumerator.Current;
						// Each join's condition is checked before the table it brings in.
						if (!ValidateJoin(join))
						{
							return false;
						}
						if (join.c() != null && !ValidateTable(join.c(), join))
						{
							return false;
						}
					}
				}
				finally
				{
					if (joinEnumerator != null)
					{
						((IDisposable)joinEnumerator).Dispose();
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Regular tables are checked and listed. Nested tables and attached joins are then checked
		/// recursively, with the current table or join as the error node.
		/// </summary>
		private bool ValidateTable(blK table, object errorNode)
		{
			if (IsRegularTable(table))
			{
				string tableFamily = resolver.e(table.A());
				if (!xF.No(tableFamily, familyName))
				{
					AddError("Cannot select tables from multiple families without enhanced SQL mode", errorNode);
					return false;
				}
				// This is the only place rootAlias is set. If several tables pass, the last one
				// checked wins.
				if (dIV.S(tableFamily, table.A()))
				{
					rootAlias = table.f();
				}
				// A table listed again under the same name and alias is accepted without being
				// added twice. The same name under a new alias is an error.
				bool alreadyListed = false;
				dIq<blK> tableEnumerator = familyTables.w();
				try
				{
					while (tableEnumerator.MoveNext())
					{
						blK listed = tableEnumerator.Current;
						bool sameName = xF.No(listed.A(), table.A());
						bool sameAlias = xF.No(listed.f(), table.f());
						if (sameName && !sameAlias)
						{
							AddError("Cannot query same child table multiple times without enhanced SQL mode", errorNode);
							return false;
						}
						if (sameName && sameAlias)
						{
							alreadyListed = true;
						}
					}
				}
				finally
				{
					if (tableEnumerator != null)
					{
						((IDisposable)tableEnumerator).Dispose();
					}
				}
				if (!alreadyListed)
				{
					familyTables.Add(table);
				}
			}
			// Recursion continues into nested tables and joins even for non-regular tables.
			if (table.P() != null && !ValidateTable(table.P(), table))
			{
				return false;
			}
			if (table.o() != null)
			{
				bqS join = table.o();
				if (!ValidateJoin(table.o()))
				{
					return false;
				}
				if (join.c() != null && !ValidateTable(join.c(), join))
				{
					return false;
				}
			}
			return true;
		}

		private void ValidateAllTablesJoined()
		{
			// A lone family table needs no join condition.
			if (familyTables.ty() == 1)
			{
				return;
			}
			dIq<blK> tableEnumerator = familyTables.w();
			try
			{
				while (tableEnumerator.MoveNext())
				{
					blK table = tableEnumerator.Current;
					// Names are compared lowercased, as they were recorded. One error is raised
					// for the whole statement at the first unjoined table.
					if (!joinedTables.ContainsKey(table.A().ToLower()))
					{
						AddError("All tables in a family must be a part of at least one condition when not using Enhanced SQL mode", this.statement);
						return;
					}
				}
			}
			finally
			{
				if (tableEnumerator != null)
				{
					((IDisposable)tableEnumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// A column without a table refers to the statement's main table. Otherwise the alias is
		/// resolved through the statement, and the table is kept as-is when that yields null.
		/// </summary>
		private blK ResolveTable(blK table)
		{
			if (table == null)
			{
				return this.statement.tD();
			}
			blK aliased = this.statement.GK(table.f());
			if (aliased == null)
			{
				return table;
			}
			return aliased;
		}
	}
}

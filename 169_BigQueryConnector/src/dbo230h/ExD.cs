/*
 * Binds a parsed query to scopes. For each query node it creates a table scope (Exj) and a column
 * scope (ExO), each chained to the enclosing scope, and stores them in maps keyed by the node so
 * that O and X can fetch them later. J is the entry point: it dispatches unions, selects and other
 * nodes, and a subquery in FROM recurses back into J. Select items and table names that fail the
 * Exl.X test get generated names, and aliasedNames keeps each replaced name at the position of its
 * generated number. J must run before O or X, since both return null for a node that was never
 * bound.
 */
using System;
using System.Management;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.CompilerServices;

namespace dbo230h
{
	internal class ExD
	{
		private mv metadata;
		
		private string defaultCatalog;
		
		private string defaultSchema;
		
		private bool keepNames;
		
		/// <summary>
		/// Shared by column and table renaming, so position i always holds the name behind
		/// generated number i.
		/// </summary>
		private SlR<string> aliasedNames;
		
		private hlD<Sfv, ExO> columnScopes;
		
		private hlD<Sfv, Exj> tableScopes;
		
		public ExD(mv metadata, string defaultCatalog, string defaultSchema, bool keepNames)
		{
			this.metadata = metadata;
			this.defaultCatalog = defaultCatalog;
			this.defaultSchema = defaultSchema;
			this.keepNames = keepNames;
			this.columnScopes = new hlD<Sfv, ExO>();
			this.tableScopes = new hlD<Sfv, Exj>();
			this.aliasedNames = new SlR<string>();
		}
		
		public Exj O(Sfv source)
		{
			// A null or unbound node gives null rather than throwing.
			bool flag = source == null || !this.tableScopes.ContainsKey(source);
			Exj result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = this.tableScopes.k(source);
			}
			return result;
		}
		
		public ExO X(Sfv source)
		{
			bool flag = source == null || !this.columnScopes.ContainsKey(source);
			ExO result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = this.columnScopes.k(source);
			}
			return result;
		}
		
		public SlR<string> O()
		{
			SlR<string> result = this.aliasedNames;
			return result;
		}
		
		public void J(Sfv source, Exj tables, ExO columns)
		{
			bool flag = !(source is SOv);
			if (!flag)
			{
				SOv union = (SOv)(object)source;
				// Each side of a union gets its own table scope with no parent, so neither side
				// sees the other's tables, but both sides use the caller's column scope as parent.
				Exj leftTables = new Exj(null);
				Exj rightTables = new Exj(null);
				this.J(union.d(), leftTables, columns);
				this.J(union.v(), rightTables, columns);
				flag = (tables == null);
				if (flag)
				{
					tables = new Exj(null);
				}
				// The union node itself gets only a table scope and no column scope, which is why
				// BindSubquery walks down to the leftmost select.
				this.tableScopes.k(source, tables);
			}
			else
			{
				flag = !(source is SOC);
				if (!flag)
				{
					this.BindSelect((SOC)(object)source, tables, columns);
				}
				else
				{
					Exj exj = new Exj(tables);
					ExO exO = new ExO(columns);
					this.tableScopes.k(source, exj);
					this.columnScopes.k(source, exO);
					this.BindTables(source, exj, exO);
				}
			}
		}
		
		private void BindSelect(SOC select, Exj tables, ExO columns)
		{
			Exj exj = new Exj(tables);
			ExO exO = new ExO(columns);
			// The scopes are registered before tables and items are bound, so lookups made while
			// binding this select find them.
			this.tableScopes.k((Sfv)select, exj);
			this.columnScopes.k((Sfv)select, exO);
			this.BindTables(select, exj, exO);
			SfZ<Sih> items = select.xL().P();
			try
			{
				while (items.MoveNext())
				{
					Sih current = items.get_Current();
					bool flag = false;
					Exb exb;
					if (!(current is SDS))
					{
						// An item that is not SDS has no source column, so it is known only by its
						// c() name.
						exb = new Exb(null, null, current.c(), null);
						flag = true;
					}
					else
					{
						// The lookup does no alias matching. When an unaliased item is found, exb
						// is the same object the table scope holds, so the generated name set
						// below marks that shared entry too.
						exb = exO.k((Sfv)select, current, false);
						if (current.uS() && exb != null)
						{
							exb = exb.X(current.c());
							flag = true;
						}
					}
					if (flag)
					{
						exO.P(exb);
					}
					// Every item is appended, including a null when an SDS item resolves to
					// nothing, so the list has one entry per select item.
					exO.X(exb);
					// Aliased items and function calls are named by c(), and plain column items by
					// A().
					bool useAlias = current.uS() || current is SiZ;
					string text = useAlias ? current.c() : current.A();
					// A generated name is _evdefen_ plus the count of names renamed so far, so
					// the third rename gets _evdefen_2; the list index maps back to the original.
					flag = (this.keepNames || exb == null || exb.S != null || Exl.X(text));
					if (!flag)
					{
						exb.S = "_evdefen_" + this.aliasedNames.xV();
						this.aliasedNames.Add(text);
					}
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable)items).Dispose();
				}
			}
		}
		
		private void BindTables(Sfv source, Exj tables, ExO columns)
		{
			SlR<SOi> pending = new SlR<SOi>();
			bool flag = !(source is SOC);
			if (!flag)
			{
				SOC select = (SOC)(object)source;
				SfZ<SOi> items = select.E().P();
				try
				{
					while (items.MoveNext())
					{
						SOi current = items.get_Current();
						pending.Add(current);
					}
				}
				finally
				{
					if (items != null)
					{
						((System.IDisposable)items).Dispose();
					}
				}
			}
			else
			{
				flag = (source.xe() != null);
				if (flag)
				{
					pending.Add(source.xe());
				}
			}
			// Popping from the end binds the FROM items in reverse order: for FROM a, b, the entry
			// for b is registered first.
			while (pending.xV() > 0)
			{
				SOi table = pending.nj(pending.xV() - 1);
				pending.G(pending.xV() - 1);
				// When xT() holds, d().P() is also pushed, and the current item is still handled
				// below.
				flag = table.xT();
				if (flag)
				{
					pending.Add(table.d().P());
				}
				// Items where nz() holds are not registered; their B() is pushed and bound in
				// their place.
				flag = table.nz();
				if (flag)
				{
					pending.Add(table.B());
				}
				else
				{
					Ext ext = new Ext(table);
					// The generated name goes on the Ext, not on the table object, and keepNames
					// is not consulted here.
					flag = Exl.X(table.T());
					if (!flag)
					{
						ext.C = "_evdefen_" + this.aliasedNames.xV();
						this.aliasedNames.Add(table.T());
					}
					tables.k(ext);
					flag = table.nE();
					if (flag)
					{
						Exj subqueryTables = new Exj(null);
						this.BindSubquery(table, tables, columns);
						flag = (tables == null);
						if (flag)
						{
							tables = new Exj(null);
						}
						// The fresh scope shares this scope's column-type map, so the types
						// registered so far are kept.
						subqueryTables.t = tables.t;
						this.tableScopes.k(source, tables);
					}
					else
					{
						// Y() and U() are passed to aa.PJ together with the constructor defaults
						// before the metadata lookup.
						string catalog = aa.PJ(table.Y(), this.defaultCatalog);
						string schema = aa.PJ(table.U(), this.defaultSchema);
						SZu[] array = this.metadata.yo(catalog, schema, table.Q());
						ma columnTypes = new ma();
						for (int i = 0; i < array.Length; i++)
						{
							SZu column = array[i];
							columns.P(new Exb(table, column.O(), null, column));
							columnTypes.E(column);
						}
						// When columnTypes.P() holds, a placeholder SZu named
						// ColumnInfoDataTypeNotSpecified is added.
						flag = columnTypes.P();
						if (flag)
						{
							columnTypes.E(new SZu("ColumnInfoDataTypeNotSpecified", "ColumnInfoDataTypeNotSpecified"));
						}
						tables.t.k(table.Q().ToLower(), columnTypes);
					}
				}
			}
		}
		
		private void BindSubquery(SOi table, Exj tables, ExO columns)
		{
			// The inner query binds under this table scope but with no parent column scope, so
			// outer columns are not visible inside it.
			this.J(table.E(), tables, null);
			SOa source = table.E();
			// For (A UNION B) UNION C this loop reaches A, whose column scope holds the output
			// list.
			while (source is SOv)
			{
				source = ((SOv)(object)source).d();
			}
			ExO exO = this.columnScopes.k((Sfv)source);
			KKh<Exb> items = exO.k().R();
			try
			{
				while (items.MoveNext())
				{
					Exb current = items.get_Current();
					// Each output column is re-homed onto the derived table, so an outer reference
					// such as t.y resolves to it.
					columns.P(current.c(table));
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable)items).Dispose();
				}
			}
		}
	}
}

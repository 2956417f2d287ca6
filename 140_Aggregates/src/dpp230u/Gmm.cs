using System;

namespace dpp230u
{
	internal sealed class Gmm : lB
	{
		private readonly Gnn<GmJ> rules;

		public Gmm() : base()
		{
			rules = new Gnn<GmJ>();
		}

		public void x(string catalog, string schema, string table, string column, string newName)
		{
			UL rule = new UL(catalog, schema, table, column, newName);
			rules.Add(rule);
		}

		public void n(string catalog, string schema, string table, string column)
		{
			UO rule = new UO(catalog, schema, table, column);
			rules.Add(rule);
		}

		protected override GOT eb(GOT expression)
		{
			int kind = GetKind(expression);
			GmJ[] matching = SelectRules(kind, expression);
			foreach (GmJ rule in matching)
			{
				expression = rule.DD(expression);
			}
			GOT result = base.eb(expression);
			return result;
		}

		private GmJ[] SelectRules(int kind, GOT expression)
		{
			Gnn<GmJ> selected = new Gnn<GmJ>();
			int count = rules.oP();
			// The owning table is looked up from Pb().F(). When none is found, the rules are asked
			// with null catalog, schema and table.
			GXr table = azq.yz(expression.Pb() == null ? null : expression.Pb().F());
			for (int index = 0; index < count; index++)
			{
				GmJ rule = rules.yy(index);
				if ((table == null && rule.I(kind, null, null, null, expression.i())) || (table != null && rule.I(kind, table.c(), table.J(), table.F(), expression.i())))
				{
					selected.Add(rule);
				}
			}
			GmJ[] result = selected.n(typeof(GmJ));
			return result;
		}

		private int GetKind(GOT expression)
		{
			int kind = 0;

			// Expressions listed in azq.oS() take kind 1 before azp is checked. Otherwise azp
			// picks 3, 6, 5 or 4, and any other azp value leaves 0.
			if (azq.oS().IndexOf(expression) > -1)
			{
				kind = 1;
			}
			else if (azp == GEW.TABLE_VIEW)
			{
				kind = 3;
			}
			else if (azp == GEW.TABLE_INFORMATION_SCHEMA_VIEWS)
			{
				kind = 6;
			}
			else if (azp == GEW.TABLE_INFORMATION_SCHEMA_TABLES)
			{
				kind = 5;
			}
			else if (azp == GEW.TABLE_DATATYPE)
			{
				kind = 4;
			}

			return kind;
		}

		internal sealed class UO : GmJ
		{
			private readonly string catalog, schema, table, column;

			public UO(string catalog, string schema, string table, string column)
			{
				this.catalog = catalog;
				this.schema = schema;
				this.table = table;
				this.column = column;
			}

			protected internal override GOT DD(GOT expression)
			{
				// Applies only to plain GFF columns without PC(). The rebuilt column passes its
				// own name i() as both the second and the third constructor argument.
				if (expression is GFF && !(expression is GXm) && !expression.PC())
				{
					expression = new GFF(expression.Pb(), expression.i(), expression.i(), expression.Pf());
				}
				GOT result = expression;
				return result;
			}

			protected internal override bool I(int kind, string catalogName, string schemaName, string tableName, string columnName)
			{
				bool skip;
				// Null catalog, schema, table or column act as wildcards, and any kind other than
				// 1 rejects. Example: a rule naming only table T accepts every column of T at kind
				// 1.
				if (kind == 1 && (catalog == null || YW.QK(catalogName, catalog)) && (schema == null || YW.QK(schemaName, schema)) && (table == null || YW.QK(tableName, table)))
				{
					skip = column != null && !YW.QK(columnName, column);
				}
				else
				{
					skip = true;
				}

				return !skip;
			}
		}

		internal sealed class UL : GmJ
		{
			private readonly string catalog, schema, table, column, newName;

			public UL(string catalog, string schema, string table, string column, string newName)
			{
				this.catalog = catalog;
				this.schema = schema;
				this.table = table;
				this.column = column;
				this.newName = newName;
			}

			protected internal override bool I(int kind, string catalogName, string schemaName, string tableName, string columnName)
			{
				// Catalog, schema and table are wildcards when null, but the column is always
				// compared. Unlike UO, the kind is ignored.
				bool mismatch = catalog != null && !YW.QK(catalogName, catalog) || schema != null && !YW.QK(schemaName, schema) || table != null && !YW.QK(tableName, table) || !YW.QK(columnName, column);

				return !mismatch;
			}

			protected internal override GOT DD(GOT expression)
			{
				if (expression is GFF && !(expression is GXm))
				{
					// With PC(), the existing W() is kept alongside the new name; otherwise the
					// three-argument constructor is used.
					if (expression.PC())
					{
						expression = new GFF(expression.Pb(), newName, expression.W(), expression.Pf());
					}
					else
					{
						expression = new GFF(expression.Pb(), newName, expression.Pf());
					}
				}
				GOT result = expression;
				return result;
			}
		}
	}
}

/*
 * Answers catalog and schema requests that are named like SQL Server system procedures (the names
 * are in the string fields near the end) by building rowsets from table, view and column metadata
 * that it fetches through Te. Each public entry point first reads its ykk parameters into local
 * filters, by position or by name. It then asks the connection for tables (mi), views (mJ) or
 * columns (LO, Lc), copies each result with CopyToList and appends one Xms row per item. yXC.b,
 * given a yXC constant, supplies the column layout, and the result is a yXe that pairs that layout
 * with the rows. Failures inside the metadata work are rethrown as XZG with code 20, and several
 * entry points return a fixed or empty rowset without touching the connection.
 */
namespace rjo150g
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// All members are static and the class keeps no per-call state; its static data are the name
    /// constants, the type codes and the ProviderTypes table, and no method here writes to any of
    /// them.
    /// </summary>
    internal sealed class yXB
    {
        /// <summary>
        /// Tables rowset filtered only by schema and type. It passes null as the table name, so
        /// BuildTablesRowset hands null to connection.mi and mJ instead of a specific table.
        /// </summary>
        public static ykp K(Te connection, ykk[] parameters, DateTime timestamp, XZi session)
        {
          string schema = null, tableType = null;
          int index = 0;

          // The parameter loop runs outside any try, so a non-string value makes the (string) cast
          // throw InvalidCastException straight to the caller, not wrapped as XZG.
          while (index < parameters.Length)
          {
            string name = parameters[index].o;
            // When Xor.Xk accepts the parameter's name, the value is taken by position: 0 is the
            // schema, 1 is the type, and later positions are ignored. Otherwise the name is
            // compared with cph and W through Xry.K, and names that match neither are skipped. A
            // later parameter that fills the same slot overwrites an earlier one.
            if (Xor.Xk(name))
            {
              if (index == 0)
              {
                schema = (string) parameters[index].X;
              }
              else
              {
                if (index == 1)
                {
                  tableType = (string) parameters[index].X;
                }
              }
            }
            else
              if (Xry.K(name, yXB.cph))
              {
                schema = (string) parameters[index].X;
              }
              else
                if (Xry.K(name, yXB.W))
                {
                  tableType = (string) parameters[index].X;
                }
            index++;
          }
          // session.a becomes the catalog value written into every row.
          return BuildTablesRowset(connection, session.a, null, schema, tableType, timestamp);
        }
        
        /// <summary>
        /// Same tables rowset as K, but it also reads a table name. Positions 0, 1 and 2 give the
        /// table name, schema and type; otherwise the names cpf, cpg and y select them. The table
        /// name is passed on to the mi and mJ lookups.
        /// </summary>
        public static ykp m(Te connection, ykk[] parameters, DateTime timestamp, 
            XZi session)
        {
          string tableName = null, schema = null;
          string tableType = null;
          int index = 0;
          
          while (index < parameters.Length)
          {
            string name = parameters[index].o;
            // Positional and named parameters can be mixed in one call; each parameter is handled
            // on its own, and the last one that sets a slot wins.
            if (Xor.Xk(name))
            {
              if (index == 0)
              {
                tableName = (string) parameters[index].X;
              }
              else
              {
                if (index == 1)
                {
                  schema = (string) parameters[index].X;
                }
                else
                  if (index == 2)
                  {
                    tableType = (string) parameters[index].X;
                  }
              }
            }
            else
              if (Xry.K(name, yXB.cpf))
              {
                tableName = (string) parameters[index].X;
              }
              else
                if (Xry.K(name, yXB.cpg))
                {
                  schema = (string) parameters[index].X;
                }
                else
                  if (Xry.K(name, y))
                  {
                    tableType = (string) parameters[index].X;
                  }
            index++;
          }
          return BuildTablesRowset(connection, session.a, tableName, schema, tableType, timestamp);
        }
        
        /// <summary>
        /// Builds one row of nine values for each table or view that the type filter selects, all
        /// against the layout from yXC.T. The catalog and timestamp come from the caller and are
        /// the same in every row.
        /// </summary>
        private static ykp BuildTablesRowset(Te connection, string catalog, string tableName, string schema,
            string tableType, DateTime timestamp)
        {
          Xms columns, rows;
          Xma<Xaa> tables, views;
          int index;
          Xaa table;
          Xms row;
          
          try
          {
            columns = yXC.b(yXC.T, null);
            rows = new Xms();
            tables = null;
            
            // A null type means both kinds: tables and views are both fetched, and the view list
            // is handed to tables.y before the loop, which reads only the tables list.
            if (tableType == null)
            {
              tables = CopyToList(connection.mi(tableName));
              views = CopyToList(connection.mJ(tableName));
              tables.y(views);
            }
            else
              if (Xry.K(tableType, "table"))
              {
                tables = CopyToList(connection.mi(tableName));
              }
              else
                if (Xry.K(tableType, "view"))
                {
                  tables = CopyToList(connection.mJ(tableName));
                }
            if (tables != null)
            {
              index = 0;
              
              while (index < tables.l())
              {
                table = tables.a(index);
                row = new Xms();
                // Row order: the catalog, then the yXo.q, yXo.x and yXo.J values of the table,
                // then three nulls, the timestamp and a final null. The count must stay at nine so
                // that values line up with the yXC.T layout.
                row.Add(catalog);
                row.Add(table.Qh(yXo.q));
                row.Add(table.Qh(yXo.x));
                row.Add(table.Qh(yXo.J));
                row.Add(null);
                row.Add(null);
                row.Add(null);
                row.Add(timestamp);
                row.Add(null);
                rows.Add(row);
                index++;
              }
            }
            return new yXe(columns, rows);
          }
          catch (Exception ex)
          {
            // Any failure from the lookups, the copying or the row building becomes XZG code 20,
            // with the message from XDj.l.
            throw new
                XZG(20, XDj.l(ex));
          }
        }
        
        /// <summary>
        /// Foreign-key rowset keyed by the referenced (primary-key) table. For each table that
        /// connection.mi returns for fkTableName, it scans the columns from LO and emits a row for
        /// each foreign-key column whose referenced table matches pkTableName.
        /// </summary>
        public static ykp U(Te connection, ykk[] parameters, XZi session)
        {
          string pkTableName = null, pkSchema = null, fkTableName = null;
          string fkSchema = null, fkCatalog = null;
          int index = 0;
          
          while (index < parameters.Length)
          {
            string name = parameters[index].o;
            // Positional order is pk table name, pk schema, fk table name, fk schema, fk catalog;
            // positions past 4 are ignored. The named branch checks o, cpk, cpl, cpj and i in that
            // order.
            if (Xor.Xk(name))
            {
              if (index == 0)
              {
                pkTableName = (string) parameters[index].X;
              }
              else
              {
                if (index == 1)
                {
                  pkSchema = (string) parameters[index].X;
                }
                else
                {
                  if (index == 2)
                  {
                    fkTableName = (string) parameters[index].X;
                  }
                  else
                  {
                    if (index == 3)
                    {
                      fkSchema = (string) parameters[index].X;
                    }
                    else
                      if (index == 4)
                      {
                        fkCatalog = (string) parameters[index].X;
                      }
                  }
                }
              }
            }
            else
              if (Xry.K(name, yXB.o))
              {
                fkTableName = (string) parameters[index].X;
              }
              else
                if (Xry.K(name, yXB.cpk))
                {
                  fkSchema = (string) parameters[index].X;
                }
                else
                  if (Xry.K(name, yXB.cpl))
                  {
                    fkCatalog = (string) parameters[index].X;
                  }
                  else
                    if (Xry.K(name, yXB.cpj))
                    {
                      pkSchema = (string) parameters[index].X;
                    }
                    else
                      if (Xry.K(name, yXB.i))
                      {
                        pkTableName = (string) parameters[index].X;
                      }
            index++;
          }
          // A pk table name is required: when Xor.Xk accepts it, the call fails before any
          // metadata is read. The message comes from Xjj.K with the procedure name cpi and the
          // parameter name i.
          if (Xor.Xk(pkTableName))
          {
            throw new XZG(20,
                Xjj.K(yXB.cpi, yXB.i));
          }
          try
          {
            Xms columns = yXC.b(yXC.G, null);
            Xms rows = new Xms();
            Xma<Xaa> tables = CopyToList(connection.mi(fkTableName));
            index = 0;
            
            while (index < tables.l())
            {
              // The name read through yXo.x from each listed table drives a second lookup, so the
              // cost is one LO call per table.
              string tableName = tables.a(index).Qh(yXo.x);
              Xma<Xaa> tableColumns = CopyToList(connection.LO(tableName, default(WZ.jr)));
              int columnIndex = 0;
              while (columnIndex < tableColumns.l())
              {
                Xaa column = tableColumns.a(columnIndex);
                string isForeignKey = column.Qh("IsForeignKey");
                // A column counts as a foreign key only when its "IsForeignKey" value matches
                // "true" under Xry.K. The target is then described by "ReferencedTableName" and
                // "ReferencedColumnName" on the same column.
                if (Xry.K(isForeignKey, "true"))
                {
                  // The row is started before the referenced-table check, and it is added to rows
                  // only when the check passes; otherwise it is dropped.
                  Xms row = new Xms();
                  row.Add(session.a);
                  row.Add(column.Qh(yXo.y));
                  string referencedTable = column.Qh("ReferencedTableName");
                  if (Xry.K(referencedTable, pkTableName))
                  {
                    row.Add(referencedTable);
                    row.Add(column.Qh("ReferencedColumnName"));
                    row.Add(null);
                    row.Add(null);
                    row.Add(session.a);
                    row.Add(column.Qh(yXo.y));
                    row.Add(column.Qh(yXo.K));
                    row.Add(column.Qh(yXo.b));
                    row.Add(null);
                    row.Add(null);
                    // The values 1, "NO ACTION", "NO ACTION" and the final 3 are the same
                    // constants in every foreign-key row built by U, j and O.
                    row.Add(1);
                    row.Add("NO ACTION");
                    row.Add("NO ACTION");
                    // Constraint names are made up, not read. For example, a column with yXo.K
                    // "Lines" and yXo.b "OrderId" that references "Orders"."Id" gives
                    // "PK_Orders_Id" and "FK_Lines_Orders_OrderId".
                    string pkName = "PK_" + column.Qh("ReferencedTableName") +
                      "_" + column.Qh("ReferencedColumnName");
                    string fkName = "FK_" + column.Qh(yXo.K) +
                      "_" + column.Qh("ReferencedTableName") + "_" +
                      column.Qh(yXo.b);
                    row.Add(pkName);
                    row.Add(fkName);
                    row.Add(3);
                    rows.Add(row);
                  }
                }
                columnIndex++;
              }
              index++;
            }
            return new yXe(columns, rows);
          }
          catch (Exception ex)
          {
            throw new XZG(20, XDj.l(ex));
          }
        }
        
        /// <summary>
        /// Foreign-key rowset keyed by the referencing table. It reads only the columns of
        /// fkTableName and returns its foreign-key columns, all of them or only those that point at
        /// pkTableName.
        /// </summary>
        public static ykp j(Te connection, ykk[] parameters, XZi session)
        {
          string fkTableName = null, fkSchema = null, pkTableName = null, pkSchema = null, pkCatalog = null;
          int index = 0;
          
          while (index < parameters.Length)
          {
            string name = parameters[index].o;
            // Positional order is fk table name, fk schema, pk table name, pk schema, pk catalog.
            // The named branch checks d, q, T, k and e.
            if (Xor.Xk(name))
            {
              if (index == 0)
              {
                fkTableName = (string) parameters[index].X;
              }
              else
              {
                if (index == 1)
                {
                  fkSchema = (string) parameters[index].X;
                }
                else
                {
                  if (index == 2)
                  {
                    pkTableName = (string) parameters[index].X;
                  }
                  else
                  {
                    if (index == 3)
                    {
                      pkSchema = (string) parameters[index].X;
                    }
                    else
                      if (index == 4)
                      {
                        pkCatalog = (string) parameters[index].X;
                      }
                  }
                }
              }
            }
            else
              if (Xry.K(name, yXB.d))
              {
                fkTableName = (string) parameters[index].X;
              }
              else
                if (Xry.K(name, yXB.q))
                {
                  fkSchema = (string) parameters[index].X;
                }
                else
                  if (Xry.K(name, yXB.T))
                  {
                    pkTableName = (string) parameters[index].X;
                  }
                  else
                    if (Xry.K(name, yXB.k))
                    {
                      pkSchema = (string) parameters[index].X;
                    }
                    else
                      if (Xry.K(name, yXB.e))
                      {
                        pkCatalog = (string) parameters[index].X;
                      }
            index++;
          }
          // An fk table name is required; the error message is built from x and d.
          if (Xor.Xk(fkTableName))
          {
            throw new XZG(20,
                Xjj.K(yXB.x, yXB.d));
          }
          try
          {
            Xms columns = yXC.b(yXC.G, null);
            Xms rows = new Xms();
            // The columns come straight from LO for the one named table. There is no table listing
            // as in U and O.
            Xma<Xaa> tableColumns = CopyToList(connection.LO(fkTableName, default(WZ.jr)));
            int columnIndex = 0;
        
            while (columnIndex < tableColumns.l())
            {
              Xaa column = tableColumns.a(columnIndex);
              string isForeignKey = column.Qh("IsForeignKey");
              if (Xry.K(isForeignKey, "true"))
              {
                Xms row = new Xms();
                row.Add(session.a);
                row.Add(column.Qh(yXo.y));
                row.Add(column.Qh("ReferencedTableName"));
                row.Add(column.Qh("ReferencedColumnName"));
                row.Add(null);
                row.Add(null);
                row.Add(session.a);
                row.Add(column.Qh(yXo.y));
                row.Add(column.Qh(yXo.K));
                row.Add(column.Qh(yXo.b));
                row.Add(null);
                row.Add(null);
                row.Add(1);
                row.Add("NO ACTION");
                row.Add("NO ACTION");
                string pkName = "PK_" + column.Qh("ReferencedTableName") +
                  "_" + column.Qh("ReferencedColumnName");
                string fkName = "FK_" + column.Qh(yXo.K) +
                  "_" + column.Qh("ReferencedTableName") + "_" +
                  column.Qh(yXo.b);
                row.Add(pkName);
                row.Add(fkName);
                row.Add(3);
                string referencedTable = column.Qh("ReferencedTableName");
                // When Xor.Xk accepts pkTableName, every foreign-key column is kept. Otherwise
                // only columns whose referenced table matches it under Xry.K are kept. The row has
                // already been fully built either way.
                if (Xor.Xk(pkTableName))
                {
                  rows.Add(row);
                }
                else
                  if (Xry.K(referencedTable, pkTableName))
                  {
                    rows.Add(row);
                  }
              }
              columnIndex++;
            }
            return new yXe(columns, rows);
          }
          catch (Exception ex)
          {
            throw new XZG(20, XDj.l(ex));
          }
        }
        
        /// <summary>
        /// Foreign-key rowset across every table: connection.mi(null) lists the tables, and every
        /// foreign-key column of each table yields a row without further filtering.
        /// </summary>
        public static ykp O(Te connection, ykk[] parameters, XZi session)
        {
          string pkSchema = null, pkCatalog = null, fkSchema = null, fkCatalog = null;
          int index = 0;
          
          while (index < parameters.Length)
          {
            string name = parameters[index].o;
            // Positional order is pk schema, pk catalog, fk schema, fk catalog. The named branch
            // checks L, P, z and r.
            if (Xor.Xk(name))
            {
              if (index == 0)
              {
                pkSchema = (string) parameters[index].X;
              }
              else
              {
                if (index == 1)
                {
                  pkCatalog = (string) parameters[index].X;
                }
                else
                {
                  if (index == 2)
                  {
                    fkSchema = (string) parameters[index].X;
                  }
                  else
                  {
                    if (index == 3)
                    {
                      fkCatalog = (string) parameters[index].X;
                    }
                  }
                }
              }
            }
            else
              if (Xry.K(name, yXB.L))
              {
                fkCatalog = (string) parameters[index].X;
              }
              else
                if (Xry.K(name, yXB.P))
                {
                  fkSchema = (string) parameters[index].X;
                }
                else
                  if (Xry.K(name, yXB.z))
                  {
                    pkCatalog = (string) parameters[index].X;
                  }
                  else
                    if (Xry.K(name, yXB.r))
                    {
                      pkSchema = (string) parameters[index].X;
                    }
            index++;
          }
          try
          {
            Xms columns = yXC.b(yXC.G, null);
            Xms rows = new Xms();
            // Null is passed as the table name for the listing. The loop below then calls LO once
            // for each table that mi returns.
            Xma<Xaa> tables = CopyToList(connection.mi(null));
            index = 0;
            
            while (index < tables.l())
            {
              string tableName = tables.a(index).Qh(yXo.x);
              Xma<Xaa> tableColumns = CopyToList(connection.LO(tableName, default(WZ.jr)));
              int columnIndex = 0;
              while (columnIndex < tableColumns.l())
              {
                Xaa column = tableColumns.a(columnIndex);
                string isForeignKey = column.Qh("IsForeignKey");
                if (Xry.K(isForeignKey, "true"))
                {
                  Xms row = new Xms();
                  row.Add(session.a);
                  row.Add(column.Qh(yXo.y));
                  row.Add(column.Qh("ReferencedTableName"));
                  row.Add(column.Qh("ReferencedColumnName"));
                  row.Add(null);
                  row.Add(null);
                  row.Add(session.a);
                  row.Add(column.Qh(yXo.y));
                  row.Add(column.Qh(yXo.K));
                  row.Add(column.Qh(yXo.b));
                  row.Add(null);
                  row.Add(null);
                  row.Add(1);
                  row.Add("NO ACTION");
                  row.Add("NO ACTION");
                  string pkName = "PK_" + column.Qh("ReferencedTableName") +
                    "_" + column.Qh("ReferencedColumnName");
                  string fkName = "FK_" + column.Qh(yXo.K) +
                    "_" + column.Qh("ReferencedTableName") + "_" +
                    column.Qh(yXo.b);
                  row.Add(pkName);
                  row.Add(fkName);
                  row.Add(3);
                  rows.Add(row);
                }
                columnIndex++;
              }
              index++;
            }
            return new yXe(columns, rows);
          }
          catch (Exception ex)
          {
            throw new XZG(20, XDj.l(ex));
          }
        }
        
        /// <summary>
        /// Returns an empty rowset with the yXC.I layout and does not use the connection.
        /// </summary>
        public static ykp U()
        {
          Xms columns = yXC.b(yXC.I, null);
          Xms rows = new Xms();
          return new yXe(columns, rows);
        }
        
        /// <summary>
        /// Gives the same result as the parameterless U: the yXC.I layout with no rows.
        /// </summary>
        public static ykp g()
        {
          Xms columns = yXC.b(yXC.I, null);
          Xms rows = new Xms();
          return new yXe(columns, rows);
        }
        
        /// <summary>
        /// Always one fixed row of two values, "Y" and "dbo", under the yXC.o layout.
        /// </summary>
        public static ykp a()
        {
          Xms columns = yXC.b(yXC.o, null);
          Xms rows = new Xms();
          Xms row = new Xms();
          row.Add("Y");
          row.Add("dbo");
          rows.Add(row);
          ykp result = new yXe(columns, rows);
          return result;
        }
        
        /// <summary>
        /// One row for each item, holding the item's h value followed by a null; an empty array
        /// gives a rowset with no rows.
        /// </summary>
        public static ykp O(ykH[] items)
        {
            Xms columns = yXC.b(yXC.p, null);
            Xms rows = new Xms();
            int index = 0;
            while (index < items.Length)
            {
            Xms row = new Xms();
            row.Add(items[index].h);
            row.Add(null);
            rows.Add(row);
            index++;
            }
            ykp result = new yXe(columns, rows);
            return result;
        }

        /// <summary>
        /// Table-info rowset for the yXC.v layout. The table choice is the same as in
        /// BuildTablesRowset, but each row carries 15 values, and all values after the first four
        /// are fixed constants.
        /// </summary>
        public static ykp b(Te connection, ykk[] parameters, XZi session)
        {
          Xms columns = yXC.b(yXC.v, null);
          
          Xms rows = new Xms();
          
          string tableName = null, schema = null, tableType = null;
          int index = 0;
          
          while (index < parameters.Length)
          {
            string name = parameters[index].o;
            // Positional order is table name, schema, type. The named branch checks vm, vy and vG.
            if (Xor.Xk(name))
            {
              if (index == 0)
              {
                tableName = (string) parameters[index].X;
              }
              else
              {
                if (index == 1)
                {
                  schema = (string) parameters[index].X;
                }
                else
                {
                  if (index == 2)
                  {
                    tableType = (string) parameters[index].X;
                  }
                }
              }
            }
            else
              if (Xry.K(name, vm))
              {
                tableName = (string) parameters[index].X;
              }
              else
                if (Xry.K(name, vy))
                {
                  schema = (string) parameters[index].X;
                }
                else
                  if (Xry.K(name, vG))
                  {
                    tableType = (string) parameters[index].X;
                  }
            index++;
          }
          // A table name is required; the error message is built from vv and vm.
          if (Xor.Xk(tableName))
          {
            throw new XZG(20,
                Xjj.K(vv, vm));
          }
          
          try
          {
            Xma<Xaa> tables = null, views = null;
            // Same selection as in BuildTablesRowset: a null type takes tables and views, "table"
            // or "view" takes one list, and any other type leaves tables null, which gives no
            // rows.
            if (tableType == null)
            {
              tables = CopyToList(connection.mi(tableName));
              views = CopyToList(connection.mJ(tableName));
              tables.y(views);
            }
            else
              if (Xry.K(tableType, "table"))
              {
                tables = CopyToList(connection.mi(tableName));
              }
              else
                if (Xry.K(tableType, "view"))
                {
                  tables = CopyToList(connection.mJ(tableName));
                }
            if (tables != null)
            {
              index = 0;
              while (index < tables.l())
              {
                Xaa table = tables.a(index);
                Xms row = new Xms();
                row.Add(session.a);
                row.Add(table.Qh(yXo.q));
                row.Add(table.Qh(yXo.x));
                row.Add(table.Qh(yXo.J));
                row.Add(null);
                // The ten values from here to the end are the same for every table; only the
                // catalog and the three yXo values differ.
                row.Add(1);
                row.Add(1);
                row.Add(21);
                row.Add(8);
                row.Add(0);
                row.Add(0);
                row.Add(0);
                row.Add(null);
                row.Add(null);
                row.Add(0);
                rows.Add(row);
                index++;
              }
            }
          }
          catch (Exception ex)
          {
            throw new XZG(20, XDj.l(ex));
          }
          return new yXe(columns, rows);
        }
        
        /// <summary>
        /// Returns an empty rowset with the yXC.j layout.
        /// </summary>
        public static ykp O()
        {
          Xms columns = yXC.b(yXC.j, null);
          Xms rows = new Xms();
          return new yXe(columns, rows);
        }
        
        /// <summary>
        /// Columns rowset for one table. It needs a table name, by position 0 or by the name vi,
        /// and it builds every row through BuildColumnRows with the session's catalog and
        /// serverInfo.
        /// </summary>
        public static ykp s(Te connection, XZZ serverInfo, ykk[] parameters, XZi session)
        {
          Xms columns = yXC.b(yXC.f, null);
          Xms rows = new Xms();
          string tableName = null, schema = null, columnName = null;
          int index = 0;
          
          while (index < parameters.Length)
          {
            string name = parameters[index].o;
            if (Xor.Xk(name))
            {
              if (index == 0)
              {
                tableName = (string) parameters[index].X;
              }
              else
              {
                if (index == 1)
                {
                  schema = (string) parameters[index].X;
                }
                else
                {
                  if (index == 2)
                  {
                    columnName = (string) parameters[index].X;
                  }
                }
              }
            }
            else
              if (Xry.K(name, vi))
              {
                tableName = (string) parameters[index].X;
              }
              else
                if (Xry.K(name, vs))
                {
                  schema = (string) parameters[index].X;
                }
                else
                  if (Xry.K(name, vo))
                  {
                    columnName = (string) parameters[index].X;
                  }
            index++;
          }
          // When Xor.Xk accepts the table name, the call fails with a message built from vH and vi
          // before any column lookup.
          if (Xor.Xk(tableName))
          {
            throw new XZG(20,
                Xjj.K(vH, vi));
          }
          
          try
          {
            // rows is replaced here; the empty Xms made at the top is only used if this line is
            // never reached, and that can't happen without the exception above.
            rows = BuildColumnRows(tableName, session.a, connection, serverInfo);
          }
          catch (Exception ex)
          {
            throw new XZG(20, XDj.l(ex));
          }
          return new yXe(columns, rows);
        }
        
        /// <summary>
        /// Columns rowset across all tables: connection.mi(null) lists the tables, and the column
        /// rows of each table are added in listing order.
        /// </summary>
        public static ykp R(Te connection, XZZ serverInfo, ykk[] parameters, XZi session)
        {
          Xms columns = yXC.b(yXC.f, null);
          Xms rows = new Xms();
          string schema = null, columnName = null;
          int index = 0;
          
          while (index < parameters.Length)
          {
            string name = parameters[index].o;
            if (Xor.Xk(name))
            {
              if (index == 0)
              {
                schema = (string) parameters[index].X;
              }
              else
              {
                if (index == 1)
                {
                  columnName = (string) parameters[index].X;
                }
              }
            }
            else
              if (Xry.K(name, vs))
              {
                schema = (string) parameters[index].X;
              }
              else
                if (Xry.K(name, vo))
                {
                  columnName = (string) parameters[index].X;
                }
            index++;
          }
          try
          {
            Xma<Xaa> tables = CopyToList(connection.mi(null));
            index = 0;
            
            while (index < tables.l())
            {
              string tableName = tables.a(index).Qh(yXo.x);
              // rows.a is given the whole row list of one table; a failure on any table abandons
              // the call as XZG, with no partial result.
              rows.a(BuildColumnRows(tableName, session.a, connection, serverInfo));
              index++;
            }
          }
          catch (Exception ex)
          {
            throw new XZG(20, XDj.l(ex));
          }
          return new yXe(columns, rows);
        }
        
        /// <summary>
        /// Builds one row of 42 values for each column that connection.Lc returns for the table.
        /// Each conditional below adds the same number of values in both branches, so later
        /// positions stay aligned whatever the column's type.
        /// </summary>
        private static Xms BuildColumnRows(string tableName, string catalog, Te connection, XZZ serverInfo)
        {
          Xms rows = new Xms();
          Xma<Xaa> columns = CopyToList(connection.Lc(tableName, default(WZ.jr)));
          
          int index = 0;
          while (index < columns.l())
          {
            Xaa column = columns.a(index);
            Xms row = new Xms();
            // The first values are the catalog, three yXo identifiers of the column, two nulls,
            // the yXo.O value, a 0 and a null.
            row.Add(catalog);
            row.Add(column.Qh(yXo.y));
            row.Add(column.Qh(yXo.K));
            row.Add(column.Qh(yXo.b));
            row.Add(null);
            row.Add(null);
            row.Add(column.Qh(yXo.O));
            row.Add(0);
            row.Add(null);
            // Nullability and updatability are read through Xor.Ak with false as the second
            // argument. Nullability is written twice: once as bit 32 in the flags and once as 1 or
            // 0 in the next value.
            bool isNullable = Xor.Ak(column.Qh(yXo.i), false);
            bool isUpdatable = Xor.Ak(column.Qh(yXo.s), false);
            
            row.Add(GetColumnFlags(isUpdatable, isNullable));
            
            if (isNullable)
            {
              row.Add(1);
            }
            else
            {
              row.Add(0);
            }
            string typeName = column.Qh(yXo.d);
            // The column's type name is mapped by GetOleDbType, and the code it returns then
            // steers the size, precision and server values below.
            int dataType = GetOleDbType(typeName);
            row.Add(dataType);
            row.Add(null);
            // Only string-coded columns carry sizes: a ColumnSize of 50 gives 50 and then 100, the
            // second value being twice the first. All other types get two nulls.
            if (dataType != DbTypeWStr)
            {
              row.Add(null);
              row.Add(null);
            }
            else
            {
              int columnSize = Xor.AX(column.Qh("ColumnSize"), 0);
              row.Add(columnSize);
              row.Add(columnSize * 2);
            }
            
            // For precision and scale, I8 gets 19, I4 gets 10, and a null scale follows each.
            // Numeric columns get NumericPrecision and NumericScale, for example 18 and 2. Every
            // other type gets two nulls.
            if (dataType == DbTypeI8)
            {
              row.Add(BigIntPrecision);
              row.Add(null);
            }
            else
              if (dataType == DbTypeI4)
              {
                row.Add(IntPrecision);
                row.Add(null);
              }
              else
                if (dataType == DbTypeNumeric)
                {
                  int precision = Xor.AX(column.Qh("NumericPrecision"), 0);
                  int scale = Xor.AX(column.Qh("NumericScale"), 0);
                  row.Add(precision);
                  row.Add(scale);
                }
                else
                {
                  row.Add(null);
                  row.Add(null);
                }
            
            // Only the timestamp code gets a value here, DateTimePrecision (3); the four type
            // names that map to it are "datetime", "date" and "time".
            if (dataType == DbTypeTimestamp)
            {
              row.Add(DateTimePrecision);
            }
            else
            {
              row.Add(null);
            }

            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(null);
            if (dataType == DbTypeWStr)
            {
              // For string-coded columns this value comes from serverInfo.l(); it is null
              // otherwise.
              row.Add(serverInfo.l());
            }
            else
            {
              row.Add(null);
            }
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(null);
            // String-coded columns take serverInfo.E(), the fixed 196609, serverInfo.H() and the
            // fixed 38735446068L. Other types take null, null, 52, null, so there are four values
            // in either case.
            if (dataType == DbTypeWStr)
            {
              row.Add(serverInfo.E());
              row.Add(196609);
              row.Add(serverInfo.H());
              row.Add(38735446068L);
            }
            else
            {
              row.Add(null);
              row.Add(null);
              row.Add(52);
              row.Add(null);
            }
            // The trailing values are fixed: a 0, seven nulls, then two zeros.
            row.Add(0);
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(0);
            row.Add(0);
            rows.Add(row);
            index++;
        }
            return rows;
        }
        
        /// <summary>
        /// Provider-types rowset built from the ProviderTypes table. The optional named parameters
        /// vb and vd narrow the entries through yXl.g() and yXl.f().
        /// </summary>
        public static ykp n(ykk[] parameters)
        {
            int dataType = 0, bestMatch = 0;
            Xms columns = yXC.b(yXC.cpe, null);
            Xms rows = new Xms();
            int index;
            string name;
            try
            {
            index = 0;
            while (index < parameters.Length)
            {
            name = parameters[index].o;
                // Only names are matched here; there is no positional branch, so parameters whose
                // names match neither vb nor vd have no effect.
                if (Xry.K(name, yXB.vb))
                {
                // The string value is turned into an int by Xor.AX with 0 as the second argument.
                // A result of 0 counts as "no filter" below.
                dataType = Xor.AX((string) parameters[index].X, 0);
                }
                else
                    if (Xry.K(name, yXB.vd))
                    {
                    bestMatch = Xor.AX((string) parameters[index].X, 0);
                    }
              index++;
            }
            index = 0;
            while (index < ProviderTypes.Length)
            {
                // Four cases: when both filters are set, an entry must match both; when one is
                // set, only that one is checked; when both are 0, every entry is returned. Rows
                // keep the order of ProviderTypes.
                if (dataType != 0 && bestMatch != 0)
                {
                if (ProviderTypes[index].g() == dataType &&
                    ProviderTypes[index].f() == bestMatch)
                {
                    // Each matching entry supplies its own row through C().
                    rows.Add(ProviderTypes[index].C());
                }
                }
                else
                    if (dataType != 0)
                    {
                    if (ProviderTypes[index].g() == dataType)
                    {
                        rows.Add(ProviderTypes[index].C());
                    }
                    }
                else
                    if (bestMatch != 0)
                    {
                    if (ProviderTypes[index].f() == bestMatch)
                    {
                        rows.Add(ProviderTypes[index].C());
                    }
                    }
                    else
                    {
                    rows.Add(ProviderTypes[index].C());
                    }
                index++;
            }
            }
            catch (Exception ex)
            {
            // Unlike the other entry points, the parameter parsing here sits inside the try, so a
            // bad cast or a failed number conversion also surfaces as XZG code 20.
            throw new XZG(20, XDj.l(ex));
            }
            return new yXe(columns, rows);
        }
        
        /// <summary>
        /// Returns an empty rowset with the yXC.w layout.
        /// </summary>
        public static ykp K()
        {
          Xms columns = yXC.b(yXC.w, null);
          Xms rows = new Xms();
          return new yXe(columns, rows);
        }
        
        /// <summary>
        /// Copies any ICollection of Xaa into a new Xma in enumeration order, so that callers can
        /// index it with a(i) and count it with l().
        /// </summary>
        private static Xma<Xaa> CopyToList(ICollection<Xaa> items)
        {
          Xma<Xaa> list = new Xma<Xaa>();
          Xaa item;
          
          // The using block disposes of the enumerator even if Add throws part way through.
          using (IEnumerator<Xaa> enumerator = items.GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              item = enumerator.Current;
              list.Add(item);
            }
          }
          Xma<Xaa> result = list;
          return result;
        }

        /// <summary>
        /// Builds a bit mask: updatable adds 4 and nullable adds 32. For example, updatable and
        /// nullable gives 36, nullable only gives 32, and neither gives 0.
        /// </summary>
        private static int GetColumnFlags(bool isUpdatable, bool isNullable)
        {
            int flags = 0, result;
            if (isUpdatable)
            {
            flags |= 4;
            }
            if (isNullable)
            {
            flags |= 32;
            }
            result = flags;
            return result;
        }

        /// <summary>
        /// Maps a type name to one of the DbType codes below by exact, case-sensitive
        /// string.Equals. "String" or "INT" therefore match nothing and fall through to DbTypeWStr.
        /// A null name throws NullReferenceException, which the callers wrap as XZG.
        /// </summary>
        private static int GetOleDbType(string typeName)
        {
          int dataType;
          if (typeName.Equals("string"))
          {
            dataType = DbTypeWStr;
          }
          else
            if ((typeName.Equals("int") || typeName.Equals("integer")))
            {
              dataType = DbTypeI4;
            }
            else
              if (typeName.Equals("long"))
              {
                dataType = DbTypeI8;
              }
              else
                if ((typeName.Equals("boolean") || typeName.Equals("bool")))
                {
                  dataType = DbTypeBool;
                }
                else
                  if (typeName.Equals("float"))
                  {
                    dataType = DbTypeR4;
                  }
                  else
                    if (typeName.Equals("double"))
                    {
                      dataType = DbTypeR8;
                    }
                    else
                      if (typeName.Equals("decimal"))
                      {
                        dataType = DbTypeNumeric;
                      }
                      else
                        if ((typeName.Equals("datetime") || typeName.Equals("date")))
                        {
                          // "datetime", "date" and "time" all map to the single timestamp code, so
                          // the column rows don't tell them apart.
                          dataType = DbTypeTimestamp;
                        }
                        else
                          if (typeName.Equals("time"))
                          {
                            dataType = DbTypeTimestamp;
                          }
                          else
                          {
                            // Any name not listed above, for example "guid", is reported as
                            // DbTypeWStr and so gets the string size and server values in
                            // BuildColumnRows.
                            dataType = DbTypeWStr;
                          }
          return dataType;
        }

        public static string C            = "sp_tables_rowset";
        public static string cpf          = "@table_name";
        public static string cpg          = "@table_schema";
        public static string y            = "@table_type";
        public static string G            = "sp_tables_rowset2";
        public static string cph          = "@table_schema";
        public static string W            = "@table_type";
        public static string cpi          = "sp_foreign_keys_rowset";
        public static string i            = "@pk_table_name";
        public static string cpj          = "@pk_table_schema";
        public static string o            = "@foreignkey_tab_name";
        public static string cpk          = "@foreignkey_tab_schema";
        public static string cpl          = "@foreignkey_tab_catalog";
        public static string x            = "sp_foreign_keys_rowset2";
        /// <summary>
        /// cpm and A hold the names of x and F with a semicolon before the digit in place of the
        /// plain digit.
        /// </summary>
        public static string cpm          = "sp_foreign_keys_rowset;2";
        public static string d            = "@foreignkey_tab_name";
        public static string q            = "@foreignkey_tab_schema";
        public static string T            = "@pk_table_name";
        public static string k            = "@pk_table_schema";
        public static string e            = "@pk_table_catalog";
        public static string F            = "sp_foreign_keys_rowset3";
        public static string A            = "sp_foreign_keys_rowset;3";
        public static string P            = "@foreignkey_tab_schema";
        public static string L            = "@foreignkey_tab_catalog";
        public static string r            = "@pk_table_schema";
        public static string z            = "@pk_table_catalog";
        public static string vC           = "sp_catalogs_rowset2";
        public static string vv           = "sp_tables_info_90_rowset_64";
        public static string vm           = "@table_name";
        public static string vy           = "@table_schema";
        public static string vG           = "@table_type";
        public static string vj           = "sp_indexes_100_rowset";
        public static string vW           = "sp_indexes_100_rowset2";
        public static string vH           = "sp_columns_100_rowset";
        public static string vi           = "@table_name";
        public static string vs           = "@table_schema";
        public static string vo           = "@column_name";
        public static string vU           = "sp_columns_100_rowset2";
        public static string vn           = "sp_table_statistics2_rowset";
        public static string vx           = "sp_provider_types_100_rowset";
        public static string vb           = "@data_type";
        public static string vd           = "@best_match";
        public static string vq           = "sp_check_constbytable_rowset";
        public static string vT           = "@table_name";
        public static string vk           = "@table_schema";
        public static string ve           = "@constraint_name";
        public static string vF           = "@constraint_schema";
        public static string vA           = "sp_reset_connection";
        public static string vP           = "sp_getschemalock";
        public static string vL           = "sp_releaseschemalock";

        /// <summary>
        /// Type codes returned by GetOleDbType and compared in BuildColumnRows and ProviderTypes.
        /// They must be declared before ProviderTypes: static field initializers run in textual
        /// order, and moving these below the array would build it with zeros.
        /// </summary>
        private static int DbTypeWStr = 130;
        private static int DbTypeI4 = 3;
        private static int DbTypeI8 = 20;
        private static int DbTypeBool = 11;
        private static int DbTypeR4 = 4;
        private static int DbTypeR8 = 5;
        private static int DbTypeNumeric = 131;
        private static int DbTypeTimestamp = 135;
        /// <summary>
        /// Fixed precisions written by BuildColumnRows: 10 for I4 columns, 19 for I8 columns and 3
        /// for timestamp columns.
        /// </summary>
        private static int IntPrecision = 10;
        private static int BigIntPrecision = 19;
        private static int DateTimePrecision = 3;

        /// <summary>
        /// Twelve fixed provider-type entries read only by n, which filters them by yXl.g() and
        /// yXl.f() and turns each selected entry into a row through C(), in array order.
        /// </summary>
        private static yXl[] ProviderTypes = new yXl[]
        {
            new yXl("nvarchar", DbTypeWStr, 4000, "N'", "'", "max length", 1, 0,
                4, -1, 0, 0, "nvarchar", -1, -1, null,
                null, null, 0, 1, 0),
            new yXl("int", DbTypeI4, 10, null, null, null, 1, 0,
                3, 0, 1, 1, "int", -1, -1, null,
                null, null, 0, 1, 1),
            new yXl("bigint", DbTypeI8, 19, null, null, null, 1, 0,
                3, 0, 1, 1, "bigint", -1, -1, null,
                null, null, 0, 1, 1),
            new yXl("bit", DbTypeBool, 1, null, null, null, 1, 0,
                3, -1, 0, 0, "bit", -1, -1, null,
                null, null, 0, 1, 1),
            new yXl("real", DbTypeR4, 7, null, null, null, 1, 0,
                3, 0, 0, 0, "real", -1, -1, null,
                null, null, 0, 1, 1),
            new yXl("float", DbTypeR8, 15, null, null, null, 1, 0,
                3, 0, 0, 0, "real", -1, -1, null,
                null, null, 0, 1, 1),
            new yXl("decimal", DbTypeNumeric, 38, null, null, "precision,scale", 1, 0,
                3, 0, 1, 1, "decimal", 0, 38, null,
                null, null, 0, 0, 1),
            new yXl("numeric", DbTypeNumeric, 38, null, null, "precision,scale", 1, 0,
                3, 0, 1, 1, "numeric", 0, 38, null,
                null, null, 0, 1, 1),
            new yXl("date", DbTypeTimestamp, 10, "'", "'", null, 1, 0,
                4, -1, 0, 0, "date", -1, -1, null,
                null, null, 0, 0, 1),
            new yXl("samlldatetime", DbTypeTimestamp, 16, "'", "'", null, 1, 0,
                4, -1, 0, 0, "samlldatetime", -1, -1, null,
                null, null, 0, 0, 1),
            new yXl("datetime2", DbTypeTimestamp, 27, "'", "'", "scale", 1, 0,
                4, -1, 0, 0, "datetime2", 0, 7, null,
                null, null, 0, 1, 1),
            new yXl("datetime", DbTypeTimestamp, 23, "'", "'", null, 1, 0,
                4, -1, 0, 0, "datetime", -1, -1, null,
                null, null, 0, 0, 1)
        };
    }
}

/*
 * Writes HANA SQL text for schema-changing statements and serves as the dialect passed to
 * SqlFormatter. FormatStatement writes table and column renames itself, and FormatAlter writes
 * single-column ADD, ALTER and DROP clauses. FormatColumnDefinition picks a HANA type through
 * DataTypeMap and appends length, default and NOT NULL, while FormatTableConstraints gathers the
 * PRIMARY KEY and UNIQUE lists. Any case these methods do not handle goes to the base class. Every
 * identifier built here goes through the shared QuotedFormat.
 */
using System;
namespace SapHanaConnector {
   ///  <summary>
   /// This class converts sql statements into HANA sql.
   ///  </summary>
internal class IdentifierDialect : uu {
   /// <summary>
   /// Shared instance that callers hand to SqlFormatter.f.
   /// </summary>
   public static IdentifierDialect Instance = new IdentifierDialect();
   /// <summary>
   /// The pattern places each identifier between double quotes; the other arguments are the same as
   /// PlainFormat's.
   /// </summary>
   public static IdentifierFormat QuotedFormat = new IdentifierFormat("\"{0}\"", "?", true, false, true, false, false, false);
   /// <summary>
   /// Differs from QuotedFormat only in leaving the name unquoted. HanaConnection uses it when
   /// pass-through SQL with parameters is re-rendered.
   /// </summary>
   public static IdentifierFormat PlainFormat = new IdentifierFormat("{0}", "?", true, false, true, false, false, false);
public IdentifierDialect() {
   }
   ///  <returns>
   /// the identifier format.
   ///  </returns>
   ///  <summary>
   /// Returns the identifier format of the dialect.
   ///  </summary>
public override IdentifierFormat GetIdentifierFormat() {
      // Always the quoted format, whatever the statement.
      IdentifierFormat format = QuotedFormat;
      return format;
   }
   ///  <param name="statement">
   /// A statement.
   ///  </param>
   ///  <returns>
   /// A string in HANA SQL format.
   ///  </returns>
   ///  <summary>
   /// This method converts rename statements to HANA SQL; others are handled by the base.
   ///  </summary>
public override string FormatStatement(SqlExpression statement) {
      RenameStatement rename;
      AlterTableStatement alter;
      RandomStringBuilder tableBuilder, columnBuilder;
      ColumnChange change;
      PivotRecord table;
      ColumnRef oldColumn, newColumn;
      // Only RenameStatement gets special handling here. A rename whose AlterKind is neither
      // RenameTable nor RenameColumn also falls through to the base.
      bool matches = statement is RenameStatement;
      if (matches) {
         rename = (RenameStatement)statement;

         alter = rename.V();
         matches = AlterKind.RenameTable == alter.TP();
         if (matches) {
            tableBuilder = new RandomStringBuilder();
            // Produces RENAME TABLE <old> TO <new>, with both names rendered by FormatTableName.
            // The cast to TableRename relies on the RenameTable kind.
            tableBuilder
               .il("RENAME TABLE ")
               .il(FormatTableName(rename.Tm()))
               .il(" TO ")
               .il(FormatTableName(((TableRename)alter).I()));

            return tableBuilder.ToString();
         }
         
         matches = AlterKind.RenameColumn == alter.TP();
         if (matches) {
            columnBuilder = new RandomStringBuilder();
            change = (ColumnChange)alter;

            table = rename.Tm();
            oldColumn = change.G();
            newColumn = change.N();
            // Qualifies the old column with the table and quotes both column names, e.g. RENAME
            // COLUMN <table>."OLD" TO "NEW". The new name is not table-qualified.
            columnBuilder
               .il("RENAME COLUMN ")
               .il(FormatTableName(table))
               .il(".")
               .il(QuoteIdentifier(oldColumn.c()))
               .il(" TO ")
               .il(QuoteIdentifier(newColumn.c()));

            return columnBuilder.ToString();
         }
      }

      return base.FormatStatement(statement);
   }
   ///  <param name="spec">
   /// An alter table specification.
   ///  </param>
   ///  <returns>
   /// A string that contains the modified table definition.
   ///  </returns>
   ///  <summary>
   /// Gets the ALTER string for the provided specification, either ADD, ALTER or DROP of a column.
   ///  </summary>
public override string FormatAlter(AlterSpec spec) {
      AlterTableStatement alter;
      ColumnList<ColumnDefinition> columns;
      RandomStringBuilder builder;
      AlterKind kind;
      // Only the first column of the list is ever written, even when more are present.
      bool matches = spec is AlterTableStatement;
      if (matches) {
         alter = (AlterTableStatement)spec;

         columns = alter.TA();
         // An empty column list goes straight to the base class.
         matches = columns.L() > 0;
         if (matches) {
            builder = new RandomStringBuilder();
            kind = alter.TP();
            // Each clause begins with a space, e.g. " ADD ("C" INTEGER)". DROP writes only the
            // quoted name, not a full definition.
            matches = AlterKind.AddColumn == kind;
            if (matches) {
               builder
                  .il(" ADD (")
                  .il(FormatColumnDefinition(columns.d(0)))
                  .il(")");
            } else {
               matches = AlterKind.AlterColumn == kind;
               if (matches) {
                  builder
                     .il(" ALTER (")
                     .il(FormatColumnDefinition(columns.d(0)))
                     .il(")");
               }else {
                  matches = AlterKind.DropColumn == kind;
                  if (matches) {
                     builder
                        .il(" DROP (")
                        .il(QuoteIdentifier(columns.d(0).cnv))
                        .il(")");
                  }
               }
            }

            // Any other AlterKind leaves the builder empty, so this length test hands it to the
            // base class.
            matches = builder.a() > 0;
            if (matches) {
               return builder.ToString();
            }
         }
      }

      return base.FormatAlter(spec);
   }
   ///  <param name="column">
   /// The column definition.
   ///  </param>
   ///  <returns>
   /// The string representation of the column.
   ///  </returns>
   ///  <summary>
   /// Gets the HANA string representation of a column definition.
   ///  </summary>
public override string FormatColumnDefinition(ColumnDefinition column) {
      // The name goes through NameFormatter.f and then QuotedFormat.U, the same two steps as
      // QuoteIdentifier.
      string name = NameFormatter.f(column.cnv, QuotedFormat);
      name = QuotedFormat.U(name);
      var typeText = "";
      // The length is read from column.A through SettingMatcher.Aq, with 0 as the fallback. It is
      // only compared against 5000 and 0; the text of column.A itself is what FormatType writes.
      var length = SettingMatcher.Aq(column.A, 0);
      // Tries column.q first as a HANA type name, then as a SQL name, where the first match wins
      // (so "BINARY" gives VARBINARY). If both fail it takes the VARCHAR row by code 9, so type is
      // never null after this block.
      var type = DataTypeMap.Find(column.q, null, null, null);
      bool check = type == null;
      if (check) {
         type = DataTypeMap.Find(null, null, column.q, null);
         check = type == null;
         if (check) {
            type = DataTypeMap.Find(null, 9, null, null);
         }
      }

      // Size holds the table's SQL code. Code 3 (BOOLEAN) becomes TINYINT. Code 16 (the character
      // rows) becomes CLOB and code 1 (the binary rows) becomes BLOB once the length exceeds 5000.
      // For example, NVARCHAR with A "8000" ends up as a bare CLOB, because CLOB has no length
      // flag.
      check = 3 == type.Size;
      if (check) {
         type = DataTypeMap.Find(null, 1, null, null);
      } else {
         check = 16 == type.Size;
         if (check) {
            check = length > 5000;
            if (check) {
               type = DataTypeMap.Find(null, 25, null, null);
            }
         } else {
            check = 1 == type.Size;
            if (check) {
               check = length > 5000;
               if (check) {
                  type = DataTypeMap.Find(null, 27, null, null);
               }
            }
         }
      }

      // A length is written only when IsSigned (the length flag) is set and the length is
      // positive. IsNullable (the scale flag) then lets column.y be used as the scale. So DECIMAL
      // with A "10" and y "2" gives DECIMAL(10, 2), while VARCHAR with A "50" gives VARCHAR(50).
      check = type.IsSigned && length > 0;
      if (check) {
         check = type.IsNullable && !SettingMatcher.yr(column.y);
         if (check) {
            typeText = FormatType(type.TypeName, column.A, column.y);
         } else {
            typeText = FormatType(type.TypeName, column.A, null);
         }
      } else {
         typeText = FormatType(type.TypeName, null, null);
      }

      var defaultText = "";
      // The value of column.cnw is appended after DEFAULT as it stands, without quoting.
      check = SettingMatcher.yr(column.cnw);
      if (!check) {
         defaultText = "DEFAULT " + column.cnw;
      }

      var nullText = "";
      // NOT NULL is written unless cny or cnx is set. cny is also the flag FormatTableConstraints
      // uses for the primary-key list.
      check = column.cny || column.cnx;
      if (!check) {
         nullText = "NOT NULL";
      }

      // Parts are joined with single spaces and empty parts are left out, e.g. "ID" INTEGER
      // DEFAULT 0 NOT NULL.
      var builder = new RandomStringBuilder();
      builder.il(name);
      check = SettingMatcher.yr(typeText);
      if (!check) {
         builder
            .il(" ")
            .il(typeText);
      }

      check = SettingMatcher.yr(defaultText);
      if (!check) {
         builder
            .il(" ")
            .il(defaultText);
      }

      check = SettingMatcher.yr(nullText);
      if (!check) {
         builder
            .il(" ")
            .il(nullText);
      }

      var result = builder.ToString();
      return result;
   }
   ///  <param name="columns">
   /// The set of columns in the table.
   ///  </param>
   ///  <returns>
   /// A string representation of the primary and unique key constraints within a create string for the
   /// provided table definition.
   ///  </returns>
   ///  <summary>
   /// Gets the primary and unique key constraints that must be included in a create table statement.
   ///  </summary>
public override string FormatTableConstraints(ColumnList<ColumnDefinition> columns) {
      // Both lists are filled in one pass, in the order the enumerator yields the columns.
      RandomStringBuilder primaryKeys = new RandomStringBuilder();
      RandomStringBuilder uniqueKeys = new RandomStringBuilder();
      var enumerator = columns.p();
      ColumnDefinition column;
      string name;
      bool check;
      try {
         while (enumerator.MoveNext()) {
            column = enumerator.Current;
            // Columns with neither cny nor cnz set are skipped; a column with both flags goes into
            // both lists.
            check = column.cny || column.cnz;
            if (!check) {
               continue;
            }

            name = NameFormatter.f(column.cnv, QuotedFormat);
            name = QuotedFormat.U(name);
            check = column.cny;
            if (check) {
               check = primaryKeys.a() > 0;
               if (check) {
                  primaryKeys.il(", ");
               }

               primaryKeys.il(name);
            }

            check = column.cnz;
            if (check) {
               check = uniqueKeys.a() > 0;
               if (check) {
                  uniqueKeys.il(", ");
               }

               uniqueKeys.il(name);
            }
         }
      } finally {
         // The enumerator is disposed even when formatting a name throws.
         check = enumerator != null;
         if (check) {
            ((System.IDisposable)enumerator).Dispose();
         }
      }

      // A column ID with cny and a column CODE with cnz give PRIMARY KEY("ID"), UNIQUE("CODE").
      // The separating comma appears only when both parts exist.
      RandomStringBuilder constraints = new RandomStringBuilder();
      check = primaryKeys.a() > 0;
      if (check) {
         constraints
            .il("PRIMARY KEY(")
            .il(primaryKeys.ToString())
            .il(")");
      }

      check = uniqueKeys.a() > 0;
      if (check) {
         check = primaryKeys.a() > 0;
         if (check) {
            constraints.il(", ");
         }

         constraints
            .il("UNIQUE(")
            .il(uniqueKeys.ToString())
            .il(")");
      }

      // Returns null, not an empty string, when no column carries either flag.
      string result = constraints.a() > 0 ? constraints.ToString() : null;
      return result;
   }
   /// <summary>
   /// Creates a new formatter on each call, sets it to QuotedFormat, and lets its yf render the
   /// table record.
   /// </summary>
   private static string FormatTableName(PivotRecord table) {
      var formatter = SqlFormatter.Tk();
      formatter.yw(QuotedFormat);
      var result = formatter.yf(table);
      return result;
   }
   private static string QuoteIdentifier(string name) {
      name = NameFormatter.f(name, QuotedFormat);
      string result = QuotedFormat.U(name);
      return result;
   }
   /// <summary>
   /// The length is optional, and the scale is written only together with a length. ("VARCHAR",
   /// "100", null) gives VARCHAR(100), while ("DECIMAL", null, "2") gives just DECIMAL.
   /// </summary>
   private static string FormatType(string typeName, string length, string scale) {
      var builder = new RandomStringBuilder();
      builder.il(typeName);
      string result;
      bool empty = SettingMatcher.yr(length);
      if (!empty) {
         builder.il("(").il(length);
         empty = SettingMatcher.yr(scale);
         if (!empty) {
            builder.il(", ").il(scale);
         }

         builder.il(")");
      }

      result = builder.ToString();
      return result;
   }
}
}

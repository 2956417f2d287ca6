/*
 * Limits the base ALTER TABLE handling to adding a column: rendering through aR and parsing
 * through aa both accept only that form and raise DataAccessException for alter-column and
 * drop-column forms, while other statements go to DialectOptions.
 */
using System;

namespace DataProvider
{
    internal class NativeSqliteDialect : DialectOptions
    {
        public override string aR(AlterStatement b)
        {
            if (b is AlterAction)
            {
                AlterAction d = (AlterAction)b;

                Collection<ColumnSpec> e = d.r();

                if (d.Y() == AlterActionKind.AddColumn)
                {
                    TextBuilder f = new TextBuilder();
                    f.tx(" ADD");

                    // Exactly one column spec is allowed; zero or two throw.
                    if (e.GetCount() != 1)
                    {
                        throw new DataAccessException("NativeSqliteDialect", "Add column action must have one column definition.");
                    }

                    // The output is " ADD" followed by one column definition built with the static
                    // dialect.
                    f.tx(DialectUtilities.BuildColumnDefinition(e.GetAt(0), dialect));

                    return f.ToString();
                }

                if (d.Y() == AlterActionKind.AlterColumn)
                {
                    throw new DataAccessException("NativeSqliteDialect", "The Sqlite does not support alter column action.");
                }

                if (d.Y() == AlterActionKind.DropColumn)
                {
                    throw new DataAccessException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
                }
            }

            return base.aR(b);
        }

        public override AlterStatement aa(IdentifierInput b)
        {
            // The token is only peeked, so ALTER, DROP and other tokens stay unread when this
            // method throws or defers to the base.
            Token d = b.PeekToken();

            if (d.Equals("ADD"))
            {
                // ADD is consumed before ai reads a single column definition.
                b.ReadToken();

                Collection<ColumnSpec> e = new Collection<ColumnSpec>();

                e.Add(ai(b));

                return new AddColumnAction(e, false, false);
            }

            if (d.Equals("ALTER"))
            {
                throw new DataAccessException("NativeSqliteDialect", "The Sqlite does not support alter column action.");
            }

            if (d.Equals("DROP"))
            {
                throw new DataAccessException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
            }

            return base.aa(b);
        }

        public NativeSqliteDialect() : base()
        {
        }

        private static SqlDialect dialect = SqlDialect.k;
    }
}

/*
 * Builds the leading SQL of a load statement: DM(), the table name, the quoted column list when
 * there are columns, then Dg(), with subclasses supplying both keywords. It also counts the rows a
 * subclass accepts through l, and Dw reports that count instead of the remaining rows.
 */
using System;

namespace pelnefen
{
internal abstract class Qmh : QmI
{
    protected internal abstract string DM ();

    protected internal abstract string Dg ();

    protected internal Qmh (AmA b, string c, Ady<Ady<object>> e, QIy f) : base(b, c, e, b.Xe(), f)
    {
    }

    protected internal void l ()
    {
        this.rowCount++;
    }

    protected internal override Feh kL (Ady<Ady<object>> b, string c, string e, Ams<Amr> f, QIy h)
    {
        Feh sql = new Feh();

        sql.fs(this.DM()).fs(e);
        if (f.W() > 0)
        {
            sql.fs(" (");

            bool needsComma = false;
            Braretec<Amr> columns = f.o();

            try
            {
                while (columns.MoveNext())
                {
                    Amr column = columns.Current;

                    if (needsComma)
                    {
                        sql.fs(",");
                    }

                    sql.fs('"').fs(column.C()).fs('"');
                    needsComma = true;
                }
            }
            finally
            {
                if (columns != null)
                {
                    ((IDisposable)columns).Dispose();
                }
            }

            sql.fs(")");
        }

        sql.fs(this.Dg());

        Feh result = sql;

        return result;
    }

    public override int Dw ()
    {
        int count = this.rowCount;

        return count;
    }

    /// <summary>
    /// Always 1, whatever b is.
    /// </summary>
    public override int tf (int b)
    {
        int result = 1;

        return result;
    }

    private int rowCount;
}
}

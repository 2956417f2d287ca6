/*
 * Base for statements that carry a batch of rows. The constructor builds the quoted target table
 * name and hands it, with the rows and columns, to the subclass's kL; the SQL it returns becomes
 * the statement text through r. By default, Dw reports Ni() of the row collection.
 */
namespace pelnefen
{
internal abstract class QmI : QIj
{
    protected internal QmI (AmA b, string c, Ady<Ady<object>> e, Ams<Amr> f, QIy h) : base(h, null, c)
    {
        rows = e;
        this.r(this.BuildStatement(e, c, b, f, h));
    }

    /// <summary>
    /// Embedded double quotes are doubled, e.g. schema a"b and table t give "a""b"."t"; a schema
    /// that hP.ul rejects leaves off the prefix.
    /// </summary>
    private string BuildStatement (Ady<Ady<object>> data, string suffix, AmA statement, Ams<Amr> columns, QIy connection)
    {
        AsZ  table = statement.Xy();
        Feh name = new Feh();

        if (!hP.ul(table.m()))
        {
            name.fs('"').fs(table.m().Replace("\"", "\"\"")).fs("\".");
        }

        name.fs('"').fs(table.C().Replace("\"", "\"\"")).fs('"');

        string tableName = name.ToString();
        string sql = this.kL(data, suffix, tableName, columns, connection).ToString();

        return sql;
    }

    protected internal override Qsl gX (QsK b, bool c)
    {
        Qsl command = new QsI(QsK.dfd, c, this.H(), this.Q(), this, "");

        return command;
    }

    public abstract int tf (int b);

    public virtual int Dw ()
    {
        int count = rows.Ni();

        return count;
    }

    protected internal abstract Feh kL (Ady<Ady<object>> b, string c, string e, Ams<Amr> f, QIy h);
    private Ady<Ady<object>> rows;
}
}

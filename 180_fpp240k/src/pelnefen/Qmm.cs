/*
 * Builds a COPY ... FROM statement that loads rows from a CSV file in S3. Rows go into a
 * size-limited CSV buffer, the statement names the file location, region and access keys, and the
 * file is uploaded while the statement is built. Building runs inside the QmI constructor, so
 * constructing this object already uploads the file.
 */
using System;
using System.Text;

namespace pelnefen
{
internal sealed class Qmm : Qmh
{
    protected internal Qmm (AmA b, string c, Ady<Ady<object>> e, QIy f) : base(b, c, e, f)
    {
    }

    private string StripQuotes (string text)
    {
        text = text.Replace("\"", "");
        string result = text;

        return result;
    }

    private static string EscapeLiteral (string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected internal override string DM ()
    {
        string keyword = "COPY ";

        return keyword;
    }

    protected internal override string Dg ()
    {
        string keyword = " FROM ";

        return keyword;
    }

    protected internal override Feh kL (Ady<Ady<object>> b, string c, string e, Ams<Amr> f, QIy h)
    {
        Feh sql = base.kL(b, c, e, f, h);
        FsV content = this.BuildCsv(b, h);
        // The table name with its double quotes removed, plus the suffix, e.g. "public"."t" with
        // suffix _1 gives public.t_1.
        string fileName = this.StripQuotes(e) + c;
        PZ settings = h.cL();
        string bucket = h.cp();
        string folder = h.cO();

        // Each value sits inside single quotes, with embedded quotes doubled by EscapeLiteral.
        sql.fs("'").fs("s3://").fs(EscapeLiteral(bucket)).fs("/");
        if (!hP.ul(folder))
        {
            sql.fs(EscapeLiteral(folder)).fs("/");
        }

        sql.fs(EscapeLiteral(fileName)).fs("' ");

        string region = settings.Ow("AWSRegion");

        if (!hP.ul(region))
        {
            sql.fs("REGION '").fs(EscapeLiteral(region)).fs("' ");
        }

        sql.fs("access_key_id '").fs(EscapeLiteral(settings.Ow("AWSAccessKey"))).fs("' ");
        sql.fs("secret_access_key '").fs(EscapeLiteral(settings.Ow("AWSSecretKey"))).fs("' ");
        sql.fs(" FORMAT CSV QUOTE '''' DELIMITER ',' DATEFORMAT AS 'auto'");

        QIZ uploader = (QIZ)QIV.F.d((QIV.Vx)QIV.F.deB);

        uploader = uploader.q();
        uploader.B(h);
        uploader.S(fileName, content);
        uploader.m();

        Feh result = sql;

        return result;
    }

    /// <summary>
    /// Takes rows from the front of the collection until none remain or a row pushes the buffer
    /// past the current limit. That row is cut back off and stays in the collection for later, and
    /// only accepted rows are counted through l. The text is encoded with the connection's
    /// encoding.
    /// </summary>
    private FsV BuildCsv (Ady<Ady<object>> rows, QIy connection)
    {
        Feh buffer = new Feh();
        int  limit = connection.hb();
        int  rowIndex = 0;
        Qmd  sizer = new Qmd(limit, connection.DL());

        while(rows.Ni() > 0)
        {
            int previousLength = buffer.H();

            limit = sizer.C(buffer, rowIndex++);

            Ady<object> row = rows.Mz(0);

            QdQ.r(connection, buffer, row);
            buffer.fs(lineSeparator);

            // A first row larger than the limit is still written, so the file is never empty.
            if (buffer.H() > limit && previousLength > 0)
            {
                buffer.G(previousLength);
                break;
            }

            this.l();
            rows.RemoveAt(0);
        }

        string  text = buffer.ToString();

        FsV  content = new FeP(Encoding.GetEncoding(connection.DL()).GetBytes(text));

        return content;
    }

    protected internal override Qsl gX (QsK b, bool c)
    {
        Qsl  command = base.gX(b, c);

        return command;
    }

    private static char lineSeparator = '\n';
}
}

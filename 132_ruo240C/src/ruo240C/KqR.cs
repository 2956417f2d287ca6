/*
 * Parses a DECLARE statement into a variable name (I) and a type name (u), and for a TABLE type
 * also reads a column list into dll. Cloning copies the name and the type, and visitors are not
 * called into it.
 */
namespace ruo240C;

internal class KqR : vdW
{
    public string I;

    public string u;

    public vsl<vsa> dll;

    public KqR(JO dialect)
        : base(dialect)
    {
    }

    public KqR(GHv parser, JO dialect)
        : base(dialect)
    {
        parser.O("DECLARE");
        GHH token = parser.j();
        string name = token.H;
        if (name.StartsWith("@"))
        {
            I = name;
            token = parser.j();
            if (token.C("as"))
            {
                token = parser.j();
            }
            u = token.H;
            if (u == null || u.Length <= 0)
            {
                parser.y("Expected valid data type.");
            }
        }
        else
        {
            parser.y("Expected variable name.");
        }
        // Case-insensitive: a TABLE type written in any case triggers the column list parse.
        if (u.Equals("TABLE", System.StringComparison.OrdinalIgnoreCase))
        {
            dll = new vsl<vsa>();
            GvJ.n(parser, dll, dialect);
        }
    }

    public override object Nl()
    {
        KqR copy = new KqR(null);
        copy.MX(this);
        object result = copy;
        return result;
    }

    protected override void MX(vdW source)
    {
        base.MX(source);
        KqR other = (KqR)source;
        I = other.I;
        u = other.u;
    }

    public override void RQ(vPJ visitor)
    {
    }
}

/*
 * Rewrites a parsed statement tree so that each parameter reference is replaced by the value of a
 * parameter with a matching name. Other nodes go to the base class's traversal.
 */
namespace frp220H
{
    internal sealed class CxN : Ml
    {
        private Cbf connection;
        private TUw parameters;

        public CxN(Cbf c, TUw d)
        {
            connection = c;
            this.parameters = d;
        }

        protected override TbH ee(TbH c)
        {

            if (THO.I(c))
            {
                TbH z;

                TOa check = (TOa)c;
                var name = check.x();
                // A leading "@" is dropped before names are compared.
                if (name != null && name.StartsWith("@"))
                {
                    name = name.Substring(1);
                }

                TbO<TUb> entries = this.parameters.t();
                try
                {
                    while (entries.MoveNext())
                    {
                        TUb x = entries.Current;
                        // The first parameter whose name kN.lF matches wins.
                        if (kN.lF(x.V(), name))
                        {
                            object p = x.p();

                            // When Cbf.y holds for a value, the connection formats it as text with
                            // single quotes doubled and emits it as a string literal. Other values
                            // become a typed TOH node built from the parameter's k().
                            if (Cbf.y(p))
                            {
                                string f = connection.f(p, null);
                                f = f.Replace("'", "''");
                                z = new TOa(TOE.StringLiteral, f);
                            }
                            else
                            {
                                z = new TOa(new TOH(x.k(), p, null));
                            }
                            return z;
                        }
                    }
                }
                finally
                {
                    if (entries != null)
                    {
                        ((System.IDisposable)entries).Dispose();
                    }
                }

                // A reference with no matching parameter stays unchanged.
                return c;
            }
            return base.ee(c);
        }

    }
}

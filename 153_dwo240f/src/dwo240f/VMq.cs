/*
 * Exec sends the query to VMW when settings.a is set, and only Select statements are accepted
 * there; any other kind throws. Otherwise it calls the MELMETRO.CSVPROVIDEROPS operation named by
 * X's Operation attribute.
 */
using MelmeTro;

namespace dwo240f
{
    class VMq : VMJ, RSBOperation
    {
        public void Exec(RSBContext context)
        {
            o(context);
            VNE settings = VNE.i(context, X, dto.BL());

            if (settings.a)
            {
                bool isSelect = (dtp.U() == Dsf.Select);

                if (!isSelect)
                {
                    throw VNJ.b("500", "Invalid Query type with AggregateFile mode, only SELECT queries are supported.");
                }

                context.Call(new VMW(), X);
            }
            else
            {
                context.Call("MELMETRO.CSVPROVIDEROPS." + X.GetAttr("Operation"), X);
            }
        }

        public string Info()
        {
            string info = null;
            return info;
        }
    }
}

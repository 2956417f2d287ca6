/*
 * xy first asks ll.Sl whether the context applies and returns if not. It then runs HiA.b and HiH.U
 * only when the connection has neither a Views nor a Tables setting. dt always returns an empty
 * string.
 */
namespace rys220G
{
    class HiR : Hex, sv
    {
        public string dt()
        {
            string text = "";
            return text;
        }

        public void xy(Pyl context)
        {
            ve connection;
            bool flag = ll.Sl(context);
            if (!flag)
            {
                return;
            }
            connection = (ve)context.Rl("connection");
            flag = !As.Uz(connection.nW("Views")) || !As.Uz(connection.nW("Tables"));
            if (!flag)
            {
                new HiA().b(context);
                new HiH().U(context);
            }
        }
    }
}

/*
 * A handler step that first calls B(context). It then passes the context's "constraintType" and
 * "operationName" values to L on the "connection" object. For an "AddDocument" operation it also
 * registers a new Sdo together with S through context.PQ.
 */
namespace ehp200V
{
    internal class SlS : Sda, Bx
    {
        public void rn(gMn context)
        {
            B(context);
            string operationName = context.Wu("operationName");
            bx connection = (bx)context.Hn("connection");
            connection.L(context.Wu("constraintType"), operationName);
            bool isAddDocument = dZ.Ik(operationName, "AddDocument");
            if (isAddDocument)
            {
                context.PQ((Bx)(new Sdo()), S);
            }
        }

        public string rl()
        {
            string result = null;
            return result;
        }
    }
}

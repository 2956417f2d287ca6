/*
 * Describes an operation with a required connectionid input, then passes the value read for that
 * input to sQO.J.
 */
using System.Web;

namespace ck150m
{
    internal class sQB : IM
    {
        public string vt()
        {
            string msgInfo = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";

            return msgInfo;
        }

        public void YG(stK stkVar)
        {
            sQO.J(stkVar.Fk("connectionid"));
        }
    }
}

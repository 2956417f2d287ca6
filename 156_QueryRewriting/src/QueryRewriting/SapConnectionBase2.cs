/*
 * Adds Classic client support to SapConnectionBase and serves as the IIdocHandler and IRfcSession
 * callback target, with OnFinished as the only callback that acts.
 */
using System;

namespace QueryRewriting
{
    internal class SapConnectionBase2 : SapConnectionBase, IIdocHandler, IRfcSession
    {
        /// <summary>
        /// Opens a Classic client with this object as owner and keeps it in connection2 for
        /// OnFinished.
        /// </summary>
        public  IdocReader Connect2(RequestContext context)
        {
                connection2 = (IdocReader)OpenClient(context, ClientKind.Classic, this);
                return (connection2);
        }
        public void OnStatus(String segment, String value)
        {
        }
        public void OnMessage(String text)
        {
        }
        public void OnWarning(String segment, String value)
        {
        }
        /// <summary>
        /// Reads the reader's control fields through its IdocSender view and passes the N() value
        /// to SetIdocType; until Connect2 has run it does nothing.
        /// </summary>
        public void OnFinished(String text)
        {
            if (connection2 != null)
            {
                String idocType = ((IdocSender)connection2).GetControlFields().N();
                connection2.SetIdocType(idocType, null);
            }
        }
        public void OnClosed()
        {
        }
        protected internal IdocReader connection2 = null;
    }
}

/*
 * Handles the close-connection action: every "connectionguid" value in the context is looked up in
 * the dmn member inherited through InfoSections, and each one found is cast to ConnectionEntry and
 * passed with its GUID to L. GetDescription documents the repeatable connectionguid# input.
 */
using System;
using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class CloseConnection : InfoSections, IRequestProcessor
    {
        private static string actionName = "closeconnection";

        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {
            INT_SYSInt32 ct = output.Tx("connectionguid");
            // The loop runs from 0 up to the value Tx returns for "connectionguid", reading one
            // GUID per index with sz; when that value is 0 nothing is closed, and a GUID that dmn
            // does not contain is skipped without error.
            for (INT_SYSInt32 index = 0; index < ct; index++)
            {
                INT_SYSString guid = output.sz("connectionguid", index);
                if (dmn.ContainsKey(guid))
                {
                    ConnectionEntry request = (ConnectionEntry)dmn.N(guid);
                    L(output, request, guid);
                }
            }


        }

        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                        desc='Closes all specified connections in QuickBooks.'>");
            info.MP(InfoSections.I);
            info.MP("<input name='connectionguid#'    desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}

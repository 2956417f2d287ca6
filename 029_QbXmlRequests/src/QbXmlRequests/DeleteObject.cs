/*
 * Handles a generic delete whose target is named by the caller rather than fixed by the class.
 * Handle first passes the context to Mn, then prepares an ObjectDeleter from member g with ay; if
 * Mv reports true for it, Handle stops there. Otherwise it requires an id, hands it to X, runs gs,
 * calls k, and finishes with h and a success message. GetDescription documents objectname,
 * objecttype, id and rawxml.
 */
using System;
using System.Collections.Generic;


using INT_SYSInt32 = System.Int32;
using INT_SYSString = System.String;

namespace QbXmlRequests
{
    internal class DeleteObject : DeleteObjectBase, IRequestProcessor
    {
        #region cliente
        #region IRequestProcessor Members

        public void Handle(RequestContext output)
        {
            // Mn runs before anything else, and g is read on the following lines, so this order
            // has to stay.
            Mn(output);
            ObjectDeleter request = new ObjectDeleter();
            ay(g, request);
            // When Mv returns true, Handle returns before the id is read, so no id is required on
            // that path.
            if (Mv(request))
            {
                return;
            }

            INT_SYSString id = output.TF("id");
            // A null or empty id is rejected with a fixed "500" message that fills no {0} slot; no
            // catch wraps it here.
            if (id == null || id.Equals(""))
            {
                throw ErrorFactory.b("500", "The id must be specified.", new object[] { });
            }
            request.X(id);
            gs(g, request);
            request.k();
            // Unlike the typed delete handlers, nothing is passed to output.EJ; the final report
            // goes through h with the literal message and false.
            h("Object deleted successfully.", request, false);




        }

        public string GetDescription()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info                         desc='Generic delete, applicable to all objects in your Quickbooks account.'>");
            info.MP(InfoSections.I);
            // The markup says objecttype accepts List or Txn with List as the default.
            info.MP(
            "<rsb:input name=objectname    desc='The name of the object being added. It must be exactly as found in the QuickBooks SDK" +
            " documentation. For instance: Customer, ItemService etc.'/>" +
            "<rsb:input name=objecttype    desc='The type of the object being added. List for list items, or Txn for transaction items. Note " +
            "that the name of the object's Id property determines the object type: List items have a ListID property, and transaction items " +
            "have a TxnID property.' Values='List, Txn' def='List'/>"
            );


            info.MP(
            "<rsb:input name=id                desc='The id of the object to delete.'/>"
            );
            info.MP(
            "<rsb:input name=rawxml            desc='The raw xml to send to Quickbooks processor. If the rawxml is set, the other " +
            "properties will be ignored and the output will be the unparsed response xml. ' />"


            );

            info.MP("</rsb:info>");
            string request = info.ToString();
            return request;
        }


        #endregion IRequestProcessor Members
        #endregion
    }
}

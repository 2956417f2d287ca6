/*
 * Closes kept-alive connections by passing the request's "connectionid" value to
 * ConnectionRegistry.SetRemoveConnectionId; no records are returned.
 */
using System;

namespace App.Connector.Data
{
    class ConnectionCloseOperation : OperationBase
    {
        public String GetOperationInfo()
        {
            String returnVal = "<rsb:info desc='Close the alive http connections.'>" +
                "<input name='connectionid' desc='The connection id.' required='true' />" +
                "</rsb:info>";

            return returnVal;
        }

        public void ExecuteClose(RequestContext OMObj)
        {
            ConnectionRegistry.SetRemoveConnectionId(OMObj.GetFromRequest("connectionid"));
        }
    }
}

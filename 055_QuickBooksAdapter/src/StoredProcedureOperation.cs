/*
 * Runs a service operation named by the context's operationname. The name is passed to
 * Connection.m, and qbSearchEntities also gets parseXML "false" and pagesize "0". Request then
 * goes to context.yV with no row sink, so nothing here reads Records afterward.
 */
#region

using System;

#endregion

namespace QuickBooksAdapter
{
    internal class StoredProcedureOperation : QbRequestBase2, IRequestHandler
    {
        // Methods
        public void Process(RequestContext context)
        {
            this.Initialize(context);
            this.ApplyQbXmlVersion(context);
            this.ExecuteProcedure(context);
        }

        public void ExecuteProcedure(RequestContext context)
        {
            var text = context.DZ("operationname");
            Connection.m(FUG.c, text);
            if (text.Equals("qbSearchEntities"))
            {
                Request.QT("parseXML", "false");
                Request.QT("pagesize", "0");
            }
            Records.Clear();
            context.yV(QbRequestBase2.Services.q(text), Request);
        }

        public string GetName()
        {
            var text = "";
            return text;
        }
    }
}

/*
 * Checks the connection. Process runs base.Initialize and applies the qbXML version, then calls
 * this class's own Initialize, which hands Request to a new ConnectionTester through context.yV.
 */
#region

using Microsoft.VisualBasic.CompilerServices;

#endregion

namespace QuickBooksAdapter
{
    internal class TestConnectionOperation : QbRequestBase2, IRequestHandler
    {
        // Methods
        public void Process(RequestContext context)
        {
            base.Initialize(context);
            this.ApplyQbXmlVersion(context);
            this.Initialize(context);
        }

        public void Initialize(RequestContext context)
        {
            context.yV(new ConnectionTester(), Request);
        }

        public string GetName()
        {
            var text = "";
            return text;
        }
    }
}

/*
 * Checks whether the configured service gives a usable answer. Execute calls base.c, then
 * VerifyConnection sends an EntitySetListCommand through context.JC with cjq and this instance,
 * requires I.Or() to be non-zero, and then VerifyTables inspects each collected item's prefixed
 * children. BuildResult appends each row's u() to I, the same list the checks read. Failure is
 * reported by throwing the result of ErrorFactory.V, not by a return value.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace cos160P {
    class TestConnectionBase : OdataCommandBase, ICommandHandler, IInfoProvider {
        public void Execute(RequestContext context) {
            base.c(context);
            this.VerifyConnection(context);
        }

        public void VerifyConnection(RequestContext context) {
            context.JC(new EntitySetListCommand(), this.cjq, this);
            // If I.Or() still returns 0 after the call, the response is treated as unrecognized
            // and no table check runs.
            if (this.I.Or() == 0) {
                throw ErrorFactory.V("Test Connection", "Unrecognized response from the server.", new object[0]);
            }
            this.VerifyTables(context);
        }

        public void VerifyTables(RequestContext context) {
            for (int i = 0; i < this.I.Or(); i++) {
                ColumnCopier column = (ColumnCopier) this.I.A(i);
                // With a prefix value p, this selects the children matching p:* and then looks for
                // p:href among them.
                ObjectList children = column.b(context.Og("prefix") + ":*");
                // The test inside does not depend on j, so it gives the same result on every pass.
                // An item with no children passes, while an item that has children but no p:href
                // throws on the first pass.
                for (int j = 0; j < children.Or(); j++) {
                    if (!children.Contains(context.Og("prefix") + ":href")) {
                        throw ErrorFactory.V("Test Connection", "The server did not return any tables.", new object[0]);
                    }
                }
            }
        }

        public string GetDescription() {
            TextBuilder builder = new TextBuilder();
            builder.UC("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
            builder.UC("<input name='*'               desc='All inputs are available.' />");
            builder.UC("<output name='success'        desc='Whether the test was successful or not.' />");
            builder.UC("</rsb:info>");
            string info = builder.ToString();
            return info;
        }

        /// <summary>
        /// The cast throws InvalidCastException when row is not a ColumnProxy.
        /// </summary>
        public void BuildResult(HOT row) {
            ColumnCopier column = ((ColumnProxy)row).u();
            this.I.Add(column);
        }
    }
}

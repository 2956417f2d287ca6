/*
 * Test-connection command. Both members hide, rather than override, those of TestConnectionBase
 * and repeat their bodies.
 */
using System.Net.Security;

namespace cos160P {
    class TestConnectionOperation : TestConnectionBase, ICommandHandler {
        /// <summary>
        /// Because this class lists ICommandHandler again, calls through that interface reach this
        /// method instead of the base one.
        /// </summary>
        public new void Execute(RequestContext context) {
            base.c(context);
            this.VerifyConnection(context);
        }

        /// <summary>
        /// IInfoProvider is not listed again, so calls through that interface still reach the base
        /// version, which returns the same text.
        /// </summary>
        public string GetDescription() {
            TextBuilder builder = new TextBuilder();
            builder.UC("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
            builder.UC("<input name='*'               desc='All inputs are available.' />");
            builder.UC("<output name='success'        desc='Whether the test was successful or not.' />");
            builder.UC("</rsb:info>");
            string info = builder.ToString();
            return info;
        }
   }
}

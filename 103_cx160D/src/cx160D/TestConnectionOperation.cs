/*
 * Test request. After Initialize it sets a GET to a fixed Graph beta contacts URL, not built from
 * the Url property, and sends requestProps through a.uH with a new Fbr.
 */
using evdefen.util;

using evdefen.tds;

using evdefen.tdsutil;

namespace cx160D
{
    class TestConnectionOperation : GraphOperationBase,
        cr
    {
        public void vs(Fia a)
        {
            Initialize(a);
            requestProps.SetAttr("requesttype", "GET");
            requestProps.SetAttr("url", "https://graph.microsoft.com/beta/contacts");

            a.uH(new Fbr(), requestProps);
        }

        /// <summary>
        /// Descriptor with wildcard input and output entries.
        /// </summary>
        public string iY()
        {
            FDx info = new FDx();

            info.jO("<rsb:info                     desc='Executes a request against Office365.'>");
            info.jO("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            info.jO("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            info.jO("</rsb:info>");

            return info.ToString();
        }
    }
}

/*
 * Root connector built on Caf's parameterless constructor, so the connector node is held in
 * connectorElement rather than in Caf's own element. Its constructor turns attributes into
 * metadata entries in u and a default language in bwb. jU collects nested scripts into q and hands
 * them that language, and jO always throws because only the nested operations run.
 */
namespace dlo150p
{
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Web;
    internal sealed class Cao : Caf, Cot, CaP
    {
        private Cxe connectorElement;
        public CyB u = new CyB();

        public Cao(Cxe node)
        {
            this.connectorElement = node;
            if (this.connectorElement.t() != null)
            {
                // Construction fails whenever connectorElement.t() returns a node.
                throw new Cad("rsb:connector", "rsb:connector should be the root CXMLElement.", this.connectorElement);
            }

            ListEnumerator attributes = this.connectorElement.cpf.L();
            while (attributes.jW())
            {
                Cxh attribute = (Cxh) attributes.ji();
                string name = attribute.r();
                string value = attribute.X();
                // Names are matched exactly or by prefix, so "desc" and "description" both fill
                // the description entry. A language attribute only sets bwb, and any other name
                // fails construction.
                if (Cuo.S(name, "version"))
                {
                    this.u.r("version", value);
                }
                else if (name.StartsWith("lang"))
                {
                    this.bwb = value;
                }
                else if (name.Equals("company"))
                {
                    this.u.r("company", value);
                }
                else if (name.StartsWith("copy"))
                {
                    this.u.r("copyright", value);
                }
                else if (name.StartsWith("trade"))
                {
                    this.u.r("trademark", value);
                }
                else if (name.Equals("title"))
                {
                    this.u.r("title", value);
                }
                else if (name.StartsWith("key"))
                {
                    this.u.r("keywords", value);
                }
                else if (name.StartsWith("desc"))
                {
                    this.u.r("description", value);
                }
                else if (name.Equals("url"))
                {
                    this.u.r("url", value);
                }
                else
                {
                    throw new Cad("rsb:connector", "Unknown attribute \"" + name + "\".", this.connectorElement);
                }
            }
        }

        public override void jO(ChJ context)
        {
            throw new CodedException("rsb:script_connector", "MelmeTro connectors cannot be executed by themselves, execute the operation inside.");
        }

        public override void jU(Cxe node)
        {
            // Only Caf children are recorded; other nodes are ignored and, unlike Caf.jU, nothing
            // is removed from the element. Each child already holds the language from its own
            // attributes, and the connector's bwb overwrites it when set.
            if (node.N is Caf)
            {
                Caf script = (Caf) node.N;
                this.q.m(script);
                if (this.bwb != null)
                {
                    script.bwb = this.bwb;
                }
            }
        }
    }
}

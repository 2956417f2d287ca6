/*
 * Writes an OData service document as AtomPub XML and supplies the flow that NoL reuses.
 * BeginOutput runs once, sets fxn, derives ServiceRoot from the response settings and writes the
 * service start. mV adds a collection element for each entity set and, from Nom.h upward, a
 * singleton element. FF makes sure the start exists before writing the end, so even an empty
 * document is complete. FJ picks the content type from odata:format or the Accept header.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Design;
using System.Web;

using System.Security;
using System.Security.Cryptography;

namespace sx220t
{
    /// <summary>
    ///  Implements output schema for getting ODATA service index
    /// </summary>
    internal class Nor : Nom
    {
        public override void FF(utw i)
        {
            // When no entry ever arrived, the start is written here so the end tags have something
            // to close.
            bool emptyoutput = fxn;
            if (!emptyoutput) BeginOutput(i);
            WriteServiceEnd();
            this.FZ(i);
        }

        public override void mV(utw i, NZZ cfg)
        {
            bool emptyoutput = fxn;
            if (!emptyoutput) BeginOutput(i);
            // Kinds are compared after ToLower, so "EntitySet" matches. A singleton needs fxl >=
            // Nom.h, which is the same level at which WriteServiceStart declares the metadata
            // prefix.
            if (cfg != null && !tQr.ai(cfg.Y("odata:kind")) && !tQr.ai(cfg.Y("odata:name"))
            &&  cfg.Y("odata:kind").ToLower().Equals("entityset"))
            {
                WriteCollection(cfg.Y("odata:name"));                
            }
            else if (cfg != null && !tQr.ai(cfg.Y("odata:kind")) && !tQr.ai(cfg.Y("odata:name"))
            && cfg.Y("odata:kind").ToLower().Equals("singleton")  && fxl >= Nom.h)
            {
                WriteCollection("metadata:singleton", cfg.Y("odata:name"));
            }
            this.FZ(i);
        }

        protected internal virtual void WriteServiceStart(String id)
        {
            fxm.Jg("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
	
            fxm.Jg("<service xml:base=\"");
            // The id defaults to "Default" and is used only as the workspace title, while xml:base
            // is always ServiceRoot.
            if (id == null) id = "Default";
            fxm.Jg(ServiceRoot);
            fxm.Jg("\" ");

            fxm.Jg("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            fxm.Jg("xmlns:app=\"http://www.w3.org/2007/app\" ");
            if (fxl >= Nom.h)
            {
                fxm.Jg("xmlns:metadata=\"").Jg("http://docs.oasis-open.org/odata/ns/metadata").Jg("\" ");
                fxm.Jg("metadata:context=\"$metadata\" ");
            }
            fxm.Jg("xmlns=\"http://www.w3.org/2007/app\">\r\n");
            fxm.Jg(Nom.c + "<workspace>\r\n");
            fxm.Jg(Nom.fxg + "<atom:title>" + id + "</atom:title>\r\n");
        }

        protected internal virtual void WriteCollection(String tbl) { WriteCollection("collection", tbl); }

        /// <summary>
        /// The href and the title both carry tbl after it passes through NJI.M. The element name is
        /// type.
        /// </summary>
        protected internal virtual void WriteCollection(String type, String tbl)
        {
            fxm.Jg(Nom.fxg + "<" + type + " href=\"");
            fxm.Jg(NJI.M(tbl));
            fxm.Jg("\">\r\n");
            fxm.Jg(Nom.fxh + "<atom:title>");
            fxm.Jg(NJI.M(tbl));
            fxm.Jg("</atom:title>\r\n");
            fxm.Jg(Nom.fxg + "</" + type + ">\r\n");
        }

        protected internal virtual void WriteServiceEnd()
        {
            fxm.Jg(Nom.c + "</workspace>\r\n</service>\r\n");
        }

        protected internal void BeginOutput(utw i)
        {
            // Setting fxn first means later mV and FF calls do not start the document again.
            fxn = true;
            NZZ respcfg = i.b();
            ServiceRoot = respcfg.Y("rss:link");
            if (respcfg != null && respcfg.Y("odata:link") != null)
            {
                ServiceRoot = respcfg.Y("odata:link");
                if (ServiceRoot == null) ServiceRoot = "";
                int dotrsc = ServiceRoot.IndexOf(".rsc");
                if (dotrsc > -1)
                    ServiceRoot = uuc.D(ServiceRoot, 0, dotrsc + 4) + "/";
                String suffix = uaD.W(uNy.W());
                if (!tQr.ai(suffix)) ServiceRoot += "@" + suffix + "/";
            }
            WriteServiceStart(this.g);
            this.FZ(i);
        }
        
        /// <summary>
        /// An explicit odata:format containing xml or application/atom+xml gives application/xml.
        /// Without a format, an Accept header containing application/xml or application/atom+xml
        /// does the same. Every other case gives application/atomsvc+xml. NoL overrides this to
        /// return JSON.
        /// </summary>
        protected internal override String FJ(utw i)
        {
            NZZ cfg = i.b();
            String format = cfg.Y("odata:format");
            String contentType;
            if (NJI.i(format))
            {
                String accept = i.o("").Y("Accept");
                if (!NJI.i(accept))
                {
                    if (accept.IndexOf("application/xml") > -1 || accept.IndexOf("application/atom+xml") > -1)
                    {
                        contentType = "application/xml;charset=utf-8";
                    }
                    else
                    {
                        contentType = "application/atomsvc+xml;charset=utf-8";
                    }
                }
                else
                {
                    contentType = "application/atomsvc+xml;charset=utf-8";
                }
            }
            else
            {
                if (uuc.t(format, "xml") || uuc.t(format, "application/atom+xml"))
                {
                    contentType = "application/xml;charset=utf-8";
                }
                else
                {
                    contentType = "application/atomsvc+xml;charset=utf-8";
                }
            }
            return contentType;
        }

        /// <summary>
        /// ServiceRoot stays empty until BeginOutput sets it, so any start written without
        /// BeginOutput has an empty xml:base.
        /// </summary>
        protected internal string ServiceRoot = "";
        public Nor()
        {
        }
    }
}

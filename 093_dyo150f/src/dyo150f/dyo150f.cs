using System;
using System.Security.Permissions;
using System.Data.Common;
using System.Runtime.ConstrainedExecution;
using System.Web;
using System.Security.Policy;
using System.Data.SqlTypes;
#if WEB
using System.Web.Security;
#endif

namespace dyo150f
{
    using dyo150f;
    
    internal class SKY : SKM, SKw
    {
        private bool headerWritten = false;
        protected internal Suv F = new Suv();
        public Srb I = null;

        public SKY()
        {
        }

        public void qd(SiM request)
        {
            bool written = headerWritten;
            if(!written)
            {
                WriteHeader(request);
            }
            aW();
            Flush(request);
        }
        public void Ja(SiM request, Srj error)
        {
            SPr item = null;
            string message = "";
            message += error.S();
            bool enabled;
            SiK logger;
            bool skip = headerWritten;
            if(!skip)
            {
                enabled = false;
                logger = SML.H();
                skip = logger == null || !enabled;
                if(!skip)
                {
                    try
                    {
                        logger.a().p(501, message);
                    }
                    catch(Exception )
                    {
                    }
                }
                skip = request == null || item != null;
                if(!skip)
                {
                    item = request.o();
                }
                skip = item == null;
                if(!skip)
                {
                    item.JZ("rss:title", "Error code: " + error.S());
                    item.JZ("rss:description", "Error : " + error.S());
                }
                WriteHeader(request);
                headerWritten = true;
            }
            F.Nt("<rsb:ecode>" + Stg.w(error.P()) + "</rsb:ecode>");
            F.Nt("<rsb:emessage>" + Stg.w(message) + "</rsb:emessage>");
            Flush(request);
        }
        public void qU(SiM request)
        {
            bool missing = request.j("") == null;
            if(!missing)
            {
                request.j("").JZ("Content-Type", am());
                request.j("").JZ("DataServiceVersion", aZ() + ";");
            }
        }
        public void Jh(SiM request, SPr item)
        {
            bool found;
            string name, prefix;
            SbO names;
            int index, colon;
            bool skip = headerWritten;
            if(!skip)
            {
                WriteHeader(request);
            }
            found = false;
            name = "";
            prefix = "";
            skip = item == null;
            if(!skip)
            {
                names = item.JW(null, false);
                for(index = 0; index < names.w(); index++)
                {
                    name = (string)names.E(index);
                    colon = name.IndexOf(':');
                    skip = colon == -1;
                    if(!skip)
                    {
                        prefix = Sun.n(name, 0, colon);
                        name = Sun.E(name, colon + 1);
                    }
                    if(Sun.R(name, "title"))
                    {
                        found = true;
                        break;
                    }
                }
                if(found)
                {
                    qy(item.R(prefix + ":" + name));
                }
            }
            Flush(request);
        }
        protected internal virtual void JL(string title, string baseUrl)
        {
            F.Nt("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
            F.Nt("<service xml:base=\"");
            bool hasTitle = !(title == null);
            if(!hasTitle)
            {
                title = "Default";
            }
            F.Nt(baseUrl);
            F.Nt("\" ");
            F.Nt("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            F.Nt("xmlns:app=\"http://www.w3.org/2007/app\" ");
            F.Nt("xmlns=\"http://www.w3.org/2007/app\">\r\n");
            F.Nt(indent1 + "<workspace>\r\n");
            F.Nt(indent2 + "<atom:title>" + title + "</atom:title>\r\n");
        }
        protected internal virtual void qy(string collection)
        {
            F.Nt(indent2 + "<collection href=\"");
            F.Nt(Stg.w(collection));
            F.Nt("\">\r\n");
            F.Nt(indent3 + "<atom:title>");
            F.Nt(Stg.w(collection));
            F.Nt("</atom:title>\r\n");
            F.Nt(indent2 + "</collection>\r\n");
        }
        protected internal virtual void aW()
        {
            F.Nt(indent1 + "</workspace>\r\n</service>\r\n");
        }
        protected internal virtual string am()
        {
            string contentType = "application/xml;charset=utf-8";
            return contentType;
        }
        protected internal virtual string aZ()
        {
            string version = "1.0";
            return version;
        }
        private static string indent1 = "  ";
        private static string indent2 = indent1 + indent1;
        private static string indent3 = indent2 + indent1;
        private static string indent4 = indent3 + indent1;
        private static string indent5 = indent4 + indent1;
        private void Flush(SiM request)
        {
            try
            {
                byte[] data = null;
                Srb output = I;
                data = SFF.w(F.ToString());
                bool skip = output != null || request.bof == null;
                if(!skip)
                {
                    output = request.bof;
                }
                skip = output == null;
                if(!skip)
                {
                    output.qW(data);
                    output.qh();
                }
                F = new Suv();
            }
            catch(Exception ex)
            {
                throw new Srj("rsb:atom_repsonse", "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + SFD.o(ex));
            }
        }
        private void WriteHeader(SiM request)
        {
            headerWritten = true;
            SPr item = request.o();
            string title = item.R("title");
            string link = item.R("rss:link");
            int position;
            bool skip = item == null || item.R("odata:title") == null;
            if(!skip)
            {
                title = item.R("odata:title");
            }
            skip = item == null || item.R("odata:link") == null;
            if(!skip)
            {
                link = item.R("odata:link");
                skip = !(link == null);
                if(!skip)
                {
                    link = "";
                }
                position = link.IndexOf(".rsc");
                skip = position <= -1;
                if(!skip)
                {
                    link = Sun.n(link, 0, position + 4) + "/";
                }
            }
            JL(title, link);
            Flush(request);
        }
    }
    
    internal sealed class SKZ : SKY
    {
        public SKZ()
        {
            entryCount = 0;
        }
        protected internal override void JL(string title, string baseUrl)
        {
            F.Nt("{\r\n");
            F.Nt("\"d\" : {\r\n");
            F.Nt("\"EntitySets\" : [\r\n");
        }
        protected internal override void qy(string collection)
        {
            bool skip = collection == null;
            if(!skip)
            {
                skip = entryCount <= 0;
                if(!skip)
                {
                    F.Nt(", ");
                }
                F.Nt("\"").Nt(SrS.T(collection)).Nt("\"");
                entryCount++;
            }
        }
        protected internal override void aW()
        {
            F.Nt("\r\n]");
            F.Nt("\r\n}");
            F.Nt("\r\n}");
        }
        protected internal override string am()
        {
            string contentType = "application/json;charset=utf-8";
            return contentType;
        }
        protected internal override string aZ()
        {
            string version = "2.0";
            return version;
        }
        private int entryCount;
    }
}

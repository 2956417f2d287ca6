/*
 * Parses an OData service document, in Atom XML or in JSON, and emits one row per listed
 * collection with its href, name and kind. d picks a parser by content type and registers this
 * object as its callback. The element and text callbacks then track a slash-separated path, gather
 * text into L and build WorkspaceItem entries in O. Callbacks never throw: an exception is kept in
 * error, later work is skipped, and d rethrows it as an MfP. Items are sorted by name before being
 * written to j.
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal class Mot : MoK, Sc, Sw
    {
#region Fields
        /// <summary>
        /// Output context given to the constructor; SetOutput and PushOutput write to it.
        /// </summary>
        internal Mfw j;
        /// <summary>
        /// Current position such as "/service/workspace/collection", lowercased only when compared.
        /// Start callbacks append a name and end callbacks remove the last one.
        /// </summary>
        String path = "";
        /// <summary>
        /// First failure from any callback. Once it is set, path and text updates stop, and d
        /// rethrows it.
        /// </summary>
        Exception error = null;
        internal MxU O = new MxU();
        /// <summary>
        /// Text gathered since the last end callback; every end callback clears it.
        /// </summary>
        internal String L = "";
        internal Sl A = new Sl();
        internal Sv h = new Sv();
#endregion

#region Public Methods
        public Mot(Mfw output)
        {
            this.j = output;
        }

        /// <summary>
        /// A missing content type, or one without "json", selects the XML parser A; any other
        /// selects the JSON parser h. The error check runs twice, after parsing and again after
        /// output, because SetOutput and PushOutput also catch into error. An MfP is rethrown as it
        /// is, and any other exception is wrapped in an MfP with "xml".
        /// </summary>
        public void d(string content, string contentType)
        {
            if ((MUP.Ak(contentType) || !contentType.ToLower().Contains("json")))
            {
                this.cke = "ATOM";
            }
            else
            {
                this.cke = "JSON";
            }
            if (this.cke.Equals("ATOM"))
            {
                this.A.y(this);
                this.A.X(false);
                this.A.F(false);
                this.A.yX(content);
            }
            else
            {
                this.h.d(this);
                this.h.l(false);
                this.h.H(content);
            }
            if ((this.error != null))
            {
                if ((this.error is MfP))
                {
                    throw ((MfP)(this.error));
                }
                throw new MfP("xml", MUP.bv(this.error));
            }
            this.O = this.SortByName(this.O);
            for (int i = 0; (i < this.O.I()); i++)
            {
                this.SetOutput("href", ((WorkspaceItem)(this.O.W(i))).N);
                this.SetOutput("name", ((WorkspaceItem)(this.O.W(i))).U);
                this.SetOutput("kind", ((WorkspaceItem)(this.O.W(i))).e);
                this.PushOutput();
            }
            if ((this.error != null))
            {
                if ((this.error is MfP))
                {
                    throw ((MfP)(this.error));
                }
                throw new MfP("xml", MUP.bv(this.error));
            }
        }

        /// <summary>
        /// Decodes each chunk with the inherited ckd and appends it to L; a decoding failure clears
        /// L and stores the error, so no further text is gathered.
        /// </summary>
        public void xL(byte[] data)
        {
            try
            {
                if ((this.error == null))
                {
                    this.L = (this.L + MUP.fd(data, this.ckd));
                }
            }
            catch (Exception exp)
            {
                this.L = "";
                this.error = exp;
            }
        }

        /// <summary>
        /// This and the other empty-bodied callbacks from Sc and Sw accept their events and ignore
        /// them.
        /// </summary>
        public void xu(string text)
        {
        }

        public void xB(string text)
        {
        }

        public void qf(int code, string text)
        {
        }

        public void qs(string name, string[] values)
        {
        }

        public void xn(string text)
        {
        }

        public void xv(string text)
        {
        }

        public void xj(string text)
        {
        }

        public void qn(string name, string value)
        {
        }

        public void qh(string name, string value)
        {
        }

        /// <summary>
        /// XML element start. The local name is appended to path. At /service/workspace/collection,
        /// /singleton or /function-import, a new item is added with the element's href, prefixed
        /// with base.O when it does not start with "http"; so href "Customers" with base.O "base/"
        /// becomes "base/Customers".
        /// </summary>
        public void m(string namespaceUri, string prefix, string name, bool isEmpty)
        {
            try
            {
                string orderbyKey;
                if ((this.error == null))
                {
                    name = this.LocalName(name);
                    this.path = (this.path + ("/" + name));
                    orderbyKey = this.path.ToLower();
                    if ((orderbyKey.Equals("/service/workspace/collection") || (orderbyKey.Equals("/service/workspace/singleton") || orderbyKey.Equals("/service/workspace/function-import"))))
                    {
                        string href = this.A.p("href");
                        if ((!href.StartsWith("http")))
                        {
                            href = (base.O + href);
                        }
                        WorkspaceItem collection = new WorkspaceItem();
                        collection.N = href;
                        // WorkspaceItem.e already defaults to "EntitySet", so these branches only say which
                        // of the three matched.
                        if (name.ToLower().Equals("collection"))
                        {
                            collection.e = "EntitySet";
                        }
                        else
                        {
                            if (name.ToLower().Equals("singleton"))
                            {
                                collection.e = "Singleton";
                            }
                            else
                            {
                                if (name.ToLower().Equals("function-import"))
                                {
                                    collection.e = "FunctionImport";
                                }
                            }
                        }
                        this.O.Add(collection);
                    }
                }
            }
            catch (Exception exp)
            {
                this.error = exp;
            }
        }

        /// <summary>
        /// XML element end. At a collection, singleton or function-import title, the gathered text
        /// becomes the name of the last item added, which m created for the enclosing element. The
        /// path then loses its last segment, and L is cleared even after an error.
        /// </summary>
        public void T(string namespaceUri, string prefix, string name, bool isEmpty)
        {
            try
            {
                string orderbyKey = this.path.ToLower();
                if ((orderbyKey.Equals("/service/workspace/collection/title") || (orderbyKey.Equals("/service/workspace/singleton/title") || orderbyKey.Equals("/service/workspace/function-import/title"))))
                {
                    WorkspaceItem collections = ((WorkspaceItem)(this.O.H()));
                    collections.U = this.L;
                }
                if ((this.error == null))
                {
                    this.path = MwB.X(this.path, 0, this.path.LastIndexOf('/'));
                }
            }
            catch (Exception exp)
            {
                this.error = exp;
            }
            this.L = "";
        }

        /// <summary>
        /// JSON value start. An empty name leaves path unchanged; at /json/value or
        /// /json/d/entitysets, such an empty-named start begins a new WorkspaceItem that xs fills
        /// in later.
        /// </summary>
        public void xh(string name)
        {
            try
            {
                if ((this.error == null))
                {
                    if ((!name.Equals("")))
                    {
                        this.path = (this.path + ("/" + name));
                    }
                    if ((this.path.ToLower().Equals("/json/value") || this.path.ToLower().Equals("/json/d/entitysets")) && name.Equals(""))
                    {
                        WorkspaceItem collections = new WorkspaceItem();
                        this.O.Add(collections);
                    }
                }
            }
            catch (Exception exp)
            {
                this.error = exp;
            }
        }

        /// <summary>
        /// JSON value end. Under /json/value/, the name, kind and url values fill the last item,
        /// and a relative url is prefixed with base.O. At /json/d/entitysets an empty-named value
        /// is a bare set name, used as the name and, after base.O, as the href. Only named values
        /// remove a path segment, matching xh, which only appends named ones.
        /// </summary>
        public void xs(string name)
        {
            try
            {
                if (this.path.ToLower().StartsWith("/json/value/"))
                {
                    WorkspaceItem collections = ((WorkspaceItem)(this.O.H()));
                    if (this.path.ToLower().Equals("/json/value/name"))
                    {
                        collections.U = this.I(MUP.AM(this.L));
                    }
                    else
                    {
                        if (this.path.ToLower().Equals("/json/value/kind"))
                        {
                            collections.e = this.I(MUP.AM(this.L));
                        }
                        else
                        {
                            if (this.path.ToLower().Equals("/json/value/url"))
                            {
                                string href = this.I(MUP.AM(this.L));
                                if ((!href.StartsWith("http")))
                                {
                                    href = (base.O + href);
                                }
                                collections.N = this.I(MUP.AM(href));
                            }
                        }
                    }
                }
                else
                {
                    if (this.path.ToLower().Equals("/json/d/entitysets") && name.Equals(""))
                    {
                        WorkspaceItem collections = ((WorkspaceItem)(this.O.H()));
                        collections.U = this.I(MUP.AM(this.L));
                        collections.N = (base.O + collections.U);
                    }
                }
                if (((this.error == null) && !name.Equals("")))
                {
                    this.path = MwB.X(this.path, 0, this.path.LastIndexOf('/'));
                }
            }
            catch (Exception exp)
            {
                this.error = exp;
            }
            this.L = "";
        }

        public void qC(int code, string text)
        {
        }

        public void KG(string name, int code, string text)
        {
        }

        public void qR(int code, string text)
        {
        }

        public void qi(string name, string value)
        {
        }

        public void qL(string name, bool[] flags)
        {
        }

        public void i(string target, string data, string name, string prefix, string uri, bool flag)
        {
        }

        public void Ko(string name, int code, string text)
        {
        }
#endregion

#region Private Methods
        /// <summary>
        /// Output failures are stored in error rather than thrown, and after the first failure no
        /// further values are written.
        /// </summary>
        private void SetOutput(string name, string value)
        {
            try
            {
                if ((this.error == null))
                {
                    value = MUP.Ao(value);
                    this.j.EK(name, value);
                }
            }
            catch (Exception exp)
            {
                this.error = exp;
            }
        }

        private void PushOutput()
        {
            try
            {
                if ((this.error == null))
                {
                    this.j.GR();
                }
            }
            catch (Exception exp)
            {
                this.error = exp;
            }
        }

        /// <summary>
        /// Insertion sort by name: each item goes before the first kept item whose name compares
        /// greater, or at the end when there is none. Equal names keep their arrival order. For
        /// arrivals B, A, C, A goes before B and C goes last, giving A, B, C. string.CompareTo uses
        /// the current culture.
        /// </summary>
        private MxU SortByName(MxU items)
        {
            MxU result = new MxU();
            for (int i = 0; (i < items.I()); i++)
            {
                WorkspaceItem item = ((WorkspaceItem)(items.W(i)));
                string toFind = item.U;
                Boolean added = false;
                for (int index = 0; (index < result.I()); index++)
                {
                    WorkspaceItem value = ((WorkspaceItem)(result.W(index)));
                    if ((toFind.CompareTo(value.U) < 0))
                    {
                        result.b(item, index);
                        added = true;
                        break;
                    }
                }
                if ((!added))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Drops a namespace prefix, so "atom:title" becomes "title"; a name without ':' is
        /// returned as it is.
        /// </summary>
        private String LocalName(String name)
        {
            string result;
            if ((name.IndexOf(':') != -1))
            {
                result = MwB.M(name, (name.IndexOf(':') + 1));
            }
            else
            {
                result = name;
            }
            return result;
        }
#endregion
    }
}

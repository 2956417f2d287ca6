/*
 * Builds XML text from simple tree nodes. XmlElement holds a name, text, attribute name and value
 * lists kept in step, children and a parent link, and WriteContent writes it recursively with
 * optional indentation. XPathDocumentBuilder takes slash-separated paths with optional [n] indexes
 * and @attribute parts. It finds or creates elements along each path, starting from its list of
 * top-level elements, and has a row mode that groups entries under "Row" elements.
 * ContentCollector tracks the element path during parse events and captures content under paths
 * that match its list.
 */
using System;
using System.Xml;

namespace DataProvider
{
    internal class XmlElement
    {
        private string nombre;
        private string valor;
        private TypeMappingList atributos;
        private TypeMappingList valoresatributo;
        private TypeMappingList lista_de_hijos;
        /// <summary>
        /// When true, WriteContent writes the text through GetEncodedText, which applies vt;
        /// otherwise the stored text is written as is.
        /// </summary>
        private bool este_es_EVDEFEN;

        public XmlElement(string nombre) : this(nombre, (string)null, (string)null, (TypeMappingList)null, true)
        {
        }

        public XmlElement(string nombre, string valor) : this(nombre, valor, (string)null, (TypeMappingList)null, true)
        {
        }

        private XmlElement padreNodoXml = null;
        /// <summary>
        /// Both attribute lists are created here because the fields start null. When vO does not
        /// flag atributo, valor becomes that attribute's value and the text stays empty; otherwise
        /// valor becomes the text. A children list passed in is used directly as this element's
        /// list.
        /// </summary>
        public XmlElement(string nombre, string valor, string atributo, TypeMappingList hijos, bool isEVDEFEN)
        {
            this.SetElementName(nombre);
            if (atributos == null)
            {
                atributos = new TypeMappingList();
                valoresatributo = new TypeMappingList();
            }

            if (!StringUtil.vO(atributo))
            {
                atributos.Add(atributo);
                valoresatributo.Add(valor);
                this.SetTextValue("");
            }
            else
            {
                this.SetTextValue(valor);
            }

            este_es_EVDEFEN = isEVDEFEN;
            if (hijos == null)
            {
                lista_de_hijos = new TypeMappingList();
            }
            else
            {
                lista_de_hijos = hijos;
            }
        }

        public string GetElementName()
        {
            return nombre;
        }

        /// <summary>
        /// Names that vO flags cause a DetailedException. Every constructor goes through this
        /// check.
        /// </summary>
        public void SetElementName(string nombreNuevo)
        {
            if (StringUtil.vO(nombreNuevo))
            {
                throw new DetailedException("XmlNode Error", "You must specify an element name.");
            }

            nombre = nombreNuevo;
        }

        public string GetTextValue()
        {
            return valor;
        }

        public string GetEncodedText()
        {
            return (StringUtil.vO(valor)) ? valor : StringUtil.vt(valor);
        }

        /// <summary>
        /// Values that vO flags are stored as "".
        /// </summary>
        public void SetTextValue(string element)
        {
            if (StringUtil.vO(element))
            {
                valor = "";
            }
            else
            {
                valor = element;
            }
        }

        /// <summary>
        /// Sets the flag that makes WriteContent use GetEncodedText instead of the raw text.
        /// </summary>
        public void SetValueOnly(bool valor)
        {
            este_es_EVDEFEN = valor;
        }

        public TypeMappingList GetAttributeNames()
        {
            return atributos;
        }

        public void SetParent(XmlElement nodoPadre)
        {
            padreNodoXml = nodoPadre;
        }

        public XmlElement GetParent()
        {
            return padreNodoXml;
        }

        public TypeMappingList GetChildren()
        {
            return lista_de_hijos;
        }

        public XmlElement GetChild(int i)
        {
            return (XmlElement)lista_de_hijos.q(i);
        }

        public void AddChild(XmlElement nuevo_hijo)
        {
            GetChildren().Add(nuevo_hijo);
        }

        public void ClearChildren()
        {
            GetChildren().Clear();
        }

        public void AddAttribute(string atributo, string valor)
        {
            if (!StringUtil.vO(atributo))
            {
                atributos.Add(atributo);
                valoresatributo.Add(valor);
            }
        }

        /// <summary>
        /// Empties this element in place and detaches it from its parent. Children are removed from
        /// the list but are not reset themselves.
        /// </summary>
        public void Reset()
        {
            nombre = "";
            valor = "";
            atributos.Clear();
            valoresatributo.Clear();
            padreNodoXml = null;
            lista_de_hijos.Clear();
            este_es_EVDEFEN = false;
        }

        public void Write(string prefijo, SqlBuilder buf)
        {
            WriteContent(prefijo, buf, true);
        }

        /// <summary>
        /// Writes the start tag and its attributes, applying vt to each value that vO does not
        /// flag. It then writes either the children, indented two more spaces, or the text,
        /// followed by the end tag. The name is left out of both tags when it equals JsonNode.t.
        /// With isPretty, "\r\n" goes before every tag that is not first in buf and before the
        /// closing tag of an element with children. Example: a with child b holding text x gives
        /// "&lt;a&gt;", then "\r\n  &lt;b&gt;x&lt;/b&gt;", then "\r\n&lt;/a&gt;".
        /// </summary>
        public void WriteContent(string prefijo, SqlBuilder buf, bool isPretty)
        {
            if (isPretty && buf.I() > 0)
            {
                buf.NM("\r\n");
            }

            buf.NM(prefijo).NM("<");
            if (!GetElementName().Equals(JsonNode.t))
            {
                buf.NM(GetElementName());
            }

            for (int j = 0; j < GetAttributeNames().U(); j++)
            {
                string nombre = (string)atributos.q(j);
                string valor = (string)valoresatributo.q(j);
                if (!StringUtil.vO(valor))
                {
                    valor = StringUtil.vt(valor);
                }

                buf.NM(" ").NM(nombre).NM("=");
                buf.NM("\"").NM(valor).NM("\"");
            }

            buf.NM(">");

            if (GetChildren().U() > 0)
            {
                for (int i = 0; i < GetChildren().U(); i++)
                {
                    if (isPretty)
                    {
                        GetChild(i).WriteContent(prefijo + "  ", buf, isPretty);
                    }
                    else
                    {
                        GetChild(i).WriteContent("", buf, isPretty);
                    }
                }

                if (isPretty)
                {
                    buf.NM("\r\n");
                }

                buf.NM(prefijo).NM("</");

                if (!GetElementName().Equals(JsonNode.t))
                {
                    buf.NM(GetElementName());
                }

                buf.NM(">");
            }
            else
            {
                if (este_es_EVDEFEN)
                {
                    buf.NM(GetEncodedText());
                }
                else
                {
                    buf.NM(GetTextValue());
                }

                buf.NM("</");

                if (!GetElementName().Equals(JsonNode.t))
                {
                    buf.NM(GetElementName());
                }

                buf.NM(">");
            }
        }
    }

    internal class XPathDocumentBuilder
    {
        /// <summary>
        /// Top-level elements in insertion order. ToString writes each one, so the output can have
        /// several roots.
        /// </summary>
        private TypeMappingList XMLElements;
        /// <summary>
        /// Cursor for the path being added. It is null between calls, so every path starts from the
        /// top-level list.
        /// </summary>
        private XmlElement currentElement;
        private bool includeDeclaration = true;
        /// <summary>
        /// Set by SetRowMode. It changes matching and padding so that entries are grouped under
        /// "Row" elements.
        /// </summary>
        private bool rowMode = false;
        internal SqlBuilder output = new SqlBuilder();

        public XPathDocumentBuilder()
        {
            XMLElements = new TypeMappingList();
        }

        public void AddPath(string xPath, string valor)
        {
            AddPathValue(xPath, valor, true);
        }

        /// <summary>
        /// Processes each segment in order. From each one it takes the base name, the index that
        /// GetIndex reads (0 when there are no brackets) and the attribute name after "@". The
        /// first segment is matched against top-level elements and later ones against the cursor's
        /// children. When an index skips ahead, empty same-named placeholders are created. For
        /// example, "a/b[2]" on an empty builder, with GetIndex reading 2, gives a new a holding
        /// valor as text and three b children, of which only the last holds valor. A
        /// DetailedException is rethrown as ParseException.
        /// </summary>
        public void AddPathValue(string xPath, string valor, bool evdefenVal)
        {
            try
            {
                string[] nodos;

                nodos = StringUtil.tQ(xPath, false, '/');

                for (int i = 0; i < nodos.Length; i++)
                {
                    string el_nombre = nodos[i];
                    // Empty segments are skipped, but they still count in nodos.Length, which the
                    // last-segment test below relies on.
                    if (el_nombre.Equals(""))
                    {
                        continue;
                    }

                    string base_nombre = this.GetBaseName(el_nombre);
                    int repetido = 0;
                    if (el_nombre.IndexOf('[') > -1)
                    {
                        repetido = this.GetIndex(el_nombre);
                    }

                    string atributo = this.GetAttributeName(el_nombre);

                    if (currentElement == null)
                    {
                        int existentes = 0;
                        int j;
                        // In row mode, the first top-level element whose first child is named
                        // "Row" wins, whatever its own name. Otherwise the match is the same-named
                        // element at position repetido, counted only among same-named elements.
                        for (j = 0; j < XMLElements.U(); j++)
                        {
                            XmlElement nodoX = (XmlElement)XMLElements.q(j);
                            if (rowMode && nodoX.GetChildren().U() > 0 && nodoX.GetChild(0).GetElementName().Equals("Row"))
                            {
                                currentElement = nodoX;
                                break;
                            }

                            if (nodoX.GetElementName().Equals(base_nombre))
                            {
                                if (repetido == existentes)
                                {
                                    currentElement = nodoX;
                                    break;
                                }

                                existentes++;
                            }
                        }

                        int repetidos;
                        // Outside row mode, empty same-named top-level elements are added until
                        // the index is reached. The new element then lands at position repetido
                        // among them.
                        for (repetidos = existentes; !rowMode && repetidos < repetido; repetidos++)
                        {
                            XMLElements.Add(new XmlElement(base_nombre, "", "", null, evdefenVal));
                        }

                        // A new top-level element takes valor as its text or, for an attribute
                        // segment, as that attribute's value. An existing element only gains the
                        // attribute; its text is left alone.
                        if (currentElement == null)
                        {
                            currentElement = new XmlElement(base_nombre, valor, atributo, null, evdefenVal);
                            XMLElements.Add(currentElement);
                        }
                        else if (!StringUtil.vO(atributo))
                        {
                            currentElement.AddAttribute(atributo, valor);
                        }
                        else if (rowMode && repetido > 0 && currentElement.GetChildren().U() > 0
                            && currentElement.GetChild(0).GetElementName().Equals("Row"))
                        {
                            // In row mode, an index on an existing grouped element appends a new
                            // Row holding valor, and the walk continues from that Row.
                            XmlElement xml_node = new XmlElement("Row", valor, atributo, null, evdefenVal);
                            currentElement.AddChild(xml_node);
                            currentElement = xml_node;
                        }
                    }
                    else
                    {
                        bool existe_base = false;
                        int repetidos_base = -1;
                        int hijo_index = -1;
                        int j;

                        // Counts same-named children until the index is reached. repetidos_base
                        // ends as the zero-based position of the last match, and hijo_index holds
                        // its child index. Example: children b, c, b with index 1 stop after the
                        // second b, with repetidos_base 1 and hijo_index 2.
                        for (j = 0; repetidos_base < repetido && j < currentElement.GetChildren().U(); j++)
                        {
                            XmlElement nodo_trab = currentElement.GetChild(j);
                            if (nodo_trab.GetElementName().Equals(base_nombre))
                            {
                                existe_base = true;
                                repetidos_base++;
                                hijo_index = j;
                            }
                        }

                        // When no child has this name, row mode may first move Row entries
                        // (below). Placeholders then fill up to the index, and a new child becomes
                        // the cursor. For an attribute segment, valor goes into the attribute and
                        // the text stays empty.
                        if (!existe_base)
                        {
                            if (rowMode)
                            {
                                // Runs only when the number of top-level elements equals the index
                                // and the segment is "Row". For each top-level element named like
                                // the cursor, a Row holding its text is added under the first
                                // top-level element; then j(1) is called on the list. Each Row
                                // added also raises repetidos_base.
                                if (XMLElements.U() == repetido && base_nombre.Equals("Row"))
                                {
                                    for (int l = 0; l < XMLElements.U(); l++)
                                    {
                                        XmlElement group_by = (XmlElement)XMLElements.q(l);
                                        if (group_by.GetElementName().Equals(currentElement.GetElementName()))
                                        {
                                            XmlElement row = new XmlElement("Row", group_by.GetTextValue());
                                            ((XmlElement)XMLElements.q(0)).AddChild(row);
                                            repetidos_base++;
                                        }
                                    }

                                    XMLElements.j(1);
                                }
                            }

                            // repetidos_base starts at -1 unless row mode raised it, so an index
                            // of n adds n placeholders before the new child.
                            while (repetidos_base < repetido - 1)
                            {
                                XmlElement xml_node1 = new XmlElement(base_nombre, "", "", null, evdefenVal);
                                currentElement.AddChild(xml_node1);
                                repetidos_base++;
                            }

                            XmlElement xml_node = new XmlElement(base_nombre, StringUtil.vO(atributo) ? valor : "", null, null, evdefenVal);
                            xml_node.AddAttribute(atributo, !StringUtil.vO(atributo) ? valor : "");
                            currentElement.AddChild(xml_node);
                            currentElement = xml_node;
                        }
                        else if (repetidos_base == repetido)
                        {
                            // The indexed child already exists. On the last segment it receives
                            // valor, as the attribute value or as its text, and its encoding flag
                            // is replaced by evdefenVal. On earlier segments it only becomes the
                            // cursor.
                            if ((i == (nodos.Length - 1)))
                            {
                                currentElement = currentElement.GetChild(hijo_index);
                                if (!StringUtil.vO(atributo))
                                {
                                    currentElement.AddAttribute(atributo, valor);
                                }
                                else
                                {
                                    currentElement.SetTextValue(valor);
                                }

                                currentElement.SetValueOnly(evdefenVal);
                            }
                            else
                            {
                                currentElement = currentElement.GetChild(hijo_index);
                            }
                        }
                        else if (repetidos_base < repetido)
                        {
                            // There are fewer same-named children than the index. In row mode a
                            // "Row" segment adds a single Row child without placeholders, and it
                            // moves into that Row only when more segments follow.
                            if (rowMode && base_nombre.Equals("Row"))
                            {
                                XmlElement xml_node = new XmlElement(base_nombre, valor, atributo, null, evdefenVal);
                                currentElement.AddChild(xml_node);
                                if (i != nodos.Length - 1)
                                {
                                    currentElement = xml_node;
                                }
                            }
                            else if (rowMode && repetido > 0 && currentElement.GetChild(0).GetChildren().U() > 0 && currentElement.GetChild(0).GetChild(0).GetElementName().Equals("Row"))
                            {
                                // When the first child already groups Row entries, the cursor
                                // moves to the last matching child and a new Row holding valor is
                                // appended there.
                                currentElement = currentElement.GetChild(hijo_index);
                                XmlElement row = new XmlElement("Row", valor, atributo, null, evdefenVal);
                                currentElement.AddChild(row);
                                currentElement = row;
                            }
                            else
                            {
                                // Otherwise placeholders fill up to one below the index, and the
                                // new element is appended and becomes the cursor.
                                while (repetidos_base < repetido - 1)
                                {
                                    XmlElement xml_node1 = new XmlElement(base_nombre, "", "", null, evdefenVal);
                                    currentElement.AddChild(xml_node1);
                                    repetidos_base++;
                                }

                                XmlElement xml_node = new XmlElement(base_nombre, valor, atributo, null, evdefenVal);
                                currentElement.AddChild(xml_node);
                                currentElement = xml_node;
                            }
                        }
                        else
                        {
                            throw new DetailedException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
                        }
                    }
                }

                // The cursor is cleared both here and in finally, so the next path starts from the
                // top-level list even after an exception.
                currentElement = null;
            }
            catch (DetailedException e)
            {
                throw new ParseException("Error adding XPath: " + e.GetDetails());
            }
            finally
            {
                currentElement = null;
            }
        }

        /// <summary>
        /// Clears each top-level element's children, then the list itself, the cursor and the
        /// output buffer.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < XMLElements.U(); i++)
            {
                XmlElement element = (XmlElement)XMLElements.q(i);
                element.ClearChildren();
            }

            XMLElements.Clear();
            currentElement = null;
            output.W(0);
        }

        private string GetAttributeName(string nodo)
        {
            int ind_attribute = nodo.IndexOf('@');
            if (ind_attribute == -1)
            {
                return "";
            }
            else
            {
                return StringSlicer.j(nodo, ind_attribute + 1);
            }
        }

        /// <summary>
        /// Passes the text between the first "[" and the first "]" to Sw; if either bracket is
        /// missing, "0" is passed instead. A failure in Sw becomes a DetailedException, which
        /// AddPathValue then rethrows as ParseException.
        /// </summary>
        private int GetIndex(string nodo)
        {
            int ind_corchete = nodo.IndexOf('[');
            int ind_corchete_cierre = nodo.IndexOf(']');
            string x = "0";
            if (ind_corchete >= 0 && ind_corchete_cierre >= 0)
            {
                x = StringSlicer.g(nodo, ind_corchete + 1, ind_corchete_cierre);
            }

            int ret_val;
            try
            {
                ret_val = StringUtil.Sw(x);
            }
            catch (Exception)
            {
                throw new DetailedException("RSBXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + nodo);
            }

            return ret_val;
        }

        private string GetBaseName(string nodo)
        {
            int ind = nodo.IndexOf('[');
            if (ind >= 0)
            {
                return StringSlicer.g(nodo, 0, ind);
            }
            else if (nodo.IndexOf('@') >= 0)
            {
                int attr_ind = nodo.IndexOf('@');
                return StringSlicer.g(nodo, 0, attr_ind);
            }
            else
            {
                return nodo;
            }
        }

        public void SetDeclarationEnabled(bool enabled)
        {
            includeDeclaration = enabled;
        }

        public void SetRowMode(bool isJSON)
        {
            rowMode = isJSON;
        }

        /// <summary>
        /// output is rebuilt from scratch on each call, so repeated calls give the same text.
        /// Elements are written through Write, which always uses the indented form.
        /// </summary>
        public override string ToString()
        {
            output.W(0);
            if (includeDeclaration)
            {
                output.NM("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            }

            for (int i = 0; i < XMLElements.U(); i++)
            {
                XmlElement element = (XmlElement)XMLElements.q(i);
                element.Write("", output);
            }

            return output.ToString();
        }
    }

    /// <summary>
    /// Keeps the current element path in pathBuffer as start and end events arrive. At a start
    /// whose path satisfies StringSlicer.I against an entry in capturePaths, capturing begins and
    /// that path is recorded. AppendText and AppendRaw feed captureBuffer until the end event for
    /// the recorded path. At that point the buffer is added to the list stored for that path and
    /// the capture state is reset.
    /// </summary>
    internal class ContentCollector : EventHandlerBase
    {
        public virtual void StartElement(string uri, string localName, string qName, bool isAttr)
        {
            localName = StripPrefix(localName);
            pathBuffer.NM("/").NM(localName);

            string currentPath = pathBuffer.ToString();
            foreach (string path in capturePaths)
            {
                if (StringSlicer.I(path, currentPath))
                {
                    isCapturing = true;
                    // Only the outermost matching path is recorded, so a nested match inside a
                    // capture does not end it early.
                    if (matchedPath == null)
                    {
                        matchedPath = currentPath;
                    }
                    break;
                }
            }
        }

        public virtual void EndElement(string uri, string localName, string qName, bool isLeaf)
        {
            localName = StripPrefix(localName);
            // The comparison uses the path before this element is removed, so it fires on the
            // element that started the capture.
            if (isCapturing && pathBuffer.ToString() == matchedPath)
            {
                try
                {
                    string currentPath = pathBuffer.ToString();
                    if (capturedContent.ContainsKey(currentPath))
                    {
                        // Repeated captures of the same path pile up, in order, in one list.
                        capturedContent.j(currentPath).Add(captureBuffer.ToString());
                    }
                    else
                    {
                        ResultList<string> l = new ResultList<string>();
                        l.Add(captureBuffer.ToString());
                        capturedContent.I(currentPath, l);
                    }
                }
                finally
                {
                    // The state is reset in finally, so a failure while storing still ends the
                    // capture.
                    isCapturing = false;
                    captureBuffer = new SqlBuilder();
                    matchedPath = null;
                }
            }

            // Computes the length without the "/name" that StartElement appended and passes it to
            // U. Both methods strip the prefix, so the lengths agree.
            int to = pathBuffer.I() - (localName.Length + 1);
            pathBuffer.U(to);
        }

        public void AppendText(string ch)
        {
            if (isCapturing)
            {
                try
                {
                    // Errors from vc are collected in errorBuffer through xB instead of stopping
                    // the parse.
                    captureBuffer.NM(StringUtil.vc(ch));
                }
                catch (Exception f)
                {
                    errorBuffer.NM(StringUtil.xB(f));
                }
            }
        }

        public void OnWhitespace(string value)
        {
        }

        public void OnComment(string value)
        {
        }

        public void OnLineInfo(int valor, string value)
        {
        }

        public void OnAttributeList(string value, string[] parametros)
        {
        }

        public void OnEntityReference(string value)
        {
        }

        public void OnEvdeFen(string value)
        {
        }

        public void OnDeclaration(string value)
        {
        }

        /// <summary>
        /// Raw content goes into the buffer as given, whereas AppendText passes text through vc.
        /// </summary>
        public void AppendRaw(string value, string puro)
        {
            if (isCapturing)
            {
                captureBuffer.NM(puro);
            }
        }

        public void OnAttribute(string name, string value) { }

        protected internal string StripPrefix(string el)
        {
            int dosPuntos = el.IndexOf(':');
            if (dosPuntos > -1)
            {
                return StringSlicer.j(el, dosPuntos + 1);
            }
            else
            {
                return el;
            }
        }

        /// <summary>
        /// Current element path, such as "/a/b", built from prefix-stripped names.
        /// </summary>
        protected internal SqlBuilder pathBuffer = new SqlBuilder();
        protected internal SqlBuilder captureBuffer = new SqlBuilder();

        protected internal bool isCapturing = false;
        protected internal SqlBuilder errorBuffer = new SqlBuilder();

        /// <summary>
        /// Paths to capture. StartElement stops at the first one that matches.
        /// </summary>
        private ResultList<string> capturePaths = new ResultList<string>();
        private ConnectionProperties<string, ResultList<string>> capturedContent = new ConnectionProperties<string, ResultList<string>>();
        private string enc = "utf-8";
        private string matchedPath;
    }
}

/*
 * Loads a spreadsheet drawing part and its relationship list, keeps every anchor element as raw
 * XML text next to its element name, and writes both parts back out. While the drawing is parsed,
 * wM appends to anchorTypes and anchorXml together. One- and two-cell anchors that contain a pic
 * element are parsed again into PictureAnchor objects whose AnchorIndex points into those lists. o
 * reads the relationships, creates chart objects and passes image paths to the owner. B copies a
 * picture anchor found at a cell into another eWB, moving its cells and carrying its image
 * relationship across.
 */
using rxo200P;
using System;

namespace rxo200P
{
    internal sealed class eWB : eWH
    {
        /// <summary>
        /// Through owner.n() this supplies the chart context shared by every chart built in o, and
        /// the handler that image paths are passed to.
        /// </summary>
        private eeW owner;
        private ePU charts;
        private eek relationships;
        /// <summary>
        /// anchorTypes and anchorXml are parallel lists: entry i of each describes the same anchor,
        /// and AnchorIndex values index both.
        /// </summary>
        private ePU anchorTypes;
        private ePU anchorXml;
        /// <summary>
        /// Holds only anchors that contain a picture; each one keeps the position of its XML in
        /// anchorXml.
        /// </summary>
        private ePU pictureAnchors;

        public eWB(eeW a)
        {
            this.owner = a;
            charts = new ePU();
            relationships = new eek();
            anchorTypes = new ePU();
            anchorXml = new ePU();
            pictureAnchors = new ePU();
        }
        public bool s()
        {
            // True when there is at least one chart or at least one picture anchor, even if the
            // other list is empty.
            bool hasContent = this.W() > 0 || pictureAnchors.I() > 0;
            return hasContent;
        }
        public int W()
        {
            int count = charts.I();
            return count;
        }
        public eWO r(int a)
        {
            eWO chart = (eWO)charts.g(a);
            return chart;
        }
        public string F()
        {
            HFe builder = new HFe();
            builder.zj(DrawingHeader());
            // The loop is bounded by anchorTypes but reads anchorXml; both grow in the same steps,
            // so their counts match. Anchors are written in the order they were read or copied in.
            for (int index = 0; index < anchorTypes.I(); index++)
            {
                builder.zj((string)anchorXml.g(index));
            }
            builder.zj(DrawingFooter());
            string xml = builder.V();
            return xml;
        }
        public string h()
        {
            HFe builder = new HFe();
            builder.zj("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            builder.zj("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
            string[] values;
            // Chart relationships come from the chart objects built in o, so a chart relationship
            // that o did not turn into a chart object is not written here.
            for (int index = 0; index < charts.I(); index++)
            {
                eWO chart = (eWO)charts.g(index);
                string chartFormat = "<Relationship Id=\"{0}\" Target=\"../charts/{1}\" Type=\"{2}\"/>";
                values = new string[3];
                values[0] = chart.g();
                values[1] = chart.W();
                values[2] = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart";
                builder.zj(eWX.h(chartFormat, values));
            }
            int count = relationships.F();
            // From the loaded table, only entries that pass the image-target check are written,
            // with their Id and stored target, so image relationships added by B are included.
            for (int index = 0; index < count; index++)
            {
                string imageTarget = relationships.k(index, 10);
                if (!eAg.lS(imageTarget))
                {
                    string id = relationships.k(index);
                    string imageFormat = "<Relationship Id=\"{0}\" Target=\"{1}\" Type=\"{2}\"/>";
                    values = new string[3];
                    values[0] = id;
                    values[1] = relationships.U(id);
                    values[2] = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
                    builder.zj(eWX.h(imageFormat, values));
                }
            }
            builder.zj("</Relationships>");
            string xml = builder.V();
            return xml;
        }
        public void o(eWN a, string b)
        {
            // The relationships must be loaded before the loop below, which walks them by
            // position.
            relationships.X(a.Y(b));
            int count = relationships.F();
            // Fetched once; every chart built below shares this context.
            eWA chartContext = this.owner.n().n();
            for (int index = 0; index < count; index++)
            {
                string chartPath = relationships.k(index, 9);
                if (!eAg.lS(chartPath))
                {
                    // The cut at the last slash keeps that slash, which is why the prefix has
                    // none: a target such as ../charts/chart1.xml becomes xl/charts/chart1.xml.
                    chartPath = "xl/charts" + eAg.lT(chartPath, chartPath.LastIndexOf("/"));
                    // A chart object is made only when a.r accepts the rebuilt path; otherwise the
                    // entry gets no chart object.
                    if (a.r(chartPath))
                    {
                        eWO chart = new eWO(chartContext);
                        chart.X(a.Y(chartPath));
                        // The name is the text after the last slash (the +1 skips it), e.g.
                        // chart1.xml. The relationship id is kept so that h can write it again.
                        chart.n(eAg.lT(chartPath, chartPath.LastIndexOf("/") + 1));
                        chart.F(relationships.k(index));
                        charts.Add(chart);
                    }
                }
                else
                {
                    string imagePath = relationships.k(index, 10);
                    if (!eAg.lS(imagePath))
                    {
                        // Entries without a chart path are treated as images: the file name after
                        // the last slash is placed under xl/media/ and passed, with the package
                        // reader, to the owner's handler.
                        imagePath = "xl/media/" + eAg.lT(imagePath, imagePath.LastIndexOf("/") + 1);
                        this.owner.n().gY().m(a, imagePath);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the picture anchor of this drawing found at c into drawing a and places its from
        /// cell at b. Nothing happens when no picture anchor here matches c. The copy is parsed
        /// again from the stored XML, so the source entry stays unchanged.
        /// </summary>
        public void B(eWB a, eWi b, eWi c)
        {
            PictureAnchor source = this.FindPictureAnchor(c);
            if (null == source)
            {
                return;
            }
            PictureAnchor copy = new PictureAnchor();
            copy.Load((string)anchorXml.g(source.AnchorIndex));
            // Embed ids refer to this drawing's relationships, so they are remapped only when the
            // copy goes to another drawing; within the same drawing the id stays valid.
            if (this != a)
            {
                string embedId = copy.GetEmbedId();
                string type = relationships.s(embedId);
                string imageTarget = relationships.U(embedId);
                if (type.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/image"))
                {
                    string targetId = null;
                    // An image relationship in a with the same target is reused, so one image is
                    // not listed twice.
                    for (int index = 0; index < a.relationships.F(); index++)
                    {
                        string id = a.relationships.k(index);
                        string existingTarget = a.relationships.U(id);
                        if (imageTarget.Equals(existingTarget))
                        {
                            targetId = id;
                            break;
                        }
                    }
                    if (targetId == null)
                    {
                        // Otherwise a new id, one above a's highest, is added to a's
                        // relationships, and a's h will write it.
                        targetId = NextRelationshipId(a);
                        a.relationships.h(targetId, type, imageTarget);
                    }
                    copy.SetEmbedId(targetId);
                }
            }
            // MoveTo runs before ToXml so that the serialized copy carries the new cells.
            copy.MoveTo(source, b);
            string anchorType = (string)anchorTypes.g(source.AnchorIndex);
            // Type and XML are appended together to keep the parallel lists aligned, and
            // AnchorIndex is set to the new last position.
            a.anchorTypes.Add(anchorType);
            a.anchorXml.Add(copy.ToXml());
            copy.AnchorIndex = a.anchorTypes.I() - 1;
            // The reader is closed only after ToXml, which reads from it; IsAt later needs only
            // the stored from cell.
            copy.Close();
            a.pictureAnchors.Add(copy);
        }
        public bool B(eWi a)
        {
            bool found = !(null == this.FindPictureAnchor(a));
            return found;
        }
        protected internal override void wC(string a, string b, string c, bool f)
        {
            // The same three element names are matched in wM, which stores r() for each.
            if (b.Equals("twoCellAnchor") || b.Equals("oneCellAnchor") || b.Equals("absoluteAnchor"))
            {
                base.J();
            }
        }
        protected internal override void wM(string a, string b, string c, bool f)
        {
            if (b.Equals("twoCellAnchor") || b.Equals("oneCellAnchor") || b.Equals("absoluteAnchor"))
            {
                // absoluteAnchor is stored for output but never wrapped in a PictureAnchor, so
                // FindPictureAnchor cannot find it and B cannot copy it.
                anchorTypes.Add(b);
                anchorXml.Add(r());
                if (b.Equals("twoCellAnchor") || b.Equals("oneCellAnchor"))
                {
                    int index = anchorTypes.I() - 1;
                    PictureAnchor anchor = new PictureAnchor();
                    // The anchor's XML is parsed again on its own. An anchor without a pic element
                    // is left out of pictureAnchors, but its XML is still kept.
                    anchor.Load((string)anchorXml.g(index));
                    if (anchor.HasPicture())
                    {
                        anchor.AnchorIndex = index;
                        anchor.Close();
                        pictureAnchors.Add(anchor);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first picture anchor, in list order, that IsAt accepts, or null.
        /// </summary>
        private PictureAnchor FindPictureAnchor(eWi a)
        {
            for (int index = 0; index < pictureAnchors.I(); index++)
            {
                PictureAnchor anchor = (PictureAnchor)pictureAnchors.g(index);
                if (anchor.IsAt(a))
                {
                    return anchor;
                }
            }
            return null;
        }
        private static string DrawingHeader()
        {
            string header = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n<xdr:wsDr xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:xdr=\"http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing\">";
            return header;
        }
        private static string DrawingFooter()
        {
            string footer = "</xdr:wsDr>";
            return footer;
        }

        /// <summary>
        /// Finds the highest number left after removing "rId" from a's relationship ids and adds
        /// one: rId1 and rId4 give rId5, and an empty list gives rId0. An id whose remainder is not
        /// an integer makes int.Parse throw.
        /// </summary>
        private static string NextRelationshipId(eWB a)
        {
            int highest = -1;
            for (int index = 0; index < a.relationships.F(); index++)
            {
                string id = a.relationships.k(index);
                int number = int.Parse(id.Replace("rId", ""));
                if (number > highest)
                {
                    highest = number;
                }
            }
            string nextId = "rId" + (highest + 1);
            return nextId;
        }

        /// <summary>
        /// Holds one anchor's parsed XML tree. While it is parsed, it records the from cell, the
        /// paths to its from and to col and row elements and to its blip element, and whether a pic
        /// element occurs.
        /// </summary>
        private sealed class PictureAnchor : eiq
        {
            public int AnchorIndex;
            private int fromColumn;
            private int fromRow;
            private string fromColumnPath = null;
            private string fromRowPath = null;
            private string toColumnPath = null;
            private string toRowPath = null;
            private string blipPath = null;
            private eRZ reader = null;
            private bool hasPicture = false;
            public PictureAnchor()
            {
            }
            public void Load(string a)
            {
                // The reader reports parse events back to this object; that is how wG and wP fill
                // the fields above.
                reader = new eRZ(this, new object());
                reader.t("CacheContent=false");
                reader.Po(true);
                reader.t("CheckPendingException=false");
#pragma warning disable 612
                // The fragment is wrapped in the drawing header and footer so that its a: and xdr:
                // prefixes are declared.
                HFO input = new HFO(eAg.lX(eWB.DrawingHeader() + a + eWB.DrawingFooter()));
#pragma warning restore 612
                reader.ym(input);
            }
            public void Close()
            {
                if (this.reader != null)
                {
                    this.reader.Dispose();
                    reader = null;
                }
            }
            /// <summary>
            /// When a.h() is true, only an exact match of the from cell counts. Otherwise, when
            /// a.edv is 0, a from cell inside the inclusive rectangle counts: for columns 2..5 and
            /// rows 0..9, a from cell at column 3, row 4 matches. Any other eWi never matches.
            /// </summary>
            public bool IsAt(eWi a)
            {
                if (a.h())
                {
                    return fromColumn == a.edu && fromRow == a.W;
                }
                if (a.edv == 0)
                {
                    return fromColumn >= a.edu && fromColumn <= a.t && fromRow >= a.W && fromRow <= a.c;
                }
                return false;
            }

            public string GetEmbedId()
            {
                // Returns null when the reader is closed, no blip element was seen, or the blip
                // path can no longer be reached.
                if (reader == null || blipPath == null || !reader.Pt(blipPath))
                {
                    return null;
                }
                reader.PQ(blipPath);
                eUe element = reader.Tl();
                ePU attributes = element.Q();
                for (int index = 0; index < attributes.I(); index++)
                {
                    eUi attribute = (eUi)attributes.g(index);
                    if (attribute.J().Equals("embed"))
                    {
                        return attribute.s();
                    }
                }
                return null;
            }
            /// <summary>
            /// The old embed attribute is removed and a new r:embed in the relationships namespace
            /// is added; if there was none, one is still added.
            /// </summary>
            public void SetEmbedId(string a)
            {
                if (reader == null || blipPath == null || !reader.Pt(blipPath))
                {
                    return;
                }
                reader.PQ(blipPath);
                eUe element = reader.Tl();
                ePU attributes = element.Q();
                for (int index = 0; index < attributes.I(); index++)
                {
                    eUi attribute = (eUi)attributes.g(index);
                    if (attribute.J().Equals("embed"))
                    {
                        attributes.A(index);
                        break;
                    }
                }
                eUi embed = new eUi("embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", "r", a);
                attributes.Add(embed);
            }
            /// <summary>
            /// The paths and old from cell come from a, the anchor this one was copied from; the
            /// copy was loaded from the same XML, so those paths fit its tree.
            /// </summary>
            public void MoveTo(PictureAnchor a, eWi b)
            {
                // The to cell is shifted by the same offsets, which keeps the anchor's size:
                // moving from column 2 to column 7 gives offset 5, so a to column of 5 becomes 10.
                int columnOffset = b.edu - a.fromColumn;
                int rowOffset = b.W - a.fromRow;
                // With a zero offset that coordinate is left alone, and fromColumn keeps the value
                // read at load.
                if (columnOffset != 0 && reader.Pt(a.fromColumnPath))
                {
                    reader.PQ(a.fromColumnPath);
                    reader.Tl().U(b.edu + "");
                    fromColumn = b.edu;
                }
                if (rowOffset != 0 && reader.Pt(a.fromRowPath))
                {
                    reader.PQ(a.fromRowPath);
                    reader.Tl().U(b.W + "");
                    fromRow = b.W;
                }
                if (columnOffset != 0 && reader.Pt(a.toColumnPath))
                {
                    reader.PQ(a.toColumnPath);
                    int toColumn = int.Parse(reader.Te());
                    toColumn += columnOffset;
                    reader.Tl().U(toColumn + "");
                }
                if (rowOffset != 0 && reader.Pt(a.toRowPath))
                {
                    reader.PQ(a.toRowPath);
                    int toRow = int.Parse(reader.Te());
                    toRow += rowOffset;
                    reader.Tl().U(toRow + "");
                }
            }
            public string ToXml()
            {
                // After Close the anchor cannot be serialized and yields an empty string.
                if (reader == null)
                {
                    return "";
                }
                HFe builder = new HFe(reader.al());
                reader.PQ("");
                // The anchor is the first child of the element the reader is placed on, which is
                // the wrapper added in Load; only the anchor is written, not the wrapper.
                eUe anchor = reader.Tl().U();
                builder.zj("<").zj(anchor.k());
                ePU namespaces = anchor.V();
                for (int index = 0; index < namespaces.I(); index++)
                {
                    eUH declaration = (eUH)namespaces.g(index);
                    // Declarations for a and xdr are skipped because the drawing header written by
                    // F already declares them.
                    if (!declaration.o().Equals("a") && !declaration.o().Equals("xdr"))
                    {
                        builder.zj("").zj(declaration.o()).zj("=\"").zj(declaration.X()).zj("\"");
                    }
                }
                ePU attributes = anchor.Q();
                for (int index = 0; index < attributes.I(); index++)
                {
                    eUi attribute = (eUi)attributes.g(index);
                    builder.zj(" ");
                    if (attribute.m().Length > 0)
                    {
                        builder.zj(attribute.m()).zj(":");
                    }
                    builder.zj(attribute.J()).zj("=\"").zj(attribute.s()).zj("\"");
                }
                builder.zj(">");
                // Children are written recursively, starting from the anchor's first child.
                AppendElement(builder, anchor.U());
                builder.zj("</").zj(anchor.k()).zj(">");
                string xml = builder.V();
                return xml;
            }
            public bool HasPicture()
            {
                bool result = hasPicture;
                return result;
            }
        
            public void Tv(string a)
            {
            }

            public void Tu(string a)
            {
            }
            /// <summary>
            /// Any pic element within the anchor marks it as a picture; the flag is never cleared.
            /// </summary>
            public void wG(string a, string b, string f, bool i)
            {
                if (b.Equals("pic"))
                {
                    hasPicture = true;
                }
            }
            public void wP(string a, string b, string f, bool i)
            {
                // The blip path is kept so that GetEmbedId and SetEmbedId can find the element
                // again later.
                if (b.Equals("blip"))
                {
                    this.blipPath = this.reader.Tl().c();
                }
                eUe element = reader.Tl();
                eUe parent = element.A();
                // col and row are told apart by their parent. Under from, the number is parsed now
                // and its path kept; under to, only the path is kept, and MoveTo reads the value
                // when it needs it.
                if (b.Equals("col"))
                {
                    if (parent.J().Equals("from"))
                    {
                        fromColumn = int.Parse(reader.Te());
                        fromColumnPath = element.c();
                    }
                    else if (parent.J().Equals("to"))
                    {
                        toColumnPath = element.c();
                    }
                }
                else if (b.Equals("row"))
                {
                    if (parent.J().Equals("from"))
                    {
                        fromRow = int.Parse(reader.Te());
                        fromRowPath = element.c();
                    }
                    else if (parent.J().Equals("to"))
                    {
                        toRowPath = element.c();
                    }
                }
            }

            public void TT(string a)
            {
            }

            public void GE(int a, string b)
            {
            }

            public void Ex(string a, string[] b)
            {
            }

            public void Tx(string a)
            {
            }
            public void TS(string a)
            {
            }
            public void Tj(string a)
            {
            }
            
            public void ES(string a, string b)
            {
            }
            public void Ej(string a, string b)
            {
            }
            /// <summary>
            /// Writes element b with its attributes, text and children, then continues with b's
            /// next sibling. One call on a first child therefore writes all its siblings too, and
            /// null ends the chain.
            /// </summary>
            private void AppendElement(HFe a, eUe b)
            {
                if (null == b)
                {
                    return;
                }
                a.zj("<").zj(b.k());
                ePU attributes = b.Q();
                for (int index = 0; index < attributes.I(); index++)
                {
                    eUi attribute = (eUi)attributes.g(index);
                    a.zj(" ");
                    if (attribute.m().Length > 0)
                    {
                        a.zj(attribute.m()).zj(":");
                    }
                    a.zj(attribute.J()).zj("=\"").zj(attribute.s()).zj("\"");
                }
                a.zj(">");
                a.zj(b.xV());
                AppendElement(a, b.U());
                a.zj("</").zj(b.k()).zj(">");
                AppendElement(a, b.g());
            }
        }
    }
}

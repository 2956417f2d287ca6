/*
 * Holds one worksheet drawing. While its XML is parsed, the element callbacks Wt and WP store each
 * anchor element's name and text in two parallel lists, and one- or two-cell anchors that contain
 * a pic element are also kept as PictureAnchor objects for lookup by cell range. G(WSX, string)
 * loads the drawing's relationships, creating WcG charts and handing media paths to the owner,
 * while j() and C() write the drawing XML and its relationships back out. i() copies a picture
 * anchor to a new range in this or another drawing, adding an image relationship there when needed
 * and moving the anchor's cells.
 */
using EvdeFen.ODBC;
namespace rxo220u
{
	internal class WSc : WcO
	{
		/// <summary>
		/// Reached through q() for the context given to each WcG and for handing over media paths
		/// in G(WSX, string).
		/// </summary>
		private WSI owner;

		/// <summary>
		/// WcG objects in the order their relationships were read; C() writes them back in the same
		/// order.
		/// </summary>
		private cup charts;

		private WSM relationships;

		/// <summary>
		/// anchorTypes and anchorXml are always appended together, so index k in both refers to the
		/// same anchor; PictureAnchor.AnchorIndex points into both lists.
		/// </summary>
		private cup anchorTypes;

		private cup anchorXml;

		/// <summary>
		/// Only one- or two-cell anchors containing a pic element, each already parsed and with its
		/// reader released.
		/// </summary>
		private cup pictureAnchors;

		private cud<string> elementStack;

		public WSc(WSI owner)
		{
			this.owner = owner;
			this.charts = new cup();
			this.relationships = new WSM();
			this.anchorTypes = new cup();
			this.anchorXml = new cup();
			this.pictureAnchors = new cup();
			this.elementStack = new cud<string>();
		}

		/// <summary>
		/// Empties every collection so the object can take a new drawing; the stored PictureAnchors
		/// already had R() called, so none holds an open reader.
		/// </summary>
		public void R()
		{
			this.charts.Clear();
			this.relationships.f();
			this.anchorTypes.Clear();
			this.anchorXml.Clear();
			this.pictureAnchors.Clear();
			this.elementStack.Clear();
		}

		public bool x()
		{
			// True when a chart was loaded or a picture anchor was found; anchors without a
			// picture do not count.
			bool hasContent = this.G() > 0 || this.pictureAnchors.O() > 0;
			return hasContent;
		}

		public int G()
		{
			int count = this.charts.O();
			return count;
		}

		public WcG G(int index)
		{
			WcG chart = (WcG)this.charts.C(index);
			return chart;
		}

		/// <summary>
		/// Rebuilds the drawing document by placing every stored anchor fragment, in parse order,
		/// between DrawingHeader and DrawingFooter; with no anchors only the empty wrapper is
		/// returned.
		/// </summary>
		public string j()
		{
			ckS builder = new ckS();
			builder.Mg(WSc.DrawingHeader());
			int i = 0;
			// The loop is bounded by anchorTypes' count while reading anchorXml, which relies on
			// both lists having the same length.
			while (i < this.anchorTypes.O())
			{
				builder.Mg((string)this.anchorXml.C(i));
				i++;
			}
			builder.Mg(WSc.DrawingFooter());
			string xml = builder.ToString();
			return xml;
		}

		/// <summary>
		/// Writes the relationship part: one entry per loaded chart, with the id from T() and the
		/// file name from G() under ../charts/, then one image entry for each relationship whose
		/// w(j, 10) value is not empty, keeping its stored id and target.
		/// </summary>
		public string C()
		{
			ckS builder = new ckS();
			builder.Mg("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
			builder.Mg("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
			for (int i = 0; i < this.charts.O(); i++)
			{
				WcG chart = (WcG)this.charts.C(i);
				ckS chartBuilder = builder;
				string format = "<Relationship Id=\"{0}\" Target=\"../charts/{1}\" Type=\"{2}\"/>";
				string[] chartArgs = new string[3];
				chartArgs[0] = chart.T();
				chartArgs[1] = chart.G();
				chartArgs[2] = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart";
				chartBuilder.Mg(WSd.A(format, chartArgs));
			}
			int relationshipCount = this.relationships.V();
			for (int j = 0; j < relationshipCount; j++)
			{
				string imageTarget = this.relationships.w(j, 10);
				bool isImage = !pO.YF(imageTarget);
				if (isImage)
				{
					string relationshipId = this.relationships.q(j);
					ckS imageBuilder = builder;
					string format = "<Relationship Id=\"{0}\" Target=\"{1}\" Type=\"{2}\"/>";
					string[] imageArgs = new string[3];
					imageArgs[0] = relationshipId;
					imageArgs[1] = this.relationships.h(relationshipId);
					imageArgs[2] = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
					imageBuilder.Mg(WSd.A(format, imageArgs));
				}
			}
			builder.Mg("</Relationships>");
			string xml = builder.ToString();
			return xml;
		}

		/// <summary>
		/// Reads the relationships at path from source and walks them: an entry with a non-empty
		/// w(i, 9) value is handled as a chart, and otherwise an entry with a non-empty w(i, 10)
		/// value is passed with source to owner.q().lq().j under an xl/media/ path.
		/// </summary>
		public void G(WSX source, string path)
		{
			this.relationships.G(source.K(path));
			int relationshipCount = this.relationships.V();
			WSl chartContext = this.owner.q().p();
			for (int i = 0; i < relationshipCount; i++)
			{
				string chartTarget = this.relationships.w(i, 9);
				bool isChart = !pO.YF(chartTarget);
				if (isChart)
				{
					chartTarget = "xl/charts" + cuZ.l(chartTarget, chartTarget.LastIndexOf("/"));
					// A chart relationship whose part is missing from source is skipped without
					// error.
					bool exists = source.E(chartTarget);
					if (exists)
					{
						WcG chart = new WcG(chartContext);
						chart.G(source.K(chartTarget));
						chart.G(cuZ.l(chartTarget, chartTarget.LastIndexOf("/") + 1));
						// The relationship id is stored on the chart so that C() writes the same
						// id back.
						chart.T(this.relationships.q(i));
						this.charts.Add(chart);
					}
				}
				else
				{
					string imageTarget = this.relationships.w(i, 10);
					bool isImage = !pO.YF(imageTarget);
					if (isImage)
					{
						imageTarget = "xl/media/" + cuZ.l(imageTarget, imageTarget.LastIndexOf("/") + 1);
						this.owner.q().lq().j(source, imageTarget);
					}
				}
			}
		}

		/// <summary>
		/// Copies the picture anchor whose from cell matches sourceRange into target, which may be
		/// this drawing, with its from cell moved to targetRange; nothing happens when no anchor
		/// matches.
		/// </summary>
		public void i(WSc target, WcI targetRange, WcI sourceRange)
		{
			WSc.PictureAnchor sourceAnchor = this.FindPictureAnchor(sourceRange);
			bool notFound = null == sourceAnchor;
			if (!notFound)
			{
				WSc.PictureAnchor copy = new WSc.PictureAnchor();
				// A fresh copy is parsed from the source anchor's stored XML, so the source's
				// fields stay unchanged while the copy is edited.
				copy.d((string)this.anchorXml.C(sourceAnchor.AnchorIndex));
				// Within one drawing the existing image id still resolves, so only a copy into
				// another drawing needs relationship work; without it blipAttributes stays null
				// and WriteChildren writes the reader's blip attributes.
				bool otherDrawing = this != target;
				if (otherDrawing)
				{
					// m() must run before m(string), since it fills blipAttributes, which the id
					// replacement edits and WriteChildren later writes on the blip element.
					string relationshipId = copy.m();
					string relationshipType = this.relationships.i(relationshipId);
					string relationshipTarget = this.relationships.h(relationshipId);
					bool isImage = relationshipType.Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/image");
					if (isImage)
					{
						string targetId = null;
						int index = 0;
						// An existing target relationship with the same target path is reused, so
						// copying one picture twice into a drawing adds only one relationship.
						while (index < target.relationships.V())
						{
							string candidateId = target.relationships.q(index);
							string candidateTarget = target.relationships.h(candidateId);
							bool sameTarget = relationshipTarget.Equals(candidateTarget);
							if (sameTarget)
							{
								targetId = candidateId;
								break;
							}
							index++;
						}
						bool missing = (targetId == null);
						if (missing)
						{
							// With no match, a new id one above the target's highest is registered
							// with the source's type and target.
							targetId = WSc.NextRelationshipId(target);
							target.relationships.b(targetId, relationshipType, relationshipTarget);
						}
						copy.m(targetId);
					}
				}
				// Builds the moved anchor XML from the copy's reader, using the source's recorded
				// element paths to find the from and to col and row values.
				string copiedXml = copy.m(sourceAnchor, targetRange);
				// Parsing the rewritten XML refreshes the copy's cell fields and paths, so later
				// lookups on target find it at its new position.
				copy.d(copiedXml);
				string anchorType = (string)this.anchorTypes.C(sourceAnchor.AnchorIndex);
				// Type and XML are appended together and AnchorIndex is set to the new last index,
				// keeping target's parallel lists aligned.
				target.anchorTypes.Add(anchorType);
				target.anchorXml.Add(copiedXml);
				copy.AnchorIndex = target.anchorTypes.O() - 1;
				// The reader is released before storing, as for anchors found while parsing.
				copy.R();
				target.pictureAnchors.Add(copy);
			}
		}

		/// <summary>
		/// True when some picture anchor's from cell matches range under the rules of
		/// PictureAnchor.h.
		/// </summary>
		public bool q(WcI range)
		{
			bool found = null != this.FindPictureAnchor(range);
			return found;
		}

		/// <summary>
		/// At the start of any of the three anchor element kinds it calls Y(); every other element
		/// passes through unhandled.
		/// </summary>
		protected internal override void Wt(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			bool isAnchor = localName.Equals("twoCellAnchor") || localName.Equals("oneCellAnchor") || localName.Equals("absoluteAnchor");
			if (isAnchor)
			{
				this.Y();
			}
		}

		/// <summary>
		/// At the end of an anchor the text returned by q() is stored as its fragment;
		/// absoluteAnchor entries are kept for j() but never become PictureAnchors.
		/// </summary>
		protected internal override void WP(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			bool isAnchor = localName.Equals("twoCellAnchor") || localName.Equals("oneCellAnchor") || localName.Equals("absoluteAnchor");
			if (isAnchor)
			{
				this.anchorTypes.Add(localName);
				this.anchorXml.Add(this.q());
				bool isCellAnchor = localName.Equals("twoCellAnchor") || localName.Equals("oneCellAnchor");
				if (isCellAnchor)
				{
					int index = this.anchorTypes.O() - 1;
					WSc.PictureAnchor anchor = new WSc.PictureAnchor();
					// The fragment is parsed on its own, and the anchor is kept only if a pic
					// element appeared in it; otherwise the object is dropped.
					anchor.d((string)this.anchorXml.C(index));
					bool isPicture = anchor.U();
					if (isPicture)
					{
						anchor.AnchorIndex = index;
						anchor.R();
						this.pictureAnchors.Add(anchor);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first match in list order, so when several anchors share a from cell the
		/// earliest wins; null when none matches.
		/// </summary>
		private WSc.PictureAnchor FindPictureAnchor(WcI range)
		{
			WSc.PictureAnchor result;
			int i = 0;
			while (i < this.pictureAnchors.O())
			{
				WSc.PictureAnchor anchor = (WSc.PictureAnchor)this.pictureAnchors.C(i);
				bool matches = anchor.h(range);
				if (!matches)
				{
					i++;
					continue;
				}
				result = anchor;
				return result;
			}
			result = null;
			return result;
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
		/// Returns "rId" plus one above the highest numeric suffix, e.g. rId2 and rId5 give rId6;
		/// with no relationships highest stays -1 and the result is rId0. Every id must be "rId"
		/// followed by digits, as int.Parse throws otherwise.
		/// </summary>
		private static string NextRelationshipId(WSc drawing)
		{
			int highest = -1;
			for (int i = 0; i < drawing.relationships.V(); i++)
			{
				string id = drawing.relationships.q(i);
				int number = int.Parse(id.Replace("rId", ""));
				bool notHigher = number <= highest;
				if (!notHigher)
				{
					highest = number;
				}
			}
			return "rId" + (highest += 1);
		}

		/// <summary>
		/// Parses one anchor fragment, recording the from and to col and row values and the element
		/// paths where they and the blip occur, and can write the fragment back with those values
		/// moved. d() must come first, since m(), m(string) and m(PictureAnchor, WcI) use the
		/// reader it creates; R() releases that reader.
		/// </summary>
		private sealed class PictureAnchor : Wh
		{
			/// <summary>
			/// Index of this anchor in the owning drawing's anchorTypes and anchorXml lists.
			/// </summary>
			public int AnchorIndex;

			/// <summary>
			/// The cell fields stay 0 when the fragment has no matching col or row element.
			/// </summary>
			private int fromCol = 0;

			private int fromRow = 0;

			private int toCol = 0;

			private int toRow = 0;

			/// <summary>
			/// Filled only by m(); stays null otherwise.
			/// </summary>
			private JQl<WSc.AttributeInfo> blipAttributes;

			private cud<string> elementPath;

			/// <summary>
			/// Paths such as "/xdr:wsDr/xdr:twoCellAnchor/xdr:from/xdr:col", starting at the
			/// wrapper root; null when the element did not appear.
			/// </summary>
			private string fromColPath = null;

			private string fromRowPath = null;

			private string toColPath = null;

			private string toRowPath = null;

			private string blipPath = null;

			private AIf reader = null;

			private bool isPicture = false;

			public PictureAnchor()
			{
			}

			/// <summary>
			/// Starts a new element stack and a reader with this object as handler, then gives it
			/// the fragment wrapped in DrawingHeader and DrawingFooter, so the a and xdr prefixes
			/// the fragment uses are declared.
			/// </summary>
			public void d(string xml)
			{
				this.elementPath = new cud<string>();
				this.reader = new AIf(this, new object());
				this.reader.AV("CacheContent=false");
				this.reader.A(true);
				this.reader.AV("CheckPendingException=false");
				this.reader.Ax(WSc.DrawingHeader() + xml + WSc.DrawingFooter());
			}

			/// <summary>
			/// A second call does nothing because the reader is set to null.
			/// </summary>
			public void R()
			{
				bool open = this.reader != null;
				if (open)
				{
					this.reader.Dispose();
					this.reader = null;
				}
			}

			/// <summary>
			/// Matches on the from cell only: for a single-cell range col and row must equal J and
			/// H; for other ranges with dta of 0 the from cell must lie in J..t and H..L inclusive,
			/// e.g. J=2, t=4, H=1, L=3 matches from col 3, row 2; any other range never matches.
			/// </summary>
			public bool h(WcI range)
			{
				bool result;
				bool singleCell = range.S();
				if (singleCell)
				{
					result = (this.fromCol == range.J && this.fromRow == range.H);
				}
				else
				{
					bool plainRange = (range.dta == 0);
					if (plainRange)
					{
						result = (this.fromCol >= range.J && this.fromCol <= range.t && this.fromRow >= range.H && this.fromRow <= range.L);
					}
					else
					{
						result = false;
					}
				}
				return result;
			}

			/// <summary>
			/// Returns the blip's embed value, matched by local name, or null when there is no
			/// reader, no blip or no embed attribute; on the way it captures every blip attribute
			/// into blipAttributes.
			/// </summary>
			public string m()
			{
				bool hasBlip = this.reader != null && this.blipPath != null && this.reader.AD(this.blipPath);
				string result;
				if (hasBlip)
				{
					this.reader.AL(this.blipPath);
					this.blipAttributes = new JQl<WSc.AttributeInfo>();
					for (int i = 0; i < this.reader.w(); i++)
					{
						string prefix = this.reader.S(i);
						string name = this.reader.w(i);
						string namespaceUri = this.reader.T(i);
						string value = this.reader.j(i);
						this.blipAttributes.Add(new WSc.AttributeInfo(prefix, name, namespaceUri, value));
					}
					for (int j = 0; j < this.blipAttributes.oc(); j++)
					{
						WSc.AttributeInfo attribute = this.blipAttributes.Nu(j);
						bool isEmbed = attribute.LocalName.Equals("embed");
						if (isEmbed)
						{
							result = attribute.Value;
							return result;
						}
					}
				}
				result = null;
				return result;
			}

			/// <summary>
			/// Rewrites the embed attribute with the r prefix and the relationships namespace, or
			/// appends one when absent; blipAttributes must already be filled by m(), and the
			/// change reaches the output only through WriteChildren.
			/// </summary>
			public void m(string relationshipId)
			{
				bool hasBlip = this.reader != null && this.blipPath != null && this.reader.AD(this.blipPath);
				if (hasBlip)
				{
					bool replaced = false;
					for (int i = 0; i < this.blipAttributes.oc(); i++)
					{
						WSc.AttributeInfo attribute = this.blipAttributes.Nu(i);
						bool isEmbed = attribute.LocalName.Equals("embed");
						if (isEmbed)
						{
							replaced = true;
							attribute.Prefix = "r";
							attribute.LocalName = "embed";
							attribute.NamespaceUri = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
							attribute.Value = relationshipId;
							break;
						}
					}
					bool missing = !replaced;
					if (missing)
					{
						this.blipAttributes.Add(new WSc.AttributeInfo("r", "embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationshipId));
					}
				}
			}

			/// <summary>
			/// Writes the anchor element with its name, namespace declarations other than a and
			/// xdr, and attributes, then all descendants through WriteChildren; returns an empty
			/// string once R() has released the reader.
			/// </summary>
			public string m(WSc.PictureAnchor source, WcI targetRange)
			{
				bool noReader = this.reader == null;
				string result;
				if (noReader)
				{
					result = "";
				}
				else
				{
					ckS builder = new ckS();
					this.reader.AL("");
					this.reader.AL(this.reader.m() + "/[1]");
					string rootName = this.reader.U();
					builder.Mg("<").Mg(rootName);
					for (int i = 0; i < this.reader.n(); i++)
					{
						string namespaceName = this.reader.V(i);
						// a and xdr are skipped because DrawingHeader declares them on the wrapper
						// around every stored fragment.
						bool isDefault = (namespaceName.Equals("a") || namespaceName.Equals("xdr"));
						if (!isDefault)
						{
							builder.Mg(" ").Mg(namespaceName).Mg("=\"").Mg(this.reader.x(i)).Mg("\"");
						}
					}
					for (int j = 0; j < this.reader.w(); j++)
					{
						builder.Mg(" ");
						bool hasPrefix = !pO.YF(this.reader.S(j));
						if (hasPrefix)
						{
							builder.Mg(this.reader.S(j)).Mg(":");
						}
						builder.Mg(this.reader.w(j)).Mg("=\"").Mg(this.reader.j(j)).Mg("\"");
					}
					builder.Mg(">");
					this.WriteChildren(builder, 1, source, targetRange);
					builder.Mg("</").Mg(rootName).Mg(">");
					result = builder.ToString();
				}
				return result;
			}

			public bool U()
			{
				bool picture = this.isPicture;
				return picture;
			}

			public void sa(string value)
			{
			}

			public void sN(string value)
			{
			}

			/// <summary>
			/// Pushes the element so CurrentPath in D includes it, and marks the anchor as a
			/// picture on any pic element.
			/// </summary>
			public void I(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
			{
				this.elementPath.Add(qualifiedName);
				bool isPic = localName.Equals("pic");
				if (isPic)
				{
					this.isPicture = true;
				}
			}

			/// <summary>
			/// At each element end it records the path of a blip and, for col and row elements
			/// whose reader.A() value is xdr:from or xdr:to, parses reader.f() with int.Parse and
			/// records that element's path; CurrentPath runs before the pop, so the path ends with
			/// the element itself.
			/// </summary>
			public void D(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
			{
				try
				{
					bool isBlip = localName.Equals("blip");
					if (isBlip)
					{
						this.blipPath = this.CurrentPath();
					}
					bool isCol = localName.Equals("col");
					if (isCol)
					{
						string parent = this.reader.A();
						bool isFrom = parent.Equals("xdr:from");
						if (isFrom)
						{
							this.fromCol = int.Parse(this.reader.f());
							this.fromColPath = this.CurrentPath();
						}
						else
						{
							bool isTo = parent.Equals("xdr:to");
							if (isTo)
							{
								this.toCol = int.Parse(this.reader.f());
								this.toColPath = this.CurrentPath();
							}
						}
					}
					else
					{
						bool isRow = localName.Equals("row");
						if (isRow)
						{
							string parent = this.reader.A();
							bool isFrom = parent.Equals("xdr:from");
							if (isFrom)
							{
								this.fromRow = int.Parse(this.reader.f());
								this.fromRowPath = this.CurrentPath();
							}
							else
							{
								bool isTo = parent.Equals("xdr:to");
								if (isTo)
								{
									this.toRow = int.Parse(this.reader.f());
									this.toRowPath = this.CurrentPath();
								}
							}
						}
					}
				}
				finally
				{
					// Popping in finally keeps the stack aligned even when int.Parse throws on
					// non-numeric text.
					this.elementPath.w(this.elementPath.w() - 1);
				}
			}

			public void se(string value)
			{
			}

			public void ss(int index, string value)
			{
			}

			public void sW(string name, string[] values)
			{
			}

			public void so(string value)
			{
			}

			public void sr(string value)
			{
			}

			public void sv(string value)
			{
			}

			public void sD(string name, string value)
			{
			}

			public void sI(string name, string value)
			{
			}

			/// <summary>
			/// Writes the element at parentPath + "/[position]", its children from position 1, then
			/// its following siblings by recursing with position + 1; the recursion ends at the
			/// first position the reader's AD check rejects, so depth grows with sibling count as
			/// well as nesting.
			/// </summary>
			private void WriteChildren(ckS builder, int position, WSc.PictureAnchor source, WcI targetRange)
			{
				string parentPath = this.reader.m();
				string path = parentPath + "/[" + position + "]";
				bool exists = this.reader.AD(path);
				if (exists)
				{
					this.reader.AL(path);
					string elementName = this.reader.U();
					builder.Mg("<").Mg(elementName);
					path = this.reader.m();
					// The blip element uses blipAttributes when they were captured, so an id set
					// by m(string) is written; every other element copies the reader's attributes.
					bool useReaderAttributes = (!path.Equals(this.blipPath) || null == this.blipAttributes);
					if (useReaderAttributes)
					{
						for (int i = 0; i < this.reader.w(); i++)
						{
							builder.Mg(" ");
							bool hasPrefix = !pO.YF(this.reader.S(i));
							if (hasPrefix)
							{
								builder.Mg(this.reader.S(i)).Mg(":");
							}
							builder.Mg(this.reader.w(i)).Mg("=\"").Mg(this.reader.j(i)).Mg("\"");
						}
					}
					else
					{
						for (int j = 0; j < this.blipAttributes.oc(); j++)
						{
							builder.Mg(" ");
							WSc.AttributeInfo attribute = this.blipAttributes.Nu(j);
							bool hasPrefix = !pO.YF(attribute.Prefix);
							if (hasPrefix)
							{
								builder.Mg(attribute.Prefix).Mg(":");
							}
							builder.Mg(attribute.LocalName).Mg("=\"").Mg(attribute.Value).Mg("\"");
						}
					}
					builder.Mg(">");
					// Element text is written before any child elements.
					this.WriteAnchorValue(builder, path, source, targetRange);
					this.WriteChildren(builder, 1, source, targetRange);
					builder.Mg("</").Mg(elementName).Mg(">");
					// Returning to parentPath is needed before the next sibling, because the
					// recursion into children moved the reader.
					this.reader.AL(parentPath);
					this.WriteChildren(builder, position + 1, source, targetRange);
				}
			}

			/// <summary>
			/// Compares path with the source's recorded paths, which agree because the copy was
			/// parsed from the same XML. From col and row become targetRange.J and H, and to col
			/// and row shift by the same offset so the size is kept, e.g. from col 2, to col 4,
			/// target J 5 gives shift 3, from 5 and to 7. Every other element's text is copied
			/// unchanged.
			/// </summary>
			private void WriteAnchorValue(ckS builder, string path, WSc.PictureAnchor source, WcI targetRange)
			{
				bool isFromCol = path.Equals(source.fromColPath);
				if (isFromCol)
				{
					int colShift = targetRange.J - source.fromCol;
					bool moved = (0 != colShift);
					if (moved)
					{
						this.fromCol = targetRange.J;
						builder.Mg(targetRange.J);
					}
					else
					{
						builder.Mg(this.fromCol);
					}
				}
				else
				{
					bool isFromRow = path.Equals(source.fromRowPath);
					if (isFromRow)
					{
						int rowShift = targetRange.H - source.fromRow;
						bool moved = (0 != rowShift);
						if (moved)
						{
							this.fromRow = targetRange.H;
							builder.Mg(targetRange.H);
						}
						else
						{
							builder.Mg(this.fromRow);
						}
					}
					else
					{
						bool isToCol = path.Equals(source.toColPath);
						if (isToCol)
						{
							int colShift = targetRange.J - source.fromCol;
							bool moved = (0 != colShift);
							if (moved)
							{
								builder.Mg(this.toCol + colShift);
							}
							else
							{
								builder.Mg(this.toCol);
							}
						}
						else
						{
							bool isToRow = path.Equals(source.toRowPath);
							if (isToRow)
							{
								int rowShift = targetRange.H - source.fromRow;
								bool moved = (0 != rowShift);
								if (moved)
								{
									builder.Mg(this.toRow + rowShift);
								}
								else
								{
									builder.Mg(this.toRow);
								}
							}
							else
							{
								builder.Mg(this.reader.f());
							}
						}
					}
				}
			}

			/// <summary>
			/// Joins the open element names outermost first, each preceded by "/"; an empty stack
			/// gives an empty string.
			/// </summary>
			private string CurrentPath()
			{
				ckS builder = new ckS();
				for (int i = 0; i < this.elementPath.w(); i++)
				{
					builder.Mg("/").Mg(this.elementPath.A(i));
				}
				string path = builder.ToString();
				return path;
			}
		}

		/// <summary>
		/// Fields are public and mutable so m(string) can change the embed entry in place within
		/// blipAttributes.
		/// </summary>
		private sealed class AttributeInfo
		{
			public string Prefix;

			public string LocalName;

			public string NamespaceUri;

			public string Value;

			public AttributeInfo(string prefix, string localName, string namespaceUri, string value)
			{
				this.Prefix = prefix;
				this.LocalName = localName;
				this.NamespaceUri = namespaceUri;
				this.Value = value;
			}
		}
	}
}

/*
 * Turns an XML response into output rows. c registers this object with n through n.v and passes
 * the text to n.vM, and x, k and eY then take element starts, element ends and content blocks.
 * Fields under rootPath/entityName collect in elements. A direct child of the entity for which
 * u(fullName) returns true is recorded as a tree in aggregateElements and later flattened into one
 * XML string. When pushOnAggregate is set, each child with that name becomes a line item in
 * lineItems. A finished entity only sets rowReady, and PushRow emits it when the next entity
 * starts or when c ends. pageCount, limit, chunkSize, maxResults and nextPage decide whether
 * rows@next or nextpageoverride is passed to d.nh.
 */
using System;

namespace rno150J {
	/// <summary>
	/// Represents the aggregator used during a read operation
	/// Implements the vW interface to process the response from the API
	/// </summary>
	internal class XYW : XRU, vW {
		/// <summary>
		/// The XmlScanner used to process the raw response xml
		/// </summary>
		internal vX n = new vX();
		/// <summary>
		/// Fields of the current entity, named through BuildName; PushRow reads them and clears the
		/// list afterwards.
		/// </summary>
		private XFW<XRH> elements = new XFW<XRH>();
		/// <summary>
		/// Top-level nodes of the aggregate being recorded; PushAggregateElement and k reach the
		/// open node from the last entry here by following last children.
		/// </summary>
		private XFW<XRH> aggregateElements = new XFW<XRH>();
		/// <summary>
		/// One XRH per pushOnAggregate child of the current entity, each holding that line's fields
		/// in its u list.
		/// </summary>
		private XAZ lineItems = new XAZ();
		private XRH currentElement = null;
		private string currentText = "";
		private string rootPath = "";
		private string entityName = "";
		private string currentPath = "";
		private string aggregateName = "";
		private string nameAttribute = "";
		private string typeAttribute = "";
		private string pushOnAggregate = "";
		private string lineFilter = "";
		private string lineKey = "";
		private string collectionIdName = "LineId";
		private Exception error = null;
		/// <summary>
		/// -1 stands for no limit; every limit test also requires limit &gt;= 1, so a limit of 0
		/// behaves the same as -1.
		/// </summary>
		private int limit = -1;
		/// <summary>
		/// Starts from the page input and is raised in PushRow: once per entity in line mode, and
		/// once per pushed entity otherwise.
		/// </summary>
		private int pageCount = 0;
		private int nextPage = 1;
		private int depth = 0;
		/// <summary>
		/// Holds the value of depth when the aggregate element opened; k compares against it to
		/// detect that the enclosing entity has closed.
		/// </summary>
		private int aggregateDepth = 0;
		/// <summary>
		/// Count of open nodes in the aggregate tree; at 0 the next pushed node becomes a new
		/// top-level entry.
		/// </summary>
		private int aggregateLevel = 0;
		private int chunkSize = 500;
		private int totalCount = 0;
		/// <summary>
		/// Filled from the QueryResponse maxResults attribute. Any value other than chunkSize marks
		/// the last page and suppresses next-page values, so a reply without QueryResponse (0
		/// against 500) never asks for more.
		/// </summary>
		private int maxResults = 0;
		/// <summary>
		/// Set by k when an entity, or in line mode a line, closes; the push itself waits for the
		/// next entity start or the end of c.
		/// </summary>
		private bool rowReady = false;
		private bool inAggregate = false;
		private bool rowPushed = false;
		private bool hideLineTotals = false;
		
		public XYW(XqY cfg) {
			this.d = cfg;
			if (XUG.DB(base.d.Bg("limit")) || this.limit != -1)
			{
			} else
			{
				this.limit = XUG.DM(base.d.Bg("limit"));
			}

			if (XUG.DB(base.d.Bg("chunksize")))
			{
			} else
			{
				this.chunkSize = XUG.DM(base.d.Bg("chunksize"));
			}

			if (XUG.DB(base.d.Bg("page")))
			{
			} else
			{
				// A page value shifts both counters. If XUG.DM gives 1 for page, then with the
				// default chunk size nextPage is 501 and pageCount is 1.
				this.nextPage = (XUG.DM(base.d.Bg("page")) + this.chunkSize);
				this.pageCount = XUG.DM(base.d.Bg("page"));
			}

			if (XUG.DB(base.d.Bg("hidelinetotals")))
			{
			} else
			{
				this.hideLineTotals = XUG.Ce(base.d.Bg("hidelinetotals"), false);
			}

			// A blank collectionidname input keeps the "LineId" default.
			if (!XUG.DB(base.d.Bg("collectionidname")))
			{
				this.collectionIdName = base.d.Bg("collectionidname");
			}
		}

		/// <summary>
		/// Parses the given response and pushes the rows found below the given root path and entity.
		/// </summary>
		/// <param name="rootPath"></param>
		/// <param name="entityName"></param>
		/// <param name="xmlResponse"></param>
		public void c(string rootPath, string entityName, string xmlResponse)
		{
			// rootPath and entityName have to be stored before n.vM runs, because x and k compare
			// every path against them during the parse.
			this.rootPath = rootPath;
			this.entityName = entityName;
            this.n.v(this);
            this.n.T(false);
            this.n.l(false);
            this.n.vM(xmlResponse);
			// The last entity has no following sibling to trigger its push in x, so it is pushed
			// here.
			if (this.rowReady)
			{
				PushRow();
			}

			if (this.error == null)
			{
			} else
			{
				// Errors recorded during the parse are raised only after the PushRow above, which
				// writes nothing once error is set. An XeW is rethrown with its own code, and any
				// other exception is wrapped under "xml".
				if (this.error is XeW)
				{
					throw (XeW)this.error;
				}

				throw new XeW("xml", XUG.Wx(this.error));
			}

			// When no row was pushed but the page was full (maxResults equal to chunkSize) and the
			// limit was not reached, nextpageoverride is set to nextPage and d.BL is still called,
			// so a full page whose rows were all filtered out can lead on to the next page.
			if (this.rowPushed || this.pageCount >= this.limit && this.limit >= 1 || this.maxResults != this.chunkSize)
			{
			} else
			{
				base.d.nh("nextpageoverride", this.nextPage.ToString());
				base.d.BL();
			}

		}

		/// <summary>
		/// Called from the source whenever more data has been read from the response and is available in the given array
		/// </summary>
		/// <param name="byteArray"></param>
		public void eY(byte[] byteArray)
		{
			try {
				if (this.error == null)
				{
					// Content accumulates across calls until x or k resets currentText, so a value
					// split over several blocks is joined. Once error is set, further blocks are
					// ignored, and a decoding failure clears the partial text and stores the
					// exception for c to raise.
					if (this.currentText != null)
					{
                        this.currentText += XUG.Cq(byteArray, "utf-8");
					}
				}
			}
			catch (Exception ex) {
				this.currentText = "";
				this.error = ex;
			}
		}

		/// <summary>
		/// Not used by this aggregator
		/// </summary>
		/// <param name="newUrl"></param>
		public void ed(string newUrl)
		{
		}

		/// <summary>
		/// Not used by this aggregator
		/// </summary>
		/// <param name="newResourcePath"></param>
		public void eO(string newResourcePath)
		{
		}

		/// <summary>
		/// Not used by this aggregator
		/// </summary>
		/// <param name="httpCode"></param>
		/// <param name="httpMessage"></param>
		public void @as(int httpCode, string httpMessage)
		{
		}

		/// <summary>
		/// Not used by this aggregator
		/// </summary>
		/// <param name="httpHeadersName"></param>
		/// <param name="httpHeadersValue"></param>
		public void aF(string httpHeadersName, string[] httpHeadersValue)
		{
		}

		/// <summary>
		/// Not used by this aggregator
		/// </summary>
		/// <param name="newSessionId"></param>
		public void eZ(string newSessionId)
		{
		}

		/// <summary>
		/// Not used by this aggregator
		/// </summary>
		/// <param name="newQbXml"></param>
		public void hI(string newQbXml)
		{
		}

		/// <summary>
		/// Not used by this aggregator
		/// </summary>
		/// <param name="newTicketString"></param>
		public void ha(string newTicketString)
		{
		}

		/// <summary>
		/// Not used by this aggregator
		/// </summary>
		/// <param name="etag"></param>
		/// <param name="lastModifiedDowloadString"></param>
		public void aJ(string etag, string lastModifiedDowloadString)
		{
		}

		/// <summary>
		/// Not used by this aggregator
		/// </summary>
		/// <param name="inServerDate"></param>
		/// <param name="inStringUTC"></param>
		public void aU(string inServerDate, string inStringUTC)
		{
		}

		/// <summary>
		/// Called from the source whenever another element is found in the response XML
		/// </summary>
		/// <param name="tempNS"></param>
		/// <param name="nodeName"></param>
		/// <param name="fullName"></param>
		/// <param name="hasAttributes"></param>
		public void x(string tempNS, string nodeName, string fullName, bool hasAttributes)
		{
			// currentPath lists the open elements with prefixes removed, e.g.
			// /IntuitResponse/QueryResponse/Invoice; k removes the last segment again.
			this.currentPath += "/" + StripPrefix(fullName);
			this.currentText = "";
			this.nameAttribute = this.n.z("name");
			this.typeAttribute = this.n.z("type");
			// Reaching another rootPath/entityName element means the previous entity is complete,
			// so its pending row is pushed before this entity's fields start to collect.
			if (this.currentPath.Equals(this.rootPath + "/" + this.entityName))
			{
				if (this.rowReady)
				{
					PushRow();
					this.rowReady = false;
				}

			}

            this.depth++;
			// The QueryResponse attributes set the paging state: if XUG.DM reads startPosition as
			// 501, a chunkSize of 500 gives nextPage 1001. A failure while reading them is stored
			// in error rather than thrown.
			if (fullName.Equals("QueryResponse"))
			{
				try
				{
                    for (int ia = 0; ia < this.n.T(); ia++)
					{
                        if (this.n.X(ia).Equals("startPosition"))
						{
                            this.nextPage = (XUG.DM(this.n.c(ia)) + this.chunkSize);
						}
						else
						{
                            if (this.n.X(ia).Equals("totalCount"))
							{
                                this.totalCount = XUG.DM(this.n.c(ia));
							}
							else
							{
                                if (this.n.X(ia).Equals("maxResults"))
								{
                                    this.maxResults = XUG.DM(this.n.c(ia));
								}
							}
						}

					}

				}
				catch (Exception ex)
				{
					this.error = ex;
				}
			}

			// An element that is neither the entity nor inside the open aggregate ends that
			// aggregate. Its tree is serialized with a two-space indent and wrapped in a
			// "<name>Aggregate" element unless XUG.DB flags the text. It is then stored as one
			// field, and the aggregate state is reset.
			if (this.inAggregate && !this.currentPath.Equals(this.rootPath + "/" + this.entityName) && !this.currentPath.StartsWith(this.rootPath + "/" + this.entityName + "/" + this.aggregateName))
			{
				string tempAgg = BuildAggregateXml(this.aggregateElements, "  ");
				if (!XUG.DB(tempAgg))
				{
					tempAgg = "<" + this.aggregateName + "Aggregate>\r\n" + tempAgg + "</" + this.aggregateName + "Aggregate>";
				}

				this.elements.Add(new XRH(this.aggregateName + "Aggregate", tempAgg, this.nameAttribute, this.typeAttribute));
				this.aggregateLevel = 0;
				this.aggregateElements.Clear();
				this.inAggregate = false;
				this.aggregateName = "";
			}

			// Without pushOnAggregate, or outside the entity, a direct child of the entity
			// accepted by u(fullName) opens an aggregate under a synthetic Row node. Deeper
			// elements inside an open aggregate become child nodes.
			if (XUG.DB(this.pushOnAggregate) || !this.currentPath.StartsWith(this.rootPath + "/" + this.entityName))
			{
				if (this.currentPath.Equals(this.rootPath + "/" + this.entityName + "/" + fullName) && u(fullName))
				{
					this.aggregateDepth = this.depth;
					this.aggregateName = fullName;
					this.inAggregate = true;
					PushAggregateElement("Row");
				}
				else
				{
					if (this.inAggregate)
					{
						PushAggregateElement(fullName);
					}

				}

			}
			else {
				// In line mode each pushOnAggregate child directly under the entity starts a new
				// line item named after the element.
				if (this.currentPath.Equals(this.rootPath + "/" + this.entityName + "/" + this.pushOnAggregate))
				{
					this.lineItems.Add(new XRH(fullName));
				}

			}
		}

		/// <summary>
		/// Called from the source whenever an element ends in the response XML
		/// </summary>
		/// <param name="tempNS"></param>
		/// <param name="nodeName"></param>
		/// <param name="fullName"></param>
		/// <param name="hasAttributes"></param>
		public void k(string tempNS, string nodeName, string fullName, bool hasAttributes)
		{
			// The path is popped before the checks below, so from here on currentPath names the
			// parent of the closing element.
			this.currentPath = XFY.E(this.currentPath, 0, this.currentPath.LastIndexOf("/"));
			this.depth--;
			// An ErrorDesc directly inside /RestResponse/Error is recorded as an XeW with code
			// "500" and the element's text, and c raises it later.
			if (this.currentPath.Equals("/RestResponse/Error") && fullName.Equals("ErrorDesc"))
			{
				this.error = new XeW("500", this.currentText);
			}

			if (this.inAggregate)
			{
				if (fullName.Equals(this.aggregateName))
				{
					PopAggregateElement("Row");
				}
				else
				{
					// The node to fill is found the same way PushAggregateElement finds a parent:
					// start from the last top-level node and follow the last child aggregateLevel
					// - 1 times. For example, Row plus one open child gives aggregateLevel 2, so
					// one step reaches that child.
					XRH tempAx = this.aggregateElements.N();
					if (this.aggregateLevel != 0)
					{
						for (int i = 0; i < this.aggregateLevel - 1; i++)
						{
							tempAx = tempAx.u.N();
						}
					}

					tempAx.h = this.currentText;
					if (!XUG.DB(this.nameAttribute))
					{
						tempAx.A = this.nameAttribute;
					}

					if (!XUG.DB(this.typeAttribute))
					{
						tempAx.P = this.typeAttribute;
					}

					PopAggregateElement(fullName);
				}

			}
			else
			{
				// In line mode, a value under a line, or a closing pushOnAggregate element
				// directly under the entity, goes into the XRH from lineItems.m(). Any other value
				// under the entity goes into elements.
				if (!XUG.DB(this.pushOnAggregate) && (this.currentPath.StartsWith(this.rootPath + "/" + this.entityName + "/" + this.pushOnAggregate) || this.currentPath.Equals(this.rootPath + "/" + this.entityName) && this.pushOnAggregate.Equals(fullName)))
				{
					XRH tempLine = (XRH)this.lineItems.m();
					tempLine.u.Add(new XRH(BuildName(fullName), this.currentText, this.nameAttribute, this.typeAttribute));
				}
				else
				{
					if (this.currentPath.StartsWith(this.rootPath + "/" + this.entityName))
					{
						this.elements.Add(new XRH(BuildName(fullName), this.currentText, this.nameAttribute, this.typeAttribute));
					}

				}

			}

			// A row becomes ready when the entity itself closes directly under rootPath, or in
			// line mode when a pushOnAggregate element closes anywhere under rootPath.
			if (this.currentPath.Equals(this.rootPath) && fullName.Equals(this.entityName) && XUG.DB(this.pushOnAggregate))
			{
				this.rowReady = true;
			}
			else
			{
				if (!XUG.DB(this.pushOnAggregate) && this.currentPath.StartsWith(this.rootPath) && this.pushOnAggregate.Equals(fullName))
				{
					this.rowReady = true;
				}

			}

			// When the entity closes while an aggregate is still open, depth drops below
			// aggregateDepth - 1. For example, with the aggregate at depth 4, the entity closing
			// leaves depth 2, so the aggregate is stored here. Unlike the flush in x, this one
			// uses no indent and no wrapper element, and its name goes through BuildName.
			if (this.inAggregate && this.depth < this.aggregateDepth - 1)
			{
				string tempAgg1 = BuildAggregateXml(this.aggregateElements, "");
				this.elements.Add(new XRH(BuildName(this.aggregateName + "Aggregate"), tempAgg1, this.nameAttribute, this.typeAttribute));
				this.aggregateLevel = 0;
				this.aggregateElements.Clear();
				this.inAggregate = false;
				this.aggregateName = "";
			}

			// Fields collected for an element under rootPath that did not produce a ready row are
			// dropped here, so they cannot leak into the next entity.
			if (this.currentPath.Equals(this.rootPath) && !this.rowReady && this.elements.b() > 0)
			{
				this.elements.Clear();
			}

			this.currentText = "";
			this.nameAttribute = "";
			this.typeAttribute = "";
		}

		/// <summary>
		/// Fields directly under the entity keep their bare name. Deeper fields get the part of
		/// currentPath below rootPath/entityName, passed through XUG.K with "/" and "_", followed
		/// by "_" and the name.
		/// </summary>
		private string BuildName(string X) {
			string tempStr = StripPrefix(X);
			if (this.currentPath.Length > (this.rootPath + "/" + this.entityName).Length)
			{
				tempStr = XUG.K(XFY.A(this.currentPath, (this.rootPath + "/" + this.entityName).Length + 1), "/", "_") + "_" + tempStr;
			}

			return tempStr;
		}

		private void AddValue(string X, string Y) {
			SetValue(X, Y, true);
		}

		/// <summary>
		/// Does nothing once error is set. Values outside aggregates whose names do not end in
		/// Aggregate go through XUG.WD first. The incremental flag picks the name with a "#"
		/// suffix, which AddValue uses, instead of the plain name; a failure is stored in error.
		/// </summary>
		private void SetValue(string X, string Y, bool incremental) {
			try
			{
				if (this.error == null)
				{
					if (!(this.inAggregate || X.EndsWith("Aggregate")))
					{
						Y = XUG.WD(Y);
					}

					if (incremental)
					{
                        base.d.nh(X + "#", Y);
					} else {
                        base.d.nh(X, Y);
					}
				}
			}
			catch (System.Exception ex)
			{
				this.error = ex;
			}
		}

		private void PushRow() {
			try
			{
				if (this.error == null)
				{
					
					// Line mode emits one row per line item. Each row repeats all entity-level
					// fields and then adds that line's fields, and pageCount rises once per entity
					// rather than once per line.
					if (!XUG.DB(this.pushOnAggregate))
					{
                        this.pageCount++;
                        int lineNumber = 1;
						
						for (int i = 0; i < this.lineItems.c(); i++)
						{
							
							string tempUniqueValue = "";
							bool matches = true;
							bool hasLineId = false;
							string detailType = "Line";
							XRH lineXrh = (XRH)this.lineItems.D(i);
							
							for (int j = 0; j < this.elements.b(); j++)
							{
								
								XRH tempEx = this.elements.A(j);
								// The entity's Id is also written under the entityname value plus
								// "Id", e.g. InvoiceId for Invoice, so every line row carries its
								// parent id.
								if (tempEx.T.Equals("Id"))
								{
									tempUniqueValue = tempEx.h;
									AddValue(base.d.Bg("entityname") + "Id", tempUniqueValue);
								}

								AddValue(tempEx.T, tempEx.h);
                                // Reference fields also get _Name and _Type values from the name
                                // and type attributes captured for that element.
                                if (tempEx.T.EndsWith("Ref"))
                                {
                                    if (!XUG.DB(tempEx.A))
                                    {
                                        AddValue(tempEx.T + "_Name", tempEx.A);
                                    }

                                    if (!XUG.DB(tempEx.P))
                                    {
                                        AddValue(tempEx.T + "_Type", tempEx.P);
                                    }
                                }

							}

							
							for (int j = 0; j < lineXrh.u.b(); j++)
							{
								
								XRH tempEx = lineXrh.u.A(j);
								// The lineKey field supplies the line's id under collectionIdName.
								// A lineFilter that does not match clears matches, so this field,
								// the later fields of the line and the line itself are not
								// emitted.
								if (tempEx.T.Equals(this.lineKey))
								{
									
									if (!(XUG.DB(this.lineFilter) || tempEx.h.Equals(this.lineFilter)))
									{
										matches = false;
									}

									if (matches)
									{
										hasLineId = true;
										SetValue(this.collectionIdName, tempEx.h, false);
									}

								} else
								{
									// A detail type value ending in Detail is shortened with XFY.E
									// at the index of its first "Detail"; the result prefixes the
									// ids of lines that have no lineKey value.
									if (tempEx.T.EndsWith("DetailType") && !XUG.DB(tempEx.h))
									{
										detailType = tempEx.h;
										if (detailType.EndsWith("Detail"))
										{
											detailType = XFY.E(detailType, 0, detailType.IndexOf("Detail"));
										}

									}

								}

								if (matches)
								{
									
									AddValue(tempEx.T, tempEx.h);
									
									if (tempEx.T.EndsWith("Ref"))
									{
										if (!XUG.DB(tempEx.A))
										{
											AddValue(tempEx.T + "_Name", tempEx.A);
										}

										if (!XUG.DB(tempEx.P))
										{
											AddValue(tempEx.T + "_Type", tempEx.P);
										}

									}

								}

							}

							if (!(this.pageCount > this.limit && this.limit >= 1) && matches)
							{
								if (!hasLineId)
								{
                                    SetValue(this.collectionIdName, detailType + " " + lineNumber++, false);
								}

                                if (hasLineId || !this.hideLineTotals)
                                {
                                    // rows@next is written only while under the limit and while
                                    // the page is full, meaning maxResults equals chunkSize.
                                    if (this.pageCount >= this.limit && this.limit >= 1 || this.maxResults != this.chunkSize)
                                    {
                                    } else
                                    {
                                        base.d.nh("rows@next", this.nextPage.ToString());
                                    }

                                    base.d.BL();
                                    this.rowPushed = true;
                                } else
                                {
                                    base.d.Be().LO("*");
                                }

							} else
							{
								base.d.Be().LO("*");
							}

						}

					} else
					{
						
						// Entity mode writes every collected field and then pushes one row if the
						// limit still allows it.
						for (int i = 0; i < this.elements.b(); i++)
						{
							
							XRH tempEx = this.elements.A(i);
							AddValue(tempEx.T, tempEx.h);
							if (tempEx.T.EndsWith("Ref"))
							{
								if (!XUG.DB(tempEx.A))
								{
									AddValue(tempEx.T + "_Name", tempEx.A);
								}

								if (!XUG.DB(tempEx.P))
								{
									AddValue(tempEx.T + "_Type", tempEx.P);
								}

							}

						}

						if (!(this.pageCount > this.limit && this.limit >= 1))
						{
                            this.pageCount++;
                            if (this.pageCount >= this.limit && this.limit >= 1 || this.maxResults != this.chunkSize)
                            {
                            } else
                            {
                                base.d.nh("rows@next", this.nextPage.ToString());
                            }

                            base.d.BL();
                            this.rowPushed = true;
						} else
						{
							base.d.Be().LO("*");
						}

					}

				}

			}
			catch (System.Exception ex)
			{
				this.error = ex;
			}

			// Both collections are cleared even when an error stopped the push, so the next entity
			// starts empty.
			this.lineItems.Clear();
			this.elements.Clear();
		}

		/// <summary>
		/// At level 0 the node becomes a new top-level entry. Otherwise it becomes a child of the
		/// deepest open node, reached by following the last child aggregateLevel - 1 times from the
		/// last top-level node.
		/// </summary>
		private void PushAggregateElement(string X) {
			if (this.aggregateLevel == 0)
			{
				this.aggregateElements.Add(new XRH(X));
			}
			else
			{
				
				XRH tempAx = this.aggregateElements.N();
				for (int i = 0; i < this.aggregateLevel - 1; i++)
				{
					tempAx = tempAx.u.N();
				}

				tempAx.u.Add(new XRH(X));
			}

            this.aggregateLevel++;
		}

		/// <summary>
		/// Only the level drops; the node stays in the tree so BuildAggregateXml can serialize it
		/// later.
		/// </summary>
		private void PopAggregateElement(string X) {
            this.aggregateLevel--;
		}

		/// <summary>
		/// Writes each node as an element named T, containing its text h if present and otherwise
		/// its u children one indent deeper. For example, with indent "  " a Row holding Amount 5
		/// gives "  &lt;Row&gt;\r\n    &lt;Amount&gt;5&lt;/Amount&gt;\r\n  &lt;/Row&gt;\r\n".
		/// </summary>
		private string BuildAggregateXml(XFW<XRH> depthVal, string xmlIndent) {
			
			XOW sb = new XOW();
			for (int i = 0; i < depthVal.b(); i++)
			{
				
				XRH tempXRH = depthVal.A(i);
				
				// A Row node with no children ends the whole loop, so no node after it at this
				// level is written.
				if (!XUG.DB(tempXRH.T) && tempXRH.T.Equals("Row") && tempXRH.u.b() == 0)
				{
					break;
				}
				
				if (!XUG.DB(tempXRH.T))
				{
					sb.CB(xmlIndent + "<" + tempXRH.T + ">");
				}
				
				if (!XUG.DB(tempXRH.h))
				{
					sb.CB(tempXRH.h);
				} else
				{
					
					string childStr = BuildAggregateXml(tempXRH.u, xmlIndent + "  ");
					if (!XUG.DB(childStr))
					{
						sb.CB("\r\n" + childStr + xmlIndent);
					}

				}

				if (!XUG.DB(tempXRH.T))
				{
					sb.CB("</" + tempXRH.T + ">\r\n");
				}

			}

			string rtnStr = sb.ToString();
			return rtnStr;
		}

		/// <summary>
		/// Names without ':' are returned unchanged; otherwise XFY.A is given the position just
		/// after the first ':'.
		/// </summary>
		private string StripPrefix(string X) {
			string retitem;
			if (X.IndexOf(":") != -1)
			{
				retitem = XFY.A(X, X.IndexOf(":") + 1);
			} else
			{
				retitem = X;
			}

			return retitem;
		}

		/// <summary>
		/// Sets the name of the element whose children are pushed as separate rows.
		/// </summary>
		/// <param name="X"></param>
		public void b(string X) {
			this.pushOnAggregate = X;
		}

		/// <summary>
		/// Sets the name of the element that identifies each line.
		/// </summary>
		/// <param name="X"></param>
		public void S(string X) {
			this.lineKey = X;
		}

		/// <summary>
		/// Whether or not a row has been pushed.
		/// </summary>
		/// <returns></returns>
		public bool p() {
			return this.rowPushed;
		}

		/// <summary>
		/// Total count of objects that the query returned on the last page.
		/// </summary>
		/// <returns></returns>
		public int u() {
			return this.totalCount;
		}

	}

}

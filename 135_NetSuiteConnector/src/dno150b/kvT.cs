using dno150b;
using System;
using System.Collections;
namespace dno150b
{
	internal class kvT : kWg, vg
	{
		private kue parser;
		private kBe<kWi> records = null;
		private kBe<string> recordPaths = new kBe<string>();
		private kBe<string> statusPaths = new kBe<string>();
		private kBe<string> aggregatePaths = new kBe<string>();
		private kBe<string> rowPaths = new kBe<string>();
		private kBe<kWi> statusNodes = new kBe<kWi>();
		/// <summary>
		/// Attribute name and value pairs an element must carry before capture begins; null
		/// disables filtering.
		/// </summary>
		private kBx<string, string> attributeFilters = null;
		private kTf textBuffer = new kTf();
		/// <summary>
		/// Both paths start as "" and gain "/name" per open element. The original-case copy
		/// supplies node names to FindNode, and the lower-case copy is used for every path
		/// comparison.
		/// </summary>
		private string currentPath = "";
		private string currentPathLower = "";
		/// <summary>
		/// Lower-case path of the element where capture began; capture ends once the current path
		/// no longer starts with it.
		/// </summary>
		private string capturePath = "";
		private string searchId = "";
		/// <summary>
		/// Compared against the lower-case current path with a child name appended, so it must be
		/// lower-case and end with '/'.
		/// </summary>
		private string searchResultPath = "/envelope/body/searchresponse/searchresult/";
		private string tablePrefix = "";
		private string expandElement = "";
		private string aggregatePostfix = "Aggregate";
		private System.Exception error = null;
		private bool includeStatus = false;
		/// <summary>
		/// Set when a row-path element ends; the record is written later, at the next start element
		/// or after parsing.
		/// </summary>
		private bool recordPending = false;
		private bool writeRows = false;
		private bool capturing = false;
		private bool warningsAsErrors = false;
		private bool keepRawXml = false;
		private bool includeSearchId = true;
		/// <summary>
		/// Paging values read from the search result; the row-limit formula (pageIndex - 1) *
		/// pageSize + rowCount treats pageIndex as 1-based.
		/// </summary>
		private int totalRecords = 0;
		private int pageSize = 0;
		private int totalPages = 0;
		private int pageIndex = 0;
		/// <summary>
		/// Counts rows seen in all documents this instance has parsed, including rows skipped by
		/// the limit.
		/// </summary>
		private int rowCount = 0;
		/// <summary>
		/// Zero means no row limit.
		/// </summary>
		private int maxRows = 0;
		public kvT(klN connection)
		{
			this.x = connection;
			// warningsAsErrors keeps its false default when kJe.kx reports true for the setting.
			bool skip = kJe.kx(connection.NA("countwarningsaserrors"));
			if (!skip)
			{
				this.warningsAsErrors = kJe.b(connection.NA("countwarningsaserrors"), false);
			}
			this.L(connection.gZ());
		}
		/// <summary>
		/// Parses with no attribute filters and with row writing on.
		/// </summary>
		public void k(string xml, kBe<string> paths)
		{
			this.I(xml, paths, null, true);
		}
		/// <summary>
		/// Each call replaces the parser, record list and record paths. The row counter, paging
		/// values, search id and error are not reset.
		/// </summary>
		public void I(string xml, kBe<string> paths, kBx<string, string> filters, bool write)
		{
			this.parser = new kue(this, this);
			this.records = new kBe<kWi>();
			this.writeRows = write;
			this.recordPaths = paths;
			// With no row paths set through R, the record paths double as row paths; once rowPaths
			// holds entries, later calls keep them.
			bool skip = !(this.rowPaths.H() == 0);
			if (!skip)
			{
				this.rowPaths = this.recordPaths;
			}
			this.attributeFilters = filters;
			this.parser.U(this);
			this.parser.xU(false);
			this.parser.xG(false);
			this.parser.W(false);
			this.parser.i(xml);
			// The last record of a document has no following start element to write it, so it is
			// written here.
			skip = !this.recordPending;
			if (!skip)
			{
				// Skips the write once maxRows rows have been reached across pages. Example:
				// maxRows 100, pageSize 50, pageIndex 2, rowCount 49 gives 99 < 100, so the row is
				// written; at rowCount 50 it is not. rowCount still grows either way.
				skip = (this.maxRows > 0 && (this.maxRows <= 0 || !(this.maxRows > (this.pageIndex - 1) * this.pageSize + this.rowCount)));
				if (!skip)
				{
					this.WriteRecord(this.records.U());
				}
				this.rowCount++;
			}
			// A stored kle is rethrown as it is; any other exception is wrapped in a kle with code
			// "500".
			skip = (this.error == null);
			if (!skip)
			{
				skip = !(this.error is kle);
				if (!skip)
				{
					throw (kle)this.error;
				}
				throw new kle("500", kJe.TP(this.error));
			}
		}
		private void WritePaging()
		{
			// Writes nothing unless all four counters are non-zero. When includeSearchId is set,
			// kJe.kx on the search id must also be false.
			bool skip = this.totalRecords == 0 || this.pageSize == 0 || this.totalPages == 0 || this.pageIndex == 0 || (!this.includeSearchId || kJe.kx(this.searchId)) && this.includeSearchId;
			if (!skip)
			{
				// With no row limit, or a limit above totalRecords, the next page is offered while
				// pages remain.
				skip = (this.maxRows != 0 && this.maxRows <= this.totalRecords || !(this.totalPages > this.pageIndex));
				if (!skip)
				{
					skip = !this.includeSearchId;
					if (!skip)
					{
						this.x.QQ("searchId", this.searchId);
					}
					this.x.QQ("pageIndex", string.Concat(this.pageIndex + 1));
				}
				else
				{
					// With a limit at or below totalRecords, the next page is offered only while
					// the limit exceeds the rows already paged. Example: totalRecords 120,
					// pageSize 50, maxRows 80: pageIndex 1 gives 80 > 50, so page 2 is offered;
					// pageIndex 2 gives 80 > 100 false, so nothing is offered.
					skip = (this.maxRows > this.totalRecords || !(this.maxRows > this.pageIndex * this.pageSize));
					if (!skip)
					{
						skip = !this.includeSearchId;
						if (!skip)
						{
							this.x.QQ("searchId", this.searchId);
						}
						this.x.QQ("pageIndex", string.Concat(this.pageIndex + 1));
					}
				}
			}
		}
		/// <summary>
		/// The parser callbacks from here to xe do nothing.
		/// </summary>
		public void gN(string value)
		{
		}
		public void gK(string value)
		{
		}
		public void xf(int code, string value)
		{
		}
		public void xx(string name, string[] values)
		{
		}
		public void gj(string value)
		{
		}
		public void gv(string value)
		{
		}
		public void gl(string value)
		{
		}
		public void xQ(string name, string value)
		{
		}
		public void xe(string name, string value)
		{
		}
		public void w(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			// A new element after a row path ended means the pending record is complete, so it is
			// written before the path changes.
			bool skip = !this.recordPending;
			if (!skip)
			{
				skip = (this.maxRows > 0 && (this.maxRows <= 0 || !(this.maxRows > (this.pageIndex - 1) * this.pageSize + this.rowCount)));
				if (!skip)
				{
					this.WriteRecord(this.records.U());
				}
				this.rowCount++;
				this.recordPending = false;
			}
			kWi node = null;
			string name = this.LocalName(qualifiedName);
			this.currentPath = this.currentPath + "/" + name;
			this.currentPathLower = this.currentPathLower + "/" + name.ToLower();
			skip = !this.rowPaths.Contains(this.currentPathLower);
			if (!skip)
			{
				this.records.Add(new kWi());
			}
			// A record path starts capture only when no capture is already running, so record
			// paths nested inside a captured record become ordinary child nodes.
			skip = this.capturing;
			if (!skip)
			{
				skip = !this.recordPaths.Contains(this.currentPathLower);
				if (!skip)
				{
					bool matched = true;
					skip = (this.attributeFilters == null);
					if (!skip)
					{
						// Every filter must pass. For each filter, the first attribute whose name
						// passes kTu.y decides, and only an exact value match keeps matched true.
						// A missing attribute or a wrong value ends the loop with matched false.
						// Example: filter type="a" against an attribute type="b" fails, and no
						// capture starts.
						kBH filters = this.attributeFilters.X();
						while (filters.NP())
						{
							string filterName = (string)filters.Nr();
							string filterValue = this.attributeFilters.a(filterName);
							matched = false;
							int count = this.parser.H().T();
							for (int i = 0; i < count; i++)
							{
								kui attribute = (kui)this.parser.H().S(i);
								skip = !kTu.y(filterName, attribute.M());
								if (!skip)
								{
									skip = !filterValue.Equals(attribute.a());
									if (!skip)
									{
										matched = true;
									}
									break;
								}
							}
							skip = matched;
							if (!skip)
							{
								break;
							}
						}
					}
					skip = !matched;
					if (!skip)
					{
						this.capturing = true;
						this.capturePath = this.currentPathLower;
						// The node from records.U() becomes the capture root and takes this
						// element's local name and prefix.
						node = this.records.U();
						node.o = name;
						node.v = this.Prefix(qualifiedName);
					}
				}
			}
			skip = !this.capturing;
			if (!skip)
			{
				// A null node here means the element is nested inside a capture. Its parent is
				// found by cutting "/name" off both paths; for example "/a/b/c" with name "c"
				// becomes "/a/b".
				skip = !(node == null);
				if (!skip)
				{
					node = this.FindNode(kTu.S(this.currentPathLower, 0, this.currentPathLower.Length - name.Length - 1), kTu.S(this.currentPath, 0, this.currentPath.Length - name.Length - 1));
					kWi child = new kWi();
					child.o = name;
					child.v = this.Prefix(qualifiedName);
					node.I.Add(child);
					node = child;
				}
				// Attributes go into W. When raw XML is kept, the second attribute value also goes
				// into S, which AppendRawXml reads back as the attribute prefix.
				int count = this.parser.H().T();
				skip = (count <= 0);
				if (!skip)
				{
					for (int i = 0; i < count; i++)
					{
						kui attribute = (kui)this.parser.H().S(i);
						node.W.V(attribute.M(), attribute.a());
						skip = !this.keepRawXml;
						if (!skip)
						{
							node.S.V(attribute.M(), attribute.b());
						}
					}
				}
			}
			skip = !(this.error == null);
			if (!skip)
			{
				// A status element gets a new node whose name is its "type" attribute, matched
				// case-sensitively. It defaults to "WARN" when that attribute is absent.
				skip = !(this.statusPaths.Contains(this.currentPathLower) && this.error == null);
				if (!skip)
				{
					kWi status = new kWi();
					string statusType = "WARN";
					int count = this.parser.H().T();
					for (int i = 0; i < count; i++)
					{
						kui attribute = (kui)this.parser.H().S(i);
						skip = !attribute.M().Equals("type");
						if (!skip)
						{
							statusType = attribute.a();
							break;
						}
					}
					status.o = statusType;
					this.statusNodes.Add(status);
				}
			}
		}
		public void A(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			string name = this.LocalName(qualifiedName);
			bool skip = !(this.error == null);
			if (!skip)
			{
				// Paging fields are read only at their exact paths under searchResultPath.
				// int.Parse throws on text that is not a number.
				skip = !this.currentPathLower.Equals(this.searchResultPath + "searchid");
				if (!skip)
				{
					this.searchId = this.textBuffer.ToString();
				}
				else
				{
					skip = !this.currentPathLower.Equals(this.searchResultPath + "totalrecords");
					if (!skip)
					{
						this.totalRecords = int.Parse(this.textBuffer.ToString());
					}
					else
					{
						skip = !this.currentPathLower.Equals(this.searchResultPath + "pagesize");
						if (!skip)
						{
							this.pageSize = int.Parse(this.textBuffer.ToString());
						}
						else
						{
							skip = !this.currentPathLower.Equals(this.searchResultPath + "totalpages");
							if (!skip)
							{
								this.totalPages = int.Parse(this.textBuffer.ToString());
							}
							else
							{
								skip = !this.currentPathLower.Equals(this.searchResultPath + "pageindex");
								if (!skip)
								{
									this.pageIndex = int.Parse(this.textBuffer.ToString());
								}
							}
						}
					}
				}
				// Text is stored on the node that FindNode resolves for the path of the element
				// now ending.
				skip = !this.capturing;
				if (!skip)
				{
					skip = (this.textBuffer == null || !(this.textBuffer.G() > 0));
					if (!skip)
					{
						kWi node = this.FindNode(this.currentPathLower, this.currentPath);
						node.k = this.textBuffer.ToString();
					}
				}
				skip = !this.rowPaths.Contains(this.currentPathLower);
				if (!skip)
				{
					this.recordPending = true;
				}
			}
			// Dropping the last segment makes the paths name the parent. The status check below
			// therefore fires for children of a status element, such as message and code.
			this.currentPath = kTu.S(this.currentPath, 0, this.currentPath.LastIndexOf('/'));
			this.currentPathLower = kTu.S(this.currentPathLower, 0, this.currentPathLower.LastIndexOf('/'));
			skip = !(this.error == null);
			if (!skip)
			{
				skip = !(this.statusPaths.Contains(this.currentPathLower) && this.textBuffer.G() > 0 && this.error == null);
				if (!skip)
				{
					kWi status = this.statusNodes.U();
					skip = !name.Equals("message");
					if (!skip)
					{
						status = this.statusNodes.U();
						status.k = kJe.Tl(this.textBuffer.ToString());
					}
					// With includeStatus on, the message is attached to the record as an
					// ErrorMessage child, and a code becomes an ErrorCode child.
					skip = !this.includeStatus;
					if (!skip)
					{
						skip = !name.Equals("message");
						if (!skip)
						{
							status.o = "ErrorMessage";
							kWi record = this.records.U();
							record.I.Add(status);
						}
						else
						{
							skip = !name.Equals("code");
							if (!skip)
							{
								kWi code = new kWi();
								code.o = "ErrorCode";
								code.k = kJe.Tl(this.textBuffer.ToString());
								kWi record = this.records.U();
								record.I.Add(code);
							}
						}
					}
					else
					{
						skip = (!name.Equals("message") || (!status.o.Equals("ERROR") && (!this.warningsAsErrors || !status.o.Equals("WARN"))));
						if (!skip)
						{
							this.error = new kJN(kJe.Tl(status.k));
						}
					}
				}
			}
			this.textBuffer.V(0);
			// Capture ends once the element that started it has closed. For example, with
			// capturePath "/r/rec", closing rec leaves "/r", which does not start with "/r/rec".
			skip = !(this.capturing && !this.currentPathLower.StartsWith(this.capturePath));
			if (!skip)
			{
				this.capturePath = "";
				this.capturing = false;
			}
		}
		/// <summary>
		/// Text arriving after an error is ignored.
		/// </summary>
		public void gg(string text)
		{
			bool skip = !(this.error == null);
			if (!skip)
			{
				skip = (this.textBuffer == null);
				if (!skip)
				{
					this.textBuffer.Kl(text);
				}
			}
		}
		/// <summary>
		/// "ns:item" gives "item"; a name without a colon is returned unchanged.
		/// </summary>
		private string LocalName(string qualifiedName)
		{
			string result;
			bool skip = qualifiedName.IndexOf(':') == -1;
			if (!skip)
			{
				result = kTu.a(qualifiedName, qualifiedName.IndexOf(':') + 1);
			}
			else
			{
				result = qualifiedName;
			}
			return result;
		}
		/// <summary>
		/// "ns:item" gives "ns"; a name without a colon gives "".
		/// </summary>
		private string Prefix(string qualifiedName)
		{
			string result;
			bool skip = qualifiedName.IndexOf(':') == -1;
			if (!skip)
			{
				result = kTu.S(qualifiedName, 0, qualifiedName.IndexOf(':'));
			}
			else
			{
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Finds the first record path that is a strict prefix of pathLower and splits the rest of
		/// the original-case path into segments. It then starts at records.U() and steps into
		/// node.I.U() while that child's name equals the next segment, stopping at a mismatch or a
		/// leaf. Example: record path "/a/rec" with path "/a/Rec/Item/Sub" gives segments Item and
		/// Sub. With no matching record path, the record node itself is returned; with no records
		/// at all, the result is null.
		/// </summary>
		private kWi FindNode(string pathLower, string path)
		{
			string[] segments = new string[0];
			int count = this.recordPaths.H();
			for (int i = 0; i < count; i++)
			{
				string recordPath = this.recordPaths.S(i);
				bool matches = pathLower.StartsWith(recordPath) && recordPath.Length < pathLower.Length;
				if (matches)
				{
					recordPath = kTu.a(path, recordPath.Length + 1);
					segments = recordPath.Split(new char[]
					{
						'/'
					}, StringSplitOptions.RemoveEmptyEntries);
					break;
				}
			}
			kWi node = null;
			bool skip = !(this.records.H() > 0);
			if (!skip)
			{
				node = this.records.U();
			}
			for (int i = 0; i < segments.Length; i++)
			{
				skip = !(node.I.H() > 0);
				if (skip)
				{
					break;
				}
				kWi child = node.I.U();
				skip = !child.o.Equals(segments[i]);
				if (skip)
				{
					break;
				}
				node = child;
			}
			return node;
		}
		public kBd T()
		{
			// Copies the parsed records into a new kBd.
			kBd result = new kBd(this.records.H());
			IEnumerator enumerator = this.records.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					kWi record = (kWi)enumerator.Current;
					result.Add(record);
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				bool disposable2 = disposable != null;
				if (disposable2)
				{
					disposable.Dispose();
				}
			}
			return result;
		}
		/// <summary>
		/// Status, row and record paths are matched against lower-case paths without being lowered
		/// here, so callers must pass lower-case entries.
		/// </summary>
		public void T(kBe<string> paths)
		{
			this.statusPaths = paths;
		}
		public void R(kBe<string> paths)
		{
			this.rowPaths = paths;
		}
		public void c(bool value)
		{
			this.includeStatus = value;
		}
		public void F(int value)
		{
			this.maxRows = value;
		}
		public void S(string value)
		{
			this.searchResultPath = value;
		}
		public void q(string value)
		{
			this.tablePrefix = value;
		}
		public void k(bool value)
		{
			this.includeSearchId = value;
		}
		public void E(bool value)
		{
			this.keepRawXml = value;
		}
		private void WriteRecord(kWi record)
		{
			bool skip = !this.writeRows;
			if (!skip)
			{
				try
				{
					skip = !(this.error == null);
					if (!skip)
					{
						int expandIndex = -1;
						skip = kJe.kx(this.expandElement);
						if (!skip)
						{
							for (int i = 0; i < record.I.H(); i++)
							{
								// The expand child is matched case-sensitively by name, and only
								// the first match counts. An expand child with no items produces
								// no rows at all.
								skip = !record.I.S(i).o.Equals(this.expandElement);
								if (!skip)
								{
									expandIndex = i;
									break;
								}
							}
						}
						// A child is expanded when it is found. Each of its items then becomes a
						// separate row that repeats the other columns.
						skip = (expandIndex < 0);
						if (!skip)
						{
							kWi expanded = record.I.S(expandIndex);
							for (int i = 0; i < expanded.I.H(); i++)
							{
								this.WriteRow(record, expandIndex, i);
							}
						}
						else
						{
							this.WriteRow(record, -1, -1);
						}
					}
				}
				catch (System.Exception ex)
				{
					this.error = ex;
				}
			}
		}
		private void WriteRow(kWi record, int expandIndex, int itemIndex)
		{
			// The record's own attributes become columns named "RecordName_attr".
			kBH attributes = record.W.X();
			while (attributes.NP())
			{
				string attrName = (string)attributes.Nr();
				attrName = this.LocalName(attrName);
				string attrValue = record.W.a(attrName);
				this.x.QQ(this.LocalName(record.o) + "_" + attrName, attrValue);
			}
			kBc indexes = new kBc();
			int count = record.I.H();
			for (int i = 0; i < count; i++)
			{
				kWi child = record.I.S(i);
				bool isAggregate;
				if (i == expandIndex)
				{
					child = child.I.S(itemIndex);
				}
				// Here the aggregate test uses only the lower-cased child name. In WriteColumns it
				// uses an underscore-joined path.
				isAggregate = this.aggregatePaths.Contains(child.o.ToLower());
				if (isAggregate)
				{
					kTf xml = new kTf();
					// Raw mode writes the child's contents without its outer tag, indented twelve
					// spaces. Otherwise customFieldList gets the custom-field layout, and any
					// other child gets aggregate XML. Either way the text fills a single column at
					// index 1.
					bool skip = this.keepRawXml;
					if (!skip)
					{
						skip = !child.o.Equals("customFieldList");
						if (!skip)
						{
							this.AppendAggregateXml(child, xml, "", "", new kBc(), false);
						}
						else
						{
							this.AppendCustomFieldXml(child, xml, "", "", "", new kBc(), true, this.LocalName(child.o));
						}
					}
					else
					{
						this.AppendRawXml(child, xml, "            ", false);
					}
					this.WriteValue(child.o, xml.ToString(), 1);
				}
				else
				{
					// Columns under the expanded child are prefixed with the expand element name
					// and an underscore.
					this.WriteColumns(child, new kBc(), (i == expandIndex) ? (this.expandElement + "_") : "", indexes);
				}
			}
			// Every row repeats totalrecords and the paging hints, then x.NQ is called to finish
			// the row.
			this.x.QQ("totalrecords", string.Concat(this.totalRecords));
			this.WritePaging();
			this.x.NQ();
		}
		/// <summary>
		/// Rebuilds XML from the tree, keeping namespace prefixes. When writeTag is false, this
		/// node's own tags and attributes are left out, so a top-level call yields only the
		/// children. A leaf without its tag produces nothing.
		/// </summary>
		private void AppendRawXml(kWi node, kTf xml, string indent, bool writeTag)
		{
			string attributeText = "";
			bool skip = node.W.T() <= 0 || !writeTag;
			if (!skip)
			{
				kBH attributes = node.W.X();
				while (attributes.NP())
				{
					string attrName = (string)attributes.Nr();
					string attrValue = node.W.a(attrName);
					string attrPrefix = node.S.a(attrName);
					string previous = attributeText;
					string[] parts = new string[7];
					parts[0] = previous;
					parts[1] = " ";
					parts[2] = (kJe.kx(attrPrefix) ? "" : (attrPrefix + ":"));
					parts[3] = attrName;
					parts[4] = "=\"";
					parts[5] = kJe.kZ(attrValue);
					parts[6] = "\"";
					attributeText = string.Concat(parts);
				}
			}
			string prefix = kJe.kx(node.v) ? "" : (node.v + ":");
			skip = !writeTag;
			if (!skip)
			{
				kTf openTag = xml;
				string[] parts = new string[6];
				parts[0] = indent;
				parts[1] = "<";
				parts[2] = prefix;
				parts[3] = node.o;
				parts[4] = attributeText;
				parts[5] = ">";
				openTag.Kl(string.Concat(parts));
			}
			int count = node.I.H();
			skip = (node.I.H() > 0);
			if (!skip)
			{
				skip = !writeTag;
				if (!skip)
				{
					kTf leafTag = xml;
					string[] parts = new string[5];
					parts[0] = (kJe.kx(node.k) ? "" : kJe.kZ(node.k));
					parts[1] = "</";
					parts[2] = prefix;
					parts[3] = node.o;
					parts[4] = ">";
					leafTag.Kl(string.Concat(parts));
				}
				return;
			}
			// Each child starts on a new line, indented two more spaces than its parent.
			for (int i = 0; i < count; i++)
			{
				xml.Kl("\r\n");
				kWi child = node.I.E(i);
				this.AppendRawXml(child, xml, "  " + indent, true);
			}
			xml.Kl("\r\n");
			skip = !writeTag;
			if (!skip)
			{
				kTf closeTag = xml;
				string[] parts = new string[5];
				parts[0] = indent;
				parts[1] = "</";
				parts[2] = prefix;
				parts[3] = node.o;
				parts[4] = ">";
				closeTag.Kl(string.Concat(parts));
			}
		}
		/// <summary>
		/// Flattens a subtree into numbered columns named by the path of capitalised names.
		/// Example: item containing name "x" with an empty prefix gives column "Item_Name", which
		/// WriteValue stores under key "item_name#1".
		/// </summary>
		private void WriteColumns(kWi node, kBc inherited, string prefix, kBc indexes)
		{
			string name = this.H(this.LocalName(node.o));
			// The index numbers repeated elements under the same parent: a second Item under the
			// same parent gets 2.
			int index = this.NextIndex(indexes, prefix, name, true);
			prefix += name;
			kBc parentValues = (kBc)inherited.Clone();
			kBc attributeValues = new kBc();
			kBH keys = node.W.X();
			while (keys.NP())
			{
				string key = (string)keys.Nr();
				string value = node.W.a(key);
				attributeValues.p(prefix + "_" + this.LocalName(key), value);
			}
			bool isLeaf = node.I.H() == 0;
			// A leaf writes its text, then the attributes inherited from its parent, then its own
			// attributes, all at the leaf's index.
			if (isLeaf)
			{
				this.WriteValue(prefix, node.k, index);
				keys = parentValues.i();
				while (keys.NP())
				{
					string key = (string)keys.Nr();
					string value = (string)parentValues.M(key);
					this.WriteValue(key, value, index);
				}
				keys = attributeValues.i();
				while (keys.NP())
				{
					string key = (string)keys.Nr();
					string value = (string)attributeValues.M(key);
					this.WriteValue(key, value, index);
				}
				return;
			}
			int count = node.I.H();
			for (int i = 0; i < count; i++)
			{
				kWi child = node.I.S(i);
				// An aggregate child is written as XML text into one column, at the index stored
				// for it in indexes.
				bool isAggregate = this.aggregatePaths.Contains((prefix + "_" + child.o).ToLower());
				if (isAggregate)
				{
					kTf xml = new kTf();
					if (this.keepRawXml)
					{
						this.AppendRawXml(child, xml, "            ", false);
						this.NextIndex(indexes, prefix, this.H(child.o), true);
					}
					else
					{
						this.AppendAggregateXml(child, xml, "", prefix + "_", indexes, true);
					}
					int childIndex = (int)indexes.M(prefix + "_" + this.H(child.o));
					this.WriteValue(prefix + "_" + child.o, xml.ToString(), childIndex);
					continue;
				}
				// Child columns inherit this node's attributes. After a non-leaf child, this
				// node's attributes are written again at this node's own index.
				this.WriteColumns(child, attributeValues, prefix + "_", indexes);
				bool hasChildren = child.I.H() > 0;
				if (hasChildren)
				{
					keys = attributeValues.i();
					while (keys.NP())
					{
						string key = (string)keys.Nr();
						string value = (string)attributeValues.M(key);
						this.WriteValue(key, value, index);
					}
				}
			}
		}
		/// <summary>
		/// Writes a subtree as XML with capitalised names. The postfix is added to any name whose
		/// underscore path is itself an aggregate path; for example, with "item_tags" listed, Tags
		/// under Item is written as TagsAggregate. The index is recorded without propagation so the
		/// caller can read it from indexes.
		/// </summary>
		private void AppendAggregateXml(kWi node, kTf xml, string indent, string path, kBc indexes, bool topLevel)
		{
			string name = this.H(this.LocalName(node.o));
			this.NextIndex(indexes, path, name, false);
			path += name;
			bool isAggregate = this.aggregatePaths.Contains(path.ToLower());
			if (isAggregate)
			{
				name += this.aggregatePostfix;
			}
			kBH attributes = node.W.X();
			xml.Kl(indent + "<" + name);
			while (attributes.NP())
			{
				string attrName = (string)attributes.Nr();
				string attrValue = node.W.a(attrName);
				kTf attributeXml = xml;
				string[] parts = new string[5];
				parts[0] = " ";
				parts[1] = this.H(attrName);
				parts[2] = "=\"";
				parts[3] = kJe.kZ(attrValue);
				parts[4] = "\"";
				attributeXml.Kl(string.Concat(parts));
			}
			xml.Kl(">");
			// A node with children puts each child on a new line and its closing tag on a line of
			// its own; a leaf puts its text and closing tag on the same line.
			int count = node.I.H();
			bool skip = (count == 0);
			if (!skip)
			{
				for (int i = 0; i < count; i++)
				{
					xml.Kl("\r\n");
					kWi child = node.I.S(i);
					this.AppendAggregateXml(child, xml, "  " + indent, path + "_", indexes, false);
				}
				kTf closeTag = xml;
				string[] parts = new string[5];
				parts[0] = "\r\n";
				parts[1] = indent;
				parts[2] = "</";
				parts[3] = name;
				parts[4] = ">";
				closeTag.Kl(string.Concat(parts));
				return;
			}
			skip = kJe.kx(node.k);
			if (!skip)
			{
				xml.Kl(kJe.kZ(node.k));
			}
			xml.Kl("</" + name + ">");
		}
		/// <summary>
		/// Writes a custom-field subtree where each attribute for which kJe.kx on the value is
		/// false becomes an element named columnPrefix_Attr, followed by CRLF. Elements named "Row"
		/// do not extend columnPrefix, so a row's fields keep their parent's prefix.
		/// </summary>
		private void AppendCustomFieldXml(kWi node, kTf xml, string indent, string path, string columnPrefix, kBc indexes, bool writeAggregates, string elementName)
		{
			this.NextIndex(indexes, path, this.LocalName(node.o).ToLower(), false);
			path += this.H(this.LocalName(node.o));
			bool skip = elementName.Equals("Row");
			if (!skip)
			{
				columnPrefix += this.H(this.LocalName(node.o));
			}
			kBH attributes = node.W.X();
			while (attributes.NP())
			{
				string attrName = (string)attributes.Nr();
				string attrValue = node.W.a(attrName);
				skip = kJe.kx(attrValue);
				if (!skip)
				{
					kTf attributeXml = xml;
					string[] parts = new string[12];
					parts[0] = indent;
					parts[1] = "<";
					parts[2] = columnPrefix;
					parts[3] = "_";
					parts[4] = this.H(attrName);
					parts[5] = ">";
					parts[6] = kJe.kZ(attrValue);
					parts[7] = "</";
					parts[8] = columnPrefix;
					parts[9] = "_";
					parts[10] = this.H(attrName);
					parts[11] = ">\r\n";
					attributeXml.Kl(string.Concat(parts));
				}
			}
			// The wrapping tag is written for a "Row", an aggregate path, or a node for which
			// kJe.kx(node.k) is false. It takes the tablePrefix_ form only at the top level, where
			// the path has no '_', and only if kJe.kx on tablePrefix is false.
			skip = (!elementName.Equals("Row") && !this.aggregatePaths.Contains(path.ToLower()) && kJe.kx(node.k));
			if (!skip)
			{
				skip = (path.IndexOf('_') != -1 || kJe.kx(this.tablePrefix));
				if (!skip)
				{
					kTf openTag = xml;
					string[] parts = new string[6];
					parts[0] = indent;
					parts[1] = "<";
					parts[2] = this.tablePrefix;
					parts[3] = "_";
					parts[4] = this.H(elementName);
					parts[5] = ">";
					openTag.Kl(string.Concat(parts));
				}
				else
				{
					xml.Kl(indent + "<" + this.H(elementName) + ">");
				}
			}
			int count = node.I.H();
			skip = (count == 0);
			if (skip)
			{
				skip = kJe.kx(node.k);
				if (!skip)
				{
					xml.Kl(kJe.kZ(node.k));
				}
				skip = (!elementName.Equals("Row") && !this.aggregatePaths.Contains(path.ToLower()) && kJe.kx(node.k));
				if (!skip)
				{
					skip = (path.IndexOf('_') != -1 || kJe.kx(this.tablePrefix));
					if (!skip)
					{
						xml.Kl("</" + this.tablePrefix + "_" + this.H(elementName) + ">");
					}
					else
					{
						xml.Kl("</" + this.H(elementName) + ">");
					}
				}
				return;
			}
			// Indent grows by two spaces around each child when this node is a row or aggregate
			// wrapper and kJe.kx on its text is true, and is restored after the child.
			for (int i = 0; i < count; i++)
			{
				skip = ((!elementName.Equals("Row") && !this.aggregatePaths.Contains(path.ToLower())) || !kJe.kx(node.k));
				if (!skip)
				{
					xml.Kl("\r\n");
					indent += "  ";
				}
				kWi child = node.I.S(i);
				// An aggregate child is written twice: once as its own column value, and once
				// inline in this XML.
				skip = !(writeAggregates && this.aggregatePaths.Contains((path + "_" + child.o).ToLower()));
				if (!skip)
				{
					kTf childXml = new kTf();
					this.AppendAggregateXml(child, childXml, "", path + "_", indexes, true);
					int childIndex = (int)indexes.M(path + "_" + this.H(child.o));
					this.WriteValue(path + "_" + child.o, childXml.ToString(), childIndex);
					this.AppendAggregateXml(child, xml, indent, path + "_", indexes, false);
				}
				else
				{
					// Children of an aggregate path are each wrapped as a "Row" with fresh
					// indexes.
					skip = !this.aggregatePaths.Contains(path.ToLower());
					if (!skip)
					{
						this.AppendCustomFieldXml(child, xml, indent, path + "_", columnPrefix, new kBc(), false, "Row");
					}
					else
					{
						skip = !this.aggregatePaths.Contains(path.ToLower() + "_" + child.o.ToLower());
						if (!skip)
						{
							this.AppendAggregateXml(child, xml, indent, path + "_", indexes, false);
						}
						else
						{
							this.AppendCustomFieldXml(child, xml, indent, path + "_", columnPrefix + "_", new kBc(), false, columnPrefix + "_" + this.H(this.LocalName(child.o)));
						}
					}
				}
				skip = ((!elementName.Equals("Row") && !this.aggregatePaths.Contains(path.ToLower())) || !kJe.kx(node.k));
				if (!skip)
				{
					indent = kTu.S(indent, 0, indent.Length - 2);
				}
			}
			skip = ((!elementName.Equals("Row") && !this.aggregatePaths.Contains(path.ToLower())) || !kJe.kx(node.k));
			if (!skip)
			{
				skip = (path.IndexOf('_') != -1 || kJe.kx(this.tablePrefix));
				if (!skip)
				{
					kTf closeTag = xml;
					string[] parts = new string[7];
					parts[0] = "\r\n";
					parts[1] = indent;
					parts[2] = "</";
					parts[3] = this.tablePrefix;
					parts[4] = "_";
					parts[5] = this.H(elementName);
					parts[6] = ">";
					closeTag.Kl(string.Concat(parts));
				}
				else
				{
					kTf closeTag = xml;
					string[] parts = new string[5];
					parts[0] = "\r\n";
					parts[1] = indent;
					parts[2] = "</";
					parts[3] = this.H(elementName);
					parts[4] = ">";
					closeTag.Kl(string.Concat(parts));
				}
			}
		}
		/// <summary>
		/// Returns the 1-based occurrence number of name under parent, first stripping one trailing
		/// '_' from parent. It starts from the parent's stored index, or 1, and takes previous + 1
		/// when that is larger. Example: empty indexes with parent "Item_" and name "Tag" give 1; a
		/// second call gives 2. The result is stored under "parent_name", or under the bare name
		/// when parent is "".
		/// </summary>
		private int NextIndex(kBc indexes, string parent, string name, bool propagate)
		{
			int index = 1;
			bool skip = parent.Length <= 0;
			if (!skip)
			{
				skip = !(parent[parent.Length - 1] == '_');
				if (!skip)
				{
					parent = kTu.S(parent, 0, parent.Length - 1);
				}
			}
			skip = !indexes.ContainsKey(parent);
			if (!skip)
			{
				index = (int)indexes.M(parent);
			}
			string key = parent.Equals("") ? name : parent + "_" + name;
			skip = !indexes.ContainsKey(key);
			if (!skip)
			{
				int next = (int)indexes.M(key) + 1;
				skip = (next <= index);
				if (!skip)
				{
					index = next;
				}
			}
			skip = parent.Equals("");
			if (!skip)
			{
				indexes.p(parent + "_" + name, index);
				skip = !propagate;
				if (!skip)
				{
					this.PropagateIndex(indexes, parent, index);
				}
			}
			else
			{
				indexes.p(name, index);
			}
			return index;
		}
		/// <summary>
		/// Only paths already in indexes are touched. The first segment before '_' is raised first,
		/// then the path itself, each only when index exceeds its stored value. For "A_B_C" this
		/// updates "A" and "A_B_C" but not "A_B".
		/// </summary>
		private void PropagateIndex(kBc indexes, string path, int index)
		{
			bool skip = !indexes.ContainsKey(path);
			if (!skip)
			{
				skip = (path.IndexOf('_') <= 0);
				if (!skip)
				{
					this.PropagateIndex(indexes, kTu.S(path, 0, path.IndexOf('_')), index);
				}
				int current = (int)indexes.M(path);
				skip = (index <= current);
				if (!skip)
				{
					indexes.p(path, index);
				}
			}
		}
		private void WriteValue(string column, string value, int index)
		{
			bool skip = !this.writeRows;
			if (!skip)
			{
				try
				{
					// Null values are skipped. The column is reduced to its lower-cased local name
					// and joined to the index with '#', as in "item_name#2".
					skip = (this.error != null || value == null);
					if (!skip)
					{
						value = kJe.Tl(value);
						column = this.LocalName(column).ToLower();
						string key = column + "#" + index;
						this.x.QQ(key, value);
					}
				}
				catch (System.Exception ex)
				{
					this.error = ex;
				}
			}
		}
		/// <summary>
		/// Replaces the aggregate paths, storing them lower-cased so comparisons with lowered paths
		/// match.
		/// </summary>
		public void o(kBe<string> paths)
		{
			this.aggregatePaths.Clear();
			int count = paths.H();
			for (int i = 0; i < count; i++)
			{
				this.aggregatePaths.Add(paths.S(i).ToLower());
			}
		}
		/// <summary>
		/// Name of the child whose items become separate rows, matched case-sensitively.
		/// </summary>
		public void M(string value)
		{
			this.expandElement = value;
		}
		/// <summary>
		/// Upper-cases the first character: "item" gives "Item"; an empty string is returned as is.
		/// </summary>
		public string H(string value)
		{
			string result;
			bool skip = value.Length <= 0;
			if (!skip)
			{
				value = kTu.S(value, 0, 1).ToUpper() + kTu.a(value, 1);
			}
			result = value;
			return result;
		}
		public void L(koe settings)
		{
			// The postfix is "Aggregate" when kJe.b reads the setting as true (default true) and
			// "" otherwise. When kJe.kx reports true for the setting, the postfix is left
			// unchanged.
			bool skip = kJe.kx(settings.GetAttr("useaggregatepostfix"));
			if (!skip)
			{
				skip = !kJe.b(settings.GetAttr("useaggregatepostfix"), true);
				if (!skip)
				{
					this.aggregatePostfix = "Aggregate";
				}
				else
				{
					this.aggregatePostfix = "";
				}
			}
		}
	}
}

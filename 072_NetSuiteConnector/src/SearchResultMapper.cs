/*
 * Turns a search response XML into rows. The parser's element and text callbacks build
 * ConfigTreeNode trees for matched record elements, track the element path in original case and in
 * lower case, and pick up paging totals and status messages along the way. A finished record is
 * held back until the next element starts or the parse ends. It is then flattened into numbered
 * context values named like "column#index" and written as a row, with chosen columns kept as XML
 * fragments. Paging values decide whether the next page's search id and index go to the context.
 * The first failure is stored, most later steps skip their work, and Parse throws it as a
 * SoapFaultException.
 */
using System.Data;

namespace NetSuiteConnector {
	using System;
	using System.Data;

	internal class SearchResultMapper : NetSuiteConnectorBase, IResultListener {
		/// <summary>
		/// Created fresh by each Parse call; OnStartElement reads the current element's attributes
		/// from it.
		/// </summary>
		private MetaParser parser;
		/// <summary>
		/// One tree per element whose lowercase path is in rowPaths, in document order; the last
		/// entry is the record being built, which FindNode and the error handling add to.
		/// </summary>
		private TypedList<ConfigTreeNode> records = null;

		/// <summary>
		/// Lowercase element paths whose elements open a record tree; set by Parse, and also the
		/// roots from which FindNode measures child paths.
		/// </summary>
		private TypedList<string> recordPaths = new TypedList<string>();
		/// <summary>
		/// Lowercase paths of status elements; their code and message children feed statusNodes.
		/// </summary>
		private TypedList<string> statusPaths = new TypedList<string>();
		/// <summary>
		/// Stored in lower case by SetAggregateColumns and matched against lowercased
		/// underscore-joined column names such as "item_price".
		/// </summary>
		private TypedList<string> aggregateColumns = new TypedList<string>();
		/// <summary>
		/// Paths that add a new tree to records and later mark a row as pending; Parse falls back
		/// to recordPaths when this list is empty.
		/// </summary>
		private TypedList<string> rowPaths = new TypedList<string>();
		/// <summary>
		/// One node per status element seen, holding its type attribute as Value (default "WARN")
		/// and later its message as Title.
		/// </summary>
		private TypedList<ConfigTreeNode> statusNodes = new TypedList<ConfigTreeNode>();
		/// <summary>
		/// Attribute name to expected value. A record element is taken only if, for every key, its
		/// first attribute with that name (ignoring case) has exactly that value; null accepts
		/// every record.
		/// </summary>
		private ColumnCache<string, string> attributeFilter = null;

		/// <summary>
		/// Text gathered since the last end element; each end element reads it and then empties it.
		/// </summary>
		private XmlStringBuilder text = new XmlStringBuilder();
		/// <summary>
		/// Slash-joined local names of the open elements in original case, e.g. "/Envelope/Body";
		/// currentKey holds the same path in lower case, and all path lists are matched against it.
		/// </summary>
		private string currentPath = "";
		private string currentKey = "";
		/// <summary>
		/// Key of the record element currently open; inRecord ends once currentKey no longer starts
		/// with it.
		/// </summary>
		private string recordKey = "";
		private string searchId = "";
		/// <summary>
		/// Lower case with a trailing slash because paging element names are appended to it and
		/// compared with currentKey.
		/// </summary>
		private string resultPath = "/envelope/body/searchresponse/searchresult/";
		/// <summary>
		/// When set, prepended with an underscore to the outermost tag that WriteAggregateXml
		/// writes.
		/// </summary>
		private string tagPrefix = "";
		/// <summary>
		/// Name of a record child whose children each yield a separate row; empty means one row per
		/// record.
		/// </summary>
		private string expandColumn = "";
		private string aggregatePostfix = "Aggregate";

		/// <summary>
		/// First failure captured while parsing or writing rows; once set, text, paging, status
		/// handling and row output stop, and Parse rethrows it.
		/// </summary>
		private System.Exception error = null;

		private bool includeErrors = false;
		/// <summary>
		/// Set when a row-path element closes; the record is written at the next start element or
		/// at the end of Parse.
		/// </summary>
		private bool rowPending = false;
		/// <summary>
		/// When false, EmitRecord and PutColumn do nothing, so Parse only builds records for
		/// GetRecords.
		/// </summary>
		private bool emitRows = false;
		private bool inRecord = false;
		private bool warningsAsErrors = false;
		/// <summary>
		/// Makes attribute prefixes be kept and aggregate columns be written by WriteRawXml with
		/// their original tag names.
		/// </summary>
		private bool rawXml = false;
		private bool useSearchId = true;

		/// <summary>
		/// Paging values read from the response under resultPath; the row limit arithmetic treats
		/// pageIndex as 1-based.
		/// </summary>
		private int totalRecords = 0;
		private int pageSize = 0;
		private int totalPages = 0;
		private int pageIndex = 0;
		/// <summary>
		/// Rows counted on this page; used with pageIndex and pageSize to give the overall row
		/// number checked against maxRows.
		/// </summary>
		private int rowCount = 0;
		/// <summary>
		/// Overall row limit across pages; zero means no limit.
		/// </summary>
		private int maxRows = 0;

		/// <summary>
		/// The countwarningsaserrors setting is read only when non-empty, so an unset value leaves
		/// warnings out of the error check; ApplySettings then takes the aggregate postfix choice
		/// from the context's record.
		/// </summary>
		public SearchResultMapper(RequestContext context) {
			base.Context = context;
			bool isEmpty = ValueHelper.IsNullOrEmpty(context.GetSetting("countwarningsaserrors"));
			if (!isEmpty) {
				warningsAsErrors = ValueHelper.ToBoolean(context.GetSetting("countwarningsaserrors"), false);
			}
			ApplySettings(context.GetRecord());
		}

		/// <summary>
		/// Emits rows and applies no attribute filter.
		/// </summary>
		public void Parse(string xml, TypedList<string> paths) {
			Parse(xml, paths, null, true);
		}

		/// <summary>
		/// Each call replaces the parser and the record list, but paging values, rowPending and
		/// rowCount are not reset here.
		/// </summary>
		public void Parse(string xml, TypedList<string> paths, ColumnCache<string, string> filter, bool emit) {
			parser = new MetaParser(this, this);
			records = new TypedList<ConfigTreeNode>();
			emitRows = emit;
			recordPaths = paths;
			// rowPaths set earlier through SetRowPaths are kept; otherwise each record element
			// also starts a row.
			bool skip = !(rowPaths.Size() == 0);
			if (!skip) {
				rowPaths = recordPaths;
            }
			attributeFilter = filter;
			// Validation, coalescing and namespace handling are off, so names are taken from
			// qualifiedName, which LocalName and PrefixOf split on its colon.
			parser.SetHandler(this);
			parser.SetValidating(false);
            parser.SetCoalescing(false);
			parser.SetNamespaceAware(false);
			parser.Parse(xml);
			// The last record has no following start element to flush it, so it is written here.
			skip = !rowPending;
			if (!skip) {
				// Reduces to maxRows > 0 && maxRows <= (pageIndex - 1) * pageSize + rowCount. With
				// maxRows 120, pageSize 100, pageIndex 2 and rowCount 20, 120 <= 120, so the row
				// is dropped; rowCount still grows.
				skip = maxRows > 0 && (maxRows <= 0 || !(maxRows > (pageIndex - 1) * pageSize + rowCount));
				if (!skip) {
					EmitRecord(records.GetLast());
				}
				rowCount++;
			}
			// A stored SoapFaultException is rethrown as is; any other stored failure is wrapped
			// with code "500" and its message.
			skip = (error == null);
			if(!skip) {
				skip = !(error is SoapFaultException);
				if (!skip) {
					throw (SoapFaultException) error;
				}
				throw new SoapFaultException("500", ValueHelper.GetMessage(error));
			}
		}

		/// <summary>
		/// Stores searchId and the next pageIndex in the context only when another page is wanted.
		/// Nothing is written if any paging value is zero or if useSearchId is on and no search id
		/// was read.
		/// </summary>
		private void WritePaging() {
			bool skip = totalRecords == 0 || pageSize == 0 || totalPages == 0 || pageIndex == 0 || ((!useSearchId || ValueHelper.IsNullOrEmpty(searchId)) && useSearchId);
			if (!skip) {
				// First case: there is no limit or the limit is above totalRecords, and pages
				// remain.
				skip = (maxRows != 0 && maxRows <= totalRecords) || !(totalPages > pageIndex);
				if (!skip) {
					skip = !useSearchId;
					if (!skip) {
						base.Context.SetValue("searchId", searchId);
					}
					base.Context.SetValue("pageIndex", string.Concat(pageIndex + 1));
				} else {
					// Otherwise the limit decides. With totalRecords 500, pageSize 100, pageIndex
					// 2 and maxRows 250, 250 > 200 asks for page 3, while maxRows 200 stops here.
					skip = ((maxRows > totalRecords) || !(maxRows > pageIndex * pageSize));
					if (!skip) {
						skip = !useSearchId;
						if (!skip) {
							base.Context.SetValue("searchId", searchId);
                        }
						base.Context.SetValue("pageIndex", string.Concat(pageIndex + 1));
					}
				}
			}
		}

		/// <summary>
		/// Only element and text events feed the mapper; the other parser callbacks are left empty.
		/// </summary>
		public void OnStartDocument(string value) {
		}

		public void OnEndDocument(string value) {
		}

		public void OnError(int code, string message) {
		}

		public void OnDocType(string name, string[] values) {
		}

		public void OnComment(string value) {
		}

		public void OnWhitespace(string value) {
		}

		public void OnEvdeFen(string value) {
		}

		public void OnProcessingInstruction(string target, string data) {
		}

		public void OnNamespace(string prefix, string uri) {
		}

		/// <summary>
		/// Flushes a pending row first, so a record is written only after its closing tag and
		/// whatever follows it up to the next element. It then extends both paths, opens record
		/// trees, adds child nodes and attributes, and starts status nodes.
		/// </summary>
		public void OnStartElement(string uri, string localName, string qualifiedName, bool isEmpty) {
			bool skip = !rowPending;
			if (!skip) {
				// Same row limit as at the end of Parse.
				skip = maxRows > 0 && (maxRows <= 0 || !(maxRows > (pageIndex - 1) * pageSize + rowCount));
				if (!skip) {
					EmitRecord(records.GetLast());
				}
				rowCount++;
				rowPending = false;
			}
			ConfigTreeNode node = null;
			string name = LocalName(qualifiedName);
			currentPath = currentPath + "/" + name;
			currentKey = currentKey + "/" + name.ToLower();
			// Added before the record check, so when rowPaths equals recordPaths the record branch
			// below finds its node with records.GetLast().
			skip = !rowPaths.Contains(currentKey);
			if (!skip) {
				records.Add(new ConfigTreeNode());
            }
			skip = inRecord;
			if (!skip) {
				skip = !recordPaths.Contains(currentKey);
				if (!skip) {
					bool matched = true;
					// Each filter key is checked against the first attribute of that name only,
					// and the loop stops at the first key that fails; e.g. filter {type: "a"}
					// rejects both <rec type="b"> and <rec>.
					skip = attributeFilter == null;
					if (!skip) {
						IEnumerator2 keys = attributeFilter.GetKeys();
						while (keys.HasNext()) {
							string key = (string)keys.Next();
							string expected = attributeFilter.Get(key);
							matched = false;
							int count = parser.GetAttributes().Size();
							for (int index = 0; index < count; index++) {
								MetaToken attribute = (MetaToken)parser.GetAttributes().Get(index);
								skip = !StringHelper.EqualsIgnoreCase(key, attribute.GetName());
								if (!skip) {
									skip = !expected.Equals(attribute.GetValue());
									if (!skip) {
										matched = true;
										break;
										}
									break;
									}
								}
							skip = matched;
							if (!skip) {
								break;
								}
							}
						}
					skip = !matched;
					if (!skip) {
						// Marks the record open; its node takes the local name as Value and the
						// namespace prefix as Description, which WriteRawXml uses to rebuild the
						// tag.
						inRecord = true;
						recordKey = currentKey;
						node = records.GetLast();
						node.Value = name;
						node.Description = PrefixOf(qualifiedName);
						}
					}
				}
			skip = !inRecord;
			if (!skip) {
				// node is still null for any element inside the record other than the record
				// element itself; its parent is found from the paths with "/name" cut off, and the
				// new child is appended there.
				skip = !(node == null);
				if (!skip) {
					node = FindNode(StringHelper.Substring(currentKey, 0, (currentKey.Length - name.Length) - 1), StringHelper.Substring(currentPath, 0, (currentPath.Length - name.Length) - 1));
					ConfigTreeNode child = new ConfigTreeNode();
					child.Value = name;
					child.Description = PrefixOf(qualifiedName);
					node.Children.Add(child);
					node = child;
					}
				// Attribute values go into CustomFieldParams; in raw mode their prefixes go into
				// Attributes under the same name.
				int attributeCount = parser.GetAttributes().Size();
				skip = attributeCount <= 0;
				if (!skip) {
					for (int index = 0; index < attributeCount; index++) {
						MetaToken attribute = (MetaToken)parser.GetAttributes().Get(index);
						node.CustomFieldParams.Put(attribute.GetName(), attribute.GetValue());
						skip = !rawXml;
						if (!skip) {
							node.Attributes.Put(attribute.GetName(), attribute.GetPrefix());
						}
					}
				}
			}
			skip = !(error == null);
			if (!skip) {
				// A status element starts a node whose severity comes from its type attribute, or
				// "WARN" if it has none.
				skip = !statusPaths.Contains(currentKey) || !(error == null);
				if (!skip) {
					ConfigTreeNode status = new ConfigTreeNode();
					string severity = "WARN";
					int statusAttributeCount = parser.GetAttributes().Size();
					for (int index = 0; index < statusAttributeCount; index++) {
						MetaToken attribute = (MetaToken)parser.GetAttributes().Get(index);
						skip = !attribute.GetName().Equals("type");
						if (!skip) {
							severity = attribute.GetValue();
							break;
							}
						}
					status.Value = severity;
					statusNodes.Add(status);
				}
			}
		}

		/// <summary>
		/// Paging values, record text and the row flag are checked against the key of the closing
		/// element before that key is popped. Status handling afterwards uses the popped key, so it
		/// matches the code and message children of a status element.
		/// </summary>
		public void OnEndElement(string uri, string localName, string qualifiedName, bool isEmpty) {
			string name = LocalName(qualifiedName);
			ConfigTreeNode node;
			bool skip = !(error == null);
			if (!skip) {
				skip = !currentKey.Equals(resultPath + "searchid");
				if (!skip) {
					searchId = text.ToString();
				} else {
					skip = !currentKey.Equals(resultPath + "totalrecords");
					if (!skip) {
						totalRecords = int.Parse(text.ToString());
					} else {
						skip = !currentKey.Equals(resultPath + "pagesize");
						if (!skip) {
                            pageSize = int.Parse(text.ToString());
						} else {
							skip = !currentKey.Equals(resultPath + "totalpages");
							if (!skip) {
								totalPages = int.Parse(text.ToString());
							} else {
								skip = !currentKey.Equals(resultPath + "pageindex");
								if (!skip) {
									pageIndex = int.Parse(text.ToString());
								}
							}
						}
					}
				}
				skip = !inRecord;
				if (!skip) {
					// Only non-empty text is stored, as the Title of the node FindNode resolves
					// for the closing element's path.
					skip = text.GetLength() <= 0;
					if (!skip) {
						node = FindNode(currentKey, currentPath);
						node.Title = text.ToString();
					}
				}
				skip = !rowPaths.Contains(currentKey);
				if (!skip) {
					// Writing is deferred; see OnStartElement and the end of Parse.
					rowPending = true;
					}
				}
			// Removes the last "/name" segment from both paths.
			currentPath = StringHelper.Substring(currentPath, 0, currentPath.LastIndexOf('/'));
			currentKey = StringHelper.Substring(currentKey, 0, currentKey.LastIndexOf('/'));
			skip = !(error == null);
			if (!skip) {
				skip = !statusPaths.Contains(currentKey) || text.GetLength() <= 0 || !(error == null);
				if (!skip) {
					node = statusNodes.GetLast();
					// A message sets the Title of the latest status node; a code matters only when
					// errors are included.
					skip = !name.Equals("message");
					if (!skip) {
						node = statusNodes.GetLast();
						node.Title = ValueHelper.Normalize(text.ToString());
						}
					// With includeErrors, a message moves the status node itself into the latest
					// record as "ErrorMessage", and a code adds an "ErrorCode" node, so both
					// become columns of that row.
					skip = !includeErrors;
					if (!skip) {
						skip = !name.Equals("message");
						if (!skip) {
							node.Value = "ErrorMessage";
							ConfigTreeNode record = records.GetLast();
							record.Children.Add(node);
						} else {
							skip = !name.Equals("code");
							if (!skip) {
								ConfigTreeNode code = new ConfigTreeNode();
								code.Value = "ErrorCode";
								code.Title = ValueHelper.Normalize(text.ToString());
								ConfigTreeNode record = records.GetLast();
								record.Children.Add(code);
								}
							}
					} else {
						// Otherwise a message under an "ERROR" status, or under "WARN" when
						// warnings count as errors, becomes the stored failure; the severity names
						// are compared case-sensitively.
						skip = !name.Equals("message") || (!node.Value.Equals("ERROR") && !(warningsAsErrors && node.Value.Equals("WARN")));
						if (!skip) {
							error = new ConnectorException(ValueHelper.Normalize(node.Title));
							}
						}
					}
				}
			text.SetLength(0);
			// Leaves the record once the popped key no longer starts with recordKey, e.g. closing
			// "/a/rec" leaves "/a".
			skip = !inRecord || currentKey.StartsWith(recordKey);
			if (!skip) {
				recordKey = "";
				inRecord = false;
				}
			}

		/// <summary>
		/// Text may arrive in several pieces, so it is appended until the next end element clears
		/// it.
		/// </summary>
		public void OnText(string value) {
			bool skip = !(error == null);
			if (!skip) {
				skip = text == null;
				if (!skip) {
					text.Append(value);
					}
				}
		}

		/// <summary>
		/// Returns the part after the first colon, or the whole name.
		/// </summary>
		private string LocalName(string name) {
			string result;
			bool noPrefix = (name.IndexOf(':') == -1);
			if (!noPrefix) {
				result = StringHelper.SubstringFrom(name, name.IndexOf(':') + 1);
			} else {
				result = name;
			}
			return result;
		}

		/// <summary>
		/// Returns the part before the first colon, or an empty string.
		/// </summary>
		private string PrefixOf(string name) {
			string result;
			bool noPrefix = (name.IndexOf(':') == -1);
			if (!noPrefix) {
				result = StringHelper.Substring(name, 0, name.IndexOf(':'));
			} else {
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Resolves an element path to its node in the latest record. The first record path that is
		/// a strict prefix of key supplies the segments after it, cut from the original-case path;
		/// e.g. "/b/rec" and "/B/Rec/Fields/Name" give Fields and Name. The walk follows the last
		/// child at each level while its Value matches and returns the deepest match. The open
		/// elements are the last ones added at each level, so checking last children is enough.
		/// With no segments it returns the latest record itself.
		/// </summary>
		private ConfigTreeNode FindNode(string key, string path) {
			string[] parts = new string[0];
			int count = recordPaths.Size();
			for (int index = 0; index < count; index++) {
				string recordPath = recordPaths.Get(index);
				bool found = key.StartsWith(recordPath) && recordPath.Length < key.Length;
				if (found) {
					recordPath = StringHelper.SubstringFrom(path, recordPath.Length + 1);
					parts = recordPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
					break;
					}
				}
			ConfigTreeNode node = null;
			bool hasRecords = records.Size() > 0;
			if (hasRecords) {
				node = records.GetLast();
			}
			int depth = 0;
			while (depth < parts.Length) {
				bool hasChildren = node.Children.Size() > 0;
				if (hasChildren) {
					ConfigTreeNode child = node.Children.GetLast();
					bool differs = !child.Value.Equals(parts[depth]);
					if (!differs) {
						node = child;
						depth++;
						continue;
						}
				}
				break;
				}
			return node;
		}

		/// <summary>
		/// Copies the record trees into a ColumnList in document order.
		/// </summary>
		public ColumnList GetRecords() {
			ColumnList list = new ColumnList(records.Size());
			foreach (ConfigTreeNode record in records) {
				list.Add(record);
				}
			return list;
		}

		public void SetStatusPaths(TypedList<string> paths) {
			statusPaths = paths;
		}

		/// <summary>
		/// Takes effect in Parse only if the list is non-empty.
		/// </summary>
		public void SetRowPaths(TypedList<string> paths) {
			rowPaths = paths;
		}

		public void SetIncludeErrors(bool value) {
			includeErrors = value;
		}

		public void SetMaxRows(int value) {
			maxRows = value;
		}

		public void SetResultPath(string value) {
			resultPath = value;
        }

		public void SetTagPrefix(string value) {
			tagPrefix = value;
		}

		public void SetUseSearchId(bool value) {
			useSearchId = value;
		}

		public void SetRawXml(bool value) {
			rawXml = value;
        }

		/// <summary>
		/// With an expand column, the first record child whose Value equals it case-sensitively
		/// yields one row per grandchild, and no row at all if it has no children. Without a match,
		/// one row is written. Any exception is stored in error and thrown later by Parse.
		/// </summary>
		private void EmitRecord(ConfigTreeNode record) {
			bool skip = !emitRows;
			if (!skip) {
                try {
					skip = !(error == null);
					if(!skip) {
                        int expandIndex = -1;
						skip = ValueHelper.IsNullOrEmpty(expandColumn);
						if(!skip) {
							for(int index = 0; index < record.Children.Size(); index++) {
								skip = !record.Children.Get(index).Value.Equals(expandColumn);
								if(!skip) {
									expandIndex = index;
									break;
									}
								}
						}
						skip = !(expandIndex >= 0);
						if (!skip) {
							ConfigTreeNode expanded = record.Children.Get(expandIndex);
							for (int index = 0; index < expanded.Children.Size(); index++) {
								EmitRow(record, expandIndex, index);
							}
						}
						else {
                            EmitRow(record, -1, -1);
                        }
					}
				} catch (System.Exception ex) {
					error = ex;
                    }
				}
			}

		/// <summary>
		/// Writes one row to the context and then calls WriteRow. The record's attributes become
		/// values named recordname_attribute. Each child is then either serialized whole, when its
		/// lowercased name is an aggregate column, or flattened into numbered columns. In an
		/// expanded row the expand child is replaced by its itemIndex-th child, and flattened names
		/// get the expand column and an underscore in front. indexes is shared by all children, so
		/// repeated names get rising numbers.
		/// </summary>
		private void EmitRow(ConfigTreeNode record, int expandIndex, int itemIndex) {
			IEnumerator2 keys = record.CustomFieldParams.GetKeys();
			while (keys.HasNext()) {
				string key = (string)keys.Next();
				key = LocalName(key);
				string value = record.CustomFieldParams.Get(key);
				base.Context.SetValue(LocalName(record.Value) + "_" + key, value);
				}
			ColumnMap indexes = new ColumnMap();
			int count = record.Children.Size();
			for (int index = 0; index < count; index++) {
				ConfigTreeNode child = record.Children.Get(index);
				bool skip = !(index == expandIndex);
				if (!skip) {
					child = child.Children.Get(itemIndex);
				}
				skip = !aggregateColumns.Contains(child.Value.ToLower());
				if (!skip) {
					XmlStringBuilder xml = new XmlStringBuilder();
					skip = !rawXml;
					if (!skip) {
						WriteRawXml(child, xml, "            ", false);
					} else {
						// customFieldList is written with WriteXml; any other aggregate child goes
						// through WriteAggregateXml with its local name as the top tag.
						skip = !child.Value.Equals("customFieldList");
						if (!skip) {
							WriteXml(child, xml, "", "", new ColumnMap(), false);
						} else {
							WriteAggregateXml(child, xml, "", "", "", new ColumnMap(), true, LocalName(child.Value));
						}
					}
					// A whole-child column is always stored with index 1.
					PutColumn(child.Value, xml.ToString(), 1);
				} else {
					FlattenNode(child, new ColumnMap(), index == expandIndex ? expandColumn + "_" : "", indexes);
				}
			}
			// The total count and the paging values go into the same context state before the row
			// is written.
			base.Context.SetValue("totalrecords", string.Concat(totalRecords));
			WritePaging();
			base.Context.WriteRow();
		}

		/// <summary>
		/// Rebuilds the markup of a node's subtree with namespace prefixes, escaped attribute
		/// values and titles, and two more spaces of indent per level, with each child starting on
		/// a new CRLF line. With writeTag false, the node's own tag is left out and only its
		/// children are written; a leaf written that way yields nothing.
		/// </summary>
		private void WriteRawXml(ConfigTreeNode node, XmlStringBuilder output, string indent, bool writeTag) {
			string attributes = "";
			IEnumerator2 keys = node.CustomFieldParams.GetKeys();
			while (keys.HasNext()) {
				string key = (string)keys.Next();
				string value = node.CustomFieldParams.Get(key);
				string prefix = node.Attributes.Get(key);
				attributes = attributes + " " + (ValueHelper.IsNullOrEmpty(prefix) ? "" : prefix + ":") + key + "=\"" + ValueHelper.EscapeXml(value) + "\"";
                }
			string namePrefix = (ValueHelper.IsNullOrEmpty(node.Description) ? "" : node.Description + ":");
			bool skip = !writeTag;
			if (!skip) {
                output.Append(indent + "<" + namePrefix + node.Value + attributes + ">");
				}
			int count = node.Children.Size();
			skip = count <= 0;
			if (!skip) {
				for (int index = 0; index < count; index++) {
					output.Append("\r\n");
					ConfigTreeNode child = node.Children.ItemAt(index);
					WriteRawXml(child, output, "  " + indent, true);
					}
				output.Append("\r\n");
				skip = !writeTag;
				if (!skip) {
					output.Append(indent + "</" + namePrefix + node.Value + ">");
					}
			} else {
				skip = !writeTag;
				if (!skip) {
					output.Append((ValueHelper.IsNullOrEmpty(node.Title) ? "" : ValueHelper.EscapeXml(node.Title)) + "</" + namePrefix + node.Value + ">");
					}
				}
			}

		/// <summary>
		/// Turns a subtree into context values named by underscore-joined capitalized names and a
		/// row index. A leaf writes its text at its own index, plus its direct parent's attributes
		/// and its own, each as prefix_attribute. E.g. two item children that each hold price give
		/// "item_price#1" and "item_price#2" once PutColumn lowercases the names. Children whose
		/// path is an aggregate column are written as XML at their own index instead of being
		/// flattened.
		/// </summary>
		private void FlattenNode(ConfigTreeNode node, ColumnMap inherited, string prefix, ColumnMap indexes) {
			string name = Capitalize(LocalName(node.Value));
			int rowIndex = NextIndex(indexes, prefix, name, true);
			prefix += name;
			ColumnMap parentValues = (ColumnMap) inherited.Clone();
			ColumnMap ownValues = new ColumnMap();
			IEnumerator2 keys = node.CustomFieldParams.GetKeys();
			while (keys.HasNext()) {
				string key = (string)keys.Next();
				string value = node.CustomFieldParams.Get(key);
				ownValues.Put(prefix + "_" + LocalName(key), value);
				}
			if (node.Children.Size() == 0) {
				PutColumn(prefix, node.Title, rowIndex);
				keys = parentValues.KeyIterator();
				while (keys.HasNext()) {
					string key = (string)keys.Next();
					string value = (string) parentValues.Get(key);
                    PutColumn(key, value, rowIndex);
					}
				keys = ownValues.KeyIterator();
				while (keys.HasNext()) {
					string key = (string)keys.Next();
					string value = (string) ownValues.Get(key);
                    PutColumn(key, value, rowIndex);
					}
			} else {
				string lowerPrefix = prefix.ToLower();
				int count = node.Children.Size();
				for (int index = 0; index < count; index++) {
					ConfigTreeNode child = node.Children.Get(index);
					bool skip = !aggregateColumns.Contains(lowerPrefix + "_" + child.Value.ToLower());
					if (!skip) {
						XmlStringBuilder xml = new XmlStringBuilder();
						skip = !rawXml;
						if (!skip) {
							WriteRawXml(child, xml, "            ", false);
							// Raw output does not go through NextIndex, so the child's index is
							// registered here before it is read back.
							NextIndex(indexes, prefix, Capitalize(child.Value), true);
						} else {
							WriteXml(child, xml, "", prefix + "_", indexes, true);
						}
						int childIndex = (int) indexes.Get(prefix + "_" + Capitalize(child.Value));
						PutColumn(prefix + "_" + child.Value, xml.ToString(), childIndex);
					} else {
						FlattenNode(child, ownValues, prefix + "_", indexes);
						// A non-leaf child repeats this node's attributes at this node's row
						// index.
						skip = !(child.Children.Size() > 0);
						if (!skip) {
							keys = ownValues.KeyIterator();
							while (keys.HasNext()) {
								string key = (string)keys.Next();
								string value = (string) ownValues.Get(key);
                                PutColumn(key, value, rowIndex);
								}
							}
						}
					}
				}
			}

		/// <summary>
		/// Writes a node as XML with capitalized tags and attribute names. Tags for aggregate paths
		/// get aggregatePostfix added, and both text and attribute values are escaped.
		/// </summary>
		private void WriteXml(ConfigTreeNode node, XmlStringBuilder output, string indent, string prefix, ColumnMap indexes, bool topLevel) {
			string tag = Capitalize(LocalName(node.Value));
			// Registers this element's occurrence under its prefixed name, which callers read back
			// from indexes as a column index.
			int rowIndex = NextIndex(indexes, prefix, tag, false);
			prefix += tag;
			// The lowercased prefix, such as "item_price", decides whether the postfix is added;
			// ApplySettings may set the postfix to empty.
			bool skip = !aggregateColumns.Contains(prefix.ToLower());
			if (!skip) {
				tag += aggregatePostfix;
				}
			IEnumerator2 keys = node.CustomFieldParams.GetKeys();
            output.Append(indent + "<" + tag);
			while (keys.HasNext()) {
				string key = (string)keys.Next();
				string value = node.CustomFieldParams.Get(key);
				output.Append(" " + Capitalize(key) + "=\"" + ValueHelper.EscapeXml(value) + "\"");
				}
			output.Append(">");
			int count = node.Children.Size();
			// A leaf closes on the same line; a parent puts each child on a new CRLF line two
			// spaces deeper and closes on its own line.
			skip = !(count == 0);
			if (!skip) {
				skip = ValueHelper.IsNullOrEmpty(node.Title);
				if (!skip) {
					output.Append(ValueHelper.EscapeXml(node.Title));
					}
				output.Append("</" + tag + ">");
			} else {
				for (int index = 0; index < count; index++) {
					output.Append("\r\n");
					ConfigTreeNode child = node.Children.Get(index);
					WriteXml(child, output, "  " + indent, prefix + "_", indexes, false);
					}
				output.Append("\r\n" + indent + "</" + tag + ">");
				}
			}

		/// <summary>
		/// Writes a subtree with field tags named after the aggregate column rather than the
		/// repeated element. Non-empty attributes become &lt;columnPrefix_Attr&gt; elements placed
		/// before the element's own tag. Each child of an aggregate element is wrapped in a Row
		/// tag. Other children recurse with the column prefix extended, and a tag opens only for
		/// Row, aggregate or text-bearing nodes. E.g. aggregate "items" holding item elements with
		/// name "A" gives &lt;Items&gt;, &lt;Row&gt;, &lt;Items_Name&gt;A&lt;/Items_Name&gt;,
		/// &lt;/Row&gt;, &lt;/Items&gt; on separate lines.
		/// </summary>
		private void WriteAggregateXml(ConfigTreeNode node, XmlStringBuilder output, string indent, string prefix, string columnPrefix, ColumnMap indexes, bool topLevel, string tag) {
			int rowIndex = NextIndex(indexes, prefix, LocalName(node.Value).ToLower(), false);
			prefix += Capitalize(LocalName(node.Value));
			bool isRow = tag.Equals("Row");
			if (!isRow) {
				columnPrefix += Capitalize(LocalName(node.Value));
				}
			IEnumerator2 keys = node.CustomFieldParams.GetKeys();
			while (keys.HasNext()) {
				string key = (string)keys.Next();
				string value = node.CustomFieldParams.Get(key);
				bool isEmpty = ValueHelper.IsNullOrEmpty(value);
				if (!isEmpty) {
					output.Append(indent + "<" + columnPrefix + "_" + Capitalize(key) + ">" + ValueHelper.EscapeXml(value) + "</" + columnPrefix + "_" + Capitalize(key) + ">\r\n");
				}
				}
			bool openTag = tag.Equals("Row") || aggregateColumns.Contains(prefix.ToLower()) || !ValueHelper.IsNullOrEmpty(node.Title);
			bool skip = !openTag;
			if (!skip) {
			// tagPrefix applies only to the outermost tag, whose prefix has no underscore yet.
			skip = (prefix.IndexOf('_') != -1) || ValueHelper.IsNullOrEmpty(tagPrefix);
			if (!skip) {
					output.Append(indent + "<" + tagPrefix + "_" + Capitalize(tag) + ">");
			} else {
					output.Append(indent + "<" + Capitalize(tag) + ">");
					}
				}
			int count = node.Children.Size();
			skip = !(count == 0);
			if (!skip) {
				skip = ValueHelper.IsNullOrEmpty(node.Title);
				if (!skip) {
					output.Append(ValueHelper.EscapeXml(node.Title));
					}
				if (openTag) {
					if ((prefix.IndexOf('_') != -1) || ValueHelper.IsNullOrEmpty(tagPrefix)) {
						output.Append("</" + Capitalize(tag) + ">");
					} else {
						output.Append("</" + tagPrefix + "_" + Capitalize(tag) + ">");
					}
				}
			} else {
				for (int index = 0; index < count; index++) {
					// Wrapped parents put each child on a new line two spaces deeper and restore
					// the indent after it.
					bool wrapped = (tag.Equals("Row") || aggregateColumns.Contains(prefix.ToLower())) && ValueHelper.IsNullOrEmpty(node.Title);
					if (wrapped) {
						output.Append("\r\n");
						indent = indent + "  ";
						}
					ConfigTreeNode child = node.Children.Get(index);
					// At the top level, an aggregate child is stored as its own column and is also
					// written inline; WriteXml fills indexes with the child's index before it is
					// read back.
					bool isAggregate = topLevel && aggregateColumns.Contains(prefix.ToLower() + "_" + child.Value.ToLower());
					if (isAggregate) {
						XmlStringBuilder xml = new XmlStringBuilder();
						WriteXml(child, xml, "", prefix + "_", indexes, true);
						int childIndex = (int) indexes.Get(prefix + "_" + Capitalize(child.Value));
						PutColumn(prefix + "_" + child.Value, xml.ToString(), childIndex);
						WriteXml(child, output, indent, prefix + "_", indexes, false);
					} else {
						bool isAggregateParent = aggregateColumns.Contains(prefix.ToLower());
						if (isAggregateParent) {
							// Each child of an aggregate element becomes one Row, with a fresh
							// index map and the column prefix left unchanged.
							WriteAggregateXml(child, output, indent, prefix + "_", columnPrefix, new ColumnMap(), false, "Row");
						} else {
							bool isAggregateChild = aggregateColumns.Contains(prefix.ToLower() + "_" + child.Value.ToLower());
							if (isAggregateChild) {
								WriteXml(child, output, indent, prefix + "_", indexes, false);
							} else {
                                WriteAggregateXml(child, output, indent, prefix + "_", columnPrefix + "_", new ColumnMap(), false, columnPrefix + "_" + Capitalize(LocalName(child.Value)));
							}
						}
					}
					bool unwrap = (tag.Equals("Row") || aggregateColumns.Contains(prefix.ToLower())) && ValueHelper.IsNullOrEmpty(node.Title);
					if (unwrap) {
						indent = StringHelper.Substring(indent, 0, indent.Length - 2);
						}
					}
				bool closeWrapped = (tag.Equals("Row") || aggregateColumns.Contains(prefix.ToLower())) && ValueHelper.IsNullOrEmpty(node.Title);
				if (closeWrapped) {
					skip = prefix.IndexOf('_') != -1 || ValueHelper.IsNullOrEmpty(tagPrefix);
					if (!skip) {
						output.Append("\r\n" + indent + "</" + tagPrefix + "_" + Capitalize(tag) + ">");
					} else {
						output.Append("\r\n" + indent + "</" + Capitalize(tag) + ">");
						}
					}
				}
			}

		/// <summary>
		/// Returns the 1-based occurrence number for name under prefix and records it under
		/// prefix_name. It starts from the parent's recorded number and moves one past the name's
		/// previous number when that is higher. E.g. with Item=2 and Item_Price=2, "Price" under
		/// "Item_" gives 3, and propagate then lifts Item to 3 so later siblings follow on. With an
		/// empty prefix the name is stored alone and nothing propagates.
		/// </summary>
		private int NextIndex(ColumnMap indexes, string prefix, string name, bool propagate) {
			int result = 1;
			bool skip = prefix.Length <= 0;
			if (!skip) {
				skip = !(prefix[prefix.Length - 1] == '_');
				if (!skip) {
					prefix = StringHelper.Substring(prefix, 0, prefix.Length - 1);
					}
				}
			skip = !indexes.ContainsKey(prefix);
			if (!skip) {
				result = (int) indexes.Get(prefix);
				}
			string key = prefix.Equals("") ? name : prefix + "_" + name;
			skip = !indexes.ContainsKey(key);
			if (!skip) {
				int next = (int) indexes.Get(key) + 1;
				skip = next <= result;
				if (!skip) {
					result = next;
					}
				}
			skip = prefix.Equals("");
			if (!skip) {
				indexes.Put(prefix + "_" + name, result);
				skip = !propagate;
				if (!skip) {
					PropagateIndex(indexes, prefix, result);
					}
			} else {
                indexes.Put(name, result);
            }
			return result;
		}

		/// <summary>
		/// Raises the stored number of prefix, and first that of its segment before the first
		/// underscore, to index when they hold less. Nothing happens if prefix has no stored
		/// number, and the middle segments of a longer prefix are not touched.
		/// </summary>
		private void PropagateIndex(ColumnMap indexes, string prefix, int index) {
			bool skip = !indexes.ContainsKey(prefix);
			if (!skip) {
				skip = prefix.IndexOf('_') <= 0;
				if (!skip) {
					PropagateIndex(indexes, StringHelper.Substring(prefix, 0, prefix.IndexOf('_')), index);
					}
				int current = (int) indexes.Get(prefix);
				skip = index <= current;
				if (!skip) {
					indexes.Put(prefix, index);
				}
			}
		}

		/// <summary>
		/// Stores the normalized value under the lowercased local name plus "#" and the index, e.g.
		/// "Item_Price" at 2 becomes "item_price#2"; null values are skipped, and failures are kept
		/// in error.
		/// </summary>
		private void PutColumn(string name, string value, int index) {
			bool skip = !emitRows;
			if (!skip) {
				try {
					skip = (error != null) || (value == null);
					if (!skip) {
                        value = ValueHelper.Normalize(value);
						name = LocalName(name).ToLower();
						base.Context.SetValue(name + "#" + index, value);
						}
					} catch (System.Exception ex) {
						error = ex;
						}
					}
				}

		/// <summary>
		/// Lowercases every name so that the lowercased lookups elsewhere match.
		/// </summary>
		public void SetAggregateColumns(TypedList<string> columns) {
			aggregateColumns.Clear();
			int count = columns.Size();
			for (int index = 0; index < count; index++) {
				aggregateColumns.Add(columns.Get(index).ToLower());
				}
			}

		public void SetExpandColumn(string value) {
			expandColumn = value;
        }
		/// <summary>
		/// Upper-cases only the first character; an empty string comes back unchanged.
		/// </summary>
		public string Capitalize(string value) {
			string result;
			bool isEmpty = value.Length <= 0;
			if (!isEmpty) {
				value = string.Concat(StringHelper.Substring(value, 0, 1).ToUpper(), StringHelper.SubstringFrom(value, 1));
			}
			result = value;
			return result;
		}

		/// <summary>
		/// Only a non-empty useaggregatepostfix setting changes the postfix: true keeps "Aggregate"
		/// and false makes it empty, while an unset value leaves the current one.
		/// </summary>
		public void ApplySettings(SearchRecord settings) {
			bool skip = ValueHelper.IsNullOrEmpty(settings.GetValue("useaggregatepostfix"));
			if (!skip) {
                skip = !ValueHelper.ToBoolean(settings.GetValue("useaggregatepostfix"), true);
				if (!skip) {
					aggregatePostfix = "Aggregate";
				} else {
                    aggregatePostfix = "";
                }
            }
        }
	}
}

using System;
using System.Management;
using System.Net.Mail;
using System.Security;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;


namespace CodeMessages
{
	// <summary>
	// Turns a JSON response into flat rows for the execution context.
	// </summary>
	internal class JsonRowParser : JsonHandlerBase
	{
		// Misc
		protected internal string elementPath;

		// Multiple Document Support
		private JsonRequestBuilder bufferedTree;

		// Error Handling
		protected internal ExecutionContext context;
		internal JsonReader jsonReader;
		protected internal IResultHandler2 resultHandler;
		protected internal System.Exception parseError;
		protected internal string encodingName = "utf-8";
		
		// Pending Items
		internal JsonRowNode currentNode = new JsonRowNode();

		// Structures to store the paths to the items to send (in order).
		protected internal KeyValueStore valueMap = new KeyValueStore(); // Stores the nodepath and column name

		// The request paths whose objects start a new row.
		protected internal ColumnDictionary<string, string> pathFilter = new ColumnDictionary<string, string>();
		private string valueSeparator = ",";
		private KeyValueStore aggregateMap = new KeyValueStore();
		private char pathSeparator = '_';
		private bool aggregationMode = false;
		protected internal ItemList<IRecord> pendingRows = new ItemList<IRecord>();
		protected internal TextBuilder valueBuilder = new TextBuilder();
		protected internal bool lastValueNull = true;
		protected internal TextBuilder pathBuilder = new TextBuilder(1024);
		protected internal AggregationList<int> pathStack = new AggregationList<int>();
		protected internal bool inMappedRecord = false;

		// For buffering values for multiple row values of the requestpath (e.g. repeatelement)
		private bool buffering = false;
		private int bufferDepth = 0; //depth of element with repeat values (must process parent element before this)
		private string lastElement = "~"; //the last element processed. special case of initial value
		private string lastToken = "~"; //"}" for object row, "]" for array row, or current node name
		private int lastDepth = -1; //depth of node
		private int arrayIndex = -1; //set for arrays. used to detect null values
		internal TextBuilder scratchBuilder = new TextBuilder();
		internal TextBuilder rowPathBuilder = new TextBuilder();

		/// <summary>
		/// A context is required because every row is created from it; null is rejected here
		/// instead of failing later at the first flush.
		/// </summary>
		public JsonRowParser(ExecutionContext executionContext)
		{
			bool noContext = executionContext == null;
			if (noContext)
			{
				throw new CacheException("ElasticSearchParser", "The context must be specified for JsonBase to create items.");
			}
			context = executionContext;
		} // End Sub


		public void ConfigureMapping(KeyValueStore valuePaths, string requestPath, bool aggregations)
		{
			ItemList<string> requestPaths = new ItemList<string>();
			// An empty request path adds nothing, so ConfigureMappings falls back to treating
			// /json as the record root.
			if (requestPath.Length > 0)
			{
				requestPaths.Add(requestPath);
			}
			ConfigureMappings(valuePaths, requestPaths, aggregations);
		} // End Sub


		public void ConfigureMappings(KeyValueStore valuePaths, ItemList<string> requestPaths, bool aggregations)
		{
			// A new reader is created on each call, so mappings must be configured before
			// ParseText.
			jsonReader = new JsonReader((JsonHandlerBase)this);
			jsonReader.B(false);
			jsonReader.a("CacheContent=False");
			jsonReader.a("TrackNameStackIndexes=True");
			jsonReader.a("FireEndElementBeforeStackUpdate=True");

			// Standardize the paths to begin with /json 
			// (so downstream functions can count on the path root),
			// strip off trailing slashes (so we don't get duplicate content values),
			// and replace [#] and \. with / (so we don't have to toggle states for the different possibilities).
			valueMap = this.FlattenInto(valuePaths, true, null);

			// Standardize the requestpaths
			if (requestPaths.a() == 0)
			{
				// With no request paths, the whole document is one record rooted at /json.
				pathFilter.U("/json", "/json");
			}
			else
			{
				ColumnDictionary<string, string> convertedPaths = new ColumnDictionary<string, string>();
				ItemEnumerator<string> pathEnumerator = requestPaths.U();
				try
				{
					while (pathEnumerator.MoveNext())
					{
						string strPath = pathEnumerator.Current;
						string strConvertedPath = ResolvePath(strPath);
						convertedPaths.U(strConvertedPath, strConvertedPath);
					}
				}
				finally
				{
					if (pathEnumerator != null)
					{
						((IDisposable)pathEnumerator).Dispose();
					}
				}
				pathFilter = convertedPaths;
			}
			aggregationMode = aggregations;
			jsonReader.a("FireEventsOnBrackets=True");
		} // End Sub


		/// <summary>
		/// Any error recorded by an earlier callback is thrown before more text is fed in.
		/// </summary>
		public void ParseText(string text)
		{
			ThrowIfParseError();
			jsonReader.P(text);
			jsonReader.l();
		} // End Sub


		public void Finish()
		{
			ThrowIfParseError();
			FlushRows();
		} // End Sub


		public string ResolvePath(string path)
		{
			string resolved = this.NormalizePath(path, false);
			return resolved;
		} // End Function


		/// <summary>
		/// Rewrites a user path into canonical form. For example, "hits.hits[1].x" becomes
		/// "/json/hits/hits[1]/x"; a "[0]" that does not belong to an array is dropped unless
		/// keepTrailingIndex keeps it at the end of the path.
		/// </summary>
		public string NormalizePath(string path, bool keepTrailingIndex)
		{
			// This will convert the user provided path into valid XPath strings
			// Acceptable inputs:
			// paths using / as delimiter but missing /json root
			// paths using . as delimiter but missing /json root
			// paths using [#] as delimiter
			// paths with missing [#]
			if (path.Length <= 0)
			{
				return "";
			}

			TextBuilder strPath = new TextBuilder();
			TextBuilder strTemp = new TextBuilder();
			bool bInArrayCounter = false;
			for (int i = 0; i < path.Length; i++)
			{
				// if bracket, track depth
				if (path[i] == '[')
				{
					bInArrayCounter = true;
					strTemp.Y(0);
				}
				else if (path[i] == ']')
				{
					// use strTemp as counter to ignore duplicate brackets
					bInArrayCounter = false;
					// Only numeric indexes and the literal "i" keep their brackets; any other
					// bracket text is copied in as a plain path segment.
					if (StringUtil.JP(strTemp.ToString()) || strTemp.ToString().ToLower().Equals("i"))
					{
						strPath.Ic("[").Ic(strTemp.ToString()).Ic("]");
					}
					else
					{
						strPath.Ic(strTemp.ToString());
					}
					strTemp.Y(0);
				}
				// else /[] not allowed inside brackets
				else if (bInArrayCounter)
				{
					strTemp.Ic(path[i]);
				}

				// \ and . are path separators
				else if (path[i] == '\\' || path[i] == '.')
				{
					strPath.Ic("/");
				}
				// check for repeated //
				else if (i > 0 && path[i] == '/' && path[i - 1] == '/')
				{
				}
				// else use the character
				else
				{
					strPath.Ic(path[i]);
				}
			}
			path = strPath.ToString();

			// relocate leading /
			if (!path.StartsWith("/"))
			{
				path = "/" + path;
			}

			// add json to the front
			string lowerPath = path.ToLower();
			if (!(lowerPath == "/json" || lowerPath.StartsWith("/json/") || lowerPath.StartsWith("/json[")))
			{
				path = "/json" + path;
			}

			// remove trailing /
			if (path.EndsWith("/"))
			{
				path = JsonUtil.t(path, 0, path.Length - 1);
			}

			// Keep [0] only where it belongs to an array
			int startPos = 0;
			int pos = path.IndexOf("[0]");
			strTemp.Y(0);
			// The loop condition is pos > 0, so a "[0]" at index 0 is never examined; the leading
			// "/json" makes that position unreachable after the steps above.
			while (pos > 0)
			{
				// copy up to [0]
				strTemp.Ic(JsonUtil.t(path, startPos, pos));

				const int nLength = 3;
				bool bEndOfString = (path.Length == pos + nLength);
				bool bFollowedByArray = (pos + 4 < path.Length) && (path[pos + 3] == '[' || path[pos + 4] == '[');
				bool bAfterArray = (pos >= nLength - 1) && (path[pos - 1] == ']' || path[pos - 2] == ']');

				if ((keepTrailingIndex && bEndOfString) || bFollowedByArray || bAfterArray)
				{
					strTemp.Ic("[0]");
				}

				// after [0]
				startPos = pos + 3;
				pos = path.IndexOf("[0]", startPos);
				if (pos < 0)
				{
					strTemp.Ic(JsonUtil.l(path, startPos));
				}
			}
			// When there was no "[0]", strTemp is empty and path is left as it was.
			if (strTemp.E() > 0)
			{
				path = strTemp.ToString();
			}

			// separate nested indexes
			strTemp.Y(0);
			// Only "][" before the last '/' is split; brackets in the final segment stay together.
			int lastPos = path.LastIndexOf('/');
			strTemp.Ic(JsonUtil.t(path, 0, lastPos).Replace("][", "]/["));
			strTemp.Ic(JsonUtil.l(path, lastPos));
			path = strTemp.ToString();
			return path;
		} // End Function


		public KeyValueStore FlattenMap(KeyValueStore map)
		{
			KeyValueStore flattened = this.FlattenInto(map, false, null);
			return flattened;
		} // End Function


		public KeyValueStore FlattenInto(KeyValueStore map, bool keepTrailingIndex, KeyValueStore originalPaths)
		{
			KeyValueStore result = new KeyValueStore();
			if (map == null)
			{
				return result;
			}

			// Standardize the paths to begin with /json 
			// (so downstream functions can count on the path root),
			// strip off trailing slashes (so we don't get duplicate content values),
			// and replace [#] and \. with / (so we don't have to toggle states for the different possibilities).
			KeyEnumerator keys = map.C();
			while (keys.vJ())
			{
				string strKey = (string)keys.vb();
				string strValue = (string)map.U(strKey);
				string strConvertedPath = this.NormalizePath(strKey, keepTrailingIndex);
				result.F(strConvertedPath, strValue);
				// Only keys that contain "[0]" are recorded in originalPaths, and only when a
				// target store is given.
				if (!(originalPaths == null) && (strKey.IndexOf("[0]") > 0))
				{
					originalPaths.F(strConvertedPath, strKey); // Used for generating nulls on blank rows
				}
			}
			return result;
		} // End Function


		public void SetResultHandler(IResultHandler2 handler)
		{
			resultHandler = handler;
		} // End Sub


		public void SetAggregateMap(KeyValueStore map)
		{
			aggregateMap = FlattenMap(map);
		} // End Sub


		private void ThrowIfParseError()
		{
			if (parseError != null)
			{
				if (parseError is CacheException)
				{
					throw (CacheException)parseError;
				}
				else
				{
					throw new CacheException("JSON parsing error.", StringUtil.Th(parseError));
				}
			}
		} // End Sub


		/// <summary>
		/// Builds one row per leaf, depth first. Parent columns are copied into each child, so a
		/// node with N leaf descendants gives N rows that share its values.
		/// </summary>
		private void BuildRows(JsonRowNode node, IRecord parentItem)
		{
			IRecord item;
			bool bLeaf = (this.pendingRows.a() == 0);
			if (bLeaf)
			{
				item = context.Ip();
			}
			else
			{
				// Later rows are cloned from the first pending row so they start with its column
				// layout.
				item = RecordFactory.R(context, this.pendingRows.pr(0), true); //clone the oldest created item to use as a base for copying
			}
			item.LQ(true);
			item.Lf("*"); //Tell the server to use the column type info file

			// clone settings from the parent item
			if (!(parentItem == null))
			{
				StringUtil.CC(parentItem, item, false);
			}

			// process all attributes within created item
			bool bCreateDataRow = (node.Children.U() == 0);
			if (bCreateDataRow)
			{
				for (int ni = 0; ni < node.ColumnNames.U(); ni++)
				{
					item.JL(node.ColumnNames.R(ni).ToLower(), node.ColumnValues.R(ni));
				}
				this.pendingRows.Add(item);
			}
			else
			{
				for (int ni = 0; ni < node.ColumnNames.U(); ni++) // add the values stored at this level as columns in each child item.
				{
					item.JL(node.ColumnNames.R(ni).ToLower(), node.ColumnValues.R(ni));
				}
				// Create a new row for each item at that level and recursively call this function to add its childitems
				foreach (JsonRowNode child in node.Children)
				{
					this.BuildRows(child, item);
				}
			}
		} // End Sub


		/// <summary>
		/// Emits all rows for the tree under currentNode, either through the result handler or
		/// straight to the context.
		/// </summary>
		private void FlushRows()
		{
			if (currentNode == null)
			{
				return;
			}

			// Skip a leaf node that only holds internal columns
			if (currentNode.Children.U() == 0)
			{
				bool bCartesian = false;
				foreach (string strCol in currentNode.ColumnNames)
				{
					if (!strCol.StartsWith("int:"))
					{
						bCartesian = true;
					}
				}

				if (!bCartesian)
				{
					return;
				}
			}

			this.BuildRows(currentNode, null);

			// Turn it into a datarow:
			for (int i = 0; i < this.pendingRows.a(); i++)
			{
				IRecord item = context.Im();
				item.LQ(true);
				item.Lf("*"); //Tell the server to use the column type info file
				item.Ls(this.pendingRows.pr(i));
				if (resultHandler != null)
				{
					resultHandler.HandleResults(context);
				}
				else
				{
					context.Ic();
				}
			}
		} // End Sub

		/// <summary>
		/// Turns the path below the current record into a column name with '_' separators. For
		/// example, record path /json/hits/hits with value path /json/hits/hits/_source/a/b gives
		/// "_source_a_b".
		/// </summary>
		private string GetFlattenedColumnName()
		{
			string strColumnPath = "/";

			// Use the part of the path below the current record, flattened with "_"
			if (inMappedRecord)
			{
				string strElementPath = pathBuilder.ToString();
				int nParentPath = elementPath.LastIndexOf('/');
				int nChildPath = strElementPath.LastIndexOf('/');
				if (nChildPath > nParentPath && nChildPath != strElementPath.Length - 1)
				{
					strColumnPath = JsonUtil.l(strElementPath, nParentPath + 1);
					strColumnPath = JsonUtil.l(strColumnPath, strColumnPath.IndexOf('/') + 1);
				}
			}
			char[] charArr = new char[strColumnPath.Length];
			int count = 0;
			for (int i = 0; i < strColumnPath.Length; i++)
			{
				// flatten json path separators and index brackets
				char ch = strColumnPath[i];
				// A '/' that follows a backslash is kept as a literal character and not turned
				// into a separator.
				if ((ch == '/' && (count == 0 || charArr[count - 1] != '\\')) || ch == '[')
				{
					charArr[count] = this.pathSeparator;
					count++;
				}
				else if (ch != ']')
				{
					charArr[count] = ch;
					count++;
				}
			}

			string returnValue = new string(charArr, 0, count);
			return returnValue;
		} // End Function


		/// <summary>
		/// An empty value is returned as it is.
		/// </summary>
		public string Unquote(string value)
		{
			string result;
			if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"')
			{
				result = JsonUtil.t(value, 1, value.Length - 1);
			}
			else
			{
				result = value;
			}
			return result;
		} // End Function


		public void AppendValue(string value)
		{
			if (parseError != null)
			{
				return;
			}
			// Exceptions are never thrown back into the reader; they are stored in parseError and
			// surfaced on the next ParseText or Finish.
			try
			{
				string strValue = "";
				if (!buffering)
				{
					string strData2 = value;
					if (!strData2.Equals("null"))
					{
						strValue = Unquote(StringUtil.SD(strData2));
						this.lastValueNull = false;
					}
					else
					{
						strValue = null;
						this.lastValueNull = true;
					}
				}
				else
				{
					strValue = value;
				}

				// Several text chunks for one value are joined with the separator. A null chunk
				// still adds the separator, but no text.
				if (valueBuilder.E() > 0)
				{
					valueBuilder.Ic(this.valueSeparator);
				}
				if (strValue != null)
				{
					valueBuilder.Ic(strValue);
				}
			}
			catch (System.Exception ex)
			{
				parseError = ex;
				return;
			}
		} // End Sub


		public void OnStartElement(string name)
		{
			// Check for existing error.
			if (parseError != null)
			{
				return;
			}

			try
			{
				int nCurrentIndex = jsonReader.B() - 1;
				// Bracket tokens do not add to the path; only named elements push their start
				// offset, which PopPath later restores.
				if (!(name.Equals("{") || name.Equals("[")))
				{
					pathStack.Add(pathBuilder.E());
					pathBuilder.Ic("/").Ic(name);
				}

				// Each object whose path is a request path opens a new child node, and every value
				// beneath it goes into that node.
				if (name.Equals("{") && pathFilter.ContainsKey(pathBuilder.ToString()))
				{
					// Create new node to store the values of this record
					JsonRowNode newNode = new JsonRowNode(currentNode);
					currentNode.Children.Add(newNode);
					currentNode = newNode;
					this.inMappedRecord = true;
					// remember this node in case we need to store null/empty rows
					this.elementPath = pathBuilder.ToString();
				}

				// while in request node, check for repeated values to buffer
				if (this.inMappedRecord)
				{
					if (!this.buffering && this.aggregateMap.j() > 0)
					{
						bool bUseCartesian1 = this.aggregateMap.ContainsKey(pathBuilder.ToString());
						if (bUseCartesian1)
						{
							this.buffering = true;
							this.bufferDepth = nCurrentIndex;
							this.bufferedTree = new JsonRequestBuilder();
							this.bufferedTree.P(true);
							this.bufferedTree.F(false);
						}
					}
					else
					{
						if (this.aggregationMode)
						{
							if (this.elementPath.Equals("/json/aggregations"))
							{
								// We need to scan for nested aggs within this agg
								//
								//{"aggregations":{
								// "COL1" : { "buckets" : [{"key" : "MyVal", "doc_count" : 123}] },
								// "COL2" : { "buckets" : [{"key" : "MyVal2", "doc_count" : 456}] },
								// ...more aggs
								//}
								//
								// Simplify this a bit by flattening everything
								//
								if (name.Equals("{"))
								{
									var reNameParts = StringUtil.q(pathBuilder.ToString(), true, '/');
									if (reNameParts[reNameParts.Length - 2].Equals("buckets"))
									{
										// nested bucket
										JsonRowNode newNode = new JsonRowNode(currentNode);
										currentNode.Children.Add(newNode);
										currentNode = newNode;
									}
									else if (reNameParts[reNameParts.Length - 1].Equals("buckets") && currentNode.Children.U() > 0)
									{
										// We are in a flattened bucket (child column named "buckets"), but the child name will be wrong
										//
										// First, create a child node and force the name to be the parent column name
										// Then, we want the next object (will be the child bucket)
										JsonRowNode newNode = new JsonRowNode(currentNode);
										currentNode.Children.Add(newNode);
										currentNode = newNode;
										currentNode.ColumnNames.Add("es:" + reNameParts[reNameParts.Length - 2]);
										currentNode.ColumnValues.Add((string)null); // Will get set on key or value match below
									}
									// else just a simple column
									if (reNameParts.Length % 2 == 1)
									{
										currentNode.ColumnNames.Add("es:" + reNameParts[reNameParts.Length - 1]);
										currentNode.ColumnValues.Add((string)null);
									}
								}
							}
						}
					}
				}

				this.lastValueNull = true;
			}
			catch (System.Exception ex)
			{
				parseError = ex;
			}
			return;
		} // End Sub

		// Manage the set element before reporting it to the output
		public void OnEndElement(string name)
		{
			// Check for existing error.
			if (parseError != null)
			{
				return;
			}

			// The reader fires end events before updating its stack, so the top of the stack is
			// still the element that is closing.
			int nCurrentIndex = jsonReader.B() - 1;
			if (name.Equals("]"))
			{
				arrayIndex = jsonReader.i(nCurrentIndex);
			}
			else if (name.Equals("}"))
			{
				// flush a buffered value
				if (buffering)
				{
					try
					{
						this.BufferValue(null, false);
					}
					catch (System.Exception ex)
					{
						parseError = ex;
					}
				}
				if (pathBuilder.ToString().Equals(elementPath))
				{
					this.lastValueNull = true;
					// Stop defining this node as record, since we are closing its tag
					if (pathBuilder.ToString().EndsWith(name) && !StringUtil.SB(name))
					{
						this.inMappedRecord = false;
					}
				}
				// Go back up the tree when a set of child objects ends
				if (pathFilter.ContainsKey(pathBuilder.ToString()) || (this.aggregationMode && this.inMappedRecord && this.elementPath.Equals("/json/aggregations") && pathBuilder.ToString().EndsWith("buckets")))
				{
					if (this.aggregationMode && currentNode.ColumnNames.U() > 0 && currentNode.ColumnNames.R(currentNode.ColumnNames.U() - 1).Equals("es:" + lastElement))
					{
						currentNode = currentNode.Parent;
					}
					if (!(currentNode.Parent == null))
					{
						currentNode = currentNode.Parent; // Ensure we're going back 1 node
					}
				}
				// lastElement, lastDepth and lastToken let the next end event recognise the value
				// that closed a child array, so it is not added twice.
				lastElement = ((nCurrentIndex > 0) ? jsonReader.D(nCurrentIndex - 1) : "");
				lastDepth = nCurrentIndex - 1;
				lastToken = name;
				arrayIndex = -1;
			}
			else
			{
				string strXPathElement = (StringUtil.SB(name) ? jsonReader.D(nCurrentIndex) : name);
				bool bStringInArray = StringUtil.SB(name) && strXPathElement.Equals("[");
				string strNodepath = pathBuilder.ToString();
				try
				{
					// Find out what element the value is coming from
					string strColumnName = null;

					// set the value using columnname
					if (this.aggregationMode && this.inMappedRecord)
					{
						if (this.elementPath.Equals("/json/aggregations"))
						{
							// Grab the node name for "/buckets/v/x"
							var reNameParts = StringUtil.q(strNodepath, true, '/');
							if (name.Equals("key") || name.Equals("key_as_string"))
							{
								if (reNameParts[reNameParts.Length - 2].Equals("buckets"))
								{
									if (currentNode.ColumnNames.R(currentNode.ColumnNames.U() - 1).Equals("es:" + reNameParts[reNameParts.Length - 3]))
									{
										currentNode.ColumnValues.N((this.lastValueNull ? null : valueBuilder.ToString()), currentNode.ColumnValues.U() - 1);
									}
								}
							}
							else if (name.Equals("value"))
							{
								if (currentNode.ColumnNames.R(currentNode.ColumnNames.U() - 1).Equals("es:" + reNameParts[reNameParts.Length - 2]))
								{
									currentNode.ColumnValues.N((this.lastValueNull ? null : valueBuilder.ToString()), currentNode.ColumnValues.U() - 1);
								}
							}
						}
						else
						{
							// Flatten the node, for everything else
							strColumnName = this.GetFlattenedColumnName();
							// Index, type and bare-root metadata are dropped, and the "_source_"
							// prefix is removed, so document fields appear under their own names.
							if (strColumnName.Equals("_") || strColumnName.Equals("_index") || strColumnName.Equals("_type") || strColumnName.Equals("_source"))
							{
								strColumnName = null;
							}
							else if (strColumnName.StartsWith("_source_"))
							{
								strColumnName = JsonUtil.l(strColumnName, 8);
							}
							if (!StringUtil.SB(strColumnName))
							{
								strColumnName = "es:" + strColumnName;
							}
						}
					}
					else
					{
						if (valueMap.ContainsKey(strNodepath))
						{
							// standard element
							if (!StringUtil.SB(name))
							{
								strColumnName = (string)valueMap.U(strNodepath);
							}
						}
						else
						{
							if (bStringInArray && valueMap.ContainsKey(strNodepath + "[" + jsonReader.i(nCurrentIndex) + "]"))
							{
								// an element in a collection
								strColumnName = (string)valueMap.U(strNodepath + "[" + jsonReader.i(nCurrentIndex) + "]");
							}
						}
					}

					// while buffering, handle request node logic
					if (buffering)
					{
						this.BufferValue(name, bStringInArray);
					}
					else
					{
						if (!(StringUtil.SB(strColumnName) || StringUtil.SB(name)))
						{
							// Skips the empty end event that follows a closed array with the same
							// name and depth, which would otherwise add a null column.
							if (!(this.lastValueNull && lastDepth == nCurrentIndex && lastElement.Equals(name) && lastToken.Equals("]")))
							{
								this.AddColumn(strColumnName, (this.lastValueNull ? null : valueBuilder.ToString()));
							}
						}
					}

					// update leaf settings for node
					if (strXPathElement.Equals(name))
					{
						if (pathBuilder.ToString().Equals(elementPath))
						{
							if (pathBuilder.ToString().EndsWith(name) && !StringUtil.SB(name))
							{
								this.inMappedRecord = false;
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					parseError = ex;
				}
				// An unnamed end event that is not buffered keeps the value text so the next event
				// can still use it.
				if (!(name.Equals("") && !buffering))
				{
					valueBuilder.Y(0);
					this.lastValueNull = true;
				}
				// Manage the vector
				if (!bStringInArray)
				{
					this.PopPath();
					lastElement = strXPathElement;
					lastDepth = nCurrentIndex;
				}
				else
				{
					lastElement = (nCurrentIndex > 0) ? jsonReader.D(nCurrentIndex - 1) : "";
					lastDepth = nCurrentIndex - 1;
				}
				lastToken = name;
			}
		} // End Sub

		private void AddColumn(string columnName, string value)
		{
			currentNode.ColumnNames.Add(columnName);
			currentNode.ColumnValues.Add(value);
			valueBuilder.Y(0);
			this.lastValueNull = true;
		} // End Sub

		// When complex brackets, hold value(s) until we finish all elements of the array
		// Otherwise, just process the value
		private void BufferValue(string name, bool inArray)
		{
			var nCurrentIndex = jsonReader.B() - 1;
			if (!(name == null) && !(lastDepth == nCurrentIndex && lastElement.Equals(name) && !(arrayIndex < 0)))
			{
				// Build an element tree based on markers stored in the node
				rowPathBuilder.Y(0);
				for (int depth = bufferDepth; depth <= nCurrentIndex; depth++)
				{
					string strParentEl = jsonReader.D(depth);
					if (strParentEl.Equals("{"))
					{
						continue;
					}
					else if (strParentEl.Equals("["))
					{
						//add a logical delimiter if we are moving up into a subarray
						if (!(depth == nCurrentIndex && !jsonReader.D(depth - 1).Equals("[")))
						{
							rowPathBuilder.Ic("/Row");
						}
					}
					else
					{
						rowPathBuilder.Ic("/");
						if (StringUtil.SB(jsonReader.D(depth)))
						{
							rowPathBuilder.Ic("~empty~"); //empty value
						}
						else
						{
							rowPathBuilder.Ic(jsonReader.D(depth));
						}
					}
					// Only indexes above zero are written, so the first element carries no "[0]"
					// unless one is added below.
					if (jsonReader.i(depth) > 0)
					{
						rowPathBuilder.Ic("[").Ic(jsonReader.i(depth)).Ic("]");
					}
				}
				if (inArray)
				{
					// inside an array
					if (!rowPathBuilder.ToString().EndsWith("]"))
					{
						rowPathBuilder.Ic("[0]");
					}
					this.bufferedTree.M(rowPathBuilder.ToString(), valueBuilder.ToString());
				}
				else if (lastToken.Equals("]") && lastElement.Equals(name))
				{
					// the last value in the child array closed with a ]
					this.bufferedTree.M(rowPathBuilder.ToString() + "[0]", (this.lastValueNull ? null : valueBuilder.ToString()));
				}
				else if (lastToken.Equals("}") && lastElement.Equals(name))
				{
					// the last child closed with a }
					this.bufferedTree.M(rowPathBuilder.ToString(), (this.lastValueNull ? null : valueBuilder.ToString()));
				}
				else
				{
					this.bufferedTree.M(rowPathBuilder.ToString(), valueBuilder.ToString());
				}
			}

			// Flush the row out when we close the request node
			var strNodepath = pathBuilder.ToString();
			if (inMappedRecord && !inArray && aggregateMap.ContainsKey(strNodepath))
			{
				// only store a buffered request row if we aren't initiating from within an array
				this.AddColumn((string)aggregateMap.U(strNodepath), this.bufferedTree.ToString());
				this.buffering = false; // reset the buffering, in case this element has another repeated element.
			}
		} // End Sub

		// Removes the deepest node entry from the current node path
		private void PopPath()
		{
			// Expects a matching push in OnStartElement; an empty stack would fail here.
			int lastPos = pathStack.U() - 1;
			pathBuilder.Y(pathStack.R(lastPos));
			pathStack.D(lastPos);
		} // End Sub

		public void OnNumber(int number, string text)
		{
		} // End Sub

		public void OnComment(string text)
		{
		} // End Sub

		public void OnEndDocument(string text)
		{
		} // End Sub
	}

	// A node of the row tree; each node may hold several columns
	internal sealed class JsonRowNode
	{
		// store the keys as part of the value to maintain distinctiveness on all nodes
		internal AggregationList<string> ColumnNames;
		internal AggregationList<string> ColumnValues;
		internal AggregationList<JsonRowNode> Children;
		internal JsonRowNode Parent;
		public JsonRowNode() : this(null)
		{
		} // End Sub


		public JsonRowNode(JsonRowNode parent)
		{
			Parent = parent;
			ColumnNames = new AggregationList<string>();
			ColumnValues = new AggregationList<string>();
			this.Children = new AggregationList<JsonRowNode>();
		} // End Sub
	}

}

/*
 * Turns an XML response into flat output rows and tracks paging values for the next request. M, e
 * and CC act as the start-element, end-element and text handlers: they keep the current element
 * path and its lowercase copy, and they collect text. While that path is inside a configured
 * record path whose attributes pass the filters, elements are copied into a tree of CsT nodes. A
 * finished row is emitted at the next start tag, or after parsing when W returns. EmitRow either
 * flattens each child into "name#index" columns or writes it out as an XML string for aggregate
 * paths. Errors are stored in error and thrown from W after parsing.
 */
using System;

namespace dno150W
{
	/// <summary>
	/// All parse state lives in fields, so an instance handles one document at a time; W resets
	/// records, filters and paths, but not path, rowCount, paging values or error.
	/// </summary>
	internal class CDV : Csm , Dm
	{
		private CKu parser;
		private Cru<CsT> records = null;
		private Cru<string> recordPaths = new Cru<string> ();
		private Cru<string> messagePaths = new Cru<string> ();
		private Cru<string> aggregatePaths = new Cru<string> ();
		/// <summary>
		/// When this is still empty as W runs, W makes it the same list as the record paths.
		/// </summary>
		private Cru<string> rowPaths = new Cru<string> ();
		private Cru<CsT> messages = new Cru<CsT> ();
		private Cry<string, string> filters = null;
		private CVX text = new CVX ();
		private string path = "";
		private string lowerPath = "";
		private string capturePath = "";
		private string searchId = "";
		/// <summary>
		/// Compared against lowerPath plus a lowercase element name, so it must be lowercase and
		/// end with "/".
		/// </summary>
		private string resultPath = "/envelope/body/searchresponse/searchresult/";
		private string tablePrefix = "";
		private string listElement = "";
		/// <summary>
		/// Added to the tag name of aggregate elements in WriteAggregateXml; Yn can set it to "".
		/// </summary>
		private string aggregatePostfix = "Aggregate";
		private Exception error = null;
		private bool messagesAsColumns = false;
		private bool rowCompleted = false;
		private bool emitRows = false;
		private bool capturing = false;
		private bool warningsAsErrors = false;
		private bool preserveXml = false;
		private bool useSearchId = true;
		/// <summary>
		/// These stay 0 until the matching elements under resultPath end; SetNextPage does nothing
		/// while any of them is 0.
		/// </summary>
		private int totalRecords = 0;
		private int pageSize = 0;
		private int totalPages = 0;
		private int pageIndex = 0;
		private int rowCount = 0;
		/// <summary>
		/// A value of 0 or below means no row limit in the emission checks.
		/// </summary>
		private int maxRows = 0;

		public CDV (CiF context)
		{
			I = context;
			// The setting is read only when CEu.rD returns false for it; otherwise
			// warningsAsErrors stays false.
			if (!CEu.rD (context.ie ("countwarningsaserrors"))) {
				warningsAsErrors = CEu.eK (context.ie ("countwarningsaserrors"), false);
			}
			Yn (context.CZ ());
		}

		public void O (string xml, Cru<string> paths)
		{
			W (xml, paths, null, true);
		}

		/// <summary>
		/// Fields must be set before parser.K runs, since the handlers read them during the parse.
		/// </summary>
		public void W (string xml, Cru<string> paths, Cry<string, string> attributeFilters, bool emit)
		{
			parser = new CKu (this , this);
			records = new Cru<CsT> ();
			emitRows = emit;
			recordPaths = paths;
			// Setting row paths with E before W lets rows be shorter or longer than the captured
			// records.
			if (rowPaths.F () == 0) {
				rowPaths = recordPaths;
			}
			filters = attributeFilters;
			parser.l (this);
			parser.t (false);
			parser.Q (false);
			parser.g (false);
			parser.K (xml);
			// M emits a completed row only when the next element starts, so the last row of the
			// document has to be flushed here.
			if (rowCompleted) {
				// Rows already produced are (pageIndex - 1) * pageSize + rowCount; for example,
				// page 2, size 100 and 5 rows done gives 105, so emission goes on only while
				// maxRows is above 105.
				if (maxRows <= 0 || maxRows > (pageIndex - 1) * pageSize + rowCount) {
					EmitRows (records.V ());
				}
				rowCount++;
			}
			if (error != null) {
				if (error is Ciu) {
					throw (Ciu)error;
				}
				// A Ciu is rethrown unchanged; any other stored exception is wrapped in a new Ciu
				// with "500".
				throw new Ciu ("500", CEu.la (error));
			}
		}

		private void SetNextPage ()
		{
			// It also returns when a search id is required and CEu.rD returns true for searchId.
			if (totalRecords == 0 || pageSize == 0 || totalPages == 0 || pageIndex == 0 || useSearchId && CEu.rD (searchId)) {
				return;
			}
			bool morePages;
			// With no row limit, or one above totalRecords, there are more pages while pageIndex
			// is below totalPages.
			if ((maxRows == 0 || maxRows > totalRecords) && totalPages > pageIndex) {
				morePages = true;
			} else {
				// With a limit: maxRows 250, totalRecords 1000 and pageSize 100 give true on page
				// 2 (250 > 200) and false on page 3 (250 > 300 fails).
				morePages = maxRows <= totalRecords && maxRows > pageIndex * pageSize;
			}
			if (morePages) {
				if (useSearchId) {
					I.ss ("searchId", searchId);
				}
				I.ss ("pageIndex", "" + (pageIndex + 1));
			}
		}

		/// <summary>
		/// These members have empty bodies, so calls to them leave every field unchanged.
		/// </summary>
		public void Ci (string value)
		{
		}

		public void Cw (string value)
		{
		}

		public void qA (int number, string value)
		{
		}

		public void qq (string name, string[] values)
		{
		}

		public void Cf (string value)
		{
		}

		public void CN (string value)
		{
		}

		public void Ch (string value)
		{
		}

		public void qs (string name, string value)
		{
		}

		public void qu (string name, string value)
		{
		}

		public void M (string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			// A row whose end tag was seen is emitted here, before the new element changes
			// records.
			if (rowCompleted) {
				if (maxRows <= 0 || maxRows > (pageIndex - 1) * pageSize + rowCount) {
					EmitRows (records.V ());
				}
				rowCount++;
				rowCompleted = false;
			}
			CsT node = null;
			string name = LocalName (qualifiedName);
			path = path + "/" + name;
			lowerPath = lowerPath + "/" + name.ToLower ();
			// A row path starts a fresh CsT in records; captured nodes then attach to the one
			// records.V() returns.
			if (rowPaths.Contains (lowerPath)) {
				records.Add (new CsT ());
			}
			// Capture starts only outside an active capture; when filters is null or empty,
			// matches stays true.
			if (!capturing && recordPaths.Contains (lowerPath)) {
				bool matches = true;
				if (filters != null) {
					CrP filterNames = filters.W ();
					// Each filter must match. The first attribute whose name passes CVK.c decides
					// it by an exact value comparison. A filter with no such attribute leaves
					// matches false and stops the loop.
					while (filterNames.iL ()) {
						string filterName = (string)filterNames.iX ();
						string filterValue = filters.d (filterName);
						matches = false;
						int filterCount = parser.E ().O ();
						for (int filterIndex = 0; filterIndex < filterCount; filterIndex++) {
							CKT filterAttribute = (CKT)parser.E ().g (filterIndex);
							if (CVK.c (filterName , filterAttribute.n ())) {
								if (filterValue.Equals (filterAttribute.x ())) {
									matches = true;
								}
								break;
							}
						}
						if (!matches) {
							break;
						}
					}
				}
				if (matches) {
					capturing = true;
					capturePath = lowerPath;
					node = records.V ();
					node.m = name;
					node.F = Prefix (qualifiedName);
				}
			}
			if (capturing) {
				if (node == null) {
					// The parent path is the current path minus "/" and the name; for example,
					// "/a/b/c" with name "c" cuts 6 - 1 - 1 = 4 characters, which gives "/a/b".
					node = FindParent (CVK.m (lowerPath , 0 , lowerPath.Length - name.Length - 1) , CVK.m (path , 0 , path.Length - name.Length - 1));
					CsT child = new CsT ();
					child.m = name;
					child.F = Prefix (qualifiedName);
					node.j.Add (child);
					node = child;
				}
				int attributeCount = parser.E ().O ();
				for (int attributeIndex = 0; attributeIndex < attributeCount; attributeIndex++) {
					CKT attribute = (CKT)parser.E ().g (attributeIndex);
					node.b.Q (attribute.n () , attribute.x ());
					if (preserveXml) {
						// The R() value is stored under the attribute name; WriteRawXml later
						// reads it back as the attribute's prefix.
						node.n.Q (attribute.n () , attribute.R ());
					}
				}
			}
			// An element on a message path opens a message entry whose type comes from its "type"
			// attribute, or is "WARN" when there is none.
			if (error == null && messagePaths.Contains (lowerPath)) {
				CsT message = new CsT ();
				string type = "WARN";
				int typeCount = parser.E ().O ();
				for (int typeIndex = 0; typeIndex < typeCount; typeIndex++) {
					CKT typeAttribute = (CKT)parser.E ().g (typeIndex);
					if (typeAttribute.n ().Equals ("type")) {
						type = typeAttribute.x ();
						break;
					}
				}
				message.m = type;
				messages.Add (message);
			}
		}

		public void e (string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			string name = LocalName (qualifiedName);
			if (error == null) {
				if (lowerPath.Equals (resultPath + "searchid")) {
					searchId = text.ToString ();
				} else if (lowerPath.Equals (resultPath + "totalrecords")) {
					// int.Parse throws on non-numeric text, and nothing in this method catches it.
					totalRecords = int.Parse (text.ToString ());
				} else if (lowerPath.Equals (resultPath + "pagesize")) {
					pageSize = int.Parse (text.ToString ());
				} else if (lowerPath.Equals (resultPath + "totalpages")) {
					totalPages = int.Parse (text.ToString ());
				} else if (lowerPath.Equals (resultPath + "pageindex")) {
					pageIndex = int.Parse (text.ToString ());
				}
				if (capturing && text != null && text.V () > 0) {
					// Text is attached to the node that FindParent reaches for the full path of
					// the element that is ending.
					CsT node = FindParent (lowerPath , path);
					node.Y = text.ToString ();
				}
				if (rowPaths.Contains (lowerPath)) {
					// This only marks the row; the emission happens at the next start tag or at
					// the end of W.
					rowCompleted = true;
				}
			}
			// The path is cut back before the message check, so the check below tests the parent:
			// ending a "message" child of a message-path element updates that element's entry.
			path = CVK.m (path , 0 , path.LastIndexOf ('/'));
			lowerPath = CVK.m (lowerPath , 0 , lowerPath.LastIndexOf ('/'));
			if (error == null && messagePaths.Contains (lowerPath) && text.V () > 0) {
				CsT message = messages.V ();
				if (name.Equals ("message")) {
					message.Y = CEu.rU (text.ToString ());
				}
				if (messagesAsColumns) {
					if (name.Equals ("message")) {
						message.m = "ErrorMessage";
						records.V ().j.Add (message);
					} else if (name.Equals ("code")) {
						CsT code = new CsT ();
						code.m = "ErrorCode";
						code.Y = CEu.rU (text.ToString ());
						records.V ().j.Add (code);
					}
				} else if (name.Equals ("message") && (message.m.Equals ("ERROR") || warningsAsErrors && message.m.Equals ("WARN"))) {
					error = new CEF (CEu.rU (message.Y));
				}
			}
			text.W (0);
			// Capture ends once the path no longer begins with the path where capture started.
			if (capturing && !lowerPath.StartsWith (capturePath)) {
				capturePath = "";
				capturing = false;
			}
		}

		public void CC (string characters)
		{
			// Text is collected only while no error has been stored.
			if (error == null && text != null) {
				text.wh (characters);
			}
		}

		/// <summary>
		/// Returns the part after the first colon, or the whole name when there is none.
		/// </summary>
		private string LocalName (string qualifiedName)
		{
			if (qualifiedName.IndexOf (':') != -1) {
				return CVK.a (qualifiedName , qualifiedName.IndexOf (':') + 1);
			}
			return qualifiedName;
		}

		private string Prefix (string qualifiedName)
		{
			if (qualifiedName.IndexOf (':') != -1) {
				// For example, "ns:Item" gives "ns"; a name without a colon gives "".
				return CVK.m (qualifiedName , 0 , qualifiedName.IndexOf (':'));
			}
			return "";
		}

		/// <summary>
		/// Takes the remaining original-case path after the first record path that is a strict
		/// prefix of the lowercase path, and splits it into parts. From the current record it
		/// follows the child that node.j.V() returns while that child's name equals the next part,
		/// and it returns the deepest match. For example, record path "/r/rec" and path
		/// "/r/rec/a/b" give the parts "a" and "b".
		/// </summary>
		private CsT FindParent (string lowerParentPath, string parentPath)
		{
			string[] parts = new string[0];
			int pathCount = recordPaths.F ();
			for (int pathIndex = 0; pathIndex < pathCount; pathIndex++) {
				string recordPath = recordPaths.j (pathIndex);
				if (lowerParentPath.StartsWith (recordPath) && recordPath.Length < lowerParentPath.Length) {
					// Cutting both paths at the same length works because path and lowerPath
					// always differ only in case.
					parts = CVK.a (parentPath , recordPath.Length + 1).Split (new char[] { '/' } , StringSplitOptions.RemoveEmptyEntries);
					break;
				}
			}
			CsT node = null;
			if (records.F () > 0) {
				node = records.V ();
			}
			for (int partIndex = 0; partIndex < parts.Length; partIndex++) {
				if (node.j.F () <= 0) {
					break;
				}
				CsT child = node.j.V ();
				if (!child.m.Equals (parts[partIndex])) {
					break;
				}
				node = child;
			}
			return node;
		}

		public Crn a ()
		{
			Crn result = new Crn (records.F ());
			foreach (CsT record in records) {
				result.Add (record);
			}
			return result;
		}

		public void Q (Cru<string> paths)
		{
			messagePaths = paths;
		}

		public void E (Cru<string> paths)
		{
			rowPaths = paths;
		}

		public void c (bool value)
		{
			messagesAsColumns = value;
		}

		/// <summary>
		/// Values of 0 or below turn the row limit off.
		/// </summary>
		public void H (int value)
		{
			maxRows = value;
		}

		public void K (string value)
		{
			resultPath = value;
		}

		public void R (string value)
		{
			tablePrefix = value;
		}

		public void j (bool value)
		{
			useSearchId = value;
		}

		public void S (bool value)
		{
			preserveXml = value;
		}

		/// <summary>
		/// When listElement names a child of the record, one row is emitted for each item under
		/// that child; otherwise one row is emitted. Exceptions are kept in error instead of being
		/// thrown.
		/// </summary>
		private void EmitRows (CsT record)
		{
			if (!emitRows) {
				return;
			}
			try {
				if (error == null) {
					int listIndex = -1;
					if (!CEu.rD (listElement)) {
						for (int index = 0; index < record.j.F (); index++) {
							if (record.j.j (index).m.Equals (listElement)) {
								listIndex = index;
								break;
							}
						}
					}
					if (listIndex >= 0) {
						CsT list = record.j.j (listIndex);
						for (int item = 0; item < list.j.F (); item++) {
							EmitRow (record, listIndex, item);
						}
					} else {
						EmitRow (record, -1, -1);
					}
				}
			} catch (Exception ex) {
				error = ex;
			}
		}

		private void EmitRow (CsT record, int listIndex, int item)
		{
			// The record's own attributes go out as "<record name>_<attribute>", with no index.
			CrP attributeNames = record.b.W ();
			while (attributeNames.iL ()) {
				string attributeName = LocalName ((string)attributeNames.iX ());
				string value = record.b.d (attributeName);
				I.ss (LocalName (record.m) + "_" + attributeName, value);
			}
			// One counter table serves all children of the row, so repeated names get rising
			// indices.
			Crh counters = new Crh ();
			int count = record.j.F ();
			for (int index = 0; index < count; index++) {
				CsT child = record.j.j (index);
				if (index == listIndex) {
					// For the list child, the selected item replaces the list, and its columns are
					// prefixed with listElement and "_".
					child = child.j.j (item);
				}
				// At this level aggregate paths are compared with the lowercased child name alone.
				if (aggregatePaths.Contains (child.m.ToLower ())) {
					CVX xml = new CVX ();
					if (preserveXml) {
						// With includeSelf false, only the children are written, so the column
						// holds the inner XML.
						WriteRawXml (child , xml , "            " , false);
					} else if (child.m.Equals ("customFieldList")) {
						WriteAggregateXml (child , xml , "" , "" , new Crh (), false);
					} else {
						WriteCustomFieldXml (child , xml , "" , "" , "" , new Crh (), true, LocalName (child.m));
					}
					SetColumn (child.m , xml.ToString () , 1);
				} else {
					Flatten (child , new Crh () , index == listIndex ? listElement + "_" : "" , counters);
				}
			}
			// Paging values and the next-page setup are written again for every emitted row.
			I.ss ("totalrecords" , "" + totalRecords);
			SetNextPage ();
			I.@is ();
		}

		private void WriteRawXml (CsT node, CVX xml, string indent, bool includeSelf)
		{
			string attributes = "";
			// Attributes are written only for nodes that print their own tags.
			if (node.b.b () > 0 && includeSelf) {
				CrP attributeNames = node.b.W ();
				while (attributeNames.iL ()) {
					string attributeName = (string)attributeNames.iX ();
					string value = node.b.d (attributeName);
					string attributePrefix = node.n.d (attributeName);
					attributes = attributes + " " + (CEu.rD (attributePrefix) ? "" : attributePrefix + ":") + attributeName + "=\"" + CEu.rE (value) + "\"";
				}
			}
			string elementPrefix = CEu.rD (node.F) ? "" : node.F + ":";
			if (includeSelf) {
				xml.wh (indent + "<" + elementPrefix + node.m + attributes + ">");
			}
			int count = node.j.F ();
			if (count > 0) {
				for (int index = 0; index < count; index++) {
					xml.wh ("\r\n");
					WriteRawXml (node.j.b (index) , xml , "  " + indent , true);
				}
				xml.wh ("\r\n");
				if (includeSelf) {
					xml.wh (indent + "</" + elementPrefix + node.m + ">");
				}
			} else if (includeSelf) {
				// A leaf node writes its text and the closing tag on the same line as its opening
				// tag.
				xml.wh ((CEu.rD (node.Y) ? "" : CEu.rE (node.Y)) + "</" + elementPrefix + node.m + ">");
			}
		}

		/// <summary>
		/// Builds the column prefix by joining capitalized names with "_"; for example, Price
		/// inside Item becomes "Item_Price". A leaf writes its text, its parent's attribute columns
		/// and its own attribute columns, all at the index that NextIndex gives.
		/// </summary>
		private void Flatten (CsT node, Crh parentValues, string prefix, Crh counters)
		{
			string name = YY (LocalName (node.m));
			int index = NextIndex (counters , prefix , name , true);
			prefix += name;
			// Only the direct parent's attribute columns reach a leaf; values passed to children
			// holds this node's attributes alone.
			Crh inherited = (Crh)parentValues.Clone ();
			Crh values = new Crh ();
			CrP keys = node.b.W ();
			while (keys.iL ()) {
				string attributeName = (string)keys.iX ();
				string value = node.b.d (attributeName);
				values.W (prefix + "_" + LocalName (attributeName) , value);
			}
			if (node.j.F () == 0) {
				SetColumn (prefix , node.Y , index);
				keys = inherited.U ();
				while (keys.iL ()) {
					string key = (string)keys.iX ();
					SetColumn (key , (string)inherited.F (key) , index);
				}
				keys = values.U ();
				while (keys.iL ()) {
					string key = (string)keys.iX ();
					SetColumn (key , (string)values.F (key) , index);
				}
			} else {
				string lowerPrefix = prefix.ToLower ();
				int count = node.j.F ();
				for (int childIndex = 0; childIndex < count; childIndex++) {
					CsT child = node.j.j (childIndex);
					if (aggregatePaths.Contains (lowerPrefix + "_" + child.m.ToLower ())) {
						CVX xml = new CVX ();
						if (preserveXml) {
							WriteRawXml (child , xml , "            " , false);
							// WriteRawXml does not update counters, so the index for this child is
							// advanced here.
							NextIndex (counters , prefix , YY (child.m) , true);
						} else {
							WriteAggregateXml (child , xml , "" , prefix + "_" , counters , true);
						}
						// The index is read back from the entry that NextIndex wrote for this
						// child.
						int columnIndex = (int)counters.F (prefix + "_" + YY (child.m));
						SetColumn (prefix + "_" + child.m , xml.ToString () , columnIndex);
					} else {
						Flatten (child , values , prefix + "_" , counters);
						// After a child with children, this node's attribute columns are written
						// again at this node's index.
						if (child.j.F () > 0) {
							keys = values.U ();
							while (keys.iL ()) {
								string key = (string)keys.iX ();
								SetColumn (key , (string)values.F (key) , index);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes a node and all of its children as XML with capitalized tag names. Attributes are
		/// written with their values passed through CEu.rE. Counters advance without being raised
		/// on the ancestors. For example, with prefix "Item_" and "item_options" in aggregatePaths,
		/// Options is written as "OptionsAggregate" under the default postfix.
		/// </summary>
		private void WriteAggregateXml (CsT node, CVX xml, string indent, string prefix, Crh counters, bool topLevel)
		{
			string name = YY (LocalName (node.m));
			NextIndex (counters , prefix , name , false);
			prefix += name;
			if (aggregatePaths.Contains (prefix.ToLower ())) {
				name += aggregatePostfix;
			}
			CrP attributeNames = node.b.W ();
			xml.wh (indent + "<" + name);
			while (attributeNames.iL ()) {
				string attributeName = (string)attributeNames.iX ();
				string value = node.b.d (attributeName);
				xml.wh (" " + YY (attributeName) + "=\"" + CEu.rE (value) + "\"");
			}
			xml.wh (">");
			int count = node.j.F ();
			if (count == 0) {
				if (!CEu.rD (node.Y)) {
					xml.wh (CEu.rE (node.Y));
				}
				xml.wh ("</" + name + ">");
			} else {
				for (int index = 0; index < count; index++) {
					xml.wh ("\r\n");
					WriteAggregateXml (node.j.j (index) , xml , "  " + indent , prefix + "_" , counters , false);
				}
				xml.wh ("\r\n" + indent + "</" + name + ">");
			}
		}

		/// <summary>
		/// Each attribute with a value becomes a separate element named columnPrefix_Attr. The
		/// node's own tag is written only for "Row" nodes, aggregate paths or nodes with text. A
		/// top-level tag, whose prefix has no "_", gets tablePrefix.
		/// </summary>
		private void WriteCustomFieldXml (CsT node, CVX xml, string indent, string prefix, string columnPrefix, Crh counters, bool topLevel, string tagName)
		{
			// Unlike the other writers, this one advances the counter under the lowercased name.
			NextIndex (counters , prefix , LocalName (node.m).ToLower () , false);
			prefix += YY (LocalName (node.m));
			if (!tagName.Equals ("Row")) {
				columnPrefix += YY (LocalName (node.m));
			}
			CrP attributeNames = node.b.W ();
			while (attributeNames.iL ()) {
				string attributeName = (string)attributeNames.iX ();
				string value = node.b.d (attributeName);
				if (!CEu.rD (value)) {
					xml.wh (indent + "<" + columnPrefix + "_" + YY (attributeName) + ">" + CEu.rE (value) + "</" + columnPrefix + "_" + YY (attributeName) + ">\r\n");
				}
			}
			bool open = tagName.Equals ("Row") || aggregatePaths.Contains (prefix.ToLower ()) || !CEu.rD (node.Y);
			if (open) {
				if (prefix.IndexOf ('_') == -1 && !CEu.rD (tablePrefix)) {
					xml.wh (indent + "<" + tablePrefix + "_" + YY (tagName) + ">");
				} else {
					xml.wh (indent + "<" + YY (tagName) + ">");
				}
			}
			int count = node.j.F ();
			if (count == 0) {
				if (!CEu.rD (node.Y)) {
					xml.wh (CEu.rE (node.Y));
				}
				if (open) {
					if (prefix.IndexOf ('_') == -1 && !CEu.rD (tablePrefix)) {
						xml.wh ("</" + tablePrefix + "_" + YY (tagName) + ">");
					} else {
						xml.wh ("</" + YY (tagName) + ">");
					}
				}
			} else {
				bool nested = (tagName.Equals ("Row") || aggregatePaths.Contains (prefix.ToLower ())) && CEu.rD (node.Y);
				for (int index = 0; index < count; index++) {
					if (nested) {
						xml.wh ("\r\n");
						indent = indent + "  ";
					}
					CsT child = node.j.j (index);
					// A top-level aggregate child gets its own column and is also written inline
					// into the parent's XML.
					if (topLevel && aggregatePaths.Contains (prefix.ToLower () + "_" + child.m.ToLower ())) {
						CVX childXml = new CVX ();
						WriteAggregateXml (child , childXml , "" , prefix + "_" , counters , true);
						int columnIndex = (int)counters.F (prefix + "_" + YY (child.m));
						SetColumn (prefix + "_" + child.m , childXml.ToString () , columnIndex);
						WriteAggregateXml (child , xml , indent , prefix + "_" , counters , false);
					} else if (aggregatePaths.Contains (prefix.ToLower ())) {
						// Children of an aggregate node are written as "Row" elements, each with a
						// fresh counter table.
						WriteCustomFieldXml (child , xml , indent , prefix + "_" , columnPrefix , new Crh (), false, "Row");
					} else if (aggregatePaths.Contains (prefix.ToLower () + "_" + child.m.ToLower ())) {
						WriteAggregateXml (child , xml , indent , prefix + "_" , counters , false);
					} else {
						WriteCustomFieldXml (child , xml , indent , prefix + "_" , columnPrefix + "_" , new Crh () , false , columnPrefix + "_" + YY (LocalName (child.m)));
					}
					if (nested) {
						// Removes the two spaces added before this child, so each sibling starts
						// at the same depth.
						indent = CVK.m (indent , 0 , indent.Length - 2);
					}
				}
				if (nested) {
					if (prefix.IndexOf ('_') == -1 && !CEu.rD (tablePrefix)) {
						xml.wh ("\r\n" + indent + "</" + tablePrefix + "_" + YY (tagName) + ">");
					} else {
						xml.wh ("\r\n" + indent + "</" + YY (tagName) + ">");
					}
				}
			}
		}

		/// <summary>
		/// The index starts at the count stored for the parent prefix and is raised to one more
		/// than the last count for prefix_name. For example, with prefix "Item_", the first Price
		/// gets 1; a second Price reads 1 back and gets 2.
		/// </summary>
		private int NextIndex (Crh counters, string prefix, string name, bool propagate)
		{
			int index = 1;
			if (prefix.Length > 0 && prefix[prefix.Length - 1] == '_') {
				prefix = CVK.m (prefix , 0 , prefix.Length - 1);
			}
			if (counters.ContainsKey (prefix)) {
				index = (int)counters.F (prefix);
			}
			string key = prefix.Equals ("") ? name : prefix + "_" + name;
			if (counters.ContainsKey (key)) {
				int next = (int)counters.F (key) + 1;
				if (next > index) {
					index = next;
				}
			}
			if (!prefix.Equals ("")) {
				counters.W (prefix + "_" + name , index);
				if (propagate) {
					RaiseIndex (counters , prefix , index);
				}
			} else {
				counters.W (name , index);
			}
			return index;
		}

		/// <summary>
		/// Recurses only to the part before the first "_", and then raises this key. Keys that are
		/// not already in counters are left out.
		/// </summary>
		private void RaiseIndex (Crh counters, string key, int index)
		{
			if (counters.ContainsKey (key)) {
				if (key.IndexOf ('_') > 0) {
					RaiseIndex (counters , CVK.m (key , 0 , key.IndexOf ('_')) , index);
				}
				int current = (int)counters.F (key);
				if (index > current) {
					counters.W (key , index);
				}
			}
		}

		/// <summary>
		/// Columns are written as the lowercased local name plus "#" and the index, for example
		/// "item_price#2". Null values are skipped. An exception is stored in error, which stops
		/// later columns.
		/// </summary>
		private void SetColumn (string name, string value, int index)
		{
			if (!emitRows) {
				return;
			}
			try {
				if (error == null && value != null) {
					value = CEu.rU (value);
					name = LocalName (name).ToLower ();
					I.ss (name + "#" + index , value);
				}
			} catch (Exception ex) {
				error = ex;
			}
		}

		public void z (Cru<string> paths)
		{
			// Paths are stored lowercase because every lookup uses lowercased names or prefixes.
			aggregatePaths.Clear ();
			int count = paths.F ();
			for (int index = 0; index < count; index++) {
				aggregatePaths.Add (paths.j (index).ToLower ());
			}
		}

		public void YT (string value)
		{
			// Compared case-sensitively with the record's child names in EmitRows.
			listElement = value;
		}

		public string YY (string value)
		{
			if (value.Length > 0) {
				// Uppercases only the first character; for example, "price" becomes "Price", and
				// "" is returned unchanged.
				value = CVK.m (value , 0 , 1).ToUpper () + CVK.a (value , 1);
			}
			return value;
		}

		public void Yn (CBu settings)
		{
			// When the setting is present, a true value keeps "Aggregate" and a false value turns
			// the postfix off.
			if (!CEu.rD (settings.GetAttr ("useaggregatepostfix"))) {
				if (CEu.eK (settings.GetAttr ("useaggregatepostfix") , true)) {
					aggregatePostfix = "Aggregate";
				} else {
					aggregatePostfix = "";
				}
			}
		}
	}
}

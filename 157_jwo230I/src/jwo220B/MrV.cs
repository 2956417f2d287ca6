/*
 * Lists the views that can be built from a service schema's definitions for one requested schema,
 * writing one row per view onto the request. Ux loads the schema's elements, messages and port
 * types, then looks at each operation of the first port type whose name starts with "Get", whose
 * request has only optional fields and whose response holds a repeating child. For each such
 * operation it writes a parent view, or child views named from the repeating child's columns,
 * through WriteView. The tableFilter field is set in Ux and read by WriteView, so WriteView must
 * only run after Ux has set it.
 */
using System;

namespace jwo220B
{

	internal class MrV : MrN, Vf
	{
		/// <summary>
		/// Read from the TableName property in Ux; when non-empty, WriteView drops every row whose
		/// table name does not match it.
		/// </summary>
		private String tableFilter;

		public String Dh()
		{
			String id = "{109CDE22-2285-4DFA-A6AE-5896A83B7965}";
			return id;
		}

		public void Ux(JGI request)
		{
			// When Mra.k accepts the request, only an MoZ is added and no schema is listed.
			if (Mra.k(request)) {
				request.aD(new MoZ());
			} else {
				u(request);
				String schema = MrN.e(request.aM("schemaname"), y);
				schema = MrN.B(schema);
				// An empty schema ends the listing with no rows, while a schema missing from the
				// Mrb.k list throws.
				if (tx.hB(schema))
					return;
				String[] schemas = Mrb.k(y);
				if (!tx.ww(schemas, schema, true)) {
					throw new UV("ListViews", "Invalid schema specified.");
				}
				tableFilter = request.aM("TableName");
				MrN.j(request, y, o, schema);
				JSY<String, MfC> elements = Mrx.k(MrN.m(y, schema));
				JhS<Mff> portTypes = Mrx.v(MrN.m(y, schema));
				JhS<Mff> messages = Mrx.B(MrN.m(y, schema));
				if (portTypes == null || portTypes.c() == 0)
					return;
				// Operation parts refer to messages by name, so messages are indexed by name for
				// the lookups below.
				JSY<String, Mff> messagesByName = new JSY<String, Mff>();
				foreach (Mff message in messages) {
					messagesByName.A(message.q, message);
				}
				JEM path = new JEM();
				// Only the first port type is examined; its children are the operations.
				Mff portType = portTypes.v(0);
				foreach (Mff operation in portType.S) {
					Mff input = null;
					Mff output = null;
					foreach (Mff part in operation.S) {
						if (part.q.Equals("input")) {
							input = part;
						} else if (part.q.Equals("output")) {
							output = part;
						}
					}
					// An operation is listed only when it has both an input and an output part and
					// its name starts with "Get".
					if (input == null || output == null || !operation.q.StartsWith("Get"))
						continue;
					String inputMessageName = input.a.e("message");
					// The first 8 characters of the message reference are dropped before the name
					// lookup.
					Mff inputMessage = messagesByName.e(JhZ.c(inputMessageName, 8));
					String requestElement = inputMessage.S.v(0).a.e("element");
					// Elements are keyed by full namespace URN, so the short "wd:" prefix is
					// swapped for it before lookup.
					requestElement = requestElement.Replace("wd:", "urn:com.workday/bsvc:");
					MfC element = elements.e(requestElement);
					if (element == null)
						continue;
					// Moves from the element to its named type (cxi) in the same namespace, whose
					// children are checked below.
					element = elements.e("urn:com.workday/bsvc:" + element.cxi);
					bool optionalRequest = false;
					if (element.g != null && element.g is Mfr) {
						optionalRequest = AllChildrenOptional((Mfr)element.g);
					} else if (element is Mfr) {
						optionalRequest = AllChildrenOptional((Mfr)element);
					}
					// Only requests that can be sent with no required fields are listed; a child
					// counts as optional when its O value is "0".
					if (!optionalRequest)
						continue;
					Mff outputMessage = messagesByName.e(output.a.e("message").Substring(8));
					String responseElement = outputMessage.S.v(0).a.e("element");
					if (requestElement == null)
						break;
					responseElement = responseElement.Replace("wd:", "urn:com.workday/bsvc:");
					element = elements.e(responseElement);
					if (element == null)
						continue;
					// Resets the path so that it starts at the response element's name.
					path.s(0);
					MrN.L(path, element.R);
					element = elements.e("urn:com.workday/bsvc:" + element.cxi);
					MfC response = MrN.s(elements, element);
					// Responses without any repeating child give no view.
					if (!HasUnboundedChild(response))
						continue;
					if (response is Mfr) {
						String viewName = GetViewName(inputMessage.q);
						if (!IsSupported(schema, viewName))
							continue;
						MrN.L(path, "Response_Data");
						foreach (MfC child in ((Mfr)response).d) {
							// A child qualifies when it repeats and, if MrN.cwi names a specific
							// child for this view, it is that child.
							if (child.a.Equals("unbounded") && !(MrN.cwi.ContainsKey(viewName) && !child.R.Equals(MrN.cwi.e(viewName)))) {
								// Only the first qualifying child is used: the loop stops there,
								// and stops with no view when the child's nested children do not
								// all repeat or MrN.cwh lists the view.
								if (!AllChildrenUnbounded(child))
									break;
								if (MrN.cwh.ContainsKey(viewName))
									break;
								String childViewName = "";
								bool isReferenceList = false;
								// A two-child type pairing one repeating "..._Data" child with a
								// "..._Reference" or "..._Universal_ID_Data" child is a reference
								// list; then no parent view is written and its child views reuse
								// the parent view name.
								if (child.g != null && child.g is Mfr && ((Mfr)child.g).d.c() == 2) {
									Mfr childType = (Mfr)child.g;
									MfC first = childType.d.v(0);
									MfC second = childType.d.v(1);
									if ((second.a.Equals("unbounded") && second.R.EndsWith("_Data") && (first.R.EndsWith("_Reference") || first.R.EndsWith("_Universal_ID_Data"))) || (first.a.Equals("unbounded") && first.R.EndsWith("_Data") && (second.R.EndsWith("_Reference") || second.R.EndsWith("_Universal_ID_Data")))) {
										isReferenceList = true;
										childViewName = viewName;
									}
								}
								if (!isReferenceList) {
									// The description is the child's V, or its type's V when the
									// child's is empty.
									AddView(request, inputMessage, outputMessage, y, schema, tx.hB(child.V) && child.g != null ? child.g.V : child.V);
								}
								MrN.L(path, child.R);
								qCC<MrW> columns = new qCC<MrW>();
								String prefix = null;
								String suffix = null;
								// A view listed in MrN.V gets the column prefix from there and the
								// suffix from MrN.cwj.
								if (MrN.V.ContainsKey(viewName)) {
									prefix = MrN.V.e(viewName);
									suffix = MrN.cwj.e(viewName);
								}
								JSY<String, qCC<MrW>> columnsByName = new JSY<String, qCC<MrW>>();
								MrN.k(elements, child, columns, columnsByName, null, new JEM(), path, prefix, suffix, false);
								AddChildViews(columnsByName, columns, viewName, request, y.Kq(), schema, y, inputMessage.q, outputMessage.q, child.cxi, childViewName);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns false only for the ChangeWorkContactInformation view in the Human_Resources
		/// schema.
		/// </summary>
		private static bool IsSupported(String schema, String viewName)
		{
			bool supported;
			if (tx.YN(schema, "Human_Resources") && tx.YN(viewName, "ChangeWorkContactInformation")) {
				supported = false;
			} else {
				supported = true;
			}
			return supported;
		}

		/// <summary>
		/// True when every direct child of a complex element repeats, checked again through the
		/// element's type g. An element that is not complex and has no type yields true.
		/// </summary>
		private static bool AllChildrenUnbounded(MfC element)
		{
			bool result = true;
			if (element is Mfr) {
				Mfr complexType = (Mfr)element;
				for (int index = 0; index < complexType.d.c(); index++) {
					if (!complexType.d.v(index).a.Equals("unbounded")) {
						result = false;
						break;
					}
				}
			}
			if (result && element.g != null) {
				result = AllChildrenUnbounded(element.g);
			}
			return result;
		}

		/// <summary>
		/// False for null or non-complex elements; true if any direct child has the value
		/// "unbounded".
		/// </summary>
		private static bool HasUnboundedChild(MfC element)
		{
			bool result = false;
			if (element != null && element is Mfr) {
				Mfr complexType = (Mfr)element;
				foreach (MfC child in complexType.d) {
					if (child.a.Equals("unbounded")) {
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// An empty child list counts as all optional.
		/// </summary>
		private static bool AllChildrenOptional(Mfr complexType)
		{
			foreach (MfC child in complexType.d) {
				if (!child.O.Equals("0")) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gives each column a unique name and writes a view for each one that is kept. Columns
		/// sharing a base name get ancestor names joined in front, one level per round, until each
		/// path is unique within the group. Example: two "Name" columns under parents "A" and "B"
		/// give the unique paths "A" and "B" in the first round, so they are named
		/// MrN.F("A","Name") and MrN.F("B","Name").
		/// </summary>
		private void AddChildViews(JSY<String, qCC<MrW>> columnsByName, qCC<MrW> columns, String viewName, JGI request, String catalog, String schema, oC connection, String inputMessage,
		String outputMessage, String responseType, String childViewName)
		{
			JEM prefix = new JEM();
			JSY<String, bool> uniqueNames = new JSY<String, bool>();
			JhG<MrW> iterator = columns.p();
			try {
				while (iterator.MoveNext()) {
					MrW column = iterator.Current;
					// Columns already named in an earlier clash round skip the naming step.
					if (column.m == null) {
						String name = MrN.i(column, prefix);
						qCC<MrW> sameName = columnsByName.e(name);
						if (sameName.CW() == 1) {
							column.m = name;
						} else {
							JEM[] paths = new JEM[sameName.CW()];
							bool[] resolved = new bool[sameName.CW()];
							int index;
							for (index = 0; index < resolved.Length; index++) {
								resolved[index] = false;
								paths[index] = new JEM();
							}
							qCC<MrW> ancestors = new qCC<MrW>(sameName.CW());
							for (index = 0; index < sameName.CW(); index++) {
								ancestors.Add(sameName.YI(index));
							}
							bool done = false;
							do {
								done = true;
								uniqueNames.Clear();
								for (index = 0; index < ancestors.CW(); index++) {
									if (resolved[index])
										continue;
									done = false;
									MrW ancestor = ancestors.YI(index);
									// Each round inserts the current ancestor's name in front, so
									// the path "X" grows to "P_X".
									if (paths[index].j() == 0) {
										paths[index].NY(ancestor.s.R);
									} else {
										paths[index].Yo(0, "_").Yo(0, ancestor.s.R);
									}
									String key = paths[index].ToString();
									if (uniqueNames.ContainsKey(key)) {
										uniqueNames.A(key, false);
									} else {
										uniqueNames.A(key, true);
									}
								}
								for (index = 0; index < ancestors.CW() && !done; index++) {
									if (resolved[index])
										continue;
									MrW ancestor = ancestors.YI(index);
									String key = paths[index].ToString();
									if (uniqueNames.e(key)) {
										MrW duplicate = sameName.YI(index);
										duplicate.m = MrN.F(ancestor.s.R, name);
										resolved[index] = true;
									} else {
										// A path that is still shared moves that entry up to its
										// parent, to be prefixed again in the next round.
										ancestors.n(index, ancestor.l);
									}
								}
							} while (!done);
						}
					}
					// Complex ID columns and columns that are plain xsd values, IDs or references
					// produce no view.
					if (column.s.R.Equals("ID") && column.s.g is Mfr)
						continue;
					if (column.s.L.Equals("xsd") || column.s.R.EndsWith("_ID") || column.s.R.EndsWith("_Reference"))
						continue;
					String tableName = childViewName;
					// Without a reference-list view name, the table name is the parent view name,
					// an underscore and the column name.
					if (tx.hB(childViewName)) {
						tableName = viewName + "_" + column.m;
					}
					WriteView(request, connection, tableName, inputMessage, outputMessage, column.i, column.s.cxi, responseType, schema, tx.hB(column.s.V) && column.s.g != null ? column.s.g.V : column.s.V);
				}
			}
			finally {
				// The iterator is released even when a write throws.
				if (iterator != null) ((IDisposable)iterator).Dispose();
			}
		}

		/// <summary>
		/// Removes the known "Get_"/"_RequestInputMsg", "GetInputMsg" or "InputMsg" ends, then
		/// strips underscores and hyphens, e.g. "Get_Job_Profiles_RequestInputMsg" becomes
		/// "JobProfiles". Returns null when no ending matches.
		/// </summary>
		private static String GetViewName(String messageName)
		{
			String name = null;
			if (messageName.StartsWith("Get_") && messageName.EndsWith("_RequestInputMsg")) {
				name = JhZ.m(messageName, 4, messageName.Length - 16);
				name = name.Replace("_", "");
				name = name.Replace("-", "");
			} else if (messageName.EndsWith("GetInputMsg")) {
				name = JhZ.m(messageName, 0, messageName.Length - 11);
				name = name.Replace("_", "");
				name = name.Replace("-", "");
			} else if (messageName.EndsWith("InputMsg")) {
				name = JhZ.m(messageName, 0, messageName.Length - 8);
				name = name.Replace("_", "");
				name = name.Replace("-", "");
			}
			return name;
		}

		private void AddView(JGI request, Mff inputMessage, Mff outputMessage, oC connection, String schema, String description)
		{
			WriteView(request, connection, GetViewName(inputMessage.q), inputMessage.q, outputMessage.q, null, null, null, schema, description);
		}

		/// <summary>
		/// Sets the row properties on the request and then calls NZ for each written row; the
		/// optional response type, child XPath and child type are set only when non-empty.
		/// </summary>
		private void WriteView(JGI request, oC connection, String tableName, String inputMessage, String outputMessage, String childXPath, String childType, String responseType, String schema, String description)
		{
			// Tables ending in Integration_Field_Override_Data are never listed.
			if (tableName.EndsWith("Integration_Field_Override_Data"))
				return;
			if (!tx.hB(tableFilter) && !tx.YN(tableFilter, tableName))
				return;
			request.tS("TableName", tableName);
			request.tS("Description", description);
			request.tS("TableType", "VIEW");
			request.tS("BaseCatalogName", connection.Kq());
			request.tS("BaseSchemaName", schema);
			request.tS("other:tableoutputmsg", outputMessage);
			request.tS("other:tableinputmsg", inputMessage);
			if (!tx.hB(responseType)) {
				request.tS("other:responsetype", responseType);
			}
			if (!tx.hB(childXPath)) {
				request.tS("other:childxpath", childXPath);
			}
			if (!tx.hB(childType)) {
				request.tS("other:childtype", childType);
			}
			request.NZ();
		}
	}
}

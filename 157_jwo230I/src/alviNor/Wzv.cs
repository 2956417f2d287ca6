/*
 * Builds table rows for the requested schemas. Ug reads the schemaname restriction, splits it on
 * commas, and passes each schema with the service list from WzO.Y to AddServiceTables. That method
 * loads types, port types and messages through WzL, then scans the operations of the first port
 * type. A Get operation becomes a table when all its request children have h of "0" and its
 * response data has an unbounded child. Child tables come from that table's columns. The
 * tableFilter field and the reused xpath builder carry state between these steps.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace alviNor
{
	internal class Wzv : WiA, LP
	{
		/// <summary>
		/// Read from dmy at the start of each AddServiceTables call. When sR.TV is false for it,
		/// AddTableRow writes only tables that sR.Rj matches against it.
		/// </summary>
		private string tableFilter;

		public string Uy()
		{
			return "";
		}

		public void Ug(WWY rows)
		{
			XW(rows);
			string schemaNames = WiA.a(rows.dd("schemaname"), ((WBe) this).o);
			// When sR.TV is true for the schema names, nothing is written beyond what XW set up.
			if (sR.TV(schemaNames))
			{
				return;
			}
			string[] services = WzO.Y(((WBe) this).o);
			// A value such as "Payroll,Staffing" gives two schemas, each handled on its own.
			string[] schemas = sR.mq(schemaNames, ',');
			checked
			{
				int last = schemas.Length - 1;
				for (int i = 0; i <= last; i++)
				{
					string schema = schemas[i];
					AddServiceTables(schema, services);
				}
			}
		}

		private void AddServiceTables(string schema, string[] services)
		{
			schema = Z(schema);
			if (sR.TV(schema))
			{
				return;
			}
			// The name, after Z, must appear in the service list from WzO.Y, or the schema adds no
			// tables.
			if (!sR.wd(services, schema, true))
			{
				return;
			}
			tableFilter = dmy.dd("TableName");
			j(schema);
			xjF<string, ARt> types = WzL.k(o(schema));
			WMv<ARC> portTypes = WzL.s(o(schema));
			WMv<ARC> messages = WzL.a(o(schema));
			// Only the first port type is scanned; a null or empty result gives no tables for this
			// schema.
			if (portTypes == null)
			{
				return;
			}
			if (portTypes.Q() == 0)
			{
				return;
			}
			// Indexes messages by name so each operation's input and output message references can
			// be resolved.
			xjF<string, ARC> messagesByName = new xjF<string, ARC>();
			IEnumerator messageEnumerator = messages.GetEnumerator();
			try
			{
				while (messageEnumerator.MoveNext())
				{
					ARC message = (ARC) messageEnumerator.Current;
					messagesByName.j(message.dvb, message);
				}
			}
			finally
			{
				IDisposable disposable = messageEnumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			Wee xpath = new Wee();
			ARC portType = portTypes.T(0);
			IEnumerator operationEnumerator = portType.M.GetEnumerator();
			try
			{
				while (operationEnumerator.MoveNext())
				{
					ARC operation = (ARC) operationEnumerator.Current;
					ARC input = null;
					ARC output = null;
					IEnumerator partEnumerator = operation.M.GetEnumerator();
					try
					{
						while (partEnumerator.MoveNext())
						{
							ARC part = (ARC) partEnumerator.Current;
							if (part.dvb.Equals("input"))
							{
								input = part;
							}
							else if (part.dvb.Equals("output"))
							{
								output = part;
							}
						}
					}
					finally
					{
						IDisposable disposable = partEnumerator as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
					// An operation qualifies only with both an input and an output part and a name
					// starting with Get.
					if (input == null || output == null || !operation.dvb.StartsWith("Get"))
					{
						continue;
					}
					string inputMessageName = input.duz.Y("message");
					// The input reference goes through WeA.k with a count of 8; the output
					// reference below is cut with Substring(8) before its lookup.
					ARC requestMessage = messagesByName.Y(WeA.k(inputMessageName, 8));
					string requestType = requestMessage.M.T(0).duz.Y("element");
					// Elements carry a wd: prefix, but types is keyed by the full namespace URN,
					// so the prefix is rewritten before lookup.
					requestType = requestType.Replace("wd:", "urn:com.workday/bsvc:");
					ARt type = types.Y(requestType);
					if (type == null)
					{
						continue;
					}
					// The element's type name y is resolved again. The optional test runs on its
					// content M when that is complex, else on the type itself; if neither is
					// complex the operation is skipped.
					type = types.Y("urn:com.workday/bsvc:" + type.y);
					bool optionalRequest = false;
					if (type.M != null && type.M is ARM)
					{
						optionalRequest = AllChildrenOptional((ARM) type.M);
					}
					else if (type is ARM)
					{
						optionalRequest = AllChildrenOptional((ARM) type);
					}
					if (!optionalRequest)
					{
						continue;
					}
					ARC responseMessage = messagesByName.Y(output.duz.Y("message").Substring(8));
					string responseType = responseMessage.M.T(0).duz.Y("element");
					responseType = responseType.Replace("wd:", "urn:com.workday/bsvc:");
					type = types.Y(responseType);
					if (type == null)
					{
						continue;
					}
					// xpath is shared across operations, so it is cleared with L(0) before the
					// response element name is added.
					xpath.L(0);
					C(xpath, type.W);
					type = types.Y("urn:com.workday/bsvc:" + type.y);
					ARt responseData = WiA.R(types, type);
					// HasUnboundedChild returns false for null, so the null test below only sees
					// non-null values.
					if (!HasUnboundedChild(responseData))
					{
						continue;
					}
					if (responseData == null || !(responseData is ARM))
					{
						continue;
					}
					// A name matching none of GetOperationName's suffixes gives null.
					string tableName = GetOperationName(requestMessage.dvb);
					if (!IsOperationSupported(schema, tableName))
					{
						continue;
					}
					// Adds Response_Data to xpath before the row element name is added.
					C(xpath, "Response_Data");
					IEnumerator elementEnumerator = ((ARM) responseData).k.GetEnumerator();
					try
					{
						while (elementEnumerator.MoveNext())
						{
							ARt element = (ARt) elementEnumerator.Current;
							ARt rowElement = element;
							// Only unbounded elements are candidates. When Wzg.s lists this table,
							// only the element with that name is accepted.
							if (!element.a.Equals("unbounded") || (Wzg.s.ContainsKey(tableName) && !rowElement.W.Equals(Wzg.s.Y(tableName))))
							{
								continue;
							}
							// The first accepted candidate ends the loop either way. It gives no
							// table when every nested level is unbounded or Wzg.T lists the table;
							// otherwise it gives exactly one.
							if (AllChildrenUnbounded(rowElement))
							{
								break;
							}
							if (Wzg.T.ContainsKey(tableName))
							{
								break;
							}
							// WiR.e decides per table whether the row element is kept whole.
							// Otherwise UnwrapDataElement descends to the repeating data element
							// and extends xpath.
							bool keepWrapper = WiR.e((DW) ((WBe) this).o, tableName);
							C(xpath, rowElement.W);
							if (!keepWrapper)
							{
								rowElement = UnwrapDataElement(rowElement, xpath);
							}
							// The parent row is written before columns are collected, so child
							// tables follow it.
							WzP table = new WzP(tableName, requestType, rowElement.y, xpath.ToString(), Q(rowElement));
							AddTableRow(table, schema);
							RCR<WzC> columns = new RCR<WzC>();
							string childPath = null;
							string childType = null;
							// Wzg.y and Wzg.dts supply a child path and type for specific tables,
							// passed on to l.
							if (Wzg.y.ContainsKey(tableName))
							{
								childPath = Wzg.y.Y(tableName);
								childType = Wzg.dts.Y(tableName);
							}
							xjF<string, RCR<WzC>> columnsByName = new xjF<string, RCR<WzC>>();
							// l fills columns and groups them by name in columnsByName;
							// AddChildTables uses those groups to make duplicate names distinct.
							l(types, rowElement, columns, columnsByName, null, new Wee(), xpath, childPath, childType, false, keepWrapper);
							AddChildTables(columnsByName, columns, table, schema);
							break;
						}
					}
					finally
					{
						IDisposable disposable = elementEnumerator as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = operationEnumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Unwraps only a complex element with exactly two children. One child must end in
		/// _Reference or _Universal_ID_Data, and the other must be an unbounded *_Data element. The
		/// data child is chosen, then single unbounded *_Data children are followed while each name
		/// is added to xpath. For example, Worker_Reference plus Worker_Data adds Worker_Data. Any
		/// other shape returns the element unchanged with xpath untouched.
		/// </summary>
		private ARt UnwrapDataElement(ARt element, Wee xpath)
		{
			if (!(element.M is ARM))
			{
				return element;
			}
			ARM complexType = (ARM) element.M;
			if (complexType.k.Q() != 2)
			{
				return element;
			}
			ARt first = complexType.k.T(0);
			ARt second = complexType.k.T(1);
			if (IsReferenceElement(first) && IsUnboundedData(second))
			{
				element = second;
			}
			else if (IsReferenceElement(second) && IsUnboundedData(first))
			{
				element = first;
			}
			else
			{
				return element;
			}
			while (true)
			{
				C(xpath, element.W);
				if (!(element.M is ARM))
				{
					break;
				}
				complexType = (ARM) element.M;
				if (complexType.k.Q() != 1)
				{
					break;
				}
				if (!IsUnboundedData(complexType.k.T(0)))
				{
					break;
				}
				element = complexType.k.T(0);
			}
			return element;
		}

		private bool IsUnboundedData(ARt element)
		{
			return element.a.Equals("unbounded") && element.W.EndsWith("_Data");
		}

		private bool IsReferenceElement(ARt element)
		{
			return element.W.EndsWith("_Reference") || element.W.EndsWith("_Universal_ID_Data");
		}

		private bool IsOperationSupported(string schema, string tableName)
		{
			bool result;
			// Excludes the single pair Human_Resources schema / ChangeWorkContactInformation
			// table.
			if (sR.Rj(schema, "Human_Resources") && sR.Rj(tableName, "ChangeWorkContactInformation"))
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// True when every child of a complex element has a of "unbounded", recursing through M. A
		/// non-complex element with null M, or an empty child list, counts as true.
		/// </summary>
		private static bool AllChildrenUnbounded(ARt element)
		{
			bool allUnbounded = true;
			checked
			{
				if (element is ARM)
				{
					ARM complexType = (ARM) element;
					int last = complexType.k.Q() - 1;
					for (int i = 0; i <= last; i++)
					{
						if (!complexType.k.T(i).a.Equals("unbounded"))
						{
							allUnbounded = false;
							break;
						}
					}
				}
				if (allUnbounded && element.M != null)
				{
					allUnbounded = AllChildrenUnbounded(element.M);
				}
				return allUnbounded;
			}
		}

		/// <summary>
		/// True when any direct child has a of "unbounded"; null or non-ARM elements give false.
		/// </summary>
		private bool HasUnboundedChild(ARt element)
		{
			bool result = false;
			if (element != null && element is ARM)
			{
				ARM complexType = (ARM) element;
				IEnumerator enumerator = complexType.k.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ARt child = (ARt) enumerator.Current;
						if (child.a.Equals("unbounded"))
						{
							result = true;
						}
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				return result;
			}
			return result;
		}

		/// <summary>
		/// An empty child list gives true.
		/// </summary>
		private bool AllChildrenOptional(ARM complexType)
		{
			IEnumerator enumerator = complexType.k.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ARt child = (ARt) enumerator.Current;
					if (!child.h.Equals("0"))
					{
						return false;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return true;
		}

		/// <summary>
		/// Gives each column a name and adds a child table for each qualifying column.
		/// </summary>
		private void AddChildTables(xjF<string, RCR<WzC>> columnsByName, RCR<WzC> columns, WzP parent, string schema)
		{
			Wee nameBuilder = new Wee();
			xjF<string, bool> uniqueNames = new xjF<string, bool>();
			WMi<WzC> enumerator = columns.T();
			try
			{
				while (enumerator.MoveNext())
				{
					WzC current = enumerator.get_Current();
					checked
					{
						if (current.dtj == null)
						{
							string name = G(current, nameBuilder);
							RCR<WzC> sameNamed = columnsByName.Y(name);
							// With one column per name, G's name is used as is. Otherwise each
							// same-named column starts from its own element name. Each round
							// prepends the next name up the M chain with "_" until its prefix is
							// unique among the unresolved ones. Example: two ID elements first
							// give ID twice; next round A_ID and B_ID differ, so the names become
							// k(A, name) and k(B, name).
							if (sameNamed.iU() == 1)
							{
								current.dtj = name;
							}
							else
							{
								Wee[] prefixes = new Wee[sameNamed.iU()];
								bool[] resolved = new bool[sameNamed.iU()];
								int last = resolved.Length - 1;
								for (int i = 0; i <= last; i++)
								{
									resolved[i] = false;
									prefixes[i] = new Wee();
								}
								RCR<WzC> ancestors = new RCR<WzC>(sameNamed.iU());
								int lastColumn = sameNamed.iU() - 1;
								for (int i = 0; i <= lastColumn; i++)
								{
									ancestors.Add(sameNamed.tX(i));
								}
								bool done;
								do
								{
									done = true;
									// Only unresolved entries go into uniqueNames, so names
									// already resolved do not block later rounds.
									uniqueNames.Clear();
									int lastAncestor = ancestors.iU() - 1;
									for (int i = 0; i <= lastAncestor; i++)
									{
										if (!resolved[i])
										{
											done = false;
											WzC ancestor = ancestors.tX(i);
											if (prefixes[i].Y() == 0)
											{
												prefixes[i].WF(ancestor.dti.W);
											}
											else
											{
												prefixes[i].iA(0, "_").iA(0, ancestor.dti.W);
											}
											string key = prefixes[i].ToString();
											if (uniqueNames.ContainsKey(key))
											{
												uniqueNames.j(key, false);
											}
											else
											{
												uniqueNames.j(key, true);
											}
										}
									}
									int lastPending = ancestors.iU() - 1;
									for (int i = 0; i <= lastPending; i++)
									{
										if (!resolved[i])
										{
											WzC ancestor = ancestors.tX(i);
											string key = prefixes[i].ToString();
											if (uniqueNames.Y(key))
											{
												WzC column = sameNamed.tX(i);
												column.dtj = k(ancestor.dti.W, name);
												resolved[i] = true;
											}
											else
											{
												// A still-ambiguous column moves its ancestor one
												// step up through M for the next round.
												ancestors.w(i, ancestor.M);
											}
										}
									}
								}
								while (!done);
							}
						}
						// Child tables are skipped for a complex element named ID, an element
						// whose L is "xsd", or names ending in _ID or _Reference. The child is
						// named parent name, "_", column name. It shares the parent's request
						// type, response type and XPath, with the column's type y and path k as
						// child type and XPath.
						if (!current.dti.W.Equals("ID") || !(current.dti.M is ARM))
						{
							if (!current.dti.L.Equals("xsd") && !current.dti.W.EndsWith("_ID") && !current.dti.W.EndsWith("_Reference"))
							{
								string childName = parent.J + "_" + current.dtj;
								WzP child = new WzP(childName, parent.o, parent.m, parent.k, Q(current.dti));
								child.s(current.dti.y, current.k);
								AddTableRow(child, schema);
							}
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		private string GetOperationName(string messageName)
		{
			string result = null;
			checked
			{
				// 16, 11 and 8 are the lengths of the three suffixes cut through WeA.Y.
				// Underscores and hyphens are then removed, so Pay_Groups becomes PayGroups. A
				// name with none of the suffixes returns null.
				if (messageName.StartsWith("Get_") && messageName.EndsWith("_RequestInputMsg"))
				{
					result = WeA.Y(messageName, 4, messageName.Length - 16);
					result = result.Replace("_", "");
					result = result.Replace("-", "");
				}
				else if (messageName.EndsWith("GetInputMsg"))
				{
					result = WeA.Y(messageName, 0, messageName.Length - 11);
					result = result.Replace("_", "");
					result = result.Replace("-", "");
				}
				else if (messageName.EndsWith("InputMsg"))
				{
					result = WeA.Y(messageName, 0, messageName.Length - 8);
					result = result.Replace("_", "");
					result = result.Replace("-", "");
				}
				return result;
			}
		}

		private void AddTableRow(WzP table, string schema)
		{
			// Integration_Field_Override_Data tables are never written, and tableFilter drops
			// non-matching ones. Other rows get type VIEW, catalog and schema, then WzP's columns
			// into dmy.Xy(), followed by XU.
			if (table.J.EndsWith("Integration_Field_Override_Data"))
			{
				return;
			}
			if (!sR.TV(tableFilter) && !sR.Rj(tableFilter, table.J))
			{
				return;
			}
			dmy.tN("TableType", "VIEW");
			dmy.tN("BaseCatalogName", ((WBe) this).o.yz());
			dmy.tN("BaseSchemaName", schema);
			table.s(dmy.Xy());
			dmy.XU();
		}
	}
}

/*
 * Updates a record, or one of its lines, by merging changed elements into the record currently
 * stored. Execute first loads cch's column descriptions into columns, fetches the current record
 * by key and gathers the elements under Get{gpObject}ByKeyResult. An UpdateSession over update_map
 * yields the changed column names. BuildRecord puts numbered placeholders for them into the
 * element list, and CodecHelper.Qv then receives that template with the new element values. For
 * line tables, FindLine locates the line by LineSequenceNumber, and BuildLines rebuilds a:Lines
 * with a {0} slot for it. The merged record goes out through GpUpdateRecordOperation.
 */
namespace App.Lookups
{
	internal class UpdateLinesCommand : CommandBase, IOperation, IResponseSink
	{
		public string GetTag()
		{
			string tag = "";
			return tag;
		}
		public void Execute(IExecutionContext context)
		{
			S(context);
			LoadColumns();
			bool isSalesLines = CodecHelper.h(ccf.gj("issaleslines"), false);
			string updateMap = A.gj("update_map");
			string lineId = "";
			string gpObject;
			string subId = "";
			gpObject = context.gB("gpobject");
			string recordXml;
			if (isSalesLines)
			{
				lineId = A.gj("update_lineid");
				recordXml = A.gj("update_linerecord");
				ccf.FB("id", A.gj("update_lineskey"));
			}
			else
			{
				recordXml = A.gj("update_record");
				ccf.FB("id", A.gj("update_id"));
				if (!CodecHelper.pe(context.gB("subkey")))
				{
					subId = A.gj("update_subid");
					if (CodecHelper.pe(subId))
					{
						throw new GpException("The column " + context.gB("subkey") + " must be specified.");
					}
					ccf.FB("subid", subId);
				}
			}
			ccf.FB("responseonly", "true");
			ConnectionOptions[] results = ((IDataConnection)context).yI((IOperation)new GetRecordByKeyOperation(), ccf);
			string response = results[0].gj("gp:response");
			StringList<string> currentElements = new StringList<string>();
			StringList<string> lineElements = new StringList<string>();
			XmlNavigator navigator = new XmlNavigator();
			navigator.N(true);
			navigator.Pa(response);
			// Example: gpObject Customer gives /GetCustomerByKeyResponse/GetCustomerByKeyResult/.
			string resultPath = "/Get" + gpObject + "ByKeyResponse/Get" + gpObject + "ByKeyResult/";
			navigator.PF(resultPath);
			for (int index = 0; index < navigator.Y(); index++)
			{
				navigator.PF(resultPath + navigator.Pu(index));
				currentElements.Add((object)navigator.C());
				navigator.PF(resultPath);
			}
			// A one-element array lets FindLine report the 1-based line position; -1 means no line
			// matched.
			int[] linePosition = { -1 };
			if (isSalesLines)
			{
				this.FindLine(navigator, resultPath, lineId, linePosition, lineElements);
				if (lineElements.R() == 0 || linePosition[0] == -1)
				{
					throw new GpException("The line item to update, " + lineId + ", could not be found.");
				}
			}
			UpdateSession session = new UpdateSession(context);
			session.D(null, new ResultCollection<string>(), true);
			session.k(updateMap);
			ResultCollection<ConnectionOptions> mapped = session.U();
			StringList<string> updatedColumns = new StringList<string>();
			// Only the first mapped result's names are read; each contributes the first piece of
			// TextUtil.k split on _, without duplicates, so Address_City and Address_State both
			// count as Address.
			if (mapped.G() > 0)
			{
				string[] names = mapped.f(0).LH();
				foreach (string name in names)
				{
					string column = TextUtil.k(name, "_")[0];
					if (!updatedColumns.Contains((object)column))
					{
						updatedColumns.Add((object)column);
					}
				}
			}
			StringList<string> values = new StringList<string>();
			string record;
			if (isSalesLines)
			{
				// The changed line is formatted with its own values first, and the result is then
				// the only value for the {0} slot in the rebuilt record.
				string line = this.BuildRecord(lineElements, updatedColumns, recordXml, values);
				line = CodecHelper.Qv(line, (string[])values.ToArray(typeof(string)));
				string lines = this.BuildLines(navigator, resultPath, currentElements, linePosition[0]);
				record = CodecHelper.Qv(lines, new string[1] { line });
			}
			else
			{
				string built = this.BuildRecord(currentElements, updatedColumns, recordXml, values);
				record = CodecHelper.Qv(built, (string[])values.ToArray(typeof(string)));
			}
			// An empty createobject uses gpObject as the first argument of the CommandBase.cci
			// format.
			if (CodecHelper.pe(context.gB("createobject")))
			{
				ccf.FB("record", string.Format(CommandBase.cci, (object)gpObject, (object)record));
			}
			else
			{
				ccf.FB("record", string.Format(CommandBase.cci, (object)context.gB("createobject"), (object)record));
			}
			((IDataConnection)context).Mg((IOperation)new GpUpdateRecordOperation(), ccf, (IResponseSink)this);
		}
		/// <summary>
		/// Walks the children under a:Lines, reading each line's a:Key/a:LineSequenceNumber at
		/// 1-based positions and comparing it with lineId through TextUtil.E. On the first match,
		/// it records the position and collects that line's child elements. Example: a match on the
		/// second line sets position[0] to 2. With no match, position stays -1 and elements stays
		/// empty.
		/// </summary>
		private void FindLine(XmlNavigator navigator, string resultPath, string lineId, int[] position, StringList<string> elements)
		{
			string linesSuffix = "Lines";
			string lineElement = "a:" + cch;
			if (lineElement.EndsWith(linesSuffix))
			{
				lineElement = TextUtil.Y(lineElement, 0, lineElement.Length - 1);
			}
			navigator.PF(resultPath + "a:Lines/");
			for (int index = 0; index < navigator.Y(); index++)
			{
				string linesPath = "a:Lines/";
				string sequencePath = "]/a:Key/a:LineSequenceNumber/";
				navigator.PF(resultPath + linesPath + lineElement + "[" + (object)(index + 1) + sequencePath);
				string sequence = navigator.h();
				navigator.PF(resultPath + linesPath);
				if (!CodecHelper.pe(sequence) && TextUtil.E(sequence, lineId))
				{
					navigator.PF(resultPath + linesPath + lineElement + "[" + (object)(index + 1) + "]/");
					position[0] = index + 1;
					for (int child = 0; child < navigator.Y(); child++)
					{
						navigator.PF(resultPath + linesPath + lineElement + "[" + (object)(index + 1) + "]/" + navigator.Pu(child) + "/");
						elements.l(navigator.C());
						navigator.PF(resultPath + linesPath + lineElement + "[" + (object)(index + 1) + "]/");
					}
					break;
				}
			}
		}
		/// <summary>
		/// Copies each existing line under a:Lines except the one at linePosition, which becomes an
		/// element whose body is the {0} slot. It then joins the record's elements, dropping empty
		/// ones and replacing any that starts with &lt;a:Lines (ignoring case) by the new block.
		/// </summary>
		private string BuildLines(XmlNavigator navigator, string resultPath, StringList<string> elements, int linePosition)
		{
			string linesSuffix = "Lines";
			string lineElement = "a:" + cch;
			if (lineElement.EndsWith(linesSuffix))
			{
				lineElement = TextUtil.Y(lineElement, 0, lineElement.Length - 1);
			}
			TextBuilder lines = new TextBuilder();
			navigator.PF(resultPath + "a:Lines/");
			for (int index = 0; index < navigator.Y(); index++)
			{
				string linesPath = "a:Lines/";
				navigator.PF(resultPath + linesPath + navigator.Pu(index) + "[" + (object)(index + 1) + "]/");
				if (index + 1 == linePosition)
				{
					lines.sK("<" + lineElement + ">{0}</" + lineElement + ">");
				}
				else
				{
					lines.sK(navigator.C());
				}
				navigator.PF(resultPath + linesPath);
			}
			TextBuilder record = new TextBuilder();
			foreach (string element in elements)
			{
				if (!CodecHelper.pe(element))
				{
					string linesTag = "<a:Lines".ToLower();
					if (element.ToLower().StartsWith(linesTag))
					{
						record.sK("<a:Lines>" + lines.ToString() + "</a:Lines>");
					}
					else
					{
						record.sK(element);
					}
				}
			}
			string result = record.ToString();
			return result;
		}
		/// <summary>
		/// The query results are passed to this object's AddRow, which fills columns for
		/// FindColumnIndex.
		/// </summary>
		private void LoadColumns()
		{
			ConnectionOptions query = base.l.LI();
			query.FB("connectionobject", ConnectionStringBuilder.p(base.l));
			query.FB("query:table", this.cch);
			((IDataConnection)base.l).Mg((IOperation)new TableQueryRequest(), query, (IResponseSink)this);
		}
		/// <summary>
		/// For each updated column, an existing element starting with &lt;a:column is replaced in
		/// place by a numbered placeholder, and the matching element from recordXml is queued in
		/// values. Otherwise, the placeholder is inserted after the last element whose column comes
		/// earlier in column order, or appended when none does. Columns absent from recordXml, or
		/// with index -1, add nothing. Numbers follow values, so {0} pairs with the first queued
		/// value.
		/// </summary>
		private string BuildRecord(StringList<string> elements, StringList<string> updatedColumns, string recordXml, StringList<string> values)
		{
			TextBuilder builder = new TextBuilder();
			StringMap<string, string> placeholders = new StringMap<string, string>();
			int counter = -1;
			foreach (string column in updatedColumns)
			{
				bool found = false;
				foreach (string element in elements)
				{
					// The match is a case-insensitive prefix test on the opening tag.
					if (element.ToLower().StartsWith("<a:" + column.ToLower()))
					{
						found = true;
						string value = this.ExtractElement("a:" + column.ToLower(), recordXml);
						if (!CodecHelper.pe(value))
						{
							int position = elements.IndexOf((object)element);
							string placeholder = "{" + (++counter) + "}";
							placeholders.X(placeholder, column);
							elements.R(placeholder, position);
							values.l(value);
						}
						break;
					}
				}
				if (!found)
				{
					int columnIndex = this.FindColumnIndex(column);
					string previous = null;
					if (columnIndex >= 0)
					{
						foreach (string element in elements)
						{
							string name;
							// Placeholders already inserted are mapped back to their column names;
							// other elements use their tag text before the first >.
							if (element.StartsWith("{"))
							{
								name = placeholders.R(TextUtil.Y(element, 0, element.IndexOf("}") + 1));
							}
							else
							{
								name = TextUtil.Y(element, 1, element.IndexOf(">"));
							}
							int elementIndex = this.FindColumnIndex(name);
							// previous ends as the last element in list order whose column index
							// is below the target's; for example, target 5 with elements at 2, 4
							// and 7 picks the one at 4.
							if (elementIndex != -1 && columnIndex > elementIndex)
							{
								previous = element;
							}
						}
						string value = this.ExtractElement("a:" + column.ToLower(), recordXml);
						if (!CodecHelper.pe(value))
						{
							string placeholder = "{" + (++counter) + "}";
							placeholders.X(placeholder, column);
							if (CodecHelper.pe(previous))
							{
								elements.l(placeholder);
								values.l(value);
							}
							else
							{
								elements.w(placeholder, elements.IndexOf((object)previous) + 1);
								values.l(value);
							}
						}
					}
				}
			}
			foreach (string element in elements)
			{
				builder.sK(element);
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Drops a: and case, then matches gpitem (or columnname when gpitem is empty) either
		/// exactly or as the start of an underscore-suffixed gpitem. For example, a:Address matches
		/// address_city. A read-only match, no match or an empty name gives -1.
		/// </summary>
		private int FindColumnIndex(string name)
		{
			if (CodecHelper.pe(name))
			{
				return -1;
			}
			string prefix = "a:";
			if (name.StartsWith(prefix))
			{
				name = name.Replace(prefix, "");
			}
			name = name.ToLower();
			for (int index = 0; index < this.columns.b(); index++)
			{
				ConnectionOptions column = (ConnectionOptions)this.columns.m(index);
				string gpItem = column.gj("other:gpitem");
				if (CodecHelper.pe(gpItem))
				{
					gpItem = column.gj("columnname");
				}
				gpItem = gpItem.ToLower();
				if (TextUtil.E(gpItem, name) || gpItem.StartsWith(name + "_"))
				{
					if (CodecHelper.h(column.gj("isreadonly"), false))
					{
						return -1;
					}
					return index;
				}
			}
			return -1;
		}
		/// <summary>
		/// Finds the element ignoring case and returns it from its opening &lt; through its closing
		/// tag, cut from the original xml. The +3 covers the &lt;/ and &gt; around the name, so
		/// a:name with its closing tag at end takes end + 9 characters. A missing opening or
		/// closing tag gives an empty string.
		/// </summary>
		private string ExtractElement(string element, string xml)
		{
			string result;
			string prefix = "a:";
			if (!element.StartsWith(prefix))
			{
				element = prefix + element;
			}
			element = element.ToLower();
			result = xml.ToLower();
			if (result.IndexOf(element) != -1)
			{
				int start = result.IndexOf("<" + element);
				int end = result.IndexOf("</" + element + ">");
				if (start == -1 || end == -1)
				{
					result = "";
				}
				else
				{
					result = TextUtil.Y(xml, start, end + element.Length + 3);
				}
			}
			else
			{
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Each result of the column query is kept for FindColumnIndex.
		/// </summary>
		public void AddRow(ConnectionOptions options)
		{
			this.columns.Add(options);
		}
		private DigestCollection columns = new DigestCollection();
	}
}

/*
 * Creates a record, or appends a line to an existing document, depending on issaleslines. For a
 * plain record, a <LinesRecord/> placeholder in insert_record is replaced by markup built from
 * lines_inputxml. That input is parsed with this object as the XmlNavigator target: the text
 * inside each Row is gathered into currentRow, and each Row end sends a ChildLinesRequest whose
 * line markup is appended to linesXml. For lines, the document is fetched by key, the inner text
 * of its Get...ByKeyResult element is taken, the new line is placed inside a:Lines, and the result
 * is sent as an update. Callback failures collect in errors.
 */
namespace App.Lookups
{
	internal class InsertCommand : CommandBase, IOperation, IResponseSink, IXmlTarget
	{
		private XmlNavigator parser;
		private ConnectionOptions currentRow;
		public void Execute(IExecutionContext context)
		{
			S(context);
			bool isSalesLines = CodecHelper.h(ccf.gj("issaleslines"), false);
			string createObject = context.gB("createobject");
			string gpObject = context.gB("gpobject");
			if (!isSalesLines)
			{
				if (CodecHelper.pe(createObject))
				{
					createObject = gpObject;
				}
				string record = A.gj("insert_record");
				string linesPlaceholder = "<LinesRecord/>";
				if (record.IndexOf(linesPlaceholder) != -1)
				{
					string linesInput = A.gj("lines_inputxml");
					this.parser = new XmlNavigator((IXmlTarget)this);
					this.parser.N(false);
					this.parser.Pa(linesInput);
					// Errors gathered by the callbacks are raised here, so a partly built linesXml
					// never reaches the record.
					if (!CodecHelper.pe(this.errors))
					{
						throw new GpException(this.errors);
					}
					record = record.Replace(linesPlaceholder, this.linesXml.ToString());
				}
				responses.Clear();
				ccf.FB("record", string.Format(RecordTemplate, (object)createObject, (object)record));
				((IDataConnection)context).Mg((IOperation)new CreateRecordOperation(), ccf, (IResponseSink)this);
			}
			else
			{
				string lineElement = TextUtil.Y(cch, 0, cch.Length - 1);
				string linesKey = A.gj("insert_lineskey");
				string lineRecord = A.gj("insert_linerecord");
				ccf.FB("id", linesKey);
				((IDataConnection)context).Mg((IOperation)new GetRecordByKeyOperation(), ccf, (IResponseSink)this);
				IDataRow row = (IDataRow)responses.m(0);
				string response = row.R("gp:response");
				// start is one past the first > after the result tag name, so attributes on that
				// tag are skipped; for example, gpObject Customer ends the text at
				// </GetCustomerByKeyResult>.
				string resultTag = "Get" + gpObject + "ByKeyResult";
				int tagIndex = response.IndexOf(resultTag);
				string tagEnd = ">";
				int start = response.IndexOf(tagEnd, tagIndex) + 1;
				int end = response.IndexOf("</Get" + gpObject + "ByKeyResult>");
				response = TextUtil.Y(response, start, end);
				lineRecord = string.Format(LineTemplate, (object)lineElement, (object)lineRecord);
				// A Lines element that already has children gets the new line before its close,
				// and a self-closed <a:Lines/> is expanded to hold just the new line; if neither
				// form is present, the response is sent unchanged.
				if (response.IndexOf("</a:Lines>") != -1)
				{
					response = response.Replace("</a:Lines>", lineRecord + "</a:Lines>");
				}
				else
				{
					response = response.Replace("<a:Lines/>", "<a:Lines>" + lineRecord + "</a:Lines>");
				}
				ccf.FB("record", string.Format(RecordTemplate, (object)(CodecHelper.pe(createObject) ? gpObject : createObject), (object)response));
				((IDataConnection)context).Mg((IOperation)new GpUpdateRecordOperation(), ccf, (IResponseSink)this);
			}
		}
		public string GetTag()
		{
			string tag = "";
			return tag;
		}
		/// <summary>
		/// Collects each response row; the line path reads the first entry as the fetched document.
		/// </summary>
		public void AddRow(ConnectionOptions options)
		{
			IDataRow row = ((IRowAdapter)options).k();
			responses.Add(row);
		}
		public void ReceiveData(byte[] data)
		{
			// Text is stored only while inside a Row, under the name of the most recent child
			// element that was opened.
			if (this.inRow)
			{
				try
				{
					string text = CodecHelper.pF(CodecHelper.Qp(data, "utf-8"));
					currentRow.FB(currentElement, text);
				}
				catch (System.Exception ex)
				{
					this.errors += CodecHelper.Ae(ex);
				}
			}
		}
		public void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			string rowTag = "Row";
			// A Row start opens a fresh option set for that row, and later elements inside it only
			// set the name that the next text is stored under.
			if (localName.Equals(rowTag))
			{
				this.inRow = true;
				currentRow = this.l.LI();
			}
			else if (this.inRow)
			{
				currentElement = localName;
			}
		}
		public void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			string rowTag = "Row";
			// At each Row end, the row's values plus a table name of cch + Lines go out as a
			// ChildLinesRequest, and the first result's line value is appended; exceptions are
			// added to errors so parsing continues.
			if (localName.Equals(rowTag))
			{
				this.inRow = false;
				try
				{
					string linesSuffix = "Lines";
					currentRow.FB("table", cch + linesSuffix);
					ConnectionOptions[] lines = ((IDataConnection)this.l).yI((IOperation)new ChildLinesRequest(), currentRow);
					this.linesXml.sK(lines[0].gj("line").ToString());
				}
				catch (System.Exception ex)
				{
					this.errors += CodecHelper.Ae(ex);
				}
			}
		}
		public void OnWhitespace(string text)
		{
		}
		public void OnAttribute(string name, string value)
		{
		}
		public void OnEvdefen(string text)
		{
		}
		public void OnError(int code, string message)
		{
		}
		public void OnEntity(string name, string[] values)
		{
		}
		public void OnComment(string text)
		{
		}
		public void OnDocType(string text)
		{
		}
		public void OnEndDocument(string text)
		{
		}
		public void OnNamespace(string prefix, string uri)
		{
		}
		private DigestCollection responses = new DigestCollection();
		private TextBuilder linesXml = new TextBuilder();
		private bool inRow = false;
		private string currentElement = "";
		private string errors = "";
		/// <summary>
		/// {0} names the root element and {1} is the record body; the a: and i: prefixes used in
		/// the body are declared on the root.
		/// </summary>
		private static string RecordTemplate = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
		/// <summary>
		/// Wraps one line body {1} in an a:-prefixed element named {0}.
		/// </summary>
		private static string LineTemplate = "<a:{0}>{1}</a:{0}>";
	}
}

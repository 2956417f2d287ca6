/*
 * Deletes a record by one of two paths, chosen by the issaleslines flag. For line tables, it scans
 * the lines document for the line element whose LineSequenceNumber equals delete_lineid. It
 * changes that line's nil DeleteOnUpdate to true and submits the whole document through
 * GpUpdateRecordOperation. Otherwise, it runs a table query with this object as response sink. It
 * then reads the key column values from rows and passes them as id (and subid when a subkey is
 * set) to DeleteRecordOperation. rows is shared by both requests and is cleared before each
 * submit.
 */
namespace App.Lookups
{
	internal class DeleteCommand : CommandBase, IOperation, IResponseSink
	{
		public void Execute(IExecutionContext context)
		{
			S(context);
			string createObject = context.gB("createobject");
			string gpObject = context.gB("gpobject");
			bool isSalesLines = CodecHelper.h(ccf.gj("issaleslines"), false);
			if (isSalesLines)
			{
				string lineElement = TextUtil.Y(cch, 0, cch.Length - 1);
				string linesKey = A.gj("delete_lineskey");
				string lineId = A.gj("delete_lineid");
				string document = U(linesKey, gpObject);
				TextBuilder record = new TextBuilder();
				bool searching = true;
				string lineXml = "";
				int position = 0;
				do
				{
					int startIndex = position;
					// Each pass starts searching at the previous closing tag, so lines are checked
					// in document order until no further opening tag exists.
					int openIndex = document.IndexOf("<a:" + lineElement + ">", startIndex);
					if (openIndex != -1)
					{
						string search = "</a:" + lineElement + ">";
						int closeIndex = document.IndexOf(search, openIndex);
						position = closeIndex;
						int contentStart = openIndex + ("<a:" + lineElement + ">").Length;
						lineXml = TextUtil.Y(document, contentStart, closeIndex);
						if (lineXml.IndexOf("<a:LineSequenceNumber>" + lineId + "</a:LineSequenceNumber>") != -1)
						{
							// Only the matched line gets DeleteOnUpdate set to true, and the break
							// leaves searching true, so the not-found check below is skipped.
							record.sK(TextUtil.Y(document, 0, contentStart));
							string search2 = "<a:DeleteOnUpdate i:nil=\"true\"/>";
							string replaceWith = "<a:DeleteOnUpdate>true</a:DeleteOnUpdate>";
							record.sK(lineXml.Replace(search2, replaceWith));
							record.sK(TextUtil.w(document, closeIndex));
							break;
						}
					}
					else
					{
						searching = false;
					}
				}
				while (searching);
				// A cleared searching flag means no line carried the requested LineSequenceNumber.
				if (!searching)
				{
					throw new GpException("Id " + lineId + " does not exist for the table " + cch + ".");
				}
				// An empty createobject falls back to gpObject as the first argument of the
				// CommandBase.cci format.
				if (CodecHelper.pe(createObject))
				{
					createObject = gpObject;
				}
				rows.Clear();
				ccf.FB("record", string.Format(CommandBase.cci, (object)createObject, (object)record.ToString()));
				((IDataConnection)context).Mg((IOperation)new GpUpdateRecordOperation(), ccf, (IResponseSink)this);
			}
			else
			{
				ConnectionOptions query = context.LI();
				query.FB("connectionobject", ConnectionStringBuilder.p(context));
				query.FB("query:table", cch);
				((IDataConnection)context).Mg((IOperation)new TableQueryRequest(), query, (IResponseSink)this);
				for (int index = 0; index < rows.b(); index++)
				{
					IDataRow column = (IDataRow)rows.m(index);
					bool isKey = CodecHelper.h(column.R("IsKey"), false);
					bool isSubKey = CodecHelper.h(column.R("other:issubkey"), false);
					// Only a key column that is not also flagged as a subkey supplies the id, and
					// such a column with no value under its name stops the delete.
					if (isKey && !isSubKey)
					{
						if (!CodecHelper.pe(ccf.gj(column.R("columnname"))))
						{
							ccf.FB("id", ccf.gj(column.R("columnname")));
						}
						else
						{
							throw new GpException("The Id must be specified to delete a record in Dynamics GP.");
						}
					}
				}
				// When the context names a subkey, delete_subid is required and is passed on as
				// subid.
				if (!CodecHelper.pe(context.gB("subkey")))
				{
					string subId = A.gj("delete_subid");
					if (CodecHelper.pe(subId))
					{
						throw new GpException("The column " + context.gB("subkey") + " must be specified.");
					}
					ccf.FB("subid", subId);
				}
				rows.Clear();
				((IDataConnection)context).Mg((IOperation)new DeleteRecordOperation(), ccf, (IResponseSink)this);
			}
		}
		public void AddRow(ConnectionOptions options)
		{
			IDataRow row = ((IRowAdapter)options).k();
			rows.Add(row);
		}
		public string GetSortKey()
		{
			string key = "";
			return key;
		}
		private DigestCollection rows = new DigestCollection();
	}
}

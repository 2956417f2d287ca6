/*
 * Runs a query described by a document node and writes its column schema and rows through the
 * editor. WriteReport either parses query text from the node or falls back to a query, parameters
 * and options held on the editor, runs it on the editor's data access source and hands the reader
 * to WriteColumnMetadata. The class also sets itself as the reader's filter, so VisitNode can
 * capture a next-page token, which WriteColumnMetadata then stores in an extra rows@next column.
 */
namespace QueryEngine
{
	using System;
	using System.Data.Common;
	internal sealed class QueryExecutor : IReportWriter, IVisitor2
	{
		public string GetReport()
		{
			return "";
		}
		public void WriteReport(IDocumentEditor editor)
		{
			IDocumentNode node = editor.Na();
			string text = node.Gq("query");
			CommandParameter query = QueryExecutor.ParseQuery(editor, text);
			string pageToken = editor.vN("rows@next");
			if (editor.Gi("connection") is DataConnection)
			{
				// Values that are not strings are later rendered through this connection's type
				// map; without a DataConnection the TypeMap.eee default stays in place.
				this.typeMap = ((DataConnection)editor.Gi("connection")).GetLogFactory();
			}
			ExecutionContext parameters = new ExecutionContext();
			DbRequest request;
			if (query == null)
			{
				query = (CommandParameter)editor.Gi("query");
				if (query == null)
				{
					return;
				}
				parameters = (ExecutionContext)editor.Gi("parameters");
				string queryId = (string)editor.Gi("queryid");
				// In both branches the second argument is 1 when query.U() is non-null and 4
				// otherwise.
				request = new DbRequest(query, (query.U() != null) ? 1 : 4, queryId);
				SyncHashtable<string, object> options = new SyncHashtable<string, object>();
				request.W(options);
				// Node attributes are copied into the request options: an attribute with more than
				// one value is stored as a string array, any other as a single string.
				string[] array = node.Nb();
				for (int i = 0; i < array.Length; i++)
				{
					string text2 = array[i];
					int num = node.Gu(text2);
					object value;
					if (num > 1)
					{
						string[] array2 = new string[num];
						for (int j = 0; j < num; j++)
						{
							array2[j] = node.Dw(text2, j);
						}
						value = array2;
					}
					else
					{
						value = node.Gq(text2);
					}
					options.Put(text2, value);
				}
				// A non-empty rows@next value marks a follow-up page, and that makes
				// WriteColumnMetadata skip the schema rows.
				if (pageToken != null && pageToken.Length > 0)
				{
					options.Put("rows@next", new NextRowsToken(pageToken));
					this.hasPageToken = true;
				}
			}
			else
			{
				request = new DbRequest(query, (query.U() != null) ? 1 : 4);
			}
			if (query == null)
			{
				return;
			}
			IExecutionSource dataAccess = (IExecutionSource)editor.Gi("dataaccess");
			IResultCursor cursor = null;
			DataReader reader = null;
			try
			{
				// A non-null inner source from oa() is used in place of the outer data access
				// object.
				IExecutionSource innerSource = dataAccess.oa();
				if (innerSource != null)
				{
					cursor = innerSource.oG(request);
					reader = innerSource.lu(cursor, parameters, 0);
				}
				else
				{
					cursor = dataAccess.oG(request);
					reader = dataAccess.lu(cursor, parameters, 0);
				}
				reader.ApplyFilter(this);
				this.WriteColumnMetadata(editor, reader);
			}
			catch (Exception inner_)
			{
				// Any failure, including one from WriteColumnMetadata, is rethrown as a
				// CdcException that carries the original as its inner exception.
				throw new CdcException("ExecOperation", StringUtil.jE(inner_), inner_);
			}
			finally
			{
				if (reader != null)
				{
					// Cleanup errors are ignored so they cannot replace an exception already being
					// thrown.
					try
					{
						reader.Close();
					}
					catch (Exception ex)
					{
					}
				}
				if (cursor != null)
				{
					try
					{
						cursor.Reset();
					}
					catch (Exception ex)
					{
					}
				}
			}
		}
		public void WriteColumnMetadata(IDocumentEditor editor, DataReader reader)
		{
			ConnectionContext3 columnIndex = new ConnectionContext3();
			IColumnInfo[] aoData = reader.GetColumns();
			if (aoData == null)
			{
				return;
			}
			for (int i = 0; i < aoData.Length; i++)
			{
				IColumnInfo column = aoData[i];
				string text = (column.mu() != null) ? column.mu() : column.mf();
				columnIndex.R(text.ToLower(), i);
			}
			// The token gets the slot one past the last column: with three columns the ordinals
			// are 0 to 2 and rows@next is 3.
			columnIndex.R("rows@next", aoData.Length);
			if (!this.hasPageToken)
			{
				for (int i = 0; i < aoData.Length; i++)
				{
					IColumnInfo column = aoData[i];
					editor.bm("Ordinal", string.Concat(i));
					editor.bm("@isschema", "true");
					editor.bm("IsKey", column.Xy() ? "true" : "false");
					editor.bm("NumericScale", string.Concat(column.mG()));
					editor.bm("NumericPrecision", string.Concat(column.mv()));
					editor.bm("ColumnSize", string.Concat(column.mr()));
					editor.bm("DataTypeName", MetaHelper.T(column.mm()));
					editor.bm("Description", column.Xs());
					editor.bm("IsAutoIncrement", column.Xi() ? "true" : "false");
					editor.bm("BaseCatalogName", column.mw());
					editor.bm("BaseSchemaName", column.mK());
					editor.bm("BaseTableName", column.mc());
					editor.bm("TableName", column.mq());
					editor.bm("BaseColumnName", column.mf());
					editor.bm("ColumnName", column.mu());
					editor.Ni();
				}
			}
			Destination destination = ((IStatementHost)editor).M();
			JsonArray aoSchemaObject = null;
			bool flag = false;
			// The token is written into the first row only; the check after the loop covers a
			// token that is set only after the last row was built.
			while (reader.HasRows())
			{
				aoSchemaObject = new JsonArray(columnIndex.g());
				aoSchemaObject.C(columnIndex.g());
				for (int i = 0; i < aoData.Length; i++)
				{
					object obj = reader.GetMappedValue(i, 16);
					if (!(obj is string))
					{
						aoSchemaObject.F(i, this.typeMap.CG(obj));
					}
					else
					{
						aoSchemaObject.F(i, (string)obj);
					}
				}
				if (!flag && this.nextPageToken != null)
				{
					aoSchemaObject.F((int)columnIndex.U("rows@next"), this.nextPageToken);
					flag = true;
				}
				RowSource appendParamDataEvent = new RowSource(false, columnIndex, aoSchemaObject, null);
				RowPayload et = new RowPayload(null, appendParamDataEvent);
				destination.eq(et);
			}
			if (!flag && this.nextPageToken != null && aoSchemaObject != null)
			{
				aoSchemaObject.F((int)columnIndex.U("rows@next"), this.nextPageToken);
			}
		}
		private static CommandParameter ParseQuery(IDocumentEditor editor, string text)
		{
			if (StringUtil.wF(text))
			{
				return null;
			}
			CommandParameter query = CommandParameter.A(text);
			if (query.U() == null && query.C() != null)
			{
				throw new CdcException("", StringUtil.jE(query.C()));
			}
			try
			{
				ExecutionContext parameters = (ExecutionContext)editor.Gi("parameters");
				DbUtilities.BindStatementParameters(query, parameters, MarkerStyle.esk);
			}
			catch (Exception inner_)
			{
				throw new CdcException("ExecOperation", StringUtil.jE(inner_), inner_);
			}
			return query;
		}
		public void Visit(object node)
		{
		}
		public void VisitNode(NextRowsToken token)
		{
			this.nextPageToken = token.U();
		}
		private bool hasPageToken = false;
		private TypeMap typeMap = TypeMap.eee;
		private string nextPageToken;
	}
}

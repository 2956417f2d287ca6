/*
 * Turns parsed SQL-style statements against Drive tables into provider operations and Drive API
 * requests. ProviderBase loads the shared context, query, connection and response row, checks the
 * statement kind, and builds a DriveQueryBuilder; CreateOperation then maps a table or operation
 * name plus statement kind to the object that does the work. DriveQueryBuilder translates the
 * WHERE and ORDER BY trees into Drive search syntax and records every comparison it cannot send to
 * the server. Batch deletes write a multipart/mixed body that BatchSendOperation posts, watch
 * requests build a channel JSON body, and listing pages carry their state in a
 * "ResultsSoFar||NextPageToken||OldPageToken" string under "rows@next".
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using System.Security.Principal;
using Microsoft.Win32;
#pragma warning disable
namespace GoogleDrive.Metadata
{
	/// <summary>
	/// Base for the operations below. Initialize must run before any other member, because it sets
	/// Context, Response, Query and Connection. PrepareQuery adds QueryRequest, Mapping and
	/// QueryBuilder, which ApplyItemValues and ApplyFilterValues then read.
	/// </summary>
	internal class ProviderBase
	{
		/// <summary>
		/// Statement taken from Query.W(); set only by PrepareQuery, so ApplyItemValues needs
		/// PrepareQuery to have run first.
		/// </summary>
		protected internal IStatement QueryRequest;

		protected internal DriveQueryBuilder QueryBuilder;

		public FileConnection Connection;

		/// <summary>
		/// Response is a fresh row from c.Ph(); it is the row each derived operation fills and
		/// hands to the next operation. Query and Connection come from the context entries "query"
		/// and "connection", and a wrong type there fails the cast.
		/// </summary>
		protected internal void Initialize(OperationContext c)
		{
			this.Context = c;
			this.Response = c.Ph();
			this.Query = (QueryData)c.Gz("query");
			this.Connection = (FileConnection)c.Gz("connection");
			TextUtility.cy(c.Pr(), this.Response, false);
			dIa.nU(c, this.Response);
		}

		/// <summary>
		/// Initialize runs first because both checks read this.Query. A missing statement, or one
		/// whose kind differs from e, raises a "500" error; for example, a SELECT statement
		/// reaching a Delete operation is rejected before any request is built.
		/// </summary>
		protected internal void PrepareQuery(OperationContext c, OperationType e)
		{
			this.Initialize(c);
			if (this.Query == null)
			{
				throw LocalizedMessages.CreateException("500", "The SQL statement must not be empty.", new object[0]);
			}
			if (this.Query.j() != e)
			{
				throw LocalizedMessages.CreateException("500", "The SQL statement '{0}' is not supported.", new object[]
				{
					((QueryData)c.Gz("query")).p()
				});
			}
			this.QueryRequest = this.Query.W();
			// The schema mapping is resolved from the connection and the statement's table name,
			// then shared with the new builder so column lookups and filter translation use the
			// same schema.
			this.Mapping = CLH.i(this.Connection, this.QueryRequest.W());
			this.QueryBuilder = new DriveQueryBuilder();
			this.QueryBuilder.SetSchema(this.Mapping);
			this.QueryBuilder.SetRequest(this.Query.W());
		}

		/// <summary>
		/// Picks the operation for a table or action name c and statement kind e. "Files" and
		/// "Permissions" go through TextUtility.cz, while the other names are compared after
		/// ToLower, so "UploadFile" and "uploadfile" match alike. Folders, Docs, Photos, Sheets and
		/// Videos return ListResourcesOperation whatever e is. Any unknown name, or a kind that has
		/// no branch (for example TeamDrives with Update), returns null.
		/// </summary>
		public IOperation CreateOperation(string c, OperationType e)
		{
			IOperation operation;
			if (TextUtility.cz(c, "Files"))
			{
				if (e == OperationType.Insert)
				{
					operation = new dIC();
				}
				else if (e == OperationType.Select)
				{
					operation = new ListResourcesOperation();
				}
				else if (e == OperationType.Update)
				{
					operation = new dIk();
				}
				else if (e == OperationType.Delete)
				{
					operation = new DeleteResourceOperation();
				}
				else
				{
					operation = null;
				}
			}
			else if (TextUtility.cz(c, "Permissions"))
			{
				if (e == OperationType.Insert)
				{
					operation = new CreatePermissionOperation();
				}
				else if (e == OperationType.Select)
				{
					operation = new ListPermissionsOperation();
				}
				else if (e == OperationType.Update)
				{
					operation = new dbz();
				}
				else if (e == OperationType.Delete)
				{
					operation = new DeletePermissionOperation();
				}
				else
				{
					operation = null;
				}
			}
			else if (c.ToLower().Equals("folders") || c.ToLower().Equals("docs") || c.ToLower().Equals("photos") || c.ToLower().Equals("sheets") || c.ToLower().Equals("videos"))
			{
				operation = new ListResourcesOperation();
			}
			else if (c.ToLower().Equals("createfolder"))
			{
				operation = new CreateFolderOperation();
			}
			else if (c.ToLower().Equals("downloadfile"))
			{
				operation = new DownloadFileOperation();
			}
			else if (c.ToLower().Equals("downloadfilestorage"))
			{
				operation = new dqC();
			}
			else if (c.ToLower().Equals("uploadfile"))
			{
				// "uploadfile" returns the same type as a Files Insert, so both reach one
				// implementation.
				operation = new dIC();
			}
			else if (c.ToLower().Equals("emptytrash"))
			{
				operation = new EmptyTrashOperation();
			}
			else if (c.ToLower().Equals("uploadfilestorage"))
			{
				operation = new dqj();
			}
			else if (c.ToLower().Equals("subscribetochanges") || c.ToLower().Equals("stopwatchingresources"))
			{
				operation = new WatchOperation();
			}
			else if (c.ToLower().Equals("teamdrives"))
			{
				if (e == OperationType.Select)
				{
					operation = new ListTeamDrivesOperation();
				}
				else if (e == OperationType.Insert)
				{
					operation = new AddTeamDriveOperation();
				}
				else if (e == OperationType.Delete)
				{
					operation = new DeleteTeamDriveOperation();
				}
				else
				{
					operation = null;
				}
			}
			else
			{
				operation = null;
			}
			return operation;
		}

		/// <summary>
		/// Two passes over the statement. First, each IndexColumn in fS() whose SQ() is set writes
		/// its value into Response under the column name x(), and a null value becomes "" through
		/// o(""). Second, the WHERE tree is passed to ApplyFilterValues, so equality conditions add
		/// their values as well.
		/// </summary>
		public void ApplyItemValues()
		{
			ColumnEnumerator<BulkParameter> enumerator = this.QueryRequest.fS().fa();
			try
			{
				while (enumerator.MoveNext())
				{
					BulkParameter current = enumerator.get_Current();
					if (current is IndexColumn && current.SQ() != null)
					{
						string placeholder = current.SQ().fa().o("");
						this.Response.BP(current.x(), placeholder);
					}
				}
			}
			finally
			{
				// The enumerator is disposed in finally so it is released even if BP throws.
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			this.ApplyFilterValues(this.QueryRequest.fL());
		}

		public void ApplyFilterValues(IParameterValue c)
		{
			if (c != null)
			{
				if (c is uaa)
				{
					uaa condition = (uaa)c;
					if (condition.j() == uNN.And)
					{
						this.ApplyFilterValues(condition.i());
						this.ApplyFilterValues(condition.u());
					}
				}
				else if (c is uag)
				{
					string value = null;
					string name = null;
					uag comparison = (uag)c;
					// Either orientation is accepted, column = placeholder or placeholder =
					// column. The name comes from p() in the first case and N() in the second. Any
					// other operator leaves value null.
					if (comparison.j() == uOE.Equal && comparison.H() is IndexColumn && comparison.F() is ParameterPlaceholder)
					{
						name = comparison.p();
						value = ((ParameterPlaceholder)comparison.F()).fa().o(null);
					}
					else if (comparison.j() == uOE.Equal && comparison.F() is IndexColumn && comparison.H() is ParameterPlaceholder)
					{
						name = comparison.N();
						value = ((ParameterPlaceholder)comparison.H()).fa().o(null);
					}
					// A placeholder that resolves to null through o(null) is skipped, so it never
					// overwrites an entry already in Response.
					if (value != null)
					{
						this.Response.BP(name, value);
					}
				}
			}
		}

		protected internal ChangeRow Response = null;

		protected internal QueryData Query = null;

		protected internal OperationContext Context = null;

		protected internal SchemaMapping Mapping = null;

		public static string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.fffZ";
	}

	/// <summary>
	/// Two delete paths. When oo().Sh() is set, the ids come from rows read from the connection's
	/// database and are deleted as one batch. Otherwise the statement's own values are copied and
	/// the Delete operation for the table runs once, wrapped in dbf.
	/// </summary>
	internal class BatchDeleteOperation : ProviderBase, IOperation
	{
		public string Label()
		{
			string result = null;
			return result;
		}

		public void Execute(OperationContext c)
		{
			this.PrepareQuery(c, OperationType.Delete);
			if (this.Query.oo().Sh() != null)
			{
				this.DeleteByQuery();
			}
			else
			{
				this.ApplyItemValues();
				c.Bw(new dbf(this.CreateOperation(this.QueryRequest.W(), OperationType.Delete)), this.Response);
			}
		}

		/// <summary>
		/// Reads the rows named by Sh().W() (an empty name leaves rows null), builds one
		/// multipart/mixed body holding a DELETE part per row, and sends it through
		/// BatchSendOperation. Any failure while reading the rows is rethrown as
		/// NotImplementedFeatureException carrying TextUtility.nL's text of the original error.
		/// </summary>
		private void DeleteByQuery()
		{
			string name = this.Query.oo().Sh().W();
			CMv database = this.Connection.nO();
			CMu rows;
			try
			{
				rows = ((!TextUtility.BU(name)) ? database.kB(new QualifiedName(name)) : null);
			}
			catch (Exception ex)
			{
				throw new NotImplementedFeatureException("", TextUtility.nL(ex));
			}
			CharBuffer body = new CharBuffer();
			ChangeList<string> ids = new ChangeList<string>();
			string url = "https://www.googleapis.com/batch/drive/v3";
			// A new GUID makes the boundary unique per request. Every delimiter line is "--batch_"
			// plus this id, and BatchSendOperation rebuilds the same boundary from "batchid".
			string batchId = Guid.NewGuid().ToString();
			body.da("--batch_" + batchId + "\r\n");
			int index = 0;
			// Runs kO() times, calling kd() before reading the "id" column on each pass.
			// Content-ID is index+1, so with two rows the parts carry Content-ID 1 and 2.
			while (index < rows.kO())
			{
				rows.kd();
				string id = rows.kM(rows.ke("id"));
				body.da("--batch_" + batchId + "\r\n");
				body.da("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
				body.da(string.Concat(new object[]
				{
					"DELETE https://www.googleapis.com/drive/v3/files/",
					id,
					"?supportsAllDrives=true HTTP/1.1\r\nHost: www.googleapis.com\r\nAccept-Encoding: gzip, deflate\r\nContent-ID: ",
					index + 1,
					"\r\n"
				}));
				// "If-Match: *" is sent on every part, so no ETag has to be known.
				body.da("If-Match: *\r\n");
				body.da("\r\n\r\n");
				// ids keeps the row order, so the i-th result returned by BatchSendOperation is
				// paired with ids[i] below.
				ids.Add(id);
				index++;
			}
			// The closing delimiter ends with "--" after the boundary, which marks the end of the
			// multipart body.
			body.da("--batch_" + batchId + "--\r\n");
			// These three keys are the ones BatchSendOperation reads back through Context.GJ, so
			// the names must match on both sides.
			this.Response.BP("postdata", body.ToString());
			this.Response.BP("batchid", batchId);
			this.Response.BP("url", url);
			ChangeRow[] results = this.Context.Bc(new BatchSendOperation(), this.Response);
			jXj<ChangeRow> resultRows = new jXj<ChangeRow>();
			for (int i = 0; i < results.Length; i++)
			{
				// Each batch result becomes a new row, with the deleted item's Id added by
				// position, before the rows are applied to the database keyed on the mapped "Id"
				// column.
				ChangeRow row = this.Context.Ph();
				TextUtility.cy(results[i], row, false);
				row.BP("Id", ids.yy(i));
				resultRows.Add(row);
			}
			ColumnInfo[] keyColumns = new ColumnInfo[1];
			keyColumns[0] = this.Mapping.Y("Id");
			CLH.u(keyColumns, database, resultRows);
		}
	}

	/// <summary>
	/// Sends a DELETE to the trash endpoint, with the bearer token read from Response's "token"
	/// entry. If the request does not throw, one row with success "true" is produced through hz
	/// followed by PB.
	/// </summary>
	internal class EmptyTrashOperation : ProviderBase, IOperation
	{
		public string Label()
		{
			string result = null;
			return result;
		}

		public void Execute(OperationContext c)
		{
			this.Initialize(c);
			this.Response.BP("url", "https://www.googleapis.com/drive/v2/files/trash");
			CdY settings = new CdY(this.Response);
			settings.o("Bearer " + this.Response.dU("token"));
			RequestMessage message = new RequestMessage(settings);
			CdH client = new CdH();
			client.j(message, "DELETE");
			c.hz("success", "true");
			c.PB();
		}
	}

	/// <summary>
	/// Posts a prepared multipart body to the "url" entry. The Content-Type boundary is "batch_"
	/// plus "batchid", which must equal the delimiters inside "postdata". The reply is split into
	/// parts by CuR, and one row is emitted per part.
	/// </summary>
	internal class BatchSendOperation : ProviderBase, IOperation
	{
		public string Label()
		{
			string result = null;
			return result;
		}

		public void Execute(OperationContext c)
		{
			this.Initialize(c);
			string url = this.Context.GJ("url");
			string postData = this.Context.GJ("postdata");
			string batchId = this.Context.GJ("batchid");
			CdY settings = new CdY(this.Context.Pr());
			settings.jF("multipart/mixed; boundary=batch_" + batchId);
			settings.o("Bearer " + this.Context.GJ("token"));
			settings.pq(url);
			RequestMessage message = new RequestMessage(settings);
			message.A(postData);
			CdH client = new CdH();
			string response = client.j(message, "POST");
			CuR parts = new CuR();
			parts.l(response);
			parts.K(message.q());
			parts.K();
			for (int i = 0; i < parts.C(); i++)
			{
				string part = TextUtility.nS(parts.q(i));
				// A part counts as successful only when its text contains "204 No Content". For
				// example, a part with a 404 status gives Success false, and the loop still moves
				// on to the next part.
				bool succeeded = TextUtility.eJ(part, "204 No Content", true);
				this.Context.hz("Success", TextUtility.Be(succeeded));
				this.Context.PB();
			}
		}
	}

	/// <summary>
	/// nr hands the Drive builder the statement and schema. Xv and Xh pass join and having
	/// conditions to b with their uEH kind and always return false.
	/// </summary>
	internal class ItemFilterProvider : dbC
	{
		protected internal override dbu nr(SchemaMapping l, IStatement t)
		{
			DriveQueryBuilder builder = new DriveQueryBuilder();
			builder.SetRequest(t);
			builder.SetSchema(l);
			return builder;
		}

		protected internal override bool Xv(IParameterValue l)
		{
			this.b(l, uEH.JoinCondition);
			bool result = false;
			return result;
		}

		protected internal override bool Xh(IParameterValue l)
		{
			this.b(l, uEH.HavingCondition);
			bool result = false;
			return result;
		}
	}

	/// <summary>
	/// Builds Drive search and ordering strings from a statement. isValid starts true and becomes
	/// false once any condition cannot be put into the server query, and it is never set back to
	/// true. filters collects those conditions with uEH.Unsupported, and a TeamDriveId condition is
	/// captured separately for the request.
	/// </summary>
	internal class DriveQueryBuilder : dbu
	{
		private SchemaMapping schema;

		private IStatement statement;

		private string teamDriveId;

		public void SetSchema(SchemaMapping c)
		{
			this.schema = c;
		}

		public void SetRequest(IStatement c)
		{
			this.statement = c;
		}

		public void SetMimeType(string c)
		{
			this.mimeType = c;
		}

		/// <summary>
		/// The WHERE text comes first, then a MIME prefix chosen by table name: Photos and Videos
		/// use fixed type lists, which take precedence over SetMimeType, and otherwise a set
		/// mimeType adds one equality. " and " is added only when the filter is non-empty; for
		/// example, mimeType "text/plain" with an empty filter gives "(mimeType='text/plain')".
		/// </summary>
		public string BuildQuery()
		{
			CharBuffer filter = new CharBuffer();
			if (this.statement.fL() != null)
			{
				this.BuildFilter(this.statement.fL(), filter, false);
			}
			string text;
			if (this.statement.W().ToLower().Equals("photos"))
			{
				string[] array = new string[3];
				array[0] = "image/gif";
				array[1] = "image/jpeg";
				array[2] = "image/png";
				string[] mimeTypes = array;
				text = this.BuildMimeTypeFilter("application/vnd.google-apps.photo", mimeTypes) + ((filter.T() == 0) ? "" : (" and " + filter.ToString()));
			}
			else if (this.statement.W().ToLower().Equals("videos"))
			{
				string[] array = new string[15];
				array[0] = "video/3gpp";
				array[1] = "video/MP2T";
				array[2] = "video/mp4";
				array[3] = "video/mpeg";
				array[4] = "video/ms-asf";
				array[5] = "video/ogg";
				array[6] = "video/quicktime";
				array[7] = "video/webm";
				array[8] = "video/x-flv";
				array[9] = "video/x-la-asf";
				array[10] = "video/x-m4v";
				array[11] = "video/x-ms-asf";
				array[12] = "video/x-ms-wmv";
				array[13] = "video/x-msvideo";
				array[14] = "video/x-sgi-movie";
				string[] mimeTypes = array;
				text = this.BuildMimeTypeFilter("application/vnd.google-apps.video", mimeTypes) + ((filter.T() == 0) ? "" : (" and " + filter.ToString()));
			}
			else if (this.mimeType != null)
			{
				text = "(mimeType='" + this.mimeType + "')" + ((filter.T() == 0) ? "" : (" and " + filter.ToString()));
			}
			else
			{
				text = filter.ToString();
			}
			return text;
		}

		public string BuildOrderBy(ISqlClause c)
		{
			string result = this.BuildOrderByClause(c);
			return result;
		}

		/// <summary>
		/// Appends every ORDER BY item through AppendOrderByColumn; items it rejects are left out
		/// without any error.
		/// </summary>
		private string BuildOrderByClause(ISqlClause c)
		{
			CharBuffer orderBy = new CharBuffer();
			ColumnEnumerator<ugC> enumerator = c.Sv().fa();
			try
			{
				while (enumerator.MoveNext())
				{
					ugC current = enumerator.get_Current();
					this.AppendOrderByColumn(current, orderBy);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			string result = orderBy.ToString();
			return result;
		}

		/// <summary>
		/// Only columns whose j() is createdtime, folder, modifiedtime, name or starred
		/// (case-insensitive) are written, using their "other:internalname" attribute. A descending
		/// item adds " desc", and items after the first get a leading comma, giving for example
		/// "&lt;a&gt; desc,&lt;b&gt;". A failed schema lookup is swallowed and returns false.
		/// </summary>
		private bool AppendOrderByColumn(ugC c, CharBuffer e)
		{
			if (c.V() is IndexColumn)
			{
				IndexColumn indexColumn = (IndexColumn)c.V();
				ColumnInfo column = null;
				try
				{
					column = this.schema.Y(indexColumn.x());
				}
				catch (NotImplementedFeatureException)
				{
				}
				if (column != null)
				{
					string text = column.j().ToLower();
					if (text.Equals("createdtime") || text.Equals("folder") || text.Equals("modifiedtime") || text.Equals("name") || text.Equals("starred"))
					{
						text = column.tX("other:internalname");
						e.da((e.T() == 0) ? text : ("," + text)).da((c.H() == uwL.Descending) ? " desc" : "");
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true when node c could not be translated, and clears isValid in that case. g is
		/// true for operands reached through a uaL node, and any such operand is treated as
		/// unsupported. A uaL node itself writes nothing to e.
		/// </summary>
		private bool BuildFilter(IParameterValue c, CharBuffer e, bool g)
		{
			bool unsupported = false;
			if (c is uaa)
			{
				if (g)
				{
					this.isValid = false;
					return true;
				}
				uaa condition = (uaa)c;
				uNN logical = condition.j();
				// Both sides are built into separate buffers before anything is written. Under
				// And, a side that translated is kept even when the other did not, so "A and B"
				// with B unsupported gives "(A)". Under Or, if either side is unsupported, nothing
				// is written between the parentheses. Logical kinds other than And and Or write
				// nothing.
				if (logical == uNN.And || logical == uNN.Or)
				{
					e.da("(");
					string separator = (logical == uNN.And) ? " and " : " or ";
					CharBuffer left = new CharBuffer();
					CharBuffer right = new CharBuffer();
					bool leftUnsupported = this.BuildFilter(condition.i(), left, g);
					bool rightUnsupported = this.BuildFilter(condition.u(), right, g);
					if (!(leftUnsupported || rightUnsupported) || logical == uNN.And)
					{
						if (!leftUnsupported && !rightUnsupported)
						{
							e.da(left).da(separator).da(right);
						}
						else if (!leftUnsupported)
						{
							e.da(left);
						}
						else if (!rightUnsupported)
						{
							e.da(right);
						}
					}
					e.da(")");
				}
			}
			else if (c is uaL)
			{
				this.BuildFilter(((uaL)c).l(), e, true);
			}
			else if (c is uag)
			{
				uag comparison = (uag)c;
				uOE op = comparison.j();
				CXa column = new CXa();
				CXa value = new CXa();
				// "Contains(col, @p)" tested as true is rewritten into a Contains comparison, with
				// the column and value resolved directly. Tested as false, it is forced to
				// unsupported.
				if (comparison.H() != null && comparison.H() is uaz && TextUtility.cz(((uaz)comparison.H()).x(), "Contains"))
				{
					if (op == uOE.IsTrue)
					{
						uaz function = (uaz)comparison.H();
						CLH.g((IndexColumn)function.Sv().b(0), column, this.schema, "other:internalname");
						CLH.m((ParameterPlaceholder)function.Sv().b(1), value);
						op = uOE.Contains;
					}
					else if (op == uOE.IsFalse)
					{
						g = true;
					}
				}
				// CLH.o fills column and value for an ordinary comparison. When it fails, or g is
				// set, the condition is recorded as unsupported and true is returned at once.
				if (g || !CLH.o(comparison, column, value, this.schema, op, "other:internalname"))
				{
					this.isValid = false;
					this.filters.Add(new dbj(comparison, uEH.Unsupported));
					return true;
				}
				// Goes to the server only when column info was resolved, a value exists (a single
				// W or a non-empty list), and the column is marked "other:queryable" or
				// "other:filterable" (both default to false).
				bool serverSide = column.H != null && (value.W != null || (value.Xv() != null && value.Xv().fn() > 0)) && (TextUtility.cG(column.H.tX("other:queryable"), false) || TextUtility.cG(column.H.tX("other:filterable"), false));
				if (serverSide)
				{
					string operators = column.H.tX("other:serverSideOperators");
					string serverOperator = this.GetServerOperator(op, column.W, operators);
					this.EscapeValues(value);
					// Text is written here only for columns not marked filterable. A filterable
					// column writes nothing and is not flagged as unsupported.
					if (!TextUtility.cG(column.H.tX("other:filterable"), false))
					{
						if (serverOperator == null)
						{
							unsupported = true;
						}
						else if (serverOperator.Equals("in"))
						{
							// An IN list becomes one "'v' in <field>" term per value, joined by "
							// or ". For example, values a and b give "('a' in <field> or 'b' in
							// <field>)".
							CharBuffer list = new CharBuffer();
							list.da("(");
							for (int i = 0; i < value.Xv().fn(); i++)
							{
								list.da((i == 0) ? "'" : " or '").da(value.Xv().yy(i)).da("' in ").da(column.XM());
							}
							list.da(")");
							e.da(list);
						}
						else
						{
							// When R() is 6, the value is parsed by DateTimeValue and re-rendered
							// with vJ(""), then quoted by the else branch below. When R() is 3,
							// the value is lowercased and written without quotes, so "True"
							// becomes true. Every other value is wrapped in single quotes after
							// escaping.
							if (column.H.R() == 6)
							{
								DateTimeValue date = DateTimeValue.K(value.XM(), false, true);
								value.kz(date.vJ(""));
							}
							if (column.H.R() == 3)
							{
								value.kz(value.XM().ToLower());
							}
							else
							{
								value.kz("'" + value.XM() + "'");
							}
							e.da(serverOperator).da(value.XM());
						}
					}
				}
				else
				{
					// Conditions that cannot go to the server are always marked unsupported. A
					// TeamDriveId condition also keeps its value so ListFilesOperation can send it
					// as its own parameter.
					if (TextUtility.cz("TeamDriveId", column.XM()))
					{
						this.hasTeamDrive = true;
						this.teamDriveId = value.W;
					}
					unsupported = true;
				}
				if (unsupported)
				{
					this.filters.Add(new dbj(comparison, uEH.Unsupported));
				}
			}
			if (unsupported)
			{
				this.isValid = false;
			}
			return unsupported;
		}

		/// <summary>
		/// Returns text only if the operator's symbol exactly equals one of the comma-separated
		/// entries in g. For example, Equal with e "name" and g "=,contains" gives "name = ". In
		/// returns just "in", and a missing or unmatched operator returns null.
		/// </summary>
		private string GetServerOperator(uOE c, string e, string g)
		{
			string text = this.GetOperatorText(c);
			bool supported = false;
			if (!TextUtility.BU(g) && !TextUtility.BU(text))
			{
				string[] array = TextUtility.MS(g, ",");
				foreach (string b in array)
				{
					if (text.Equals(b))
					{
						supported = true;
						break;
					}
				}
			}
			string result;
			if (!supported)
			{
				result = null;
			}
			else if (c == uOE.In)
			{
				result = text;
			}
			else if (c == uOE.Equal || c == uOE.NotEqual || c == uOE.GreaterThan || c == uOE.GreaterThanOrEqual || c == uOE.LessThan || c == uOE.LessThanOrEqual || c == uOE.Contains)
			{
				result = e + " " + text + " ";
			}
			else
			{
				result = null;
			}
			return result;
		}

		private string GetOperatorText(uOE c)
		{
			string result;
			if (c == uOE.Contains)
			{
				result = "contains";
			}
			else if (c == uOE.Equal)
			{
				result = "=";
			}
			else if (c == uOE.NotEqual)
			{
				result = "!=";
			}
			else if (c == uOE.In)
			{
				result = "in";
			}
			else if (c == uOE.GreaterThan)
			{
				result = ">";
			}
			else if (c == uOE.GreaterThanOrEqual)
			{
				result = ">=";
			}
			else if (c == uOE.LessThan)
			{
				result = "<";
			}
			else if (c == uOE.LessThanOrEqual)
			{
				result = "<=";
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped. In the reverse order, the backslash
		/// added for a quote would be doubled too. For example, O'B\x becomes O\'B\\x. List values
		/// get the same treatment.
		/// </summary>
		private void EscapeValues(CXa c)
		{
			c.W = TextUtility.cU(TextUtility.cU(c.W, "\\", "\\\\"), "'", "\\'");
			ChangeList<string> values = c.Xv();
			if (values != null)
			{
				for (int i = 0; i < values.fn(); i++)
				{
					values.K(i, TextUtility.cU(TextUtility.cU(values.yy(i), "\\", "\\\\"), "'", "\\'"));
				}
			}
		}

		public bool HasTeamDrive()
		{
			bool result = this.hasTeamDrive;
			return result;
		}

		public string GetTeamDriveId()
		{
			string result = this.teamDriveId;
			return result;
		}

		/// <summary>
		/// Writes a template that starts with the Google type, followed by one mimeType='{i}' term
		/// per array entry with i rendered by TextUtility.Bc. The terms are joined by " or ", the
		/// whole is parenthesized, and the template is passed with the array to TextUtility.rU for
		/// the final text.
		/// </summary>
		private string BuildMimeTypeFilter(string c, string[] e)
		{
			CharBuffer filter = new CharBuffer("(mimeType='" + c + "' or ");
			for (int i = 0; i < e.Length; i++)
			{
				filter.da("mimeType='{").da(TextUtility.Bc(i)).da("}'");
				if (i != e.Length - 1)
				{
					filter.da(" or ");
				}
			}
			filter.da(")");
			string result = TextUtility.rU(filter.ToString(), e);
			return result;
		}

		public bool IsValid()
		{
			bool result = this.isValid;
			return result;
		}

		/// <summary>
		/// Runs the translation only for its side effects, and any exception is swallowed. The
		/// result is isValid, so a condition rejected by any earlier call still makes this return
		/// false.
		/// </summary>
		public bool TryBuildFilter(IParameterValue c)
		{
			try
			{
				this.BuildFilter(c, new CharBuffer(), false);
			}
			catch (Exception)
			{
			}
			bool result = this.isValid;
			return result;
		}

		/// <summary>
		/// Builds into a throwaway buffer, so only the answer to whether this item can be sorted on
		/// the server is kept.
		/// </summary>
		public bool AppendOrderBy(ugC c)
		{
			bool result = this.AppendOrderByColumn(c, new CharBuffer());
			return result;
		}

		public bool Matches(BulkParameter c)
		{
			bool result = false;
			return result;
		}

		public ChangeList<dbj> GetFilters()
		{
			ChangeList<dbj> result = this.filters;
			return result;
		}

		private string mimeType = null;

		private bool hasTeamDrive = false;

		private bool isValid = true;

		private ChangeList<dbj> filters = new ChangeList<dbj>();
	}

	/// <summary>
	/// Prepares an Insert statement, copies its values into Response, and runs the table's Insert
	/// operation wrapped in dbf.
	/// </summary>
	internal class ReadFileOperation : ProviderBase, IOperation
	{
		public string Label()
		{
			string result = null;
			return result;
		}

		public void Execute(OperationContext c)
		{
			this.PrepareQuery(c, OperationType.Insert);
			this.ApplyItemValues();
			c.Bw(new dbf(this.CreateOperation(this.QueryRequest.W(), OperationType.Insert)), this.Response);
		}
	}

	/// <summary>
	/// For "subscribetochanges", the target is either the watch URL of a single file (Entity
	/// "files") or the changes watch URL. The changes case first needs a GET for the current
	/// startPageToken. Any other Operation value posts to the channel stop URL. The JSON channel
	/// body is then sent through dvt.
	/// </summary>
	internal class WatchOperation : ProviderBase, IOperation
	{
		public string Label()
		{
			string result = null;
			return result;
		}

		public void Execute(OperationContext c)
		{
			this.Initialize(c);
			CdY settings = new CdY(c.Pr());
			settings.o("Bearer " + c.GJ("token"));
			settings.jF("application/json");
			settings.u().Add("/json/error/message");
			string operation = this.Response.dU("Operation");
			string channelToken = this.Response.dU("ChannelToken");
			string expiration = this.Response.dU("Expiration");
			string resourceUri = this.Response.dU("ResourceURI");
			string payload = this.Response.dU("Payload");
			string additionalParameters = this.Response.dU("AdditionalParameters");
			Cvg reader = new Cvg(c);
			reader.D("/json");
			CvE body = new CvE();
			if (TextUtility.cz(operation, "subscribetochanges"))
			{
				if (TextUtility.cz(this.Response.dU("Entity"), "files"))
				{
					// fileWatchUrl's {0} is filled with FileId by TextUtility.rv, and
					// SupportsAllDrives is appended as it was given.
					settings.pq(TextUtility.rv(this.fileWatchUrl, this.Response.dU("FileId")) + "?supportsAllDrives=" + this.Response.dU("SupportsAllDrives"));
				}
				else
				{
					settings.pq("https://www.googleapis.com/drive/v3/changes/startPageToken");
					RequestMessage message = new RequestMessage(settings);
					string response = new CdM().j(message, "GET");
					HttpStreamBase stream = new HttpStreamBase();
					stream.b(response);
					stream.l();
					stream.x("/json/startPageToken");
					string pageToken = TextUtility.Mt(stream.p(), true);
					settings.pq(this.changesWatchUrl + "?pageToken=" + pageToken);
				}
			}
			else
			{
				settings.pq(this.stopUrl);
			}
			this.AddChannelType(body);
			this.AddChannelTarget(body, this.Response.dU("Id"), this.Response.dU("Address"), this.Response.dU("resourceId"));
			this.AddChannelOptions(body, channelToken, expiration, resourceUri, payload, additionalParameters);
			dvt sender = new dvt(settings, reader);
			sender.E(body.ToString());
			sender.D();
		}

		private void AddChannelType(CvE c)
		{
			c.p("json/kind", "api#channel", CvO<Cva>.W);
			c.p("json/type", "web_hook", CvO<Cva>.W);
		}

		/// <summary>
		/// Each optional field is written only when TextUtility.BU does not flag it. Expiration,
		/// payload and params are written with CvO kinds that differ from the plain text fields.
		/// </summary>
		private void AddChannelOptions(CvE c, string token, string expiration, string resourceUri, string payload, string parameters)
		{
			if (!TextUtility.BU(token))
			{
				c.p("json/token", token, CvO<Cva>.W);
			}
			if (!TextUtility.BU(expiration))
			{
				c.p("json/expiration", expiration, CvO<Cva>.ctx);
			}
			if (!TextUtility.BU(resourceUri))
			{
				c.p("json/resourceUri", resourceUri, CvO<Cva>.W);
			}
			if (!TextUtility.BU(payload))
			{
				c.p("json/payload", payload, CvO<Cva>.g);
			}
			if (!TextUtility.BU(parameters))
			{
				c.p("json/params", parameters, CvO<Cva>.i);
			}
		}

		/// <summary>
		/// json/id is written even when it is empty. Address and resourceId are added only when
		/// present.
		/// </summary>
		private void AddChannelTarget(CvE c, string id, string address, string resourceId)
		{
			c.p("json/id", id, CvO<Cva>.W);
			if (!TextUtility.BU(address))
			{
				c.p("json/address", address, CvO<Cva>.W);
			}
			if (!TextUtility.BU(resourceId))
			{
				c.p("json/resourceId", resourceId, CvO<Cva>.W);
			}
		}

		private string fileWatchUrl = "https://www.googleapis.com/drive/v3/files/{0}/watch";

		private string changesWatchUrl = "https://www.googleapis.com/drive/v3/changes/watch";

		private string stopUrl = "https://www.googleapis.com/drive/v3/channels/stop";
	}

	/// <summary>
	/// The "operation" name, compared case-sensitively, selects one of four handlers, and any other
	/// name raises an OAuthException. Response is passed to dvf.A before the handler runs. Each
	/// returned row then comes back through HandleResponse, which passes it to dvf.o and emits it
	/// with PB.
	/// </summary>
	internal class OAuthOperation : ProviderBase, IOperation, CPg
	{
		public void HandleResponse(ChangeRow c)
		{
			dvf.o(c);
			this.Context.PB();
		}

		public string Label()
		{
			string result = null;
			return result;
		}

		public void Execute(OperationContext c)
		{
			this.Initialize(c);
			string operation = c.GJ("operation");
			IOperation handler = null;
			if (operation.Equals("googleauthGetOAuthAccessToken"))
			{
				handler = new dId();
			}
			else if (operation.Equals("googleauthGetOAuthAuthorizationURL"))
			{
				handler = new dIb();
			}
			else if (operation.Equals("googleauthRevokeToken"))
			{
				handler = new dIf();
			}
			else if (operation.Equals("googleauthGetAuthenticatedUserInfo"))
			{
				handler = new dIj();
			}
			else
			{
				throw LocalizedMessages.CreateException("OAuthException", "Unknown operation: {0}", new object[]
				{
					operation
				});
			}
			dvf.A(this.Response);
			try
			{
				c.Ma(handler, this.Response, this);
			}
			catch (NotImplementedFeatureException ex)
			{
				// A failure whose message contains "401 Unauthorized" is turned into a localized
				// 401 error. All other failures propagate unchanged.
				if (ex.j().Contains("401 Unauthorized"))
				{
					throw LocalizedMessages.CreateException("401", "Authorization process failed. Please check for missing or invalid OAuth credentials.", new object[0]);
				}
				throw ex;
			}
		}
	}

	/// <summary>
	/// Fills Response with query, ordering, limit, paging and team drive values, then runs the
	/// table's Select operation with this object as the callback.
	/// </summary>
	internal class ListFilesOperation : ProviderBase, IOperation, CPg
	{
		public string Label()
		{
			string result = null;
			return result;
		}

		public void Execute(OperationContext c)
		{
			this.PrepareQuery(c, OperationType.Select);
			this.ApplyFilterValues(this.QueryRequest.fL());
			if (!TextUtility.BU(c.GJ("StaticMIMEType")))
			{
				this.QueryBuilder.SetMimeType(c.GJ("StaticMIMEType"));
			}
			// A "Query" value given in the WHERE clause replaces the generated filter entirely.
			string query = CLH.NQ(this.Query.D().fL(), "Query");
			if (TextUtility.BU(query))
			{
				this.Response.BP("Query", this.QueryBuilder.BuildQuery());
			}
			else
			{
				this.Response.BP("Query", query);
			}
			this.Response.BP("OrderBy", this.QueryBuilder.BuildOrderBy(this.Query.D()));
			// Limit is passed only when IsValid, that is, when no condition was left out of the
			// server query.
			if (this.QueryBuilder.IsValid())
			{
				this.Response.BP("Limit", string.Concat(this.Query.D().V()));
			}
			string nextPage = c.GJ("rows@next");
			if (!TextUtility.BU(nextPage))
			{
				// The paging string must hold at least three "||"-separated parts. For example,
				// "100||tokB||tokA" gives ResultsSoFar 100, NextPageToken tokB and OldPageToken
				// tokA.
				string[] parts = TextUtility.MS(nextPage, "||");
				this.Response.BP("ResultsSoFar", parts[0]);
				this.Response.BP("NextPageToken", parts[1]);
				this.Response.BP("OldPageToken", parts[2]);
			}
			if (this.QueryBuilder.HasTeamDrive())
			{
				this.Response.BP("TeamDriveId", this.QueryBuilder.GetTeamDriveId());
			}
			c.Ma(this.CreateOperation(this.QueryRequest.W(), OperationType.Select), this.Response, this);
		}

		/// <summary>
		/// Packs the paging state in the same three-part format that Execute splits. It writes it
		/// only when a next page token exists, so the last page leaves rows@next unset.
		/// </summary>
		public void HandleResponse(ChangeRow c)
		{
			string nextPageToken = c.dU("NextPageToken");
			string oldPageToken = c.dU("OldPageToken");
			if (!TextUtility.BU(nextPageToken))
			{
				this.Context.hz("rows@next", c.dU("ResultsSoFar") + "||" + nextPageToken + "||" + oldPageToken);
			}
			this.Context.PB();
		}
	}

	/// <summary>
	/// Builds the operation named by "operation" with the Execute kind and refuses CreateFolder,
	/// UploadFile, UploadFileStorage and EmptyTrash when the connection's kI check for
	/// ConnectionKind.w is false. A refusal raises a LicenseErrors error; otherwise the operation
	/// runs with Response.
	/// </summary>
	internal class OperationValidator : ProviderBase, IOperation
	{
		public string Label()
		{
			string result = null;
			return result;
		}

		public void Execute(OperationContext c)
		{
			this.Initialize(c);
			bool canModify = this.Connection.kI(ConnectionKind.w);
			bool canEmptyTrash = this.Connection.kI(ConnectionKind.w);
			string name = c.GJ("operation");
			IOperation operation = this.CreateOperation(name, OperationType.Execute);
			string denied = "";
			if (operation is CreateFolderOperation && !canModify)
			{
				denied = "CreateFolder";
			}
			else if (operation is dIC && !canModify)
			{
				denied = "UploadFile";
			}
			else if (operation is dqj && !canModify)
			{
				denied = "UploadFileStorage";
			}
			else if (operation is EmptyTrashOperation && !canEmptyTrash)
			{
				denied = "EmptyTrash";
			}
			if (!TextUtility.BU(denied))
			{
				throw LicenseErrors.x(denied, "The provider does not allow the \"{0}\" operation.", new object[]
				{
					denied
				});
			}
			c.Bw(operation, this.Response);
		}
	}

	/// <summary>
	/// Forces Limit to "1" and runs the list operation directly, without preparing a query.
	/// </summary>
	internal class PeekOperation : ProviderBase, IOperation
	{
		public string Label()
		{
			string result = null;
			return result;
		}

		public void Execute(OperationContext c)
		{
			this.Initialize(c);
			this.Response.BP("Limit", "1");
			c.Bw(new ListResourcesOperation(), this.Response);
		}
	}

	/// <summary>
	/// Prepares an Update statement, copies its values into Response, and runs the table's Update
	/// operation wrapped in dbf.
	/// </summary>
	internal class TrashOperation : ProviderBase, IOperation
	{
		public string Label()
		{
			string result = null;
			return result;
		}

		public void Execute(OperationContext c)
		{
			this.PrepareQuery(c, OperationType.Update);
			this.ApplyItemValues();
			c.Bw(new dbf(this.CreateOperation(this.QueryRequest.W(), OperationType.Update)), this.Response);
		}
	}
}

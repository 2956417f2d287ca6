/*
 * Three list activities share one flow from ListOperationBase: Prepare runs first, then RunBatch,
 * and the single-item path runs only when RunBatch returns false. The delete and insert activities
 * pick the list whose tablename equals the requested table, ignoring case. They fill Parameters
 * from the columns that GetColumnsOperation returns and pass Parameters to DeleteItemCall or
 * InsertItemCall; after a batch they hand Rows to ProcessResponse instead. ListOperation maps an
 * operationname to a concrete activity, resolves the library and list names first, and passes the
 * resulting rows on through ProcessPages. AddRow appends converted rows to the shared Rows
 * collection whenever this object is given as host.
 */
using System;

namespace Inventory.Records
{
	/// <summary>
	/// Removes one list item by its key column value, or a set of items when RunBatch takes the
	/// batch path.
	/// </summary>
	internal class DeleteItemOperation : ListOperationBase, IActivity, IListHost {
		public void Run(ActivityContext context) {
			LanguageService language;
			ParameterBag query;
			ParameterBag connection;
			string operationName;
			string itemId;
			string listName;
			bool batched;
			// Prepare must come first because it sets Context and a new Parameters, which RunBatch
			// and every Parameters write below rely on.
			Prepare(context);

			// RunBatch compares against this exact text to choose delete mode and read the
			// DELETESELECT query value.
			operationName = "spsDelete";
			language = (LanguageService)context.gg("language.service");
			query = language.WJ("_query");
			connection = language.WJ("_connection");
			// Stays empty only if no column is flagged as a key, in which case an empty itemid is
			// sent.
			itemId = "";

			listName = context.gU("table");
			// A null table stops the run before any batch or list lookup takes place.
			if (listName == null) throw ErrorFactory.t("Delete", "The list must be specified.");

			batched = false;
			// RunBatch casts this host to DeleteItemOperation to read continueonerror, so the host
			// passed here has to be this class.
			batched = RunBatch(operationName, this);
			// A true result means the batch call already ran and Rows holds its responses, so the
			// else branch only turns them into results through ProcessResponse.
			if (batched == false) {
				// Retrieve the item list from the database.
				ParameterBag listQuery = context.WU();
				listQuery.SR("connectionobject", connection.gR("connectionobject"));
				listQuery.SR("query:table", listName);
				// The loop below keeps the first returned list whose tablename matches the
				// requested name, ignoring case.
				ParameterBag[] lists = ((ActivityRunner)(object)context).UX((IActivity)new GetListsQuery(), listQuery);

				string internalName = null;
				string baseTemplate = "";
				for (int index = 0; index < lists.Length; index++) {
					ParameterBag list = lists[index];
					// If no list matches, internalName stays null and is still written as the list
					// parameter.
					if (list.gR("tablename").ToLower().Equals(listName.ToLower())) {
						internalName = list.gR("internaltablename");
						baseTemplate = list.gR("basetemplate");
						break;
					}
				}

				// Get a list of all columns for the list.
				ParameterBag[] columns = ((ActivityRunner)(object)context).UX((IActivity)new GetColumnsOperation(), listQuery);
				for (int index = 0; index < columns.Length; index++) {
					ParameterBag column = columns[index];
					// The value for each column is looked up under the name ListUtil.Ks derives
					// from ColumnName, not under ColumnName itself.
					string columnName = column.gR("ColumnName");
					string valueName = ListUtil.Ks(columnName);

					// This is the field to use...
					if (ListUtil.x(column.gR("iskey"), false)) {
						if (context.gU(valueName) != null) {
							itemId = context.gU(valueName);
						} else {
							// When context.gU returns null for the key column's value name, the
							// run throws an error naming both the column and the list, and no
							// delete call is made.
							throw ErrorFactory.t("SharePoint Exception", "Specify the {0} to delete data from {1}.", columnName, listName);
						}

						break;
					}
				}

				Parameters.SR("itemid", itemId);
				// fileref is copied into Parameters only when ListUtil.KX returns false for its
				// value.
				if (ListUtil.KX(context.gU("fileref")) == false) {
					Parameters.SR("fileref", context.gU("fileref"));
				}
				Parameters.SR("list", internalName);
				((ActivityRunner)(object)context).UT((IActivity)new DeleteItemCall(), Parameters);

			} else
				this.ProcessResponse(Rows);

		}
		public string GetDescription() {
			DescriptionBuilder builder;
			builder = new DescriptionBuilder();
			// Builds the self-description as markup lines: one info element wrapping an input for
			// Id, an input for FileRef and a wildcard output.
			builder.gA("<rsb:info" + "                     " + "desc='Deletes am item from the SharePoint list.'" + ">");
			builder.gA("<input" + " " + "name='Id'" + "              " + "desc='The Id of the list item to be deleted.'" + " />");
			builder.gA("<input" + " " + "name='FileRef'" + "         " + "desc='A reference to the file to delete if deleting items from a document library.'" + " />");
			builder.gA("<output" + " " + "name='" + "*" + "'" + "              " + "desc='The results from the delete operation.'" + " />");
			builder.gA("</rsb:info" + ">");
			return builder.ToString();
		}
		/// <summary>
		/// Used when this object is the host of a nested activity: each row is converted through
		/// IRowFactory and appended to Rows, which ProcessResponse reads after a batch.
		/// </summary>
		public void AddRow(ParameterBag row) {
			DataRow dataRow;
			dataRow = ((IRowFactory)(object)row).a();
			Rows.Add((object)dataRow);

		}
		public DeleteItemOperation() {
		}
	}

	/// <summary>
	/// Adds an item from the writable column values present on the context, or many items when
	/// RunBatch takes the batch path.
	/// </summary>
	internal class InsertItemOperation : ListOperationBase, IActivity, IListHost {
		public void Run(ActivityContext context) {
			LanguageService language;
			ParameterBag query;
			ParameterBag connection;
			string operationName;
			string itemId;
			string listName;
			bool batched;
			Prepare(context);

			// RunBatch compares against this exact text to choose insert mode and read the
			// INSERTSELECT query value.
			operationName = "spsInsert";
			language = (LanguageService)context.gg("language.service");
			query = language.WJ("_query");
			connection = language.WJ("_connection");
			// Read before the batch check and written to Parameters as id once the list lookup is
			// done.
			itemId = context.gU("id");

			listName = context.gU("table");
			if (listName == null) throw ErrorFactory.t("Insert", "The list in which the item is to be inserted must be specified.");

			batched = false;
			// RunBatch casts this host to InsertItemOperation to read continueonerror.
			batched = RunBatch(operationName, this);
			if (batched == false) {
				// Retrieve the item list from the database.
				ParameterBag listQuery = context.WU();
				listQuery.SR("connectionobject", connection.gR("connectionobject"));
				listQuery.SR("query:table", listName);
				ParameterBag[] lists = ((ActivityRunner)(object)context).UX((IActivity)new GetListsQuery(), listQuery);

				string internalName = null;
				for (int index = 0; index < lists.Length; index++) {
					ParameterBag list = lists[index];
					// If no list matches, internalName stays null and is still written as the list
					// parameter.
					if (list.gR("tablename").ToLower().Equals(listName.ToLower())) {
						internalName = list.gR("internaltablename");
						break;
					}
				}

				Parameters.SR("id", itemId);
				Parameters.SR("list", internalName);

				// Pass every writable column that has a value.
				ParameterBag[] columns = ((ActivityRunner)(object)context).UX((IActivity)new GetColumnsOperation(), listQuery);
				for (int index = 0; index < columns.Length; index++) {
					ParameterBag column = columns[index];
					string columnName = column.gR("ColumnName");
					string valueName = ListUtil.Ks(columnName);

					// A column is passed only when BoolHelper.e returns false for IsReadOnly and a
					// value exists under its derived name; it then writes name#, value# and
					// format# entries in that order, taken from internalcolumnname, the value and
					// systemdatatype.
					if (!BoolHelper.e(column.gR("IsReadOnly")) && context.gU(valueName) != null) {
						Parameters.SR("name#", column.gR("internalcolumnname"));
						Parameters.SR("value#", context.gU(valueName));
						Parameters.SR("format#", column.gR("systemdatatype"));
					}
				}

				((ActivityRunner)(object)context).UT((IActivity)new InsertItemCall(), Parameters);

			} else
				this.ProcessResponse(Rows);

		}
		public string GetDescription() {
			DescriptionBuilder builder;
			builder = new DescriptionBuilder();
			builder.gA("<rsb:info" + "                     " + "desc='Insert an item in the SharePoint list.'" + ">");
			builder.gA("<input" + " " + "name='" + "*" + "'" + "               " + "desc='The columns to be updated.'" + " />");
			builder.gA("<output" + " " + "name='" + "*" + "'" + "              " + "desc='The Id and other results from the insert.'" + " />");
			builder.gA("</rsb:info" + ">");
			return builder.ToString();
		}
		public void AddRow(ParameterBag row) {
			DataRow dataRow;
			dataRow = ((IRowFactory)(object)row).a();
			Rows.Add((object)dataRow);

		}
		public InsertItemOperation() {
		}
	}

	/// <summary>
	/// Runs a named list operation after resolving the library and list names, then passes its rows
	/// on with paging.
	/// </summary>
	internal class ListOperation : ListOperationBase, IActivity, IListHost {
		/// <summary>
		/// Each name is compared exactly, including case, against the fixed set below, and each
		/// call builds a new instance. For example, spsUpdateItem yields an UpdateItemCall, while
		/// an unmapped name throws MappingException instead of returning null.
		/// </summary>
		public static IActivity CreateOperation(string operationName) {
			IActivity operation = (IActivity)null;
			if (operationName.Equals("spsListDocuments")) {
				operation = (IActivity)new ListDocumentsOperation();
			} else if (operationName.Equals("spsListItems")) {
				operation = (IActivity)new ListItemsOperation();
			} else if (operationName.Equals("spsAddFolder")) {
				operation = (IActivity)new AddFolderOperation();
			} else if (operationName.Equals("spsDescribeList")) {
				operation = (IActivity)new DescribeListOperation();
			} else if (operationName.Equals("spsListLists")) {
				operation = (IActivity)new ListListsOperation();
			} else if (operationName.Equals("spsListRoles")) {
				operation = (IActivity)new ListRolesOperation();
			} else if (operationName.Equals("spsAddRoles")) {
				operation = (IActivity)new AddRolesOperation();
			} else if (operationName.Equals("spsUpdateRole")) {
				operation = (IActivity)new UpdateRoleOperation();
			} else if (operationName.Equals("spsDeleteRole")) {
				operation = (IActivity)new DeleteRoleOperation();
			} else if (operationName.Equals("spsUpdateItem")) {
				operation = (IActivity)new UpdateItemCall();
			} else if (operationName.Equals("spsUploadDocument")) {
				operation = (IActivity)new UploadDocumentOperation();
			} else if (operationName.Equals("spsDownloadDocument")) {
				operation = (IActivity)new DownloadDocumentOperation();
			} else if (operationName.Equals("spsCheckInDocument")) {
				operation = (IActivity)new CheckInDocumentOperation();
			} else if (operationName.Equals("spsCheckOutDocument")) {
				operation = (IActivity)new CheckOutDocumentOperation();
			} else if (operationName.Equals("spsCopyDocument")) {
				operation = (IActivity)new CopyDocumentOperation();
			} else if (operationName.Equals("spsDeleteDocument")) {
				operation = (IActivity)new DeleteDocumentOperation();
			} else if (operationName.Equals("spsListUsers")) {
				operation = (IActivity)new ListUsersOperation();
			} else if (operationName.Equals("spsAddUsersToGroup")) {
				operation = (IActivity)new AddUsersToGroupOperation();
			} else if (operationName.Equals("spsAddUsersToRole")) {
				operation = (IActivity)new AddUsersToRoleOperation();
			} else if (operationName.Equals("spsUpdateUser")) {
				operation = (IActivity)new UpdateUserOperation();
			} else if (operationName.Equals("spsDeleteUser")) {
				operation = (IActivity)new DeleteUserOperation();
			} else if (operationName.Equals("spsDeleteUserFromGroup")) {
				operation = (IActivity)new DeleteUserFromGroupOperation();
			} else if (operationName.Equals("spsDeleteUserFromRole")) {
				operation = (IActivity)new DeleteUserFromRoleOperation();
			} else if (operationName.Equals("spsAddAttachment")) {
				operation = (IActivity)new AddAttachmentOperation();
			} else if (operationName.Equals("spsListAttachments")) {
				operation = (IActivity)new ListAttachmentsOperation();
			} else if (operationName.Equals("spsDeleteAttachment")) {
				operation = (IActivity)new DeleteAttachmentOperation();
			} else if (operationName.Equals("spsDiscardCheckOutDocument")) {
				operation = (IActivity)new DiscardCheckOutOperation();
			} else if (operationName.Equals("spsListVersions")) {
				operation = (IActivity)new ListVersionsOperation();
			} else if (operationName.Equals("spsGetOnlineCookie")) {
				operation = (IActivity)new GetCookieOperation();
			} else if (operationName.Equals("spsListGroups")) {
				operation = (IActivity)new ListGroupsOperation();
			} else if (operationName.Equals("spsAddGroups")) {
				operation = (IActivity)new AddGroupsOperation();
			} else if (operationName.Equals("spsUpdateGroup")) {
				operation = (IActivity)new UpdateGroupOperation();
			} else if (operationName.Equals("spsDeleteGroup")) {
				operation = (IActivity)new DeleteGroupOperation();
			} else {
				throw new MappingException("operation", "The operation [" + operationName + "] has not been mapped.");
			}

			return operation;

		}
		public void Run(ActivityContext context) {
			LanguageService language;
			ParameterBag query;
			ParameterBag connection;
			string library;
			string subPath;
			string listName;
			string operationName;
			Prepare(context);

			language = (LanguageService)context.gg("language.service");
			query = language.WJ("_query");
			connection = language.WJ("_connection");

			// A missing library becomes an empty string so that the slash tests below never run on
			// null.
			library = context.gU("library") == null ? "" : context.gU("library");
			subPath = "";

			// The split happens only when the first slash is neither the first nor the last
			// character, so Docs/Reports splits while /Docs and Docs/ do not. StringUtil.r gets
			// the position just past that slash for subPath, and StringUtil.L gets the range from
			// 0 to the slash for library.
			if (library.IndexOf("/") > 0 && library.IndexOf("/") < (library.Length - 1)) {
				subPath = StringUtil.r(library, library.IndexOf("/") + 1);
				library = StringUtil.L(library, 0, library.IndexOf("/"));
			}

			if (!ListUtil.KX(library)) {
				// Locate the defaultviewurl, if applicable.
				Parameters.SR("connectionobject", connection.gR("connectionobject"));
				// Rows is cleared before each nested call because this object is the host and
				// AddRow appends to Rows, so leftover rows would mix with the new list results.
				Rows.Clear();
				((ActivityRunner)(object)context).kg((IActivity)new GetListsQuery(), Parameters, (IListHost)this);

				for (int index = 0; index < Rows.x(); index++) {
					DataRow list = (DataRow)Rows.u(index);
					string tableName = list.u("tablename");
					if (tableName.ToLower().Equals(library.ToLower())) {
						// The library is rewritten only for a DocumentLibrary whose defaultviewurl
						// contains /Forms/ after its first character. The text passed to
						// StringUtil.L runs from position 1 to /Forms, is cut past its last slash
						// when it holds one and does not end with a slash, and gets any subPath
						// added back.
						if ("DocumentLibrary".Equals(list.u("basetemplate")) && !ListUtil.KX(list.u("defaultviewurl"))) {
							string viewUrl = list.u("defaultviewurl");
							if (viewUrl.IndexOf("/Forms/") > 0) {
								library = StringUtil.L(viewUrl, 1, viewUrl.IndexOf("/Forms"));
								if (library.IndexOf("/") > -1 && library.EndsWith("/") == false)
									library = StringUtil.r(library, library.LastIndexOf("/") + 1);

								if (subPath.Length > 0)
									library = library + "/" + subPath;

								Parameters.SR("library", library);
							}
						}
						// The search stops at the first name match, even when that list is not a
						// document library or has no defaultviewurl.
						break;
					}
				}
			}

			listName = context.gU("list");
			// A given list name is matched against the lists to store its internaltablename under
			// list; when nothing matches, list keeps its earlier value.
			if (!ListUtil.KX(listName)) {
				// Map the table name to the internaltablename for later...
				Parameters.SR("connectionobject", connection.gR("connectionobject"));
				Parameters.SR("table", listName);
				Rows.Clear();
				((ActivityRunner)(object)context).kg((IActivity)new GetListsQuery(), Parameters, (IListHost)this);

				for (int index = 0; index < Rows.x(); index++) {
					DataRow list = (DataRow)Rows.u(index);
					if (list.u("tablename").ToLower().Equals(listName.ToLower())) {
						Parameters.SR("list", list.u("internaltablename"));
						break;
					}
				}

			}

			// Determine the nextpage argument.
			operationName = context.gU("operationname");
			// The paging token stored as rows@next is passed to the operation as nextpage.
			Parameters.SR("nextpage", Parameters.gR("rows@next"));

			// Create the executor and run the operation...
			Rows.Clear();
			((ActivityRunner)(object)context).kg(CreateOperation(operationName), Parameters, (IListHost)this);

			// A limit in the query sets counter; otherwise counter stays -1.
			if (query != null && !ListUtil.KX(query.gR("limit"))) {
				counter = ListUtil.KL(query.gR("limit"));
			}

			ProcessPages();

		}
		/// <summary>
		/// Builds one output row per collected row and sets rows@next from that row's nextpage
		/// before each Context.WS call. When ListUtil.ua splits nextpage on a newline into exactly
		/// two parts and ListUtil.KL gives the second part equal to counter, Context.WS is called
		/// without setting rows@next and the loop ends, so any later rows are not passed on.
		/// </summary>
		public void ProcessPages() {
			for (int index = 0; index < Rows.x(); index++) {
				DataRow row = (DataRow)Rows.u(index);
				DataRow output = ((IRowFactory)(object)Context.Wk()).a();
				output.h(row.o());
				if (!ListUtil.KX(row.u("nextpage"))) {
					string[] parts = ListUtil.ua(row.u("nextpage"), "\n");
					if (parts.Length == 2) {
						int position = ListUtil.KL(parts[1]);
						if (position == counter) {
							Context.WS();
							break;
						}
					}
				}

				Context.Uc("rows@next", row.u("nextpage"));

				Context.WS();

			}

		}
		public string GetDescription() {
			DescriptionBuilder builder;
			builder = new DescriptionBuilder();
			builder.gA("<rsb:info" + "                     " + "desc='Executes a stored procedure.'" + ">");
			builder.gA("<input" + " " + "name='operationname'" + "   " + "desc='The name of the operation being executed.'" + " " + "required='true' />");
			builder.gA("<input" + " " + "name='" + "*" + "'" + "               " + "desc='Inputs may vary for various operations.' />");
			builder.gA("<output" + " " + "name='id'" + "             " + "desc='Id of the returned entity.' />");
			builder.gA("<output" + " " + "name='" + "*" + "'" + "              " + "desc='Entities may be returned with many values.' />");
			builder.gA("</rsb:info" + ">");
			return builder.ToString();
		}
		/// <summary>
		/// Appends each row from a nested activity to Rows, which Run clears before each call and
		/// ProcessPages reads.
		/// </summary>
		public void AddRow(ParameterBag row) {
			DataRow dataRow;
			dataRow = ((IRowFactory)(object)row).a();
			Rows.Add((object)dataRow);
		}

		/// <summary>
		/// The page position at which ProcessPages stops; it stays -1 unless a limit is given.
		/// </summary>
		private int counter = -1;

		public ListOperation() {
		}
	}
}

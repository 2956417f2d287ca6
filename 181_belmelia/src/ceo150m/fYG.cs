/*
 * Runs one named mail-server operation, chosen by the operationname input. aI reads the connection
 * and query records from the language.service object. PrepareInputs then copies the inputs that
 * operation needs onto P, and C builds the matching implementation, which context.hd runs with P
 * and this instance. aZ writes the non-empty ews:* values of a row it is given to the output.
 * PrepareInputs and C carry the same six operation names, so a new operation must be added to
 * both, or one of them throws fUd.
 */
namespace ceo150m {
	using Microsoft.VisualBasic;
	using System;
	using System.Net.Mail;
	using System.Xml.Serialization;



	/// <summary>
	/// Runs one of several named operations against an Exchange server.
	/// </summary>
	internal class fYG : fYE, sf,IY {

	/// <summary>
	/// Connection record from language.service. The create and update branches read its
	/// connectionobject attribute, so aI must set it before PrepareInputs runs.
	/// </summary>
	private fKd connection;
	private fNh context;
	/// <summary>
	/// Query record whose table and EXCHANGE_* attributes drive the folder operations.
	/// </summary>
	private fKd query;

		/// <summary>
		/// Gets the implementation that corresponds to the 
		/// operation passed in.
		/// </summary>
		/// <param name="operation">The name of the operation.</param>
		/// <returns>The implementation of the operation.</returns>
		public static sf C(string operation) {
			sf result = null;

			// Names are matched with case-sensitive string.Equals, so a differently cased name is
			// not found. A null operation fails on the Equals call with a NullReferenceException.
			if(operation.Equals("ewsSendItem")) {
				result = new fGT();
			}
			else if(operation.Equals("ewsCreateFolder")) {
				result = new fGf();
			}
			else if(operation.Equals("ewsUpdateFolder")) {
				result = new fGQ();
			}
			else if(operation.Equals("ewsDeleteFolder")) {
				result = new fGN();
			}
			else if(operation.Equals("ewsGetUserOofSettings")) {
				result = new fGb();
			}
			else if(operation.Equals("ewsGetAttachment")) {
				result = new fGr();
			}
			else {
				// aI never gets here with an unknown name, because PrepareInputs throws the same
				// error for it first.
				throw new fUd("operation", "The operation [" + operation + "] has not been mapped.");
			}

			return result;
		}

		/// <summary>
		/// Executes the operation named in the inputs.
		/// </summary>
		/// <param name="executionContext"></param>
		public void aI(fNh executionContext) {
			context = executionContext;
			e(context);

			fdI languageService = (fdI)executionContext.VL("language.service");
			connection = languageService.Vh("_connection");
			// Both records must be loaded before PrepareInputs, which reads query and connection
			// in its folder branches.
			query = languageService.Vh("_query");

			string operationName = context.Vs("operationname");
			PrepareInputs(operationName);

			// url is set after PrepareInputs, so every operation gets the server input, including
			// those whose branch does not set it.
			this.P.SetAttr("url", context.Vs("server"));
			this.Q.Clear();

			// C receives the same name that PrepareInputs already accepted, so it always finds a
			// mapping here.
			executionContext.hd(C(operationName), this.P, this);
		}

		private void PrepareInputs(string operation) {
			if(operation.Equals("ewsSendItem")) {
				// ItemId and ItemChangeKey are both required. The first one missing stops the send
				// with fUd before anything is set on P.
				if(fQd.nQ(context.Vs("ItemId"))) {
					throw new fUd("ExchangeError", "ItemdId is required to send an item.");
				}
				else if(fQd.nQ(context.Vs("ItemChangeKey"))) {
					throw new fUd("ExchangeError", "ItemdChangeKey is required to send an item.");
				}
				this.P.SetAttr("itemid", context.Vs("ItemId"));
				this.P.SetAttr("itemchangekey", context.Vs("ItemChangeKey"));
			}
			else if(operation.Equals("ewsCreateFolder")) {
				string table = query.GetAttr("table");

				fKd tableInfo = context.VM();
				tableInfo.SetAttr("query:table", table);
				tableInfo.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
				// Column metadata comes from context.KV, with tableInfo naming the table and the
				// connection object. Only the columns named in the spec below are sent.
				fKd[] columns = context.KV(new sN(), tableInfo);

				this.P.SetAttr("url", context.Vs("server"));
				this.P.SetAttr("foldername", query.GetAttr("table"));

				string spec = query.GetAttr("EXCHANGE_Add");
				if(fQd.nQ(spec)) {
					throw new fUd("ExchangeError", "You must specify column(s) to update");
				}

				// EXCHANGE_Add is names, then "|", then values, each part comma separated. For
				// example, "DisplayName,Foo|Inbox2,Bar" pairs DisplayName with Inbox2 and Foo with
				// Bar. Values are paired with names by position, so the spec needs both parts and
				// one value per name.
				string[] names = fQd.S(fQd.S(spec, false, "|")[0], false, ",");
				string[] values = fQd.S(fQd.S(spec, false, "|")[1], false, ",");

				foreach(fKd column in columns) {
					// A result of -1 means the column is not in the spec and is skipped. Otherwise
					// index points to the column's name and value in the spec.
					int index = fYE.f(names, column.GetAttr("columnname").ToString());

					if(index > -1) {
						string xpath = column.GetAttr("other:XPath");
						// A column without other:XPath gets a path built from fYE.J(table), "/"
						// and the spec name.
						xpath = fQd.nQ(xpath) ? fYE.J(table) + "/" + names[index] : xpath;

						// The same "#"-suffixed keys are set once for each matching column, in
						// column metadata order rather than spec order.
						this.P.SetAttr("fieldotherxpath#", xpath);
						this.P.SetAttr("fieldotherindex#", fQd.tb(column.GetAttr("other:FieldIndex"), ""));
						this.P.SetAttr("fieldname#", names[index]);
						this.P.SetAttr("fieldvalue#", values[index]);
					}
				}
			}
			else if(operation.Equals("ewsUpdateFolder")) {
				string table = query.GetAttr("table");

				fKd tableInfo = context.VM();
				tableInfo.SetAttr("query:table", table);
				tableInfo.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
				fKd[] columns = context.KV(new sN(), tableInfo);

				this.P.SetAttr("url", context.Vs("server"));
				// Update and delete pass the table name lower-cased, while create passes it as
				// written.
				this.P.SetAttr("foldername", table.ToLower());
				string folderId = context.Vs("FolderId");
				this.P.SetAttr("folderid", folderId);

				string changeKey = query.GetAttr("EXCHANGE_FolderChangeKey");
				if(fQd.nQ(changeKey)) {
					// When the query has no EXCHANGE_FolderChangeKey, the key is obtained through
					// t with the table and FolderId.
					changeKey = t(table, folderId);
				}
				this.P.SetAttr("folderchangekey", changeKey);

				string spec = query.GetAttr("EXCHANGE_Update");
				if(fQd.nQ(spec)) {
					throw new fUd("ExchangeError", "You must specify column(s) to update");
				}

				string[] names = fQd.S(fQd.S(spec, false, "|")[0], false, ",");
				string[] values = fQd.S(fQd.S(spec, false, "|")[1], false, ",");

				foreach(fKd column in columns) {
					int index = fYE.f(names, column.GetAttr("columnname").ToString());

					if(index > -1) {
						string xpath = column.GetAttr("other:XPath");
						xpath = fQd.nQ(xpath) ? fYE.J(table) + "/" + names[index] : xpath;

						this.P.SetAttr("fieldotherxpath#", xpath);
						this.P.SetAttr("fieldotherindex#", fQd.tb(column.GetAttr("other:FieldIndex"), ""));
						// Unlike create, update also sends each column's other:FieldURI.
						this.P.SetAttr("fieldotheruri#", column.GetAttr("other:FieldURI"));
						this.P.SetAttr("fieldname#", names[index]);
						this.P.SetAttr("fieldvalue#", values[index]);
					}
				}
			}
			else if(operation.Equals("ewsDeleteFolder")) {
				string table = query.GetAttr("table");

				this.P.SetAttr("url", context.Vs("server"));
				this.P.SetAttr("foldername", table.ToLower());
				// Delete sends the folder's id, change key and parent folder name, but no field
				// list.
				this.P.SetAttr("parentfoldername", query.GetAttr("EXCHANGE_ParentFolderName"));
				this.P.SetAttr("folderid", context.Vs("FolderId"));

				string changeKey = query.GetAttr("EXCHANGE_FolderChangeKey");
				if(fQd.nQ(changeKey)) {
					changeKey = t(table, context.Vs("FolderId"));
				}
				this.P.SetAttr("folderchangekey", changeKey);
			}
			else if(operation.Equals("ewsGetUserOofSettings")) {
				this.P.SetAttr("OofUser", context.Vs("User"));
				this.P.SetAttr("ImpersonationUser", context.Vs("ImpersonationUser"));
			}
			else if(operation.Equals("ewsGetAttachment")) {
				this.P.SetAttr("AttachmentIds", context.Vs("AttachmentIds"));
				this.P.SetAttr("IncludeMimeContent", context.Vs("IncludeMimeContent"));
				this.P.SetAttr("BodyType", context.Vs("BodyType"));
			}
			else {
				throw new fUd("operation", "The operation [" + operation + "] has not been mapped.");
			}
		}

		/// <summary>
		/// Provides info describing the operation.
		/// </summary>
		public string KI() {
			fjP info = new fjP();
			info.dX("<rsb:info                     desc='Executes on of many operations against an Exchange Server.'>");
			info.dX("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.dX("<output name='*'              desc='Outputs may vary for various operations.' />");
			info.dX("</rsb:info>");

			string result = info.ToString();

			return result;
		}

		/// <summary>
		/// Pushes the values of a returned row to the output.
		/// </summary>
		/// <param name="row"></param>
		public void aZ(fKd row) {
			string name;
			string[] names = row.ListAttrs("ews:*");

			for(int index = 0; index < names.Length; index++) {
				name = names[index];

				// Attributes with no value are left out. The rest are written under the name that
				// fcM.B(name, 4) returns.
				if(!fQd.nQ(row.GetAttr(name))) {
					context.KK(fcM.B(name, 4), row.GetAttr(name));
				}
			}

			// VK is called once per row, after all of the row's values are written.
			context.VK();
		}
	}
}

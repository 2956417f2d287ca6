/*
 * Implements operations that delete items, lists, columns, groups, users and views, remove users
 * from groups and roles, discard a check-out, download files, list a list's columns and obtain an
 * authentication cookie, each as a MelmeTro.RSBOperation run through Exec with an RSBContext. Most
 * Exec methods follow one pattern: build a client, hand it to Qjl.Y, check required inputs with
 * Qjl.k, send the request in a try block, call Qjl.L and push output rows. In that block, QNs
 * errors go through Qjl.X and then Qjl.T, and RSBException is rethrown after Qjl.X. Classes that
 * pass themselves to their client also implement a callback interface, and the callbacks that
 * contain code fill fields Exec reads later or write rows themselves. SPColumnInfo holds one
 * column and sorts by Name for the column listing.
 */
using System;
using MelmeTro;

namespace dwo230R{
   /// <summary>
   /// Deletes one item by ID, with an optional FileRef, or several items whose field values come
   /// from indexed inputs. The itemCount field tells jt which of the two modes produced the
   /// response.
   /// </summary>
   internal class SPDeleteItem : MelmeTro.RSBOperation, Qv {
		private MelmeTro.RSBContext currentContext;
		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			Qjy client = new Qjy((object) this);
			Qjl.Y (context, client);
			int itemIndex, fieldIndex;
			string fieldName, fieldValue;
			// When KK.F() holds, this and most other operations call KK.CU and switch the client
			// to UsePlatformHTTPClient=true. The two download operations throw instead.
			if (KK.F()) {
				KK.CU (context, null);
				client.T ("UsePlatformHTTPClient=true");
			}
			Qjl.k ("list", context);
			Qjl.k ("itemid", context);
			try {
				client.E (context.GetInput("list"));
				// ContinueOnError is forwarded only when the caller supplied it, so without it the
				// client keeps its own setting.
				if (!KK.aG (context.GetInput("continueonerror")))
				{
					client.T ("ContinueOnError=" + context.GetInput("continueonerror"));
				}
				// multiple items update.
				if (!KK.aG (context.GetInput("itemcount")))
				{
					// Assigning itemCount here is what moves jt into multi-item mode. It stays -1
					// when no itemcount input is given, and jt then treats the response as a
					// single delete.
					itemCount = KK.Rp (context.GetInput("itemcount"));
					for (itemIndex = 0; itemIndex < itemCount; itemIndex ++)
					{
						// clear Item
						client.A ();
						// set the number of fields
						client.I (itemIndex, context.GetInputCount ("fieldname"));
						// The loop bound is read back through client.p for this item, not from the
						// input count directly.
						for (fieldIndex = 0; fieldIndex < client.p (itemIndex); fieldIndex ++)
						{
							client.W (itemIndex, fieldIndex);
							fieldName = context.GetInput ("fieldname", fieldIndex);
							client.F (itemIndex, fieldName);
							// If the input item carries attributes named attr_<field>, the value
							// is read from that prefixed name instead, so a field called Title is
							// read from attr_Title.
							if (context.GetInputItem().ListAttrs ("attr_" + fieldName).Length > 0)
							{
								fieldName = "attr_" + fieldName;
							}
							// The value is taken at position itemIndex of the field's input, so
							// for item 1 the Title value is GetInput("Title", 1).
							fieldValue = context.GetInput (fieldName, itemIndex);
							client.b (itemIndex, fieldValue);
						}
					}
				}
				else
				{
					client.A ();
					// The single item goes at index N() - 1, after A() has run.
					itemIndex = client.N () - 1;
					client.I (itemIndex, 1);
					// ID
					client.W (itemIndex, 0);
					client.F (itemIndex, "ID");
					client.b (itemIndex, context.GetInput ("itemid"));
					// FileRef
					if (!KK.aG (context.GetInput ("fileref")))
					{
						// Re-declaring the field count as 2 makes room for FileRef at field index
						// 1, next to ID at index 0.
						client.I (itemIndex, 2);
						client.W (itemIndex, 1);
						client.F (itemIndex, "FileRef");
						client.b (itemIndex, context.GetInput ("fileref"));
					}
				}
				client.Xt (this);
				client.XE ("/soap:Envelope/soap:Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result");
				client.v ();
			}
			catch (QNs error)
			{
				Qjl.X (context, client, error);
				// In single-item mode every QNs goes on to Qjl.T. In multi-item mode, errors whose
				// g() is 909 stop after Qjl.X, and Exec goes on to Qjl.L.
				if (KK.aG (context.GetInput ("itemcount" )) || error.g () != 909)
				{
					Qjl.T (context, error);
				}
			}
			catch (MelmeTro.RSBException exception)
			{
				Qjl.X (context, client, exception);
				throw;
			}
			Qjl.L (context, client);
		}

		public string Info () {
			string info = "";
			return info;
		}

		/// <summary>
		/// Writes one output row per response result. In multi-item mode an errortext becomes
		/// Success=false with ErrorMessage, and processing continues. In single-item mode an
		/// errortext throws an RSBException with code 400, and otherwise the row reports one
		/// affected row.
		/// </summary>
		public void jt(MelmeTro.RSBContext context) {
			MelmeTro.RSBItem item = context.GetOutputItem ();
			if (itemCount > -1)
			{
				if (KK.aG (item.GetAttr ("errortext")))
				{
					context.SetOutput ("Success", "true");
				}
				else
				{
					context.SetOutput ("Success", "false");
					context.SetOutput ("ErrorMessage", item.GetAttr ("errortext"));
				}
			}
			else
			{
				if (!KK.aG (item.GetAttr ("errortext")))
				{
					throw new MelmeTro.RSBException ("400", item.GetAttr ("errortext"));
				}
				context.SetOutput ("@affectedrows", "1");
			}
			// The id column always echoes the itemid input, including in multi-item mode, where
			// itemid is not used to build the request.
			context.SetOutput ("id", context.GetInput ("itemid"));
			context.PushItem ();
		}

		/// <summary>
		/// -1 marks single-item mode. Exec replaces it only when the itemcount input is present.
		/// </summary>
		private int itemCount = -1;
		public SPDeleteItem () {}
	}

    /// <summary>
    /// Deletes the list named by the required list input and reports Success=true once the client
    /// call returns.
    /// </summary>
    internal class SPDeleteList : MelmeTro.RSBOperation {
		public void Exec (MelmeTro.RSBContext context) {
			Qja client = new Qja((object) this);
			Qjl.Y (context, client);
			if (KK.F())
			{
				KK.CU (context, null);
				client.qo ("UsePlatformHTTPClient=true");
			}
			Qjl.k ("list", context);
			try {
				client.o (context.GetInput("list"));
			}
			catch (QNs error)
			{
				Qjl.X (context, client, error);
				Qjl.T (context, error);
			}
			catch (MelmeTro.RSBException exception)
			{
				Qjl.X (context, client, exception);
				throw;
			}
			Qjl.L (context, client);
			// This row is pushed only when the try block completes or Qjl.T returns without
			// throwing.
			context.SetOutput ("Success", "true");
			context.PushItem ();
		}

		public string Info () {
			string info = "";
			return info;
		}

	}

    /// <summary>
    /// Deletes a column in three passes over one client: read the lists, read the list's columns,
    /// then send the delete. The readingLists and readingColumns flags tell jt which pass a result
    /// belongs to.
    /// </summary>
    internal class SPDeleteColumn : MelmeTro.RSBOperation, Qv {
		private bool matched = false;
		private bool listFound = false;
		private string columnName = "";
		private string listName = "";
		internal Qja client = null;
		private bool readingLists = true;
		private bool readingColumns = false;
		public void Exec (MelmeTro.RSBContext context) {
			this.client = new Qja((object) this);
			Qjl.Y (context, this.client);
			listName = context.GetInput("list");
			columnName = context.GetInput("ColumnName");
			// Exec passes itself to Xt, and jt then branches on the phase flags that Exec changes
			// between the client calls.
			this.client.Xt (this);
			this.client.T ();
			// listFound can only be set by jt while readingLists is still true, so the lookup must
			// finish before the flags change.
			if (!listFound)
			{
				throw QNQ.E ("500", "The list {0} was not found.", new string [] {listName});
			}
			// Both flags must flip before client.I runs, so that column results go to the second
			// branch of jt.
			readingLists = false ;
			readingColumns = true;
			this.client.I (listName);
			// matched is set only when a column's colname, or its displayname through KK.Rx,
			// matches ColumnName through KK.mY.
			if (!matched)
			{
				throw QNQ.E ("500", "The {0} column is not found.", new string [] {columnName});
			}
			// With both flags false, results from the delete request fall into the last branch of
			// jt, where matched is reused for the outcome.
			readingColumns = false;
			// request
			this.client.k ();
			// The column name is passed to both o and p at index 0, and N gets 0 and 1, before W
			// sends the request for listName.
			this.client.o (0, columnName);
			this.client.p (0, columnName);
			this.client.N (0, 1);
			this.client.XE ("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/DeleteFields");

			try {
				this.client.W (listName);
			}
			catch (QNs error)
			{
				Qjl.X (context, this.client, error);
				Qjl.T (context, error);
			}
			catch (MelmeTro.RSBException exception)
			{
				Qjl.X (context, this.client, exception);
				throw;
			}
		}

		public string Info () {
			string info = null;
			return info;
		}

		/// <summary>
		/// Dispatches each result by phase: lists set listFound, columns set matched, and any later
		/// result becomes the output row.
		/// </summary>
		public void jt(MelmeTro.RSBContext context) {
			MelmeTro.RSBItem item = context.GetOutputItem ();
			if (readingLists)
			{
				// The !listFound guard keeps the first match, so later titles cannot clear it.
				if (!listFound && KK.Rd (listName, item.GetAttr ("title")))
				{
					listFound = true;
				}
			}
			else if (readingColumns)
			{
				if (!matched && KK.mY (KK.Rx (item.GetAttr ("colname" ), item.GetAttr ("displayname" )), columnName, true))
				{
					matched = true;
				}
			}
			else
			{
				// In the last phase, matched holds whether KK.mY finds "failed" in
				// method.errortext, and true turns into Success=false.
				matched = KK.mY (item.GetAttr ("method.errortext"), "failed", true);
				// clear all attributes
				item.ClearAttrs ("*");
				item.SetKeyIndex (new jNy ());
				if (matched)
				{
					context.SetOutput ("Success", "false");
				}
				else
				{
					context.SetOutput ("Success", "true");
				}
				context.PushItem ();
			}
		}
	}

    /// <summary>
    /// Deletes the group named by the required name input and echoes that name with one affected
    /// row.
    /// </summary>
    internal class SPDeleteGroup : MelmeTro.RSBOperation {
		public void Exec (MelmeTro.RSBContext context) {
			client = new Qjj ();
			Qjl.Y (context, client);
			if (KK.F())
			{
				KK.CU (context, null);
				client.qo ("UsePlatformHTTPClient=true");
			}

			Qjl.k ("name", context);
			try {
				client.SA(context.GetInput("name"));
			}
			catch (QNs error)
			{
				Qjl.X (context, client, error);
				Qjl.T (context, error);
			}
			catch (MelmeTro.RSBException exception)
			{
				Qjl.X (context, client, exception);
				throw;
			}
			// The row is pushed before Qjl.L runs here, the reverse of the order used by
			// SPDeleteList.
			context.SetOutput ("@affectedrows", "1");
			context.SetOutput("name", context.GetInput("name"));
			context.PushItem ();
			Qjl.L (context, client);
		}

		public string Info () {
			string info = "";
			return info;
		}

		private Qjj client;
	}

    /// <summary>
    /// Deletes the user given by the required loginname input and echoes the login name with one
    /// affected row.
    /// </summary>
    internal class SPDeleteUser : MelmeTro.RSBOperation, Qll {
		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			client = new Qjj ((object) this);
			Qjl.Y (context, client);
			if (KK.F())
			{
				KK.CU (context, null);
				client.qo ("UsePlatformHTTPClient=true");
			}

			Qjl.k ("loginname", context);
			try {
				client.Sm(context.GetInput("loginname"));
			}
			catch (QNs error)
			{
				Qjl.X (context, client, error);
				Qjl.T (context, error);
			}
			catch (MelmeTro.RSBException exception)
			{
				Qjl.X (context, client, exception);
				throw;
			}
			context.SetOutput ("@affectedrows", "1");
			context.SetOutput("loginname", context.GetInput("loginname"));
			context.PushItem ();
			Qjl.L (context, client);
		}

		public string Info () {
			string info = "";
			return info;
		}


		public void iZ(int index, string id) {
		}

		public void ja (string name, string id, string title, string email, string description) {
		}

		public void s(string loginName, bool isClaim, string displayName, string email, long id, string notes) {
		}

		public void j(string loginName, string id, bool isClaim, bool isSiteAdmin, string email, string displayName, string propertyName, string propertyValue) {
		}

		private Qjj client;
		private MelmeTro.RSBContext currentContext;
	}

    /// <summary>
    /// Removes a login name from a group. Both group and loginname are checked before the request
    /// is sent.
    /// </summary>
    internal class SPRemoveUserFromGroup : MelmeTro.RSBOperation, Qll {
		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			client = new Qjj ((object) this);
			Qjl.Y (context, client);
			if (KK.F())
			{
				KK.CU (context, null);
				client.qo ("UsePlatformHTTPClient=true");
			}
			Qjl.k ("loginname", context);
			Qjl.k ("group", context);
			try {
				// The group goes first and the login name second in the call to S.
				client.S (context.GetInput("group"), context.GetInput("loginname"));
			}
			catch (QNs error)
			{
				Qjl.X (context, client, error);
				Qjl.T (context, error);
			}
			catch (MelmeTro.RSBException exception)
			{
				Qjl.X (context, client, exception);
				throw;
			}
			context.SetOutput("Success", "true");
			context.SetOutput("LoginName", context.GetInput("loginname"));
			context.PushItem ();
			Qjl.L (context, client);
		}

		public string Info () {
			string info = "";
			return info;
		}


		public void iZ(int index, string id) {
		}

		public void ja (string name, string id, string title, string email, string description) {
		}

		public void s(string loginName, bool isClaim, string displayName, string email, long id, string notes) {
		}

		public void j(string loginName, string id, bool isClaim, bool isSiteAdmin, string email, string displayName, string propertyName, string propertyValue) {
		}

		private Qjj client;
		private MelmeTro.RSBContext currentContext;
	}

    /// <summary>
    /// Removes a login name from a role. Both role and loginname are checked before the request is
    /// sent.
    /// </summary>
    internal class SPRemoveUserFromRole : MelmeTro.RSBOperation, Qll {
		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			client = new Qjj ((object) this);
			Qjl.Y (context, client);
			if (KK.F())
			{
				KK.CU (context, null);
				client.qo ("UsePlatformHTTPClient=true");
			}
			Qjl.k ("role", context);
			Qjl.k ("loginname", context);
			try {
				// The role goes first and the login name second in the call to gW.
				client.gW (context.GetInput("role"), context.GetInput("loginname"));
			}
			catch (QNs error)
			{
				Qjl.X (context, client, error);
				Qjl.T (context, error);
			}
			catch (MelmeTro.RSBException exception)
			{
				Qjl.X (context, client, exception);
				throw;
			}
			context.SetOutput("Success", "true");
			context.SetOutput("LoginName", context.GetInput("loginname"));
			context.PushItem ();
			Qjl.L (context, client);
		}

		public string Info () {
			string info = "";
			return info;
		}


		public void iZ(int index, string id) {
		}

		public void ja (string name, string id, string title, string email, string description) {
		}

		public void s(string loginName, bool isClaim, string displayName, string email, long id, string notes) {
		}

		public void j(string loginName, string id, bool isClaim, bool isSiteAdmin, string email, string displayName, string propertyName, string propertyValue) {
		}

		private Qjj client;
		private MelmeTro.RSBContext currentContext;
	}

    /// <summary>
    /// Deletes the view given by viewid from the list given by list. Only viewid is checked by
    /// Qjl.k.
    /// </summary>
    internal class SPDeleteView : MelmeTro.RSBOperation, Qlj {
		private MelmeTro.RSBContext currentContext;
		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			Qjc client = new Qjc((object) this);
			Qjl.Y (context, client);
			if (KK.F())
			{
				KK.CU (context, null);
				client.qo ("UsePlatformHTTPClient=true");
			}

			Qjl.k ("viewid", context);
			// The list and view are set on the client before the try block, so anything these
			// calls throw skips Qjl.X and Qjl.T.
			client.o (context.GetInput("list"));
			client.W (context.GetInput("viewid"));
			try {
				client.xS ();
				Qjl.L (context, client);
				context.SetOutput ("result", "true");
				context.PushItem ("Successfully deleted the view.", null);
			} catch (System.Exception exception) {
		        Qjl.X (context, client, exception);
				Qjl.T (context, exception);
	        }
		}

		public string Info () {
			string info = "";
			return info;
		}


		public void ql (int index, string id) {
		}

		public void jr (string name, string id, string title, string url, bool isDefault) {
		}
	}

    /// <summary>
    /// Returns the columns of a list's default view. It first asks the client for the views,
    /// records the default one through jr, then selects that view and reads its columns.
    /// </summary>
    internal class SPGetDefaultViewColumns : MelmeTro.RSBOperation, Qlj {
		private string defaultViewName = null;
		private string viewColumns = null;
		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			client = new Qjc((object) this);
			Qjl.Y (context, client);
			Qjl.k ("list", context);
			try {
				client.o (context.GetInput("list"));
				client.xd();
				// defaultViewName stays null when no view reported isDefault during xd, and the
				// column request is then skipped.
				if (this.defaultViewName != null)
				{
					client.W (this.defaultViewName);
					client.xx ();
					viewColumns = client.M ();
				}

			} catch (QNs error)
			{
				Qjl.X (context, client, error);
				Qjl.T (context, error);
			}
			catch (MelmeTro.RSBException exception)
			{
				Qjl.X (context, client, exception);
				throw;
			}
			// A missing default view, or a QNs that Qjl.T did not rethrow, leaves viewColumns null
			// and ends in this exception.
			if (viewColumns == null)
			{
				throw new MelmeTro.RSBException ("SPDescriveDefaultView", "Could not get the default view of the list " + context.GetInput ("list"));
			}
			context.SetOutput ("ViewColumns", viewColumns);
			context.PushItem ();
		}

		public string Info () {
			string info = "";
			return info;
		}

		public void ql (int index, string id) {
		}

		/// <summary>
		/// If several views report isDefault, the last one reported wins.
		/// </summary>
		public void jr (string name, string id, string title, string url, bool isDefault) {
			if (isDefault)
			{
				defaultViewName = name;
			}
		}

		private MelmeTro.RSBContext currentContext;
		private Qjc client;
	}

    /// <summary>
    /// Lists a list's columns. The client's results reach jt, which turns each one into an
    /// SPColumnInfo. Exec then sorts them and writes one row per column.
    /// </summary>
    internal class SPListColumns : MelmeTro.RSBOperation, Qv {
		private MelmeTro.RSBContext currentContext;
		private Qja client;
		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			client = new Qja((object) this);
			Qjl.Y (context, client);
			if (KK.F())
			{
				KK.CU (context, null);
				client.qo ("UsePlatformHTTPClient=true");
			}
			Qjl.k ("list", context);
			try {
				client.Xt (this);
				client.I (context.GetInput("list"));
			} catch (QNs error)
			{
				Qjl.X (context, client, error);
				Qjl.T (context, error);
			}
			catch (MelmeTro.RSBException exception)
			{
				Qjl.X (context, client, exception);
				throw;
			}
			// Sorting happens only after client.I has returned, because jt adds to columns during
			// that call.
			columns = SortColumns (columns);
            SPColumnInfo column;
			for (int index = 0; index < columns.hK (); index ++)
			{
				column = columns.iu (index);
				context.SetOutput ("name", column.Name);
				if (column.Type.Equals ("Calculated") && !column.ResultType.Equals (""))
				{
					context.SetOutput ("type", column.Type + "(" + column.ResultType + ")");
				}
				else
				{
					context.SetOutput ("type", column.Type);
				}
				// The three taxonomy id columns appear only on rows of type TaxonomyFieldType.
				if (column.Type.Equals ("TaxonomyFieldType"))
				{
					context.SetOutput ("termstoreid", column.TermStoreId);
					context.SetOutput ("termsetid", column.TermSetId);
					context.SetOutput ("anchorid", column.AnchorId);
				}
				// The booleans and the size are written by concatenating with an empty string, so
				// they appear as text such as True or 255.
				context.SetOutput ("columnsize", "" + column.ColumnSize);
				context.SetOutput ("displayname", column.DisplayName);
				context.SetOutput ("isrequired", "" + column.Required);
				context.SetOutput ("hidden", "" + column.Hidden);
				context.SetOutput ("iskey", "" + column.IsKey);
				context.SetOutput ("readonly", "" + column.ReadOnly);
				context.SetOutput ("frombasetype", "" + column.FromBaseType);
				context.SetOutput ("filterable", "" + column.Filterable);
				context.PushItem (column.Name, "");
			}
			Qjl.L (context, client);
		}

		public string Info () {
			string info = "";
			return info;
		}

		/// <summary>
		/// Filled by jt during the client call, then replaced by the sorted copy in Exec.
		/// </summary>
		private BmU<SPColumnInfo> columns = new BmU<SPColumnInfo>();
		/// <summary>
		/// Ensures the regional settings are copied from the first result only.
		/// </summary>
		private bool settingsRead = false;

		/// <summary>
		/// Returns the key columns first, followed by the other columns sorted by Name. A column
		/// counts as a key when IsKey is set or when KK.Rd matches its name against "id", and that
		/// column is then marked IsKey.
		/// </summary>
		private BmU<SPColumnInfo> SortColumns (BmU<SPColumnInfo> source)
		{
            BmU<SPColumnInfo> keyColumns = new BmU<SPColumnInfo>();
			BmU<SPColumnInfo> sorted = new BmU<SPColumnInfo>();
			jNh<SPColumnInfo> enumerator = source.M ();
			try
			{
				while (enumerator.MoveNext ())
				{
					SPColumnInfo column = enumerator.Current;
					if (column.IsKey || KK.Rd (column.Name, "id"))
					{
						// Setting IsKey here is what makes the iskey output true for a column
						// matched only by name.
						column.IsKey = true;
						keyColumns.Add (column);
					}
					else
					{
						sorted.Add (column);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable) enumerator).Dispose ();
				}
			}
			// sort the arraylist
			System.Collections.Generic.List<SPColumnInfo> list = sorted.L ();
			list.Sort ();
			sorted.g (list);
			// add reversed
			enumerator = keyColumns.M ();
			try
			{
				while (enumerator.MoveNext ())
				{
					// Each key column is inserted at index 0, so they come out in reverse of the
					// order met. For keys ID then Guid ahead of [Author, Title], the result is
					// [Guid, ID, Author, Title].
					sorted.Insert (0, enumerator.Current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable) enumerator).Dispose ();
				}
			}
			return sorted;
		}

		/// <summary>
		/// Converts one result into an SPColumnInfo. On the first call it also copies language,
		/// locale, calendar type, time zone and sort order into the client, each through KK.Rs with
		/// a default of 0.
		/// </summary>
		public void jt(MelmeTro.RSBContext context) {
			MelmeTro.RSBItem item = context.GetOutputItem ();
			if (!settingsRead)
			{
				settingsRead = true;
				// The first result supplies these settings, and it is still added as a column
				// below.
				this.client.x = KK.Rs (item.GetAttr ("language"), 0);
				this.client.d = KK.Rs (item.GetAttr ("locale"), 0);
				this.client.v = KK.Rs (item.GetAttr ("calendertype"), 0);
				this.client.dqx = KK.Rs (item.GetAttr ("timezone"), 0);
				this.client.t = KK.Rs (item.GetAttr ("sortorder"), 0);
			}

			// ResultType passes through Qjl.E before use, and it is stored only for calculated
			// columns.
			string resultType = Qjl.E (item.GetAttr ("ResultType"));

            SPColumnInfo column = new SPColumnInfo();
			column.Type = item.GetAttr ("Type");
			if (KK.Rd ("calculated", item.GetAttr ("type")) && !KK.aG (resultType))
			{
				column.ResultType = resultType;
			}
			else if (KK.Rd ("TaxonomyFieldType", item.GetAttr ("type")))
            {
                // Each attribute matching the property*.name pattern is checked against SSpId,
                // TermSetId and AnchorId. The value comes from the name KK.Bo derives from
                // propertyName, ".name" and ".value". A property with no match leaves the earlier
                // value in place.
                string[] propertyNames = item.ListAttrs("customization.arrayofproperty.property*.name");
				foreach (string propertyName in propertyNames)
				{
					column.TermStoreId = KK.Rd (item.GetAttr (propertyName), "SSpId") ? item.GetAttr(KK.Bo(propertyName, ".name", ".value")) : column.TermStoreId;
					column.TermSetId = KK.Rd (item.GetAttr (propertyName), "TermSetId") ? item.GetAttr(KK.Bo(propertyName, ".name", ".value")) : column.TermSetId;
					column.AnchorId = KK.Rd (item.GetAttr (propertyName), "AnchorId") ? item.GetAttr(KK.Bo(propertyName, ".name", ".value")) : column.AnchorId;
				}
			}
			column.Name = item.GetAttr ("name");
			column.DisplayName = item.GetAttr ("displayname");
			column.ColumnName = item.GetAttr ("colname");
			// The flags default to false through KK.Rk when their attribute is absent or
			// unreadable. ColumnSize defaults to 0 through KK.Rs.
			column.Required = KK.Rk (item.GetAttr ("required"), false);
			column.Hidden = KK.Rk (item.GetAttr ("hidden"), false);
			column.IsKey = KK.Rk (item.GetAttr ("primarykey"), false);
			column.ReadOnly = KK.Rk (item.GetAttr ("readonly"), false);
			column.FromBaseType = KK.Rk (item.GetAttr ("frombasetype"), false);
			column.ColumnSize = KK.Rs (item.GetAttr ("maxlength"), 0);
			column.Filterable = KK.Rk (item.GetAttr ("frombasetype"), true);
			this.columns.Add (column);
		}
	}

	/// <summary>
	/// One column's properties. Defaults are empty strings, false flags, Filterable true, and -1
	/// for ColumnSize and Position.
	/// </summary>
	sealed class SPColumnInfo : System.IComparable   {
		public string DisplayName = "";
		public string Name = "";
		public string ColumnName = "";
		public string Type = "";
		public string ResultType = "";
		public string TermStoreId = "";
		public string TermSetId = "";
		public string AnchorId = "";
		public bool FromBaseType = false;
		public bool Required = false;
		public bool Hidden = false;
		public bool IsKey = false;
		public bool ReadOnly = false;
		public bool Filterable = true;
		public int ColumnSize = -1;
		public int Position = -1;

		/// <summary>
		/// Orders columns by Name with culture-sensitive String.Compare, and a null Name sorts
		/// before any other name. Passing anything other than an SPColumnInfo throws
		/// InvalidCastException from the cast.
		/// </summary>
		public int CompareTo (object other) {
			int result = String.Compare (Name, ((SPColumnInfo) other).Name);
			return result;
		}
	}

    /// <summary>
    /// Discards the check-out of a document. The site URL, library and remote file are resolved
    /// through Qjl.S, and the parts of the result are passed to the client.
    /// </summary>
    internal class SPDiscardCheckOut : MelmeTro.RSBOperation, jpc {
		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			jvc client = new jvc((object) this);
			Qjl.Y (context, client);
			if (KK.F())
			{
				KK.CU (context, null);
				client.qo ("UsePlatformHTTPClient=true");
			}
			Qjl.k ("library", context);
			// siteURL and remotefile are read without a Qjl.k check, and only library is required.
			QNp document = Qjl.S (context.GetInput("siteURL"), context.GetInput("library"), context.GetInput("remotefile"));
			try {
				client.D (document.V);
				client.RR (document.S);
				client.g (document.J);
				context.SetOutput ("Success", "true");
				context.PushItem ("Successfully discard check out the document in document library " + context.GetInput ("library"), null);
			} catch (System.Exception exception) {
				Qjl.T (context, exception);
	        }
		}

		public string Info () {
			string info = "";
			return info;
		}


		public void l (string name, string id, string path, string title, string author, string email, string modified, bool isFolder) {
		}

		public void B (string name, string id, string path, long size, string email, string version) {
		}

		public void K (int index, string id, string path) {
		}

		/// <summary>
		/// Updates state[0] with the result of QQ.M for each data block. If QQ.M throws, the
		/// exception is discarded and state[0] keeps its earlier value.
		/// </summary>
		public void O (byte[] data, string id, string path, string fileName, bool[] state) {
			try
			{
				state [0] = QQ.M (currentContext, data, state [0]);
			}
			catch (System.Exception)
			{
			}
		}

		private MelmeTro.RSBContext currentContext;
	}

    /// <summary>
    /// Downloads an attachment to a local file, to a caller-supplied stream, or into the filedata
    /// output when neither is given.
    /// </summary>
    internal class SPDownloadAttachment : MelmeTro.RSBOperation, QlG {
		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			Qjy client = new Qjy((object) this);
			Qjl.Y (context, client);
			if (KK.F())
			{
				throw QNQ.E ("SharePoint Exception", "This operation is not supported in the GAE platform.");
			}
			Qjl.k ("remotefile", context);
			string localFile = KK.Rx (context.GetInput("localfile"), "");
			string remoteFile = context.GetInput ("remotefile");
			// hasStream records whether a stream object was supplied under stream:filestream, and
			// later decides whether filedata is written.
			bool hasStream = context.GetObject ("stream:filestream") != null;
			// When a local file is named, the connection object is notified through J with ve.p
			// and the operation name before the download starts.
			if (!KK.aG (localFile))
			{
				sG connection = (sG)(context.GetObject ("connection"));
				connection.J (ve.p, "DownloadAttachment");
			}
			try {
				client.F (localFile);
				if (hasStream)
				{
					client.Xv ((jNp) context.GetObject ("stream:filestream"));
				}
				client.Xb (false);
				if (
					(
					KK.mA(remoteFile, "", true) || 
					KK.mA(remoteFile, "", true)
					) && 
					KK.mY (remoteFile, " ", false)
				)
				{
					remoteFile = KK.Bo (remoteFile, " ", "%20");
				}
				client.C (remoteFile);
				Qjl.L (context, client);
				// filedata is written only when no stream was supplied and localFile is empty
				// under KK.aG, so the content is returned through KK.Ch in the row.
				if (!hasStream && KK.aG (localFile))
				{
					context.SetOutput ("filedata", KK.Ch (((jvm)client).o ()));
				}

				context.SetOutput ("Success", "true");
				context.PushItem ("Successfully download the document", null);
			} catch (System.Exception exception) {
		        Qjl.X (context, client, exception);
				Qjl.T (context, exception);
	        }
		}

		public string Info () {
			string info = "";
			return info;
		}


		public void nK (string data) {
		}

		public void qj (int index, string id) {
		}

		public void yt (int index, string id, string path, string fileName) {
		}

		private MelmeTro.RSBContext currentContext;
	}

    /// <summary>
    /// Downloads a document from a library to a local file, to an NxO stream taken from
    /// FileDownloadStream, or into the filedata output.
    /// </summary>
    internal class SPDownloadDocument : MelmeTro.RSBOperation, jpc {
		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			jvc client = new jvc((object) this);
			Qjl.Y (context, client);
			if (KK.F())
			{
				throw QNQ.E ("SharePoint Exception", "This operation is not supported in the GAE platform.");
			}
			Qjl.k ("library", context);
			string localFile = context.GetInput ("localfile");
			System.Object downloadStream = context.GetObject ("FileDownloadStream");
			QNp document = Qjl.S (context.GetInput("siteurl"), context.GetInput("library"), context.GetInput("remotefile"));
			bool hasStream = context.GetObject ("FileDownloadStream") != null;
			// The remote file part of the resolved document is checked before any request, so a
			// call without one fails early.
			if (KK.aG (document.J))
			{
				throw QNQ.E ("SharePoint Exception", "The remote file must be specified.");
			}
			if (!KK.aG (localFile))
			{
				sG connection = (sG)(context.GetObject ("connection"));
				connection.J (ve.p, "DownloadDocument");
			}

			try {
				client.D (document.V);
				client.RR (document.S);
				client.v (localFile);
				client.H ("DownloadDocument");
				// Only an NxO stream goes to Xv. Any other value, including null, makes the client
				// target localFile through v again.
				if (downloadStream is NxO)
				{
					client.Xv ((NxO) downloadStream);
				}
				else
				{
					client.v (localFile);
				}
				// Xb(false) is applied only in the in-memory case, the same case in which filedata
				// is written after the download.
				if (!hasStream && KK.aG (localFile))
				{
					client.Xb (false);
				}
				client.RI (document.J);
				Qjl.L (context, client);
				if (!hasStream && KK.aG (localFile))
				{
					context.SetOutput ("filedata", KK.Ch (((jvm)client).o ()));
				}

				context.SetOutput ("Success", "true");
				context.PushItem ("Successfully download the document from document library " + context.GetInput ("library"), null);
			} catch (System.Exception exception) {
		        Qjl.X (context, client, exception);
				Qjl.T (context, exception);
	        }
		}

		public string Info () {
			string info = "";
			return info;
		}


		public void l (string name, string id, string path, string title, string author, string email, string modified, bool isFolder) {
		}

		public void B (string name, string id, string path, long size, string email, string version) {
		}

		public void K (int index, string id, string path) {
		}

		public void O (byte[] data, string id, string path, string fileName, bool[] state) {
			try
			{
				state [0] = QQ.M (currentContext, data, state [0]);
			}
			catch (System.Exception)
			{
			}
		}

		private MelmeTro.RSBContext currentContext;
	}

    /// <summary>
    /// Produces an authentication cookie and its expiry. The edition input chooses between an
    /// on-premise path through QjF.w and an online path that configures a Qjy client. Both return a
    /// two-element array of cookie and expiry, which PushCookie writes as one row.
    /// </summary>
    internal class SPGetAuthCookie : MelmeTro.RSBOperation, QlG {
		public string Info () {
			string info = "";
			return info;
		}


		public void Exec (MelmeTro.RSBContext context) {
			currentContext = context;
			// The logger comes from the connection object and is used only by GetOnlineCookie.
			logger = ((sG)(context.GetObject("connection"))).Of();
			string user = context.GetInput("user");
			string password = context.GetInput("password");
			string siteUrl = context.GetInput("siteurl");
			// Spaces are removed from edition through KK.Bo before the comparison, so a value such
			// as "SharePoint OnPremise" chooses the on-premise path.
			string edition = KK.Bo (context.GetInput("edition"), " ", "");
			bool useSso = KK.Rk (context.GetInput("usesso"), false);
			// Without SSO, user, password and site URL are all required. With SSO only the site
			// URL is required, because credentials may come from the sign-on.
			if (!useSso && (KK.aG (user) || KK.aG (password) || KK.aG (siteUrl)))
			{
				throw QNQ.E ("SharePoint Exception", "The user, password, or site URL cannot be empty.");
			}
			if (useSso && KK.aG (siteUrl))
			{
				throw QNQ.E ("SharePoint Exception", "The site URL cannot be empty.");
			}
            string[] cookie = null;
			try {
				if (KK.Rd ("SharePointOnPremise", edition))
				{
					cookie = GetOnPremiseCookie (context, user, password, siteUrl);
				}
				else
				{
					cookie = GetOnlineCookie (context, user, password, siteUrl, useSso);
				}
			}
			catch (MelmeTro.RSBException exception)
			{
				// An RSBException whose message contains SslHandshakeFailure is wrapped in yO.
				// Every other RSBException is rethrown unchanged.
				if (exception.GetMessage ().Contains (SslHandshakeFailure))
				{
					throw new yO (exception);
				}
				throw;
			}
			PushCookie (context, cookie [0], cookie [1]);
		}

		/// <summary>
		/// Configures the client with the user, site and password and then sets the online options.
		/// The cookie and expiry are read back through T with the SPOnlineSecurityCookies and
		/// SPOnlineSecurityExpires settings.
		/// </summary>
		private string[] GetOnlineCookie (MelmeTro.RSBContext context, string user, string password, string siteUrl, bool useSso)
		{
			Qjy client = new Qjy((object)this);
			Qjl.Y (context, client);
			client.R(user);
			client.D (siteUrl);
			client.T ("SPOnlineAuth=true");
			((jvU)client).g (password);
			string stsUrl = context.GetInput ("stsURL");
			if (!KK.aG (stsUrl))
			{
				client.T ("SPOnlineSTS=" + stsUrl);
			}
			if (useSso)
			{
				client.T ("SPOnlineSSO=true");
				client.T ("FollowRedirects=1");
				// Any authscheme other than negotiate or kerberos, compared in lower case, falls
				// to scheme 4. An empty value falls to 4 as well.
				string authScheme = !KK.aG (context.GetInput ("authscheme")) ? context.GetInput ("authscheme").ToLower () : "none";
				if (authScheme.Equals ("negotiate") || authScheme.Equals ("kerberos"))
				{
					client.T ("SPOnlineADFSAuthScheme=5"); // Negotiate
				}
				else
				{
					client.T ("SPOnlineADFSAuthScheme=4"); // Basic
				}
			}
			bool useSystemSspi = KK.Rk (context.GetInput ("usesystemsspi"), false);
			if (useSystemSspi)
			{
				client.T ("UseSystemSSPI=True");
			}
			// log message
			try {
				string logFile = context.GetInput ("logfile");
				if (!KK.aG (logFile))
				{
					// The client's record is written to the logger only when a logfile input is
					// present and the record is not empty. Any failure while logging is discarded,
					// so it cannot stop the cookie request.
					string record = client.T ("RecordToString");
					if (!KK.aG (record))
					{
						string connectionId = context.GetInput("ConnectionId");
						logger.q (2, yN.c.C (connectionId), KK.Bh (record) +"\r\n");
					}
				}
			}
			catch (System.Exception){
			}
            string[] result = new string[2]{client.T ("SPOnlineSecurityCookies"),client.T ("SPOnlineSecurityExpires")};
			return result;
		}

		/// <summary>
		/// Finds the relying party in the SSOProperties input, copies the input item with
		/// authscheme forced to NONE, and passes it to QjF.w with the login URL.
		/// </summary>
		private string[] GetOnPremiseCookie(MelmeTro.RSBContext context, string user, string password, string siteUrl)
		{
			string ssoProperties = context.GetInput ("SSOProperties");
			string relyingParty = null;
			try {
				vU parser = new vU (ssoProperties);
                vy property;
				// The scan stops at the first property whose Q matches URNAddress or RelyingParty,
				// and its A becomes the relying party.
				for (property = parser.D (); property != null; property = parser.D ())
				{
                    if (KK.Rd("URNAddress", property.Q) || KK.Rd("RelyingParty", property.Q))
					{
						relyingParty = property.A;
						break;
					}
				}
            } catch (System.Exception exception) {

                // A failure while parsing SSOProperties is rethrown as an RSBException carrying
                // KK.BG of the original exception.
                throw new MelmeTro.RSBException("SharePoint Exception", KK.BG(exception), exception);
            }

			MelmeTro.RSBItem item = context.CreateItem ();
			item.CopyFrom (context.GetInputItem ());
			item.SetAttr ("authscheme", "NONE");
			string ssoLoginUrl = context.GetInput ("SSOLoginUrl");
			// SSOLoginUrl is checked before the relying party, so when both are missing only the
			// login URL error is reported.
			if (KK.aG (ssoLoginUrl))
			{
				throw new MelmeTro.RSBException ("SharePoint Exception", "The SSOLoginUrl must be specified to use SharePoint premise ADFS Authentication.");
			}
			if (KK.aG (relyingParty)){
				throw new MelmeTro.RSBException ("SharePoint Exception", "The RelyingParty must be specified to use SharePoint premise ADFS Authentication.");
			}
			string[] result = QjF.w (user, password, siteUrl, item, ssoLoginUrl, relyingParty, Wa.Qb(context));
			return result;
		}

		/// <summary>
		/// Writes the cookie and its expiry in minutes. An empty expires value gives an empty
		/// column.
		/// </summary>
		private void PushCookie (MelmeTro.RSBContext context, string cookie, string expires) {
			context.SetOutput ("cookie", cookie);
			if (KK.aG (expires))
			{
				context.SetOutput ("expires", "");
			}
			else
			{
            	dK expiry = dK.H (expires);
            	long seconds = expiry.ik ();
				// The value from ik is divided by 60 with integer division, so 3599 gives 59.
				context.SetOutput ("expires", "" + (seconds / 60));
			}
			context.PushItem ();
		}

		public void nK (string data) {
		}

		public void qj (int index, string id) {
		}

		public void yt (int index, string id, string path, string fileName) {
		}

		private MelmeTro.RSBContext currentContext;
		private static readonly string SslHandshakeFailure = "Cannot conclude ssl handshake.";
		private dT logger;
	}
}

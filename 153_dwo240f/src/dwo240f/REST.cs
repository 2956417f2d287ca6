/*
 * Holds operations built on MelmeTro.RSBOperation. Each one reads named inputs from an RSBContext,
 * drives one client object through a fixed series of calls, and writes result rows with SetOutput
 * and PushItem. VWO, VWf and VWM pass themselves to the client through nX and emit their rows from
 * a gY method. In VWO and VWf the itemCount field chooses between per-item Success rows and
 * @affectedrows rows. VWA chains to VWq to add columns and to VWI to drop the list, and it marks
 * the shared columnsItem with internalProcedureCall so that VWq leaves the pushing to it. Many
 * operations report a VqD through VqM.m and go on, while an RSBException is passed to VqM.y and
 * rethrown.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using MelmeTro;

using System.Web;



namespace dwo240f {
/// <summary>
/// Sends field values for the list named by the list input, either as itemcount rows or as one row
/// built from paired name and value inputs, and emits its result rows from gY.
/// </summary>
internal class VWO : MelmeTro.RSBOperation, WA {
	/// <summary>
	/// Stays -1 unless the itemcount branch runs; gY tests for a value above -1 to choose
	/// PushResult rows over PushInserted rows.
	/// </summary>
	private int itemCount = -1;
	public void Exec(MelmeTro.RSBContext context) {
		VqT client = new VqT(this);
		VqM.y(context, (VJh)client);
		// When LA.R() holds, LA.TL runs and the client gets the UsePlatformHTTPClient=true option
		// before the list is set.
		if(LA.R()) { LA.TL(context, null); client.ss("UsePlatformHTTPClient=true"); }
		VqM.S("list", context);
		// Any exception in this setup goes to VqM.y and is wrapped in EM, so the operation stops
		// before any row is built; VqD errors from the later steps are reported without throwing.
		try { 
			client.p(context.GetInput("list")); 
			if(!(LA.Gh(context.GetInput("continueonerror")))) { client.ss(("continueonerror=" + context.GetInput("continueonerror")));  }
		} catch(System.Exception ex) {
			VqM.y(context, (VJh)client, ex);
			throw new EM(ex);
		}
		int nameCount = context.GetInputCount("name");
		int valueCount = context.GetInputCount("value");
		// This check runs before the itemcount branch is chosen, so mismatched counts fail even on
		// the batch path, which never reads name or value; for example, two names and one value
		// throw here.
		if((nameCount != valueCount)) { throw VAB.y("SharePoint Exception", "Your parameter names and values must contain the same number of entries.");  }
		try {
			if(!(LA.Gh(context.GetInput("subfolder")))) {
				client.ss(("Subfolder=" + context.GetInput("subfolder")));
			}
			if(!(LA.Gh(context.GetInput("itemcount")))) {
				// LA.LQ is given -1 as its second argument; a result of -1 both skips the row loop
				// and leaves gY on the PushInserted path.
				itemCount = LA.LQ(context.GetInput("itemcount"), -1);
				// Each row calls client.U() and then client.F with the fieldname count; the inner
				// loop bound comes from client.R(row), not from that count directly.
				for(int row = 0; (row < itemCount); row++) {
					client.U();
					client.F(row, context.GetInputCount("fieldname"));
					for(int field = 0; (field < client.R(row)); field++) {
						client.U(row, field);
						string fieldName = context.GetInput("fieldname", field);
						client.G(row, fieldName);
						// Example: fieldname Title with an attr_Title attribute on the input item
						// reads GetInput("attr_Title", row); without one it reads
						// GetInput("Title", row). Field names are indexed by field, values by row.
						if((context.GetInputItem().ListAttrs(("attr_" + fieldName)).Length > 0)) {
							fieldName = ("attr_" + fieldName);
						}
						// The format is read at the field index, with String as the LA.LU
						// fallback, and VqM.l converts the value with it before client.p stores
						// it.
						string value = VqM.l(context.GetInput(fieldName, row), LA.LU(context.GetInput("format", field), "String"));
						client.p(row, value);
					}
				}
			}
			else {
				client.U();
				// row is client.d() minus one, taken after client.U(), so this single row's fields
				// go to the last index client.d() reports.
				int row = (client.d() - 1);
				client.F(row, valueCount);
				// Names and values are paired by position with format at the same index; for
				// example, names Title,Status and values A,B give Title=A and Status=B.
				for(int index = 0; (index < valueCount); index++) {
					string value = VqM.l(context.GetInput("value", index), context.GetInput("format", index));
					client.U(row, index);
					client.G(row, context.GetInput("name", index));
					client.p(row, value);
				}
			}
			// ReturnItems is set, and nX receives this operation, before client.t() is called.
			client.ss("ReturnItems=True");
			client.nX(this);
			client.t();
		} catch(VqD ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			// A VqD reaches VqM.m unless itemcount was given and ex.i() returned 909; in that
			// batch case only VqM.y sees it, and execution still reaches VqM.w.
			if(LA.Gh(context.GetInput("itemcount")) || ex.i() != 909) {
				VqM.m(context, (System.Exception)ex);
			}
		} catch(MelmeTro.RSBException ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			throw;
		}
		VqM.w(context, (VJh)client);
	}
	public string Info() {
		string s = "";
		return s;
	}
	/// <summary>
	/// Reads ows_id, errorcode and errortext from the output item; batch runs yield one Success row
	/// per call, and single runs yield the two PushInserted rows.
	/// </summary>
	public void gY(MelmeTro.RSBContext context) {
		MelmeTro.RSBItem item = context.GetOutputItem();
		string id = item.GetAttr("ows_id");
		string errorCode = item.GetAttr("errorcode");
		string errorText = item.GetAttr("errortext");
		if(itemCount > -1) {
			PushResult(context, id, errorCode, errorText);
			return;
		}
		PushInserted(context, id, item);
	}
	private void PushResult(MelmeTro.RSBContext context, string id, string errorCode, string errorText) {
		// Success needs LA.Gh to hold for errortext; on failure id is set to null and the code and
		// text are copied to ErrorStatusCode and ErrorMessage.
		if(LA.Gh(errorText)) {
			context.SetOutput("Success", "true");
			context.SetOutput("id", id);
		} else {
			context.SetOutput("id", ((string)null));
			context.SetOutput("Success", "false");
			context.SetOutput("ErrorStatusCode", errorCode);
			context.SetOutput("ErrorMessage", errorText);
		}
		context.PushItem();
	}
	private void PushInserted(MelmeTro.RSBContext context, string id, MelmeTro.RSBItem item) {
		// Two rows are pushed: first one carrying only @affectedrows 1, then one with id, title
		// taken from ows_title, and result true.
		context.SetOutput("@affectedrows", "1");
		context.PushItem();
		context.SetOutput("id", id);
		context.SetOutput("title", item.GetAttr("ows_title"));
		context.SetOutput("result", "true");
		context.PushItem();
	}
}
/// <summary>
/// Creates a list from the list, description and template inputs, then adds columns through VWq,
/// dropping the list through VWI when a step fails.
/// </summary>
internal class VWA : MelmeTro.RSBOperation {
	/// <summary>
	/// Rebuilt on each Exec from the input item; DropList and the VWq call both read it, so it must
	/// be set before either runs.
	/// </summary>
	private MelmeTro.RSBItem columnsItem;
	public void Exec(MelmeTro.RSBContext context) {
		columnsItem = context.CreateItem();
		LA.bP(context.GetInputItem(), columnsItem, false);
		VqY client = new VqY(this);
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ji("UsePlatformHTTPClient=true"); }
		string listName = context.GetInput("list");
		try {
			// The template input is read through VqM.o with GenericList as the third argument,
			// converted by VqM.l and RSBUtils.GetAsLong, and cast to int.
			client.Wr(listName, context.GetInput("description"), (int)(MelmeTro.RSBUtils.GetAsLong(VqM.l(VqM.o("template", context, "GenericList")))));
			// When LA.Gh holds for columns, the operation ends right after creation with a single
			// Success true row.
			if(LA.Gh(context.GetInput("columns"))) {
				PushSuccess(context, true);
				return;
			}
		} catch(System.Exception ex) {
			// DropList runs first, then the error is logged and reported, then a Success false row
			// is pushed.
			DropList(context);
			VqM.y(context, (VJh)client, ex);
			VqM.m(context, ex);
			PushSuccess(context, false);
			return;
		}
		try {
			if(!(LA.Gh(context.GetInput("columns")))) {
				// gVM.E receives the Og() result of the connection object and the columns input;
				// each returned item becomes one index on columnsItem.
				MelmeTro.RSBItem[] columns = gVM.E(((fk)context.GetObject("connection")).Og(), context.GetInput("columns"), "Columns", "", true, true);
				for(int index = 0; (index < columns.Length); index++) {
					// Eight attributes are copied at the column's index with "" as fallback.
					// ColumnSize is stored under MaxLength, the name VWq reads; for example,
					// columns[1] with ColumnSize 255 sets MaxLength at index 1 to 255.
					columnsItem.SetAttr("ColumnName", LA.LU(columns[index].GetAttr("ColumnName"), ""), index);
					columnsItem.SetAttr("DisplayName", LA.LU(columns[index].GetAttr("DisplayName"), ""), index);
					columnsItem.SetAttr("DefaultValue", LA.LU(columns[index].GetAttr("DefaultValue"), ""), index);
					columnsItem.SetAttr("ColumnType", LA.LU(columns[index].GetAttr("ColumnType"), ""), index);
					columnsItem.SetAttr("MaxLength", LA.LU(columns[index].GetAttr("ColumnSize"), ""), index);
					columnsItem.SetAttr("PrimaryKey", LA.LU(columns[index].GetAttr("PrimaryKey"), ""), index);
					columnsItem.SetAttr("ReadOnly", LA.LU(columns[index].GetAttr("ReadOnly"), ""), index);
					columnsItem.SetAttr("Required", LA.LU(columns[index].GetAttr("Required"), ""), index);
				}
				// With internalProcedureCall true, VWq sets Success without pushing, so the value
				// can be read back from GetOutputItem and this method pushes its own single row.
				columnsItem.SetAttr("internalProcedureCall", "true");
				((JJs)(object)context).Call(new VWq(), columnsItem);
				// LA.LS is given false as its fallback; any result other than true drops the list
				// and reports failure.
				if(LA.LS(context.GetOutputItem().GetAttr("Success"), false)) {
					PushSuccess(context, true);
				} else {
					DropList(context);
					PushSuccess(context, false);
				}
			}
		} catch(System.Exception ex) {
			// Any exception in the column step also drops the list; here the Success false row is
			// pushed before logging, the reverse of the first catch.
			DropList(context);
			PushSuccess(context, false);
			VqM.y(context, (VJh)client, ex);
			VqM.m(context, ex);
		}
	}
	private void DropList(MelmeTro.RSBContext context) {
		// Set here as well because DropList can run from the first catch, before the column step
		// has marked columnsItem.
		columnsItem.SetAttr("internalProcedureCall", "true");
		((JJs)(object)context).Call(new VWI(), columnsItem);
	}
	private void PushSuccess(MelmeTro.RSBContext context, bool success) {
		context.SetOutput("Success", (success ? "true" : "false"));
		context.PushItem();
	}
	public string Info() {
		string s = "";
		return s;
	}
}
/// <summary>
/// Adds the columns given by the indexed ColumnName inputs to the list named by list; it runs
/// directly or as an internal call from VWA.
/// </summary>
internal class VWq : MelmeTro.RSBOperation {
	public void Exec(MelmeTro.RSBContext context) {
		VqY client = new VqY(this);
		VqM.y(context, (VJh)client);
		string listName = context.GetInput("list");
		int columnCount = context.GetInputCount("ColumnName");
		for(int index = 0; (index < columnCount); index++) {
			string columnName = context.GetInput("ColumnName", index);
			client.G();
			// field is client.R() minus one, taken after client.G(), so each column's settings
			// target the last index client.R() reports.
			int field = (client.R() - 1);
			client.LP(field, columnName);
			// DisplayName falls back to the column name when LA.Gh holds for it; for example,
			// ColumnName Price with no DisplayName uses Price.
			client.LC(field, (LA.Gh(context.GetInput("DisplayName", index)) ? columnName : context.GetInput("DisplayName", index)));
			string defaultValue = context.GetInput("DefaultValue", index);
			client.LT(field, defaultValue);
			// ColumnType falls back to Text through LA.LU and is converted by VqM.S before
			// client.Lf.
			string columnType = LA.LU(context.GetInput("ColumnType", index), "Text");
			client.Lf(field, VqM.S(columnType));
			// MaxLength is passed only when LA.Gh is false for it, parsed by LA.LQ with 2000 as
			// fallback.
			if(!(LA.Gh(context.GetInput("MaxLength", index)))) {
				int maxLength = LA.LQ(context.GetInput("MaxLength", index), 2000);
				client.LI(field, maxLength);
			}
			string primaryKey = context.GetInput("PrimaryKey", index);
			client.LY(field, primaryKey);
			string readOnly = context.GetInput("ReadOnly", index);
			client.LX(field, readOnly);
			string required = context.GetInput("Required", index);
			client.Lh(field, required);
			// client.LZ receives 0 for every column.
			client.LZ(field, 0);
		}
		// succeeded turns true only in the RSBException catch, when LA.ob matches LA.hx(ex)
		// against 0x00000000; any other RSBException code is logged and rethrown with no row, and
		// a VqD leaves it false.
		bool succeeded = false;
		try {
			client.S(listName);
			client.EH(new MelmeTro.RSBException("500", "SuccessWithError"));
		} catch(VqD ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			VqM.m(context, (System.Exception)ex);
		} catch(MelmeTro.RSBException ex) {
			if(!(LA.ob(LA.hx(ex), "0x00000000", true))) {
				VqM.y(context, (VJh)client, (System.Exception)ex);
				throw;
			}
			succeeded = true;
		}
		PushResult(context, succeeded);
	}
	/// <summary>
	/// Success is always set so that a caller can read it from the output item; the row is pushed
	/// only when internalProcedureCall does not parse to true under LA.LS.
	/// </summary>
	private void PushResult(MelmeTro.RSBContext context, bool success) {
		context.SetOutput("Success", (success ? "true" : "false"));
		bool internalCall = LA.LS(context.GetInput("internalProcedureCall"), false);
		if(!internalCall) {
			context.PushItem();
		}
	}
	/// <summary>
	/// Returns null here, while the other operations in this file return "".
	/// </summary>
	public string Info() {
		string s = null;
		return s;
	}
}
internal class VWE : MelmeTro.RSBOperation {
	/// <summary>
	/// Both fields are reassigned on every Exec.
	/// </summary>
	private VqN client;
	private MelmeTro.RSBContext currentContext;
	public void Exec(MelmeTro.RSBContext context) {
		currentContext = context;
		client = new VqN();
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ji("UsePlatformHTTPClient=true"); }
		// The name input goes to VqM.c here, where most other operations use VqM.S.
		VqM.c("name", context);
		try {
			client.G();
			// Runs once per name entry; description and permissions are set only where those
			// inputs have an entry at that index, so three names with one description set it for
			// index 0 only. Permissions pass through LA.ja.
			for(int index = 0; (index < context.GetInputCount("name")); index++) {
				if((context.GetInputCount("name") > index)) {
					client.R(index, context.GetInput("name", index));
				}
				if((context.GetInputCount("description") > index)) {
					client.S(index, context.GetInput("description", index));
				}
				if((context.GetInputCount("permissions") > index)) {
					client.t(index, LA.ja(context.GetInput("permissions", index)));
				}
			}
			// client.x() runs once after all entries. @affectedrows becomes 1 on return or 0 on a
			// VqD, and one row is pushed after VqM.w either way; an RSBException is rethrown with
			// no row.
			client.x();
			context.SetOutput("@affectedrows", "1");
		} catch(VqD ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			VqM.m(context, (System.Exception)ex);
			context.SetOutput("@affectedrows", "0");
		} catch(MelmeTro.RSBException ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			throw;
		}
		VqM.w(context, (VJh)client);
		context.PushItem();
	}
	public string Info() {
		string s = "";
		return s;
	}
}
internal class VWL : MelmeTro.RSBOperation {
	private VqN client;
	public void Exec(MelmeTro.RSBContext context) {
		client = new VqN(this);
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ji("UsePlatformHTTPClient=true"); }
		try {
			// The loop count comes from loginname; client.l() starts each iteration, and name,
			// email and notes are set only where those inputs reach the index.
			for(int index = 0; (index < context.GetInputCount("loginname")); index++) {
				client.l();
				if((context.GetInputCount("name") > index)) {
					client.y(index, context.GetInput("name", index));
				}
				if((context.GetInputCount("loginname") > index)) {
					client.w(index, context.GetInput("loginname", index));
				}
				if((context.GetInputCount("email") > index)) {
					client.K(index, context.GetInput("email", index));
				}
				if((context.GetInputCount("notes") > index)) {
					client.Q(index, context.GetInput("notes", index));
				}
			}
			// Called once after the loop, with the group input.
			client.o(context.GetInput("group"));
			PushResult(context, true);
		} catch(VqD ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			VqM.m(context, (System.Exception)ex);
			PushResult(context, false);
		} catch(MelmeTro.RSBException ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			throw;
		}
		VqM.w(context, (VJh)client);
	}
	private void PushResult(MelmeTro.RSBContext context, bool success) {
		// The query object's K() decides the row shape: Success true or false when it holds,
		// otherwise @affectedrows 1 or 0. One row is pushed either way.
		if(((gZr)context.GetObject("query")).K()) {
			context.SetOutput("Success", (success ? "true" : "false"));
		} else {
			context.SetOutput("@affectedrows", (success ? "1" : "0"));
		}
		context.PushItem();
	}
	public string Info() {
		string s = "";
		return s;
	}
}
internal class VWM : MelmeTro.RSBOperation, WA {
	private VEs client;
	public void Exec(MelmeTro.RSBContext context) {
		client = new VEs(this);
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ji("UsePlatformHTTPClient=true"); }
		// These checks sit outside the try, so anything they throw escapes without the
		// @affectedrows 0 row.
		VqM.S("name", context);
		VqM.S("list", context);
		try {
			client.nX(this);
			SetViewProperties(context);
			client.c();
			VqM.w(context, (VJh)client);
		} catch(System.Exception ex) {
			VqM.y(context, (VJh)client, ex);
			VqM.m(context, ex);
			context.SetOutput("@affectedrows", "0");
			context.PushItem();
		}
	}
	/// <summary>
	/// Each input goes to its own client setter in this order; isdefault is parsed by LA.LS with
	/// false as fallback, and the others are passed as read.
	/// </summary>
	private void SetViewProperties(MelmeTro.RSBContext context) {
		client.Q(context.GetInput("list"));
		client.c(context.GetInput("name"));
		client.e(context.GetInput("fields"));
		client.i(LA.LS(context.GetInput("isdefault"), false));
		client.H(context.GetInput("query"));
		client.K(context.GetInput("type"));
	}
	public string Info() {
		string s = "";
		return s;
	}
	public void gY(MelmeTro.RSBContext context) {
		MelmeTro.RSBItem item = context.GetOutputItem();
		string viewName = item.GetAttr("name");
		item.GetKeyIndex().Clear();
		context.SetOutput("@affectedrows", "1");
		context.PushItem();
		context.SetOutput("id", (context.GetInput("list") + ("|" + viewName)));
		context.PushItem();
	}
}
internal class VWB : MelmeTro.RSBOperation, VWu {
	/// <summary>
	/// Assigned on Exec but not read by the members of this class.
	/// </summary>
	private MelmeTro.RSBContext currentContext;
	public void Exec(MelmeTro.RSBContext context) {
		currentContext = context;
		VqT client = new VqT(this);
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ss("UsePlatformHTTPClient=true"); }
		VqM.S("list", context);
		VqM.S("itemid", context);
		VqM.S("status", context);
		// The list and Moderate=True options are set outside the try, so failures there propagate
		// without VqM.y.
		client.p(context.GetInput("list"));
		client.ss("Moderate=True");
		try {
			client.U();
			int row = (client.d() - 1);
			// The row gets three fields: index 0 is ID from itemid, 1 is _ModerationStatus, and 2
			// is _ModerationComments.
			client.F(row, 3);
			client.U(row, 0);
			client.G(row, "ID");
			client.p(row, context.GetInput("itemid"));
			// Lowercasing makes the match case-insensitive, so APPROVED stores 0, Rejected stores
			// 1 and pending stores 2.
			string status = context.GetInput("status").ToLower();
			client.U(row, 1);
			client.G(row, "_ModerationStatus");
			if(status.Equals("approved")) {
				client.p(row, "0");
			} else {
				if(status.Equals("rejected")) {
					client.p(row, "1");
				} else {
					if(status.Equals("pending")) {
						client.p(row, "2");
					}
				}
			}
			// Comments fall back to "" through LA.LU and then pass through LA.Gv before being
			// stored at index 2.
			string comments = LA.Gv(LA.LU(context.GetInput("comments"), ""));
			client.U(row, 2);
			client.G(row, "_ModerationComments");
			client.p(row, comments);
			client.e();
		} catch(VqD ex) {
			// VqM.w still runs on this path before the return, as it does on success.
			VqM.y(context, (VJh)client, (System.Exception)ex);
			VqM.m(context, (System.Exception)ex);
			VqM.w(context, (VJh)client);
			return;
		} catch(MelmeTro.RSBException ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			throw;
		}
		VqM.w(context, (VJh)client);
		context.SetOutput("result", "true");
		// The success row is pushed only when no VqD error was reported in the catch above.
		context.PushItem(("Successfully performing approval item on " + context.GetInput("list")), ((string)null));
	}
	public string Info() {
		string s = "";
		return s;
	}
	/// <summary>
	/// The VWu members have empty bodies, so calls through them have no effect here.
	/// </summary>
	public void fk(string value) {
	}
	public void Lu(int index, string value) {
	}
	public void Jg(int index, string first, string second, string third) {
	}
}
internal class VWN : MelmeTro.RSBOperation, VDZ {
	/// <summary>
	/// Kept so that V, which gets no context argument, can hand it to VB.n.
	/// </summary>
	private MelmeTro.RSBContext currentContext;
	public void Exec(MelmeTro.RSBContext context) {
		currentContext = context;
		VJZ client = new VJZ(this);
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ji("UsePlatformHTTPClient=true"); }
		// The comment input is read through VqM.o with "" as the third argument.
		string comment = VqM.o("comment", context, "");
		string localFile = context.GetInput("localFile");
		string siteUrl = context.GetInput("siteURL");
		string library = context.GetInput("library");
		string remoteFile = context.GetInput("remotefile");
		if(((remoteFile.ToLower().StartsWith("http://") || remoteFile.ToLower().StartsWith("https://")))) {
			VqM.l(siteUrl, library, remoteFile);
		}
		// VqM.w combines siteURL, library and remotefile into a VqO whose M, B and W fields feed
		// client.l, client.BR and client.Q, in that order.
		VqO location = VqM.w(siteUrl, library, remoteFile);
		try {
			// client.t runs only when LA.Gh is false for localFile.
			if(!(LA.Gh(localFile))) {
				client.t(localFile);
			}
			client.l(location.M);
			client.BR(location.B);
			client.Q(location.W, comment);
			PushResult(context, true);
		} catch(System.Exception ex) {
			VqM.m(context, ex);
			PushResult(context, false);
		}
	}
	private void PushResult(MelmeTro.RSBContext context, bool success) {
		context.SetOutput("Success", (success ? "true" : "false"));
		context.PushItem();
	}
	public string Info() {
		string s = "";
		return s;
	}
	public void s(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, bool flag) {
	}
	public void B(string first, string second, string third, long size, string fourth, string fifth) {
	}
	public void k(int index, string first, string second) {
	}
	/// <summary>
	/// flags[0] is passed into VB.n and replaced by its result; an exception from VB.n is
	/// swallowed, and flags[0] keeps its prior value.
	/// </summary>
	public void V(byte[] data, string first, string second, string third, bool[] flags) {
		try {
			flags[0] = VB.n(currentContext, data, flags[0]);
		} catch(System.Exception) {
		}
	}
}
/// <summary>
/// Follows the same steps as VWN but ends with client.Bc on the W path, with no comment or local
/// file input.
/// </summary>
internal class VWr : MelmeTro.RSBOperation, VDZ {
	private MelmeTro.RSBContext currentContext;
	public void Exec(MelmeTro.RSBContext context) {
		currentContext = context;
		VJZ client = new VJZ(this);
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ji("UsePlatformHTTPClient=true"); }
		string siteUrl = context.GetInput("siteURL");
		string library = context.GetInput("library");
		string remoteFile = context.GetInput("remotefile");
		if(((remoteFile.ToLower().StartsWith("http://") || remoteFile.ToLower().StartsWith("https://")))) {
			VqM.l(siteUrl, library, remoteFile);
		}
		VqO location = VqM.w(siteUrl, library, remoteFile);
		try {
			client.l(location.M);
			client.BR(location.B);
			client.Bc(location.W);
			PushResult(context, true);
		} catch(System.Exception ex) {
			VqM.m(context, ex);
			PushResult(context, false);
		}
	}
	private void PushResult(MelmeTro.RSBContext context, bool success) {
		context.SetOutput("Success", (success ? "true" : "false"));
		context.PushItem();
	}
	public string Info() {
		string s = "";
		return s;
	}
	public void s(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, bool flag) {
	}
	public void B(string first, string second, string third, long size, string fourth, string fifth) {
	}
	public void k(int index, string first, string second) {
	}
	/// <summary>
	/// Same callback as VWN.V, using the context stored by Exec.
	/// </summary>
	public void V(byte[] data, string first, string second, string third, bool[] flags) {
		try {
			flags[0] = VB.n(currentContext, data, flags[0]);
		} catch(System.Exception) {
		}
	}
}
/// <summary>
/// Copies a document from DocumentLibrary/DocumentName to a target library and name, then copies
/// the target's properties into the output row.
/// </summary>
internal class VWk : MelmeTro.RSBOperation {
	public void Exec(MelmeTro.RSBContext context) {
		VJZ client = new VJZ(this);
		VqM.y(context, (VJh)client);
		// When LA.R() holds, this operation throws instead of setting UsePlatformHTTPClient as the
		// others do.
		if(LA.R()) { throw VAB.y("SharePointException", "This operation is not supported in the GAE platform."); }
		try {
			string siteUrl = context.GetInput("SiteUrl");
			// siteUrl is kept as given when LA.oo(siteUrl, "/", true) holds; otherwise "/" is
			// appended.
			siteUrl = LA.oo(siteUrl, "/", true) ? siteUrl : (siteUrl + "/");
			string library = context.GetInput("DocumentLibrary");
			string documentName = NormalizeName(context.GetInput("DocumentName"));
			string newLibrary = context.GetInput("NewDocumentLibrary");
			string newDocumentName = NormalizeName(context.GetInput("NewDocumentName"));
			// These throws fall inside the outer try, so they end in VqM.m reporting and no row,
			// rather than escaping.
			if(LA.Gh(newDocumentName) && LA.Gh(newLibrary)) { throw VAB.y("", "Either NewDocumentName or NewDocumentLibrary must be specified. Both parameters can't be empty at the same time."); }
			if(LA.ob(newDocumentName, "http", true) && LA.Gh(newLibrary)) { throw VAB.y("", "The NewDocumentLibrary parameter must be specified when copying the file to a different site."); }
			// Missing target parts fall back to the source; for example, only NewDocumentName
			// report.docx gives the source library with the name report.docx.
			string targetLibrary = LA.Gh(newLibrary) ? library : newLibrary;
			string targetName = LA.Gh(newDocumentName) ? documentName : newDocumentName;
			VqO source = VqM.w(siteUrl, library, documentName);
			VqO target = VqM.w(siteUrl, targetLibrary, targetName);
			string targetPath = target.W;
			// When the last segment of target.W passes LA.Gh, it is replaced by the last segment
			// of source.W and the parts are rejoined with "/", so the target takes the source's
			// final name.
			string[] targetParts = LA.NS(targetPath, "/");
			string lastPart = targetParts[(targetParts.Length - 1)];
			if(LA.Gh(lastPart)) {
				string sourcePath = source.W;
				string[] sourceParts = LA.NS(sourcePath, "/");
				targetParts[(targetParts.Length - 1)] = sourceParts[(sourceParts.Length - 1)];
				targetPath = LA.NZ("/", targetParts);
				target.W = targetPath;
			}
			client.l(source.W);
			client.BR(source.B);
			// When LA.NL(source.M, target.M) is false, the file goes through a temp file: t and Be
			// on the source, then l, BR and z on the target. Otherwise one client.p call is made
			// with the source and target paths.
			if(!(LA.NL(source.M, target.M))) {
				// A new Guid in the name gives every run a distinct temp path; the finally block
				// passes it to LA.jx whether the steps succeed or throw.
				string tempFile = LA.LL(LA.i(), ("EvdeFen.Temp-" + System.Guid.NewGuid() + ".bak"));
				try {
					client.t(tempFile);
					client.Be(source.W);
					client.l(target.M);
					client.BR(target.B);
					client.z(target.W);
				} catch(System.Exception copyEx) {
					VqM.y(context, (VJh)client, copyEx);
					throw new EM(copyEx);
				} finally {
					LA.jx(tempFile);
				}
			} else {
				client.p(source.W, target.B, target.W);
			}
			VqM.w(context, (VJh)client);
			// Reading properties back is best effort: failures only reach VqM.y, and the Success
			// true row is still pushed.
			try {
				VqO copied = VqM.w(target.M, target.B, target.W);
				client.Bv(copied.B);
				client.kb();
				DPL<string, string> properties = client.Bt(copied.W);
				JAN keys = properties.w();
				// Each key from the properties enumerator becomes an output column holding
				// properties.S(key).
				while(keys.Tq()) {
					string key = ((string)(keys.TA()));
					context.SetOutput(key, properties.S(key));
				}
			} catch(System.Exception readEx) {
				VqM.y(context, (VJh)client, readEx);
			}
			VqM.w(context, (VJh)client);
			context.SetOutput("Success", "true");
			context.PushItem();
		} catch(System.Exception ex) {
			VqM.y(context, (VJh)client, ex);
			VqM.m(context, ex);
		}
	}
	/// <summary>
	/// Names for which LA.Gh holds are returned unchanged; others become JqD.H(name, 1) when
	/// LA.oY(name, "/", true) holds.
	/// </summary>
	private static string NormalizeName(string name) {
		string result;
		if(!(LA.Gh(name))) {
			name = ((LA.oY(name, "/", true)) ? (JqD.H(name, 1)) : (name));
		}
		result = name;
		return result;
	}
	public string Info() {
		string s = "";
		return s;
	}
}
internal class VWP : MelmeTro.RSBOperation {
	public void Exec(MelmeTro.RSBContext context) {
		VqT client = new VqT(this);
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ss("UsePlatformHTTPClient=true"); }
		// When LA.Gh is false for the value read from client.ss("HttpCookies"), it is written back
		// as an HttpCookies= option.
		string cookies = client.ss("HttpCookies");
		if(!(LA.Gh(cookies))) {
			client.ss(("HttpCookies=" + cookies));
		}
		string url = context.GetInput("url");
		string listName = LA.LU(context.GetInput("list"), "");
		string itemName = "";
		if(!(LA.Gh(url))) {
			// At least four segments are required. The item name comes from the second-to-last
			// segment and, when the list input equals "", the list from the fourth-to-last; six
			// segments s0..s5 give list s2 and item s4.
			string[] segments = LA.oj(url, true, "/");
			if(!(segments.Length >= 4)) { throw VAB.y("SharePointException", "Invalid URL: {0}", url); }
			if(LA.NL(listName, "")) {
				listName = segments[(segments.Length - 4)];
			}
			itemName = segments[(segments.Length - 2)];
		} else {
			// An empty url throws before any client call.
			throw VAB.y("SharePointException", "URL is null or empty.");
		}
		try {
			client.p(listName);
			client.x(itemName, url);
			PushResult(context, true);
		} catch(VqD ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			VqM.m(context, (System.Exception)ex);
			PushResult(context, false);
		} catch(MelmeTro.RSBException ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			throw;
		}
	}
	private void PushResult(MelmeTro.RSBContext context, bool success) {
		// Same row rule as VWL: Success when the query object's K() holds, otherwise
		// @affectedrows.
		if(((gZr)context.GetObject("query")).K()) {
			context.SetOutput("Success", (success ? "true" : "false"));
		} else {
			context.SetOutput("@affectedrows", (success ? "1" : "0"));
		}
		context.PushItem();
	}
	public string Info() {
		// Delegates to the virtual R(), which a subclass can override; here R returns "".
		string s = R();
		return s;
	}
	protected internal virtual string R() {
		string s = "";
		return s;
	}
}
internal class VWC : MelmeTro.RSBOperation, VDZ {
	private MelmeTro.RSBContext currentContext;
	public void Exec(MelmeTro.RSBContext context) {
		currentContext = context;
		VJZ client = new VJZ(this);
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ji("UsePlatformHTTPClient=true"); }
		// The siteurl, library and path inputs are combined through VqM.w with no http prefix
		// check, unlike VWN and VWr.
		VqO location = VqM.w(context.GetInput("siteurl"), context.GetInput("library"), context.GetInput("path"));
		try {
			client.l(location.M);
			client.BR(location.B);
			client.BS(location.W);
			PushResult(context, true);
		} catch(VqD ex) {
			// A VqD yields a Success false row and VqM.w still runs; an RSBException is rethrown
			// with no row.
			VqM.y(context, (VJh)client, (System.Exception)ex);
			VqM.m(context, (System.Exception)ex);
			PushResult(context, false);
		} catch(MelmeTro.RSBException ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			throw;
		}
		VqM.w(context, (VJh)client);
	}
	private void PushResult(MelmeTro.RSBContext context, bool success) {
		context.SetOutput("Success", (success ? "true" : "false"));
		context.PushItem();
	}
	public string Info() {
		string s = "";
		return s;
	}
	public void s(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, bool flag) {
	}
	public void B(string first, string second, string third, long size, string fourth, string fifth) {
	}
	public void k(int index, string first, string second) {
	}
	public void V(byte[] data, string first, string second, string third, bool[] flags) {
		try {
			flags[0] = VB.n(currentContext, data, flags[0]);
		} catch(System.Exception) {
		}
	}
}
internal class VWT : MelmeTro.RSBOperation {
	private VqN client;
	public void Exec(MelmeTro.RSBContext context) {
		// VqN is built with no argument here, as in VWE, while VWL passes this.
		client = new VqN();
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ji("UsePlatformHTTPClient=true"); }
		VqM.S("name", context);
		try {
			// A single client.d call with the name input; @affectedrows 1 or 0 is set, then one
			// row is pushed after VqM.w, and an RSBException is rethrown with no row.
			client.d(context.GetInput("name"));
			context.SetOutput("@affectedrows", "1");
		} catch(VqD ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			VqM.m(context, (System.Exception)ex);
			context.SetOutput("@affectedrows", "0");
		} catch(MelmeTro.RSBException ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			throw;
		}
		VqM.w(context, (VJh)client);
		context.PushItem();
	}
	public string Info() {
		string s = "";
		return s;
	}
}
internal class VWf : MelmeTro.RSBOperation, WA {
	private MelmeTro.RSBContext currentContext;
	/// <summary>
	/// Same role as in VWO, but parsed by LA.ja with no fallback argument.
	/// </summary>
	private int itemCount = -1;
	public void Exec(MelmeTro.RSBContext context) {
		currentContext = context;
		VqT client = new VqT(this);
		VqM.y(context, (VJh)client);
		if(LA.R()) { LA.TL(context, null); client.ss("UsePlatformHTTPClient=true"); }
		VqM.S("list", context);
		VqM.S("itemid", context);
		try {
			// The list and continueonerror steps share this try, so a VqD from them is reported
			// rather than wrapped in EM as in VWO.
			client.p(context.GetInput("list"));
			if(!(LA.Gh(context.GetInput("continueonerror")))) { client.ss(("continueonerror=" + context.GetInput("continueonerror")));  }
			if(!(LA.Gh(context.GetInput("itemcount")))) {
				itemCount = LA.ja(context.GetInput("itemcount"));
				for(int row = 0; (row < itemCount); row++) {
					client.U();
					client.F(row, context.GetInputCount("fieldname"));
					for(int field = 0; (field < client.R(row)); field++) {
						client.U(row, field);
						string fieldName = context.GetInput("fieldname", field);
						client.G(row, fieldName);
						if((context.GetInputItem().ListAttrs(("attr_" + fieldName)).Length > 0)) {
							fieldName = ("attr_" + fieldName);
						}
						// Values go to client.p as read, with no VqM.l format conversion.
						string value = context.GetInput(fieldName, row);
						client.p(row, value);
					}
				}
			}
			else {
				client.U();
				int row = (client.d() - 1);
				// Field 0 is ID from itemid; when LA.Gh is false for fileref, client.F is called
				// again with 2, and FileRef is set at field 1.
				client.F(row, 1);
				client.U(row, 0);
				client.G(row, "ID");
				client.p(row, context.GetInput("itemid"));
				if(!(LA.Gh(context.GetInput("fileref")))) {
					client.F(row, 2);
					client.U(row, 1);
					client.G(row, "FileRef");
					client.p(row, context.GetInput("fileref"));
				}
			}
			client.nX(this);
			client.y();
		} catch(VqD ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			// Same rule as VWO: a VqD with code 909 in batch mode reaches only VqM.y.
			if(LA.Gh(context.GetInput("itemcount")) || ex.i() != 909) {
				VqM.m(context, (System.Exception)ex);
			}
		} catch(MelmeTro.RSBException ex) {
			VqM.y(context, (VJh)client, (System.Exception)ex);
			throw;
		}
		VqM.w(context, (VJh)client);
	}
	public string Info() {
		string s = "";
		return s;
	}
	public void gY(MelmeTro.RSBContext context) {
		MelmeTro.RSBItem item = context.GetOutputItem();
		string errorCode = item.GetAttr("errorcode");
		string errorText = item.GetAttr("errortext");
		bool failed = !LA.Gh(errorText);
		if(itemCount > -1) {
			context.SetOutput("Success", ((failed) ? "false" : "true"));
			if(failed) {
				context.SetOutput("ErrorStatusCode", errorCode);
				context.SetOutput("ErrorMessage", errorText);
			}
		} else {
			context.SetOutput("@affectedrows", ((failed) ? "0" : "1"));
		}
		context.SetOutput("id", context.GetInput("itemid"));
		context.PushItem();
	}
}
}

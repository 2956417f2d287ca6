/*
 * Returns the role assignments of a web or of a named list, one row per assigned member. execute
 * checks objectType and objectName, then has ListAdapter fetch the assignments. ListAdapter
 * reports each assignment through listRoleAssignmentInfoHandler, which buffers it in
 * securityitemList. The buffered items are written as rows only after logging ends, so no row
 * appears until the fetch has returned or its AdapterException has been handled.
 */
using System;

namespace rso200w {


internal class PermissionsOperation : SimpleProcedureOperation, ListAdapterHandler {
	private ListAdapter listAdapter;
	private Request request;
	/// <summary>
	/// Filled by listRoleAssignmentInfoHandler during getRoleAssignments and read by execute
	/// afterwards.
	/// </summary>
	private System.Collections.Generic.List<securityitem> securityitemList = new System.Collections.Generic.List<securityitem>();

	/// <summary>
	/// Holds the arguments of one assignment callback until the row is written.
	/// </summary>
	internal sealed class securityitem {
		public string listmemberprincipalname_evdefen_fieldname;
		public int listrolemask_evdefen_fieldname;
		public bool memberisuser;
		public bool memberglobal;
		public string rolename;
	}

	public string getAuthToken() {
		string authToken = "";
		return authToken;
	}

	public void execute(Request req) {
		request = req;
		String inputObjectname = request.getParameterValue("objectName");
		String inputObjectType = request.getParameterValue("objectType");

		// objectType is compared case-insensitively and must be web or list. Anything else is
		// rejected before the adapter is created.
		if (!Strings.equalsIgnoreCase("web", inputObjectType) && !Strings.equalsIgnoreCase("list", inputObjectType)) {
			throw new SQLStateException("07007", "SharePointException", "An ObjectType value must be one of web/list.");
		}

		// An empty objectName is allowed only when objectType is web.
		if (Strings.isNullOrEmpty(inputObjectname) && Strings.equalsIgnoreCase("list", inputObjectType)) {
			throw ExceptionLocalizer.getException("SharePointException", "An ObjectName must be specified when the ObjectType is list.");
		}

		listAdapter = new ListAdapter(this);

		MetaTextProcedureResponsesLogger.startLog(req, listAdapter);
		try {
			listAdapter.getRoleAssignments(inputObjectname, inputObjectType);
		} catch (AdapterException exception) {
			MetaTextProcedureResponsesLogger.logError(req, listAdapter, exception);
			MetaTextProcedureResponsesLogger.logException(req, exception);
		}
		MetaTextProcedureResponsesLogger.endLog(req, listAdapter);

		foreach (securityitem item in securityitemList) {
			request.setColumnValue("MemberID", item.listmemberprincipalname_evdefen_fieldname);
			// The mask and both flags become text by concatenation. C# writes bools as "True" or
			// "False".
			request.setColumnValue("Mask", item.listrolemask_evdefen_fieldname + "");
			request.setColumnValue("MemberIsUser", item.memberisuser + "");
			request.setColumnValue("MemberGlobal", item.memberglobal + "");
			request.setColumnValue("RoleName", item.rolename);
			request.processRow();
		}
	}

	public void wssonResultRecordHandler(int queryid, string recordName) {
	}

	public void responseHandler(byte[] bytes, String xml, String rootname, String warningsXml, bool[] responseSaved) {
		try {
			responseSaved[0] = Net.saveResponseToTextFile(request, bytes, responseSaved[0]);
		} catch (Exception) {
		}
	}

	public void webMetaDataHandler(string baseTemplateName) {
	}


	/// <summary>
	/// Copies the callback arguments into a new item and appends it, so rows keep the order the
	/// adapter reports them in.
	/// </summary>
	public void listRoleAssignmentInfoHandler(string listmemberprincipalname_evdefen_fieldname, int listrolemask_evdefen_fieldname, bool memberisuser, bool memberglobal, string rolename) {
		securityitem item = new securityitem();
		item.listmemberprincipalname_evdefen_fieldname = listmemberprincipalname_evdefen_fieldname;
		item.listrolemask_evdefen_fieldname = listrolemask_evdefen_fieldname;
		item.memberisuser = memberisuser;
		item.memberglobal = memberglobal;
		item.rolename = rolename;
		securityitemList.Add(item);
	}

public PermissionsOperation() {}
}
}

/*
 * Lists users, optionally narrowed to a group or a role, one row per user. execute passes group
 * and role to UserGroupService as "UserGroup=" and "UserRole=" config strings, then calls
 * getUserCollection. Each user reported through userInfoHandler is buffered as a UserInfo and
 * written by printListItem after logging ends. userInfoHandler and responseHandler are the only
 * callbacks that do any work.
 */
using System;

namespace rso200w {


internal class UsersOperation : SimpleProcedureOperation, UserGroupHandler {
	private UserGroupService userGroupService;
	private Request request;
	/// <summary>
	/// Filled by userInfoHandler during getUserCollection, then read by execute.
	/// </summary>
	private System.Collections.Generic.List<UserInfo> memberItemList = new System.Collections.Generic.List<UserInfo>();

	public void execute(Request req) {
		request = req;
		userGroupService = new UserGroupService(this);
		MetaTextProcedureResponsesLogger.startLog(req, userGroupService);
		if (Strings.isGaePlatform()) {
			Strings.initPlatformClient(req, null);
			userGroupService.config("UsePlatformHTTPClient=true");
		}

		// Cleared before querying, so a reused instance does not repeat earlier users.
		memberItemList.Clear();

		try {
			if (!Strings.isNullOrEmpty(request.getParameterValue("group"))) {
				// For example, group "Owners" becomes the config string "UserGroup=Owners".
				userGroupService.config("UserGroup=" + request.getParameterValue("group"));
			}

			// Role is applied independently of group, so both filters can be set at once.
			if (!Strings.isNullOrEmpty(request.getParameterValue("role"))) {
				userGroupService.config("UserRole=" + request.getParameterValue("role"));
			}

			userGroupService.getUserCollection();
		} catch (AdapterException exception) {
			MetaTextProcedureResponsesLogger.logError(req, userGroupService, exception);
			MetaTextProcedureResponsesLogger.logException(req, exception);
		}
		MetaTextProcedureResponsesLogger.endLog(req, userGroupService);

		foreach (UserInfo item in memberItemList) {
			printListItem(item);
		}
	}

	public String getAuthToken() {
		String authToken = "";
		return authToken;
	}

	private void printListItem(UserInfo item) {
		request.setColumnValue("id", item.id);
		request.setColumnValue("name", item.name);
		request.setColumnValue("email", item.email);
		request.setColumnValue("loginname", item.loginname);
		request.setColumnValue("notes", item.notes);
		request.setColumnValue("securityid", item.securityid);
		// Both flags become "True" or "False" text.
		request.setColumnValue("isindomaingroup", item.isindomaingroup + "");
		request.setColumnValue("issiteadmin", item.issiteadmin + "");
		request.processRow();
	}

	public void errorHandler(int code, String message) { }

	public void responseHandler(byte[] bytes, String xml, String rootname, String warningsXml, bool[] responseSaved) {
		try {
			responseSaved[0] = Net.saveResponseToTextFile(request, bytes, responseSaved[0]);
		} catch (Exception) {
		}
	}

	public void logHandler(String message) { }

	public void groupInfoHandler(String id, String name, String description, String ownerId, String ownerType) { }

	public void roleInfoHandler(String description, bool ishidden, String id, String name, long permissions, String roletype) { }

	/// <summary>
	/// Copies the callback values into a new UserInfo and appends it, so rows keep the order the
	/// service reports them in.
	/// </summary>
	public void userInfoHandler(string email, string id, bool isindomaingroup, bool issiteadmin, string loginname, string name, string notes, string securityid) {
		UserInfo item = new UserInfo();
		item.email = email;
		item.id = id;
		item.name = name;
		item.loginname = loginname;
		item.notes = notes;
		item.securityid = securityid;
		item.isindomaingroup = isindomaingroup;
		item.issiteadmin = issiteadmin;
		memberItemList.Add(item);
	}

public UsersOperation() {}
}
}

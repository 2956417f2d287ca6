/*
 * Lists role definitions for a user, for a group, or for the whole site. execute picks the query
 * by username first, then groupname, then neither. UserGroupService reports each role through
 * roleInfoHandler, which buffers a RoleDefinition. After logging ends, printRoleDefinitions writes
 * each buffered role as one row. roleInfoHandler and responseHandler are the only callbacks that
 * do any work.
 */
using System;

namespace rso200w {


internal class RoleDefinitionsOperation : SimpleProcedureOperation, UserGroupHandler {
	private UserGroupService userGroupService;
	private Request request;
	/// <summary>
	/// Filled by roleInfoHandler while the service query runs, then read by execute.
	/// </summary>
	private System.Collections.Generic.List<RoleDefinition> roleDefinitionsList = new System.Collections.Generic.List<RoleDefinition>();

	public void execute(Request req) {
		this.request = req;
		userGroupService = new UserGroupService(this);
		MetaTextProcedureResponsesLogger.startLog(req, userGroupService);
		if (Strings.isGaePlatform()) {
			Strings.initPlatformClient(req, null);
			userGroupService.config("UsePlatformHTTPClient=true");
		}
		// Cleared before querying, so a reused instance does not repeat roles from an earlier run.
		roleDefinitionsList.Clear();
		try {
			// username takes priority when both username and groupname are given.
			if (!Strings.isNullOrEmpty(request.getParameterValue("username"))) {
				userGroupService.getRoleCollectionFromUser(request.getParameterValue("username"));
			} else if (!Strings.isNullOrEmpty(request.getParameterValue("groupname"))) {
				userGroupService.getRoleCollectionFromGroup(request.getParameterValue("groupname"));
			} else {
				userGroupService.getRoleCollection();
			}
		} catch (AdapterException exception) {
			MetaTextProcedureResponsesLogger.logError(req, userGroupService, exception);
			MetaTextProcedureResponsesLogger.logException(req, exception);
		}
		MetaTextProcedureResponsesLogger.endLog(req, userGroupService);

		foreach (RoleDefinition item in roleDefinitionsList) {
			printRoleDefinitions(item);
		}
	}

	public String getAuthToken() {
		String authToken = "";
		return authToken;
	}

	private void printRoleDefinitions(RoleDefinition roleDefinitions) {
		// ishidden becomes "True" or "False", and the long permissions value becomes its decimal
		// text.
		request.setColumnValue("ishidden",roleDefinitions.ishidden + "");
		request.setColumnValue("description", roleDefinitions.description);
		request.setColumnValue("id", roleDefinitions.id);
		request.setColumnValue("name", roleDefinitions.name);
		request.setColumnValue("roletype", roleDefinitions.roletype);
		request.setColumnValue("permissions", roleDefinitions.permissions + "");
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

	/// <summary>
	/// Copies the callback values into a new RoleDefinition and appends it, so rows keep the order
	/// the service reports them in.
	/// </summary>
	public void roleInfoHandler(String description, bool ishidden, String id, String name, long permissions, String roletype) {
		RoleDefinition item = new RoleDefinition();
		item.description = description;
		item.id = id;
		item.name = name;
		item.ishidden = ishidden;
		item.permissions = permissions;
		item.roletype = roletype;
		roleDefinitionsList.Add(item);
	}

	public void userInfoHandler(string email, string id, bool isindomaingroup, bool issiteadmin, string loginname, string name, string notes, string securityid) { }

public RoleDefinitionsOperation() {}
}
}

/*
 * Reads one SharePoint group's details and writes them as a single row. execute copies each
 * non-empty input parameter into slot 0 of the UserGroupService parameter set, calls getGroupInfo,
 * and then reads slot 0 back into columns. An AdapterException is logged inside the try block, but
 * the row is still written afterwards from whatever the service holds at that point.
 */
using System;

namespace rso200w {


internal class GroupInfoOperation : SimpleProcedureOperation {
	private UserGroupService groupService = null;
	private Request request;
	public void execute(Request req) {
        this.request = req;
        groupService = new UserGroupService();


		MetaTextProcedureResponsesLogger.startLog(req, groupService);

		// On the GAE platform the platform client is initialized and the service is switched to it
		// before any parameter is set.
		if(Strings.isGaePlatform()) {
			Strings.initPlatformClient(req, null);
			groupService.config("UsePlatformHTTPClient=true");
        }

        try {
            // Empties the parameter set so slot 0 holds only this request's values.
            groupService.ClearAllParameters();

            // Presence is tested with getParameterValue, but the stored value is the first indexed
            // value of the same parameter.
            if (!Strings.isNullOrEmpty(request.getParameterValue("name"))) {
                groupService.addList(0, request.getIndexedParameterValue("name", 0));
            }

            if (!Strings.isNullOrEmpty(request.getParameterValue("newname"))) {
                groupService.addNewName(0, request.getIndexedParameterValue("newname", 0));
            }

            if (!Strings.isNullOrEmpty(request.getParameterValue("description"))) {
                groupService.addDescription(0, request.getIndexedParameterValue("description", 0));
            }

            if (!Strings.isNullOrEmpty(request.getParameterValue("ownerlogin"))) {
                groupService.addOwnerLogin(0, request.getIndexedParameterValue("ownerlogin", 0));
            }

            if (!Strings.isNullOrEmpty(request.getParameterValue("defaultlogin"))) {
                groupService.addDefaultLogin(0, request.getIndexedParameterValue("defaultlogin", 0));
            }

            if (!Strings.isNullOrEmpty(request.getParameterValue("ownertype"))) {
                // Owner type matches "user" case-insensitively and stores 0. Any other non-empty
                // value stores 1. The same codes are turned back into "User" and "Group" below.
                if (request.getIndexedParameterValue("ownertype", 0).ToLower().Equals("user")) {
                    groupService.addOwnerType(0, 0);
                } else {
                    groupService.addOwnerType(0, 1);
                }
            }

        	groupService.getGroupInfo();
		} catch (AdapterException exception) {
			MetaTextProcedureResponsesLogger.logError(req, groupService, exception);
			MetaTextProcedureResponsesLogger.logException(req, exception);
		}

		// Runs even after a caught AdapterException, so the row shows the service's state at that
		// moment.
		request.setColumnValue("defaultlogin", groupService.getDefaultLogin(0));
		request.setColumnValue("description", groupService.getDescription(0));
		// A null group name becomes an empty string. The other getters are passed through as
		// returned.
		request.setColumnValue("name", groupService.getList(0) == null ? "" : groupService.getList(0));
		request.setColumnValue("ownerlogin", groupService.getOwnerLogin(0));
		// Any owner type other than 0 is reported as Group.
		if (groupService.getOwnerType(0) == 0) {
			request.setColumnValue("ownertype", "User");
		} else {
			request.setColumnValue("ownertype", "Group");
		}

        request.processRow();

		 // Logging ends only after the row has been written.
		 MetaTextProcedureResponsesLogger.endLog(req, groupService);
	}

	public string getAuthToken() {
		string authToken = "";
		return authToken;
	}

public GroupInfoOperation() {}
}
}

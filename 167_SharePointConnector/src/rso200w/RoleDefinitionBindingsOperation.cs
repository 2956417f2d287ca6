/*
 * Returns the role definitions bound to one role assignment, through REST. The URL is taken whole
 * from RoleDefinitionBindingsDeferred when that parameter is given. Otherwise it is built from
 * listname, principalId and an optional itemid. Each result passed to returnResult becomes one row
 * with id, name, description, the High and Low parts of BasePermissions, and the result set name
 * as type.
 */
using System;

namespace rso200w {


internal class RoleDefinitionBindingsOperation : SimpleProcedureOperation, RestResultHandler {
	private Request request;
public void execute(Request req) {
		this.request = req;

		DefaultExtendedProcedureResponse extResponse = new DefaultExtendedProcedureResponse(this, false);
		DeferredSOAPResponseProcessor responseProcessor = new DeferredSOAPResponseProcessor(req, extResponse);    
        responseProcessor.initialize();

		// A non-empty deferred value is used as the URL as it is. In that case listname, itemid
		// and principalId are neither read nor checked.
		String url = request.getParameterValue("RoleDefinitionBindingsDeferred");
		if (Strings.isNullOrEmpty(url)) {
			String inputListname = request.getParameterValue("listname");
			String inputitemId = request.getParameterValue("itemid");
			String inputprincipalId = request.getParameterValue("principalId");

			if (Strings.isNullOrEmpty(inputListname)) {
				throw ExceptionLocalizer.getException("SharePointException", "An list name must be specified.");
			}
			// principalId is required to build the URL. itemid is optional.
			if (Strings.isNullOrEmpty(inputprincipalId)) {
				throw ExceptionLocalizer.getException("SharePointException", "An RoleAssignment principal id must be specified.");
			}

			if (Strings.isNullOrEmpty(inputitemId)) {
				// For example, list "Docs" and principal 12 with no item give
				// ".../getbytitle('Docs')/roleassignments/getbyprincipalid(12)/RoleDefinitionBindings".
				// The principal id is not quoted, unlike the list title and the item id.
				url = responseProcessor.getEndpointURI() + "/lists/getbytitle('{0}')/roleassignments/getbyprincipalid({1})/RoleDefinitionBindings"; 
				url = Strings.format(url, responseProcessor.replacePathParameters(new string[] { inputListname, inputprincipalId }));
			} else {
				url = responseProcessor.getEndpointURI() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments/getbyprincipalid({2})/RoleDefinitionBindings"; 
				url = Strings.format(url, responseProcessor.replacePathParameters(new string[] { inputListname, inputitemId, inputprincipalId }));
			}
		}
		//submits the request
		responseProcessor.doSubmit(req, url , "GET", null);

        // Errors recorded on the response object during submission are thrown here.
        if (extResponse.getException() != null) {
            throw extResponse.getException();
        }
	}

	public String getAuthToken() {
		String authToken = "";
		return authToken;
	}

	public void returnResult(ResultSetProcedureResult result) {
		int r = 0;
		while(r < result.columnNamesList.size()) {
			String columnName = (String) result.columnNamesList.getValue(r);
			Object columnValue = result.columnValueMap.getValue(r);
			// BasePermissions is a nested result. Its High and Low properties become
			// PermissionHigh and PermissionLow, matched case-insensitively, and its other
			// properties are skipped.
			if (Strings.equalsIgnoreCase("BasePermissions", columnName)) {
				ResultSetProcedureResult permissions = (ResultSetProcedureResult) columnValue;
				for (int i = 0; i < permissions.columnNamesList.size(); i++) {
					String propName = (String) permissions.columnNamesList.getValue(i);
					// Nested property values are cast to string.
					String propValue = (String) permissions.columnValueMap.getValue(i);
					if (Strings.equalsIgnoreCase("High", propName)) {
						request.setColumnValue("PermissionHigh",propValue);
					} else if (Strings.equalsIgnoreCase("Low", propName)) {
						request.setColumnValue("PermissionLow",propValue);
					}
				}
			} else if (Strings.equalsIgnoreCase("id", columnName)) {
				request.setColumnValue("id",(string)columnValue);
			} else if (Strings.equalsIgnoreCase("name", columnName)) {
				request.setColumnValue("name",(string)columnValue);
			} else if (Strings.equalsIgnoreCase("description", columnName)) {
				request.setColumnValue("description",(string)columnValue);
			}
			r++;
		}

		// type comes from the result set's name, not from a column, and is set after the column
		// loop on every row.
		request.setColumnValue("type", result.resultSetName);
		request.processRow();
	}

public RoleDefinitionBindingsOperation() {}
}
}

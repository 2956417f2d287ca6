/*
 * Fetches role assignments for a list, or for one item in it, through the REST endpoint. execute
 * builds the URL from listname and an optional itemid and submits a GET through
 * DeferredSOAPResponseProcessor. Results arrive through returnResult, and each call writes one
 * row. Nested member and role-binding results are not expanded here: only their resultSetUniqueId
 * is written, into the columns ending in "deferred".
 */
using System;

namespace rso200w {


internal class RoleAssignmentsRestOperation : SimpleProcedureOperation, RestResultHandler {
	private Request request;
public void execute(Request req){
		request=req;

		DefaultExtendedProcedureResponse extResponse = new DefaultExtendedProcedureResponse(this,false);
		DeferredSOAPResponseProcessor responseProcessor = new DeferredSOAPResponseProcessor(req, extResponse);   

        // Initialized before the endpoint URI is read and the request is submitted.
        responseProcessor.initialize();

		String inputListname = request.getParameterValue("listname");
		String inputitemId = request.getParameterValue("itemid");

		string url="";

		if(Strings.isNullOrEmpty(inputListname)){
			throw ExceptionLocalizer.getException("SharePointException", "An list name must be specified.");
		}

		// Without itemid the URL targets the list's assignments, and with it the item's. For
		// example, list "Docs" and item 7 give endpoint +
		// "/lists/getbytitle('Docs')/items('7')/roleassignments". The values pass through
		// replacePathParameters first.
		if(Strings.isNullOrEmpty(inputitemId)){
			url = responseProcessor.getEndpointURI() + "/lists/getbytitle('{0}')/roleassignments"; 
			url = Strings.format(url, responseProcessor.replacePathParameters(new string[] { inputListname }));
		} else {
			url = responseProcessor.getEndpointURI() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments"; 
			url = Strings.format(url, responseProcessor.replacePathParameters(new string[] { inputListname, inputitemId }));
		}

		//submits the request
		responseProcessor.doSubmit(req, url, "GET", null);

        // Errors recorded on the response object during submission are thrown from here.
        if (extResponse.getException() != null) {
            throw extResponse.getException();
        }
	}

	public String getAuthToken() {
		String authToken = "";
		return authToken;
	}

/// <summary>
/// Walks the columns by index and matches names case-insensitively, ignoring unknown columns. The
/// member and roledefinitionbindings values are cast to ResultSetProcedureResult, and the
/// principalid value to string.
/// </summary>
public void returnResult(ResultSetProcedureResult result) {
	int r = 0;

		while(r < result.columnNamesList.size()) {
			String columnName = (String) result.columnNamesList.getValue(r);
			Object columnValue = result.columnValueMap.getValue(r);

			if (Strings.equalsIgnoreCase("principalid", columnName)) {
				request.setColumnValue("principalid",(string)columnValue);
			} else if (Strings.equalsIgnoreCase("member", columnName)) {
				request.setColumnValue("memberdeferred",((ResultSetProcedureResult)columnValue).resultSetUniqueId); 
			} else if (Strings.equalsIgnoreCase("roledefinitionbindings", columnName)) {
				request.setColumnValue("roledefinitionbindingsdeferred",((ResultSetProcedureResult)columnValue).resultSetUniqueId); 
			}

			r++;
		}
		// Writes one row per call even when no column matched.
		request.processRow();
	}

public RoleAssignmentsRestOperation() {}
}
}

/*
 * Returns the views of one list, either the single view chosen by viewid or all of its views,
 * sorted by title without regard to case. With viewid, the ViewsAdapter that fetched the view is
 * itself added as the result. Without it, getViews triggers viewResourceHandler for each view, and
 * each call adds a new ViewsAdapter filled from the callback. The collected adapters are then
 * sorted and each is written as a row.
 */
using System;

namespace rso200w {


internal class ViewsOperation : SimpleProcedureOperation, ViewsHandler {
	private Request request;
	/// <summary>
	/// Holds the adapters to write: either the fetching adapter itself or one new adapter per
	/// callback.
	/// </summary>
	private System.Collections.Generic.List<ViewsAdapter> ViewItemList = new System.Collections.Generic.List<ViewsAdapter>();
	/// <summary>
	/// Stored so viewResourceHandler can set each reported view's list name.
	/// </summary>
	private string paramlistname = "";

	public void execute(Request req) {
		this.request = req;
		ViewItemList.Clear();

		paramlistname = request.getParameterValue("list");
		String viewid = request.getParameterValue("viewid");
		// Checked before logging starts. The message text is localized through
		// ExceptionLocalizer.getString before it is wrapped.
		if (Strings.isNullOrEmpty(paramlistname)) {
			throw new SQLStateException("07007", "SharePointException", ExceptionLocalizer.getString("The List must be specified to return Views."));
		}

		ViewsAdapter listFields = new ViewsAdapter(this);
		MetaTextProcedureResponsesLogger.startLog(req, listFields);

		if(Strings.isGaePlatform()) {
			Strings.initPlatformClient(req, null);
			listFields.config("UsePlatformHTTPClient=true");
		}

		try {
			listFields.setList(paramlistname);

			if (!Strings.isNullOrEmpty(viewid)) {
				listFields.setViewid(viewid);
				listFields.getView();
				ViewItemList.Add(listFields);
			} else if (!Strings.isNullOrEmpty(paramlistname)) {
				listFields.getViews();
			}

			MetaTextProcedureResponsesLogger.endLog(req, listFields);

			// Rows come out in the order sortByName returns.
			ViewItemList = sortByName(ViewItemList);

			for (int i = 0; i < ViewItemList.Count; i++) {			
				ViewsAdapter listingfields = ViewItemList[i];

				request.setColumnValue("viewid", listingfields.getViewid());
				request.setColumnValue("name", listingfields.getTitle());
				request.setColumnValue("list", listingfields.getList());
				request.setColumnValue("fields", listingfields.getFieldNames());
				request.setColumnValue("isdefault", listingfields.getIsDefaultView() + "");
				request.setColumnValue("query", listingfields.getQuery());
				// The type column holds the value stored with setPersonalView.
				request.setColumnValue("type", listingfields.getPersonalView());

				request.processRow();
			}

		} catch(Exception exception) {
			// Errors from the fetch, the sort or row writing are passed to logError and then
			// logException.
			MetaTextProcedureResponsesLogger.logError(req, listFields, exception);
			MetaTextProcedureResponsesLogger.logException(req, exception);
		}
	}

	public String getAuthToken() {
		String authToken = "";
		return authToken;
	}

	/// <summary>
	/// Builds a new list by insertion. Each view goes in before the first entry whose lowercased
	/// title compares greater; otherwise it is appended. Equal titles keep their input order,
	/// because only a strictly smaller comparison inserts earlier. Example: titles "b", "A", "a"
	/// give "A", "a", "b". A null title would throw when ToLower is called.
	/// </summary>
	private System.Collections.Generic.List<ViewsAdapter> sortByName(System.Collections.Generic.List<ViewsAdapter> listingitems) {
		System.Collections.Generic.List<ViewsAdapter> result = new System.Collections.Generic.List<ViewsAdapter>();
		for (int i = 0; i < listingitems.Count; i++) {
			ViewsAdapter list = listingitems[i];
			bool wasInserted = false;
			for (int j = 0; j < result.Count; j++) {
				ViewsAdapter otherlist = result[j];
				if (list.getTitle().ToLower().CompareTo(otherlist.getTitle().ToLower()) < 0) {
					result.Insert(j, list);
					wasInserted = true;
					break;
				}
			}
			if (!wasInserted) {
				result.Add(list);
			}

		}
		return result;
	}

	public void errorHandler(int code, String message) {
	}

	public void responseHandler(byte[] bytes, String xml, String rootname, String warningsXml, bool[] responseSaved) {
		try {
			responseSaved[0] = Net.saveResponseToTextFile(request, bytes, responseSaved[0]);
		} catch (Exception) {
		}
	}

	public void logHandler(String message) {
	}

	/// <summary>
	/// Each reported view gets its own adapter with id, title, type, default flag and list name.
	/// Fields and query are not set here.
	/// </summary>
	public void viewResourceHandler(String viewId, String viewTitle, String viewType, String viewUrl, bool isDefaultView) {
		ViewsAdapter listFields = new ViewsAdapter();
		listFields.setViewid(viewId);
		listFields.setTitle(viewTitle);
		listFields.setPersonalView(viewType);
		listFields.setIsDefaultView(isDefaultView);
		listFields.setList(paramlistname);

		ViewItemList.Add(listFields);
	}

public ViewsOperation() {}
}
}

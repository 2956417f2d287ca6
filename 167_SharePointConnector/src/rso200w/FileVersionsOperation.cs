/*
 * Lists the stored versions of one file in a document library, writing one row per version.
 * execute stores the request, checks the library and file parameters, has DocsInterface fetch the
 * versions, and then reads them back by index into columns. The class is also the DocsInterface
 * handler. responseHandler saves raw responses through the stored request, and the other callbacks
 * are empty, so every column value comes from the index getters after getVersions returns.
 */
using System;

namespace rso200w {


internal class FileVersionsOperation : SimpleProcedureOperation, DocsHandler {
	/// <summary>
	/// Set at the start of execute and read by responseHandler, so execute must run before any
	/// callback can use it.
	/// </summary>
	private Request request;
public void execute(Request req) {
		this.request = req;

		DocsInterface docsInterface = new DocsInterface(this);
		MetaTextProcedureResponsesLogger.startLog(req, docsInterface);

		// Throws before any parameter is read or any remote call is made.
		if(Strings.isGaePlatform()) {
            throw ExceptionLocalizer.getException("SharePoint Exception", "This operation is not supported in the GAE platform.");
        }

		// Both library and file are required before the version lookup starts.
		MetaTextProcedureResponsesLogger.requireParameter("library", req);
		MetaTextProcedureResponsesLogger.requireParameter("file", req);

		String inputlibrary = request.getParameterValue("library");
		docsInterface.addLibraryPath(inputlibrary);

		String inputfile = request.getParameterValue("file");

		try {
		    docsInterface.getVersions(inputfile);

			// Logging ends before any row is written, so a failure inside the row loop is still
			// caught below, but only after endLog has run.
			MetaTextProcedureResponsesLogger.endLog(req, docsInterface);
			int i = 0;
		    while (i < docsInterface.getVersionCount()) {
				request.setColumnValue("comments", docsInterface.getVersionComments(i));
				request.setColumnValue("createby", docsInterface.getVersionCreatedBy(i));
				request.setColumnValue("date", docsInterface.getVersionDate(i));
				// The numeric size becomes text by concatenation with an empty string.
				request.setColumnValue("size", docsInterface.getVersionSize(i) + "");
				request.setColumnValue("url", docsInterface.getVersionURL(i));
				request.setColumnValue("version", docsInterface.getVersionNumber(i));

				// The row label joins the file and the version number, for example "report.docx
				// version: 2.0".
				request.processRow(inputfile + " version: " + docsInterface.getVersionNumber(i), null);
		        i++;
		    }
		} catch(Exception exception) {
			// Failures from the fetch or from writing rows go to logError and then logException
			// instead of leaving this catch directly.
			MetaTextProcedureResponsesLogger.logError(req, docsInterface, exception);
			MetaTextProcedureResponsesLogger.logException(req, exception);
		}
	}

	public string getAuthToken() {
		string authToken = "";
		return authToken;
	}

	public void errorHandler(int code, string message) {
	}

	public void statusHandler(int code, string message) {
	}

	public void warningHandler(int code, string message) {
	}

	public void optionsInfoGuidHandler(string guid, string title, string url, string type, string allowfileversioning, string pagelayout, string tabpagelayout, bool approvalenabled) {
	}

	public void versionInfoUrlPathHandler(string url, string user, string date, long size, string comments, string version) {
	}

	public void listCountHandler(int count) {
	}

	public void versionCountHandler(int count) {
	}

	public void filesaverbinary(int fileId, long position, int count, byte[] bytes) {
	}

	/// <summary>
	/// Saves the raw response through Net.saveResponseToTextFile and writes the returned flag into
	/// responseSaved[0]. That one-element array lets the caller see the saved state. Any failure
	/// while saving is ignored so it cannot stop the operation.
	/// </summary>
	public void responseHandler(byte[] bytes, string xml, string rootname, string warningsXml, bool[] responseSaved) {
		try {
			responseSaved[0] = Net.saveResponseToTextFile(request, bytes, responseSaved[0]);
		} catch (Exception) {
		}
	}

	public void webUrlPathHandler(string webUrl) {
	}

public FileVersionsOperation() {}
}
}

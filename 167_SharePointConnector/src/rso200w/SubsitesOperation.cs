/*
 * Lists subsites as Title and Url rows. execute asks WSSProxyHandler for web info, and each
 * webInfoHandler callback writes its row at once instead of buffering it. An SDKException from
 * writing a row is stored in cache_exception instead of being thrown inside the proxy's call, so
 * the remaining callbacks still run. execute rethrows the stored exception after the proxy
 * returns.
 */
using System;

namespace rso200w {


internal class SubsitesOperation : SimpleProcedureOperation, WebsHandler {
	/// <summary>
	/// Holds the last SDKException caught in webInfoHandler. A later one replaces an earlier one.
	/// </summary>
	private SDKException cache_exception = null;
	private Request request;

	public string getAuthToken() {
		string authToken = "";
		return authToken;
	}


	public void execute(Request req) {
		request = req;
		WSSProxyHandler wssproxy = new WSSProxyHandler(this);
		MetaTextProcedureResponsesLogger.startLog(req, wssproxy);

		if(Strings.isGaePlatform()) {
			Strings.initPlatformClient(req, null);
			wssproxy.config("UsePlatformHTTPClient=true");
		}

		try {
			// endLog runs only when getWebInfo returns normally. Failures go to logError and
			// logException instead.
			wssproxy.getWebInfo();
			MetaTextProcedureResponsesLogger.endLog(req, wssproxy);
		} catch (Exception exception) {
			MetaTextProcedureResponsesLogger.logError(req, wssproxy, exception);
			MetaTextProcedureResponsesLogger.logException(req, exception);
		}
		// A row-writing failure caught in webInfoHandler is surfaced here, after logging has
		// finished.
		if (cache_exception != null) {
			throw cache_exception;
		}
	}

	public void webTransformationHandler(string version, string webId, string applicationTemplateId, bool isMigrated, string siteName) {
	}

	public void docRootInfoHandler(string url, string wssVersionNumber, string wssVersionName, string language, string locale) {
	}

	public void webAdminInfoHandler(string id, string e_mail, string name, string login, int flags) {
	}

	public void timeZoneInfoHandler(string id, int bias, int daylightBias, string description, string standardDate, string daylightDate, string standardName, int standardBias, string daylightName) {
	}

	public void errorHandler(int code, string message) {
	}

	public void responseHandler(byte[] bytes, string xml, string rootname, string warningsXml, bool[] responseSaved) {
		try {
			responseSaved[0] = Net.saveResponseToTextFile(request, bytes, responseSaved[0]);
		} catch (Exception) {
		}
	}

	public void webMetaDataHandler(string baseTemplateName) {
	}

	/// <summary>
	/// Writes each row as soon as its callback arrives.
	/// </summary>
	public void webInfoHandler(string title, string url) {
		try {
			request.setColumnValue("Title", title);
			request.setColumnValue("Url", url);
			request.processRow();
		} catch (SDKException exception) {
			cache_exception = exception;
		}
	}

	public void webTemplateInfoHandler(string id, string name, string title, string description) {
	}

public SubsitesOperation() {}
}
}

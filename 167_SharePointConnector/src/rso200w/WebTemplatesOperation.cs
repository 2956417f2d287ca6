/*
 * Lists the available web templates as rows of template name and description. execute asks
 * WSSProxyHandler for the templates. Each webTemplateInfoHandler callback buffers a name and
 * description, and after logging ends printWebTemplates writes one row per buffered template.
 * responseHandler saves raw responses, and every other WebsHandler callback is empty.
 */
using System;

namespace rso200w {


internal class WebTemplatesOperation : SimpleProcedureOperation, WebsHandler {
	/// <summary>
	/// Filled by webTemplateInfoHandler during getWebWsTemplates, then read by execute.
	/// </summary>
	private System.Collections.Generic.List<item> wsstemplateList = new System.Collections.Generic.List<item>();
	private WSSProxyHandler wssproxy;
	private Request request;

	/// <summary>
	/// Holds the name and description of one template between the callback and the row output.
	/// </summary>
	internal sealed class item {
		public string webtemplate_evdefen_fieldname;
		public string webtemplatedescription_evdefen_fieldname;
		internal item() {}
		internal item(string name, string description) {
			webtemplate_evdefen_fieldname = name;
			this.webtemplatedescription_evdefen_fieldname = description;
		}
	}

	public string getAuthToken() {
		string authToken = "";
		return authToken;
	}

	public void execute(Request req) {
		request = req;
		wssproxy = new WSSProxyHandler(this);
		MetaTextProcedureResponsesLogger.startLog(req, wssproxy);


		if(Strings.isGaePlatform()) {
			Strings.initPlatformClient(req, null);
			wssproxy.config("UsePlatformHTTPClient=true");
		}
		// Cleared before fetching, so a reused instance does not repeat earlier templates.
		wsstemplateList.Clear();

		try {
			wssproxy.getWebWsTemplates();
		} catch (AdapterException exception) {
			MetaTextProcedureResponsesLogger.logError(req, wssproxy, exception);
			MetaTextProcedureResponsesLogger.logException(req, exception);
		}
		MetaTextProcedureResponsesLogger.endLog(req, wssproxy);

        for (int i = 0; i < wsstemplateList.Count; i++) {
			printWebTemplates(wsstemplateList[i]);
		}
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

	public void webTransformationHandler(string version, string webId, string applicationTemplateId, bool isMigrated, string siteName) {
	}

	public void docRootInfoHandler(string url, string wssVersionNumber, string wssVersionName, string language, string locale) {
	}

	public void webAdminInfoHandler(string id, string e_mail, string name, string login, int flags) {
	}

	public void timeZoneInfoHandler(string id, int bias, int daylightBias, string description, string standardDate, string daylightDate, string standardName, int standardBias, string daylightName) {
	}

	public void webInfoHandler(string title, string url) {
	}

	/// <summary>
	/// Keeps only the name and description. The id and title arguments are dropped.
	/// </summary>
	public void webTemplateInfoHandler(string id, string name, string title, string description) {
		wsstemplateList.Add(new item(name, description));
	}

	private void printWebTemplates(item webTemplate) {
		// A null entry produces no row.
		if (webTemplate == null) {
			return;
		}

		request.setColumnValue("template", webTemplate.webtemplate_evdefen_fieldname);
		request.setColumnValue("description", webTemplate.webtemplatedescription_evdefen_fieldname);
		// The row is also labelled with the template name and description.
		request.processRow(webTemplate.webtemplate_evdefen_fieldname, webTemplate.webtemplatedescription_evdefen_fieldname);
	}

public WebTemplatesOperation() {}
}
}

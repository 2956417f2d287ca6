/*
 * Lists the site's list templates as rows of template and description. Accept keeps the context,
 * clears the collected templates, and has the list client fetch templates with this object as its
 * entry writer. It then disconnects and emits one named row per collected entry. Of the writer
 * callbacks, only AddTemplate keeps anything; the others ignore their input.
 */
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class TemplateList : IIdentified, IEntryWriter
{

  public string GetIdentifier() {
    // Intentionally Empty
    string identifier = "";
    return identifier;
  }


  ListManager client;
  /// <summary>
  /// This collection belongs to the instance and is filled by AddTemplate, so Accept clears it
  /// first to drop entries left from an earlier call.
  /// </summary>
  private TypeMappingList templates = new TypeMappingList();
  RequestContext current;

  public void Accept(RequestContext context) {
    current = context;
    client = new ListManager(this);
    RequestDispatcher.ConfigureClient(context, client);
    // Use Platform HTTP Client only if UsePlatformHTTPClient is set and No Adonet Proxy is set.
if (StringUtil.IsPlatformHttpAvailable()) {
      StringUtil.ApplyProxy(context, null);
      client.HandleRequest("UsePlatformHTTPClient=true");
    }

    // Clear the collected templates
    templates.Clear();

    try {
      client.GetListTemplates();
    }
    catch (CodedException e) {
      RequestDispatcher.LogClientError(context, client, e);
      RequestDispatcher.HandleError(context, e);
    }
    catch (DetailedException e) {
      RequestDispatcher.LogClientError(context, client, e);
      throw;
    }

    // Disconnect (for safety)
    RequestDispatcher.Disconnect(context, client);

    // Perform actual insert(s)
    for (int i = 0; i < templates.Size(); i++) {
      EmitTemplate((TemplateInfo)templates.Get(i));
    }
  }

  public void SetIndexValue(int index, string value) {
  }

  public void AddStringField(string name, string value, string type, bool flag, string extra) {
  }

  public void AddTextField(string name, string value, string type, string format, string extra) {
  }

  public void AddNumericField(string name, string value, string type, string format, int size) {
  }

  public void AddFullRecord(string name, int size, int flags, string format, string extra, string first, string second, int count, string last) {
  }

  public void AddPair(string name, string value) {
  }

  /// <summary>
  /// Only the template and description are kept; name and title are dropped.
  /// </summary>
  public void AddTemplate(string name, string template, string title, string description) {
    TemplateInfo info = new TemplateInfo(template, description);
    templates.Add(info);
  }

  private void EmitTemplate(TemplateInfo info) {
// A null entry produces no row.
if (info == null)
      return;

    current.SetOutput("template", info.Template);
    current.SetOutput("description", info.Description);

    // The row is named by the template value, with the description as the second argument.
    current.CommitNamedRow(info.Template, info.Description);
  }
}

sealed class TemplateInfo {
  internal TemplateInfo() { }
  internal TemplateInfo(string template, string description) { Template = template; Description = description; }

  public string Template;
  public string Description;
}


}

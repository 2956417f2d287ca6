/*
 * Returns the views of one list, or only one view when viewid is given. Accept requires the list
 * parameter, configures a view command with this object as parent, and prepares either the single
 * view or the whole collection. Transform writes one row per view record, keyed "list|viewname",
 * and uses FormatViewXml to turn the viewfields XML into a comma-separated field list and to pass
 * the query XML through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class ListViews : IIdentified, IOutputSink
{
  private TypeMappingList views = new TypeMappingList();
  private string listName = "";

  public void Accept(RequestContext context) {
    listName = context.GetParameter("list");
    string viewId = context.GetParameter("viewid");

    // An empty list name ends the request with code 07007 before any connection is configured.
    if (StringUtil.IsNullOrEmpty(listName)) {
      throw new ErrorDetailException("07007", "SharePointException", SharePointMessages.FormatMessage("The List must be specified to return Views."));
    }

    SharePointViewCommand command = new SharePointViewCommand(this);

    RequestDispatcher.ConfigureClient(context, command);
    // Use Platform HTTP Client only if UsePlatformHTTPClient is set and No Adonet Proxy is set.
if (StringUtil.IsPlatformHttpAvailable()) {
      StringUtil.ApplyProxy(context, null);
      command.HandleRequest("UsePlatformHTTPClient=true");
    }

    try {
      command.SetParentClient(this);

      // List Title can also be specified using the Id...
      command.SetListName(listName);

      // If a specific List View wad asked, retrieve only a specific View...
      if (!StringUtil.IsNullOrEmpty(viewId)) {
        command.SetViewId(viewId);
        command.PrepareGetView();
        views.Add(command);
      } else {
        if (!StringUtil.IsNullOrEmpty(listName)) {
          command.PrepareGetViewCollection();
        }
      }

      // Disconnect (for safety)
      RequestDispatcher.Disconnect(context, command);
    } catch (Exception e) {
      RequestDispatcher.LogClientError(context, command, e);
      RequestDispatcher.HandleError(context, e);
    }
  }

  /// <summary>
  /// Returns null when the property holds no XML or when the built text is empty. For "query" (any
  /// case) the parsed XML is returned whole. For any other property, the first attribute of each
  /// node is appended, e.g. three FieldRef nodes whose first attributes are Title, Created and
  /// Author give "Title,Created,Author".
  /// </summary>
  private string FormatViewXml(AttributeCollection2 record, string propertyName) {
    SqlBuilder builder = new SqlBuilder();
    string xml = record.GetValue(propertyName);

    // Let our helper format the XML
    string formattedXML;
    if (StringUtil.IsNullOrEmpty(xml) == true) {
      formattedXML = null;
    } else {
      SslRenegotiationGuard parser = new SslRenegotiationGuard();
      parser.SetXml(xml);
      parser.Parse();

      // If asking for the query, simply return it...
      if (StringUtil.EqualsIgnoreCase(propertyName, "query")) {
        builder.Append(parser.GetXml());
      } else {
        // Otherwise, iterate the FieldRef elements extracting the opional schemana...
        int count = parser.GetNodeCount();
        for (int i = 0; i < count; i++) {
          int position = i + 1;

          if (parser.HasNode("/ViewFields/FieldRef[" + position + "]")) {
            parser.SelectNode("/ViewFields/FieldRef[" + position + "]");
          }

          // The comma goes before every value after the first, so the result has no trailing
          // separator.
          if (i > 0) {
            builder.Append(",");
          }
          builder.Append(parser.GetAttributeValue(0));
        }
      }

      formattedXML = StringUtil.IsNullOrEmpty(builder.ToString()) ? null : builder.ToString();
    }
    return formattedXML;
  }

  public string GetIdentifier() {
    // Intentionally Empty
    string identifier = "";
    return identifier;
  }

  public void Transform(RequestContext context) {
    AttributeCollection2 record = context.GetCurrentRecord();
    // The id joins the raw list parameter and the view name with "|", e.g. list "Tasks" and view
    // "{V1}" give "Tasks|{V1}".
    context.SetOutput("id", context.GetParameter("list") + "|" + record.GetValue("name"));
    context.SetOutput("list", listName);
    context.SetOutput("viewid", record.GetValue("name"));
    context.SetOutput("name", record.GetValue("displayname"));
    // defaultview is parsed with false as the fallback and then written out as text.
    context.SetOutput("IsDefault", string.Empty + StringUtil.ParseBool(record.GetValue("defaultview"), false));
    context.SetOutput("fields", FormatViewXml(record, "viewfields"));
    context.SetOutput("query", FormatViewXml(record, "query"));
    context.CommitRow();
  }
}
}

/*
 * Google Tasks operations that delete, fetch or insert a single task through the REST API. Each
 * Execute gets a credential value from c() using AuthScope and builds a URL under ApiBaseUrl from
 * the task list and task identifiers. It sends the request through an inherited helper and, on
 * GoogleApiException, goes to HandleError, which always throws. Fetch and insert parse the JSON
 * reply into the shared JsonReader field and push each child of the reply root as an output named
 * after it. Insert builds its request body from a JsonObject with SerializeToJson.
 */
using System;
using System.Collections.Generic;
namespace GmailConnector {
internal class TaskOperationBase : DocsConstants {
  /// <summary>
  /// The scope value passed to c(), whose result every request in this file sends as its credential
  /// argument.
  /// </summary>
  public static string AuthScope = "cl";
  public static string ApiBaseUrl = "https://www.googleapis.com/tasks/v1/";
  public static string JsonContentType = "application/json";
  /// <summary>
  /// Shared by HandleError and the Execute methods, each of which replaces it with a fresh
  /// JsonDocument. ReadJsonPath reads whichever document was loaded last.
  /// </summary>
  protected internal JsonDocument JsonReader = null;
  public TaskOperationBase() {
    h(true);
  }
  /// <summary>
  /// Moves the reader to path s and returns P(). Any exception, including one caused by JsonReader
  /// still being null, is turned into "".
  /// </summary>
  protected internal string ReadJsonPath(string s) {
    try {
      JsonReader.K(s);
      return JsonReader.P();
    } catch (Exception) {
      return "";
    }
  }
  /// <summary>
  /// Never returns normally. A JSON-shaped message leads to an OperationException built from its
  /// error object. Anything else, or a JsonParseException while parsing, leads to an
  /// OperationException wrapping e.
  /// </summary>
  protected internal void HandleError(Exception e) {
    string er = e.Message.Trim();
    // Only a trimmed message that both starts with '{' and ends with '}' is tried as JSON.
    if (er.StartsWith("{") && er.EndsWith("}")) {
      try {
        JsonReader = new JsonDocument();
        JsonReader.S(true);
        JsonReader.j("CacheContent=true");
        JsonReader.F(er);
        JsonReader.K("/json/error");
        DescriptionBuilder eb = new DescriptionBuilder();
        // Each child of the error object adds " name:value". Children with values flagged by
        // OperationHelper.Bh are skipped. For children code 404 and message Not Found, the text
        // reads "error:  code:404 message:Not Found", with two spaces after the colon.
        for (int i = 0; i < JsonReader.V(); i++) {
          string attr = JsonReader.N(i);
          string value = JsonReader.g(i);
          if (!OperationHelper.Bh(value)) eb.Dt(" ").Dt(attr).Dt(":").Dt(value);
        }
        // This throw sits inside the try, but only JsonParseException is caught, so the
        // OperationException reaches the caller.
        throw new OperationException("error: " + eb.ToString());
      }
      catch (JsonParseException) { }
    }
    throw new OperationException(e);
  }
  /// <summary>
  /// Recursively turns a JsonObject into JSON text. Keys and string values go through
  /// OperationHelper.BA; bool, int and double values are appended as they are. For example, {title:
  /// "Buy milk"} gives "{" + BA("title") + ":" + BA("Buy milk") + "}". A null or empty table gives
  /// "{}".
  /// </summary>
  protected internal string SerializeToJson(JsonObject table) {
    DescriptionBuilder sb = new DescriptionBuilder();
    sb.Dt("{");
    if (table != null && table.U() > 0) {
      JsonKeyEnumerator iterator;
      iterator = table.F();
      while (iterator.tE()) {
        string key = (string)iterator.tx();
        sb.Dt(OperationHelper.BA(key)).Dt(":");
        object value = table.g(key);
        if (value is string) {
          string s = (string)value;
          sb.Dt(OperationHelper.BA(s));
        } else if (value is bool || value is int || value is double) {
          sb.Dt(value);
        } else if (value is JsonObject) {
          JsonObject h = (JsonObject)value;
          sb.Dt(SerializeToJson(h));
        } else if (value is JsonArray) {
          JsonArray v = (JsonArray)value;
          sb.Dt("[");
          // Array elements are separated by commas, with none after the last element. Nested
          // JsonObjects are serialized through the same method.
          for (int i = 0; i < v.X(); i++) {
            object o = v.W(i);
            if (o is string) {
              sb.Dt(OperationHelper.BA((string)o));
            } else if (o is bool || o is int || o is double) {
              sb.Dt(o);
            } else if (o is JsonObject) {
              sb.Dt(SerializeToJson((JsonObject)o));
            }
            if (i != v.X() - 1) sb.Dt(",");
          }
          sb.Dt("]");
        }
        // tE() is checked again after the pair is written, so a comma follows every pair except
        // the last one.
        if (iterator.tE()) sb.Dt(",");
      }
    }
    sb.Dt("}");
    string s2 = sb.ToString();
    return s2;
  }
}
/// <summary>
/// Deletes one task and reports success from the status line of the response.
/// </summary>
internal class DeleteTaskOperation : TaskOperationBase, IOperation {
  public void Execute(IRequestContext v1) {
    // When OperationHelper.S() is true, KT is called with the context before anything else runs.
    if (OperationHelper.S()) OperationHelper.KT(v1, null);
    w = v1;
    string cl = c(v1, AuthScope);
    string url = ApiBaseUrl + "lists/";

    string tasklistid = v1.tE("tasklistid");
    string taskid = v1.tE("taskid");
    // Both identifiers are required; the exception fires if either one fails the Bh check.
    if (OperationHelper.Bh(tasklistid) || OperationHelper.Bh(taskid)) {
      throw new OperationException("The 'tasklistid' and 'taskid' parameter must be specified.");
    }
    url = url + tasklistid + "/tasks/" + taskid;

    string s = "";
    try {
      s = m(o, null, cl, url);
    } catch (GoogleApiException e) {
      if (!OperationHelper.Bh(s)) throw new OperationException(s);
      HandleError(e);
    }
    // Success is true only when the inherited r exactly equals "HTTP/1.1 204 No Content". Any
    // other text gives false. The result of the comparison goes through OperationHelper.BY.
    v1.ps("success", OperationHelper.BY(r.Equals("HTTP/1.1 204 No Content")));
    v1.pv("Delete Task " + taskid, null);
  }

  public string GetDescription() {
    DescriptionBuilder buf = new DescriptionBuilder();
    buf.Dt("<rsb:info desc='Delete a task in a Google account.'>");
    buf.Dt(DocsConstants.g);
    buf.Dt(DocsConstants.J);
    buf.Dt(DocsConstants.F);
    buf.Dt(DocsConstants.l);
    buf.Dt(DocsConstants.y);
    buf.Dt(DocsConstants.csz);
    buf.Dt(DocsConstants.cta);
    buf.Dt("<input name=taskid          desc='The task identifier.' required=\'true\'/>");
    buf.Dt("<input name=tasklistid      desc='The task list identifier.' required=\'true\'/>");
    buf.Dt("<output name=success        desc='Delete task success or not.'/>");
    buf.Dt("</rsb:info>");
    string s = buf.ToString();
    return s;
  }
}
/// <summary>
/// Fetches one task and pushes every top-level field of the reply as an output under its own name.
/// </summary>
internal class GetTaskOperation : TaskOperationBase, IOperation {
  public void Execute(IRequestContext v1) {
    if (OperationHelper.S()) OperationHelper.KT(v1, null);
    w = v1;
    string cl = c(v1, AuthScope);
    string url = ApiBaseUrl + "lists/";

    string tasklistid = v1.tE("tasklistid");
    string taskid = v1.tE("taskid");
    if (OperationHelper.Bh(tasklistid) || OperationHelper.Bh(taskid)) {
      throw new OperationException("The 'tasklistid' and 'taskid' parameter must be specified.");
    }
    url = url + tasklistid + "/tasks/" + taskid;

    string s = "";
    try {
      s = m(P, null, cl, url);
    } catch (GoogleApiException e) {
      if (!OperationHelper.Bh(s)) throw new OperationException(s);
      HandleError(e);
    }
    // CacheContent=true and ReturnRawString=false are set before the reply is loaded. Reading
    // starts at "/json/", the root of the reply.
    JsonReader = new JsonDocument();
    JsonReader.S(true);
    JsonReader.j("CacheContent=true");
    JsonReader.j("ReturnRawString=false");
    JsonReader.F(s);
    JsonReader.K("/json/");

    int count = JsonReader.V();
    string title = "";
    for (int i = 0; i < count; i++) 
    {
      string value = JsonReader.g(i);
      v1.ps(JsonReader.N(i), value);
      // The title is captured only for the log line below. If the reply has no title child, the
      // line reads "Get Task " with nothing after it.
      if(JsonReader.N(i).Equals("title")){
        title = value;
      }
    }

    v1.pv("Get Task " + title, null);
  }

  public string GetDescription() {
    DescriptionBuilder buf = new DescriptionBuilder();
    buf.Dt("<rsb:info desc='Get a task in a Google account.'>");
    buf.Dt(DocsConstants.g);
    buf.Dt(DocsConstants.J);
    buf.Dt(DocsConstants.F);
    buf.Dt(DocsConstants.l);
    buf.Dt(DocsConstants.y);
    buf.Dt(DocsConstants.csz);
    buf.Dt(DocsConstants.cta);
    buf.Dt("<input name=tasklistid      desc='The task list identifier.' required=\'true\'/>");
    buf.Dt("<input name=taskid          desc='The task identifier.' required=\'true\'/>");
    buf.Dt("<output name=kind           desc='The type of the resource.'/>");
    buf.Dt("<output name=id             desc='The task identifier.'/>");
    buf.Dt("<output name=etag           desc='The ETag of the resource.'/>");
    buf.Dt("<output name=title          desc='The title of the task.'/>");
    buf.Dt("<output name=updated        desc='The last modification time of the task.'/>");
    buf.Dt("<output name=selflink       desc='The URL pointing to this task. Used to retrieve, update, or delete this task.'/>");
    buf.Dt("<output name=parent         desc='The parent task identifier. This field is omitted if it is a top-level task. This field is read-only.'/>");
    buf.Dt("<output name=position       desc='String indicating the position of the task among its sibling tasks under the same parent task or at the top level.'/>");
    buf.Dt("<output name=notes          desc='Notes describing the task.'/>");
    buf.Dt("<output name=status         desc='Status of the task. This is either needsAction or completed.'/>");
    buf.Dt("<output name=due            desc='Due date of the task (as an RFC 3339 timestamp).'/>");
    buf.Dt("<output name=completed      desc='Completion date of the task (as an RFC 3339 timestamp).'/>");
    buf.Dt("<output name=deleted        desc='Flag indicating whether the task has been deleted. The default is False.'/>");
    buf.Dt("<output name=hidden         desc='Flag indicating whether the task is hidden.'/>");
    buf.Dt("</rsb:info>");
    string s = buf.ToString();
    return s;
  }
}
/// <summary>
/// Creates a task in a list and pushes every top-level field of the created task as an output.
/// </summary>
internal class InsertTaskOperation : TaskOperationBase, IOperation {
  public void Execute(IRequestContext v1) {
    if (OperationHelper.S()) OperationHelper.KT(v1, null);
    w = v1;
    string cl = c(v1, AuthScope);
    string url = ApiBaseUrl + "lists/";

    string tasklistid = v1.tE("tasklistid");
    if (OperationHelper.Bh(tasklistid))
    {
      throw new OperationException("The 'tasklistid' parameter must be specified.");
    }
    url = url + tasklistid + "/tasks";
    string parent = v1.tE("parent");
    string previous = v1.tE("previous");
    if (!OperationHelper.Bh(parent))
    {
      // For parent P1 and previous T2, the URL ends in "/tasks?parent=P1&previous=T2". With only
      // previous set, it ends in "/tasks?previous=T2".
      url = url + "?parent=" + parent;
    }
    if (!OperationHelper.Bh(previous))
    {
      // Checking IndexOf("?") > 0 is enough here, because ApiBaseUrl never begins with '?'.
      url = url + (url.IndexOf("?") > 0 ? "&" : "?") + "previous=" + previous;
    }

    string title = v1.tE("title");
    if (OperationHelper.Bh(title))
    {
      throw new OperationException("The 'title' parameter must be specified.");
    }
    // title is always put in the body; notes and due are added only when they pass the Bh checks.
    JsonObject h = new JsonObject();
    h.g("title", title);

    string notes = v1.tE("notes");
    if (!OperationHelper.Bh(notes))
    {
      h.g("notes", notes);
    }
    
    string due = v1.tE("due");
    if (!OperationHelper.Bh(due))
    {
      h.g("due", due);
    }

    string bd = SerializeToJson(h);

    string s = "";
    try {
      // The serialized body is sent with the application/json content type.
      s = k(ctb, bd, cl, url, null, null, JsonContentType);
    } catch (GoogleApiException e) {
      if (!OperationHelper.Bh(s)) throw new OperationException(s);
      HandleError(e);
    }
    JsonReader = new JsonDocument();
    JsonReader.S(true);
    JsonReader.j("CacheContent=true");
    JsonReader.j("ReturnRawString=false");
    JsonReader.F(s);
    JsonReader.K("/json/");

    int count = JsonReader.V();
    for (int j = 0; j < count; j++) {
      string value = JsonReader.g(j);
      v1.ps(JsonReader.N(j), value);
    }

    v1.pv("Insert List " + title, null);
  }

  public string GetDescription() {
    DescriptionBuilder buf = new DescriptionBuilder();
    buf.Dt("<rsb:info desc='Insert a task in a Google account.'>");
    buf.Dt(DocsConstants.g);
    buf.Dt(DocsConstants.J);
    buf.Dt(DocsConstants.F);
    buf.Dt(DocsConstants.l);
    buf.Dt(DocsConstants.y);
    buf.Dt(DocsConstants.csz);
    buf.Dt(DocsConstants.cta);
    buf.Dt("<input name=tasklistid      desc='The task list identifier.' required=\'true\'/>");
    buf.Dt("<input name=title           desc='The task list title.' required=\'true\'/>");
    buf.Dt("<input name=notes           desc='The notes describing the task.'/>");
    buf.Dt("<input name=due             desc='The due date of the task (as an RFC 3339 timestamp). For instance: 2010-10-15T11:03:47.681Z'/>");
    buf.Dt("<input name=parent          desc='The parent task identifier. If the task is created at the top level, this parameter is omitted.'/>");
    buf.Dt("<input name=previous        desc='The previous sibling task identifier. If the task is created at the first position among its siblings, this parameter is omitted.'/>");
    buf.Dt("<output name=kind           desc='The type of the resource.'/>");
    buf.Dt("<output name=id             desc='The task identifier.'/>");
    buf.Dt("<output name=etag           desc='The ETag of the resource.'/>");
    buf.Dt("<output name=title          desc='The title of the task.'/>");
    buf.Dt("<output name=updated        desc='The last modification time of the task.'/>");
    buf.Dt("<output name=selflink       desc='The URL pointing to this task. Used to retrieve, update, or delete this task.'/>");
    buf.Dt("<output name=parent         desc='The parent task identifier. This field is omitted if it is a top-level task. This field is read-only.'/>");
    buf.Dt("<output name=position       desc='String indicating the position of the task among its sibling tasks under the same parent task or at the top level.'/>");
    buf.Dt("<output name=notes          desc='Notes describing the task.'/>");
    buf.Dt("<output name=status         desc='Status of the task. This is either needsAction or completed.'/>");
    buf.Dt("<output name=due            desc='Due date of the task (as an RFC 3339 timestamp).'/>");
    buf.Dt("<output name=completed      desc='Completion date of the task (as an RFC 3339 timestamp).'/>");
    buf.Dt("<output name=deleted        desc='Flag indicating whether the task has been deleted. The default is False.'/>");
    buf.Dt("<output name=hidden         desc='Flag indicating whether the task is hidden.'/>");
    buf.Dt("</rsb:info>");
    string s = buf.ToString();
    return s;
  }
}
}

/*
 * Common base for the task operations. It holds the REST endpoint, the service name passed to
 * base.i for the access token, the JSON content type, and a JsonReader field that operations fill
 * with their last parsed reply. ThrowApiError turns a failed call's exception into a
 * ConnectorException, pulling fields out of a JSON error body when the message holds one.
 * SerializeJson builds request bodies from QueryParameters.
 */
namespace App.Messaging {

internal class TasksApiBase : ConnectorBase {
    /// <summary>
    /// This reader is shared by the derived operations, QueryValue and ThrowApiError. It stays null
    /// until one of them creates a reader.
    /// </summary>
    protected internal JsonReader Reader = null;

    // Tasks API Resource paths
    public static string ServiceName = "cl";
    public static string TasksBaseUrl = "https://www.googleapis.com/tasks/v1/";
    public static string JsonContentType = "application/json";

    public TasksApiBase() {
        c(true);
    }
    // Convenience method debugging only
    protected internal string QueryValue(string path) {
        try {
            Reader.i(path);
            return Reader.i();
        } catch (System.Exception) {
        }
        return "";
    }

    // Will try to create an error from a generic Exception
    protected internal void ThrowApiError(System.Exception error) {
        string message = error.Message.Trim();

        // Only a trimmed message that starts with { and ends with } is tried as JSON; any other
        // message goes straight to the final throw.
        if (message.StartsWith("{") && message.EndsWith("}")) {
            try {
                Reader = new JsonReader();
                Reader.b(true);
                Reader.D("CacheContent=true");
                Reader.T(message);
                Reader.i("/json/error");
                XmlBuilder errorMsg = new XmlBuilder();
                // Each entry under /json/error whose value passes !jY adds " key:value" to the
                // message. For example, keys code and message with values 404 and Not Found give
                // "error:  code:404 message:Not Found".
                for(int i = 0; i < Reader.b(); i++) {
                    string key = Reader.u(i);
                    string value = Reader.c(i);
                    if (!FormatHelpers.jY(value)) {
                        errorMsg.wN(" ").wN(key).wN(":").wN(value);
                    }
                }
                throw new ConnectorException("error: " + errorMsg.ToString());
            } catch (JsonParseException) {
                
            }
        }
        // This throw is reached for non-JSON messages and after a JsonParseException; the original
        // exception is wrapped here.
        throw new ConnectorException(error);
    }

    // Will convert the NameValue object to a JSON string
    protected internal string SerializeJson(QueryParameters parameters) {
        XmlBuilder jsonString = new XmlBuilder();
        jsonString.wN("{");
        // Null parameters, or an n() of zero, give just {}.
        if (parameters != null && parameters.n() > 0) {
            KeyEnumerator list = parameters.A();
            while (list.wC()) {
                string key = (string)list.wq();
                // Each entry is written as je(key) and a colon, then the value by its runtime
                // type. Strings go through je; bool, int and double are written directly; nested
                // QueryParameters are handled by recursion; and a CellCollection becomes a
                // bracketed list.
                jsonString.wN(FormatHelpers.je(key)).wN(":");

                object value = parameters.l(key);

                if (value is string) {
                    string valString = (string)value;
                    jsonString.wN(FormatHelpers.je(valString));
                }
                else if (value is bool || value is int || value is double) {
                    jsonString.wN(value);
                }
                else if (value is QueryParameters) {
                    QueryParameters valString = (QueryParameters)value;
                    jsonString.wN(SerializeJson(valString));
                }
                else if (value is CellCollection) {
                    CellCollection valString = (CellCollection)value;
                    
                    jsonString.wN("[");

                    for (int j = 0; j < valString.j(); j++) {
                        object data = valString.H(j);
                        if (data is string) {
                            jsonString.wN(FormatHelpers.je((string)data));
                        }
                        else if (data is bool || data is int || data is double) {
                            jsonString.wN(data);
                        }
                        else if (data is QueryParameters) {
                            jsonString.wN(SerializeJson((QueryParameters)data));
                        }
                        // Commas follow every element but the last, so three elements get commas
                        // after indexes 0 and 1, and an empty collection gives [].
                        if (j != valString.j() - 1) {
                            jsonString.wN(",");
                        }
                    }

                    jsonString.wN("]");
                }

                // A comma is written after an entry only when wC() is true again, that is, before
                // the next key is read.
                if (list.wC()) {
                    jsonString.wN(",");
                }
            }

        }
        jsonString.wN("}");
        return jsonString.ToString();
    }

}

}

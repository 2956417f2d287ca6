/*
 * Supplies the shared error source that Create hands to ErrorCatalog.O when building connector
 * exceptions, along with a message table that can replace the message for one error code.
 */
namespace CacheProvider {
  using System;
  using System.Web;

  internal class ConnectorErrors : ErrorBase {
    LookupTable<String, String> messages = null;

    protected internal ConnectorErrors() {
      this.messages = new LookupTable<String, String>();
      this.messages.I("Column {0} is required", "");
    }
    
    /// <summary>
    /// The message is returned unchanged unless the code equals ErrorCatalog.bhi and the table
    /// gives a non-null entry for that message.
    /// </summary>
    public String ResolveMessage(String code, String message) {
      String result = message;
      if (code.Equals(ErrorCatalog.bhi))
      {
      String translated = this.messages.Q(message);
        if (translated != null)
          result = translated;
      }
      return result;
    }
    public static ConnectorException Create(String code,String message, params Object[] args){
			ConnectorException error = ErrorCatalog.O(ConnectorErrors.Instance, code, message, args);
			
			return error;
		}
		public static ConnectorErrors Instance = new ConnectorErrors();
  }
}

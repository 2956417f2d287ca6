/*
 * An exception that carries a code and a details string besides its message, with getters for each
 * and a setter for details. Unless details are passed in, they are built from the code and
 * message, and serialization writes both fields alongside the base exception state.
 */
using System;
using System.Transactions;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Data.Common;

namespace DataProvider {
  [Serializable()]
  class DetailedException : System.Exception {
    private string code;
    private string details;

    public DetailedException( string code, string message ): base(message) {
      this.code = code;
      // A null code becomes empty, so code "E1" with message "fail" gives "E1 -- fail", and a null
      // code gives " -- fail".
      details = ( code == null ? "" : code ) + " -- " + message;
    }

    public DetailedException( string code, string message, Exception inner ): base(message, inner) {
      this.code = code;
      details = ( code == null ? "" : code ) + " -- " + message;
    }

    /// <summary>
    /// Details are stored as given here, not derived from code and message.
    /// </summary>
    public DetailedException( string code, string message, string details ): base(message) {
      this.code = code;
      this.details = details;
    }

    public string GetMessage() {
      return this.Message;
    }

    public string GetDetails() {
      return details;
    }

    public void SetDetails( string value ) {
      details = value;
    }

    public string GetCode() {
      return code;
    }

	[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
	public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
	  bool f = ( info == null );
	  if (f)
	  {
	    throw new ArgumentNullException("info");
	  }

	  // The values are stored under the keys "GetDetails" and "GetCode", before the base class
	  // adds its own state.
	  info.AddValue("GetDetails", GetDetails());
	  info.AddValue("GetCode", this.GetCode());

	  base.GetObjectData(info, context);
	}
  }

}

/*
 * Builds the provider's SalesforceException objects and the messages they carry. The static
 * helpers take a numeric error code and pick a default text for it. They walk an inner-exception
 * chain to the first IErrorDetails to copy its kind and SQL state, then pass everything to the
 * SalesforceException constructor, which prefixes the code in brackets and stores kind and state
 * in the exception's Data. ErrorFactory also keeps a table of message texts that Localize consults
 * when the culture matches MessageFormatter.A. FormatMessage hands the shared static instance to
 * MessageFormatter.y.
 */
namespace SalesforceConnector
{
using System;
using System.Data;
using System.Data.CData.Salesforce;
using System.Data.Common;
using System.Resources;

  class ErrorFactory : DataErrorBase
  {
    /// <summary>
    /// The single shared instance, built once by the static constructor, is what FormatMessage
    /// passes to the formatter.
    /// </summary>
    private static ErrorFactory instance;
    static ErrorFactory()
    {
      instance = new ErrorFactory();
    }
    /// <summary>
    /// Filled in the constructor with message texts keyed by their English wording, and read by
    /// Localize.
    /// </summary>
    private LookupMap<string, string> messages = null;
    public ErrorFactory()
    {
      this.messages = new LookupMap<string, string>();
      this.messages.aS("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
      this.messages.aS("The command could not be executed within the specified timeout.", "TBD");
      this.messages.aS("The connection is already open.", "TBD");
      this.messages.aS("Cannot execute a command on a closed connection.", "TBD");
      this.messages.aS("You must specify a connection object before executing the command.", "TBD");
      this.messages.aS("Cannot read a closed data reader.", "TBD");
      this.messages.aS("Cannot access values on result set without calling Read() at least once.", "TBD");
      this.messages.aS("Cannot read past the last record in the result set.", "TBD");
      this.messages.aS("This method or property cannot be called on Null values.", "TBD");
      this.messages.aS("The specified command cannot be executed when offline.", "TBD");
      this.messages.aS("", "TBD");
      this.messages.aS("A connection must be opened before it can be tested.", "TBD");
      this.messages.aS("Invalid attempt to call NextResult when reader is closed.", "TBD");
      this.messages.aS("The requested collection ({0}) is not defined.", "TBD");
      this.messages.aS("The provider does not support bytes type now.", "TBD");
      this.messages.aS("Invalid parameters.", "TBD");
    }
    /// <summary>
    /// Maps an error code to its fixed English text; codes not listed, such as 100, fall to the
    /// default branch.
    /// </summary>
    private static string GetDefaultMessage(int code)
		{
      switch (code)
      {

        case 101:
          return "The command could not be executed within the specified timeout.";
        case 200:
          return "The connection is already open.";
        case 201:
          return "Cannot execute a command on a closed connection.";
        case 240:
          return "You must specify a connection object before executing the command.";
        case 300:
          return "Cannot read a closed data reader.";
        case 301:
          return "Cannot access values on result set without calling Read() at least once.";
        case 302:
          return "Cannot read past the last record in the result set.";
        case 401:
          return "This method or property cannot be called on Null values.";
        case 450:
          return "The specified command cannot be executed when offline.";
        case 500:
          return "";

        default:
          return "";

        }
    }
    /// <summary>
    /// Wraps any exception as a SalesforceException with code 500, keeping the source as the inner
    /// exception and its message as the text. The search starts at source itself, so a source that
    /// is already IErrorDetails supplies kind and state directly, and only the first match in the
    /// chain counts. With no match, kind stays 0 and state empty. A null source throws at
    /// source.Message.
    /// </summary>
    public static Exception ConvertException(Exception source)
    {
      int kind = 0;
      string sqlState = "";
      for (Exception exception = source; exception != null; exception = exception.InnerException)
      {
        if (exception is IErrorDetails)
        {
          kind = ((IErrorDetails)exception).X();
          sqlState = ((IErrorDetails)exception).L();
          break;
        }
      }
      return new SalesforceException(500, kind, sqlState, source.Message, source);
    }
    /// <summary>
    /// Returns the table's entry only when culture equals MessageFormatter.A and the lookup gives
    /// non-null; otherwise the message passes through unchanged. A null culture throws at Equals.
    /// </summary>
    public string Localize(string culture, string message)
		{
      if (culture.Equals(MessageFormatter.A))
      {
        string text = this.messages.t(message);
        if (text != null)
        {
          message = text;
        }
      }
      return message;
    }
    public static string FormatMessage(string format, params object[] args)
    {
      return MessageFormatter.y(ErrorFactory.instance, format, args);
    }
    /// <summary>
    /// Joins the default text and the caller's message with "--", so code 201 with "x" gives
    /// "Cannot execute a command on a closed connection.--x". Only args[0] is examined, and it
    /// becomes the inner exception only if it is an Exception; other args are ignored.
    /// </summary>
    public static DbException CreateDbException(int code, string message, params object[] args)
    {
      return ErrorFactory.CreateSalesforceException(code, ErrorFactory.GetDefaultMessage(code) + "--" + message, (args != null && args.Length > 0) ? (args[0] as Exception) : null);
    }
    public static SalesforceException CreateError(int code)
    {
      return ErrorFactory.CreateSalesforceException(code, ErrorFactory.GetDefaultMessage(code), null);
    }
    public static SalesforceException CreateErrorWithMessage(int code, string message)
    {
      return ErrorFactory.CreateSalesforceException(code, message, null);
    }
    /// <summary>
    /// Unlike ConvertException, the chain search starts at innerException, so with a null inner
    /// exception kind is 0 and state is empty.
    /// </summary>
    public static SalesforceException CreateSalesforceException(int code, string message, Exception innerException)
    {
      int kind = 0;
      string sqlState = "";
      for (Exception exception = innerException; exception != null; exception = exception.InnerException)
      {
        if (exception is IErrorDetails)
        {
          kind = ((IErrorDetails)exception).X();
          sqlState = ((IErrorDetails)exception).L();
          break;
        }
      }
      return new SalesforceException(code, kind, sqlState, message, innerException);
    }
  }
}

namespace System.Data.CData.Salesforce
{
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Security.Permissions;
  using System.Runtime.Serialization;

  [Serializable]
  public class SalesforceException : DbException
  {

    /// <summary>
    /// code also appears in the message prefix; kind backs the Kind property and sqlState the
    /// SqlState property.
    /// </summary>
    internal int code;
    internal int kind;
    internal string sqlState;

    public SalesforceException(int code, string message)
      : this(code, 0,"",message, null)
    {
    }

    public SalesforceException(int code, string message, Exception innerException)
      :this(code,0,"", message, innerException)
    {
      
    }

    /// <summary>
    /// The base message becomes "[code] message", so code 301 with message "m" gives "[301] m".
    /// </summary>
    public SalesforceException(int code, int kind, string sqlState, string message, Exception innerException)
      :base ("["+code+"] "+message,innerException)
    {
      this.code = code;
      this.kind = kind;
      this.sqlState = sqlState;

      this.Data ["ErrorKind"] = kind;
      this.Data["SqlState"] = sqlState;
    }

    public string SqlState
    {
      get
      {
        return sqlState;
      }
    }

    /// <summary>
    /// Any kind value that ExceptionKind does not define is reported as OtherError rather than
    /// being cast.
    /// </summary>
    public ExceptionKind Kind
    {
      get
      {
        if (Enum.IsDefined(typeof(ExceptionKind), kind))             
          return (ExceptionKind)kind;
        else
          return ExceptionKind.OtherError;
      
      }
    }

    /// <summary>
    /// Restores only code; kind and sqlState keep their field defaults, so Kind and SqlState on a
    /// deserialized exception reflect those defaults, not the values set before serialization.
    /// </summary>
    protected SalesforceException(SerializationInfo info, StreamingContext ctxt)
        : base(info, ctxt)
    {
      code = (int)info.GetValue("code", typeof(int));
      
    }

    [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Writes code under the same "code" key the serialization constructor reads, then lets the
      // base class add its own data.
      info.AddValue("code", code);  
      base.GetObjectData(info, context);
    }

  }

}

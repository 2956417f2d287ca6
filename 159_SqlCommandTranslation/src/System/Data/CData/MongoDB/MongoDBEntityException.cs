namespace System.Data.CData.MongoDB
{
  using System;
  using System.Runtime.Serialization;
  using System.Security.Permissions;
  using System.Data.Common;

  /// <summary>
  /// An exception that is generated when a MongoDB database error occurs.
  /// </summary>
  [Serializable()]
  public class MongoDBEntityException : DbException
  {
    /// <summary>
    /// Kept separately from the message so it survives serialization and can be read without
    /// parsing the "[code] message" text.
    /// </summary>
    internal int code;
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="code">Provider error code.</param>
    /// <param name="message">Message describing the exception.</param>
    public MongoDBEntityException(int code, string message)
      : base("[" + code + "] " + message)
    {
      // The message is prefixed with the code in brackets, e.g. code 42 and "bad" gives "[42]
      // bad".
      this.code = code;
    }
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="code">Provider error code.</param>
    /// <param name="message">Message describing the exception.</param>
    /// <param name="innerException">Inner exception, if any.</param>
    public MongoDBEntityException(int code, string message, System.Exception innerException) : base("[" + code + "] " + message, innerException)
    {
      this.code = code;
    }

    //--> Needed for proper type serialization <--
    protected MongoDBEntityException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
    {
      // Must use the same "code" key written in GetObjectData, or deserialization throws.
      code = (int)info.GetValue("code", typeof(int));
    }
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // The code is added before the base data; the key must match the one read by the
      // serialization constructor.
      info.AddValue("code", code);
      base.GetObjectData(info, context);
    }
  }
}

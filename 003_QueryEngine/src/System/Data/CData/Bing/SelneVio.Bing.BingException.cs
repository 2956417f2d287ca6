/*
 * Serializable database exception for the Bing provider that carries a numeric error code.
 */
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace System.Data.CData.Bing {
  [Serializable]
  internal class BingException : DbException {
    internal int Code;
    public BingException(int code, String message, Exception innerException)
      : base("[" + code + "] " + message, innerException) {
      Code = code;
    }
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      // Adds the code under the key "code" before the base class adds its own data.
      info.AddValue("code", Code);
      base.GetObjectData(info, context);
    }
  }
}

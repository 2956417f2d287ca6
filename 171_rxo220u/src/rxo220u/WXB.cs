/*
 * An exception that carries an integer code, which is -1 by default; GetObjectData stores it under
 * "code".
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace rxo220u {
  internal class WXB: System.SystemException
  {

    
    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
      info.AddValue("code", code);
    }

    private int code = -1;

    public WXB() {
    }

    /// <summary>
    /// Passes error.f() as the message and error as the inner exception, so the chained constructor
    /// takes the code from error.m().
    /// </summary>
    internal WXB(Adl error) : this(error.f(), error) {
    }

    public WXB(string message, Exception inner) : base(message, inner) {
      if (inner != null && inner is Adl) {
        code = ((Adl)inner).m();
      }
    }
  }
}

/*
 * Two exception types that carry an integer code alongside a message and inner exception. When
 * built from a YKM, they take the message from its N() and the code from its W(). Otherwise the
 * code stays -1. Serialization writes the code under the key "code" after the base data.
 */
namespace ruo200u {

using System;
using System.Runtime.Serialization;

class YSp : SystemException {

    
    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
        base.GetObjectData(info, context);
        info.AddValue("code", code);
    }

    /// <summary>
    /// Stays -1 unless the inner exception passed to the two-argument constructor is a YKM.
    /// </summary>
    int code=-1;

    public YSp(){
    }

    internal YSp(YKM ex) : this(ex.N(), (Exception)ex){
    }

    public YSp(String message, Exception ex) : base(message, ex) {
        if ( ex != null && ex is YKM ) {
            this.code=((YKM)ex).W();
        }
    }

}

class YSO : SystemException {

    
    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
        base.GetObjectData(info, context);
        info.AddValue("code", code);
    }

    int code=-1;

    public YSO(){
    }

    internal YSO(YKM ex) : this(ex.N(), (Exception)ex){
    }

    public YSO(String message, Exception ex) : base(message, ex) {
        if ( ex != null && ex is YKM ) {
            this.code=((YKM)ex).W();
        }
    }

}

}

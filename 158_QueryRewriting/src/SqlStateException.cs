/*
 * An abstract coded exception that carries an error class and an SQL state. It adds both to
 * serialization data and builds its text from one or the other.
 */
using System;

namespace QueryRewriting
{
    [System.Serializable]
    internal abstract partial class SqlStateException : CodedException 
    {
        public int GetExceptionType() 
        {
            int a = errorClass;
            return a;
        }

        public string GetSqlState() 
        {
            string a = sqlState;
            return a;
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo a, System.Runtime.Serialization.StreamingContext b) 
        {
            if (a == null) 
            {
                throw new System.ArgumentNullException("info");
            }
            // The values are stored under the getter names, so these exact strings are the keys
            // for reading them back.
            a.AddValue("GetExceptionType", GetExceptionType());
            a.AddValue("GetSqlState", (object)this.GetSqlState());
            base.GetObjectData(a, b);
        }

        public override string ToString() 
        {
            string a;
            // When StringUtil.uu(sqlState) is false, the text leads with the state, e.g. SQLState
            // 42000: message. Otherwise it leads with the class, e.g. Class 16 error: message.
            if (!StringUtil.uu(sqlState)) 
            {
                a = string.Concat(new[] { "SQLState ", sqlState, ": ", Message });
            } 
            else 
            {
                a = string.Concat(new object[] { "Class ", errorClass, " error: ", Message });
            }
            return a;
        }
    }
}

/*
 * Declares three internal types: a name and value pair that carries a type label, and two classes
 * whose only member is an empty constructor.
 */
namespace Configuration {
using System;
using System.Runtime.Remoting;
using System.ServiceProcess;
using System.Data.Odbc;
using System.Security.Cryptography;

#pragma warning disable 1574
#pragma warning disable 1591

#region  Types

    internal class NamedValue {
        public  string Name;
        public  object Value;

        public  string TypeName;
        
        /// <summary>
        /// TypeName starts as "String" whatever the runtime type of value is; callers can reassign
        /// it because the field is public.
        /// </summary>
        public NamedValue(string name, object value){
            Name = name;
            Value = value;
            TypeName = "String";
        }
        
    }

    internal class Sentinel {
        
        public Sentinel(){
            
        }
        
    }

    internal class Placeholder {
        
        public Placeholder(){
            
        }
        
    }
#endregion
}

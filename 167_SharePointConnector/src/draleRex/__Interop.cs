/*
 * Declares callback delegate signatures and two structs nested in the partial class ioJ, a check
 * whose IsEnabled returns false on every call, and the registry key paths for ODBC data source and
 * driver settings. The delegates pair an object target or handle with integer codes, positions and
 * message strings, and none of them is invoked here. The registry paths come in pairs: one under
 * SOFTWARE and one under Wow6432Node.
 */
namespace draleRex {
    
    
    internal partial class ioJ {
        public delegate void HandleCallback(ioJ.gz handle);
        public delegate int HandleFunction(ioJ.gz handle);
        public delegate ioJ.gz HandleFactory(int value);
        public delegate int BatchCallback(ioJ.Hm source, int count, ioJ.WL[] items, long position);
        public delegate int PairCallback(ioJ.aad first, ioJ.Wf second);
        public delegate void PositionCallback(object target, long position, int value);
        public delegate int IntCallback(object target, int value);
        public struct KeyedEntry {
            public ioJ.uw Kind;
            
            public string Key;
        }
        public delegate int ObjectCallback(object target, long position, object first, object second);
        /// <summary>
        /// Mutable value type, so assignment copies every field, but Data is an array reference
        /// that all copies still share.
        /// </summary>
        public struct RecordInfo {
            public int Result;
            public byte[] Data;
            public long Offset;
            public uint Length;
            public uint eor;
            public ushort eos;
            public ushort Flags;
            public ushort Type;
            public ushort Count;
        }
        public delegate void MessageCallback(object target, ioJ.uw kind, int code, string message);
        public delegate void ErrorCallback(object target, int code, string state, string message, string source, string detail);
        public delegate int ObjectFunction(object target);
    }
    
    internal static class EnvironmentCheck {
        public static bool IsEnabled() {
            // The local is fixed at false, so the method returns false regardless of environment.
            bool b = false;
            return b;
        }
    }
    
    /// <summary>
    /// Registry locations of the configured ODBC DSNs and the installed ODBC drivers.
    /// </summary>
    internal class OdbcRegistryPaths {
        private static readonly string OdbcIniKey = "SOFTWARE\\ODBC\\ODBC.INI";
        
        /// <summary>
        /// On 64-bit Windows, Wow6432Node is the redirected registry view where 32-bit programs
        /// keep the same ODBC settings.
        /// </summary>
        private static readonly string OdbcIniWow64Key = "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI";
        
        private static readonly string OdbcInstIniKey = "SOFTWARE\\ODBC\\ODBCINST.INI";
        
        private static readonly string OdbcInstIniWow64Key = "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI";
        
        private static readonly int BufferSize = 32;
    }
}

/*
 * Two types derive from jRZ, and their constructors only pass their arguments on to jRZ's
 * constructors.
 */
namespace djo160V {
    internal class RemoteFault : jRZ {
        public RemoteFault(int code, string message) : 
                base(code, message) {
        }
    }
    internal class RemoteError : jRZ {
        /// <summary>
        /// The constructor with no arguments passes 0 to the base constructor.
        /// </summary>
        public RemoteError() : 
                base(0) {
        }
        public RemoteError(int code, string message) : 
                base(code, message) {
        }
        public RemoteError(string message) : 
                base(message) {
        }
    }
}

/*
 * Declares two types derived from EEo whose constructors only pass a code, a message, or both on
 * to matching EEo constructors.
 */
namespace sx220t {
    internal class ProtocolException : EEo {
        public ProtocolException(int code, string message) : 
                base(code, message) {
        }
    }
    
    internal class AmazonS3Exception : EEo {
        /// <summary>
        /// With no arguments, zero is passed to the single-argument EEo constructor.
        /// </summary>
        public AmazonS3Exception() : 
                base(0) {
        }
        
        public AmazonS3Exception(int code, string message) : 
                base(code, message) {
        }
        
        public AmazonS3Exception(string message) : 
                base(message) {
        }
    }
}

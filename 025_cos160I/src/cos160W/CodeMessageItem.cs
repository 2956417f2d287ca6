/*
 * Subclass of cpQ whose one constructor forwards code and message unchanged.
 */
namespace cos160W {
    internal class CodeMessageItem : cpQ {
        
        public CodeMessageItem(int code, string message) : 
                base(code, message) {
        }
    }
}

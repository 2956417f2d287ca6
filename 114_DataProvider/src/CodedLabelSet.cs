/*
 * Subclasses CodedLabel with three constructors that only pass their arguments, or a zero, on to
 * base constructors.
 */
namespace DataProvider {
    internal class CodedLabelSet : CodedLabel {
        
        public CodedLabelSet() : 
                base(0) {
        }


        public CodedLabelSet(string b) : 
                base(b) {
        }
        
        public CodedLabelSet(int b, string d) : 
                base(b, d) {
        }
    }
}

namespace DataProvider {
    internal class CodedLabelEntry : CodedLabel {
        
        public CodedLabelEntry(int b, string d) : 
                base(b, d) {
        }
    }
}

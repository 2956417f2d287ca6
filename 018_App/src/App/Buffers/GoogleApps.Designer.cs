namespace App.Buffers
{
    internal class CodedNotice : global::ijt
    {
        public CodedNotice(global::System.Int32 code, global::System.String message) : 
            base (code, message)
        {
        }
    }
    
    internal class PlainNotice : global::ijt
    {
        public PlainNotice() : 
            base(0)
        {
        }
        
        public PlainNotice(global::System.Int32 code, global::System.String message) : 
            base (code, message)
        {
        }
        
        public PlainNotice(global::System.String message) : 
            base(message)
        {
        }
    }
}

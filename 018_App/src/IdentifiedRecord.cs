namespace
App.Buffers
{
    internal sealed class IdentifiedRecord : ServiceException
    {
        public IdentifiedRecord(int code, string message) : base(code, message) {}
    }
}

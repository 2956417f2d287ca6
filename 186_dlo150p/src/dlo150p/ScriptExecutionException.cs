namespace dlo150p
{
    using System.Runtime.CompilerServices;
    internal sealed class ScriptExecutionException : CodedException
    {
        internal ScriptExecutionException(CodedException error) : base(error.B(), error.m(), error.n())
        {

        }
    }
}

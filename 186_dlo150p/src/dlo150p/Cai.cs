namespace dlo150p
{
    using System.Runtime.CompilerServices;
    internal sealed class Cai : CodedException
    {
        internal Cai(CodedException error) : base(error.B(), error.m(), error.n())
        {

        }
    }
}

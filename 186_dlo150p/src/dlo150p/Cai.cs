namespace dlo150p
{
    using System.Runtime.CompilerServices;
    internal sealed class Cai : Cau
    {
        internal Cai(Cau error) : base(error.B(), error.m(), error.n())
        {

        }
    }
}

namespace dlo150p
{
    internal sealed class CaG : Cau
    {
        internal CaG() : base("rsb:item", "This item cannot be modified.")
        {

        }
    }
}

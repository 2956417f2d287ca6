namespace dlo150p
{
    internal sealed class CaG : CodedException
    {
        internal CaG() : base("rsb:item", "This item cannot be modified.")
        {

        }
    }
}

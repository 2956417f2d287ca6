namespace dlo150p
{
    internal sealed class ItemReadOnlyException : CodedException
    {
        internal ItemReadOnlyException() : base("rsb:item", "This item cannot be modified.")
        {

        }
    }
}

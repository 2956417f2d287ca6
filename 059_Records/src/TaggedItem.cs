/*
 * Subclass of TaggedBase offering only the int-and-string constructor, which is forwarded
 * unchanged.
 */
namespace Records
{
    internal class TaggedItem : TaggedBase
    {
        public TaggedItem(int a, string c) : base(a, c) { }
    }

}

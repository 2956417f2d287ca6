/*
 * Forwards each of its three constructors' arguments unchanged to TaggedBase and adds no members.
 */
namespace Records
{
    internal class LabeledItem : TaggedBase
    {

        public LabeledItem() : base(0) { }
        public LabeledItem(int a, string c) : base(a, c) { }
        public LabeledItem(string a) : base(a) { }

    }
}

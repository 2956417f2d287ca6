/*
 * Holds an integer score that starts at zero, an item list and two text builders, each created
 * fresh for every instance.
 */
namespace QueryRewriting
{
    internal sealed class SessionState : Asn1Base
    {
        public int Score;
        public ObjectList2 Items = new ObjectList2();
        public TextBuilder2 PrimaryStats = new TextBuilder2();
        public TextBuilder2 SecondaryStats = new TextBuilder2();
        public SessionState()
        {
            Score = 0;
        }
    }
}

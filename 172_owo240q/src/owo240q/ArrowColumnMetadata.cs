/*
 * Plain holder of four public int fields and one public string field.
 */
namespace owo240q
{
    internal class ArrowColumnMetadata
    {
        public int v;
        public int n;
        public int R;
        public string k;
        public int D;

        public ArrowColumnMetadata()
        {
        }
    }
}

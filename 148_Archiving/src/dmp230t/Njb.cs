/*
 * Njb keeps a position integer passed to its constructor and returns it from D. Njo passes its
 * name to dUc as both name and value.
 */
namespace dmp230t
{
    internal sealed class Njb : dUH
    {
        private int position = -1;
        public Njb(dUy[] first, dUm[] second, int position) : base(first, second) {
            this.position = position;
        }
        public int D()
        {
            int position = this.position;
            return position;
        }
    }
    internal sealed class Njo : dUc
    {
        public Njo(string name) : base(name, (object) name) {
        }
    }
}

namespace owo220a
{
    internal class Goh
    {
        public string c;
        public int W;
        public int u;
        public int cyz;
        public int y;
    }

    /* GoA keeps a list of Goh entries. */
    internal class GoA : FB
    {
        private VCh<Goh> items = new VCh<Goh>(); // List of entries.

        public void Pf()
        {
            this.items.Clear();
        }

        public bool j()
        {
            return this.items.h() == 0;
        }

        public void t(Goh entry)
        {
            // W records the entry's position at the moment it is added. It is set before Add, so
            // the first entry gets 0.
            entry.W = this.items.h(); // The index in the list.
            this.items.Add(entry);
        }

        public VCh<Goh> v()
        {
            return this.items;
        }

        public int D()
        {
            return this.items.h();
        }

        public Goh y(int index)
        {
            return this.items.k(index);
        }
        
        public GoA I()
        {
            GoA copy = new GoA();
            // The copy gets a new list, but it holds the same Goh objects.
            copy.items = (VCh<Goh>)this.items.Clone();
            return copy;
        }
    }
}

/*
 * Holds three public string fields, empty at construction, and adds each entity passed to gY to
 * its private q.
 */
namespace rno150G
{
    class oJh : ii
    {
        public string h = "";
        public string r = "";
        public string m = "";

        private odU q = new odU();

        public oJh()
        {
        }

        public void gY(oKG ent)
        {
            q.Add(ent);
        }
    }
}

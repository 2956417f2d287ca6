/*
 * Collects the strings passed to Tz in the list P, in call order. d joins them into one string, J
 * returns P.d(), and n hands this object to a.s and then calls a.xq.
 */
using rxo200P;

namespace rxo200P
{
    internal sealed class eWM : eig
    {
        public bool J()
        {
            bool isEmpty = P.d();
            return isEmpty;
        }
        public void n(eee a)
        {
            a.s(this);
            a.xq();
        }
        public void Tz(string a)
        {
            P.Add(a);
        }
        public string d()
        {
            HFe builder = new HFe();
            int count = P.I();
            for (int index = 0; index < count; index++)
            {
                builder.zj(P.g(index));
            }
            string text = builder.V();
            return text;
        }
        
        internal ePU P = new ePU();
    }
}

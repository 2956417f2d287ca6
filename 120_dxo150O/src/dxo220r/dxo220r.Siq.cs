/*
 * Runs the J setup, then hands a new Sir with the prepared O to St.
 */
namespace dxo220r
{
    internal class Siq : SiJ , Jr
    {
        public string Vq()
        {
            string a = "";
            return a;
        }

        public void lj(XWG a)
        {
            J(a);
            a.St(new Sir(), O);
        }
    }
}

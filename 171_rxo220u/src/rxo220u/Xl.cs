/*
 * Public interface of sixteen members. Five take three strings and return arrays of JGM, JOl, JGV
 * or JGX.
 */
namespace rxo220u
{
    public interface Xl
    {
        string Is();
        string IW();
        JQl<string> ID();
        string DJ(string input);
        /// <summary>
        /// sX is overloaded: this form is void and takes two strings, while the three-string form
        /// returns a JGM array.
        /// </summary>
        void sX(string input1, string input2);
        JOd[] II();
        JGl[] DF(string input);
        JGM[] sg(string input1, string input2, string input3);
        JGM[] sX(string input1, string input2, string input3);
        JOl[] sZ(string input1, string input2, string input3);
        JGV[] WL(string input1, string input2, string input3);
        JGX[] Ws(string input1, string input2, string input3);
        object Dc(JOt input);
        void DB(tI input);
        eI Dt(JXk input);
        Ou IH();

    }
}

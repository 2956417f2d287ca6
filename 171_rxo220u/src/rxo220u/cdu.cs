/*
 * Twenty-nine members over JMk, cdY, clS, clc and ints. uF, uc and uB each return a JQl of cdY,
 * and oQ/uQ and og/ug pair an int-taking member with an int-returning one.
 */
namespace rxo220u
{
    internal interface cdu
    {
        bool uJ();
        JQl<JMk> oc(int input);
        JQl<cdY> uF();
        JQl<cdY> uc();
        JQl<cdY> uB();

        /// <summary>
        /// ut returns an int, and uP returns the cVZ whose getters expose related components.
        /// </summary>
        int ut();
        cVZ uP();
        JQl<clS> oB(string input);
        void HN(int input1, int input2);
        cXh He(JMk input1, int input2);
        JMV[] Do(bool input1, JMk input2, XV input3);
        JGp ot(JMk input);
        JMt Dr(JMt input1, JMk input2, string[] input3);
        void Ho(int input1, JQl<JMk> input2);
        void oP(bool input);
        void Hr(clM<string, cXJ> input1, bool input2);
        void N(bool input1, bool input2, JQl<JMk> input3, clp<string, JQl<JOl>> input4, JOl[] input5, int input6);
        void oQ(int input);
        int uQ();
        void og(int input);
        int ug();
        void oX(JMk input);
        /// <summary>
        /// oX takes a JMk while oZ returns a bool for one, and Hu and rs form the same kind of
        /// pair.
        /// </summary>
        bool oZ(JMk input);
        /// <summary>
        /// Hv takes a JMt and a clc, and rL returns a clc for a JMt, so the two share JMt as their
        /// key argument.
        /// </summary>
        void Hv(JMt input1, clc input2);
        clc rL(JMt input);
        void Hu(JMk input1, string input2);
        bool rs(JMk input);
        void rW(Jhp<JhX> input);
        void uX();

    }
}

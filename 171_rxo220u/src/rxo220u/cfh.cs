/*
 * Twenty-nine members, mostly parameterless string or string-array getters. K is the only int, D
 * and E the only bools, and R alone returns a cIZ.
 */
namespace rxo220u
{
    internal interface cfh
    {
        bool D();
        bool E(string input);
        string W();
        string[] G();
        string B(string input);
        string S();
        string[] u();
        string m(string input);
        string o();
        string T();
        string f();
        string X(string input);
        string[] Y();
        int K();
        string M();
        /// <summary>
        /// C is overloaded: this parameterless form returns a string, while the string-argument
        /// form returns a string array.
        /// </summary>
        string C();
        string I();
        string[] y(string input);
        string N();
        cIZ R();
        string r(string input);
        string[] L();
        string[] C(string input);
        string j(string input);
        string n(string input);
        string[] b();
        string[] e();
        string p();
        string h();
        string x();

    }
}

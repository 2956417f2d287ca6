/*
 * Eleven members. w, p and v return cfh, cfn and cfM, and s returns a cRI for a string and a cOY.
 */
namespace rxo220u
{
    internal interface cfX
    {
        string n();
        cfh w();
        cfn p();
        cfM v();
        string A();
        bool b();
        bool j(string input);
        string u(string input);
        object q(string input);
        void d(string input1, object input2);
        cRI s(string input1, cOY input2);

    }
}

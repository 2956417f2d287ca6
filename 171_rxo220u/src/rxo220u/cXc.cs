/*
 * Extends cpG; vt maps an int to another cXc.
 */
namespace rxo220u
{
    internal interface cXc : cpG
    {
        cXc vt(int input);
        int JW();
        bool JD();
    }
}

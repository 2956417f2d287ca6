/*
 * Declares five members that each take a string; only WV also takes an int code.
 */
namespace rro150h {
    internal interface XvP {
        void CY(string text);
        void CT(string text);
        void WV(int code, string text);
        void CN(string text);
        void Cr(string text);
    }
}

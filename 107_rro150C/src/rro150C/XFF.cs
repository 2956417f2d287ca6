/*
 * Subclasses XFv with one constructor forwarding a code and message unchanged.
 */
namespace rro150c
{
    /// <exclude/>
    internal class XFF : XFv {
            public XFF(int code, string message) : 
                    base(code, message) {
            }
    }
}

/*
 * Subclasses XFv with three constructors, each forwarding its arguments to a base constructor.
 */
namespace rro150c
{
    using System.Data.Common;
    using System.CodeDom;

    /// <exclude/>
    internal class XFh : XFv {
            /// <summary>
            /// Passes zero as the sole base argument.
            /// </summary>
            public XFh() : 
                    base(0) {
            }

            public XFh(int code, string message) : 
                    base(code, message) {
            }

            public XFh(string message) : 
                    base(message) {
            }
    }
}

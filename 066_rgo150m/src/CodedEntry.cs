/*
 * Declares a sealed subclass of TwK whose constructor passes its code and text to the base
 * constructor.
 */
using System.ServiceProcess;
using System.Configuration.Install;
using System.Windows.Forms;
using rgo150m;

namespace rgo150m {
    internal sealed class CodedEntry : TwK {
        public CodedEntry(int code, string text) : base(code, text) {
        }
    }
}

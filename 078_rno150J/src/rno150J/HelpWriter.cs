/*
 * StringWriter subclass that holds rendered help text in memory until HelpFormatter sends it to
 * the console.
 */
using System.IO;

namespace rno150J {
    internal class HelpWriter : StringWriter {

        public HelpWriter() : base() {
        }
    }
}

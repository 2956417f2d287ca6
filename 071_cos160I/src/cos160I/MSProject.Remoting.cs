/*
 * Declares two NamedItem subclasses whose constructors only forward their arguments to base
 * constructors; neither adds fields or behavior.
 */
using Microsoft.VisualBasic;
using System.Data.Common;
using System.Xml.Serialization;

namespace cos160I {
    internal class NumberedItem : NamedItem {
        public NumberedItem(int number, string name) : base(number, name) {
        }
    }
    internal class SimpleItem : NamedItem {
        /// <summary>
        /// Takes no arguments and supplies 0 as the single base argument.
        /// </summary>
        public SimpleItem() : base(0) {
        }

        public SimpleItem(int number, string name) : base(number, name) {
        }

        public SimpleItem(string name) : base(name) {
        }
    }
}

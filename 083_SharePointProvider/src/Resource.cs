/*
 * Two label types add no members of their own and only pass their constructor arguments on to
 * LabelBase.
 */
namespace SharePointProvider {
    
    internal class NumberedLabel : LabelBase {
        public NumberedLabel(int number, string text) : base(number, text) {
        }
    }

    internal class Label2 : LabelBase {
        /// <summary>
        /// The parameterless form passes zero to the base.
        /// </summary>
        public Label2() : base(0) {
        }

        public Label2(int number, string text) : base(number, text) {
        }

        public Label2(string text) : base(text) {
        }
    }
}

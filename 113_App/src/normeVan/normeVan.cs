/*
 * Two internal jqe subclasses whose constructors add no logic and only forward code and message
 * arguments to jqe.
 */
namespace normeVan {
    internal class jqH : jqe {
        public jqH(int code, string message) : base(code, message) {



        }

    }
    internal class jqK : jqe {
        /// <summary>
        /// Passes zero as jqe's single constructor argument.
        /// </summary>
        public jqK() : base(0) {



        }


        public jqK(int code, string message) : base(code, message) {



        }

        public jqK(string message) : base(message) {



        }

    }
}

/*
 * Exception for expression work that carries a character position, which can be changed after
 * construction. ToString puts the position in front of the message: position 5 with "Unknown
 * operator." gives "Evaluation error at position 5: Unknown operator.".
 */
using System;
using System.Data.Common;

namespace QueryRewriting {
    internal class EvaluationException : Exception {
        private int position;

        public EvaluationException(int index, string reason)
            : base(reason) {
            position = index;
        }

        public EvaluationException(int index, string reason, Exception rootCause)
            : base(reason, rootCause) {
            position = index;
        }

        public int GetPosition() {
            return position;
        }

        public void SetPosition(int index) {
            position = index;
        }

        public override string ToString() {
            return ("Evaluation error at position " + position + ": " + Message);
        }
    }
}

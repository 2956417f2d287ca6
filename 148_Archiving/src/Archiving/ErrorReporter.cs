/*
 * Process-wide error reporter: GetInstance lazily fills the public Instance with a
 * DefaultErrorReporter, and Fail turns a message into a FormatException unless a subclass
 * overrides it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    internal abstract class ErrorReporter {
        #region Variables

        /// <summary>
        /// The singleton instance.
        /// </summary>
        public static ErrorReporter Instance;

        #endregion

        #region Methods

        public static ErrorReporter GetInstance() {
            ErrorReporter o;
            // Instance is public, so a reporter assigned there beforehand is returned instead.
            if (Instance == null) {
                Instance = new DefaultErrorReporter();
            }
            o = Instance;
            return o;
        }

        public abstract void Reset();

        public virtual void Fail(string message) {
            throw new FormatException(message);
        }

        #endregion
    }
}

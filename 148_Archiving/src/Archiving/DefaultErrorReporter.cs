/*
 * Default reporter that GetInstance creates; its Reset does nothing and it inherits Fail.
 */
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    internal class DefaultErrorReporter : ErrorReporter {
        #region Methods

        ///<Inherit/>
        public override void Reset() {
        }

        #endregion
    }
}

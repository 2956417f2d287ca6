/*
 * Upsert merge statement whose Prepare works only when the connection's cached flag is off, and
 * which always reports itself as writable.
 */
namespace Archiving {
    internal sealed class UpsertStatement: MergeStatementBase
    {
        public override void Validate() {
            base.Validate();
            // Rejects only when support checks are on, the flag is missing and AsWith is non-null;
            // any other form passes.
            bool condition = this.checkSupport && !connection.HasOperationFlag(OperationFlags.Bit3) && statement.AsWith() != null;
            if (condition) {
                throw CreateUnsupportedError("MergeStatement", "UPSERT");
            }
        }
        
        public override void Prepare() {
            // When the cached flag is off, the cache is reloaded, and the target is resolved again
            // only if ProcessValues reports a change.
            bool condition = !connection.HasCachedFlag();
            if (condition) {
                ReloadMetadataCache();
                condition = !ProcessValues();
                if (!condition) {
                    targetName = ResolveTargetName();
                }
            }
        }
        
        protected internal override bool IsReadOnly() {
            var flag = false;
            return flag;
        }
    }
}

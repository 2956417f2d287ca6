/*
 * Sticky cancel flag: once Cancel is called, every ThrowIfCancelled throws QueryCancelledException
 * until Reset.
 */
namespace QueryRewriting {
class CancellationFlag {
bool cancelled;
public void Cancel() {
this.cancelled = true;
}
public void ThrowIfCancelled() {
if(this.cancelled) {
throw new QueryCancelledException();
}
}
public void Reset() {
this.cancelled = false;
}
}
}

/*
 * Handles a reset statement. Depending on the parsed reset info, it first commits or reloads the
 * connection's update sink. For a CREDENTIALS target it then walks the chain of statement
 * factories and calls q() on each Dn. It returns an empty result with a row limit of 0.
 */
using System;

using QueryRewriting;
using QueryRewriting.jft;
using QueryRewriting.bnp;
using QueryRewriting.aza;

namespace QueryRewriting {
internal class OAuthResetQuery : QueryCommandBase {

public override DataReaderWrapper CreateStatement() {
jjc resetInfo = CurrentQuery.ds();

// call ResetOAuth saved OAuthAccessToken.
IStatementSink updateSink = ((DataConnection)Context).GetUpdateSink();
if (updateSink != null) {
if (resetInfo.B()) {
updateSink.Commit();
} else if (resetInfo.L()) {
updateSink.LoadRoot();
}
}

if (StringUtil.nk(resetInfo.h(), "CREDENTIALS")) {
IDataSource store = GetStatementFactory();
while (store != null) {
if (store is Dn) {
try {
((Dn)store).q();
if (updateSink != null && updateSink is ScopedCacheBase) {
updateSink.LoadRoot();
}
} catch (Exception ex) {
// A failure is logged at level 2, and the walk continues with the next store in the chain.
ActiveConnection.VJ(2, LogCategory.ExecOrigin, StringFormatter.j("Parameter: {0}", new object[] { "ResetOAuth failed. Error:" + StringUtil.hR(ex) }), new object[0]);
}
}
store = store.KJ();
}
}

DataReaderWrapper result = new ResultSetBuilder(ActiveConnection, null).WithRowLimit(0).GetCurrent();
return result;
}

}
}

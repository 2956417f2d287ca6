/*
 * Holds at most one pending call to a TransferHandler with its arguments, recorded by one of four
 * Schedule methods as a kind code from 1 to 4. Run makes that call once, clears the kind and then
 * passes the signal object to DictionaryHelper.Y. A later Schedule before Run replaces the earlier
 * request, and fields that a kind does not set keep their old values.
 */
namespace QueryRewriting {
internal sealed class DeferredCall {
private TransferHandler handler = null;
private object signal = null;
private int kind = 0;
private int code = 0;
private string name = "";
private string description = "";
private bool flag = false;
private long size = 0L;
private long position = 0L;
private byte[] data = CryptoSettings.a;
private string extra = "";
internal DeferredCall(TransferHandler handler, object signal) {
this.handler = handler;
this.signal = signal;
}
internal void Run() {
// Kind is read and cleared before dispatch, so a Schedule made by the handler during the call
// stays pending for the next Run.
int pending = this.kind;
this.kind = 0;
switch (pending) {
case 1 : this.handler.dg(code);
break;
case 2 : this.handler.W(name, this.description, flag, size, extra);
break;
case 3 : this.handler.yx(code, this.position, data);
break;
case 4 : this.handler.du(code);
break;
}
// Reached even when kind was 0 and nothing was dispatched.
DictionaryHelper.Y(signal);
}
internal bool IsIdle() {
return this.kind == 0;
}
internal void ScheduleSimple(int code) {
this.code = code;
this.kind = 1;
}
internal void ScheduleNamed(string name, string description, bool flag, long size, string extra) {
this.name = name;
this.description = description;
this.flag = flag;
this.size = size;
this.extra = extra;
this.kind = 2;
}
internal void ScheduleRange(int code, long position, byte[] data) {
this.code = code;
this.position = position;
this.data = data;
this.kind = 3;
}
internal void ScheduleCode(int code) {
this.code = code;
this.kind = 4;
}
}
}

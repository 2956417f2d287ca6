/*
 * Typed wrappers over DescribedType give each message kind a numeric descriptor and map named
 * getters and setters onto numbered fields, and a LinkState class tracks per-link counters and
 * blocking. Setters wrap a value with helpers such as UIntValue, StringValue or SymbolValue and
 * store it at a fixed index with SetField. Getters pass GetField results to Read helpers, most
 * with a default for an absent field. DeliveryState holds its outcome in plain fields and writes
 * its descriptor and fields only when Encode runs, and its setters work only while
 * SetInEventHandler(true) is in effect. LinkState keeps a bit mask, updated through
 * UpdateBlockState, that decides IsReady and the text of BlockedMessage.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.Odbc;

namespace DataProviderCore
{
/// <summary>
/// Descriptor 16; fields 0 to 4 hold container id, host name, max frame size, channel max and idle
/// timeout, and field 9 is read as a property table.
/// </summary>
internal sealed class OpenPerformative : DescribedType
{
/// <summary>
/// A getter and the one-argument overload of the same name use the same index, so MaxFrameSize()
/// reads back what MaxFrameSize(long) stored at field 2.
/// </summary>
public long MaxFrameSize()
{
// An absent field 2 reads as 4294967295, the largest value an unsigned 32-bit field can hold.
long y=ReadUInt(GetField(2),(long)(unchecked((long)0xffffffffL)));
return y;
}
public int ChannelMax()
{
// An absent field 3 reads as 65535, the largest unsigned 16-bit value.
int y=ReadUShort(GetField(3),(int)(unchecked((int)0xffffL)));
return y;
}
public long IdleTimeout()
{
// An absent idle timeout reads as 0.
long y=ReadUInt(GetField(4),(long)0);
return y;
}
public System.Collections.Hashtable Properties()
{
System.Collections.Hashtable y=ReadProperties(GetField(9));
return y;
}
public void ContainerId(string y)
{
SetField(StringValue(y),0);
}
public void Hostname(string y)
{
SetField(StringValue(y),1);
}
public void MaxFrameSize(long r)
{
SetField(UIntValue(r),2);
}
public void ChannelMax(int z)
{
SetField(UShortValue(z),3);
}
public void IdleTimeout(long r)
{
SetField(UIntValue(r),4);
}
/// <summary>
/// The constructor sets the descriptor and format code, so a new instance already carries its kind,
/// and each setter names its own field index.
/// </summary>
public OpenPerformative()
{
SetDescriptor(ULongValue((long)16));
SetFormatCode(192);
}
}
/// <summary>
/// Descriptor 17; field 0 is read as the remote channel but has no setter here, and fields 1 to 4
/// carry the outgoing id, the two windows and the handle maximum.
/// </summary>
internal sealed class BeginPerformative : DescribedType
{
public int RemoteChannel()
{
int y=ReadUShort(GetField(0),(int)0);
return y;
}
public long NextOutgoingId()
{
long y=ReadUInt(GetField(1),(long)0);
return y;
}
public long IncomingWindow()
{
long y=ReadUInt(GetField(2),(long)0);
return y;
}
public long OutgoingWindow()
{
long y=ReadUInt(GetField(3),(long)0);
return y;
}
public long HandleMax()
{
// As with the open frame's maximum, an absent field 4 reads as 4294967295.
long y=ReadUInt(GetField(4),(long)(unchecked((long)0xffffffffL)));
return y;
}
public void NextOutgoingId(long r)
{
SetField(UIntValue(r),1);
}
public void IncomingWindow(long r)
{
SetField(UIntValue(r),2);
}
public void OutgoingWindow(long r)
{
SetField(UIntValue(r),3);
}
public void HandleMax(long r)
{
SetField(UIntValue(r),4);
}
public BeginPerformative()
{
SetDescriptor(ULongValue((long)17));
SetFormatCode(192);
}
}
/// <summary>
/// Descriptor 18. Fields 0 to 6, 9 and 10 have accessors here, and fields 7 and 8 have none.
/// </summary>
internal sealed class AttachPerformative : DescribedType
{
public string LinkName()
{
string y=ReadString(GetField(0),(string)null);
return y;
}
public long Handle()
{
long y=ReadUInt(GetField(1),(long)0);
return y;
}
public bool Role()
{
bool y=ReadBoolean(GetField(2),false);
return y;
}
public int SenderSettleMode()
{
// This read passes no default, so use HasSenderSettleMode to tell an absent field from a stored
// value.
int z=ReadUByte(GetField(3));
return z;
}
public int ReceiverSettleMode()
{
int z=ReadUByte(GetField(4));
return z;
}
public long InitialDeliveryCount()
{
long y=ReadUInt(GetField(9),(long)0);
return y;
}
public long MaxMessageSize()
{
// Field 10 is read and written as an unsigned 64-bit value through ReadULong and ULongValue,
// unlike the 32-bit numeric fields.
long y=ReadULong(GetField(10),(long)0);
return y;
}
public bool HasSenderSettleMode()
{
bool y=HasField(3);
return y;
}
public bool HasReceiverSettleMode()
{
bool y=HasField(4);
return y;
}
public bool HasSource()
{
bool y=HasField(5);
return y;
}
/// <summary>
/// HasTarget tests field 9, the field that InitialDeliveryCount reads and sets; the Target setter
/// writes field 6.
/// </summary>
public bool HasTarget()
{
bool y=HasField(9);
return y;
}
public bool HasUnsettled()
{
bool y=HasField(10);
return y;
}
public void LinkName(string y)
{
SetField(StringValue(y),0);
}
public void Handle(long r)
{
SetField(UIntValue(r),1);
}
public void Role(bool y)
{
SetField(BooleanValue(y),2);
}
public void SenderSettleMode(int y)
{
SetField(UByteValue(y),3);
}
public void ReceiverSettleMode(int y)
{
SetField(UByteValue(y),4);
}
/// <summary>
/// The FilterSet object is stored at field 5 as it is, without a value-wrapping helper.
/// </summary>
public void Source(FilterSet y)
{
SetField(y,5);
}
/// <summary>
/// The PropertyFilter object is stored at field 6 as it is.
/// </summary>
public void Target(PropertyFilter y)
{
SetField(y,6);
}
public void InitialDeliveryCount(long r)
{
SetField(UIntValue(r),9);
}
public void MaxMessageSize(long r)
{
SetField(ULongValue(r),10);
}
public AttachPerformative()
{
SetDescriptor(ULongValue((long)18));
SetFormatCode(192);
}
}
/// <summary>
/// Descriptor 19; fields 0 to 7 are unsigned 32-bit numbers and field 8 is a boolean.
/// </summary>
internal sealed class TransferPerformative : DescribedType
{
public long Handle()
{
long y=ReadUInt(GetField(0),(long)0);
return y;
}
public long DeliveryId()
{
long y=ReadUInt(GetField(1),(long)0);
return y;
}
public long DeliveryTag()
{
long y=ReadUInt(GetField(2),(long)0);
return y;
}
public long MessageFormat()
{
long y=ReadUInt(GetField(3),(long)0);
return y;
}
public long SectionNumber()
{
long y=ReadUInt(GetField(4),(long)0);
return y;
}
public long SectionOffset()
{
long y=ReadUInt(GetField(5),(long)0);
return y;
}
public long RemainingBytes()
{
long y=ReadUInt(GetField(6),(long)0);
return y;
}
public long BatchSize()
{
long y=ReadUInt(GetField(7),(long)0);
return y;
}
public bool Batchable()
{
bool y=ReadBoolean(GetField(8),false);
return y;
}
public bool HasHandle()
{
bool y=HasField(0);
return y;
}
public bool HasDeliveryTag()
{
bool y=HasField(2);
return y;
}
public bool HasMessageFormat()
{
bool y=HasField(3);
return y;
}
/// <summary>
/// IsSettled, HasMore, HasResume and Aborted report only whether fields 4 to 7 are present, and
/// these are the slots that SectionNumber, SectionOffset, RemainingBytes and BatchSize read. The
/// stored value has no effect on the result.
/// </summary>
public bool IsSettled()
{
bool y=HasField(4);
return y;
}
public bool HasMore()
{
bool y=HasField(5);
return y;
}
public bool HasResume()
{
bool y=HasField(6);
return y;
}
public bool Aborted()
{
bool y=HasField(7);
return y;
}
public void Handle(long r)
{
SetField(UIntValue(r),0);
}
public void DeliveryId(long r)
{
SetField(UIntValue(r),1);
}
public void DeliveryTag(long r)
{
SetField(UIntValue(r),2);
}
public void MessageFormat(long r)
{
SetField(UIntValue(r),3);
}
public void SectionNumber(long r)
{
SetField(UIntValue(r),4);
}
public void SectionOffset(long r)
{
SetField(UIntValue(r),5);
}
public void RemainingBytes(long r)
{
SetField(UIntValue(r),6);
}
public void Batchable(bool y)
{
SetField(BooleanValue(y),8);
}
public TransferPerformative()
{
SetDescriptor(ULongValue((long)19));
SetFormatCode(192);
}
}
/// <summary>
/// Descriptor 20; fields 0 to 6 hold delivery ids, state bytes, flags, two booleans and a state
/// code, and fields 9 and 10 are write-only booleans.
/// </summary>
internal sealed class DispositionPerformative : DescribedType
{
public long FirstDeliveryId()
{
long y=ReadUInt(GetField(0),(long)0);
return y;
}
public long LastDeliveryId()
{
long y=ReadUInt(GetField(1),(long)0);
return y;
}
public bool Settled()
{
bool y=ReadBoolean(GetField(4),false);
return y;
}
public bool Batchable()
{
bool y=ReadBoolean(GetField(5),false);
return y;
}
public int StateCode()
{
// No default is passed, so check presence separately if an absent code must be told apart.
int z=ReadUByte(GetField(6));
return z;
}
public bool HasLastDeliveryId()
{
bool y=HasField(1);
return y;
}
public void FirstDeliveryId(long r)
{
SetField(UIntValue(r),0);
}
public void LastDeliveryId(long r)
{
SetField(UIntValue(r),1);
}
/// <summary>
/// State bytes are written as binary at field 2, and this class has no getter for them.
/// </summary>
public void State(byte[] y)
{
SetField(BinaryValue(y),2);
}
public void Flags(long r)
{
SetField(UIntValue(r),3);
}
public void Settled(bool y)
{
SetField(BooleanValue(y),4);
}
public void Batchable(bool y)
{
SetField(BooleanValue(y),5);
}
public void StateCode(int y)
{
SetField(UByteValue(y),6);
}
public void Aborted(bool y)
{
SetField(BooleanValue(y),9);
}
public void Remote(bool y)
{
SetField(BooleanValue(y),10);
}
/// <summary>
/// Construction already stores true at field 10 and 0 at field 3, so a new instance is never empty;
/// Remote and Flags overwrite these values.
/// </summary>
public DispositionPerformative()
{
SetDescriptor(ULongValue((long)20));
base.SetFormatCode(192);
Remote(true);
Flags((long)0);
}
}
/// <summary>
/// Descriptor 21. Field 0 (drain) and field 5 (closed) are write-only here.
/// </summary>
internal sealed class FlowPerformative : DescribedType
{
public long IncomingWindow()
{
long y=ReadUInt(GetField(1),(long)0);
return y;
}
public long NextOutgoingId()
{
long y=ReadUInt(GetField(2),(long)0);
return y;
}
public bool Echo()
{
bool y=ReadBoolean(GetField(3),false);
return y;
}
/// <summary>
/// Returns a new DeliveryState filled from field 4 by CopyFrom. OutcomeKind and the decoded getters
/// can then be used on that object.
/// </summary>
public DeliveryState DeliveryState()
{
DeliveryState y=new DeliveryState();
y.CopyFrom(GetField(4));
DeliveryState r=y;
return r;
}
public bool HasNextOutgoingId()
{
bool y=HasField(2);
return y;
}
public void Drain(bool y)
{
SetField(BooleanValue(y),0);
}
public void IncomingWindow(long r)
{
SetField(UIntValue(r),1);
}
public void Echo(bool y)
{
SetField(BooleanValue(y),3);
}
public void DeliveryState(DeliveryState y)
{
SetField(y,4);
}
public void Closed(bool y)
{
SetField(BooleanValue(y),5);
}
public FlowPerformative()
{
SetDescriptor(ULongValue((long)21));
SetFormatCode(192);
// Every new instance starts with true stored at field 5.
Closed(true);
}
}
/// <summary>
/// Descriptor 22; field 0 holds the handle, field 1 a write-only boolean and field 2 an error.
/// </summary>
internal sealed class DetachPerformative : DescribedType
{
public long Handle()
{
long y=ReadUInt(GetField(0),(long)0);
return y;
}
public ErrorCondition Error()
{
// This returns null when field 2 is absent or holds a null value, following FromEncoded.
ErrorCondition y=ErrorCondition.FromEncoded(GetField(2));
return y;
}
public void Handle(long r)
{
SetField(UIntValue(r),0);
}
public void Closed(bool y)
{
SetField(BooleanValue(y),1);
}
public DetachPerformative()
{
SetDescriptor(ULongValue((long)22));
SetFormatCode(192);
}
}
/// <summary>
/// Descriptor 23; the only field is the error at index 0, and it is read-only here.
/// </summary>
internal sealed class EndPerformative : DescribedType
{
public ErrorCondition Error()
{
ErrorCondition y=ErrorCondition.FromEncoded(GetField(0));
return y;
}
public EndPerformative()
{
SetDescriptor(ULongValue((long)23));
SetFormatCode(192);
}
}
/// <summary>
/// Descriptor 24; the error at field 0 can be both set and read.
/// </summary>
internal sealed class CloseFrame : DescribedType
{
/// <summary>
/// Stores the ErrorCondition object itself at field 0; the getter builds a new instance from that
/// field through FromEncoded.
/// </summary>
public void Error(ErrorCondition y)
{
SetField(y,0);
}
public ErrorCondition Error()
{
ErrorCondition y=ErrorCondition.FromEncoded(GetField(0));
return y;
}
public CloseFrame()
{
SetDescriptor(ULongValue((long)24));
SetFormatCode(192);
}
}
/// <summary>
/// Descriptor 29; field 0 holds a symbol condition, field 1 a string description and field 2 a map
/// of info.
/// </summary>
internal sealed class ErrorCondition : DescribedType
{
public ErrorCondition()
{
SetDescriptor(ULongValue((long)29));
SetFormatCode(192);
}
public ErrorCondition(string l,string r)
{
SetDescriptor(ULongValue((long)29));
SetFormatCode(192);
Condition(l);
Description(r);
}
public string Condition()
{
// An absent condition reads as null, while an absent description reads as an empty string.
string y=this.ReadSymbol(GetField(0),(string)null);
return y;
}
public string Description()
{
string y=ReadString(GetField(1),"");
return y;
}
public System.Collections.Hashtable Info()
{
System.Collections.Hashtable y=ReadMap(GetField(2));
return y;
}
public bool HasDescription()
{
bool y=HasField(1);
return y;
}
public bool HasInfo()
{
bool y=HasField(2);
return y;
}
public void Condition(string y)
{
SetField(SymbolValue(y),0);
}
public void Description(string y)
{
SetField(StringValue(y),1);
}
/// <summary>
/// A null reference and a value whose IsNull() is true both give null, so callers need only one
/// null check. Otherwise a new ErrorCondition is filled from the input through CopyFrom.
/// </summary>
public static ErrorCondition FromEncoded(DescribedType y)
{
ErrorCondition r,l;
bool q=y!=null&&(!y.IsNull());
if(!q)
{
l=null;
}
else
{
r=new ErrorCondition();
r.CopyFrom(y);
l=r;
}
return l;
}
}
/// <summary>
/// Descriptor 40; field 0 is a string key, field 1 an unsigned value and field 7 a nested selector
/// value.
/// </summary>
internal sealed class FilterSet : DescribedType
{
public FilterSet()
{
SetDescriptor(ULongValue((long)40));
SetFormatCode(192);
}
public void Key(string y)
{
SetField(StringValue(y),0);
}
public void Value(long r)
{
SetField(UIntValue(r),1);
}
public void SelectorFilter(string y)
{
SetField(BuildSelectorFilter(y),7);
}
/// <summary>
/// Builds a nested value with format code 193 and no descriptor of its own. Its field 0 is the
/// symbol "selector" and its field 1 is the selector text, which carries its own descriptor. For
/// example, SelectorFilter("a = 1") stores this value at field 7, with "a = 1" at its field 1.
/// </summary>
private DescribedType BuildSelectorFilter(string r)
{
DescribedType l=new DescribedType();
l.SetFormatCode(193);
l.SetField(SymbolValue("selector"),0);
DescribedType q=StringValue(r);
q.SetDescriptor(ULongValue((long)77567109365764L));
l.SetField(q,1);
DescribedType y=l;
return y;
}
}
/// <summary>
/// Descriptor 41, with the same key-at-0 and value-at-1 layout as the first two fields of
/// FilterSet.
/// </summary>
internal sealed class PropertyFilter : DescribedType
{
public PropertyFilter()
{
SetDescriptor(ULongValue((long)41));
SetFormatCode(192);
}
public void Key(string y)
{
SetField(StringValue(y),0);
}
public void Value(long r)
{
SetField(UIntValue(r),1);
}
}
/// <summary>
/// Outcome values are kept in plain fields until Encode turns the chosen kind into a descriptor, a
/// format code and fields. The getters read decoded fields and ignore the plain values.
/// </summary>
internal sealed class DeliveryState : DescribedType
{
/// <summary>
/// These values come from the setters below and only reach the encoded fields in Encode.
/// </summary>
private string rejectCondition="";
private string rejectDescription="";
private bool deliveryFailed=false;
private bool undeliverableHere=false;
private string annotations="";
/// <summary>
/// Kind 0 to 3 selects the outcome Encode writes; these are the same numbers that OutcomeKind
/// reports for the matching descriptors.
/// </summary>
private int kind=0;
/// <summary>
/// CheckInEventHandler throws while this flag is false.
/// </summary>
private bool inEventHandler=false;
/// <summary>
/// Maps descriptors 36, 37, 38 and 39 to 0, 1, 2 and 3, maps 35 to 4 and maps anything else to -1.
/// For example, a decoded state with descriptor 37 reports 1, which the reject getters require.
/// </summary>
public int OutcomeKind()
{
int z=(int)DescriptorCode();
int y;
int q;
switch(q=z)
{
case 36:
y=0;
break;
case 37:
y=1;
break;
case 38:
y=2;
break;
case 39:
y=3;
break;
case 35:
y=4;
break;
default:
y=-1;
break;
}
return y;
}
/// <summary>
/// Writes the descriptor, format code and fields for the current kind into this object, then
/// delegates to base.Encode, so encoding changes the instance. Kinds 0 and 2 use format code 69 and
/// no fields. Kind 1 stores an ErrorCondition built from the reject values at field 0. Kind 3
/// stores two booleans and may add annotations. Any other kind changes nothing before the base
/// encoding runs.
/// </summary>
public override byte[] Encode()
{
DescribedType y;
byte[] r;
int q;
switch(q=kind)
{
case 0:
SetDescriptor(ULongValue((long)36));
SetFormatCode(69);
break;
case 1:
SetDescriptor(ULongValue((long)37));
SetFormatCode(192);
SetField(new ErrorCondition(rejectCondition,rejectDescription),0);
break;
case 2:
SetDescriptor(ULongValue((long)38));
SetFormatCode(69);
break;
case 3:
SetDescriptor(ULongValue((long)39));
SetFormatCode(192);
SetField(BooleanValue(deliveryFailed),0);
SetField(BooleanValue(undeliverableHere),1);
// Null or empty annotations leave field 2 unset. Invalid JSON throws ProtocolException 202 before
// base.Encode runs, although fields 0 and 1 are already set on this instance.
bool ya2=Strings.IsNullOrEmpty(annotations);
if(!ya2)
{
y=new DescribedType();
y.ParseJson(annotations);
ya2=!y.IsValid();
if(!ya2)
{
SetField(y,2);
}
else
{
throw new ProtocolException(202,"Invalid JSON supplied for modified message annotations.");
}
}
break;
}
r=base.Encode();
return r;
}
/// <summary>
/// Clears the encoded state through base.Reset and every plain field, so afterwards kind is 0 and
/// the event-handler flag is off.
/// </summary>
public override void Reset()
{
base.Reset();
rejectCondition="";
rejectDescription="";
deliveryFailed=false;
undeliverableHere=false;
annotations="";
kind=0;
inEventHandler=false;
}
/// <summary>
/// Each of these setters calls CheckInEventHandler first, so a call outside the handler throws
/// ProtocolException 606 and leaves the stored value unchanged. The name passed in appears in the
/// exception message.
/// </summary>
public void RejectCondition(string y)
{
CheckInEventHandler("RejectErrorCondition");
rejectCondition=y;
}
public void RejectDescription(string y)
{
CheckInEventHandler("RejectErrorDescription");
rejectDescription=y;
}
public void ModifiedDeliveryFailed(bool y)
{
CheckInEventHandler("ModifiedDeliveryFailed");
deliveryFailed=y;
}
public void ModifiedUndeliverableHere(bool y)
{
CheckInEventHandler("ModifiedUndeliverableHere");
undeliverableHere=y;
}
public void ModifiedAnnotations(string y)
{
CheckInEventHandler("ModifiedMessageAnnotations");
annotations=y;
}
/// <summary>
/// Unlike the other setters, SetKind does not check the event-handler flag.
/// </summary>
public void SetKind(int y)
{
kind=y;
}
/// <summary>
/// Reads decoded fields rather than rejectCondition. It returns an empty string unless the
/// descriptor maps to kind 1 and field 0 holds an error, so RejectCondition(string) has no effect
/// on this result until Encode writes the fields.
/// </summary>
public string RejectCondition()
{
ErrorCondition y;
string r;
bool q=OutcomeKind()==1;
if(!q)
{
r="";
}
else
{
y=ErrorCondition.FromEncoded(GetField(0));
q=!(y==null);
if(!q)
{
r="";
}
else
{
// Condition() returns null when the decoded error has no symbol, so this getter can return null as
// well as an empty string.
r=y.Condition();
}
}
return r;
}
public string RejectDescription()
{
ErrorCondition y;
string r;
bool q=OutcomeKind()==1;
if(!q)
{
r="";
}
else
{
y=ErrorCondition.FromEncoded(GetField(0));
q=!(y==null);
if(!q)
{
r="";
}
else
{
r=y.Description();
}
}
return r;
}
/// <summary>
/// Any outcome other than kind 3 reads as false, whatever the fields hold.
/// </summary>
public bool DeliveryFailed()
{
// A missing field 0 or 1 on a kind-3 outcome reads as false.
bool y=OutcomeKind()==3?ReadBoolean(GetField(0),false):false;
return y;
}
public bool UndeliverableHere()
{
bool y=OutcomeKind()==3?ReadBoolean(GetField(1),false):false;
return y;
}
/// <summary>
/// Returns field 2 as JSON, passing the flag on to ToJson, or an empty string when the outcome is
/// not kind 3 or the field is absent.
/// </summary>
public string Annotations(bool y)
{
string r=OutcomeKind()==3&&GetField(2)!=null?GetField(2).ToJson(y):"";
return r;
}
public void SetInEventHandler(bool y)
{
inEventHandler=y;
}
private void CheckInEventHandler(string y)
{
bool q=inEventHandler;
if(!q)
{
throw new ProtocolException(606,y+" cannot be set outside of the MessageIn event handler.");
}
}
/// <summary>
/// No descriptor is set here; Encode picks one from kind.
/// </summary>
public DeliveryState()
{
}
}
/// <summary>
/// Reads field 0 as a symbol array; the class sets no descriptor and has no setters.
/// </summary>
internal sealed class SymbolArray : DescribedType
{
public string[] Symbols()
{
string[] y=ReadSymbolArray(GetField(0));
return y;
}
public SymbolArray()
{
}
}
/// <summary>
/// Descriptor 65; field 0 holds the mechanism symbol, field 1 the binary initial response and field
/// 2 the host name string.
/// </summary>
internal sealed class SaslInit : DescribedType
{
public SaslInit()
{
SetDescriptor(ULongValue((long)65));
SetFormatCode(192);
}
public void Mechanism(string y)
{
SetField(SymbolValue(y),0);
}
public void InitialResponse(byte[] y)
{
SetField(BinaryValue(y),1);
}
public void HostName(string y)
{
SetField(StringValue(y),2);
}
}
internal sealed class SaslCode : DescribedType
{
public int Code()
{
int r=ReadUByte(GetField(0));
int y;
// Only codes 0 to 4 inclusive pass. For example, a stored 5 throws ProtocolException 600 instead
// of returning.
bool q=r<0||r>4;
if(!q)
{
y=r;
}
else
{
throw new ProtocolException(600,"Invalid SASL Code.");
}
return y;
}
public SaslCode()
{
}
}
/// <summary>
/// Carries only descriptor 112 and format code 192, with no field accessors.
/// </summary>
internal sealed class SaslChallenge : DescribedType
{
public SaslChallenge()
{
SetDescriptor(ULongValue((long)112));
SetFormatCode(192);
}
}
/// <summary>
/// Descriptor 115; field 0 is written by Mechanism and read by AdditionalData, and fields 6 and 7
/// hold symbols.
/// </summary>
internal sealed class SaslOutcome : DescribedType
{
public SaslOutcome()
{
SetDescriptor(ULongValue((long)115));
SetFormatCode(192);
}
/// <summary>
/// Field 0 comes back as an empty string when it is absent or has format code 64, as plain text
/// through AsString for format code 161 or 177, and as JSON through ToJson for any other code. For
/// example, format code 192 takes the ToJson branch.
/// </summary>
public string AdditionalData(bool y)
{
DescribedType r=GetField(0);
string q;
bool l=r!=null&&(!(r.FormatCode()==64));
if(!l)
{
q="";
}
else
{
l=r.FormatCode()!=161&&(!(r.FormatCode()==177));
if(!l)
{
q=r.AsString();
}
else
{
q=r.ToJson(y);
}
}
return q;
}
public string ErrorText()
{
// An absent field 6 reads as an empty string, so storing an empty string, which the setter turns
// into null, reads back as an empty string too.
string y=ReadSymbol(GetField(6),"");
return y;
}
public string ErrorCondition()
{
string y=ReadSymbol(GetField(7),"");
return y;
}
public void Mechanism(string y)
{
// Null or empty input stores null instead of an empty value, and the error setters below do the
// same.
SetField(Strings.IsNullOrEmpty(y)?null:StringValue(y),0);
}
public void ErrorText(string y)
{
SetField(Strings.IsNullOrEmpty(y)?null:SymbolValue(y),6);
}
public void ErrorCondition(string y)
{
SetField(Strings.IsNullOrEmpty(y)?null:SymbolValue(y),7);
}
}
/// <summary>
/// Descriptor 116, starting with format code 193; Encode may change that code.
/// </summary>
internal sealed class SaslFrame : DescribedType
{
public SaslFrame()
{
SetDescriptor(ULongValue((long)116));
SetFormatCode(193);
}
/// <summary>
/// Encodes the body first to learn its length, then sets format code 193 for at most 255 bytes and
/// 209 otherwise before the full encoding. For example, a 255-byte body keeps 193 and a 300-byte
/// body gets 209.
/// </summary>
public override byte[] Encode()
{
byte[] y=EncodeBody();
SetFormatCode(y.Length<=255?193:209);
byte[] r=base.Encode();
return r;
}
}
/// <summary>
/// Per-link counters, settings and a blocking mask, with getters and same-named setters over plain
/// fields.
/// </summary>
internal sealed class LinkState : LinkBase
{
/// <summary>
/// The constructor calls Reset at once, which replaces these initial values; for example, credit
/// becomes 1024 and settleMode becomes 2.
/// </summary>
private long position=-1L;
private long credit=-1L;
private long deliveryCount=-1L;
private long remoteHandle=-1L;
private long lastDeliveryId=-1L;
private int sequenceNumber=-1;
private int role=-1;
private int mode=-1;
private int settleMode=-1;
private string linkName="";
private long maxMessageSize=-1L;
private string source="";
private string target="";
private int errorCode=-1;
private long capacity=-1L;
private bool drain=false;
private int retryCount=0;
private AmqpSession session=null;
private SessionFlow outgoingWindow=null;
/// <summary>
/// Bit mask of reasons the link is blocked, where IsReady means all bits are clear. Bit 1 means no
/// credit, bit 2 means the session outgoing window is used up, bit 8 means a send is pending, and
/// bit 4 is set and cleared by UpdateBlockState events 2 and 3.
/// </summary>
private int blockState=0;
private int phase=0;
private long window=1024L;
private long limit=0L;
public LinkState()
{
Reset();
}
public long Credit()
{
long y=credit;
return y;
}
public long DeliveryCount()
{
long y=deliveryCount;
return y;
}
public long RemoteHandle()
{
long y=remoteHandle;
return y;
}
public long LastDeliveryId()
{
long y=lastDeliveryId;
return y;
}
public int Role()
{
int y=role;
return y;
}
public int SettleMode()
{
int y=settleMode;
return y;
}
public int Mode()
{
int y=mode;
return y;
}
public string LinkName()
{
string y=linkName;
return y;
}
public long MaxMessageSize()
{
long y=maxMessageSize;
return y;
}
public string Source()
{
string y=source;
return y;
}
public string Target()
{
string y=target;
return y;
}
public int ErrorCode()
{
int y=errorCode;
return y;
}
public long Capacity()
{
long y=capacity;
return y;
}
public bool Drain()
{
bool y=drain;
return y;
}
public bool IsReady()
{
bool y=(blockState==0);
return y;
}
public long Window()
{
long y=window;
return y;
}
public long Limit()
{
long y=limit;
return y;
}
public int RetryCount()
{
int y=retryCount;
return y;
}
public AmqpSession Session()
{
AmqpSession y=session;
return y;
}
public SessionFlow OutgoingWindow()
{
SessionFlow y=outgoingWindow;
return y;
}
public int Phase()
{
int y=phase;
return y;
}
public void Position(long r)
{
position=r;
}
public void Credit(long r)
{
credit=r;
}
public void DeliveryCount(long r)
{
deliveryCount=r;
}
public void RemoteHandle(long r)
{
remoteHandle=r;
}
public void LastDeliveryId(long r)
{
lastDeliveryId=r;
}
public void SequenceNumber(int z)
{
sequenceNumber=z;
}
public void Role(int z)
{
role=z;
}
public void SettleMode(int z)
{
settleMode=z;
}
public void Mode(int z)
{
mode=z;
}
public void LinkName(string y)
{
linkName=y;
}
public void MaxMessageSize(long r)
{
maxMessageSize=r;
}
public void Source(string y)
{
source=y;
}
public void Target(string y)
{
target=y;
}
public void ErrorCode(int z)
{
errorCode=z;
}
public void Drain(bool y)
{
drain=y;
}
public void Limit(long r)
{
limit=r;
}
public void RetryCount(int z)
{
retryCount=z;
}
public void Session(AmqpSession y)
{
session=y;
}
public void OutgoingWindow(SessionFlow y)
{
outgoingWindow=y;
}
public void Phase(int z)
{
phase=z;
}
/// <summary>
/// Tests bit 8, which UpdateBlockState sets on event 4 and clears on event 5.
/// </summary>
public bool HasPendingSend()
{
bool y=((blockState&8)==8);
return y;
}
/// <summary>
/// Counts a delivery, spends one credit and then recomputes the credit bit. For example, credit 1
/// becomes 0, and for any role other than 1 bit 1 is set, so IsReady turns false.
/// </summary>
public void ConsumeCredit()
{
deliveryCount+=1L;
credit-=1L;
UpdateBlockState(0);
}
/// <summary>
/// Same counting as ConsumeCredit, but the block state is not recomputed, so IsReady keeps its
/// value until UpdateBlockState(0) runs.
/// </summary>
public void CountDelivery()
{
deliveryCount+=1L;
credit-=1L;
}
/// <summary>
/// Event 0 recomputes bit 1 from credit and event 1 recomputes bit 2 from the remaining window.
/// Events 2 and 3 set and clear bit 4, events 4 and 5 set and clear bit 8, and other codes change
/// nothing. Returns true only when this call took the link from blocked to ready; for example,
/// blockState 8 and event 5 give 0 and true. For role 1 nothing changes and the result is false.
/// </summary>
public bool UpdateBlockState(int r)
{
bool q,l;
bool s=!(role==1);
if(!s)
{
l=false;
}
else
{
q=IsReady();
s=!(r==0);
if(!s)
{
// Credit of 0 or below counts as used up.
s=credit>0L;
if(!s)
{
blockState|=1;
}
else
{
blockState&=~1;
}
}
else
{
s=!(r==1);
if(!s)
{
// Event 1 requires OutgoingWindow(SessionFlow) to have been set, because Reset leaves it null.
s=outgoingWindow.RemainingOutgoingWindow()>0L;
if(!s)
{
blockState|=2;
}
else
{
blockState&=~2;
}
}
else
{
s=!(r==2);
if(!s)
{
blockState|=4;
}
else
{
s=!(r==3);
if(!s)
{
blockState&=~4;
}
else
{
s=!(r==4);
if(!s)
{
blockState|=8;
}
else
{
s=!(r==5);
if(!s)
{
blockState&=~8;
}
}
}
}
}
}
l=IsReady()&&(!q);
}
return l;
}
/// <summary>
/// Copies counters and link settings but not session, outgoingWindow, blockState or phase, so the
/// target keeps its own binding and blocking state; window is taken from the source's credit.
/// </summary>
public void CopyFrom(LinkState y)
{
position=y.position;
credit=y.credit;
deliveryCount=y.deliveryCount;
remoteHandle=y.remoteHandle;
lastDeliveryId=y.lastDeliveryId;
sequenceNumber=y.sequenceNumber;
role=y.role;
mode=y.mode;
settleMode=y.settleMode;
linkName=y.linkName;
maxMessageSize=y.maxMessageSize;
source=y.source;
target=y.target;
errorCode=y.errorCode;
capacity=y.capacity;
drain=y.drain;
window=y.credit;
limit=y.limit;
retryCount=y.retryCount;
}
/// <summary>
/// Unbinds the session and outgoing window, clears every block bit so IsReady becomes true, and
/// sets role to 0, credit and window to 1024 and limit to 256.
/// </summary>
public void Reset()
{
position=-1L;
credit=1024L;
deliveryCount=0L;
remoteHandle=-1L;
lastDeliveryId=-1L;
sequenceNumber=-1;
role=0;
mode=0;
settleMode=2;
linkName="";
maxMessageSize=1073741824L;
source="";
target="";
errorCode=-1;
capacity=0L;
drain=false;
outgoingWindow=null;
session=null;
blockState=0;
phase=0;
window=1024L;
limit=256L;
retryCount=0;
}
/// <summary>
/// Appends one sentence for each set bit, in the order 2, 1, 8, while bit 4 adds nothing. Bit 2
/// reads the session id from outgoingWindow. For example, blockState 9 gives the base text plus the
/// credit and pending-send sentences.
/// </summary>
public string BlockedMessage()
{
string q="Operation would block.";
string y;
bool l=!((blockState&2)==2);
if(!l)
{
q=q+" The outgoing window for session \'"+outgoingWindow.SessionId()+"\' has been consumed.";
}
l=!((blockState&1)==1);
if(!l)
{
q=q+" All credit for link \'"+linkName+"\' has been consumed.";
}
l=!((blockState&8)==8);
if(!l)
{
q=q+" A message is already being sent (or has not yet been settled) on link \'"+linkName+"\'.";
}
y=q;
return y;
}
}
}// end of namespace DataProviderCore

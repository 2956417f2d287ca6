/*
 * Builds and parses MQTT control packets and passes transport events to a client of type WqR.
 * MqttTransport forwards the base class's callbacks and received bytes to that client, and it can
 * run a drain that drops incoming data. MqttPendingEvent holds the arguments of one callback and
 * later raises it while holding the client's dxd lock. Outgoing MqttPacket objects get their
 * header byte at construction, then their fields in order, and pLq encodes the remaining length
 * once. Parse builds a packet only when a whole packet is buffered, and returns MqttPublishPacket
 * for type 3.
 */
namespace dds240O
{
internal sealed class MqttTransport:Wtj
{
private WqR owner=null;
private bool discarding=false;
/// <summary>
/// The client's dxd is passed to the base constructor. MqttPendingEvent locks on the same object.
/// Configure runs only after owner is set.
/// </summary>
public MqttTransport(WqR client):base(null,client.dxd)
{
owner=client;
Configure();
}
/// <summary>
/// While base.Vr runs, XV drops every chunk it receives. The finally block clears the flag even if
/// Vr throws.
/// </summary>
public void Drain()
{
discarding=true;
try
{
base.Vr();
}
finally
{
discarding=false;
}
}
public override void jW(int code,string description)
{
owner.jW(code,description);
}
/// <summary>
/// Of the forwarded callbacks, only this one also runs the base handler, and it runs the base
/// handler first.
/// </summary>
public override void jy(int code,string description)
{
base.jy(code,description);
owner.jy(code,description);
}
public override void K(int code,string description)
{
owner.K(code,description);
}
public override void VG()
{
owner.VG();
}
public override void M(string message)
{
owner.M(message);
}
/// <summary>
/// Forwards only data and isEnd. size and isExtra are not used.
/// </summary>
protected internal override void XV(int size,byte[] data,bool isEnd,bool isExtra)
{
bool skip=discarding;
if(!skip)
{
owner.je(data,isEnd);
}
}
public override void tG(string stage,int code,string description,string detail)
{
owner.tG(stage,code,description,detail);
}
public override void H(byte[] certificate,string fingerprint,string issuer,string status,bool[] accept)
{
owner.H(certificate,fingerprint,issuer,status,accept);
}
private void Configure()
{
i("mqtt");
this.n(2);
a(false);
}
}
/// <summary>
/// Holds one pending callback. kind 0 means nothing is pending, and 1 to 5 record which Set method
/// filled it. Kinds share fields: resultCode is used by connect, subscribe and unsubscribe.
/// </summary>
internal sealed class MqttPendingEvent
{
private WqR client;
private object syncRoot;
private int kind;
private int packetId;
private int statusCode;
private int flags;
internal string topic;
internal int qos;
internal byte[] payload;
internal bool retained;
internal bool duplicate;
internal string filter;
internal int grantedQos;
internal int resultCode;
internal string unsubscribedFilter;
internal MqttPendingEvent(WqR owner)
{
client=owner;
syncRoot=owner.dxd;
}
internal void SetConnect(int id,int status,int connectFlags,int result)
{
kind=1;
this.packetId=id;
statusCode=status;
flags=connectFlags;
resultCode=result;
}
internal void SetMessageIn(int id,string topicName,int qosLevel,byte[] data,bool isRetained,bool isDuplicate)
{
kind=2;
this.packetId=id;
this.topic=topicName;
qos=qosLevel;
payload=data;
retained=isRetained;
duplicate=isDuplicate;
}
internal void SetSubscribe(string topicFilter,int qosLevel,int result)
{
kind=3;
filter=topicFilter;
grantedQos=qosLevel;
resultCode=result;
}
internal void SetUnsubscribe(string topicFilter,int result)
{
kind=4;
unsubscribedFilter=topicFilter;
resultCode=result;
}
internal void SetMessageOut(int id,string topicName,int qosLevel,byte[] data,bool isRetained,bool isDuplicate)
{
kind=5;
this.packetId=id;
this.topic=topicName;
qos=qosLevel;
payload=data;
retained=isRetained;
duplicate=isDuplicate;
}
/// <summary>
/// kind is read and reset to 0 under the lock before dispatch, so the event is not pending again
/// once dispatch starts. IIL.h runs even when kind is 0. The lock is released only if Enter
/// actually took it.
/// </summary>
internal void Raise()
{
int current;
bool taken=false;
object lockObject=null;
try
{
System.Threading.Monitor.Enter(lockObject=syncRoot,ref taken);
current=kind;
kind=0;
switch(current)
{
case 1:
client.E(this.packetId,statusCode,flags,resultCode);
break;
case 2:
client.Y(this.packetId,this.topic,qos,payload,retained,duplicate);
break;
case 3:
client.d(filter,grantedQos,resultCode);
break;
case 4:
client.U(unsubscribedFilter,resultCode);
break;
case 5:
client.d(this.packetId,this.topic,qos,payload,retained,duplicate);
break;
}
IIL.h(syncRoot);
}
finally
{
if(taken)
{
System.Threading.Monitor.Exit(lockObject);
}
}
}
/// <summary>
/// Reads kind without taking the lock.
/// </summary>
internal bool IsIdle()
{
bool idle=kind==0;
return idle;
}
}
internal class MqttPacket:dOt
{
private dUO buffer=null;
private int packetType=0;
private int flags=0;
private int remainingLength=-1;
private int lengthBytes=0;
private int packetId=-1;
/// <summary>
/// Parses a received packet. The high nibble of byte 0 is the type and the low nibble holds the
/// flags. Types 4, 5, 6, 7, 9 and 11 (PUBACK through PUBCOMP, SUBACK, UNSUBACK) read their 2-byte
/// id here. PUBLISH reads its id in the subclass, after the topic.
/// </summary>
public MqttPacket(byte[] data)
{
buffer=new dUO(data);
packetType=(data[0]&0xF0)>>4;
flags=data[0]&0x0F;
int[] sizes=new int[1];
remainingLength=DecodeRemainingLength(data,sizes);
lengthBytes=sizes[0];
SkipHeader();
bool hasId=packetType==4||packetType==5||packetType==6||packetType==7||packetType==9||packetType==11;
if(hasId)
{
packetId=this.ReadShort();
SkipHeader();
}
}
/// <summary>
/// Starts an outgoing packet with only the header byte. remainingLength -1 tells pLq that the
/// length is not yet encoded.
/// </summary>
public MqttPacket(int type)
{
packetType=type;
flags=0;
remainingLength=-1;
lengthBytes=0;
buffer=new dUO();
buffer.F((packetType<<4|flags)&0xFF);
}
public int GetPacketType()
{
int type=packetType;
return type;
}
public bool IsDuplicate()
{
bool duplicate=!((flags&8)==0);
return duplicate;
}
public bool IsRetained()
{
bool retained=!((flags&1)==0);
return retained;
}
public int GetQos()
{
// QoS sits in bits 1-2. For flags 0b1011: duplicate is set, QoS is (11&6)>>1 = 1, and retained is
// set.
int qos=(flags&6)>>1;
return qos;
}
public int GetRemainingLength()
{
int length=remainingLength;
return length;
}
public int GetPacketId()
{
int id=packetId;
return id;
}
public void SetDuplicate(bool duplicate)
{
if(duplicate)
{
flags|=8;
}
else
{
flags&=~8;
}
// Byte 0 is rewritten so the buffer matches the new flags.
buffer.d(0,(byte)((packetType<<4|flags)&0xFF));
}
public void SetRetained(bool retained)
{
if(retained)
{
flags|=1;
}
else
{
flags&=~1;
}
buffer.d(0,(byte)((packetType<<4|flags)&0xFF));
}
public void SetQos(int qos)
{
// Clears bits 1-2 before setting them. For example, QoS 2 sets flags|=4.
flags&=~(3<<1);
if(qos>0)
{
flags|=qos<<1;
}
buffer.d(0,(byte)((packetType<<4|flags)&0xFF));
}
public void SetPacketId(int id)
{
packetId=id;
}
public void WriteBytes(byte[] data)
{
buffer.J(data);
}
/// <summary>
/// Writes the MQTT string form: a 2-byte length written the same way as WriteShort, then the
/// encoded bytes.
/// </summary>
public void WriteString(string text)
{
byte[] encoded=IWz.Jt(text);
buffer.v(encoded.Length);
buffer.J(encoded);
}
public void WriteByte(int value)
{
buffer.F(value);
}
public void WriteShort(int value)
{
buffer.v(value);
}
/// <summary>
/// The header is encoded only while remainingLength is below 0. Parsed packets, and packets already
/// passed through here, return the buffer without re-encoding.
/// </summary>
public virtual byte[] pLq()
{
byte[] result;
bool encoded=remainingLength>=0;
if(!encoded)
{
EncodeHeader();
}
result=buffer.P();
return result;
}
public void SkipHeader()
{
buffer.C(lengthBytes+1);
}
public byte ReadByte()
{
byte value=buffer.l();
return value;
}
public string ReadString()
{
int length=buffer.o();
byte[] data=buffer.rP(length);
string text=IWz.Jl(data);
return text;
}
public int ReadShort()
{
// Masks the value to the range 0 to 65535.
int value=buffer.o()&0xFFFF;
return value;
}
public byte[] ReadBytes(int count)
{
byte[] data=buffer.rP(count);
return data;
}
public int GetPosition()
{
int position=buffer.fje;
return position;
}
public int ReadVariableLength()
{
int value=DecodeVariableLength(buffer,null);
return value;
}
/// <summary>
/// Each byte adds 7 bits, low group first, and bit 0x80 means another byte follows. For 0xC1 0x02:
/// 65 + 2*128 = 321, count 2. A fourth byte that still has the continuation bit throws.
/// </summary>
public static int DecodeVariableLength(dUO source,int[] sizes)
{
byte digit;
int value=0;
int count=0;
int multiplier=1;
bool more;
do
{
digit=source.l();
count++;
value+=(digit&0x7F)*multiplier;
multiplier*=0x80;
more=!((digit&0x80)==0);
if(more&&count>=4)
{
throw new System.FormatException("Malformed variable byte integer");
}
}
while(more);
if(sizes!=null)
{
sizes[0]=count;
}
return value;
}
public static string GetTypeName(int type)
{
string name;
bool known=type>=1&&!(type>14);
if(!known)
{
name="UNKNOWN";
}
else
{
name=TypeNames[type];
}
return name;
}
/// <summary>
/// Needs at least 2 bytes, and peeks up to 5: the type byte plus at most 4 length bytes. For 0x30
/// 0x0A the length is 10 and total is 1+1+10 = 12. It returns null until total bytes are available,
/// and only then builds the packet and calls U(0,total).
/// </summary>
public static MqttPacket Parse(IId source)
{
byte[] head;
int[] sizes;
int length, total, type;
MqttPacket packet, result;
bool ready=source.Y()>=2;
if(!ready)
{
result=null;
}
else
{
head=source.Y()>5?source.m(0,5):source.i();
sizes=new int[1];
length=DecodeRemainingLength(head,sizes);
ready=!(length==-1);
if(!ready)
{
result=null;
}
else
{
total=1+sizes[0]+length;
ready=total<=source.Y();
if(!ready)
{
result=null;
}
else
{
type=head[0]>>4;
packet=null;
if(type==3)
{
packet=new MqttPublishPacket(source.m(0,total));
}
else
{
packet=new MqttPacket(source.m(0,total));
}
source.U(0,total);
result=packet;
}
}
}
return result;
}
/// <summary>
/// Reads from index 1. It returns -1 when the bytes run out or when the continuation bit is still
/// set on the fourth length byte. sizes receives the number of length bytes: 1 for 0x30 0x0A.
/// </summary>
private static int DecodeRemainingLength(byte[] data,int[] sizes)
{
byte digit;
int value=0;
int multiplier=1;
int index=1;
bool more;
do
{
if(index>=data.Length)
{
return -1;
}
digit=data[index];
index++;
value+=(digit&0x7F)*multiplier;
multiplier*=0x80;
more=!((digit&0x80)==0);
if(more&&index>=5)
{
return -1;
}
}
while(more);
if(sizes!=null)
{
sizes[0]=index-1;
}
return value;
}
/// <summary>
/// The remaining length is everything after byte 0. The buffer is rebuilt as the first byte, then
/// the length bytes, then the body. For 321 the length bytes are 0xC1 0x02. The loop stops at 4
/// length bytes.
/// </summary>
protected internal void EncodeHeader()
{
remainingLength=buffer.Y()-1;
byte first=buffer.i(0);
byte[] body=buffer.E(1,remainingLength);
lengthBytes=0;
long rest=remainingLength;
byte[] encoded=new byte[4];
byte digit;
bool more;
do
{
digit=(byte)(rest%0x80L);
rest/=0x80L;
if(rest>0L)
{
digit|=0x80;
}
encoded[lengthBytes]=digit;
lengthBytes++;
more=rest>0L&&lengthBytes<4;
}
while(more);
buffer.zy();
buffer.Q(first);
buffer.i(encoded,0,lengthBytes);
buffer.J(body);
}
/// <summary>
/// Indexed by packet type. GetTypeName returns UNKNOWN for any type outside 1-14.
/// </summary>
private static string[] TypeNames=new string[] {"","CONNECT","CONNACK","PUBLISH","PUBACK","PUBREC","PUBREL","PUBCOMP","SUBSCRIBE","SUBACK","UNSUBSCRIBE","UNSUBACK","PINGREQ","PINGRESP","DISCONNECT"};
}
internal sealed class MqttPublishPacket:MqttPacket
{
private string topic;
private int state;
private long stateTime;
private byte[] payload=Ozk.I;
private bool hasProperties=false;
private IIk propertyNames=new IIk();
private IIk propertyValues=new IIk();
/// <summary>
/// The base constructor leaves the position after the fixed header. The topic is read next, and the
/// id only when QoS is above 0. state becomes 6 for QoS 2 and 5 otherwise.
/// </summary>
public MqttPublishPacket(byte[] data):base(data)
{
topic=ReadString();
if(this.GetQos()>0)
{
SetPacketId(this.ReadShort());
}
state=this.GetQos()==2?6:5;
}
/// <summary>
/// For QoS 0, duplicate is forced off and no id is written. The payload is kept apart, and pLq
/// appends it after any properties.
/// </summary>
public MqttPublishPacket(bool duplicate,int qos,bool retained,string topicName,int id,byte[] data):base(3)
{
base.SetDuplicate(qos==0?false:duplicate);
this.SetQos(qos);
SetRetained(retained);
WriteString(topicName);
if(qos>0)
{
WriteShort(id);
}
payload=data;
SetPacketId(id);
topic=topicName;
state=-1;
}
public string GetTopic()
{
string name=topic;
return name;
}
public int GetState()
{
int current=state;
return current;
}
public bool GetDuplicate()
{
bool duplicate=base.IsDuplicate();
return duplicate;
}
public bool GetRetained()
{
bool retained=this.IsRetained();
return retained;
}
public long GetStateTime()
{
long time=this.stateTime;
return time;
}
/// <summary>
/// Clears both output lists and then splits each UserProperty value on ":". A missing part becomes
/// "".
/// </summary>
public void GetUserProperties(IIk names,IIk values)
{
names.a();
values.a();
string[] parts;
for(int index=0;index<propertyNames.x();index++)
{
if(IWz.ir(propertyNames.Y(index),"UserProperty"))
{
parts=IWz.w(propertyValues.Y(index),":",true,false);
names.v(parts.Length>0? parts[0]:"");
values.v(parts.Length>1? parts[1]:"");
}
}
}
/// <summary>
/// Walks the body again from the header. For remaining 20 and topic "a/b", it subtracts 20-5 = 15,
/// then 2 for a QoS 1 id to give 13, and returns 13 payload bytes when there are no properties. A
/// negative result, or a properties length that does not fit, throws.
/// </summary>
public byte[] GetPayload()
{
SkipHeader();
int remaining=GetRemainingLength();
int topicLength=this.ReadShort();
ReadBytes(topicLength);
remaining-=topicLength+2;
int start, propertiesLength;
byte[] result;
if(this.GetQos()>0)
{
this.ReadShort();
remaining-=2;
}
if(hasProperties)
{
start=GetPosition();
propertiesLength=base.ReadVariableLength();
if(propertiesLength<0||propertiesLength>remaining)
{
throw new System.FormatException("Malformed publish packet");
}
ReadBytes(propertiesLength);
remaining-=GetPosition()-start;
}
if(remaining<0)
{
throw new System.FormatException("Malformed publish packet");
}
result=ReadBytes(remaining);
return result;
}
public void SetState(int value)
{
state=value;
this.stateTime=IIX.v();
}
public void SetHasProperties(bool value)
{
hasProperties=value;
}
public void SetProperties(IIk names,IIk values)
{
propertyNames.a();
propertyValues.a();
if(names!=null&&values!=null)
{
for(int index=0;index<names.x();index++)
{
propertyNames.v(names.Y(index));
propertyValues.v(values.Y(index));
}
}
}
/// <summary>
/// Walks backwards so that removing an entry does not shift indices still to be visited. values is
/// indexed by the positions in names, so both lists need the same count.
/// </summary>
public void SetUserProperties(IIk names,IIk values)
{
for(int index=propertyNames.x()-1;index>=0;index--)
{
if(IWz.ir(propertyNames.Y(index),"UserProperty"))
{
propertyNames.s(index);
propertyValues.s(index);
}
}
for(int index=0;index<names.x();index++)
{
propertyNames.v("UserProperty");
propertyValues.v(names.Y(index)+":"+values.Y(index));
}
}
/// <summary>
/// Properties and payload are appended only before the header is encoded, so a second call does not
/// append them again.
/// </summary>
public override byte[] pLq()
{
dUO properties;
byte[] result;
bool encoded=GetRemainingLength()>=0;
if(!encoded)
{
if(hasProperties)
{
properties=new dUO();
WqR.B(properties,propertyNames,propertyValues);
WriteBytes(properties.P());
}
WriteBytes(payload);
}
result=base.pLq();
return result;
}
}
}

/*
 * Builds and parses the packets, each with a fixed 24-byte header, that dcS exchanges with a node.
 * A request instance writes header, key and value into its buffer through I, then sends the whole
 * buffer through I(connection), which clears it. R, u, B, R and w, and o each fix one opcode. A
 * response instance is fed bytes through A and moves from state 1, waiting for the header, to 2,
 * waiting for the body, to 3, complete; after that k gives the status and S the value.
 */
namespace galdavo
{
    internal sealed class dcV
    {
        private dyT buffer;
        private int state;
        private int bodyLength;
        private int keyLength;
        private int valueLength;
        private int extrasLength;
        private int status;
        /// <summary>
        /// Shared empty array used for an absent key or value; dcS also uses it as the first, empty
        /// challenge.
        /// </summary>
        public static byte[] dfo=new byte[0];
        private byte[] key;
        private byte[] value;
        private static byte[] agentName=System.Text.Encoding.ASCII.GetBytes("EvdeFen Couchbase Data Provider");
        private static byte[] helloFeatures=new byte[] {0,12};
        public static byte[] K=new byte[] {80,76,65,73,78};
        public static byte[] f=new byte[] {83,67,82,65,77,45,83,72,65,49};
        internal dcV(dyT data) {
buffer=data;state=1;
}
internal bool M() {
bool complete=state==3;return complete;
}
internal int k() {
int result=status;return result;
}
internal byte[] S() {
byte[] result=value;return result;
}
internal void A(byte[] data,int offset,int length) {
if(M()) {
throw new Fm("Couchbase","Attempting to feed data into already full KV packet");}
buffer.vb(data,offset,length);
w();
}
internal void w() {
byte[] header;
dyc reader;
byte[] body;
int position;
bool proceed;
switch(state)
{
case 1:
// The header is read once 24 bytes are buffered. The buffer is then emptied, and any bytes past
// the first 24 are put back as the start of the body.
proceed=buffer.@in()>=24;if(!proceed) {break;}
header=buffer.ir();
buffer.im();
reader=new dyc(header);
reader.sU(2);
keyLength=reader.bC();
extrasLength=reader.bq();
reader.sU(1);
status=reader.bC();
// The header's total length covers key, extras and value, so the value gets the rest. Example:
// total 10, key 4 and extras 0 give a value of 6.
valueLength=reader.bJ()-(keyLength+extrasLength);
bodyLength=keyLength+extrasLength+valueLength;
if(header.Length>24) {
buffer.vb(header,24,header.Length-24);
}
state=2;
// State 2 runs at once when the body is empty or already fully buffered, since no further data may
// arrive to trigger it.
proceed=bodyLength!=0&&!(buffer.@in()>=bodyLength);if(!proceed) {
w();}
break;case 2:
proceed=buffer.@in()>=bodyLength;if(!proceed) {break;}
body=buffer.ir();
position=0;
if(keyLength==0) {
key=dfo;
}
else {
key=new byte[keyLength];
dIm.Q(body,position,key,0,keyLength);
position+=keyLength;
}
// Extras bytes are skipped, not kept.
position+=extrasLength;
if(valueLength==0) {
value=dfo;
}
else {
value=new byte[valueLength];
dIm.Q(body,position,value,0,valueLength);
}
state=3;
break;}
}
internal void I(dTI connection) {
byte[] data=buffer.ir();
connection.u(data);
buffer.im();
}
/// <summary>
/// The header fields are written in this order: 128, the opcode, the key length, two zeros, another
/// zero, the key plus value length, 1, and a zero 64-bit value, followed by key and value. No
/// extras are ever sent.
/// </summary>
internal void I(int opcode,byte[] requestKey,byte[] requestValue) {
int totalLength=requestKey.Length+requestValue.Length;
buffer.sm(128);
buffer.sm(opcode);
buffer.sh(requestKey.Length);
buffer.sm(0);
buffer.sm(0);
buffer.sh(0);
buffer.sy(totalLength);
buffer.sy(1);
buffer.sW(0L);
buffer.si(requestKey);
buffer.si(requestValue);
}
internal void R(dTI connection) {
this.I(31,agentName,helloFeatures);
this.I(connection);
}
internal void u(dTI connection) {
this.I(32,dfo,dfo);
this.I(connection);
}
internal void B(dTI connection,byte[] mechanism,byte[] payload) {
this.I(33,mechanism,payload);
this.I(connection);
}
/// <summary>
/// Builds the same packet as B; dcS calls B for the first authentication pass and this one for
/// later passes.
/// </summary>
internal void R(dTI connection,byte[] mechanism,byte[] payload) {
this.I(33,mechanism,payload);
this.I(connection);
}
internal void w(dTI connection) {
this.I(181,dfo,dfo);
this.I(connection);
}
internal void o(dTI connection) {
this.I(7,dfo,dfo);
this.I(connection);
}
}
}

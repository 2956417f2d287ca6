/*
 * Gives callers named methods that forward to a wrapped Connection, and keeps an optional
 * PacketHandler that callers set and query.
 */
namespace App.Core 
{
internal sealed class PacketChannel : ChannelBase
{
private Connection connection;
private PacketHandler handler;

public PacketChannel(Connection conn) {
connection = conn;
}

public long GetSequenceNumber() {
long result;
result = connection.B().H;
return result;
}

public ChannelInfo GetChannelInfo() {
ChannelInfo result;
result = connection.B().f;
return result;
}

      public void SendPacket(short  type, byte[] data, int length) {
// Makes the same call as TrySendPacket but passes false as the last argument and drops any result.
connection.B(type, data, length, false);
}

public LookupResult LookupEntry(string name) {
LookupResult result;
result = connection.h(name);
return result;
}

      public string ReadString(MessageKey key, bool flag) {
string result;
result = connection.y(key, flag);
return result;
}

public bool TrySendPacket(short  type, byte[] data, int length) {
bool result;
result = connection.B(type, data, length, true);
return result;
}

public void SetHandler(PacketHandler value) {
handler = value;
}

public PacketHandler GetHandler() {
PacketHandler result;
result = handler;
return result;
}

public bool HasHandler() {
bool result;
// The handler starts null, so this is false until SetHandler runs, and passing null to SetHandler
// makes it false again.
result = handler!=null;
return result;
}
}
}

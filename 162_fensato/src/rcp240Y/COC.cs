/*
 * Splits a comma-separated server setting and turns each entry into a ServerAddress, using a small
 * state machine to separate the host from the port. R must run before O, which returns the array
 * that R filled and is null before then. An entry with no port digits gets the default port, and a
 * non-digit after the port starts throws the invalid-setting error.
 */
using System;
namespace rcp240Y {
// This parses the host and port connection string.
// the connection string:
// host[:port][,host[:port]]...
// for example: host1, host2:9042, host3, host4:9043
// <p>
// if no port is given, the default port will be used.
// </p>
internal sealed class COC {
private ServerAddress[] servers;
private readonly string serverSetting;
private readonly int defaultPort;
public COC(string serverSetting, int defaultPort) : base() {
this.serverSetting = serverSetting;
this.defaultPort = defaultPort;
}
public void R() {
string[] entries;
int index, position;
string entry;
int state;
CbO host, port;
char current;
entries = HG.um(this.serverSetting,",");
this.servers = new ServerAddress[entries.Length];
for (index = 0; index < entries.Length; index++)
{
entry = entries[index];
state = 0;
host = new CbO();
port = new CbO();
for (position = 0; position < entry.Length; position++)
{
current = entry[position];
// States are 0 for the first character, 1 inside brackets, 2 for a plain host and 3 for the port,
// so "[::1]:9043" gives host ::1 and port 9043.
switch(state)
{
case 0:
if(current == '[')
{
state = 1;
}
else
{
state = 2;
host.iN(current);
}
break;
case 1:
if(current == ']')
{
state = 3;
}
else
{
host.iN(current);
}
break;
case 2:
// A colon ends the host only if it is the entry's last colon and the host holds no colon yet, so
// "h:9042" splits but "fe80::1:80" stays whole as the host, with the default port.
if(current == ':')
{
bool lastColon;
int next;
lastColon = true;
next = position + 1;
while (next < entry.Length) {
if (entry[next] == ':') {
lastColon = false;
break;
}
++next;
}
bool hostHasColon;
hostHasColon = host.ToString().IndexOf(':') != -1;
if ( ! lastColon || hostHasColon ) {
host.iN(current);
}
else
{
state = 3;
}
}
else
{
host.iN(current);
}
break;
case 3:
if(current == ':')
{
break;
}
if(char.IsDigit(current))
{
port.iN(current);
}
else
{
string source;
source = "ServerPortParser";
string key;
key = "The server setting \'{0}\' is invalid.";
object[] args;
args = new object[1];
args[0] = entry;
throw CXs.X(source, key, args);
}
break;
}
}
if(port.W() >0) {
this.servers[index] = new ServerAddress(host.ToString(), int.Parse(port.ToString()));
}else {
this.servers[index] = new ServerAddress(host.ToString(), this.defaultPort);
}}
}
internal ServerAddress[] O() {
ServerAddress[] result;
result = this.servers;
return result;
}
}
}

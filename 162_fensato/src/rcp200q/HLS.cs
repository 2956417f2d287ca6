/*
 * Splits a comma-separated server list into ServerAddress entries, using a small state machine per
 * entry and falling back to the default port when an entry gives none. L must run before i returns
 * anything.
 */
using System;
namespace rcp200q {
internal sealed class HLS 	
{	
private ServerAddress[] nodes;
private readonly string servers;
private readonly int defaultPort;

public HLS(string serverList, int port)
{
    this.servers = serverList;
    this.defaultPort = port;
}public void L()
{
 string[] entries = nR.lr(this.servers, ",");
 nodes = new ServerAddress[entries.Length];
 int index = 0;
while (index < entries.Length){
 string entry = entries[index];
 int state = 0;
 int pos = 0;
 kDq host = new kDq();
 kDq portText = new kDq();
while (pos < entry.Length){
 char ch = entry[pos];
// State 0 chooses between a bracketed and a plain host, state 1 collects inside brackets, state 2
// collects a plain host, and state 3 collects port digits.
switch (state){
case 0: 
if (ch == '['){
state = 1;
}else{
state = 2;
host.wG(ch);
}
break;
case 1: 
if (ch == ']'){
state = 3;
}else{
host.wG(ch);
}
break;
case 2: 
// A colon ends a plain host only if it is the entry's last colon and the host has none yet. So
// host:9043 splits into host and port, while fe80::1 stays whole and gets the default port.
if (ch == ':'){
   bool lastColon = true;
   int next = pos + 1;
while (next < entry.Length){
   char other = entry[next];
if (other == ':'){
lastColon = false;
break;
}
next++;
}
   string current;
   bool hasColon;
current = host.ToString();
hasColon = !(current.IndexOf(':') == -1);
if (lastColon && !hasColon ){
state = 3;
}else{
host.wG(ch);
}
}else{
host.wG(ch);
}
break;
case 3: 
if (ch == ':')break;
if (char.IsDigit(ch)){
portText.wG(ch);
}else{
    // Any non-digit after the host, as in [::1]x, throws the FL that HHP.q builds from the entry.
    throw HHP.q("ServerPortParser", "The server setting '{0}' is invalid.", entry);
}
break;
}
pos++;
}
ServerAddress node;
if (portText.y() > 0 ){
node = new ServerAddress(host.ToString(), int.Parse(portText.ToString()));
}else{
node = new ServerAddress(host.ToString(), this.defaultPort);
}
  nodes[index] = node;
index++;
}}
internal ServerAddress[] i()
{
  ServerAddress[] result = this.nodes;
return result;
}
}
}

/*
 * Keeps a process-wide registry of GlX entries keyed by their generated id, and every access locks
 * on the registry object. c returns the id of the entry registered for a source object, creating
 * and registering a new one the first time. The other methods look entries up by id to read or set
 * the flag, add to the counter, remove the entry, or list copies filtered by owner name and id.
 * Lookups through yL take the same lock again, which Monitor allows for the thread that already
 * holds it.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using StateType=System.Int32;
namespace dpp230u{
using evdefen.ado;
internal class
GlT{
private static dna<string,GlX> registry = new dna<string,GlX>();
public static string c(sr source,rW options){
bool locked = false;
try{
// The ref-flag form of Enter lets finally release the lock only if it was actually taken.
System.Threading.Monitor.Enter((object)(registry),ref locked);GlX entry;
entry = yC(source);
if ((entry == null)){
entry = new GlX(source,options);
 registry.H(entry.o,entry);
}
 return (string)entry.o;
}finally{
if (locked){
System.Threading.Monitor.Exit((object)(registry));
 }
}}

/// <summary>
/// Returns copies made by n(), so changing a returned entry's flag or counter does not affect the
/// registry. A null owner or id places no restriction on that field.
/// </summary>
public static GlX[] J(string owner,string id){
bool locked = false;
try{
System.Threading.Monitor.Enter((object)(registry),ref locked);Gnn<GlX> found = new Gnn<GlX>();
GlX entry;
if (YW.AW(id)){
BdI keys=registry.F();
for(;keys.aK();){
entry = registry.l((string)keys.aQ());
if ((owner != null)  && !YW.QK(owner,entry.v)){
continue;
}
if ((id != null)  && !YW.QK(id,entry.o)){
continue;
}

found.Add(entry.n());
}}else{
entry = yL(id);
if (((entry != null)  && ((owner == null)  || YW.QK(entry.v,owner) ) ) ){
found.Add(entry.n());
}}return (GlX[])found.k();
}finally{
if (locked){
System.Threading.Monitor.Exit((object)(registry));
 }
}}

public static bool yK(string id){
if ((id != null)){
bool locked = false;
try{
System.Threading.Monitor.Enter((object)(registry),ref locked);GlX entry = yL(id);
if ((entry != null)){
 return  entry.j;
}}finally{
if (locked){
System.Threading.Monitor.Exit((object)(registry));
 }
}}return  false;
}

public static void F(string id,bool value){
if ((id != null)){
bool locked = false;
try{
System.Threading.Monitor.Enter((object)(registry),ref locked);GlX entry = yL(id);
if ((entry != null)){
 entry.j = value;
 }}finally{
if (locked){
System.Threading.Monitor.Exit((object)(registry));
 }
}}}

public static void R(string id,long amount){
if ((id != null)){
bool locked = false;
try{
System.Threading.Monitor.Enter((object)(registry),ref locked);GlX entry = yL(id);
if ((entry != null)){
 entry.U+=amount;
 }}finally{
if (locked){
System.Threading.Monitor.Exit((object)(registry));
 }
}}}

public static void ye(string id){
bool locked = false;
try{
System.Threading.Monitor.Enter((object)(registry),ref locked);
if (registry.ContainsKey((object)id)){
 registry.d(id);
 }}finally{
if (locked){
System.Threading.Monitor.Exit((object)(registry));
 }
}}

/// <summary>
/// Matches the source by reference identity and takes no lock itself. c calls it while already
/// holding the registry lock.
/// </summary>
public static GlX yC(sr source){
for(BdI keys=registry.F();keys.aK();){
GlX entry = registry.l((string)keys.aQ());
if (((object)source == entry.H())){
 return  entry;
}}return  null;
}

private static GlX yL(string id){
bool locked = false;
try{
System.Threading.Monitor.Enter((object)(registry),ref locked);
if (registry.ContainsKey((object)id)){
 return (GlX)registry.l(id);
 }
return  null;}finally{
if (locked){
System.Threading.Monitor.Exit((object)(registry));
 }
}}

}}

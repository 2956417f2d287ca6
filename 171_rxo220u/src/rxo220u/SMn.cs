/*
 * Adapter over an AdO blob client, which receives this instance in its constructor. Setters
 * forward to AdO and rethrow its Adl errors as AtZ. Proxy and firewall values go to the objects
 * returned by Qp and Xa, and named options go through cW as "Name=value" strings. The virtual
 * event methods forward to the Sed listener when one is set; SMt derives from this class to add
 * logging and certificate handling.
 */
using System;
using System.IO;
namespace rxo220u {
internal class SMn:SMh,SMX,JO,IDisposable {
public SMn():this(null) {
     }
public SMn(Sed eventSink):this(eventSink,null) {
     }
private AdO client = null;
private Sed listener = null;
/// <summary>
/// Owner defaults to this instance when null. Defaults, including a timeout of 60, are applied
/// right after AdO is built. An Adl during setup is swallowed, which leaves client null if AdO's
/// constructor itself threw.
/// </summary>
public SMn(Sed eventSink,Object owner) {
      this.listener = eventSink;
      try {
      client = new AdO(
      this,owner == null ? (Object)this:(Object)owner);
      client.C(
      ((String)""));
      client.U(
      ((int)0));
      client.d(
      ((String)""));
      client.j(
      ((bool)false));
      client.PX(
      ((int)60));
      } catch ( Adl ) {
      }
     }
/// <summary>
/// Clearing the field makes a second Dispose a no-op.
/// </summary>
public void Dispose() {
      bool disposed = client == null;
      if ( !(disposed) ) {
      client.Dispose();
      client = null;
      }
     }
/// <summary>
/// Null stops event forwarding.
/// </summary>
public void cD(Sed eventSink) {
      this.listener = eventSink;
     }
public void cI(String accessKey) {
      try {
      client.Y(accessKey);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void cH(String account) {
      try {
      client.j(account);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void cy(String authorization) {
      try {
      client.C(authorization);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void ca(byte[] data) {
      try {
      client.q(data);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void cN(String value) {
      try {
      client.T(value);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// Getters call AdO without a try/catch, so anything it throws passes through unwrapped.
/// </summary>
public String R() {
      String value = client.E();
      return value;
     }
public int x() {
      int count = client.K().Count;
      return count;
     }
/// <summary>
/// These read entry index of the AdG list from client.K(); valid indexes run from 0 to x() - 1.
/// </summary>
public String ce(int index) {
      String value = ((AdG)client.K()[index]).wN();
      return value;
     }
public String co(int index) {
      String value = ((AdG)client.K()[index]).wU();
      return value;
     }
public String cr(int index) {
      String value = ((AdG)client.K()[index]).wt();
      return value;
     }
public void cv(String container) {
      try {
      client.U(container);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// SMM.A calls BM before Fc, Ft, FP, FB and FF, which all act on client.Xa().
/// </summary>
public void BM() {
      try {
      client.XX(new WZZ());
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void FF(int firewallType) {
      try {
      client.Xa().V(firewallType);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void Fc(String host) {
      try {
      client.Xa().K(host);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void FB(String password) {
      try {
      client.Xa().f(password);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void Ft(int port) {
      try {
      client.Xa().j(port);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void FP(String user) {
      try {
      client.Xa().p(user);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void cu(bool flag) {
      try {
      client.j(flag);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void ck(String value) {
      try {
      client.E(value);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void eL(String host,int port) {
      try {
      client.dt(new Ach(host,port));
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void cM(int scheme) {
      try {
      client.Qp().d(scheme);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// Case-insensitive: BASIC 0, DIGEST 1, PROPRIETARY 2, NONE 3, NTLM 4, NEGOTIATE 5; e.g. "ntlm"
/// gives 4. A null or unknown name raises Adl, which the catch turns into AtZ.
/// </summary>
public void FQ(String scheme) {
      try {
      bool isNull = scheme == null;
      if ( isNull ) {
      throw new Adl(
      "The Enum string value can\'t be null.");
      }
      switch ( scheme.ToUpper() ){
      case "BASIC":
      this.cM(
      (int)0);
      break;
      case "DIGEST":
      this.cM(
      (int)1);
      break;
      case "PROPRIETARY":
      this.cM(
      (int)2);
      break;
      case "NONE":
      this.cM(
      (int)3);
      break;
      case "NTLM":
      this.cM(
      (int)4);
      break;
      case "NEGOTIATE":
      this.cM(
      (int)5);
      break;
      default:
      throw new Adl(
      "The Enum string value \'" + scheme + "\' is invalid.");
      }
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void Fg(bool autoDetect) {
      try {
      client.Qp().q(autoDetect);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void FX(String password) {
      try {
      client.Qp().j(password);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void FZ(int sslType) {
      try {
      client.Qp().G(sslType);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void cL(String user) {
      try {
      client.Qp().S(user);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void cs(String certificate) {
      try {
      client.wT(new WkR(certificate));
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// The array is cloned before WkR gets it, so later changes by the caller do not reach the stored
/// certificate; null stays null.
/// </summary>
public void cs(byte[] certificate) {
      try {
      client.wT(new WkR(certificate != null ? (byte[])certificate.Clone():null));
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void WD(int storeType,String store,String password,String subject) {
      try {
      client.wT(new WkR(storeType,store,password,subject));
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// Uses Qy, unlike WD and cs, which use wT.
/// </summary>
public void WI(int storeType,String store,String password,String subject) {
      try {
      client.Qy(new WkR(storeType,store,password,subject));
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void cJ(int timeout) {
      try {
      client.PX(timeout);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// SMI calls this for each new block ID before queuing its job.
/// </summary>
public void G(String blockId,int mode) {
      try {
      client.U(blockId,mode);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public String cW(String setting) {
      try {
      return client.h(setting);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public String i(String blob,String name,String value) {
      try {
      return client.f(blob,name,value);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// SMI calls this with type 0 and size 0 before any chunk is sent.
/// </summary>
public void b(String blob,int type,long size) {
      try {
      client.S(blob,type,size);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void A(String blob,int type) {
      try {
      client.n(blob,type);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void cF(String blob) {
      try {
      client.S(blob);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void G() {
      try {
      client.gs();
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void R(String source,int sourceIndex,String target,int targetIndex) {
      try {
      client.G(source,sourceIndex,target,targetIndex);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
public void j() {
      try {
      client.R();
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// SMe sets the block data with ca before calling this.
/// </summary>
public String i(String blob,String blockId) {
      try {
      return client.O(blob,blockId);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// SMI calls this with an empty list string once every block job has finished.
/// </summary>
public void h(String blob,String blockList) {
      try {
      client.G(blob,blockList);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// A Stream that is not a Wkt fails the cast with InvalidCastException, which is not wrapped.
/// </summary>
public void cc(Stream stream) {
      try {
      client.rU((Wkt)stream);
      } catch ( Adl ex ) {
      throw new AtZ(ex);
      }
     }
/// <summary>
/// Each event forwarder passes its arguments through unchanged and drops the event while no
/// listener is set.
/// </summary>
public virtual void L(String name,String container,int type,String etag,long size,
String modified,String contentType,String contentEncoding,String leaseState,bool isFolder,
bool isSnapshot,int index) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.s(name,container,type,etag,size,modified,contentType,contentEncoding,leaseState,isFolder,isSnapshot,index);
      }
     }
public virtual void Ic(String text,int code,int flags) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.Hs(text,code,flags);
      }
     }
public virtual void c(String name,String value,String description,
bool flag,int index) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.X(name,value,description,flag,index);
      }
     }
public virtual void Fk(int status) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.v(status);
      }
     }
public virtual void NX(int code,String description) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.M(code,description);
      }
     }
/// <summary>
/// handled is an array so the listener can write its answer back into it.
/// </summary>
public virtual void IF(int code,int state,bool[] handled) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.WZ(code,state,handled);
      }
     }
public virtual void NZ(String field,String value) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.J(field,value);
      }
     }
public virtual void IJ(int logLevel,String message,String logType) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.o(logLevel,message,logType);
      }
     }
public virtual void B(String name,String path,String etag,String modified,
String type) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.Z(name,path,etag,modified,type);
      }
     }
public virtual void FJ(String text) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.cc(text);
      }
     }
public virtual void Ws(int direction,long transferred,long total,int percent) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.sJ(direction,transferred,total,percent);
      }
     }
/// <summary>
/// accept is an array so the listener can set accept[0]; SMt overrides this.
/// </summary>
public virtual void L(byte[] certEncoded,String certSubject,String certIssuer,String status,
bool[] accept) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.s(certEncoded,certSubject,certIssuer,status,accept);
      }
     }
public virtual void D(String text) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.u(text);
      }
     }
public virtual void FM(int status) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.k(status);
      }
     }
public virtual void WW(int code,long position,int length,byte[] data) {
      bool noListener = this.listener == null;
      if ( !(noListener) ) {
      this.listener.s(code,position,length,data);
      }
     }
}
}

/*
 * Wraps the YXD object held in dde. The constructors give it fixed starting values. Each public
 * setter forwards one value to dde, or to the object returned by dde.FX() or dde.Kw(), and
 * rethrows any ERo from that call wrapped in Uwo. Four setters take enum names as text and turn
 * them into numeric codes first. The virtual callback methods at the end pass each event to the
 * listener P when one was given, and do nothing otherwise.
 */
using System;
using System.Security.Cryptography;
namespace fu230w
{
internal class wKB : wKm, wKK, wKP, hl, IDisposable {
      /// <summary>
      /// Listener for the forwarded callbacks; it is null when the parameterless constructor is
      /// used or null is passed, and then every callback is dropped.
      /// </summary>
      private hmn P; 
  
  public wKB() : this((hmn)null) {  
  } 

  
  public wKB(hmn b) : this(b, (object)null) {  
  }

  /// <summary>
  /// When e is null this instance is used instead, so YXD receives this for both of its arguments.
  /// </summary>
  public wKB(hmn b, object e) { 
   dde = null;
   P = null;

   P = b;

   // Sets dde's starting values in order. An ERo from any step ends the sequence and is swallowed,
   // so construction still succeeds with the later values unset; if the YXD constructor itself
   // throws ERo, dde stays null.
   try{ 
    dde = new YXD(this, e == null ? this : e);

    dde.E("");

    dde.Q(0);

    dde.y("");

    dde.P(0);

    dde.fQ(0);

    ((waR)dde).I("");

    dde.r(false);

    // This is the same EQ call that ea(string) makes, so ea can replace this starting value later.
    dde.EQ("us-east-1");

    dde.EG("");

    dde.kf(0);

    // ex(int) calls this same dde.ea, so ex can change the 60 later.
    dde.ea(60);

   } catch(ERo) { 
   } 
  } 
     
      
  public void Dispose() {
   // The null check together with clearing dde afterwards makes any later Dispose call return
   // without touching dde again.
   bool isNull = ((Object)dde) == null;
   if( isNull ) { 
    return; 
   } 
 
   dde.Dispose(); 
   dde = null;
  } 

  public void H(string b) {  
    try {

     dde.y(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void L(int b) {  
    try {

     dde.FX().E(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  /// <summary>
  /// Translates a name into the code passed to L, ignoring case through ToUpper; for example
  /// "socks4a" becomes 10 while "SOCKS4" is 2. A null or unknown name throws ERo inside the try, so
  /// callers receive it as Uwo.
  /// </summary>
  public void y(string b) {  
    try {
     bool hasValue = b != null;
     if ( !hasValue ) {  
      throw new ERo("The Enum string value can't be null.");
     } 
   
     string upper = b.ToUpper();
     switch(upper) {
       case "NONE": 
         this.L(0); 
         break;
       case "TUNNEL": 
         this.L(1); 
         break;
       case "SOCKS4": 
         this.L(2); 
         break;
       case "SOCKS5": 
         this.L(3); 
         break;
       case "SOCKS4A": 
         this.L(10); 
         break;
       default: 
         throw new ERo("The Enum string value '" + b + "' is invalid.");
     } 
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void x(string b) {  
    try {

     dde.FX().H(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void T(string b) {  
    try {

     dde.FX().k(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void c(int b) {  
    try {

     dde.FX().N(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void N(string b) {  
    try {

     dde.FX().u(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  /// <summary>
  /// Has no try block, so an ERo from Oa reaches the caller unwrapped; the result is cast straight
  /// to byte[].
  /// </summary>
  public byte[] r() {  
    byte[] data = ((byte[])dde.Oa());
    return data;
  } 


  public void u(byte[] b) {  
    try {

     dde.x(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void V(bool b) {  
    try {

     dde.r(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void J(int b) {  
    try {

     dde.Kw().H(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  /// <summary>
  /// Same pattern as y(string), feeding J: BASIC gives 0 and NEGOTIATE gives 5, with NONE as 3
  /// rather than 0.
  /// </summary>
  public void o(string b) {  
    try {
     bool hasValue = b != null;
     if ( !hasValue ) {  
      throw new ERo("The Enum string value can't be null.");
     } 
   
     switch(b.ToUpper()) {
      case "BASIC": 
       this.J(0); 
       break;
      case "DIGEST": 
       this.J(1); 
       break;
      case "PROPRIETARY": 
       this.J(2); 
       break;
      case "NONE": 
       this.J(3); 
       break;
      case "NTLM": 
       this.J(4); 
       break;
      case "NEGOTIATE": 
       this.J(5); 
       break;
      default: 
       throw new ERo("The Enum string value '" + b + "' is invalid.");
     } 
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void r(bool b) {  
    try {

     dde.Kw().k(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void G(string b) {  
    try {

     dde.Kw().N(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void s(int b) {  
    try {

     dde.Kw().F(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void Z(string b) {  
    try {

     dde.Kw().r(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void eH(int b) {  
    try {

     dde.Kw().E(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  /// <summary>
  /// Maps AUTOMATIC, ALWAYS, NEVER and TUNNEL to 0 to 3 for eH; this TUNNEL differs from the one in
  /// y(string), which gives 1 for L.
  /// </summary>
  public void ee(string b) {  
    try {
     bool hasValue = b != null;
     if ( !hasValue ) {  
      throw new ERo("The Enum string value can't be null.");
     } 
   
     string upper = b.ToUpper();
     switch(upper) {
       case "AUTOMATIC": 
         this.eH(0); 
         break;
       case "ALWAYS": 
         this.eH(1); 
         break;
       case "NEVER": 
         this.eH(2); 
         break;
       case "TUNNEL": 
         this.eH(3); 
         break;
       default: 
         throw new ERo("The Enum string value '" + b + "' is invalid.");
     } 
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void eD(string b) {  
    try {

     dde.Kw().J(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void ea(string b) {  
    try {

     dde.EQ(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void eL(int b) {  
    try {

     dde.EU(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  /// <summary>
  /// Codes for eL run from 0 to 12 in the listed order, and CUSTOM jumps to 255; for example
  /// "wasabi" gives 3.
  /// </summary>
  public void eW(string b) {  
    try {
     bool hasValue = b != null;
     if ( !hasValue ) {  
      throw new ERo("The Enum string value can't be null.");
     } 
   
     switch(b.ToUpper()) {
      case "AMAZON_S3": 
       this.eL(0); 
       break;
      case "DIGITAL_OCEAN": 
       this.eL(1); 
       break;
      case "GOOGLE_STORAGE": 
       this.eL(2); 
       break;
      case "WASABI": 
       this.eL(3); 
       break;
      case "BACKBLAZE_B2": 
       this.eL(4); 
       break;
      case "HUAWEI": 
       this.eL(5); 
       break;
      case "ALIBABA": 
       this.eL(6); 
       break;
      case "IBM": 
       this.eL(7); 
       break;
      case "ORACLE": 
       this.eL(8); 
       break;
      case "LINODE": 
       this.eL(9); 
       break;
      case "CLOUDFLARE_R2": 
       this.eL(10); 
       break;
      case "SEAGATE_LYVE_CLOUD": 
       this.eL(11); 
       break;
      case "OORT_DSS": 
       this.eL(12); 
       break;
      case "CUSTOM": 
       this.eL(255); 
       break;
      default: 
       throw new ERo("The Enum string value '" + b + "' is invalid.");
     } 
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  /// <summary>
  /// ey and s(int, string, string, string) both hand dde.eW a new YPa, built from one string here
  /// and from four values in the overload.
  /// </summary>
  public void ey(string b) {  
    try {

     dde.eW(new YPa(b)); 

    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void s(int b, string e, string f, string g) {  
    try {

     dde.eW(new YPa(b, e, f, g)); 

    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void ex(int b) {  
    try {

     dde.ea(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public string ef(string b) {  
    try {
     string result = ((string)dde.ej(b));
     return result;
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void ei(string b) {  
    try {

     dde.ET(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public string d() {  
    try {
     string result = ((string)dde.OK());
     return result;
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  public void eT(string b) {  
    try {

     dde.Ei(b);
    
    } catch( ERo ex ) {
     throw new Uwo(ex);
    } 
  } 


  /// <summary>
  /// Each callback from here on has this shape: it checks P and forwards the same arguments to a
  /// differently named P method (vB to Cp, t to Dm, and so on). Events raised with no listener are
  /// discarded. Because the methods are virtual, a subclass can intercept an event and still call
  /// base to forward it.
  /// </summary>
  public virtual void vB(string b, string e, string f, string g)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.Cp(b, e, f, g);
    } 
  }
  
  
  public virtual void t(int b)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.Dm(b);
    } 
  }
  
  
  public virtual void W(int b, string e)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.hz(b, e);
    } 
  }
  
  
  public virtual void Yv(int b, int e, bool[] f)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.aU(b, e, f);
    } 
  }
  
  
  public virtual void De(string b, string e)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.Yj(b, e);
    } 
  }
  
  
  public virtual void YC(int b, string e, string f)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.an(b, e, f);
    } 
  }
  
  
  public virtual void DX(string b, string e)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.YC(b, e);
    } 
  }
  
  
  /// <summary>
  /// The eleven arguments go to P.j in unchanged order, and an override that forwards them must
  /// keep that order.
  /// </summary>
  public virtual void C(string b, string e, string f, long g, string h, string k, string l, string n, string p, bool v, bool z)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.j(b, e, f, g, h, k, l, n, p, v, z);
    } 
  }
  
  
  public virtual void Y(int b, string e, string f, long g, string h, string k, string l)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.h(b, e, f, g, h, k, l);
    } 
  }
  
  
  public virtual void Dg(string b, string e)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.Yv(b, e);
    } 
  }
  
  
  public virtual void vR(int b, long e, long f, int g)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.CO(b, e, f, g);
    } 
  }
  
  
  public virtual void j(byte[] b, string e, string f, string g, bool[] h)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.m(b, e, f, g, h);
    } 
  }
  
  
  public virtual void i(string b)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.De(b);
    } 
  }
  
  
  public virtual void q(int b)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.DX(b);
    } 
  }
  
  
  /// <summary>
  /// This overload of C differs from the other by parameter types and forwards to P.Cz.
  /// </summary>
  public virtual void C(int b, long e, int f, byte[] g)
  {
    bool noListener = ((Object)P)==null;
    if( !noListener ) 
    {
       P.Cz(b, e, f, g);
    } 
  }
 }
}

using System;

namespace Archiving{
/// <summary>
/// Thin wrapper around one Vyi instance. Nearly every member forwards to it, and any EdiException
/// it raises is rethrown as ClientException. Getters have no try block, so their errors pass
/// through unwrapped. Calls coming back from the component (h, B, lo and the rest at the end) are
/// passed to the optional listener.
/// </summary>
internal class TOF : VPN, IKeyStore, System.IDisposable{
	/// <summary>
	/// Without a listener, component events are dropped silently.
	/// </summary>
	public TOF() : this(null){}
	/// <summary>
	/// Without an owner, the component gets this wrapper as its owner.
	/// </summary>
	public TOF(TOi listener) : this(listener,null){}
	/// <summary>
	/// Null after Dispose, and also null if construction failed. Every member except Dispose
	/// dereferences it without a check.
	/// </summary>
	Vyi component = null;
	/// <summary>
	/// May stay null for the lifetime of the object. Each event forwarder checks it on every call.
	/// </summary>
	TOi eventSink = null;
	public TOF(TOi listener, object owner){
		eventSink = listener;
		// Setup failures are swallowed, so construction always completes. If the Vyi constructor
		// itself throws, component stays null and every later member call fails with
		// NullReferenceException instead of ClientException. If a later setter throws, component
		// keeps whatever defaults were applied before it.
		try{component = new Vyi(this, owner==null ? this : owner);component.dhW(60);component.ddz(3305);component.X("");component.t("");component.M("");component.dda(false);}catch(EdiException){}
	}

	//<-- begin method def Dispose
	public void Dispose(){
		// Dispose can be called more than once. Only the first call reaches the component, because
		// the field is cleared right after.
		bool disposed = component == null;
		if (!disposed){
			component.Dispose();
			// Clearing the field makes a second Dispose a no-op. Any other member called after
			// this fails on the null reference.
			component = null;
		}
	}
	//<-- end method def Dispose

	//<-- begin method def G
	public virtual void G(){try{component.V(new KeyMaterial());}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def G


	//<-- begin method def WSQ
	public virtual void WSQ(string encoded){try{component.V(new KeyMaterial(encoded));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSQ
	
	
	//<-- begin method def WSQ
	public virtual void WSQ(byte[] encoded){try{component.V(new KeyMaterial(encoded!=null?(byte[])encoded.Clone():null));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSQ


	//<-- begin method def SE
	public virtual void SE(int storeType, string store, string storePassword, string subject){try{component.V(new KeyMaterial(storeType,store,storePassword,subject));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def SE


	//<-- begin method def ka
	public virtual void ka(int storeType, string store, string storePassword, string subject, string settings){try{component.V(new KeyMaterial(storeType,store,storePassword,subject,settings));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def ka
	
	
	//<-- begin method def SE
	public virtual void SE(int storeType, string store, string storePassword, byte[] subject){try{component.V(new KeyMaterial(storeType,store,storePassword,subject!=null?(byte[])subject.Clone():null));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def SE
	
	
	//<-- begin method def SE
	public virtual void SE(int storeType, byte[] store, string storePassword, string subject){try{component.V(new KeyMaterial(storeType,store!=null?(byte[])store.Clone():null,storePassword,subject));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def SE
	
	
	//<-- begin method def ka
	public virtual void ka(int storeType, byte[] store, string storePassword, string subject, string settings){try{component.V(new KeyMaterial(storeType,store!=null?(byte[])store.Clone():null,storePassword,subject,settings));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def ka
	
	
	//<-- begin method def SE
	public virtual void SE(int storeType, byte[] store, string storePassword, byte[] subject){try{component.V(new KeyMaterial(storeType,store!=null?(byte[])store.Clone():null,storePassword,subject!=null?(byte[])subject.Clone():null));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def SE


	//<-- begin method def r
	public virtual bool r(){try{return(component.dkh()==null);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def r


	//<-- begin method def M
	public virtual string M(){string result = component.dkh().dWW();return result;}
	//<-- end method def M


	//<-- begin method def D
	public virtual byte[] D(){byte[] result = component.dkh().ddu();return result;}
	//<-- end method def D


	//<-- begin method def WSE
	public virtual void WSE(byte[] value){try{component.dkh().K(value!=null?(byte[])value.Clone():null);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSE


	//<-- begin method def e
	public virtual void e(byte[] data, int offset, int length){try{component.dkh().K(ByteConverter.BQ(data,offset,length));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def e


	//<-- begin method def WSE
	public virtual void WSE(string value){try{component.dkh().K(ByteConverter.sQ(value));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSE


	//<-- begin method def V
	public virtual string V(){string result = component.dkh().dWi();return result;}
	//<-- end method def V


	//<-- begin method def O
	public virtual string O(){string result = component.dkh().dWm();return result;}
	//<-- end method def O


	//<-- begin method def V
	public virtual void V(string value){try{component.dkh().y(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def V


	//<-- begin method def f
	public virtual string f(){string result = component.dkh().dih();return result;}
	//<-- end method def f


	//<-- begin method def t
	public virtual string t(){string result = component.dkh().dik();return result;}
	//<-- end method def t


	//<-- begin method def H
	public virtual string H(){string result = component.dkh().diR();return result;}
	//<-- end method def H


	//<-- begin method def K
	public virtual string K(){string result = component.dkh().dWR();return result;}
	//<-- end method def K


	//<-- begin method def Z
	public virtual string Z(){string result = component.dkh().dWB();return result;}
	//<-- end method def Z


	//<-- begin method def xG
	public virtual bool xG(){bool result = component.dkh().dWS();return result;}
	//<-- end method def xG


	//<-- begin method def xr
	public virtual string xr(){string result = component.dkh().dWl();return result;}
	//<-- end method def xr


	//<-- begin method def xM
	public virtual string xM(){string result = component.dkh().dWN();return result;}
	//<-- end method def xM


	//<-- begin method def xD
	public virtual string xD(){string result = component.dkh().dWx();return result;}
	//<-- end method def xD


	//<-- begin method def n
	public virtual void n(string value){try{component.dkh().j(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def n


	//<-- begin method def xV
	public virtual int xV(){int result = component.dkh().dWY();return result;}
	//<-- end method def xV


	//<-- begin method def xO
	public virtual string xO(){string result = component.dkh().dWa();return result;}
	//<-- end method def xO


	//<-- begin method def xf
	public virtual string xf(){string result = component.dkh().dWF();return result;}
	//<-- end method def xf


	//<-- begin method def xt
	public virtual byte[] xt(){byte[] result = component.dkh().ddS();return result;}
	//<-- end method def xt


	//<-- begin method def WSu
	public virtual void WSu(byte[] value){try{component.dkh().H(value!=null?(byte[])value.Clone():null);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSu


	//<-- begin method def b
	public virtual void b(byte[] data, int offset, int length){try{component.dkh().H(ByteConverter.BQ(data,offset,length));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def b
	
	
	//<-- begin method def WSu
	public virtual void WSu(string value){try{component.dkh().H(ByteConverter.sQ(value));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSu


	//<-- begin method def xH
	public virtual string xH(){string result = component.dkh().ddB();return result;}
	//<-- end method def xH


	//<-- begin method def H
	public virtual void H(string value){try{component.dkh().X(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def H


	//<-- begin method def xK
	public virtual int xK(){int result = component.dkh().ddN();return result;}
	//<-- end method def xK


	//<-- begin method def xZ
	public virtual string xZ(){
		// Turns the numeric store type of the dkh entry into its name. This table and the one in
		// WSC(string) must list the same pairs, or a name that is written would not read back the
		// same. Example: xK() returning 3 gives "PFXBLOB".
		int storeType;
		string name;
		try{
			// xK can throw a raw exception from the component before the switch runs. Only an
			// EdiException raised here or in the switch gets wrapped.
			storeType = xK();
			switch(storeType){
				case 0 : name = "USER";break;
				case 1 : name = "MACHINE";break;
				case 2 : name = "PFXFILE";break;
				case 3 : name = "PFXBLOB";break;
				case 4 : name = "JKSFILE";break;
				case 5 : name = "JKSBLOB";break;
				case 6 : name = "PEMKEY_FILE";break;
				case 7 : name = "PEMKEY_BLOB";break;
				case 8 : name = "PUBLIC_KEY_FILE";break;
				case 9 : name = "PUBLIC_KEY_BLOB";break;
				case 10 : name = "SSHPUBLIC_KEY_BLOB";break;
				case 11 : name = "P7BFILE";break;
				case 12 : name = "P7BBLOB";break;
				case 13 : name = "SSHPUBLIC_KEY_FILE";break;
				case 14 : name = "PPKFILE";break;
				case 15 : name = "PPKBLOB";break;
				case 16 : name = "XMLFILE";break;
				case 17 : name = "XMLBLOB";break;
				case 18 : name = "JWKFILE";break;
				case 19 : name = "JWKBLOB";break;
				case 20 : name = "SECURITY_KEY";break;
				case 21 : name = "BCFKSFILE";break;
				case 22 : name = "BCFKSBLOB";break;
				case 23 : name = "PKCS11";break;
				// Values 0 to 23 follow each other without gaps, but AUTO is 99. Any value from 24
				// to 98, and any negative value, falls through to the default case.
				case 99 : name = "AUTO";break;
				// This is thrown inside the try block on purpose, so callers receive it as
				// ClientException like any other component error.
				default : throw new EdiException("The Enum value '"+storeType+"' is invalid.");
			}
		}catch(EdiException ex){
			// The original EdiException is passed in, so its message stays available to callers.
			throw new ClientException(ex);
		}
		// Reached only when a case set name, so name is always assigned here.
		return name;
	}
	//<-- end method def xZ


	//<-- begin method def WSC
	public virtual void WSC(int value){try{component.dkh().n(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSC


	//<-- begin method def WSC
	public virtual void WSC(string value){
		// Accepts a store-type name in any letter case and stores its number through WSC(int).
		// Example: "pfxfile" becomes 2, and "auto" becomes 99.
		try{
		// Null is rejected before ToUpper is called, so it produces an EdiException, wrapped as
		// ClientException, instead of a NullReferenceException.
		if (value==null) throw new EdiException("The Enum string value can't be null.");
		// Upper-casing the input is what makes the match case-insensitive. Every case label must
		// therefore be written in upper case, or it can never match.
		switch(value.ToUpper()){
				case "USER" : WSC(0);break;
				case "MACHINE" : WSC(1);break;
				case "PFXFILE" : WSC(2);break;
				case "PFXBLOB" : WSC(3);break;
				case "JKSFILE" : WSC(4);break;
				case "JKSBLOB" : WSC(5);break;
				case "PEMKEY_FILE" : WSC(6);break;
				case "PEMKEY_BLOB" : WSC(7);break;
				case "PUBLIC_KEY_FILE" : WSC(8);break;
				case "PUBLIC_KEY_BLOB" : WSC(9);break;
				case "SSHPUBLIC_KEY_BLOB" : WSC(10);break;
				case "P7BFILE" : WSC(11);break;
				case "P7BBLOB" : WSC(12);break;
				case "SSHPUBLIC_KEY_FILE" : WSC(13);break;
				case "PPKFILE" : WSC(14);break;
				case "PPKBLOB" : WSC(15);break;
				case "XMLFILE" : WSC(16);break;
				case "XMLBLOB" : WSC(17);break;
				case "JWKFILE" : WSC(18);break;
				case "JWKBLOB" : WSC(19);break;
				case "SECURITY_KEY" : WSC(20);break;
				case "BCFKSFILE" : WSC(21);break;
				case "BCFKSBLOB" : WSC(22);break;
				case "PKCS11" : WSC(23);break;
				// AUTO maps to 99, not 24. This keeps the pairing with the reverse table in xZ.
				case "AUTO" : WSC(99);break;
			// An unknown name is reported with the text as given, before upper-casing.
			default : throw new EdiException("The Enum string value '"+value+"' is invalid.");
		}
		}catch(EdiException ex){
			// Errors from the nested WSC(int) call also pass through this handler when they are
			// EdiException.
			throw new ClientException(ex);
		}
	}
	//<-- end method def WSC


	//<-- begin method def Gp
	public virtual string Gp(){string result = component.dkh().dWh();return result;}
	//<-- end method def Gp


	//<-- begin method def X
	public virtual void X(string value){try{component.dkh().U(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def X


	//<-- begin method def Gx
	public virtual string Gx(){string result = component.dkh().dda();return result;}
	//<-- end method def Gx


	//<-- begin method def GG
	public virtual string GG(){string result = component.dkh().dWo();return result;}
	//<-- end method def GG


	//<-- begin method def Gr
	public virtual string Gr(){string result = component.dkh().dWp();return result;}
	//<-- end method def Gr


	//<-- begin method def GM
	public virtual string GM(){string result = component.dkh().dWv();return result;}
	//<-- end method def GM


	//<-- begin method def GD
	public virtual string GD(){string result = component.dkh().dWz();return result;}
	//<-- end method def GD


	//<-- begin method def U
	public virtual void U(string value){try{component.dkh().b(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def U


	//<-- begin method def GV
	public virtual int GV(){int result = component.dkh().dim();return result;}
	//<-- end method def GV


	//<-- begin method def K
	public virtual void K(int value){try{component.dkh().nV(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def K


	//<-- begin method def GY
	public virtual string GY(){string result = component.dkh().did();return result;}
	//<-- end method def GY


	//<-- begin method def GO
	public virtual int GO(){int result = component.n();return result;}
	//<-- end method def GO


	//<-- begin method def t
	public virtual void t(int value){try{((ITimeoutSettings)component).P(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def t


	//<-- begin method def O
	public virtual bool O(object connectionId){bool result = ((AuditLogTarget)component.Sj()[connectionId]).f();return result;}
	//<-- end method def O


	//<-- begin method def D
	public virtual void D(object connectionId, bool value){try{((AuditLogTarget)component.Sj()[connectionId]).b(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def D


	//<-- begin method def w
	public virtual bool w(object connectionId){bool result = ((AuditLogTarget)component.Sj()[connectionId]).po();return result;}
	//<-- end method def w


	//<-- begin method def U
	public virtual void U(object connectionId, bool value){try{((AuditLogTarget)component.Sj()[connectionId]).dWd(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def U


	//<-- begin method def P
	public virtual string P(object connectionId){string result = ((AuditLogTarget)component.Sj()[connectionId]).ddg();return result;}
	//<-- end method def P


	//<-- begin method def y
	public virtual string y(object connectionId){string result = ((AuditLogTarget)component.Sj()[connectionId]).t();return result;}
	//<-- end method def y


	//<-- begin method def w
	public virtual void w(object connectionId, string value){try{((AuditLogTarget)component.Sj()[connectionId]).V(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def w


	//<-- begin method def f
	public virtual System.IO.Stream f(object connectionId){System.IO.Stream result = (System.IO.Stream)((AuditLogTarget)component.Sj()[connectionId]).G();return result;}
	//<-- end method def f


	//<-- begin method def K
	public virtual void K(object connectionId, System.IO.Stream value){try{((AuditLogTarget)component.Sj()[connectionId]).D((NativeStream)value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def K


	//<-- begin method def j
	public virtual int j(object connectionId){int result = ((AuditLogTarget)component.Sj()[connectionId]).H();return result;}
	//<-- end method def j


	//<-- begin method def s
	public virtual void s(object connectionId, int value){try{((AuditLogTarget)component.Sj()[connectionId]).t(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def s


	//<-- begin method def b
	public virtual string b(object connectionId){string result = ((AuditLogTarget)component.Sj()[connectionId]).ddk();return result;}
	//<-- end method def b


	//<-- begin method def nV
	public virtual int nV(object connectionId){int result = ((AuditLogTarget)component.Sj()[connectionId]).Z();return result;}
	//<-- end method def nV


	//<-- begin method def H
	public virtual void H(object connectionId, int value){try{((AuditLogTarget)component.Sj()[connectionId]).n(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def H


	//<-- begin method def nn
	public virtual bool nn(object connectionId){bool result = ((AuditLogTarget)component.Sj()[connectionId]).pv();return result;}
	//<-- end method def nn


	//<-- begin method def nd
	public virtual byte[] nd(object connectionId){byte[] result = ((AuditLogTarget)component.Sj()[connectionId]).xD();return result;}
	//<-- end method def nd


	//<-- begin method def Fh
	public virtual void Fh(object connectionId, byte[] value){try{((AuditLogTarget)component.Sj()[connectionId]).Z(value!=null?(byte[])value.Clone():null);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Fh


	//<-- begin method def f
	public virtual void f(object connectionId, byte[] data, int offset, int length){try{((AuditLogTarget)component.Sj()[connectionId]).Z(ByteConverter.BQ(data,offset,length));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def f
	
	
	//<-- begin method def Fh
	public virtual void Fh(object connectionId, string value){try{((AuditLogTarget)component.Sj()[connectionId]).Z(ByteConverter.sQ(value));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Fh


	//<-- begin method def ni
	public virtual string ni(object connectionId){string result = ((AuditLogTarget)component.Sj()[connectionId]).xO();return result;}
	//<-- end method def ni


	//<-- begin method def M
	public virtual void M(object connectionId, string value){try{((AuditLogTarget)component.Sj()[connectionId]).pU(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def M


	//<-- begin method def nl
	public virtual int nl(object connectionId){int result = ((AuditLogTarget)component.Sj()[connectionId]).xV();return result;}
	//<-- end method def nl


	//<-- begin method def b
	public virtual void b(object connectionId, int value){try{((AuditLogTarget)component.Sj()[connectionId]).pD(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def b


	//<-- begin method def nH
	public virtual string nH(object connectionId){string result = ((AuditLogTarget)component.Sj()[connectionId]).xM();return result;}
	//<-- end method def nH


	//<-- begin method def V
	public virtual void V(object connectionId, string value){try{((AuditLogTarget)component.Sj()[connectionId]).L(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def V


	//<-- begin method def nX
	public virtual string nX(object connectionId){string result = ((AuditLogTarget)component.Sj()[connectionId]).pF();return result;}
	//<-- end method def nX


	//<-- begin method def nU
	public virtual int nU(object connectionId){int result = ((AuditLogTarget)component.Sj()[connectionId]).Un();return result;}
	//<-- end method def nU


	//<-- begin method def nK
	public virtual string nK(object connectionId){string result = ((AuditLogTarget)component.Sj()[connectionId]).GD();return result;}
	//<-- end method def nK


	//<-- begin method def t
	public virtual void t(object connectionId, string value){try{((AuditLogTarget)component.Sj()[connectionId]).py(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def t


	//<-- begin method def nt
	public virtual bool nt(object connectionId){bool result = ((AuditLogTarget)component.Sj()[connectionId]).Gr();return result;}
	//<-- end method def nt


	//<-- begin method def q
	public virtual void q(object connectionId, bool value){try{((AuditLogTarget)component.Sj()[connectionId]).pt(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def q


	//<-- begin method def nO
	public virtual string nO(object connectionId){string result = ((AuditLogTarget)component.Sj()[connectionId]).GY();return result;}
	//<-- end method def nO


	//<-- begin method def y
	public virtual void y(object connectionId, string value){try{((AuditLogTarget)component.Sj()[connectionId]).pn(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def y


	//<-- begin method def nQ
	public virtual int nQ(object connectionId){int result = ((AuditLogTarget)component.Sj()[connectionId]).pd();return result;}
	//<-- end method def nQ


	//<-- begin method def I
	public virtual void I(object connectionId, int value){try{((AuditLogTarget)component.Sj()[connectionId]).ddE(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def I


	//<-- begin method def nE
	public virtual System.IO.Stream nE(object connectionId){System.IO.Stream result = (System.IO.Stream)((AuditLogTarget)component.Sj()[connectionId]).r();return result;}
	//<-- end method def nE


	//<-- begin method def n
	public virtual void n(object connectionId, System.IO.Stream value){try{((AuditLogTarget)component.Sj()[connectionId]).dgx((NativeStream)value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def n


	//<-- begin method def nm
	public virtual int nm(object connectionId){int result = ((AuditLogTarget)component.Sj()[connectionId]).Gf();return result;}
	//<-- end method def nm


	//<-- begin method def nS
	public virtual string nS(object connectionId){string result = ((AuditLogTarget)component.Sj()[connectionId]).GJ();return result;}
	//<-- end method def nS


	//<-- begin method def X
	public virtual void X(object connectionId, string value){try{((AuditLogTarget)component.Sj()[connectionId]).pL(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def X


	//<-- begin method def nw
	public virtual int nw(object connectionId){int result = ((AuditLogTarget)component.Sj()[connectionId]).GE();return result;}
	//<-- end method def nw


	//<-- begin method def e
	public virtual void e(object connectionId, int value){try{((AuditLogTarget)component.Sj()[connectionId]).pZ(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def e


	//<-- begin method def nP
	public virtual int nP(object connectionId){int result = ((AuditLogTarget)component.Sj()[connectionId]).GS();return result;}
	//<-- end method def nP


	//<-- begin method def L
	public virtual void L(object connectionId, int value){try{((AuditLogTarget)component.Sj()[connectionId]).UD(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def L


	//<-- begin method def Gi
	public virtual int Gi(){int result = component.c();return result;}
	//<-- end method def Gi


	//<-- begin method def nR
	public virtual void nR(int value){try{component.dhW(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def nR


	//<-- begin method def Gf
	public virtual bool Gf(){bool result = component.I();return result;}
	//<-- end method def Gf


	//<-- begin method def ny
	public virtual void ny(bool value){try{component.dhm(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def ny


	//<-- begin method def GJ
	public virtual string GJ(){string result = component.pY();return result;}
	//<-- end method def GJ


	//<-- begin method def nC
	public virtual void nC(string value){try{component.ddv(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def nC


	//<-- begin method def GE
	public virtual int GE(){int result = component.pa();return result;}
	//<-- end method def GE


	//<-- begin method def nf
	public virtual void nf(int value){try{component.ddz(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def nf


	//<-- begin method def GS
	public virtual string GS(){string result = component.dkl();return result;}
	//<-- end method def GS


	//<-- begin method def nj
	public virtual void nj(string value){try{component.X(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def nj


	//<-- begin method def GW
	public virtual string GW(){string result = component.dkR();return result;}
	//<-- end method def GW


	//<-- begin method def na
	public virtual void na(string value){try{component.t(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def na


	//<-- begin method def Gl
	public virtual string Gl(){string result = component.dkT();return result;}
	//<-- end method def Gl


	//<-- begin method def nb
	public virtual void nb(string value){try{component.M(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def nb


	//<-- begin method def GB
	public virtual bool GB(){bool result = component.pC();return result;}
	//<-- end method def GB


	//<-- begin method def ng
	public virtual void ng(bool value){try{component.dda(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def ng


	//<-- begin method def Gt
	public virtual void Gt(){try{component.sQ(new KeyMaterial());}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Gt


	//<-- begin method def WSJ
	public virtual void WSJ(string encoded){try{component.sQ(new KeyMaterial(encoded));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSJ
	
	
	//<-- begin method def WSJ
	public virtual void WSJ(byte[] encoded){try{component.sQ(new KeyMaterial(encoded!=null?(byte[])encoded.Clone():null));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSJ


	//<-- begin method def Su
	public virtual void Su(int storeType, string store, string storePassword, string subject){try{component.sQ(new KeyMaterial(storeType,store,storePassword,subject));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Su


	//<-- begin method def kF
	public virtual void kF(int storeType, string store, string storePassword, string subject, string settings){try{component.sQ(new KeyMaterial(storeType,store,storePassword,subject,settings));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def kF
	
	
	//<-- begin method def Su
	public virtual void Su(int storeType, string store, string storePassword, byte[] subject){try{component.sQ(new KeyMaterial(storeType,store,storePassword,subject!=null?(byte[])subject.Clone():null));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Su
	
	
	//<-- begin method def Su
	public virtual void Su(int storeType, byte[] store, string storePassword, string subject){try{component.sQ(new KeyMaterial(storeType,store!=null?(byte[])store.Clone():null,storePassword,subject));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Su
	
	
	//<-- begin method def kF
	public virtual void kF(int storeType, byte[] store, string storePassword, string subject, string settings){try{component.sQ(new KeyMaterial(storeType,store!=null?(byte[])store.Clone():null,storePassword,subject,settings));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def kF
	
	
	//<-- begin method def Su
	public virtual void Su(int storeType, byte[] store, string storePassword, byte[] subject){try{component.sQ(new KeyMaterial(storeType,store!=null?(byte[])store.Clone():null,storePassword,subject!=null?(byte[])subject.Clone():null));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Su


	//<-- begin method def GN
	public virtual bool GN(){try{return(component.UJ()==null);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def GN


	//<-- begin method def GH
	public virtual string GH(){string result = component.UJ().dWW();return result;}
	//<-- end method def GH


	//<-- begin method def GK
	public virtual byte[] GK(){byte[] result = component.UJ().ddu();return result;}
	//<-- end method def GK


	//<-- begin method def WSx
	public virtual void WSx(byte[] value){try{component.UJ().K(value!=null?(byte[])value.Clone():null);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSx


	//<-- begin method def q
	public virtual void q(byte[] data, int offset, int length){try{component.UJ().K(ByteConverter.BQ(data,offset,length));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def q
	
	
	//<-- begin method def WSx
	public virtual void WSx(string value){try{component.UJ().K(ByteConverter.sQ(value));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSx


	//<-- begin method def Ga
	public virtual string Ga(){string result = component.UJ().dWi();return result;}
	//<-- end method def Ga


	//<-- begin method def GQ
	public virtual string GQ(){string result = component.UJ().dWm();return result;}
	//<-- end method def GQ


	//<-- begin method def nz
	public virtual void nz(string value){try{component.UJ().y(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def nz


	//<-- begin method def GC
	public virtual string GC(){string result = component.UJ().dih();return result;}
	//<-- end method def GC


	//<-- begin method def Gu
	public virtual string Gu(){string result = component.UJ().dik();return result;}
	//<-- end method def Gu


	//<-- begin method def GZ
	public virtual string GZ(){string result = component.UJ().diR();return result;}
	//<-- end method def GZ


	//<-- begin method def rp
	public virtual string rp(){string result = component.UJ().dWR();return result;}
	//<-- end method def rp


	//<-- begin method def rx
	public virtual string rx(){string result = component.UJ().dWB();return result;}
	//<-- end method def rx


	//<-- begin method def rG
	public virtual bool rG(){bool result = component.UJ().dWS();return result;}
	//<-- end method def rG


	//<-- begin method def rr
	public virtual string rr(){string result = component.UJ().dWl();return result;}
	//<-- end method def rr


	//<-- begin method def rM
	public virtual string rM(){string result = component.UJ().dWN();return result;}
	//<-- end method def rM


	//<-- begin method def rD
	public virtual string rD(){string result = component.UJ().dWx();return result;}
	//<-- end method def rD


	//<-- begin method def dV
	public virtual void dV(string value){try{component.UJ().j(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def dV


	//<-- begin method def rV
	public virtual int rV(){int result = component.UJ().dWY();return result;}
	//<-- end method def rV


	//<-- begin method def rY
	public virtual string rY(){string result = component.UJ().dWa();return result;}
	//<-- end method def rY


	//<-- begin method def rO
	public virtual string rO(){string result = component.UJ().dWF();return result;}
	//<-- end method def rO


	//<-- begin method def ri
	public virtual byte[] ri(){byte[] result = component.UJ().ddS();return result;}
	//<-- end method def ri


	//<-- begin method def WSY
	public virtual void WSY(byte[] value){try{component.UJ().H(value!=null?(byte[])value.Clone():null);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSY


	//<-- begin method def M
	public virtual void M(byte[] data, int offset, int length){try{component.UJ().H(ByteConverter.BQ(data,offset,length));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def M
	
	
	//<-- begin method def WSY
	public virtual void WSY(string value){try{component.UJ().H(ByteConverter.sQ(value));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSY


	//<-- begin method def rf
	public virtual string rf(){string result = component.UJ().ddB();return result;}
	//<-- end method def rf


	//<-- begin method def dn
	public virtual void dn(string value){try{component.UJ().X(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def dn


	//<-- begin method def rJ
	public virtual int rJ(){int result = component.UJ().ddN();return result;}
	//<-- end method def rJ


	//<-- begin method def rE
	public virtual string rE(){
		// Same mapping as xZ, but for the UJ entry. Both copies and both string parsers must be
		// changed together. Example: rJ() returning 99 gives "AUTO".
		int storeType;
		string name;
		try{
			// rJ can throw a raw exception from the component before the switch runs. Only an
			// EdiException raised here or in the switch gets wrapped.
			storeType = rJ();
			switch(storeType){
				case 0 : name = "USER";break;
				case 1 : name = "MACHINE";break;
				case 2 : name = "PFXFILE";break;
				case 3 : name = "PFXBLOB";break;
				case 4 : name = "JKSFILE";break;
				case 5 : name = "JKSBLOB";break;
				case 6 : name = "PEMKEY_FILE";break;
				case 7 : name = "PEMKEY_BLOB";break;
				case 8 : name = "PUBLIC_KEY_FILE";break;
				case 9 : name = "PUBLIC_KEY_BLOB";break;
				case 10 : name = "SSHPUBLIC_KEY_BLOB";break;
				case 11 : name = "P7BFILE";break;
				case 12 : name = "P7BBLOB";break;
				case 13 : name = "SSHPUBLIC_KEY_FILE";break;
				case 14 : name = "PPKFILE";break;
				case 15 : name = "PPKBLOB";break;
				case 16 : name = "XMLFILE";break;
				case 17 : name = "XMLBLOB";break;
				case 18 : name = "JWKFILE";break;
				case 19 : name = "JWKBLOB";break;
				case 20 : name = "SECURITY_KEY";break;
				case 21 : name = "BCFKSFILE";break;
				case 22 : name = "BCFKSBLOB";break;
				case 23 : name = "PKCS11";break;
				// 99 is the only value accepted above 23.
				case 99 : name = "AUTO";break;
				// Thrown inside the try block so that callers receive it as ClientException.
				default : throw new EdiException("The Enum value '"+storeType+"' is invalid.");
			}
		}catch(EdiException ex){
			// The original EdiException is kept as the inner cause.
			throw new ClientException(ex);
		}
		// Reached only when a case set name.
		return name;
	}
	//<-- end method def rE


	//<-- begin method def WSa
	public virtual void WSa(int value){try{component.UJ().n(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def WSa


	//<-- begin method def WSa
	public virtual void WSa(string value){
		// Reverse of rE for the UJ entry. The input is matched without regard to case, so "PkCs11"
		// stores 23.
		try{
		// Checked before ToUpper, so a null input never reaches ToUpper.
		if (value==null) throw new EdiException("The Enum string value can't be null.");
		// All case labels must stay in upper case for the match to work.
		switch(value.ToUpper()){
				case "USER" : WSa(0);break;
				case "MACHINE" : WSa(1);break;
				case "PFXFILE" : WSa(2);break;
				case "PFXBLOB" : WSa(3);break;
				case "JKSFILE" : WSa(4);break;
				case "JKSBLOB" : WSa(5);break;
				case "PEMKEY_FILE" : WSa(6);break;
				case "PEMKEY_BLOB" : WSa(7);break;
				case "PUBLIC_KEY_FILE" : WSa(8);break;
				case "PUBLIC_KEY_BLOB" : WSa(9);break;
				case "SSHPUBLIC_KEY_BLOB" : WSa(10);break;
				case "P7BFILE" : WSa(11);break;
				case "P7BBLOB" : WSa(12);break;
				case "SSHPUBLIC_KEY_FILE" : WSa(13);break;
				case "PPKFILE" : WSa(14);break;
				case "PPKBLOB" : WSa(15);break;
				case "XMLFILE" : WSa(16);break;
				case "XMLBLOB" : WSa(17);break;
				case "JWKFILE" : WSa(18);break;
				case "JWKBLOB" : WSa(19);break;
				case "SECURITY_KEY" : WSa(20);break;
				case "BCFKSFILE" : WSa(21);break;
				case "BCFKSBLOB" : WSa(22);break;
				case "PKCS11" : WSa(23);break;
				// AUTO stores 99, matching rE.
				case "AUTO" : WSa(99);break;
			default : throw new EdiException("The Enum string value '"+value+"' is invalid.");
		}
		}catch(EdiException ex){
			// The nested WSa(int) call also reports EdiException through this handler.
			throw new ClientException(ex);
		}
	}
	//<-- end method def WSa


	//<-- begin method def rS
	public virtual string rS(){string result = component.UJ().dWh();return result;}
	//<-- end method def rS


	//<-- begin method def dH
	public virtual void dH(string value){try{component.UJ().U(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def dH


	//<-- begin method def rW
	public virtual string rW(){string result = component.UJ().dda();return result;}
	//<-- end method def rW


	//<-- begin method def rl
	public virtual string rl(){string result = component.UJ().dWo();return result;}
	//<-- end method def rl


	//<-- begin method def rB
	public virtual string rB(){string result = component.UJ().dWp();return result;}
	//<-- end method def rB


	//<-- begin method def rt
	public virtual string rt(){string result = component.UJ().dWv();return result;}
	//<-- end method def rt


	//<-- begin method def rN
	public virtual string rN(){string result = component.UJ().dWz();return result;}
	//<-- end method def rN


	//<-- begin method def dX
	public virtual void dX(string value){try{component.UJ().b(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def dX


	//<-- begin method def rH
	public virtual int rH(){int result = component.UJ().dim();return result;}
	//<-- end method def rH


	//<-- begin method def dU
	public virtual void dU(int value){try{component.UJ().nV(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def dU


	//<-- begin method def rK
	public virtual string rK(){string result = component.UJ().did();return result;}
	//<-- end method def rK


	//<-- begin method def dK
	public virtual string dK(int index){string result = ((KeyMaterial)component.dkB()[index]).dWW();return result;}
	//<-- end method def dK


	//<-- begin method def dt
	public virtual byte[] dt(int index){byte[] result = ((KeyMaterial)component.dkB()[index]).ddu();return result;}
	//<-- end method def dt


	//<-- begin method def dO
	public virtual string dO(int index){try{return TextCodec2.n(((KeyMaterial)component.dkB()[index]).ddu(),component.ov());}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def dO


	//<-- begin method def Fk
	public virtual void Fk(int index, byte[] value){try{((KeyMaterial)component.dkB()[index]).K(value!=null?(byte[])value.Clone():null);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Fk


	//<-- begin method def b
	public virtual void b(int index, byte[] data, int offset, int length){try{((KeyMaterial)component.dkB()[index]).K(ByteConverter.BQ(data,offset,length));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def b
	
	
	//<-- begin method def Fk
	public virtual void Fk(int index, string value){try{((KeyMaterial)component.dkB()[index]).K(ByteConverter.sQ(value));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Fk


	//<-- begin method def dw
	public virtual string dw(int index){string result = ((KeyMaterial)component.dkB()[index]).dWi();return result;}
	//<-- end method def dw


	//<-- begin method def dP
	public virtual string dP(int index){string result = ((KeyMaterial)component.dkB()[index]).dWm();return result;}
	//<-- end method def dP


	//<-- begin method def Z
	public virtual void Z(int index, string value){try{((KeyMaterial)component.dkB()[index]).y(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Z


	//<-- begin method def dy
	public virtual string dy(int index){string result = ((KeyMaterial)component.dkB()[index]).dih();return result;}
	//<-- end method def dy


	//<-- begin method def df
	public virtual string df(int index){string result = ((KeyMaterial)component.dkB()[index]).dik();return result;}
	//<-- end method def df


	//<-- begin method def dj
	public virtual string dj(int index){string result = ((KeyMaterial)component.dkB()[index]).diR();return result;}
	//<-- end method def dj


	//<-- begin method def db
	public virtual string db(int index){string result = ((KeyMaterial)component.dkB()[index]).dWR();return result;}
	//<-- end method def db


	//<-- begin method def iV
	public virtual string iV(int index){string result = ((KeyMaterial)component.dkB()[index]).dWB();return result;}
	//<-- end method def iV


	//<-- begin method def in
	public virtual bool @in(int index){bool result = ((KeyMaterial)component.dkB()[index]).dWS();return result;}
	//<-- end method def in


	//<-- begin method def iH
	public virtual string iH(int index){string result = ((KeyMaterial)component.dkB()[index]).dWl();return result;}
	//<-- end method def iH


	//<-- begin method def iX
	public virtual string iX(int index){string result = ((KeyMaterial)component.dkB()[index]).dWN();return result;}
	//<-- end method def iX


	//<-- begin method def iU
	public virtual string iU(int index){string result = ((KeyMaterial)component.dkB()[index]).dWx();return result;}
	//<-- end method def iU


	//<-- begin method def pD
	public virtual void pD(int index, string value){try{((KeyMaterial)component.dkB()[index]).j(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def pD


	//<-- begin method def iK
	public virtual int iK(int index){int result = ((KeyMaterial)component.dkB()[index]).dWY();return result;}
	//<-- end method def iK


	//<-- begin method def it
	public virtual string it(int index){string result = ((KeyMaterial)component.dkB()[index]).dWa();return result;}
	//<-- end method def it


	//<-- begin method def iO
	public virtual string iO(int index){string result = ((KeyMaterial)component.dkB()[index]).dWF();return result;}
	//<-- end method def iO


	//<-- begin method def iw
	public virtual byte[] iw(int index){byte[] result = ((KeyMaterial)component.dkB()[index]).ddS();return result;}
	//<-- end method def iw


	//<-- begin method def iP
	public virtual string iP(int index){try{return TextCodec2.n(((KeyMaterial)component.dkB()[index]).ddS(),component.ov());}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def iP


	//<-- begin method def FR
	public virtual void FR(int index, byte[] value){try{((KeyMaterial)component.dkB()[index]).H(value!=null?(byte[])value.Clone():null);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def FR


	//<-- begin method def K
	public virtual void K(int index, byte[] data, int offset, int length){try{((KeyMaterial)component.dkB()[index]).H(ByteConverter.BQ(data,offset,length));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def K
	
	
	//<-- begin method def FR
	public virtual void FR(int index, string value){try{((KeyMaterial)component.dkB()[index]).H(ByteConverter.sQ(value));}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def FR


	//<-- begin method def iy
	public virtual string iy(int index){string result = ((KeyMaterial)component.dkB()[index]).ddB();return result;}
	//<-- end method def iy


	//<-- begin method def pp
	public virtual void pp(int index, string value){try{((KeyMaterial)component.dkB()[index]).X(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def pp


	//<-- begin method def if
	public virtual int @if(int index){int result = ((KeyMaterial)component.dkB()[index]).ddN();return result;}
	//<-- end method def if


	//<-- begin method def pU
	public virtual void pU(int index, int value){try{((KeyMaterial)component.dkB()[index]).n(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def pU


	//<-- begin method def ij
	public virtual string ij(int index){string result = ((KeyMaterial)component.dkB()[index]).dWh();return result;}
	//<-- end method def ij


	//<-- begin method def pJ
	public virtual void pJ(int index, string value){try{((KeyMaterial)component.dkB()[index]).U(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def pJ


	//<-- begin method def ib
	public virtual string ib(int index){string result = ((KeyMaterial)component.dkB()[index]).dda();return result;}
	//<-- end method def ib


	//<-- begin method def lV
	public virtual string lV(int index){string result = ((KeyMaterial)component.dkB()[index]).dWo();return result;}
	//<-- end method def lV


	//<-- begin method def ln
	public virtual string ln(int index){string result = ((KeyMaterial)component.dkB()[index]).dWp();return result;}
	//<-- end method def ln


	//<-- begin method def lH
	public virtual string lH(int index){string result = ((KeyMaterial)component.dkB()[index]).dWv();return result;}
	//<-- end method def lH


	//<-- begin method def lX
	public virtual string lX(int index){string result = ((KeyMaterial)component.dkB()[index]).dWz();return result;}
	//<-- end method def lX


	//<-- begin method def pw
	public virtual void pw(int index, string value){try{((KeyMaterial)component.dkB()[index]).b(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def pw


	//<-- begin method def lU
	public virtual int lU(int index){int result = ((KeyMaterial)component.dkB()[index]).dim();return result;}
	//<-- end method def lU


	//<-- begin method def pK
	public virtual void pK(int index, int value){try{((KeyMaterial)component.dkB()[index]).nV(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def pK


	//<-- begin method def lK
	public virtual string lK(int index){string result = ((KeyMaterial)component.dkB()[index]).did();return result;}
	//<-- end method def lK


	//<-- begin method def ra
	public virtual bool ra(){bool result = component.dkS();return result;}
	//<-- end method def ra


	//<-- begin method def lt
	public virtual void lt(bool value){try{component.O(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def lt


	//<-- begin method def lO
	public virtual void lO(string value){try{component.U(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def lO


	//<-- begin method def lw
	public virtual string lw(string value){try{return component.ddB(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def lw


	//<-- begin method def lP
	public virtual void lP(string value){try{((ServerBase)component).M(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def lP


	//<-- begin method def rQ
	public virtual void rQ(){try{component.ph();}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def rQ


	//<-- begin method def V
	public virtual void V(string arg1, string arg2, string arg3, int arg4){try{component.X(arg1,arg2,arg3,arg4);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def V


	//<-- begin method def rC
	public virtual void rC(){try{component.dkp();}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def rC


	//<-- begin method def ly
	public virtual void ly(string value){try{component.s(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def ly


	//<-- begin method def lf
	public virtual void lf(string value){try{component.Z(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def lf


	//<-- begin method def ru
	public virtual void ru(){try{component.pR();}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def ru


	//<-- begin method def n
	public virtual void n(string arg1, string arg2, string arg3, string arg4, string arg5, string arg6, int arg7, string arg8, string arg9, string arg10){try{component.q(arg1,arg2,arg3,arg4,arg5,arg6,arg7,arg8,arg9,arg10);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def n


	//<-- begin method def y
	public virtual void y(string arg1, string arg2, string arg3, string arg4){try{component.t(arg1,arg2,arg3,arg4);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def y


	//<-- begin method def rZ
	public virtual void rZ(){try{component.j();}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def rZ


	//<-- begin method def Mp
	public virtual void Mp(){try{component.X();}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Mp


	//<-- begin method def Mx
	public virtual void Mx(){try{component.L();}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def Mx


	//<-- begin method def MG
	public virtual bool MG(){try{return component.dkk();}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def MG


	//<-- begin method def lj
	public virtual bool lj(string value){try{return component.L(value);}catch(EdiException ex){throw new ClientException(ex);}}
	//<-- end method def lj


	//<-- begin method def h
	public virtual void h(string arg1, string arg2, string arg3, int arg4, int[] arg5, bool[] arg6, int[] arg7, string[] arg8){
		// The listener is optional. Checking it on every call means a wrapper built without one
		// simply ignores this event.
		bool noSink = eventSink==null;
		// Arguments are passed to the listener unchanged, including arrays, so anything the
		// listener writes into them is what the component sees afterward.
		if (!noSink)
			eventSink.e(arg1,arg2,arg3,arg4,arg5,arg6,arg7,arg8);
	}
	//<-- end method def h


	//<-- begin method def B
	public virtual void B(string arg1, string arg2, string arg3, string arg4, string arg5, bool[] arg6, string[] arg7, bool[] arg8, int[] arg9, string[] arg10){
		// Events are dropped when no listener was given.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.C(arg1,arg2,arg3,arg4,arg5,arg6,arg7,arg8,arg9,arg10);
	}
	//<-- end method def B


	//<-- begin method def lo
	public virtual void lo(string arg1, string arg2, int arg3){
		// Events are dropped when no listener was given.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.f(arg1,arg2,arg3);
	}
	//<-- end method def lo


	//<-- begin method def lx
	public virtual void lx(string arg1, int arg2, string arg3){
		// Events are dropped when no listener was given.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.b(arg1,arg2,arg3);
	}
	//<-- end method def lx


	//<-- begin method def lY
	public virtual void lY(string arg1, int arg2, bool[] arg3){
		// The bool[] argument is passed by reference, so values the listener sets in it reach the
		// component.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.p(arg1,arg2,arg3);
	}
	//<-- end method def lY


	//<-- begin method def la
	public virtual void la(string arg1, int arg2, string arg3){
		// Events are dropped when no listener was given.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.i(arg1,arg2,arg3);
	}
	//<-- end method def la


	//<-- begin method def k
	public virtual void k(string arg1, string arg2, string arg3, string arg4, string arg5, string arg6, int arg7, string arg8, string[] arg9, string arg10, int arg11){
		// Events are dropped when no listener was given.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.A(arg1,arg2,arg3,arg4,arg5,arg6,arg7,arg8,arg9,arg10,arg11);
	}
	//<-- end method def k


	//<-- begin method def W
	public virtual void W(string arg1, int arg2, string arg3, string arg4, string arg5, string arg6, string arg7, int arg8, string arg9, long arg10, string arg11, bool[] arg12){
		// The trailing bool[] argument is the same array the component passed in, so the listener
		// can write results back into it.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.k(arg1,arg2,arg3,arg4,arg5,arg6,arg7,arg8,arg9,arg10,arg11,arg12);
	}
	//<-- end method def W


	//<-- begin method def lF
	public virtual void lF(string arg1, int arg2, string arg3){
		// Events are dropped when no listener was given.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.K(arg1,arg2,arg3);
	}
	//<-- end method def lF


	//<-- begin method def ka
	public virtual void ka(string arg1, int arg2, string arg3, string arg4){
		// This ka overload, taking four arguments, is an event forwarder. The five-argument ka
		// overloads set stored key material instead.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.A(arg1,arg2,arg3,arg4);
	}
	//<-- end method def ka


	//<-- begin method def iS
	public virtual void iS(string arg1, int arg2, byte[] arg3, int arg4, string arg5){
		// The byte[] argument is passed on without copying.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.C(arg1,arg2,arg3,arg4,arg5);
	}
	//<-- end method def iS


	//<-- begin method def dNB
	public virtual void dNB(string arg1){
		// Events are dropped when no listener was given.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.x(arg1);
	}
	//<-- end method def dNB


	//<-- begin method def d
	public virtual void d(string arg1, byte[] arg2, string arg3, string arg4, string arg5, bool[] arg6){
		// The bool[] argument is shared with the component, so listener writes are visible to it.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.C(arg1,arg2,arg3,arg4,arg5,arg6);
	}
	//<-- end method def d


	//<-- begin method def m
	public virtual void m(string arg1, string arg2, string arg3, int[] arg4, string[] arg5, string[] arg6, string[] arg7){
		// Events are dropped when no listener was given.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.k(arg1,arg2,arg3,arg4,arg5,arg6,arg7);
	}
	//<-- end method def m


	//<-- begin method def N
	public virtual void N(string arg1, string arg2){
		// Events are dropped when no listener was given.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.k(arg1,arg2);
	}
	//<-- end method def N


	//<-- begin method def x
	public virtual void x(string arg1, int arg2, string[] arg3, string arg4, string arg5, string arg6, string arg7){
		// Events are dropped when no listener was given.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.i(arg1,arg2,arg3,arg4,arg5,arg6,arg7);
	}
	//<-- end method def x


	//<-- begin method def h
	public virtual void h(string arg1, int arg2, string arg3, string arg4, string arg5, string arg6, string arg7, long arg8, byte[] arg9){
		// The byte[] argument is passed on without copying.
		bool noSink = eventSink==null;
		if (!noSink)
			eventSink.p(arg1,arg2,arg3,arg4,arg5,arg6,arg7,arg8,arg9);
	}
	//<-- end method def h
}
}

/*
 * Downloads a file with an OPEN request, using Snt for the HTTP exchange and SnI for error
 * wrapping. When pO.YF(WriteToFile) is false, HQ opens an appending SMA on that path through
 * SMp.O, and Snt's StreamHandler copies each received block into it. A FileStream object from
 * SnO.q is passed to request.X.kV. In those streamed cases the body also goes to Output, through
 * pO.FY when Encoding is BASE64 and pO.FM otherwise; otherwise a plain GET runs.
 */
using CASL;
using CKpl;
using CSQr;
using CUpd;
using CSPr;
using CSBC;
using CIHt;
using System;

namespace rxo220u {
    internal class SnM:fV {					   

		private SnO parameters=new SnO();
		private SMS outputStream;					

		public void HQ(cef context) {
			parameters.d(context, OperationNames.WebHdfsOperation.OPEN);
			parameters.q(new string[0],new string[0]);
			if(!pO.YF(parameters.nq())) {						
				((tB) context.kX("connection")).A(On.s, context.kc("operationName"));
			}
			Snt request;
			// Also true when an SMS is already held, so an output set on the instance is written
			// without opening a file.
			bool streamed=!pO.YF(parameters.nq()) || outputStream!=null;
			bool ownsStream=false;
			if(!streamed) {
				request=new Snt(context);
			} else {
				if(!pO.YF(parameters.nq())) {
					try{
						outputStream=SMp.O(parameters.nq(), true);
						ownsStream=true;
					} catch(Exception ex) {
						// Any failure opening the output is rethrown as an Af with code "300" via
						// SnI.O.
						throw SnI.O(ex);
					}
				}
				request=new Snt(context, outputStream);
			}			
			try {
				request.K("", parameters.n());	
				if(parameters.q()!=null) {       
					request.X.kV(parameters.q());
					streamed=true;
				}
				if(!streamed) {
					request.i("get");
				} else {
					byte[] data=request.R("get");						
					string output=pO.QN(parameters.b(), "BASE64") ? pO.FY(data) : pO.FM(data);
					context.aa("Output", output);
				}
				context.FL();
			} finally {
				// Only a stream opened here is closed. It is then cleared, so a later HQ on this
				// instance does not see a closed stream as outputStream.
				if(ownsStream) {
					outputStream.yI();
					outputStream=null;
				}
			}
		}

		public string yg() {
			string result="";
			return result;
		}
	}

	internal class Snt:SVW {							

		private bool writesToStream;
		private SMS outputStream;

		public Snt(){
		}

		public Snt(cef context):base(context){							
		}

		private bool reportsResult=false;

		public Snt(cef context, bool reportResult) {							
			this.dfj=context;
			this.reportsResult=reportResult;
			// Bs reads reportsResult, so it must run after that flag is set; called earlier it
			// would build a handler without JX(this).
			N=Bs();
		}

		public Snt(cef context, SMS output) {									
			this.dfj=context;
			this.writesToStream=true;
			this.outputStream=output;
			N=Bs();
		}

		/// <summary>
		/// Prepares X for url and passes "Bearer " plus the token attribute to dI when pO.YF(token)
		/// is false. It turns on X.kJ when AuthScheme matches Negotiate or Kerberos through pO.QN.
		/// </summary>
		public override void JZ(string url) {
			if(X==null) {
				X=new SVt();			
			}
			X.d(dfj.JQ());				
			X.lx(url);
			X.dF(true);			
			BL();
			if(!pO.YF(dfj.kc("token"))) {
				X.dI("Bearer "+dfj.kc("token"));
			}
			if(pO.QN(dfj.kc("AuthScheme"), "Negotiate") || pO.QN(dfj.kc("AuthScheme"), "Kerberos")) {									
				X.kJ(true);
			}
		}

		public override SVJ Bs() {
			SVJ handler;
			if(writesToStream) {
				handler=new StreamHandler(dfj, outputStream);
			} else {
				SVV responseHandler=new SVV(dfj, true);		
				if(reportsResult) {
					responseHandler.JX(this);
				}
				handler=responseHandler;						
			}
			return handler;
		}

		private sealed class StreamHandler:SVe {

			private SMS target;

			public StreamHandler(cef context, SMS output) : base(context) {
				this.d(false); 
				this.target=output;			
			}

			public void w(byte[] buffer, int offset, int count) {
				this.target.IM(buffer, offset, count);
			}
		}

		/// <summary>
		/// In stream mode each block goes to the SMS, and data is also added to dfn while dfn.x()
		/// is below f(). An exception is kept in dfm rather than thrown from the callback. The cast
		/// holds because Bs makes N a StreamHandler whenever writesToStream is set.
		/// </summary>
		public override void s(int code, long position, int length, byte[] data) {				
			if(writesToStream) {
				try {
					if(dfn.x() < this.f()) {
						dfn.n(data);	
					}
					((StreamHandler)N).w(data, 0, data.Length);
				} catch(Exception ex) {
					dfm=ex;
				}
			} else {
				base.s(code, position, length, data);
			}
		}
	}

	internal class SnI:Y {

	protected internal SnI() {
	this.messages=new clp<string, string>();
}
		 
		public static SnI H=new SnI();

		private clp<string, string> messages=null;												

		/// <summary>
		/// For category pJ.E, the messages entry replaces message unless pO.YF(mapped) is true;
		/// other categories return message as given. A null category throws at Equals.
		/// </summary>
		public string L(string category, string message) {

			string text=message;																
			if(category.Equals(pJ.E)) {
				string mapped=this.messages.m(message);															   
				if(!pO.YF(mapped)) {															
					text=mapped;
				}
			}

			string result=text;														

			return result;
		}

		public static Af O(Exception ex) {
			Af error=new Af("300", pO.Fh(ex));
			return error;
		}

	}
}

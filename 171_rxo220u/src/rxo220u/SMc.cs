/*
 * Creates a file in two steps: a PUT with op=CREATE and the Overwrite, BlockSize, Permission and
 * user.name values, then, if the reply has a location header, a PUT of the data to that location.
 * The data is the first chunk read from FilePath or from the SnO.m stream, or else Content
 * converted by pO.FE. Success reports whether the redirect was followed.
 */
using System.IO;				
using CUpd;
using CUpd.JSON;
using CKpl;
using CXy;
using CASL;
using CSPr;
using CSUt;
using CIHt;
using CSQr;

namespace rxo220u {

	internal class SMc:fV {						 

		private cIZ inputStream;
		private SnO parameters=new SnO();

		public SMc(){
		}

		public void HQ(cef context) {
			// With 64 this gives 64*1024*1024 = 67,108,864 bytes. The product is an int, so only
			// values up to 2047 stay in range.
			int chunkSize=pO.Qw(context.kc("ChunkSize"), 64)*1024*1024;
			parameters.d(context, OperationNames.WebHdfsOperation.CREATE);
			parameters.q(new string[]{"Overwrite", "BlockSize", "Permission", "user.name"}, new string[]{parameters.R(), parameters.x(), parameters.G(), parameters.nm()});
			if(!pO.YF(parameters.V())) {						
				((tB) context.kX("connection")).A(On.s, context.kc("operationName"));
			}
			Snt request=new Snt(context);
			request.K("", parameters.n());
			request.X.dA(false);
			try{
				request.i("put");
			} catch(Af ex) {
				// A 307 redirect is expected here, because the location header read next names the
				// upload target; any other failure is rethrown.
				if(request.dfl.C() != 307) {
					throw ex;
				}
			}
			cut headers=request.dfl.P();												   
			bool redirected=headers.ContainsKey("location");
			byte[] chunk=new byte[chunkSize];
			if(inputStream==null && parameters.V()!=null) {	
				try{
					inputStream=new ckB(parameters.V());
				} catch(FileNotFoundException) {
					throw new Af("", "File not found: "+parameters.V());
				}
			} else if(parameters.m()!=null) {				
				inputStream=parameters.m();
			}
			if(inputStream!=null) {
				try{
					int read=inputStream.R(chunk, 0, chunkSize);
					// A read shorter than chunkSize means the input ended inside the first chunk.
					// The buffer is rebuilt through Bk from only the bytes read, the stream is
					// closed and cleared, and no APPEND follows.
					if(read != chunkSize) {      
						Bk buffer=new Bk();
						buffer.S(chunk, 0, read < 0 ? 0 : read);
						chunk=buffer.w();
						inputStream.Jt();
						inputStream=null;
					}
				} catch(IOException ex) {
					cIZ failedStream=inputStream;
					inputStream=null;
					if(failedStream!=null) {
						try{
							failedStream.Jt();
						} catch(IOException) {
						}
					}
					throw new Af("", "Error reading input: "+ex.Message);
				}
			} else {								  
				chunk=pO.FE(parameters.O());			
			}
			if(redirected) {
				string location=(string) headers.U("location");
				request=new Snt(context);
				request.K("", location);
				request.dfl.w(chunk);
				request.i("put");				
			}
			// A full first chunk leaves the stream open, so Snl sends the remainder as APPEND
			// requests through context.ae.
			if(inputStream!=null) {
				cOA appendRequest=context.JZ();
				pO.KK(context.JQ(), appendRequest, false);
				context.ae((fV)new Snl(inputStream), appendRequest);
			}
			context.Jg().MN("*");					
			context.aa("Success", pO.Wk(redirected));
			context.FL();
		}

		public string yg() {
			string result="";
			return result;
		}
	}

}

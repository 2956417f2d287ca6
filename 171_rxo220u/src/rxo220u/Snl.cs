/*
 * Appends data to a file. The input is the fileinputstream context object, else the stream given
 * to the constructor, else a ckB on FilePath, else the SnO.m stream. With none of these, Content
 * converted by pO.FE is sent as one piece. Each chunk goes through PostChunk, and Success reports
 * only the last chunk's result.
 */
using System.IO;
using CUpd;
using CSUt;
using CSNR;
using CSPr;
using CSQr;
using CIHt;
using CKpl;
using CXy;
using CUpd.JSON;

namespace rxo220u {
	internal class Snl:fV {						

		private cIZ inputStream;

		public Snl() {
		}

		public Snl(cIZ stream) {
			this.inputStream=stream;							
		}

		public void HQ(cef context) {
			int chunkSize=pO.Qw(context.kc("ChunkSize"), 64)*1024*1024;				
			parameters.d(context, OperationNames.WebHdfsOperation.APPEND);
			parameters.q(new string[]{"user.name"}, new string[]{parameters.nm()});
			if(!pO.YF(parameters.V())) {						
				((tB) context.kX("connection")).A(On.s, context.kc("operationName"));
			}
			cIZ fileInputStream=(cIZ) context.kX("fileinputstream");				   
			if(fileInputStream!=null) {
				inputStream=fileInputStream;
			}
			if(inputStream==null && parameters.V()!=null) {					 
				try{
					inputStream=new ckB(parameters.V());
				} catch(FileNotFoundException) {
					throw new Af("", "File not found: "+parameters.V());
				}
			} else if(inputStream==null && parameters.m()!=null) {				
				inputStream=parameters.m();
			}
			bool success=false;
			if(inputStream!=null) {							
				try{
					// Every positive read is posted: reads of 64, 64 and 22 MiB send three
					// requests, the last cut to 22 MiB, and a following read of 0 closes the
					// stream. A new buffer each pass keeps a shortened one from being reused.
					while(true) {						
						byte[] chunk=new byte[chunkSize];
						int read=inputStream.R(chunk, 0, chunkSize);
						if(read>0) {
							if(read != chunkSize) {      
								Bk buffer=new Bk();
								buffer.S(chunk, 0, read);
								chunk=buffer.w();
							}
							success=PostChunk(context, parameters, chunk);
						} else {
							inputStream.Jt();
							break;
						}
					} 
				} catch(IOException ex) {
					throw new Af("", "Error reading input: "+ex.Message);
				}
			} else {								 
				byte[] content=pO.FE(parameters.O()); 				
				success=PostChunk(context, parameters, content);
			}
			context.Jg().MN("*");					
			context.aa("Success", pO.Wk(success));
			context.FL();
		}

		/// <summary>
		/// The first POST carries no data; a 307 is tolerated because the bytes go only to the
		/// location-header request. A reply without that header sends nothing and returns false.
		/// </summary>
		private bool PostChunk(cef context, SnO options, byte[] data) {			  
			Snt request=new Snt(context);
			request.K("", options.n());
			request.X.dA(false);									
			try{
				request.i("post");
			} catch(Af ex) {
				if(request.dfl.C() != 307) {
					throw ex;
				}
			}
			cut headers=request.dfl.P();												 
			bool redirected=headers.ContainsKey("location");
			if(redirected) {
				string location=(string) headers.U("location");   
				request=new Snt(context);
				request.K("", location);
				request.dfl.w(data);
				request.i("post");				
			}
			bool result=redirected;
			return result;
		}

		public string yg() {
			string result="";
			return result;
		}

		private SnO parameters=new SnO();

	}

}

/*
 * Represents one MIME body part through its content type, disposition, content ID, transfer
 * encoding, file name, boundary, charset, extra headers, and body bytes or file path. s(...)
 * parses header lists into these fields. ia rebuilds a header list from the fields whenever iy
 * finds its cached list empty. When constructed with a loader and loaded set to false, ik and iQ
 * fetch the body on first use through EnsureLoaded. Setting a file name or file path also infers
 * content type and transfer encoding from the extension table.
 */
namespace renreVex {
		using System;
		using System.Collections;
		using System.Data.Odbc;
		using System.Text;

		sealed class ADp:AQo
		{

				/// <summary>
				/// Header list returned by iy. It holds either the headers last given to s(...), in
				/// their given order, or the list rebuilt by ia.
				/// </summary>
				internal protected AQx ffb=new AQx();
				/// <summary>
				/// Headers other than the four content headers. ia appends them after those.
				/// </summary>
				internal protected AQx H=new AQx();
				/// <summary>
				/// N with d forms the Content-Type value, and O with Y forms the
				/// Content-Disposition value.
				/// </summary>
				internal protected string N="";

				internal protected string d="";

				/// <summary>
				/// Content-ID value.
				/// </summary>
				internal protected string h="";

				internal protected string O="";

				internal protected string Y="";

				/// <summary>
				/// Transfer encoding name. ffj holds its index into Encodings, or -1.
				/// </summary>
				internal protected string ffc="";

				/// <summary>
				/// File name parameter of the disposition.
				/// </summary>
				internal protected string ffd="";

				/// <summary>
				/// name parameter. il and ib write it into both headers.
				/// </summary>
				internal protected string L="";

				/// <summary>
				/// Path of a file that supplies the body.
				/// </summary>
				internal protected string ffe="";

				/// <summary>
				/// Multipart boundary.
				/// </summary>
				internal protected string c="";

				/// <summary>
				/// Charset taken from the Content-Type parameters or from the loader.
				/// </summary>
				internal protected string fff="";

				internal protected AQU ffg=null;

				internal protected AQU ffh=null;

				/// <summary>
				/// Body bytes. J treats any nonempty array as data to discard when a file path is
				/// set.
				/// </summary>
				public byte[] ffi=AQH.u;

				public int ffj=-1;

				/// <summary>
				/// False while the body still has to be fetched through loader.
				/// </summary>
				internal protected bool T=true;

				private AJV loader=null;

				private static string[] Encodings={"7bit","quoted-printable","base64","8bit","binary","uuencode"};
		/// <summary>
		/// EnsureLoaded sets p to 0 and ffl to the body length. While the part is not loaded, iJ
		/// reports ffl as the size.
		/// </summary>
		public long p=-1L;

		public long ffl=-1L;

		public long ffm=-1L;

		public long ffn=-1L;

				/// <summary>
				/// D replaces these characters with '_', along with control characters 0 to 31.
				/// </summary>
				private static char[] InvalidFileNameChars= {'\\','/','"',':','?','*','<','>','|'};

				/// <summary>
				/// Lower-case extension mapped to {content type, transfer encoding name}.
				/// SetFileName reads it.
				/// </summary>
				private static Hashtable ContentTypes=new Hashtable();

				private bool detectCharset=false;
				static ADp() {
						All.e(ContentTypes,"avi",new string[] {"video/avi",Encodings[2]});
						All.e(ContentTypes,"bmp",new string[] {"image/bmp",Encodings[1]});
						All.e(ContentTypes,"com",new string[] {"application/octet-stream",Encodings[2]});
						All.e(ContentTypes,"css",new string[] {"text/css",Encodings[1]});
						All.e(ContentTypes,"doc",new string[] {"application/msword",Encodings[2]});
						All.e(ContentTypes,"exe",new string[] {"application/octet-stream",Encodings[2]});
						All.e(ContentTypes,"gif",new string[] {"image/gif",Encodings[1]});
						All.e(ContentTypes,"htm",new string[] {"text/html",Encodings[1]});
						All.e(ContentTypes,"html",new string[] {"text/html",Encodings[1]});
						All.e(ContentTypes,"jpg",new string[] {"image/jpeg",Encodings[2]});
						All.e(ContentTypes,"jpeg",new string[] {"image/jpeg",Encodings[2]});
						All.e(ContentTypes,"mid",new string[] {"audio/midi",Encodings[2]});
						All.e(ContentTypes,"midi",new string[] {"audio/midi",Encodings[2]});
						All.e(ContentTypes,"mjpg",new string[] {"video/x-motion-jpeg",Encodings[2]});
						All.e(ContentTypes,"mov",new string[] {"video/quicktime",Encodings[2]});
						All.e(ContentTypes,"mp2",new string[] {"audio/mpeg",Encodings[2]});
						All.e(ContentTypes,"mp3",new string[] {"audio/mpeg",Encodings[2]});
						All.e(ContentTypes,"mpeg",new string[] {"video/mpeg",Encodings[2]});
						All.e(ContentTypes,"mpg",new string[] {"video/mpeg",Encodings[2]});
						All.e(ContentTypes,"pdf",new string[] {"application/pdf",Encodings[2]});
						All.e(ContentTypes,"png",new string[] {"image/png",Encodings[2]});
						All.e(ContentTypes,"ppt",new string[] {"application/mspowerpoint",Encodings[2]});
						All.e(ContentTypes,"sgm",new string[] {"text/sgml",Encodings[1]});
						All.e(ContentTypes,"sgml",new string[] {"text/sgml",Encodings[1]});
						All.e(ContentTypes,"swf",new string[] {"application/x-shockwave-flash",Encodings[2]});
						All.e(ContentTypes,"tar",new string[] {"application/x-tar",Encodings[2]});
						All.e(ContentTypes,"tif",new string[] {"image/tiff",Encodings[2]});
						All.e(ContentTypes,"tiff",new string[] {"image/tiff",Encodings[2]});
						All.e(ContentTypes,"txt",new string[] {"text/plain",Encodings[1]});
						All.e(ContentTypes,"wav",new string[] {"audio/wav",Encodings[2]});
						All.e(ContentTypes,"wma",new string[] {"audio/x-ms-wma",Encodings[2]});
						All.e(ContentTypes,"wmv",new string[] {"video/x-ms-wmv",Encodings[2]});
						All.e(ContentTypes,"xml",new string[] {"text/xml",Encodings[1]});
						All.e(ContentTypes,"zip",new string[] {"application/x-compressed",Encodings[2]});
				}
				public ADp():this(true,null) {
				}
				/// <summary>
				/// With a loader, the charset detection switch and the initial charset come from
				/// it. The cast throws InvalidCastException if the loader is not an AAD.
				/// </summary>
				public ADp(bool loaded,AJV loader) {
						this.T=loaded;
						this.loader=loader;
						if(loader!=null)
						{
								this.s(loader.I());
								this.fff=((AAD)loader).m();
						}
				}
				public bool y() {
						bool result;
						result=this.detectCharset;
						return result;
				}
				public void s(bool value) {
						this.detectCharset=value;
				}
				public string D() {
						string result;
						result=this.c;
						return result;
				}
				public void m(string value) {
						this.c=value==null?"":value;
				}
				/// <summary>
				/// Splits at the first ';': the part before becomes O and the rest is parsed by G.
				/// A value with no ';', or one starting with ';', is stored whole and leaves Y as
				/// it was.
				/// </summary>
				public void r(string value) {
						int index;
						index=value.IndexOf(";");
						if(index>0)
						{
								this.O=Als.IG(value,0,index);
								this.G(Als.ID(value,index + 1));
						}
						else
								this.O=value;
				}
				public string k() {
						string result;
						result=this.O;
						return result;
				}
				/// <summary>
				/// Rebuilds Y from scratch. filename and name go to ffd and L and stay out of Y.
				/// Every other parameter is appended in parsed order, separated by "; ".
				/// </summary>
				public void G(string value) {
						int index;
						AQx parameters;
						ADb parameter;
						this.Y="";
						parameters=ADb.r(value);
						for(index=0; index<parameters.T(); index++)
						{
								parameter=(ADb)parameters.Q(index);
								if(parameter.a("filename"))
								{
										this.ffd=AlC.k(parameter.I());
										this.ffd=this.SanitizeFileName(this.ffd);
								}
								else
								if(parameter.a("name"))
								{
										this.L=AlC.k(parameter.I());
								}
								else
								{
										if(this.Y.Length>0)
												this.Y+="; ";
										this.Y+=parameter.ToString();
								}
						}
				}
				private string SanitizeFileName(string fileName) {
						string result;
						// Names are sanitized only while a loader is attached and its a() is true.
						// After EnsureLoaded drops the loader, names are kept as given.
						if(this.loader==null || !this.loader.a())
								result=fileName;
						else
								result=D(fileName);
						return result;
				}
				/// <summary>
				/// Keeps the length and replaces each bad character one for one, so a/b:c.txt
				/// becomes a_b_c.txt.
				/// </summary>
				public static string D(string value) {
						AxC buffer;
						int index;
						char ch;
						bool invalid;
						int k;
						string result;
						buffer=new AxC(value);
						for(index=0; index<buffer.N(); index++)
						{
								ch=buffer.D(index);
								invalid=false;
								if(ch>=0 && ch<=31)
										invalid=true;
								if(!invalid)
								{
										for(k=0; k<InvalidFileNameChars.Length; k++)
										{
												if(InvalidFileNameChars[k]==ch)
												{
														invalid=true;
														break;
												}
										}
								}
								if(invalid)
										buffer.m(index,'_');
						}
						result=buffer.a();
						return result;
				}
				/// <summary>
				/// Returns the disposition parameters built by il, not the disposition type.
				/// </summary>
				public string Q() {
						string result;
						result=this.il();
						return result;
				}
				public void C(string value) {
						this.h=value;
				}
				public string J() {
						string result;
						result=this.h;
						return result;
				}
				/// <summary>
				/// Same split as r, but for Content-Type: the part before ';' goes to N and the
				/// rest is parsed by v.
				/// </summary>
				public void I(string value) {
						int index;
						index=value.IndexOf(";");
						if(index>0)
						{
								this.N=Als.IG(value,0,index);
								this.v(Als.ID(value,index + 1));
						}
						else
								this.N=value;
				}
				public string b() {
						string result;
						result=this.N;
						return result;
				}
				public string l() {
						string result;
						result=this.ib();
						return result;
				}
				/// <summary>
				/// Resets d and the charset first. name goes to L and boundary to c without
				/// decoding. A charset parameter is both kept in d and copied to fff, so ib still
				/// writes it.
				/// </summary>
				public void v(string value) {
						int index;
						AQx parameters;
						ADb parameter;
						this.d="";
						this.fff="";
						parameters=ADb.r(value);
						for(index=0; index<parameters.T(); index++)
						{
								parameter=(ADb)parameters.Q(index);
								if(parameter.a("name"))
								{
										this.L=AlC.k(parameter.I());
								}
								else
								if(parameter.a("boundary"))
								{
										this.c=parameter.I();
								}
								else
								{
										if(this.d.Length>0)
												this.d+="; ";
										this.d+=parameter.ToString();
										if(parameter.a("charset"))
										{
												this.fff=parameter.I();
										}
								}
						}
				}
				/// <summary>
				/// An index outside Encodings is kept, but the name becomes empty, so ia writes no
				/// Content-Transfer-Encoding header.
				/// </summary>
				public void W(int encoding) {
						this.ffj=encoding;
						this.ffc=encoding>=0 && encoding<ADp.Encodings.Length?ADp.Encodings[encoding]:"";
				}
				public int a() {
						int result;
						result=this.ffj;
						return result;
				}
				/// <summary>
				/// Keeps the text as the encoding name. x-uuencode and x-uue give 5. Otherwise the
				/// first entry that Als.IB matches gives the index, so base64 gives 2. An unknown
				/// name leaves -1.
				/// </summary>
				public void P(string encoding) {
						int index;
						this.ffc=encoding;
						this.ffj=-1;
						if(Als.IB("x-uuencode",encoding) || Als.IB("x-uue",encoding))
								this.ffj=5;
						else
						for(index=0; index<ADp.Encodings.Length; index++)
						{
								if(Als.IB(ADp.Encodings[index],encoding))
								{
										this.ffj=index;
										break;
								}
						}
				}
				public string U() {
						string result;
						result=this.ffc;
						return result;
				}
				public void Q(string fileName) {
						this.SetFileName(fileName);
				}
				/// <summary>
				/// Infers type and encoding only while no content type is set. Report.PDF yields
				/// application/pdf with base64 (index 2). An unknown or empty extension yields
				/// application/octet-stream and leaves the encoding unchanged. Lookup failures are
				/// ignored, and Y is always cleared.
				/// </summary>
				private void SetFileName(string fileName) {
						int dot;
						string extension;
						string[] type;
						this.ffd=fileName;
						dot=fileName.LastIndexOf('.');
						if(this.N.Length==0 && dot>-1)
						{
								try {
										extension=Als.ID(fileName,dot + 1).ToLower();
										if((type=(string[])All.T(ADp.ContentTypes,extension))!=null)
										{
												this.I(type[0]);
												this.P(type[1]);
										}
										else
												this.I("application/octet-stream");
								} catch(Exception) {
								}
						}
						this.Y="";
				}
				public string Z() {
						string result;
						result=this.ffd;
						return result;
				}
				public void Z(string name) {
						this.L=name;
				}
				public void su(AQx headers) {
						this.a(headers,true);
				}
				public void a(AQx headers,bool apply) {
						this.s(headers,apply,false);
				}
				/// <summary>
				/// Clears both lists first. The four content headers update fields only when apply
				/// is true but are always kept in ffb. Other headers go to both H and ffb, except
				/// MIME-Version, which is dropped unless includeVersion is true.
				/// </summary>
				public void s(AQx headers,bool apply,bool includeVersion) {
						int index;
						ADK header;
						bool keep;
						this.H.Clear();
						this.ffb.Clear();
						for(index=0; index<headers.T(); index++)
						{
								header=(ADK)headers.Q(index);
								keep=true;
								if(header.G("Content-Type"))
								{
										if(apply)
										{
												this.I(header.k());
										}
								}
								else
								if(header.G("Content-ID"))
								{
										if(apply)
										{
												this.C(header.k());
										}
								}
								else
								if(header.G("Content-Disposition"))
								{
										if(apply)
										{
												this.r(header.k());
										}
								}
								else
								if(header.G("Content-Transfer-Encoding"))
								{
										if(apply)
										{
												this.P(header.k());
										}
								}
								else
								if(!header.G("MIME-Version") || includeVersion)
								{
										this.H.D(header);
								}
								else
										keep=false;
								if(keep)
										this.ffb.Add(header);
						}
				}
				/// <summary>
				/// The list is rebuilt only when empty. Fields changed after s(...) filled it are
				/// not reflected until the list is cleared.
				/// </summary>
				public AQx iy() {
						AQx result;
						if(this.ffb.T()==0)
								this.ia();
						result=this.ffb;
						return result;
				}
				public void ss(string text) {
						AQx headers;
						headers=new AQx();
						AlC.G(headers,text);
						this.su(headers);
				}
				public string iD() {
						string result;
						result=AlC.v(this.iy());
						return result;
				}
				public void sA(string fileName) {
						this.J(fileName,false);
				}
				/// <summary>
				/// A null path clears the path only. Otherwise, existing body bytes are dropped
				/// together with the type and encoding. Then, if forced or if neither is set, the
				/// part becomes a base64 attachment named from AFZ's T(). SetFileName runs last and
				/// may replace the encoding: notes.txt gets text/plain with quoted-printable (index
				/// 1), while an unknown extension keeps base64.
				/// </summary>
				public void J(string fileName,bool force) {
						string name;
						if(fileName==null)
						{
								this.ffe="";
						}
						else
						{
								this.ffe=fileName;
								if(this.ffi.Length>0)
								{
										this.ffi=AQH.u;
										this.ffc="";
										this.N="";
								}
								if(force || (this.ffc.Length==0 && this.N.Length==0))
								{
										name=new AFZ(fileName).T();
										this.W(2);
										this.Z(name);
										this.r("attachment");
										this.SetFileName(name);
								}
						}
				}
				public string ik() {
						this.EnsureLoaded(true);
						string result;
						result=this.ffe;
						return result;
				}
				public byte[] iQ() {
						this.EnsureLoaded(false);
						byte[] result;
						result=this.ffi;
						return result;
				}
				/// <summary>
				/// Runs the loader at most once. The charset comes from the loader only when Als.ns
				/// reports fff as unset, and ffl records the loaded byte count.
				/// </summary>
				private void EnsureLoaded(bool asText) {
						if(!this.T && this.loader!=null)
						{
								this.loader.T(this,asText);
								this.T=true;
								if(Als.ns(this.fff))
										this.fff=((AAD)this.loader).m();
								// Once loader is null, SanitizeFileName stops sanitizing and ib
								// always quotes the boundary.
								this.loader=null;
								this.p=0L;
								this.ffl=this.ffi.Length;
						}
				}
				/// <summary>
				/// Picks the size in this order: ffl while not loaded, the qH of the AQU (0 if it
				/// throws), the file at the path, the body length, a positive ffl, and otherwise 0.
				/// Long values are narrowed with an int cast.
				/// </summary>
				public int iJ() {
						int size;
						if(!this.T)
						{
								size=(int)this.ffl;
						}
						else
						if(this.ffg!=null)
						{
								try {
										size=this.ffg.qH();
								} catch(Exception) {
										size=0;
								}
						}
						else
						if(this.ffe.Length>0)
						{
								size=(int)new AFZ(this.ffe).X();
						}
						else
						if(this.ffi!=null && this.ffi.Length>0)
						{
								size=this.ffi.Length;
						}
						else
						if(this.ffl>0L)
						{
								size=(int)this.ffl;
						}
						else
								size=0;
						return size;
				}
				/// <summary>
				/// Order is boundary, name, then d, joined by "; ". The boundary is unquoted only
				/// when the loader's Z() is true. With c=b1, L=x and d=charset=utf-8, the result is
				/// boundary="b1"; name="x"; charset=utf-8.
				/// </summary>
				protected internal string ib() {
						AxC buffer;
						string result;
						buffer=new AxC();
						if(this.c.Length>0)
						{
								if(this.loader!=null && this.loader.Z())
								{
										buffer.zF("boundary="+this.c);
								}
								else
										buffer.zF("boundary=\""+this.c+"\"");
						}
						if(this.L.Length>0)
						{
								if(buffer.N()>0)
										buffer.zF("; ");
								buffer.zF("name=\""+this.L+"\"");
						}
						if(this.d.Length>0)
						{
								if(buffer.N()>0)
										buffer.zF("; ");
								buffer.zF(this.d);
						}
						result=buffer.a();
						return result;
				}
				protected internal string il() {
						string name;
						string fileName;
						AxC buffer;
						string result;
						name=this.L;
						fileName=this.ffd;
						buffer=new AxC();
						if(name.Length>0)
						{
								buffer.zF("name=\""+name+"\"");
						}
						if(fileName.Length>0)
						{
								if(buffer.N()>0)
										buffer.zF("; ");
								buffer.zF("filename=\""+fileName+"\"");
						}
						if(this.Y.Length>0)
						{
								if(buffer.N()>0)
										buffer.zF("; ");
								buffer.zF(this.Y);
						}
						result=buffer.a();
						return result;
				}
				/// <summary>
				/// Emits headers in a fixed order: Content-Id, Content-Disposition, Content-Type,
				/// Content-Transfer-Encoding. Each is written only when its field is nonempty, and
				/// the headers in H follow.
				/// </summary>
				protected internal void ia() {
						string id;
						string disposition;
						string dispositionParameters;
						string type;
						string typeParameters;
						string encoding;
						int index;
						ADK header;
						this.ffb.Clear();
						id=this.J();
						if(id.Length>0)
						{
								this.ffb.D(new ADK("Content-Id",id));
						}
						disposition=this.k();
						if(disposition.Length>0)
						{
								dispositionParameters=this.Q();
								if(dispositionParameters.Length>0)
								{
										disposition=disposition+"; "+dispositionParameters;
								}
								this.ffb.D(new ADK("Content-Disposition",disposition));
						}
						type=this.b();
						if(type.Length>0)
						{
								typeParameters=this.l();
								if(typeParameters.Length>0)
								{
										type=type+"; "+typeParameters;
								}
								this.ffb.D(new ADK("Content-Type",type));
						}
						encoding=this.U();
						if(encoding.Length>0)
						{
								this.ffb.D(new ADK("Content-Transfer-Encoding",encoding));
						}
						for(index=0; index<this.H.T(); index++)
						{
								header=(ADK)this.H.Q(index);
								this.ffb.D(header);
						}
				}
				public AQU iU() {
						AQU result;
						result=this.ffg;
						return result;
				}
				/// <summary>
				/// MemberwiseClone copies field references, so the clone shares the header lists
				/// and body array with this part.
				/// </summary>
				public override object Clone() {
						object result;
						result=MemberwiseClone();
						return result;
				}
				/// <summary>
				/// With no charset and detection on, reads the body (which may run the loader) and
				/// returns Als.h of the bytes without storing it. An empty body falls through to
				/// return fff.
				/// </summary>
				public override string qR() {
						byte[] data;
						string charset;
						if(Als.ns(this.fff) && this.y())
						{
								data=this.iQ();
								if(data!=null && data.Length>0)
								{
										return Als.h(data);
								}
						}
						charset=this.fff;
						return charset;
				}
				public void so(string charset) {
						this.fff=charset;
				}
		}
}

/*
 * Acts as an SMP lookup client that turns a participant ID, its scheme and an SML domain into a
 * service group or service metadata URL, fetches the XML and walks it with FeedParser.
 * ReadServiceGroup and ReadServiceMetadata are the entry points: both go through BuildUrl, then
 * the parse methods append into the shared serviceReferences and processes lists and report each
 * item to the owner through the Fire methods. A service metadata document may be wrapped in a
 * signature element or may hold a redirect, which is followed only if the owner agrees. The lists
 * and fields persist across calls until vS resets them, and the process accessors work on
 * whichever entry processIndex selects, so a caller sets that index after parsing and before
 * reading a process.
 */
using Archiving;
using System;
namespace Archiving
{
	/// <summary>
	/// OASIS/Peppol SMP client: builds the service group URL of a participant, reads its service group
	/// and service metadata documents and reports processes, endpoints and references to the owner.
	/// </summary>
	internal sealed class ConfigEngine:EngineInfoProvider
	{
			/// <summary>
			/// The owner is kept only when it is a BaseConfig; otherwise it stays null and every
			/// Fire and callback method below does nothing. The codec built here is shared by
			/// Encode and Decode.
			/// </summary>
			public ConfigEngine(object owner,object tabChar):base(owner,tabChar)
			{
				this.codec=new Base64Codec(null,tabChar);
				codec.f(3);
				this.codec.KD(true);
				if(owner is BaseConfig)
				{
					this.owner=(BaseConfig)owner;
				}
			}


			public ObjectList GetServiceReferences()
			{
				return this.serviceReferences;
			}
			

			public ObjectList GetEndpoints()
			{
				// No bounds check here, unlike the setters: processIndex starts at -1, so it must
				// be set to a parsed process before this and the other process getters are called.
				return ((ConfigEngine.ProcessInfo) this.processes[this.processIndex]).GetEndpoints();
			}
			

			public string GetParticipantId()
			{
				return this.participantId;
			}
			

			public void SetParticipantId(string p)
			{
				this.participantId=p;
			}
			

			public string GetParticipantScheme()
			{
				return this.participantScheme;
			}
			

			public void SetParticipantScheme(string p)
			{
				this.participantScheme=p;
			}
			

			public string GetExtension()
			{
				return this.extension;
			}
			

			public void SetExtension(string p)
			{
				this.extension=p;
			}

			public int GetProcessCount()
			{
				return this.processes.Count;
			}
			

			public void SetProcessCount(int p)
			{
				this.processes.SetSize(p);
			}
			

			public int GetProcessIndex()
			{
				return this.processIndex;
			}
			

			public void SetProcessIndex(int value)
			{
				this.processIndex=value;
			}
			

			public string GetProcessId()
			{
				return ((ConfigEngine.ProcessInfo) this.processes[this.processIndex]).GetProcessId();
			}
			

			public void SetProcessId(string p)
			{
				// An index outside the parsed list makes the setter do nothing rather than throw.
				if (this.processIndex < this.processes.Count && this.processIndex >= 0)
				{
					((ConfigEngine.ProcessInfo) this.processes[this.processIndex]).SetProcessId(p);
				}
			}
			

			public string GetProcessExtension()
			{
				return ((ConfigEngine.ProcessInfo) this.processes[this.processIndex]).GetExtension();
			}
			

			public void SetProcessExtension(string p)
			{
				if (this.processIndex < this.processes.Count && this.processIndex >= 0)
				{
					((ConfigEngine.ProcessInfo) this.processes[this.processIndex]).SetExtension(p);
				}
			}
			

			public string GetProcessScheme()
			{
				return ((ConfigEngine.ProcessInfo) this.processes[this.processIndex]).GetProcessScheme();
			}
			

			public void SetProcessScheme(string p)
			{
				if (this.processIndex < this.processes.Count && this.processIndex >= 0)
				{
					((ConfigEngine.ProcessInfo) this.processes[this.processIndex]).SetProcessScheme(p);
				}
			}
			

			public string GetSmlDomain()
			{
				return this.smlDomain;
			}
			

			public void SetSmlDomain(string p)
			{
				this.smlDomain=p;
			}
			

			public KeyMaterial GetKeyMaterial()
			{
				return this.keyMaterial;
			}
			

			public void SetKeyMaterial(KeyMaterial p)
			{
				this.keyMaterial=p;
			}
	
			/// <summary>
			/// Parse a service metadata of the participant documentId+documentScheme
			/// </summary>
			/// <param name="documentId"></param>
			/// <param name="documentScheme"></param>
			public void ReadServiceMetadata(string documentId,string documentScheme)
			{
				// Both parts of the document identifier are checked up front, because BuildUrl
				// adds the /services/ segment only when both are present and would otherwise
				// quietly build the service group URL.
				if(ByteConverter.wM(documentId)||ByteConverter.wM(documentScheme))
				{
					throw new EdiException("documentId and documentScheme are required.");
				}
				this.RequestServiceMetadata(documentId,documentScheme);
			}


			/// <summary>
			/// Reads the service group of the participant and reports each service metadata reference.
			/// </summary>
			public void ReadServiceGroup()
			{
				// Passing no document makes BuildUrl stop after the participant segment, giving
				// the service group URL. Unlike LoadServiceMetadata, this path fetches every time
				// and never consults the stored response.
				string serviceGroupURL=BuildUrl((string) null,(string) null);
				r(serviceGroupURL);
				string xml=ByteConverter.sI(RU());
				ParseServiceGroup(xml);
			}
	
			public
			override 
			void pR()
			{
				// vS clears all lookup state, including both lists and any stored response.
				vS();
			}
			
			/// <summary>
			/// Gets the transferred headers, or gets or stores the response document.
			/// </summary>
			/// <param name="cHttpBinding"></param>
			/// <returns></returns>
			protected
			internal
			override 
			string ddB(ConfigItem cHttpBinding)
			{
				if(cHttpBinding.dCh("TransferredHeaders") && cHttpBinding.dlz())
				{
					return Rs();
				}
				if(cHttpBinding.dCh("Response"))
				{
					if(cHttpBinding.dlz())
					{
						return this.response;
					}
					// Storing a response lets LoadServiceMetadata parse this XML instead of
					// fetching; it stays stored after parsing, so later metadata reads reuse it
					// until it is replaced or vS clears it.
					this.response=cHttpBinding.dSd();
				}
				else
				{
					return base.ddB(cHttpBinding);
				}
				return "";
			}
			
			public void FireEndpoint(string value1,string value2,byte[] data)
			{
				if(this.owner != null)
				{
					this.owner.lp(value1,value2,data);
				}
			}
			
			/// <summary>
			/// Reports a process of a service metadata document.
			/// </summary>
			public void FireServiceInformation(string participantId,string participantScheme,string documentId,string documentScheme,string processId,string processScheme)
			{
				if(this.owner != null)
				{
					this.owner.dl(participantId,participantScheme,documentId,documentScheme,processId,processScheme);
				}
			}		
			
			/// <summary>
			/// Reports a service metadata reference of the service group.
			/// </summary>
			/// <param name="documentId"></param>
			/// <param name="documentScheme"></param>
			/// <param name="metadataHref"></param>
			public void FireServiceReference(string documentId,string documentScheme,string metadataHref)
			{
				if(this.owner != null)
				{
					this.owner.lz(documentId,documentScheme,metadataHref);
				}
			}
			
			public
			override 
			void hN(int destId,string destScheme,string destSMLDomain)
			{
				if(this.owner != null)
				{
					this.owner.lv(destId,destScheme,destSMLDomain);
				}
			}
			

			public
			override 
			void l(int nError,string parameter1)
			{
				if(this.owner != null)
				{
					this.owner.Jg(nError,parameter1);
				}
			}
			
			/// <summary>
			/// Asks the owner whether a redirect may be followed.
			/// </summary>
			public
			override 
			void BC(string href,bool[] acceptFollowedRedirectCallback)
			{
				if(this.owner != null)
				{
					this.owner.Jh(href,acceptFollowedRedirectCallback);
				}	
			}
			
			/// <summary>
			/// Builds the service group URL of the participant, or the service metadata URL when a document is given.
			/// </summary>
			private string BuildUrl(string documentId,string documentScheme)
			{
				// All three participant settings are needed even when the SML domain is a full
				// URL, since the scheme and ID are always encoded into the path.
				if(ByteConverter.wM(this.participantId) || ByteConverter.wM(this.participantScheme) || ByteConverter.wM(this.smlDomain))
				{
					throw new EdiException("participantId, participantScheme, smlDomain are required.");
				}
				string text;
				byte[] p;
				try
				{
					text=this.smlDomain;
					if(!EdiUtility.dBx(this.smlDomain).StartsWith("http://",StringComparison.Ordinal) && !EdiUtility.dBx(this.smlDomain).StartsWith("https://",StringComparison.Ordinal))
					{
						text="http://b-";
						// The host label is "b-" followed by the codec text of an MD5 digest of
						// the participant ID, then the participant scheme and the SML domain, each
						// separated by a dot.
						p=CipherSizes.q("MD5",ByteConverter.sQ(this.participantId));
						text+=ByteConverter.sI(Base64Codec.NE(p,false));
						text=text + "." + this.participantScheme;
						text=text + "." + this.smlDomain;
					}
					if(!text.EndsWith("/",StringComparison.Ordinal))
					{
						text += "/";
					}
					// The scheme and ID are joined with "::" and encoded as a single path segment;
					// with a document, "/services/" and the encoded "documentScheme::documentId"
					// follow.
					text += this.Encode(this.participantScheme + "::" + this.participantId);
					if(!ByteConverter.wM(documentId) && !ByteConverter.wM(documentScheme))
					{
						text += "/services";
						text=text + "/" + this.Encode(documentScheme + "::" + documentId);
					}
					return text;
				}
				catch (Exception value)
				{
					// Any failure while building, including in the digest or codec, reaches the
					// caller as an EdiException wrapping the original exception.
					throw new EdiException(value,EdiException.j(value));
				}
			}
			
			/// <summary>
			/// Retrieves and parses the service metadata document of a document ID and document ID scheme.
			/// </summary>
			private void RequestServiceMetadata(string documentId,string documentScheme)
			{
				this.LoadServiceMetadata(this.BuildUrl(documentId,documentScheme));
			}
			

			/// <summary>
			/// Retrieves the service metadata document through HTTP GET unless a response is already set, then parses it.
			/// </summary>
			private void LoadServiceMetadata(string href)
			{
				// A fetch happens only when the stored response is flagged by ByteConverter.wM, so
				// a response set through ddB takes precedence over the URL.
				if(ByteConverter.wM(this.response))
				{
					this.r(href);
					this.response=ByteConverter.sI(RU());
				}
				this.ParseServiceMetadata(this.response);
			}
		
			
			private void ParseServiceMetadata(string XML)
			{
				FeedParser cXmlParser=new FeedParser(null,this.eeo);
				cXmlParser.Ys(true);
				cXmlParser.dRR(XML);
				// A signed document is unwrapped by recursing on the text returned for the inner
				// ServiceMetadata element, so the branches below then see an unsigned root. A
				// document matching none of the three paths is ignored without error.
				if(cXmlParser.YO("/SignedServiceMetadata/ServiceMetadata"))
				{
					cXmlParser.YX("/SignedServiceMetadata/ServiceMetadata");
					this.ParseServiceMetadata(cXmlParser.bD());
				}
				else
				{
					if(cXmlParser.YO("/ServiceMetadata/ServiceInformation"))
					{
						this.ParseServiceInformation(cXmlParser);
					}
					else
					{
						if(cXmlParser.YO("/ServiceMetadata/Redirect"))
						{
							this.FollowRedirect(cXmlParser);
						}
					}
				}
			}
			
			
			private void ParseServiceInformation(FeedParser cXmlParser)
			{
				// The participant identifier in the document overwrites the configured one, and
				// the Fire calls below report the overwritten values.
				if(cXmlParser.YO("/ServiceMetadata/ServiceInformation/ParticipantIdentifier"))
				{
					cXmlParser.YX("/ServiceMetadata/ServiceInformation/ParticipantIdentifier");
					this.SetParticipantId(cXmlParser.bU());
					this.SetParticipantScheme(cXmlParser.b("scheme",true));
				}
				string documentId="";
				string documentScheme="";
				if(cXmlParser.YO("/ServiceMetadata/ServiceInformation/DocumentIdentifier"))
				{
					cXmlParser.YX("/ServiceMetadata/ServiceInformation/DocumentIdentifier");
					documentId=cXmlParser.bU();
					documentScheme=cXmlParser.b("scheme",true);
				}
				string text="/ServiceMetadata/ServiceInformation/ProcessList/Process";
				// XPath positions are 1-based; the loop stops at the first missing Process index,
				// so the processes are read in document order.
				int num=1;
				while (cXmlParser.YO(text + '[' + num + ']'))
				{
					string text3=text + '[' + num + ']';
					ConfigEngine.ProcessInfo process=new ConfigEngine.ProcessInfo();
					if(cXmlParser.YO(text3 + "/ProcessIdentifier"))
					{
						cXmlParser.YX(text3 + "/ProcessIdentifier");
						process.SetProcessId(cXmlParser.bU());
						process.SetProcessScheme(cXmlParser.b("scheme",true));
					}
					if(cXmlParser.YO(text3 + "/ServiceEndpointList"))
					{
						ObjectList endpoints=new ObjectList();
						int num2=1;
						
						while (cXmlParser.YO(text3 + "/ServiceEndpointList/Endpoint[" + num2 + ']'))
						{
							ValueItem endpoint=new ValueItem();
							string text6=text3 + "/ServiceEndpointList/Endpoint[" + num2 + ']';
							cXmlParser.YX(text6);
							endpoint.t(cXmlParser.b("transportProfile",true));
							// EndpointURI is tried first and EndpointReference/Address is the
							// fallback; if neither exists the address is an empty string, since
							// ReadValue returns "" for a missing path.
							string text7=ReadValue(cXmlParser,text6 + "/EndpointURI");
							if(ByteConverter.wM(text7))
							{
								text7=ReadValue(cXmlParser,text6 + "/EndpointReference/Address");
							}
							endpoint.U(text7);
							endpoint.s(ByteConverter.av(ReadValue(cXmlParser,text6 + "/RequireBusinessLevelSignature"),"true"));
							endpoint.b(ReadValue(cXmlParser,text6 + "/MinimumAuthenticationLevel"));
							endpoint.L(ReadValue(cXmlParser,text6 + "/ServiceActivationDate"));
							endpoint.w(ReadValue(cXmlParser,text6 + "/ServiceExpirationDate"));
							endpoint.n(ByteConverter.D(ReadValue(cXmlParser,text6 + "/Certificate")));
							endpoint.K(ReadValue(cXmlParser,text6 + "/ServiceDescription"));
							endpoint.e(ReadValue(cXmlParser,text6 + "/TechnicalContactUrl"));
							endpoint.A(ReadValue(cXmlParser,text6 + "/TechnicalInformationUrl"));
							endpoint.A(ReadValue(cXmlParser,text6 + "/TechnicalInformationUrl"));
							// The endpoint's Extension is kept as the text cXmlParser.bD returns
							// for that element.
							if(cXmlParser.YO(text6 + "/Extension"))
							{
								cXmlParser.YX(text6 + "/Extension");
								endpoint.c(cXmlParser.bD());
							}
							// Each endpoint is reported as soon as it is read, before its process
							// is reported or stored.
							this.FireEndpoint(endpoint.P(),endpoint.q(),endpoint.j());
							endpoints.Add(endpoint);
							num2++;
						}
						process.SetEndpoints(endpoints);
					}
					if(cXmlParser.YO(text3 + "/Extension"))
					{
						cXmlParser.YX(text3 + "/Extension");
						process.SetExtension(cXmlParser.bD());
					}
					this.FireServiceInformation(this.participantId,this.participantScheme,documentId,documentScheme,process.GetProcessId() ,process.GetProcessScheme() );
					// Processes are appended to the list that already exists, so parsing a second
					// document without vS adds to the earlier results and shifts nothing at
					// existing indices.
					this.processes.Add(process);
					num++;
				}
				// The same extension field is written by ParseServiceGroup, so whichever document
				// was parsed last decides its value.
				if(cXmlParser.YO("/ServiceMetadata/ServiceInformation/Extension"))
				{
					cXmlParser.YX("/ServiceMetadata/ServiceInformation/Extension");
					this.SetExtension(cXmlParser.bD());
				}
			}
			
			private void FollowRedirect(FeedParser cXmlParser)
			{
				cXmlParser.YX("/ServiceMetadata/Redirect");
				string text=cXmlParser.b("href",true);
				if(ByteConverter.wM(text))
				{
					throw new EdiException("Redirect href can't be null or empty.");
				}
				// The flag starts as true, so with no owner to answer the redirect is followed.
				bool[] accepted=new bool[]{true};
				BC(text,accepted);
				if(!accepted[0])
				{
					throw new EdiException("Redirect reject");
				}
				// The stored response is cleared so that LoadServiceMetadata fetches the redirect
				// target instead of parsing the redirecting document again; a target that
				// redirects again is handled by the same recursion.
				this.response=null;
				this.LoadServiceMetadata(text);
			}
	
			 
			private void ParseServiceGroup(string serviceGroupSMPEndpointXML)
			{
				FeedParser cXmlParser=new FeedParser(null,this.eeo);
				cXmlParser.Ys(true);
				cXmlParser.dRR(serviceGroupSMPEndpointXML);
				string text="/ServiceGroup/ServiceMetadataReferenceCollection/ServiceMetadataReference";
				int num=1;
				while(cXmlParser.YO(text + "[" + num + "]"))
				{
					string text2=text + '[' + num + ']';
					cXmlParser.YX(text2);
					string text3=cXmlParser.b("href",true);
					if(!ByteConverter.wM(text3))
					{
						// The offset plus 10 skips the 10-character "/services/" marker, and the
						// length check ensures something follows it. References without the marker
						// or without a "::" in the decoded rest are skipped silently.
						int num2=text3.IndexOf("/services/",StringComparison.Ordinal);
						if(num2 > -1 && text3.Length > num2+10)
							{
								string text4=ByteConverter.ap(text3,num2 + 10);
								string text5=this.Decode(text4);
								// The split uses the first "::": a decoded "docScheme::docId"
								// gives text6 "docScheme" and text7 "docId", so any later "::"
								// stays part of the ID.
								num2=text5.IndexOf("::",StringComparison.Ordinal);
								if(num2 > -1 && text5.Length > num2 + 2)
								{
									string text6=ByteConverter.Nd(text5,0,num2);
									string text7=ByteConverter.ap(text5,num2 + 2);
									// The holder stores the full href first, the document ID
									// second and the document scheme third; FireServiceReference
									// gets them as ID, scheme, href.
									ValueHolder2 reference=new ValueHolder2();
									reference.SetSecondValue(text7);
									reference.SetThirdValue(text6);
									reference.SetFirstValue(text3);
									this.serviceReferences.Add(reference);
									this.FireServiceReference(text7,text6,text3);
								}
							}
					}
					num++;
				}
				if(cXmlParser.YO("/ServiceGroup/Extension"))
				{
					cXmlParser.YX("/ServiceGroup/Extension");
					this.SetExtension(cXmlParser.bD());
				}
			}
	
			
			protected
			internal
			override 
			void vS()
			{
				// Clearing the base state first and then replacing both lists, rather than
				// clearing them, means lists handed out earlier by GetServiceReferences or
				// GetEndpoints keep their old content.
				base.vS();
				this.participantId = null;
				this.participantScheme = null;
				this.serviceReferences = new ObjectList();
				this.extension = null;
				this.processes = new ObjectList();
				this.processIndex = - 1;
				this.smlDomain = null;
				this.keyMaterial = null;
				this.response = null;
			}
			
			/// <summary>
			/// Returns "" when the path is absent, which lets callers treat a missing element and
			/// empty text the same way through ByteConverter.wM.
			/// </summary>
			private static string ReadValue(FeedParser parser,string path)
			{
				if(parser.YO(path))
				{
					parser.YX(path);
					return parser.bU();
				}
				return "";
			}
			
			private string Encode(string value)
			{
				// Encode and Decode reuse the one codec field for input and output, so each call
				// replaces what the previous call left in it.
				this.codec.j(ByteConverter.sQ(value));
				this.codec.O();
				string text=ByteConverter.sI(this.codec.q());
				return (string) text;
			}
			
			private string Decode(string value)
			{
				this.codec.n(ByteConverter.sQ(value));
				this.codec.G();
				string text=ByteConverter.sI(this.codec.f());
				return (string) text;
			}
			
			
			private BaseConfig owner = null;
			private ObjectList serviceReferences = new ObjectList();
			private string participantId = null;
			private string participantScheme = null;
			private string extension = null;
			private ObjectList processes = new ObjectList();
			/// <summary>
			/// -1 means no process is selected; vS restores this value.
			/// </summary>
			private int processIndex = - 1;
			private string smlDomain = null;
			private KeyMaterial keyMaterial = null;
			/// <summary>
			/// Holds the service metadata XML to parse; it is set either through ddB or by
			/// LoadServiceMetadata after a fetch.
			/// </summary>
			private string response = null;
			private Base64Codec codec = null;
			private sealed class ProcessInfo
			{
				/// <summary>
				/// Fields start as empty strings rather than null, so a process with no
				/// ProcessIdentifier or Extension element reports and returns "".
				/// </summary>
				public ProcessInfo()
				{
					this.processId = "";
					this.extension = "";
					this.processScheme = "";
				}
				
				public string GetExtension()
				{
					return this.extension;
				}
				
				public void SetExtension(string p)
				{
					this.extension = p;
				}
				
				public string GetProcessId()
				{
					return this.processId;
				}
				
				public void SetProcessId(string p)
				{
					this.processId = p;
				}
				
				public string GetProcessScheme()
				{
					return this.processScheme;
				}
				
				public void SetProcessScheme(string p)
				{
					this.processScheme = p;
				}
				
				
				public ObjectList GetEndpoints()
				{
					return this.endpoints;
				}
				
				public void SetEndpoints(ObjectList p)
				{
					this.endpoints = p;
				}
				private string processId = null;
				private string extension = null;
				private string processScheme = null;
				/// <summary>
				/// A process without a ServiceEndpointList keeps this empty list, so GetEndpoints
				/// never returns null for a parsed process.
				/// </summary>
				private ObjectList endpoints = new ObjectList();
			}
			
	}
}

/*
 * Turns an OData response body into rows of prefixed name/value pairs, parsing it as JSON when the
 * content type mentions "json" and as Atom/XML otherwise. s registers this object with xmlParser
 * or jsonParser, which then call back J and U as XML elements open and close, RO and IZ as JSON
 * keys open and close, and IC with text. These callbacks share one path-tracking state:
 * currentPath, entryPath, propertiesPath, currentValue, collectionPath and the inline buffer.
 * Values go into currentRow through setValue, and addRow moves each finished entry into rows.
 * Failures are stored in error rather than thrown mid-parse; s throws afterwards, and hands rows
 * to cdv only when parsing succeeded.
 */
using System;
using System.Web;
using System.Windows.Forms;
using static dyo150R.yIA;
using static dyo150R.yfr;
namespace dyo150R
{
	class yxL : yxA, MQ, Kw
	{
		/// <summary>
		/// Names from the "expand" option with any parenthesised part removed; filled only on the
		/// JSON path and matched case-insensitively by isExpanded.
		/// </summary>
		private string[] expandNames;
		internal ML xmlParser = new ML();
		internal KB jsonParser = new KB();
		private string format = "";
		private string currentValue = "";
		private string entryPath = "";
		private string currentPath = "";
		private string propertiesPath = "";
		private string currentType = "";
		private string inlineName = "";
		private string nullValue = "";
		private string lastJsonKey = "";
		private string keyUri = "";
		private string tableHref = "";
		private string errorMessage = "";
		private string collectionPath = "";
		/// <summary>
		/// Collects the rebuilt markup or JSON text of an expanded navigation property; it is
		/// stored as a single "Inline" value when that section closes.
		/// </summary>
		private yfB inlineContent = new yfB();
		private System.Exception error = null;
		private bool inProperties = false;
		private bool entryPending = false;
		private bool inInline = false;
		private bool afterKey = false;
		/// <summary>
		/// -1 means no count was read; s adds odata:count to the output rows only when this is zero
		/// or more.
		/// </summary>
		private int count = -1;
		/// <summary>
		/// Keys whose nested object was opened inside inline JSON; IZ compares closing keys against
		/// them to emit the matching "},".
		/// </summary>
		private yfA<string> openKeys = new yfA<string>();
		/// <summary>
		/// keyNames and keyTypes are parallel lists from the "keynames" and "keytypes" options,
		/// filled only when both lists have the same length; writeProperty uses them to build
		/// keyUri.
		/// </summary>
		private yfA<string> keyNames = new yfA<string>();
		private yfA<string> keyTypes = new yfA<string>();
		/// <summary>
		/// Names of properties whose type setType read as "#Collection(...)"; their values
		/// accumulate as one JSON array or one XML element list instead of a scalar.
		/// </summary>
		private yfA<string> collectionNames = new yfA<string>();
		public bool cej = false;
		public bool y = false;
		/// <summary>
		/// Output style for collection values, "json" or "xml"; s sets it to match the input format
		/// only when it is still empty, so a caller can preset it.
		/// </summary>
		public string B = "";
		private yfA<ydA> rows = new yfA<ydA>();
		private ydA currentRow = null;
		/// <summary>
		/// -1 outside a properties element; J raises it for each nested element inside one so
		/// nested names join with "_", and U lowers it again.
		/// </summary>
		private int depth = -1;
		private string propertyName = "";
		public yxL(yLx owner)
		{
			cdv=owner;
			currentRow=cdv.gL();
		}
		public void s(string data, string contentType)
		{
			// tableHref begins every key URI, so a trailing "/" is removed before "(" is appended;
			// for example "Items/" becomes "Items".
			this.tableHref=cdv.Tq("tablehref");
			if(!nG(this.tableHref) && this.tableHref.EndsWith("/"))
			{
				this.tableHref=this.tableHref.Substring(0,(this.tableHref.Length-1)-(0));
			}
			// Any content type without "json", including an empty one, is parsed as XML.
			if(!nG(contentType) && contentType.ToLower().Contains("json"))
			{
				format="JSON";
			}
			else
			{
				format="XML";
			}
			if(format.ToUpper().Equals("XML"))
			{
				if(B.Equals(""))
				{
					B="xml";
				}
				xmlParser.v(this);
				xmlParser.P(false);
				xmlParser.d(false);
				xmlParser.j(data);
				// The last entry has no following entry start to flush it, so it is added here
				// once parsing ends.
				if(entryPending)
				{
					addRow();
				}
				// A collected error message takes priority, then a stored ygA is rethrown
				// unchanged, and any other exception is wrapped as a 500 ygA.
				if(this.error!=null)
				{
					if(!this.errorMessage.Equals(""))
					{
						throw new ygA("500",this.errorMessage);
					}
					if(this.error is ygA)
					{
						throw (ygA)this.error;
					}
					throw new ygA("500",me(this.error));
				}
			}
			else
			{
				if(format.ToUpper().Equals("JSON"))
				{
					if(B.Equals(""))
					{
						B="json";
					}
					if(!cdv.Tq("keynames").Equals(""))
					{
						string[] names=kR(cdv.Tq("keynames"),',');
						string[] types=kR(cdv.Tq("keytypes"),',');
						if(names.Length==types.Length)
						{
							for(int j=0; j<names.Length; j++)
							{
								keyNames.Add(names[j]);
								keyTypes.Add(types[j]);
							}
						}
					}
					if(!cdv.Tq("expand").Equals(""))
					{
						string expand = cdv.Tq("expand");
						// Removes each parenthesised part from the expand list:
						// "Orders(x),Customer" gives head "Orders" and rest ",Customer", which
						// yields "Orders,Customer". A "(" at index 0 ends the loop.
						while(expand.IndexOf('(')>0)
						{
							string head = expand.Substring(0, (expand.IndexOf('(') - 0));
							string rest = "";
							int close = expand.IndexOf(')');
							if(close>expand.IndexOf('(') && close<expand.Length-1)
							{
								rest=expand.Substring(close+1, expand.Length - close-1);
							}
							expand=head+rest;
						}
						expandNames=kR(expand, ',');
					}
					else
					{
						this.expandNames=new string[]{};
					}
					jsonParser.i(this);
					jsonParser.u(false);
					jsonParser.A(data);
					if(entryPending)
					{
						// The key URI of the final JSON entry is still open and gets its ")"
						// before that entry is stored as entry id.
						if(!keyUri.Equals(""))
						{
							keyUri+=")";
							this.setValue("entry","id",keyUri);
							keyUri="";
						}
						addRow();
					}
					if(this.error!=null)
					{
						if(!this.errorMessage.Equals(""))
						{
							throw new ygA("500",this.errorMessage);
						}
						if(this.error is ygA)
						{
							throw (ygA)this.error;
						}
						throw new ygA("500",me(this.error));
					}
				}
				else
				{
					throw new ygA("500","Formats other than XML, Atom, or JSON are not supported at this time.");
				}
			}
			// Rows reach the owner only here, after a parse that threw nothing; when a count was
			// read, every row also gets odata:count.
			for(int j=0; j<rows.c(); j++)
			{
				ydA row = cdv.gg();
				row.Ty(rows.G(j));
				if(count >= 0)
				{
					row.Ig("odata:count",""+count);
				}
				cdv.ge();
			}
		}
		public void RV(string text)
		{
		}
		public void Rx(string text)
		{
		}
		public void Ok(int code, string text)
		{
		}
		public void OC(string name, string[] values)
		{
		}
		public void Rq(string text)
		{
		}
		public void RI(string text)
		{
		}
		public void RR(string text)
		{
		}
		public void OZ(string name, string value)
		{
		}
		public void Vq(string name, string value)
		{
		}
		public void J(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			// Inside properties, nested element names are joined with "_": for
			// <d:Address><d:City>, depth goes 0 then 1, and propertyName goes "Address" then
			// "Address_City".
			if(inProperties)
			{
				this.currentPath=this.currentPath+"/"+this.stripPrefix(qualifiedName);
				depth++;
				if(depth>0)
				{
					propertyName=propertyName+"_"+this.stripPrefix(qualifiedName);
				}
				else
				{
					propertyName=this.stripPrefix(qualifiedName);
				}
			}
			else
			{
				this.currentPath=this.currentPath+"/"+this.stripPrefix(qualifiedName);
			}
			// Creating a placeholder error switches IC into collecting the text of these message
			// elements.
			if((this.currentPath.Equals("/error/message") || this.currentPath.Equals("/error/innererror/message") || this.currentPath.Equals("/entry/content/properties/error/message") || this.currentPath.Equals("/entry/content/properties/error/innererror/message")) && this.error==null)
			{
				this.error=new System.Exception();
			}
			// A new element starts a fresh value, except while a collection is being collected
			// across its child elements.
			if(collectionPath.Equals(""))
			{
				currentValue="";
			}
			// A feed link with rel="next" becomes meta:nextpage.
			if(this.currentPath.Equals("/feed/link") && xmlParser.B("rel").Equals("next") && !xmlParser.B("href").Equals(""))
			{
				this.setValue("meta","nextpage",nj(xmlParser.B("href")));
			}
			else
			{
				// The start of a new entry flushes the previous pending one before recording this
				// entry's etag attribute.
				if(this.currentPath.Equals("/feed/entry") || this.currentPath.Equals("/entry") || this.currentPath.Equals("/inline/feed/entry") || this.currentPath.Equals("/inline/entry"))
				{
					entryPath=this.currentPath;
					if(entryPending)
					{
						addRow();
						entryPending=false;
					}
					this.setValue("entry","entry@etag",xmlParser.B("etag"));
				}
			}
			if(!entryPath.Equals(""))
			{
				// A link's title names the expanded property, and a nested inline element starts
				// capturing its content, including the inline tag itself.
				if(this.currentPath.Equals(entryPath+"/link"))
				{
					this.inlineName=xmlParser.B("title");
				}
				else
				{
					if(this.currentPath.Equals(entryPath+"/link/inline"))
					{
						inInline=true;
					}
				}
				if(inInline)
				{
					appendStartTag(qualifiedName);
				}
				// The first properties element found under an entry sets propertiesPath, which
				// then stays the same for the rest of the document.
				if(this.propertiesPath.Equals("") && (this.currentPath.Equals(entryPath+"/content/properties") || this.currentPath.Equals(entryPath+"/properties")))
				{
					this.propertiesPath=this.currentPath;
				}
				if(this.currentPath.Equals(this.propertiesPath))
				{
					inProperties=true;
				}
				else
				{
					// A property element takes its type attribute through setType; without one it
					// defaults to Edm.String, which writeProperty reads for date conversion.
					if(inProperties && !qualifiedName.Equals("m:properties"))
					{
						if(!xmlParser.B("type").Equals(""))
						{
							setType(qualifiedName,xmlParser.B("type"));
						}
						else
						{
							currentType="Edm.String";
						}
					}
				}
				if(collectionNames.Contains(qualifiedName))
				{
					collectionPath=this.currentPath;
					if(B.Equals("json"))
					{
						currentValue+="[";
					}
					else
					{
						currentValue=currentValue+"<d:"+this.stripPrefix(qualifiedName)+" m:type=\"#Collection("+currentType+")\">\r\n";
					}
				}
			}
			// The null attribute is read on every start tag; writeProperty skips a property whose
			// value is "true".
			nullValue=xmlParser.B("null");
		}
		public void U(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			// Closing the collection element writes the whole collected value. Other property
			// elements are written unless u(xmlParser) holds or a collection is still open.
			if(inProperties && !qualifiedName.Equals("m:properties"))
			{
				if(!collectionPath.Equals("") && this.currentPath.Equals(collectionPath))
				{
					collectionPath="";
					writeProperty(qualifiedName);
				}
				else
				{
					if(!u(xmlParser) && collectionPath.Equals(""))
					{
						writeProperty(propertyName);
					}
				}
			}
			// Pops the last path segment so currentPath again names the parent.
			this.currentPath=this.currentPath.Substring(0,(this.currentPath.LastIndexOf('/')-0));
			// A direct child of an entry, such as id or title, is stored under the entry prefix
			// with its text.
			if(this.currentPath.Equals("/feed/entry") || this.currentPath.Equals("/entry") || this.currentPath.Equals("/inline/feed/entry") || this.currentPath.Equals("/inline/entry"))
			{
				this.setValue("entry",qualifiedName,currentValue);
			}
			else
			{
				if(yfr.r(qualifiedName,"m:count"))
				{
					// int.Parse throws on non-numeric count text, so the error leaves U instead of
					// being stored.
					count=int.Parse(currentValue);
				}
				else
				{
					// An entry closing at feed or document level is only marked pending; the next
					// entry start or the end of s stores it.
					if((this.currentPath.Equals("/feed") || this.currentPath.Equals("") || this.currentPath.Equals("/inline/feed") || this.currentPath.Equals("/inline")) && qualifiedName.Equals("entry"))
					{
						entryPending=true;
					}
				}
			}
			if(inProperties)
			{
				if(depth>0)
				{
					propertyName=propertyName.Substring(0,(propertyName.LastIndexOf('_')-0));
				}
				else
				{
					propertyName="";
				}
				depth--;
				if(qualifiedName.Equals("m:properties"))
				{
					inProperties=false;
				}
			}
			// The closing tag is added to the inline text, and when m:inline itself closes the
			// whole text is stored as Inline plus the link title without its prefix.
			if(inInline)
			{
				inlineContent.Tk("</"+qualifiedName+">");
				if(qualifiedName.Equals("m:inline"))
				{
					this.setValue("","Inline"+this.stripPrefix(inlineName),inlineContent.ToString());
					inlineName="";
					inlineContent.A(0);
					inInline=false;
				}
			}
		}
		public void OM(int code, string text)
		{
		}
		public void OR(string name, int position, string text)
		{
		}
		public void Ob(int code, string text)
		{
		}
		public void Op(string name, string value)
		{
		}
		public void Oa(string name, bool[] flags)
		{
		}
		public void T(string name, string publicId, string systemId, string notation, string value, bool flag)
		{
		}
		public void Og(string name, int position, string text)
		{
		}
		public void RO(string key)
		{
			// Slashes inside a key become "_" so that one key never adds more than one path level.
			if(key.IndexOf('/')==-1)
			{
				this.currentPath=this.currentPath+"/"+key;
			}
			else
			{
				this.currentPath=this.currentPath+"/"+key.Replace('/','_');
			}
			if((this.currentPath.Equals("/json/odata.error") || this.currentPath.Equals("/json/error")) && this.error==null)
			{
				this.error=new System.Exception();
			}
			string name = this.currentPropertyName();
			if(!this.collectionNames.Contains(name))
			{
				currentValue="";
			}
			// These keys hold the results, as "d/results", "d" or "value"; their path becomes the
			// base for detecting entries.
			if(this.currentPath.Equals("/json/d/results") || this.currentPath.Equals("/json/d") || this.currentPath.Equals("/json/value"))
			{
				entryPath=this.currentPath;
			}
			else
			{
				// When cej or y is set, the root JSON object itself is read as the only entry,
				// with its properties directly under "/json".
				if((this.cej || this.y) && this.currentPath.Equals("/json") && (this.entryPath.Length<this.currentPath.Length))
				{
					entryPath="/";
					propertiesPath="/json";
				}
				else
				{
					// An array element arrives as an empty key directly under entryPath: for
					// entryPath "/json/value", the path "/json/value/" has its last "/" at index
					// 11, which equals the length of entryPath.
					if(!this.entryPath.Equals("") && (this.currentPath.LastIndexOf('/')==this.entryPath.Length))
					{
						if((this.cej || this.y) && this.currentPath.StartsWith(this.entryPath))
						{
							propertiesPath=this.entryPath;
						}
						else
						{
							propertiesPath=this.currentPath;
						}
						// The start of the next array element closes the open key URI and stores
						// the previous entry.
						if((this.entryPending && key.Equals("")))
						{
							if(!keyUri.Equals(""))
							{
								keyUri+=")";
								this.setValue("entry","id",keyUri);
								keyUri="";
							}
							addRow();
							entryPending=false;
						}
					}
					else
					{
						// A key already known as a collection starts collecting, either as "[" or
						// as an XML wrapper carrying the element type.
						if(collectionNames.Contains(key) && collectionPath.Equals(""))
						{
							collectionPath=this.currentPath;
							if(B.Equals("json"))
							{
								currentValue+="[";
							}
							else
							{
								currentValue=currentValue+"<d:"+key+" m:type=\"#Collection("+currentType+")\">\r\n";
							}
						}
						else
						{
							// A direct property of the entry that appears in the expand list
							// starts capturing its JSON text.
							if(this.currentPath.Equals(this.propertiesPath+"/"+key) && !key.Equals(""))
							{
								if(isExpanded(key))
								{
									inlineContent.Tk("");
									inInline=true;
									inlineName=key;
								}
							}
							else
							{
								// Inside an inline section the JSON text is rebuilt from the keys.
								// An empty key opens an object, a key right after another key
								// opens a nested object and records the outer key, and any other
								// key is written as "name": .
								if(inInline)
								{
									if(key.Equals(""))
									{
										inlineContent.Tk("{\r\n");
										afterKey=false;
									}
									else
									{
										if(!lastJsonKey.Equals("") && this.afterKey)
										{
											inlineContent.Tk("{\r\n\""+key+"\": ");
											openKeys.Y(lastJsonKey,openKeys.c());
											lastJsonKey=key;
										}
										else
										{
											if(key.Equals("results") && inlineContent.ToString().Equals("{\r\n\"d\" : [\r\n"))
											{
												inlineContent.A(0);
												inlineContent.Tk("{\r\n\"d\" : { \"results\": [\r\n");
											}
											else
											{
												if(inlineContent.B()==12 && inlineContent.ToString().Equals("{\r\n\"d\" : [\r\n"))
												{
													inlineContent.A(0);
													inlineContent.Tk("");
												}
												inlineContent.Tk("\""+key+"\": ");
											}
											lastJsonKey=key;
											afterKey=true;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		public void IZ(string key)
		{
			// Closing any key ends the "key just opened" state that RO uses to detect nested
			// objects.
			afterKey=false;
			string name = this.currentPropertyName();
			if(!currentValue.Equals("") && !this.collectionNames.Contains(name))
			{
				currentValue=this.trimQuotes(this.currentValue);
			}
			if(this.currentPath.Equals("/json/d/__next") || this.currentPath.Equals("/json/odata.nextLink") || this.currentPath.Equals("/json/@odata.nextLink"))
			{
				// A relative next link is prefixed with cdy before it is stored as meta:nextpage.
				if(!currentValue.ToLower().StartsWith("http"))
				{
					currentValue=cdy+currentValue;
				}
				this.setValue("meta","nextpage",currentValue);
			}
			else
			{
				if(this.currentPath.Equals("/json/d/__count") || this.currentPath.Equals("/json/@odata.count"))
				{
					this.count=int.Parse(currentValue);
				}
			}
			// An id from metadata is stored only if hasEntryId finds none; a key URI built from
			// keynames can also set entry id when the entry is flushed.
			if(this.currentPath.Equals(this.propertiesPath+"/__metadata/uri") || this.currentPath.Equals(this.propertiesPath+"/__metadata/id") || this.currentPath.Equals(this.propertiesPath+"/@odata.id"))
			{
				if(!hasEntryId())
				{
					this.setValue("entry","id",currentValue);
				}
			}
			else
			{
				if(this.currentPath.Equals(this.propertiesPath+"/__metadata/etag") || this.currentPath.Equals("/json/d/@odata.etag") || this.currentPath.Equals(this.propertiesPath+"/@odata.etag"))
				{
					this.setValue("entry","entry@etag",currentValue);
				}
				else
				{
					// A value that is not empty, not "null", not "[]" and not a type annotation is
					// written as a property once the path test passes, and it marks the entry
					// pending.
					if(!this.propertiesPath.Equals("") && !key.Equals("") && !yfr.i(this.currentPath,0,this.currentPath.LastIndexOf('/')).StartsWith(this.propertiesPath) && !currentValue.Equals("") && !currentValue.Equals("null") && !currentValue.Equals("[]") && !key.EndsWith("@odata.type"))
					{
						writeCurrentProperty();
						entryPending=true;
					}
				}
			}
			if(inInline)
			{
				if(inlineContent.B()==inlineContent.Y(",")+1)
				{
					inlineContent.A(inlineContent.B()-1);
					inlineContent.Tk("\r\n");
				}
				// Inside inline text, an array element or a recorded nested key closes with "},".
				// When the expanded property itself ends, the closing brackets are chosen by how
				// its text began, and the text is stored as Inline plus the key.
				if(key.Equals(""))
				{
					inlineContent.Tk("},");
				}
				else
				{
					if(openKeys.c()>0 && key.Equals(openKeys.A()))
					{
						openKeys.v(openKeys.c()-1);
						inlineContent.Tk("},");
					}
					else
					{
						if(key.Equals(this.inlineName) && this.currentPath.Equals(this.propertiesPath+"/"+key))
						{
							if(inlineContent.ToString().StartsWith("{\r\n\"d\" : { \"results\": [\r\n"))
							{
								inlineContent.Tk("]\r\n}");
								inlineContent.Tk("\r\n}");
							}
							else
							{
								if(inlineContent.ToString().StartsWith("{\r\n\"d\" : [\r\n"))
								{
									inlineContent.Tk("]\r\n}");
								}
								else
								{
									inlineContent.Tk("}\r\n}");
								}
							}
							this.setValue("","Inline"+inlineName,inlineContent.ToString());
							inlineName="";
							inlineContent.A(0);
							inInline=false;
						}
						else
						{
							inlineContent.Tk(",");
						}
					}
				}
			}
			// Leaving a collection, or leaving the key that names the current property, clears
			// both the value and the collection state.
			if((!this.collectionNames.Contains(name) && this.currentPath.Equals(this.collectionPath)) || key.Equals(name))
			{
				currentValue="";
				collectionPath="";
			}
			this.currentPath=yfr.i(this.currentPath,0,this.currentPath.LastIndexOf('/'));
		}
		public void IC(byte[] data)
		{
			try
			{
				if(this.error==null)
				{
					// While no error is recorded, text goes to the inline buffer if capturing, and
					// to currentValue otherwise.
					if(inInline)
					{
						inlineContent.Tk(kf(data, this.cdx));
					}
					else
					{
						if(currentValue!=null)
						{
							if(format.Equals("JSON"))
							{
								string name = this.currentPropertyName();
								if(this.collectionNames.Contains(name))
								{
									// JSON collection items are joined with commas. The length
									// test skips the comma after the opening "[", so "[" then "1"
									// then "2" gives "[1,2". Items that are "null" are dropped.
									string text = kf(data, this.cdx);
									if(!text.Equals("null"))
									{
										if(B.Equals("json"))
										{
											if(currentValue.Length>1)
											{
												currentValue+=",";
											}
											currentValue+=text;
										}
										else
										{
											text=E(nX(text));
											// "/Date(...)/" values are converted through
											// formatDate before they are stored.
											if(text.StartsWith("/Date(") && text.EndsWith(")/"))
											{
												text=this.formatDate(text);
											}
											currentValue=currentValue+"  <m:element>"+nU(text)+"</m:element>\r\n";
										}
									}
								}
								else
								{
									string text = E(nX(kf(data, this.cdx)));
									if(text.StartsWith("/Date(") && text.EndsWith(")/"))
									{
										text=this.formatDate(text);
									}
									currentValue+=text;
									// An "@odata.type" annotation sets the type of the property it
									// names, which can register that property as a collection.
									if(name.EndsWith("@odata.type"))
									{
										this.setType(name,text);
									}
								}
							}
							else
							{
								// For XML input, only "_element" children of an open collection
								// add to its value.
								if(!this.collectionPath.Equals(""))
								{
									string name = this.currentPropertyName();
									if(name.EndsWith("_element"))
									{
										if(B.Equals("json"))
										{
											string text = nj(kf(data, this.cdx));
											if(currentValue.Length>1)
											{
												currentValue+=",";
											}
											currentValue+=nW(text);
										}
										else
										{
											currentValue=currentValue+"  <m:element>"+kf(data, this.cdx)+"</m:element>\r\n";
										}
									}
								}
								else
								{
									currentValue+=nj(kf(data, this.cdx));
								}
							}
						}
					}
				}
				else
				{
					// Once an error is recorded, only text at known error-message paths is
					// collected, one line each, for s to throw.
					if((this.currentPath.Equals("/json/odata.error/message/value") || this.currentPath.Equals("/json/odata.error/innererror/value") || this.currentPath.Equals("/json/error/message") || this.currentPath.Equals("/json/error/innererror/value") || this.currentPath.Equals("/json/odata.error/innererror/message") || this.currentPath.Equals("/error/message") || this.currentPath.Equals("/error/innererror/message") || this.currentPath.Equals("/entry/content/properties/error/message") || this.currentPath.Equals("/entry/content/properties/error/innererror/message")) && !kf(data, this.cdx).Equals(""))
					{
						if(format.Equals("JSON"))
						{
							this.errorMessage=this.errorMessage+this.trimQuotes(nX(kf(data, this.cdx)))+"\r\n";
							error=new System.Exception();
						}
						else
						{
							this.errorMessage=this.errorMessage+nj(kf(data, this.cdx))+"\r\n";
							error=new System.Exception();
						}
					}
				}
			}
			catch(System.Exception ex)
			{
				// Any exception clears the value and is kept for s to rethrow after parsing.
				currentValue="";
				error=ex;
			}
		}
		/// <summary>
		/// Stores a value under prefix:name# with any namespace prefix removed from the name; an
		/// empty prefix becomes "odata". It does nothing after an error, and records its own
		/// failures.
		/// </summary>
		private void setValue(string prefix, string name, string value)
		{
			try
			{
				if(this.error==null)
				{
					name=this.stripPrefix(name);
					name=nQ(name);
					if(prefix.Equals(""))
					{
						prefix="odata";
					}
					currentRow.Ig(prefix+":"+name+"#",value);
				}
			}
			catch(System.Exception ex)
			{
				error=ex;
			}
		}
		/// <summary>
		/// Any exception while looking up entry:id counts as not found.
		/// </summary>
		private bool hasEntryId()
		{
			bool found = false;
			try
			{
				if(cdv.gg().TN("entry:id")>0)
				{
					found=true;
				}
			}
			catch(System.Exception)
			{
			}
			return found;
		}
		/// <summary>
		/// Moves currentRow into rows and starts the next row from cdv.gL(); it is skipped once an
		/// error is recorded.
		/// </summary>
		private void addRow()
		{
			try
			{
				if(this.error==null)
				{
					rows.Add(currentRow);
					currentRow=cdv.gL();
				}
			}
			catch(System.Exception ex)
			{
				error=ex;
			}
		}
		private void writeCurrentProperty()
		{
			writeProperty("");
		}
		private void writeProperty(string name)
		{
			// A property with null="true" or an empty value is skipped, but currentValue is still
			// cleared at the end.
			if(!nullValue.ToLower().Equals("true") && !currentValue.Equals(""))
			{
				if(name.Equals(""))
				{
					name=this.currentPropertyName();
				}
				string value = currentValue;
				if(collectionNames.Contains(name))
				{
					// A collection is closed here; if it has no items, "[]" in JSON style or no
					// m:element in XML style, its value becomes null.
					if(B.Equals("json"))
					{
						value+="]";
						if(value.Equals("[]"))
						{
							value=null;
						}
					}
					else
					{
						value=value+"</d:"+this.stripPrefix(name)+">";
						if(value.IndexOf("<m:element>")==-1)
						{
							value=null;
						}
					}
				}
				else
				{
					if(currentType.Equals("Edm.DateTime") || currentType.Equals("Edm.DateTimeOffset"))
					{
						try
						{
							// A failed date conversion stores a ygA naming the property, which s
							// later rethrows unchanged.
							value=A(currentValue);
						}
						catch(System.Exception)
						{
							error=new ygA("datetime","Unable to determine the DateTime value of "+name+". The value returned was: "+currentValue);
						}
					}
				}
				this.setValue("properties",name,value);
				currentType="";
				// For key properties, currentValue is rewritten as an OData key literal after it
				// has already been stored, so only keyUri sees the suffix or quotes. Int32, Int16
				// and Boolean stay bare, and unlisted types keep the value as it is.
				if(keyNames.Contains(name))
				{
					string type = keyTypes.G(keyNames.IndexOf(name));
					if(!type.Equals("Edm.Int32") && !type.Equals("Edm.Int16") && !type.Equals("Edm.Boolean"))
					{
						if(type.Equals("Edm.Int64"))
						{
							currentValue=nA(currentValue)+"l";
						}
						else
						{
							if(type.Equals("Edm.Decimal"))
							{
								currentValue=nA(currentValue)+"m";
							}
							else
							{
								if(type.Equals("Edm.Double"))
								{
									currentValue=nA(currentValue)+"d";
								}
								else
								{
									if(type.Equals("Edm.Single") || type.Equals("Edm.Float"))
									{
										currentValue=nA(currentValue)+"f";
									}
									else
									{
										if(type.Equals("Edm.Binary"))
										{
											currentValue="X'"+nA(currentValue)+"'";
										}
										else
										{
											if(type.Equals("Edm.Guid"))
											{
												currentValue="guid'"+nA(currentValue)+"'";
											}
											else
											{
												if(type.Equals("Edm.DateTime"))
												{
													currentValue="datetime'"+nA(currentValue)+"'";
												}
												else
												{
													if(type.Equals("Edm.Time"))
													{
														currentValue="time'"+nA(currentValue)+"'";
													}
													else
													{
														if(type.Equals("Edm.DateTimeOffset"))
														{
															currentValue="datetimeoffset'"+nA(currentValue)+"'";
														}
														else
														{
															if(type.StartsWith("Edm.Geography"))
															{
																currentValue="geography'"+nA(currentValue)+"'";
															}
															else
															{
																if(type.Equals("Edm.String"))
																{
																	currentValue="'"+nA(currentValue)+"'";
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// keyUri grows as tableHref(name=value,name=value and gets its ")" when the
					// entry is flushed.
					if(keyUri.Equals(""))
					{
						keyUri=this.tableHref;
						keyUri=keyUri+"("+nA(name)+"="+currentValue;
					}
					else
					{
						keyUri=keyUri+","+nA(name)+"="+currentValue;
					}
				}
			}
			currentValue="";
		}
		/// <summary>
		/// Rebuilds an opening XML tag for inline content, copying the parser's attributes by
		/// index.
		/// </summary>
		private void appendStartTag(string name)
		{
			inlineContent.Tk("<"+name);
			for(int j=0; j<xmlParser.l(); j++)
			{
				inlineContent.Tk(" "+xmlParser.u(j)+"=\""+xmlParser.r(j)+"\"");
			}
			inlineContent.Tk(">");
		}
		/// <summary>
		/// Keeps the text after the last ':', so "m:count" becomes "count".
		/// </summary>
		private string stripPrefix(string name)
		{
			string result;
			if(name.IndexOf(':')!=-1)
			{
				result=yfr.u(name, name.LastIndexOf(':') + 1);
			}
			else
			{
				result=name;
			}
			return result;
		}
		private string trimQuotes(string value)
		{
			string result;
			if(value.IndexOf('"')==0 && value.IndexOf('"')==value.Length-1)
			{
				result=value.Substring(1,(value.Length-1)-(1));
			}
			else
			{
				result=value;
			}
			return result;
		}
		private bool isExpanded(string name)
		{
			bool found = false;
			name=name.ToLower();
			for(int j=0; j<expandNames.Length; j++)
			{
				if(expandNames[j].ToLower().Equals(name))
				{
					found=true;
					break;
				}
			}
			return found;
		}
		private string formatDate(string value)
		{
			string result = yJr.z(value).Q("");
			return result;
		}
		private void setType(string name, string type)
		{
			if(type.IndexOf("#Collection(")==0)
			{
				type=type.Substring(12,(type.Length-1)-(12));
				if(name.IndexOf('@')>0)
				{
					name=name.Substring(0,(name.IndexOf('@')-0));
				}
				if(!collectionNames.Contains(name))
				{
					collectionNames.Add(name);
				}
			}
			if(type.IndexOf('.')==-1)
			{
				type="Edm."+type;
			}
			this.currentType=type;
		}
		/// <summary>
		/// Returns the part of currentPath after propertiesPath, run through yIA.K with "/" and
		/// "_", with trailing underscores removed; it is empty outside properties.
		/// </summary>
		private string currentPropertyName()
		{
			string name = "";
			if(this.currentPath.StartsWith(this.propertiesPath) && (this.currentPath.Length>this.propertiesPath.Length))
			{
				name=yIA.K(yfr.u(this.currentPath,this.propertiesPath.Length+1),"/","_");
				while(name.IndexOf('_')==name.Length-1)
				{
					name=name.Substring(0,(name.Length-1)-(0));
				}
			}
			string result = name;
			return result;
		}
	}
}

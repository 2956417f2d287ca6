using calrebex;
using System;

namespace calrebex
{
	/// <summary>
	/// Handles parser events and maps element and attribute paths to row values.
	/// </summary>
	internal class CBS:calrebex.CBq , calrebex.Tq {
		
		protected internal System.Exception n=null;
		protected internal calrebex.CRP cqi;
		protected internal calrebex.CRP a;
		protected internal calrebex.CRk<string,calrebex.CRF<string>> cqj;
		
		protected internal calrebex.CRk<string,string> cqk;
		protected internal calrebex.CRk<string,string> cql;
		protected internal calrebex.CDl<calrebex.CwF> cqm=null;
		protected internal calrebex.CDl<calrebex.CwF> W=null;
		
		// Calc repeating values
		protected internal calrebex.CDl<calrebex.CRP> cqn=null;
		protected internal int P=-1;
		protected internal calrebex.CwF cqo=null;
		protected internal calrebex.CwF Y=null;
		protected internal calrebex.CDM cqp=null;
		protected internal calrebex.CDM cqq=null;
		protected internal calrebex.CDM H=null;
		protected internal calrebex.CRF<int> cqr=null;
		protected internal calrebex.CRF<int> R=null;
		protected internal calrebex.CRF<int> x=null;
		protected internal string r="";
		protected internal string Q="";
		protected internal string E="";
		protected internal string cqs="";
		protected internal int s=0;
		protected internal int cqt=0;
		protected internal bool cqu=false;
		protected internal bool I=false;
		
		public bool c=true;
		
		protected internal calrebex.CDM O=new calrebex.CDM();
		
		protected internal bool y=false;
		
		protected internal string J=null;
		
		protected internal bool cqv=false;

		internal calrebex.CRP cqw;
		
		internal calrebex.CRk<string,calrebex.CDM> cqx;
		internal calrebex.CRk<string,calrebex.CDM> K;	
		internal calrebex.CRk<string,calrebex.CDM> cqy;
		private string valueSeparator = "|";
		private char pathSeparator='_';
		
		private string outputMode="";
		private calrebex.CRP originalPaths=null;
		private bool inOriginal=false;
		private calrebex.CDM originalPath=null;
		protected internal calrebex.CRF<int> crd=null;
		private calrebex.CBv xmlBuilder=null;
		private calrebex.CBj jsonBuilder=null;
		protected internal calrebex.Cgv crg;
		internal calrebex.CSF w;

		private void CountRepeat(string name) {
			// cqn keeps one map per depth from sibling name to occurrence count; P is the current
			// depth.
			P++;

			if (y) {
				// With y set, counts are kept per prefixed name, so "a:item" and "b:item" are
				// counted apart.
				name=cqs+":"+name;
			}
			
			// in case objects exist from prev document, clear w/o destroying existing objects.
			if (cqn.T() < P) {
				cqn.Add(new calrebex.CRP());
			} else if (P < cqn.T()) {
				for (int level=P; level<cqn.T(); level++) {
					cqn.I(level).Clear();
				}
			}
			
			// The row element itself is never numbered, so its path never gets a predicate.
			if (cqp.ToString().Equals(r) || cqp.ToString().Equals(Q)) {
				cqt=0;
				return;
			}
			
			int count=0;
						
			// Lookup the number of items with this path.
			if (cqn.I(P-1).ContainsKey(name)) {
				count=(int)(cqn.I(P-1).f(name));
				count++;
				cqn.I(P-1).Y(name,count);
			} else {
				cqn.I(P-1).Y(name,count);
			}
			
			cqt=count;
			
			// If this element is repeating, update the xpaths  w/ repeating row instance.
			if (cqt>0) {
				if (cqv) {
					// Update repeated elem.
					cqp.yF("[").yF(cqt).yF("]");
				}
				if (inOriginal) {
					originalPath.yF("[").yF(cqt).yF("]");
				}
			}
		} // CountRepeat

		/// <summary>
		/// Replaces the current path component delimiter in the xpath.
		/// </summary>
		/// <param name="path">The xpath to process.</param>
		/// <returns>The new xpath.</returns>
		private string BuildColumnName(string path) {
			// Inside a row, the column is built from the path below the row path instead of the
			// argument.
			if (I) {
				if (Q.Length<=cqq.S()) {
					path=calrebex.CDS.m(cqq,r.Length+1);
				}
			} else if (cqu) {
				int length=r.Length;
				if (length==1 && r.Equals("/")) {
					path=calrebex.CDS.m(cqp,length);
				} else if (length < cqp.S()) {
					path=calrebex.CDS.m(cqp,length+1);
				}
			}
			
			char[] chars = new char[path.Length];
			
			int count=0;
			
			// filter out the slashes and [] notation.
			for (int k=0; k<path.Length; k++) {
				char ch=path[k];
				
				// convert the path delimeters
				if (ch=='/' || ch=='[') {
					chars[count]=pathSeparator;
					count++;
				// eliminate current dir and end with only "]"
				} else if (ch=='.' || ch==']') {
				} else {
					chars[count]=ch;
					count++;
				}
			}
			
			string result=new string(chars,0,count);

			return result;
		} // BuildColumnName

		/// <summary>
		/// Prepends the prefix J to the xpath if set.
		/// This is used by the calling classes for name mangling.
		/// </summary>
		/// <param name="path">The basic xpath to append the prefix to.</param>
		/// <returns>The complete xpath with the proper prefix.</returns>
		private string ApplyPrefix(string path) {
			string result=path;
			// No prefix when J is null, when CnO.XP(J) holds, or when the path already holds ':';
			// J "ns" and "a_b" give "ns:a_b".
			if (!(J==null || calrebex.CnO.XP(J) || path.IndexOf(':')!=-1)) {
				result=J+":"+path;
			}
			return result;
		} // ApplyPrefix

		/// <summary>
		/// Appends text to the current element value.
		/// </summary>
		/// <param name="text">The text.</param>
		public void al(string text) {
			// After the first recorded exception, every event is ignored, so n keeps the first
			// failure.
			if (n!=null) {
				return;
			}
			try {
				O.yF(calrebex.CnO.Xk(text));
			} catch (System.Exception ex) {
				n=ex;
			} // try
		} // al

		/// <summary>
		/// Process an element tag ( not an attribute ).
		/// </summary>
		/// <param name="localName">Start element ( local element name only )</param>
		public void v(string namespaceUri,string localName,string qualifiedName,bool isEmpty) {
			if (n!=null) {
				return;
			}

			int colon=qualifiedName.IndexOf(':');
			if (y && colon>0) {
				cqs=calrebex.CDS.A(qualifiedName,0,colon);
			}
			
			colon=localName.IndexOf(':');
			if (colon>0) {
				localName=calrebex.CDS.W(localName,colon+1);
			}
			
			try {
				s=w.z().K();
			
				// The * xpath identifies repeating child elements.
				string repeatPath=cqp.ToString()+"/*";
				// Previous lengths are pushed on cqr, R and x so B can cut each path back; pushes
				// and pops must stay paired.
				cqr.Add(cqp.S());
				cqp.yF("/").yF(localName);
				
				R.Add(cqq.S());
				cqq.yF("/").yF(localName);
				
				x.Add(H.S());
				H.yF("/").yF(localName);

				string path=cqp.ToString();
				string plainPath=cqq.ToString();

				// Support the original format
				if (inOriginal) {
					crd.Add(originalPath.S());
					originalPath.yF("/").yF((y && !calrebex.CnO.XP(cqs) ? cqs+":" : "")).yF(localName);
				}
				
				// Count the repeating elements
				if (cqv || inOriginal) {
					CountRepeat(localName);
				}

				if (!cqu) {
					if (cql.ContainsKey(repeatPath)) {
						E=repeatPath;
						H.f(0);
						x.Clear();
						x.E((System.Collections.ICollection)cqr);
						x.Add(cqp.S());
						H.yF(repeatPath);
						r=plainPath;
						cqu=true;
					} else if (cqk.ContainsKey(path) || cqk.ContainsKey(plainPath)) {
						cqu=true;
						r=plainPath;
					} // if
				} // if

				if (plainPath.Equals(Q)) {
					I=true;
				}

				// Capture of the original text starts only inside a row, at the first path listed
				// in originalPaths, with a fresh builder for the output mode.
				if (!inOriginal && cqu && originalPaths.r () > 0) {
					if (originalPaths.ContainsKey (plainPath) || originalPaths.ContainsKey(H.ToString())) {
						inOriginal = true;
						originalPath.f(0);
						crd.Clear();
						crd.Add(originalPath.S());
						originalPath.yF("/").yF((y && !calrebex.CnO.XP(cqs) ? cqs+":" : "")).yF(localName);
						if (!cqv) {
							CountRepeat(localName);
						} else if (cqt>0) {
							originalPath.yF("[").yF(cqt).yF("]");
						}
						
						if (outputMode.Equals(h)) {
							xmlBuilder=new calrebex.CBv();
							xmlBuilder.E(false);
						} else if (outputMode.Equals(G)) {
							jsonBuilder=new calrebex.CBj();
							jsonBuilder.A(true);
							jsonBuilder.g(true);
						}
					}
				}
				
				for (int k=0; k<s; k++)	{
					string column=null;
					string attributePath=path+"@"+w.o(k);

					// Outside a row, mapped attribute values are collected into per-column lists
					// in cqj instead of being written.
					if (cqi.ContainsKey(attributePath)) {
						column=(string)cqi.f(attributePath);
						if (!cqu) {
							if (!(cqj.ContainsKey(column))) {
								cqj.K(column,new calrebex.CRF<string>());
							}
							
							cqj.f(column).Add(w.P(k));
							column=null;
						}
					} else if (I && cqi.ContainsKey(plainPath+"@"+w.o(k))) {
						column=(string)cqi.f(plainPath+"@"+w.o(k));
					} else if (cqw.ContainsKey (attributePath)) {
						column=(string)cqw.f(attributePath);
						
						if (I) {
							if (cqy.ContainsKey(column)) {
								cqy.f(column).yF(valueSeparator).yF(calrebex.CnO.Xk(w.P(k)));
							} else {
								cqy.K(column,new calrebex.CDM(calrebex.CnO.Xk(w.P(k))));
							}
						} else if (cqu) {
							if (K.ContainsKey(column)) {
								K.f(column).yF(valueSeparator).yF(calrebex.CnO.Xk(w.P(k)));
							} else {
								K.K(column,new calrebex.CDM(calrebex.CnO.Xk(w.P(k))));
							}
						} else {
							if (cqx.ContainsKey(column)) {
								cqx.f(column).yF(valueSeparator).yF(calrebex.CnO.Xk(w.P(k)));
							} else {
								cqx.K(column,new calrebex.CDM(calrebex.CnO.Xk(w.P(k))));
							}
						}
						column=null;
					} else if (c && cqu) {
						column=BuildColumnName("/")+"@"+w.o(k);
						if (!(!y || calrebex.CnO.XP(cqs))) {
							column=cqs+":"+column;
						}
					}

					if (column!=null) {
						if (inOriginal) {
							if (outputMode.Equals(h)) {
								AppendOriginal(originalPath.ToString()+"@"+w.o(k),calrebex.CnO.Xk(w.P(k)));
							}
						} else {
							AppendAttribute(ApplyPrefix(column),calrebex.CnO.Xk(w.P(k)));
						}
					}
				}
			} catch (System.Exception ex) {
				n=ex;
			} // try
			
			// Clear attributes
			O.f(0);
		} // v
		
		/// <summary>
		/// Process an element end tag.
		/// </summary>
		/// <param name="namespaceUri">(not used)</param>
		/// <param name="localName">End tag element name ( local element name only )</param>
		public void B(string namespaceUri,string localName,string qualifiedName,bool isEmpty) {
			if (n!=null) {
				return;
			}
			
			if (inOriginal || cqv) {
				P--;
			}
			
			if (localName.IndexOf(':')>0) {
				localName=calrebex.CDS.W(localName,localName.IndexOf(':')+1);
			}
			
			string path=cqp.ToString();
			string plainPath=cqq.ToString();
			
			try {
				string column=null;
				// Lookup order is cqi by full path, a by plain path, cqw, cqi inside a nested row,
				// then an automatic column.
				if (cqi.ContainsKey(path)) {
					column=(cqi.f(path)).ToString();
					
					if (!cqu) {
						if (!(cqj.ContainsKey(column))) {
							cqj.K(column,new calrebex.CRF<string>());
						}
						cqj.f(column).Add(O.ToString());
						column=null;
					}
				} else if (a.ContainsKey(plainPath)) {
					column=(a.f(plainPath)).ToString();
					
					if (!cqu) {
						if (!(cqj.ContainsKey(column))) {
							cqj.K(column,new calrebex.CRF<string>());
						}
						cqj.f(column).Add(O.ToString());
						column=null;
					}
				} else if (cqw.ContainsKey (plainPath)) {
					column=(cqw.f(plainPath)).ToString();

					if (I) {
						if (cqy.ContainsKey(column)) {
							cqy.f(column).yF(valueSeparator).yF(O.ToString());
						} else {
							cqy.K(column,new calrebex.CDM(O.ToString()));
						}
					} else if (cqu) {
						if (K.ContainsKey(column)) {
							K.f(column).yF(valueSeparator).yF(O.ToString());
						} else {
							K.K(column,new calrebex.CDM(O.ToString()));
						}
					} else {
						if (cqx.ContainsKey(column)) {
							cqx.f(column).yF(valueSeparator).yF(O.ToString());
						} else {
							cqx.K(column,new calrebex.CDM(O.ToString()));
						}
					}
					
					column=null;
				} else if (I && cqi.ContainsKey(plainPath)) {
					column=(cqi.f(plainPath)).ToString();
				} else if (c && cqu) {
					column=BuildColumnName("/");
					
					// If the current path didn't have any element
					// and attribute values we need to adjust (only indexed repeats carry a suffix)
					if (O.S()>0 && cqv) {
						string suffix=("_"+calrebex.CnO.Xs(cqt));
						if (cqt>0) {
							column=calrebex.CDS.A(column,0,column.Length-suffix.Length);
						}
					}
					
					if (y && !(calrebex.CnO.XP(cqs))) {
						column=cqs+":"+column;
					}
				}

				// Can't avoid this for originals support
				if (inOriginal) {
					AppendOriginal(originalPath.ToString(),O.ToString());
				} else if (column!=null) {
					AppendAttribute(ApplyPrefix(column),O.ToString());
					// Each written column is also recorded under "xml:repeatElementOrder".
					AppendAttribute("xml:repeatElementOrder",column);
				}
				
				// End of the row: joined K values are written, then the row or its nested rows are
				// queued.
				if (path.Equals(r)) {
					// Output Repeated attributes
					if (base.E()) {
						K = CBq.q(K);
					}
					
					calrebex.CRU keys=K.q();
					while(keys.pj()) {
						string key=(string)keys.pu();
						AppendAttribute(key,((calrebex.CDM)K.f(key)).ToString());
					}
				
					K.Clear();
					// End of the row element
					cqu=false;
					
					// Queued nested rows are written instead of the outer row, each after CnO.m
					// merges in the outer row's values.
					if (W.T()>0) {
						using (calrebex.CDg<calrebex.CwF> rows=W.U()) {
							while(rows.MoveNext()) {
								// Write the entire record to a str out as a complete element beginning with row.
								calrebex.CwF row=rows.get_Current();
								calrebex.CnO.m(cqo,row,false);
								
								cqm.Add(row);
							}
						}
						
						W=new calrebex.CDl<calrebex.CwF>();
					} else if (calrebex.CnO.XP(E) || !(r+"/*").Equals(E)) {
						cqm.Add(cqo);
					}
					cqo = base.Y(crg,cqo);
					
					if (!calrebex.CnO.XP(E)) {
						r=E.Substring(0,E.Length-2);
					}
				} else if (plainPath.Equals(Q)) {
					// Output Repeated attributes
					if (base.E()) {
						cqy= CBq.q (cqy);
					}
					
					calrebex.CRU keys=cqy.q();
					while(keys.pj()) {
						string key=(string)keys.pu();
						AppendAttribute(key,cqy.f(key).ToString());
					}

					cqy.Clear();
					
					// End of the row element
					I=false;
					// A finished nested row waits in W until the outer row ends.
					W.Add(Y);
					Y = base.Y(crg,Y);
				}
			} catch (System.Exception ex) {
				n=ex;
			} // try
			
			// Runs even after a caught exception so the path stacks stay balanced; an end tag that
			// does not match the last segment records an error.
			int last=(R.N()-1);
			if (calrebex.CDS.m (cqq, R.J(last) + 1).Equals (localName)) {
				cqq.f(R.J(last));
				
				R.U(last);
			} else {
				n=new calrebex.CgF("RSBXmlBaseFireEndElement","Unbalanced element tag: "+localName);
			}
			
			last=(cqr.N()-1);
			
			cqp.f(cqr.J(last));
			
			cqr.U(last);
			
			last=(x.N()-1);
			
			H.f(x.J(last));
			
			x.U(last);
			
			// The crd vector maintained the return-to path element for the original parsing.
			if (inOriginal) {
				last=(crd.N()-1);
				if (last >= 0) {
					originalPath.f(crd.J(last));
					
					crd.U(last);
				}
			}
			
			// The prefix applies to one element only.
			cqs="";
			
			O.f(0);
		} // B
		
		/// <summary>
		/// Fire character data.
		/// </summary>
		/// <param name="text">The characters.</param>
		public void cF(string unused,string text) {
			if (n!=null) {
				return;
			}
			
			O.yF(text);
		} // cF
		
		/// <summary>
		/// Fire start document
		/// </summary>
		/// <param name="unused">(not used)</param>
		public void aO(string unused) {
		} // aO

		/// <summary>
		/// Fire processing instructions.
		/// </summary>
		/// <param name="id">IdObject of the associated start or end element.</param>
		/// <param name="instructions">The processing instructions.</param>
		public void ci(int id,string instructions) {
		} // ci

		/// <summary>
		/// Fire comments.
		/// </summary>
		/// <param name="id">IdObject of the associated start or end element.</param>
		/// <param name="comments">The comments.</param>
		public void cx(string id,string[] comments) {
		} // cx
		
		/// <summary>
		/// Fire end document.
		/// </summary>
		/// <param name="unused">(not used)</param>
		public void ai(string unused) {
		} // ai

		/// <summary>
		/// Fire start document. In XML, use fireXmlDecl.
		/// </summary>
		/// <param name="unused">(not used)</param>
		public void ax(string unused) {
		} // ax
		
		/// <summary>
		/// Fire end document. In XML, use fireXmlDecl.
		/// </summary>
		/// <param name="unused">(not used)</param>
		public void aF(string unused) {
		} // aF
        
        /// <summary>
		/// Fire entity.
		/// </summary>
		/// <param name="name">Entity name.</param>
		/// <param name="value">Entity value.</param>
		public void cu(string name,string value) {
		} // cu
		
		/// <summary>
		/// Fire end element.
		/// </summary>
		/// <param name="unused">(not used)</param>
		public void ad(string unused) {
		} // ad

		/// <summary>
		/// Appends an attribute using the proper writer.
		/// </summary>
		/// <param name="path">The current xpath.</param>
		/// <param name="value">The value.</param> 
		private void AppendAttribute(string path,string value) {
			calrebex.CwF target=cqo;

			// While a nested row is open, values go to Y instead of the outer row.
			if (I) {
				target=Y;
			}
			
			// Each piece around '@' goes through CnO.XB on its own, so the '@' separators are
			// kept.
			if (!(base.E())) {
				if (path.IndexOf ('@') > 0) {
					string[] pieces = calrebex.CnO.WW (path, "@");
					
					calrebex.CDM builder=new calrebex.CDM();
					for (int k=0; k < pieces.Length; k++) {
						builder.yF (calrebex.CnO.XB (pieces[ k ]));
						
						if (k < pieces.Length - 1) {
							builder.yF("@");
						}
					}
					
					path=builder.ToString ();
				} else {
					path=calrebex.CnO.XB(path);
				}
			}

			target.AppendAttr (path, value);
		} // AppendAttribute
		private void AppendOriginal(string path,string value) {
			int bracket=path.IndexOf('[',1);
			int slash=path.IndexOf('/',1);
			int at=path.IndexOf('@',1);
			// Only a predicate on the first step, before any '/', is removed, up to the next '/'
			// or, with no '/', up to the '@'.
			if (!(bracket<=0 || (slash>=0 && bracket>=slash))) {
				if (at>0 && slash<0) {
					path=calrebex.CDS.A(path,0,bracket)+calrebex.CDS.W(path,at);
				} else {
					path=calrebex.CDS.A(path,0,bracket)+(slash>0 ? calrebex.CDS.W(path,slash) : "");
				}
			}

			if (outputMode.Equals(h)) {
				xmlBuilder.J(path,value);
			} else if (outputMode.Equals(G)) {
				jsonBuilder.E(path,value);
			}

			string plainPath=cqq.ToString();
			string repeatPath=H.ToString();
			// When the element that opened the capture ends, the built text goes to its mapped
			// column and capture stops; attribute paths never close it.
			if (cqu && (originalPaths.ContainsKey(plainPath) || originalPaths.ContainsKey(repeatPath)) && at<0) {
				if (outputMode.Equals(h)) {
					if (originalPaths.ContainsKey(plainPath)) {
						AppendAttribute((string)(originalPaths.f(plainPath)),xmlBuilder.ToString());
					} else {
						AppendAttribute((string)(originalPaths.f(repeatPath)),xmlBuilder.ToString());
					}
				} else if (outputMode.Equals(G)) {
					if (originalPaths.ContainsKey(plainPath)) {
						AppendAttribute((string)(originalPaths.f(plainPath)),jsonBuilder.ToString());
					} else {
						AppendAttribute((string)(originalPaths.f(repeatPath)),jsonBuilder.ToString());
					}
				}

				inOriginal=false;
			}
		} // AppendOriginal
		
		/// <summary>
		/// Output mode: XML.
		/// </summary>
		public static string h="xml";

		/// <summary>
		/// Output mode: JSON.
		/// </summary>
		public static string G="json";
		
	}
}

/*
 * Implements script tags that are built once from a parsed node's attributes and then run against
 * a script context, plus a queue that runs event scripts on a worker thread. Each tag constructor
 * walks the node's attributes, keeps known ones as ADF expressions or strings, and throws Aqo on
 * an unknown name. Its Ld method calls context.p and context.bq before acting. The tags set, unset
 * or validate item attributes, throw a coded error, or wrap children in try with handlers and a
 * finally. For events, AWZ resolves a ".rsb" path under its events directory and either runs it at
 * once (k) or queues an AWL that a shared AWV worker picks up under the queue's lock.
 */
using System;

namespace dlo150H
{
	/// <summary>
	/// Sets an attribute, a namespace declaration or copied content on an item. Attribute names are
	/// matched case-sensitively.
	/// </summary>
	internal class AWB:AFC
	{
		private ADF attrName;
		private ADF copyFrom;
		private ADF itemName;
		private ADF nsDecl;
		/// <summary>
		/// Q is the tag node. It stays null when the string constructor is used, and eJ then reads
		/// only X.
		/// </summary>
		protected internal AGp Q;
		/// <summary>
		/// X is the value expression. When it is null and Q is set, eJ renders the tag's children
		/// instead.
		/// </summary>
		protected internal ADF X;
		public AWB(AGp x)
		{
			Q=x;
			string itemText=null;
			string attrText=null;
			string valueText=null;
			string nsText=null;
			string copyFromText=null;
			AHG attributes=Q.cfb.m();
			while (attributes.LX())
			{
				AGD attribute=(AGD)attributes.LM();
				string name=attribute.j();
				string text=attribute.n();
				if (name.Equals("item"))
				{
					itemText=text;
				}
				else
				{
					if (name.Equals("attr"))
					{
						attrText=text;
					}
					else
					{
						if (name.Equals("value"))
						{
							valueText=text;
						}
						else
						{
							if (name.Equals("ns"))
							{
								nsText=text;
							}
							else
							{
								if (name.Equals("copyfrom"))
								{
									copyFromText=text;
								}
								else
								{
									// The message is labelled with Lu(), so a subclass such as AWm
									// reports its own tag name.
									throw new Aqo(Lu(),"Unknown attribute \""+name+"\".",Q);
								}
							}
						}
					}
				}
			}
			Initialize(itemText,attrText,valueText,nsText,copyFromText);
		}
		/// <summary>
		/// Builds a setter without a node, as AWC.l does for each line. Q is still null when
		/// Initialize passes it to each ADF.
		/// </summary>
		public AWB(string item,string attr,string value,string ns,string copyFromItem)
		{
			Initialize(item,attr,value,ns,copyFromItem);
		}
		/// <summary>
		/// Only non-null inputs become expressions. Afterwards item or attr must be present, and
		/// copyfrom with attr is rejected: item="x" with copyfrom="y" passes, but attr="a" with
		/// copyfrom="y" throws.
		/// </summary>
		private void Initialize(string item,string attr,string value,string ns,string copyFromItem)
		{
			if (item!=null)
				itemName=new ADF(item,Q);
			if (attr!=null)
				attrName=new ADF(attr,Q);
			if (value!=null)
				X=new ADF(value,Q);
			if (ns!=null)
				nsDecl=new ADF(ns,Q);
			if (copyFromItem!=null)
				copyFrom=new ADF(copyFromItem,Q);
			if (attrName==null&&itemName==null)
				throw new Aqo(Lu(),"The 'attr' or the 'item' parameter  must be specified.",Q);
			if (copyFrom!=null&&attrName!=null)
				throw new Aqo(Lu(),"You cannot copy an item into an attribute.",Q);
		}
		public void Ld(Apq context)
		{
			context.p();
			context.bq(Q.cff);
			U(this,context);
		}
		/// <summary>
		/// Static so that AWC.l can apply a node-less setter. The target is context.s(item) when an
		/// item is named, else context.m(). The attribute, the namespace and the copy are then
		/// applied in that order.
		/// </summary>
		public static void U(AWB setter,Apq context)
		{
			AqC target=null;
			if (setter.itemName!=null)
			{
				target=context.s(setter.itemName.R(context));
			}
			else
			{
				target=context.m();
			}

			string attr=null;
			if (setter.attrName!=null)
			{
				attr=setter.attrName.R(context);
			}
			if (attr!=null)
			{
				// The value comes from the virtual eJ, and only when an attribute name is present.
				string value=setter.eJ(context);
				// A dotted name splits at the first dot: "cfg.port" writes "port" on item "cfg". A
				// dotted name combined with the item attribute throws.
				int dotIndex=attr.IndexOf('.');
				if (setter.itemName!=null&&dotIndex!=-1)
				{
					throw new Aqo(setter.Lu(),@"You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is "+setter.itemName.R(context)+" and attr parameter specified is "+attr+".",setter.Q);
				}
				if (dotIndex!=-1)
				{
					AqC namedItem=context.s(AoJ.G(attr,0,dotIndex));
					namedItem.dJ(AoJ.C(attr,dotIndex+1),value);
				}
				else
				{
					target.dJ(attr,value);
				}
			}
			if (setter.nsDecl!=null)
			{
				AJJ ns=new AJJ(setter.nsDecl.R(context));
				if (ns!=null)
				{
					target.de(ns.M,ns.B);
				}
				else
				{
					throw new Aqo(setter.Lu(),@"Invalid namespace: "+setter.nsDecl.R(context),setter.Q);
				}
			}
			if (setter.copyFrom!=null)
			{
				// The copy source is looked up through context.v. A null source throws; otherwise
				// target.PZ(source,true) runs.
				AqC source=context.v(setter.copyFrom.R(context));
				if (source==null)
				{
					throw new Aqo(setter.Lu(),@"The item "+setter.copyFrom.R(context)+@" does not exist.",setter.Q);
				}
				else
				{
					target.PZ(source,true);
				}
			}
		}
		/// <summary>
		/// Tag name used in error labels; AWm overrides it.
		/// </summary>
		protected internal virtual string Lu()
		{
			string tagName="rsb:set";
			return tagName;
		}
		/// <summary>
		/// With X set, the result is X evaluated by R. With neither X nor a node, it is empty.
		/// Otherwise output is redirected to a fresh AoW while each child runs, and the collected
		/// text passes through AYZ.y.
		/// </summary>
		protected internal virtual string eJ(Apq context)
		{
			string result=@"";
			if (X!=null||Q==null)
			{
				if (X!=null)
				{
					result=X.R(context);
				}
			}
			else
			{
				AFx previousOutput=null;
				try
				{
					AoW output=new AoW();
					// The previous output is saved so that the finally block restores it even when
					// a child throws.
					previousOutput=context.Ap();
					context.bG(output);
					AHW children=Q.o();
					AHG childEnumerator=children.m();
					while (childEnumerator.LX())
					{
						AGp child=(AGp)childEnumerator.LM();
						// Children whose S is null produce no output and are skipped.
						AFC element=(AFC)child.S;
						if (element!=null)
						{
							element.Ld(context);
						}
					}
					result=AYZ.y(output.F());
				}
				finally
				{
					context.bG(previousOutput);
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Same as AWB, but the value is not evaluated: it uses X.ToString() instead of X.R, and Q.n()
	/// instead of running the children.
	/// </summary>
	internal sealed class AWm:AWB
	{
		public AWm(AGp x):base(x)
		{
		}
		protected internal override string Lu()
		{
			string tagName="rsb:setc";
			return tagName;
		}
		protected internal override string eJ(Apq context)
		{
			string result=@"";
			if (X!=null||Q==null)
			{
				if (X!=null)
				{
					result=X.ToString();
				}
			}
			else
			{
				result=Q.n();
			}
			return result;
		}
	}
	/// <summary>
	/// Multi-line set. The node's body holds "name=value" lines, and each line is applied through
	/// AWB.U using the tag's item and ns.
	/// </summary>
	internal sealed class AWC:AFC
	{
		private string itemName;
		private string nsDecl;
		private string code;
		private AGp node;
		public AWC(AGp x)
		{
			node=x;
			string item=null;
			string body=node.n();
			string ns=null;
			AHG attributes=node.cfb.m();
			while (attributes.LX())
			{
				AGD attribute=(AGD)attributes.LM();
				string name=attribute.j();
				string text=attribute.n();
				if (name.Equals("item"))
				{
					item=text;
				}
				else
				{
					if (name.Equals("ns"))
					{
						ns=text;
					}
					else
					{
						throw new Aqo("rsb:setm","Unknown attribute \""+name+"\".",node);
					}
				}
			}
			Initialize(item,body,ns);
		}
		private void Initialize(string item,string body,string ns)
		{
			itemName=item;
			code=body;
			nsDecl=ns;
		}
		public void Ld(Apq context)
		{
			context.p();
			context.bq(node.cff);
			l(this,context);
		}
		public static void l(AWC setter,Apq context)
		{
			string newLine="\r\n";
			// Body newlines are normalized: CRLF first becomes LF, then every LF becomes CRLF.
			// Bodies with either ending therefore split the same way on newLine.
			string body=setter.code==null ? null : setter.code.Replace("\r\n","\n").Replace("\n",newLine);
			string[] lines=AsH.pW(body,newLine);
			if (lines!=null)
			{
				string line;
				for (int index=0;index<lines.Length;index++)
				{
					line=lines[index];
					if (!AsH.YY(line))
					{
						int equalsIndex=line.IndexOf('=');
						// A line with no '=' is rejected, and so is a line whose name is empty:
						// "=5" throws.
						if (equalsIndex<=0)
						{
							throw new Aqo("rsb:setm","Invalid set code: \""+line+"\".",setter.node);
						}
						string attr=AoJ.G(line,0,equalsIndex).Trim();
						string value=AoJ.C(line,equalsIndex+1).Trim();
						// A value opened with ''' may span lines. The following lines are appended
						// with newLine until the value ends with ''', and index advances so those
						// lines are not parsed again. Example: "a='''x" followed by "y'''" gives
						// "x\r\ny". If the value is never closed, the rest of the body is absorbed
						// unstripped.
						if (value.StartsWith("'''"))
						{
							value=AoJ.C(value,3);
							while (!value.EndsWith("'''")&&index<lines.Length-1)
							{
								value=value+newLine+lines[++index];
							}
							if (value.EndsWith("'''"))
							{
								value=AoJ.G(value,0,value.Length-3);
							}
						}
						else
						{
							// A double-quoted value is single-line. The leading quote is dropped,
							// and the trailing one only if present: "\"hi\"" gives hi.
							if (value.StartsWith("\""))
							{
								value=AoJ.C(value,1);
								if (value.EndsWith("\""))
								{
									value=AoJ.G(value,0,value.Length-1);
								}
							}
						}
						// AqH errors are rethrown as Aqo naming the offending line. Exceptions of
						// other types propagate as they are.
						try
						{
							dlo150H.AWB.U(new dlo150H.AWB(setter.itemName,attr,value,setter.nsDecl,null),context);
						}
						catch (AqH ex)
						{
							throw new Aqo("rsb:setm","Failed to execute set code: \""+line+"\". Error: "+AsH.ig(ex),setter.node);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Throw tag. code is required. Attributes starting with desc or mes set the message, and those
	/// starting with details set the details. Missing ones default to empty expressions.
	/// </summary>
	internal sealed class AWI:AFC
	{
		private ADF code;
		private ADF details;
		private ADF description;
		private AGp node;
		public AWI(AGp x)
		{
			node=x;
			AHG attributes=node.cfb.m();
			while (attributes.LX())
			{
				AGD attribute=(AGD)attributes.LM();
				string name=attribute.j();
				string text=attribute.n();
				if (name.Equals("code"))
				{
					code=new ADF(text,node);
				}
				else
				{
					if (name.StartsWith("desc")||name.StartsWith("mes"))
					{
						description=new ADF(text,node);
					}
					else
					{
						if (name.StartsWith("details"))
						{
							details=new ADF(text,node);
						}
						else
						{
							throw new Aqo("rsb:throw","Unknown attribute "+name+".",node);
						}
					}
				}
			}
			if (code==null)
			{
				throw new Aqo("rsb:throw","Attribute code must be specified.",node);
			}
			if (description==null)
			{
				description=new ADF("",node);
			}
			if (details==null)
			{
				details=new ADF("",node);
			}
		}
		public void Ld(Apq context)
		{
			context.p();
			context.bq(node.cff);
			// All three expressions are evaluated at run time. The details are attached through
			// error.l before the throw.
			Aqo error=new Aqo(code.R(context),description.R(context),node);
			error.l(details.R(context));
			throw error;
		}
	}
	/// <summary>
	/// Try tag. Handler and finally children are registered through Lu(child). The other children
	/// run in order, and failures go to HandleError.
	/// </summary>
	internal sealed class AWr:AFC,AqA
	{
		private AHW handlers;
		private AGp node;
		private ADG finallyBlock=null;
		public AWr(AGp x)
		{
			node=x;
			handlers=new AHW();
			// The tag accepts no attributes at all.
			if (x.cfb!=null&&x.cfb.v()!=0)
			{
				throw new Aqo("rsb:try","rsb:try should not have any attributes.",node);
			}
		}
		public void Ld(Apq context)
		{
			context.p();
			context.bq(node.cff);
			try
			{
				AHW children=node.o();
				AHG childEnumerator=children.m();
				while (childEnumerator.LX())
				{
					AGp child=(AGp)childEnumerator.LM();
					AFC element=(AFC)child.S;
					if (element!=null)
					{
						element.Ld(context);
					}
				}
			}
			catch (AqH ex)
			{
				HandleError(ex,context);
			}
			catch (System.Exception ex)
			{
				// Non-AqH exceptions are wrapped as AqH with code "system" and AGA.k(ex) as text,
				// so handlers see a single error type.
				AqH wrapped=new AqH("system",AGA.k(ex));
				HandleError(wrapped,context);
			}
			finally
			{
				// The finally child runs after any handling, including when HandleError rethrows.
				if (finallyBlock!=null)
				{
					finallyBlock.Ld(context);
				}
			}
		}
		/// <summary>
		/// Handlers are tried in registration order. Each receives the error through v, then runs.
		/// The first one whose Q() returns true stops the loop. When none does, including when
		/// there are no handlers, the original error is rethrown.
		/// </summary>
		private void HandleError(AqH error,Apq context)
		{
			bool handled=false;
			for (int index=0;index<handlers.v();index++)
			{
				Aqt handler=(Aqt)handlers.n(index);
				handler.v(error);
				handler.Ld(context);
				if ((handled=handler.Q()))
				{
					break;
				}
			}
			if (!handled)
			{
				throw error;
			}
		}
		/// <summary>
		/// Aqt children become handlers and an ADG child becomes the finally block, both passed to
		/// node.h. A second ADG throws. Other children are left alone.
		/// </summary>
		public void Lu(AGp child)
		{
			if (child.S is Aqt)
			{
				node.h(child);
				handlers.T(child.S);
			}
			else
			{
				if (child.S is ADG)
				{
					if (finallyBlock==null)
					{
						finallyBlock=(ADG)child.S;
					}
					else
					{
						throw new Aqo("rsb:script","rsb:finally can not be repeated within a rsb:script section.",node);
					}
					node.h(child);
				}
			}
		}
	}
	internal sealed class AWK:AFC
	{
		private ADF attrName;
		/// <summary>
		/// l and h keep the attribute name and the target from the last run after Ld returns.
		/// </summary>
		internal string l;
		private ADF itemName;
		private AGp node;
		private ADF nsDecl;
		internal AqC h=null;
		public AWK(AGp x)
		{
			node=x;
			AHG attributes=node.cfb.m();
			while (attributes.LX())
			{
				AGD attribute=(AGD)attributes.LM();
				string name=attribute.j();
				string text=attribute.n();
				if (AoJ.W(name,"item"))
				{
					itemName=new ADF(text,node);
				}
				else
				{
					if (AoJ.W(name,"attr"))
					{
						attrName=new ADF(text,node);
					}
					else
					{
						if (AoJ.W(name,"ns"))
						{
							nsDecl=new ADF(text,node);
						}
						else
						{
							throw new Aqo("rsb:unset","Unknown attribute \""+name+"\".",node);
						}
					}
				}
			}
		}
		/// <summary>
		/// The target is context.k(item), or context.m() when no item is named. A dotted attr such
		/// as "cfg.port" replaces the target with item "cfg" and the name with "port".
		/// </summary>
		public void Ld(Apq context)
		{
			context.p();
			context.bq(node.cff);
			if (itemName!=null)
			{
				h=context.k(itemName.R(context));
			}
			else
			{
				h=context.m();
			}
			if (attrName!=null)
			{
				l=attrName.R(context);
				int dotIndex=0;
				if ((dotIndex=l.IndexOf('.'))!=-1)
				{
					h=context.k(AoJ.G(l,0,dotIndex));
					l=AoJ.C(l,dotIndex+1);
				}
			}
			if (nsDecl!=null)
			{
				AJJ ns=new AJJ(nsDecl.R(context));
				if (ns!=null)
				{
					// When the lookup returned null, no namespace is removed and no error is
					// raised.
					if (h!=null)
						h.dO(ns.M,ns.B);
				}
				else
				{
					throw new Aqo("rsb:unset","Invalid namespace declaration: "+nsDecl.R(context),node);
				}
			}
			if (h!=null)
			{
				// With an attribute name, only that attribute is removed through LK. Without one,
				// a named item is passed to context.W, except names starting with "_", which
				// throw.
				if (l!=null)
				{
					h.LK(l);
				}
				else
				{
					if (itemName!=null)
					{
						if (itemName.R(context).StartsWith("_"))
						{
							throw new Aqo("rsb:unset","You cannot delete an item whose name start with _ :"+itemName.R(context),node);
						}
						context.W(itemName.R(context));
					}
				}
			}
		}
	}
	/// <summary>
	/// Validate tag. Attribute names are lowercased first, so matching ignores case: item and code
	/// must match exactly, attr is a prefix, and desc or mes are prefixes. item or attr must be
	/// given.
	/// </summary>
	internal sealed class AWx:AFC
	{
		protected internal AGp G;
		protected internal ADF A=null;
		protected internal ADF R=null;
		protected internal ADF f=null;
		protected internal ADF l=null;
		public AWx(AGp x)
		{
			G=x;
			AHG attributes=G.cfb.m();
			while (attributes.LX())
			{
				AGD attribute=(AGD)attributes.LM();
				string name=attribute.j();
				string text=attribute.n();
				name=name.ToLower();
				if (name.Equals("item"))
				{
					A=new ADF(text,G);
				}
				else
				{
					if (name.StartsWith("attr"))
					{
						R=new ADF(text,G);
					}
					else
					{
						if (name.Equals("code"))
						{
							f=new ADF(text,G);
						}
						else
						{
							if (name.StartsWith("desc")||name.StartsWith("mes"))
							{
								l=new ADF(text,G);
							}
							else
							{
								throw new Aqo("rsb:validate","Unknown attribute "+name+".",G);
							}
						}
					}
				}
			}
			if (R==null&&A==null)
			{
				throw new Aqo("rsb:validate","Attribute 'item' or 'attr' must be specified for rsb:validate.",G);
			}
		}
		/// <summary>
		/// The check fails when no target is found. When attr is non-empty, it also fails when
		/// target.x(attr) is zero or less or target.b(attr) satisfies AJn.F. The error code
		/// defaults to "rsb:validate" unless code is set, and a custom message replaces the built
		/// one.
		/// </summary>
		public void Ld(Apq context)
		{
			context.p();
			context.bq(G.cff);
			bool valid=true;
			string attr=@"";
			string item=@"";
			AqC target=null;
			if (A!=null)
			{
				item=A.R(context);
				target=context.k(item);
			}
			if (R!=null)
			{
				attr=R.R(context);
				int dotIndex=attr.IndexOf('.');
				if (dotIndex>=0)
				{
					// "cfg.port" targets item "cfg" and attr "port". A failure then reads "The
					// port setting is required."
					item=AoJ.G(attr,0,dotIndex);
					target=context.k(item);
					attr=AoJ.C(attr,dotIndex+1);
				}
				else
				{
					if (A==null)
					{
						// A bare attr without an item is checked on context.i().
						target=context.i();
					}
				}
			}
			if (valid&&target==null)
			{
				valid=false;
			}
			if (valid&&!AJn.F(attr))
			{
				if (valid&&target.x(attr)<=0)
				{
					valid=false;
				}
				if (valid)
				{
					valid=!AJn.F(target.b(attr));
				}
			}
			if (!valid)
			{
				string errorCode="rsb:validate";
				if (f!=null)
				{
					errorCode=f.R(context);
				}
				string message="The ";
				if (AJn.F(attr))
				{
					message+=item;
				}
				else
				{
					message+=attr;
				}
				message+=" setting is required.";
				if (l!=null)
				{
					message=l.R(context);
				}
				throw new Aqo(errorCode,message,G);
			}
		}
	}
	internal sealed class AWV
	{
		private ApD engine;
		private AHW queue = null;
		private string logScript = null;
		/// <summary>
		/// L is the stop flag set by AWZ.p under the queue lock. exiting is set when this worker
		/// decides to quit, so AWZ.U knows to start a replacement.
		/// </summary>
		public bool L = false;
		public bool exiting = false;
		public AWV(ApD engineValue, AHW queueValue, string logScriptPath)
		{
			this.engine = engineValue;
			this.queue = queueValue;
			this.logScript = logScriptPath;
		}
		public void a()
		{
			AHW result = null;
			int idleCount = 0;
			// The worker exits after 20 consecutive empty polls or when L is set; AWZ.U starts a
			// new thread if this one has ended or is exiting, so an idle exit loses no queued event.
			while (!L && idleCount < 20)
			{
				AWL pending = null;
				// While engine.W() is null, the worker sleeps 500 ms per pass without counting
				// idle polls, so it waits until W is set or L stops it. An exception from Sleep
				// ends the thread.
				if (engine.W() == null)
				{
					try
					{
						System.Threading.Thread.Sleep(500);
					}
					catch (System.Exception)
					{
						return;
					}
				}
				else
				{
					AHW lockObject;
					System.Threading.Monitor.Enter((lockObject = queue));
					try
					{
						// Events are taken first-in, first-out: index 0 is read and then removed.
						if (queue.v() > 0)
						{
							pending = (AWL)queue.v(0);
							queue.F(0);
						}
						else
						{
							// Each empty poll adds one. On the 20th, an event that arrived during
							// the wait drops the count back to 19 for one more pass. Otherwise
							// exiting is set while the lock is still held, so a concurrent U sees
							// it.
							idleCount++;
							AGE.y(queue, 100);
							if (idleCount >= 20)
							{
								if (queue.v() > 0)
								{
									idleCount--;
								}
								else
								{
									exiting = true;
								}
							}
						}
						AGE.l(queue);
					}
					finally { System.Threading.Monitor.Exit(lockObject); }
					if (pending == null)
					{
						continue;
					}
					// Any event resets the count, so only 20 consecutive empty polls end the
					// worker.
					idleCount = 0;
					bool callbackInvoked = false;
					try
					{
						// Each event runs in a fresh script with its own output. The input is
						// pending.K and the script path is pending.X.
						AWW output = new AWW(null);
						output.s(true);
						Aqq script = engine.b(output, null, null);
						((AqD)((object)script)).F().bpx.Y = true;
						engine.v(script, (ApH)new Apo(pending.K));
						((AqD)((object)script)).Lf(pending.X);
						result = output.s();
						if (pending.j != null)
						{
							callbackInvoked = true;
							pending.j.Jc(result);
						}
					}
					catch (System.Exception ex)
					{
						// The callback always hears back once: with the result on success, with null
						// on failure when it has not been called yet.
						if (pending.j != null && !callbackInvoked)
						{
							pending.j.Jc(null);
						}
						// A failure queues a "log" event for the log script, unless the failed
						// event is itself named log (ignoring case) or no log path exists. This
						// keeps a failing log script from queueing itself without end.
						if (!pending.T.ToLower().Equals("log") && logScript != null && !logScript.Equals(""))
						{
							AqC entry = new AqC();
							entry.dL("message", "Exception caused when trying to execute the event " + pending.X + ".\n" + AGA.k(ex));
							entry.dL("type", "error");
							entry.dL("timestamp", Apr.a());
							AWL logEvent = new AWL(logScript, "log", entry, null);
							System.Threading.Monitor.Enter(lockObject = queue);
							try
							{
								queue.Add(logEvent);
								AGE.l(queue);
							}
							finally { System.Threading.Monitor.Exit(lockObject); }
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// One queued event: X is the script path, K the input, T the event name, j the optional
	/// callback.
	/// </summary>
	internal sealed class AWL
	{
		public string X;
		public AqC K;
		public string T = "";
		public AJH j;
		public AWL(string path, string name, AqC input, AJH callback)
		{
			X = path;
			K = input;
			T = name;
			j = callback;
		}
	}
	internal sealed class AWZ
	{
		private string eventsDir;
		public ApD E = null;
		private AWV runner = null;
		private AHW queue = null;
		private System.Threading.Thread worker = null;
		/// <summary>
		/// The events directory is the host's "~/events" when Axt.k returns a host, else "events"
		/// under engine.x(), else "./events". One queue and one AWV runner serve this instance for
		/// its lifetime.
		/// </summary>
		public AWZ(ApD engine)
		{
			ADm host = Axt.k();
			if (host!=null)
			{
				eventsDir=host.G("~/events");
			}
			else
			{
				if (engine.x()!=null)
				{
					eventsDir=AJn.o(engine.x(),"events");
				}
				else
				{
					eventsDir=AJn.o(".","events");
				}
			}
			this.E=engine;
			queue=new AHW();
			string logScript=AJn.o(eventsDir,"log.rsb");
			runner=new AWV(engine,queue,logScript);
		}
		/// <summary>
		/// Sets the stop flag under the same lock the worker and U use for the queue.
		/// </summary>
		public void p()
		{
			AHW lockObject;
			System.Threading.Monitor.Enter((lockObject=queue));
			try
			{
				runner.L=true;
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
		/// <summary>
		/// ".rsb" is appended when missing: "orders" checks events/orders.rsb, while "orders.rsb"
		/// is used unchanged.
		/// </summary>
		public bool l(string name)
		{
			string path=AJn.o(eventsDir,name);
			if (!path.EndsWith(".rsb"))
			{
				path+=".rsb";
			}
			if (System.IO.File.Exists(path))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Runs the event synchronously on the caller's thread and returns its output. It returns
		/// null for an empty name, a missing engine, a missing file or an exception. Exceptions are
		/// reported through a recursive k("log", ...) unless the event is log itself.
		/// </summary>
		public AHW k(string name,AqC input)
		{
			try
			{
				if (name==null||name.Length<1||E==null)
				{
					return null;
				}
				AWW output=new AWW(null);
				output.s(true);
				Aqq script=E.b(output,null,null);
				Apq context=((AqD)((object)script)).F();
				string path=AJn.m(context,eventsDir,name);
				if (!path.EndsWith(".rsb"))
				{
					path+=".rsb";
				}
				if (System.IO.File.Exists(path))
				{
					context.bpx.Y=true;
					E.v(script,(ApH)new Apo(input));
					((AqD)((object)script)).Lf(path);
					return output.s();
				}
			}
			catch (System.Exception ex)
			{
				if (!name.ToLower().Equals("log"))
				{
					AqC entry = new AqC();
					entry.dL("message", "Exception caused when trying to execute the event " + name + ".\n" + AGA.k(ex));
					entry.dL("type", "error");
					entry.dL("timestamp", Apr.a());
					k("log",entry);
				}
			}
			return null;
		}
		public void U(string name,AqC input,AJH callback)
		{
			// When AJn.s() is true, nothing is queued and the callback is not called.
			if (AJn.s())
			{
				return;
			}
			try
			{
				// This branch calls the callback, if any, with null and returns.
				if (name==null||name.Length<1||E==null)
				{
					if (callback!=null)
						callback.Jc(null);
					return;
				}
				AWW output=new AWW(null);
				// This script only supplies a context for resolving the path. The worker later
				// runs the event in a new script of its own.
				Aqq script=E.b(output,null,null);
				Apq context=((AqD)((object)script)).F();
				string path=AJn.m(context,eventsDir,name);
				if (!path.EndsWith(".rsb"))
				{
					path+=".rsb";
				}
				// When the file does not exist, nothing is queued and the callback is not called.
				if (System.IO.File.Exists(path))
				{
					AWL pending=new AWL(path,name,input,callback);
					AHW lockObject;
					System.Threading.Monitor.Enter((lockObject=queue));
					try
					{
						queue.Add(pending);
						// Starts a worker only when none is running or the running one is exiting,
						// so at most one worker takes events from the queue.
						if (worker==null||!worker.IsAlive||runner.exiting)
						{
							runner.exiting = false;
							worker = new System.Threading.Thread(new System.Threading.ThreadStart(runner.a));
							worker.Start();
						}
						AGE.l(queue);
					}
					finally { System.Threading.Monitor.Exit(lockObject); }
				}
			}
			catch (System.Exception ex)
			{
				// A failure here queues a "log" event through U, passing the same callback on to
				// it.
				if (!name.ToLower().Equals("log"))
				{
					AqC entry = new AqC();
					entry.dL("message", "Exception caused when trying to execute the event " + name + ".\n" + AGA.k(ex));
					entry.dL("type", "error");
					entry.dL("timestamp", Apr.a());
					U("log",entry,callback);
				}
			}
		}
	}
}

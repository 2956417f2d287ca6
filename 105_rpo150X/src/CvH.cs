/*
 * Runs another script as a template inside the current one. The constructor reads the element's
 * attributes. DC resolves the template path, rejects circular inclusion using the frame stack in
 * context.bte.d, and builds a child context that shares that stack. It then fills the child's
 * _input item and executes the script. Nested rsb:catch and rsb:finally elements are attached
 * through GU, and an error no handler deals with is rethrown only after the finally block has run.
 */
using System;
using System.Web;

namespace rpo150X
{
	/// <summary>
	/// This class implements the rsb:render method.
	/// </summary>
	internal sealed class CvH : Cql , Cok, CqS
	{
		private CyH node;
		private CSS inputNames;
		private CSS template=null;
		private CSS outputNames;
		private CSS target=null;
		
		internal CSi v=null;
		private CHM handlers=new CHM();
		private String parseError=null;
		private CoT pendingError=null;
		private Col inputItem=new Col("rsb:render input item");
		private String onError=null;
		private string[] templateParts=new string[2];
		
		public CvH (CyH element)
		{
			node=element;		
			
			handlers=new CHM();
			
			CHi attributes=element.clg.g();
			while (attributes.Do())	
			{
				Cyv attribute=(Cyv)attributes.DL();
				String name=attribute.B();
				String value=attribute.g();
				// Any attribute name beginning with template is accepted. Every other recognised
				// name is matched through CMo.N, and anything else aborts construction.
				if (name.ToLower().StartsWith("template"))
					this.template=new CSS(value, node);
				else if (CMo.N(name, "in") || CMo.N(name, "input"))
					this.inputNames=new CSS(value, node);
				else if (CMo.N(name, "out") || CMo.N(name, "output"))
					this.outputNames=new CSS(value, node);
				else if (CMo.N(name, "to"))
					this.target=new CSS(value, node);
				else if (CMo.N(name, "onerror"))
					onError=value;
				else 
					throw new Coy("rsb:render", "Unknown keyword parameter "+name+ ".", node);
			}		

			if (this.template==null)
				throw new Coy("rsb:render", "The parameter template must be specified.", node);
			if (parseError!=null)
				throw new Coy("rsb:render", parseError, node);						
		}
		
		public void DC (Caa context)
		{
			context.u();
			context.OX (node.clj);
			Caa caller=context;
			Caa child=null;
			CMM capture=null;
			// The evaluated template value is split by Ceq.O into templateParts, with inputItem
			// passed along. Only templateParts[0] is used below, as the script path resolved
			// against the caller's base path.
			Ceq.O(this.template.Q(context), inputItem, templateParts);
			String basePath=(String)context.n.k();
			CSX script=new CSX(Ceq.Q(context, basePath, templateParts[0]), basePath);
    		script.a();
    		String scriptKey=Ceq.HS(Ceq.Ut(script.k.g()));
    		int index=0;
			// Each frame already on the stack is compared with the new script by its Ceq.HS key,
			// so a template that renders itself, directly or through others, is rejected before it
			// runs.
			while(index < context.bte.d.u())
			{
				Coq frame=(Coq)context.bte.d.P(index);
				String frameKey=Ceq.HS(Ceq.Ut(frame.g()));
				if (frameKey.Equals(scriptKey))
				   throw new Coy("rsb:render", "Unable to render template because scripts circular references.", node);
				index ++;
			}
			// The script is pushed only after the check passes. The finally block pops it with B,
			// so the stack stays balanced when the script fails.
			context.bte.d.X(script.k);
			
			// With no target and onerror other than clear, the child writes straight to the
			// caller's output. Otherwise output is held in capture so it can be redirected or
			// dropped.
			if (target==null && (onError==null || !CMo.N(onError, "clear")))
				child=context.Q(this, null, caller.ko());
			else
			{
				capture=new CMM();
				child=context.Q(this, null, capture);
			}
			
			child.bte=caller.bte;
			child.btb=caller.btb;
			Col input=child.r("_input");
			input.Gp(this.inputItem);
			if (this.inputNames!=null)
			{
				CHM names=Ceq.Lo(this.inputNames.Q(context).ToLower(), null);
				int i=0;
				while(i < names.N())
				{
					Col source=context.e((String)names.M(i));
					if (source==null)
						throw new Coy("rsb:render", "Item "+(String)names.M(i) + " used as an input item does not exist.", node);
 					input.Gp(source);
 					i ++;
				}
			}
			if (this.outputNames!=null)
			{
				CHM names=Ceq.Lo(this.outputNames.Q(context).ToLower(), null);
				int i=0;
				while(i < names.N())
				{
					Col output=caller.t((String)names.M(i));
					child.Y.a(output.bri, output);
					i ++;
				}
			}
			
			try
			{
				try
				{
       				script.u(child);
					// Captured bytes are forwarded only here, after script.u returned without a
					// CoT, so with onerror=clear the output of a failed run is discarded.
					if (capture!=null)
					{
						byte[] bytes=capture.N();
						try
						{
							if (bytes!=null && bytes.Length > 0)
							{
 								if (target==null)
 									caller.ko().Gv(bytes);
 								else
 								{
 									// A target such as mail.body stores the text in attribute body
 									// of item mail. With no dot, or a leading dot, the whole name
 									// is set on the default item from ks.
 									String name=target.Q(context);
 									int dot=name.IndexOf('.');
 									Col destination=null;
 									if (dot > 0)
 									{
 										destination=context.r(CMo.g(name, 0, dot));
 										name=CMo.X(name, dot+1);
 									}
 									else
 										destination=context.ks();
 									destination.nb(name, CTf.S(bytes));
 								}
							}
						}
						catch(Exception ex)
						{
							throw new Coy("rsb:render", Cyk.u(ex), node);
						}
					}
				}
				catch(CoX)
				{
					// Just ignore the commands and let finally handle cleanup.
				}
				catch (CoT error)
				{
					HandleError(context, error);
				}
			}
			finally
			{
  				context.bte.d.B();
  				try
  				{
  					if (v!=null)
  						v.DC(context);
  				}
  				finally
  				{
  					// The pending error is cleared before it is thrown, so a later run of this
  					// instance starts without it.
  					if (pendingError!=null)
  					{
  						CoT error=pendingError;
  						pendingError=null;
  						throw error;
  					}
  				}
			}
		}

 		private void HandleError (Caa context,  CoT error)
 		{
 			bool handled=false;
 			try 
 			{
				int index=0;
				// Handlers run in the order GU registered them, and the first whose g reports true
				// ends the loop. A CoT thrown by a handler replaces the original error.
				while(index < handlers.N())
				{
					Coe handler=(Coe)handlers.M(index);
					handler.a(error);
					handler.DC(context);
					if ((handled=handler.g()))	break;
					index ++;
				}
			}
			catch(CoT rethrown)
			{
				pendingError=rethrown;
				handled=true;
			}
			if (!handled)
				pendingError=error;
		}
		
		public void GU (CyH child)
		{
			if (child.b is Coe)
			{
				node.S(child);
				handlers.u(child.b);
			}
			else if (child.b is CSi)
			{
				if (this.v!=null)
					throw new Coy("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", node);
				this.v=(CSi)child.b;
				node.S(child);
			}
			else
				parseError="Only rsb:catch or rsb:finally may be used within rsb:render.";
		}
		
		public void Un (Caa context,  Col item) {}
	}
}

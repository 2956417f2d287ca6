/*
 * Writes the element's text to the current output and, when printtofeed is true, to the feed
 * stream as well; the text is used literally or evaluated as a template.
 */
using System;

namespace rpo150X
{
	/// <summary>
	/// The class corresponding to the rsb:print method.
	/// </summary>
	internal sealed class CvS : Cql
	{
		internal bool q=false;
		internal bool D=false;
		private CMH buffer=new CMH();		
		private CSS template;		
		internal void M (String text)
		{
			buffer.Tb(text);
		}

		private CyH node;
		public CvS (CyH element)
		{
			node=element;
			buffer.Tb(node.q);
			
			CHi attributes=node.clg.g();
			while(attributes.Do())
			{
				Cyv attribute=(Cyv)attributes.DL();
				String name=attribute.B();
				String value=attribute.g();
				// A recognised name counts only with the value true. printtofeed=false or
				// literal=no falls through to the unknown attribute error.
				if (CMo.N(name, "printtofeed") && value.ToLower().Equals("true"))
					D=true;
				else if (CMo.N(name, "literal") && value.ToLower().Equals("true"))
					q=true;
				else
					throw new Coy("rsb:print", "Unknown attribute \""+name+"\".", node);
			}
		}
		public void DC (Caa context)
		{
			context.u();
			context.OX (node.clj);
			try
			{
				byte[] bytes=a(context, CpH.s);
				Cqg output=context.M();
				if (output!=null) output.Gv(bytes);
				if (D)
				{
					if (context.btj!=null)
						context.btj.Gv(bytes);
				}
			}
			catch(Exception ex)
			{
				throw new Coy("rsb:print", Cyk.u(ex), node);
			}
		}
		internal byte[] a (Caa context,  bool flag)
		{
			byte[] bytes=null;
			if (flag) 
				bytes=CTf.u(h(context));
			else
				bytes=CTf.B(h(context));
			return bytes;
		}
		
		internal String h (Caa context)
		{
			String text="";
			if (q)
			{
				text=buffer.ToString();
			}
			else
			{
				// The template is built from the buffer on first use and reused, so text added
				// through M after the first evaluation is not included.
				if (template==null)
					template=new CSS(buffer.ToString(), node, false);
				text=template.Q(context);
			}
			return text;
		}
	}
}

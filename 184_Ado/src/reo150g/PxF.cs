/*
 * Copies a file's raw bytes into the context's current output. The constructor only records an
 * expression taken from any attribute whose name starts with 'file' or 'document'. IE resolves
 * that expression to a path and streams the file in chunks. Any failure, including a bad path, is
 * rethrown as a PFq that names the path.
 */
using System;

namespace reo150g
{
	internal sealed class PxF:PNa
	{
		private Poo element=null;
		private Pst fileExpression=null;

		public PxF(Poo element)
		{
			this.element=element;

			PtY attributes=this.element.n.s();
			while(attributes.Ic())
			{
				PoD attribute=(PoD)attributes.Iy();
				String name=attribute.A();
				String value=attribute.C();

				if(name.ToLower().StartsWith("file")||name.ToLower().StartsWith("document"))
				{
					this.fileExpression=new Pst(value,this.element);
				}
				else
				{
					throw new PFq("rsb:includec","Unknown attribute "+name+".",this.element);
				}
			}
		}

		public void IE(Pxr context)
		{
			context.Q();
			context.Jv(this.element.L);
			PNz output=context.N();
			// With no output nothing is read, and a missing file attribute is not reported either.
			if(output!=null)
			{
				if(this.fileExpression==null)
				{
					throw new PFq("rsb:includec","Missing file attribute.",this.element);
				}
				String path=this.fileExpression.o(context);
				try
				{
					if(path!=null&&!path.Equals(""))
					{
						String baseDir=this.element.ckt.clw;
						// A path containing '~' is resolved by PMx.w; otherwise a relative path is
						// resolved against the element's base directory when one is known.
						if(path.IndexOf('~')!=-1)
						{
							path=PMx.w(context,path);
						}
						else if(baseDir!=null)
						{
							path=PMx.u(context,baseDir,path);
						}

						PNz input=null;
						try
						{
							PMg opener=new PMK(context);
							input=(PNz)opener.gx(path,"r",false);

							byte[] buffer=new byte[10240];
							int count=0;
							while((count=input.gc(buffer,0,10240))>0)
							{
								output.af(Poc.v(buffer,0,count));
							}
						}
						finally
						{
							// Errors from closing the input are swallowed, so they do not replace
							// an earlier read error or stop a successful include.
							try
							{
								if(input!=null)
								{
									input.Ih();
								}
							}
							catch(Exception)
							{
							}
						}
					}
				}
				catch(Exception ex)
				{
					throw new PFq("rsb:includec","Could not include file "+path+". "+PoN.v(ex),this.element);
				}
			}
		}
	}
}

/*
 * Loads another script file, parses it under this element and runs it in the current context.
 * Loaded scripts are cached per instance under their unresolved path, so repeated runs reuse one
 * parse. With 'resolvelocal', the script is loaded once at construction and attached to the
 * element's G() result. With 'language' set, IE does nothing, and d returns the file's text.
 */
using System;

namespace reo150g
{
	internal sealed class Pxs:PNa
	{
		private Poo element=null;
		private Pst fileExpression=null;
		private Ptg cache=new Ptg();
		private bool resolveLocal=false;
		private string language=null;

		public Pxs(Poo element)
		{
			this.element=element;
			PtY attributes=this.element.n.s();
			while(attributes.Ic())
			{
				PoD attribute=(PoD)attributes.Iy();
				String name=attribute.A();
				String value=attribute.C();

				// Only the 'file'/'document' prefix test ignores letter case; 'resolvelocal' and
				// 'language' must be written in lower case to match.
				if(name.ToLower().StartsWith("file")||name.ToLower().StartsWith("document"))
				{
					this.fileExpression=new Pst(value,this.element);
				}
				else if(name.StartsWith("resolvelocal"))
				{
					if(value.ToLower().Equals("true"))
					{
						this.resolveLocal=true;
					}
				}
				else if(name.StartsWith("language"))
				{
					this.language=value;
				}
				else
				{
					throw new PFq("rsb:include","Unknown attribute "+name+".",this.element);
				}
			}

			if(this.language!=null&&(this.fileExpression==null||this.fileExpression.ToString().Equals("")))
			{
				throw new PFq("rsb:include","The file to be included must be specified when language is set.",this.element);
			}

			if(this.resolveLocal&&this.language==null&&this.fileExpression!=null)
			{
				// Loading at construction has no context, so it uses the expression's literal text
				// rather than an evaluated value.
				PFx script=this.LoadScript(null,this.fileExpression.ToString());
				this.element.G().I=script;
			}
		}

		public void IE(Pxr context)
		{
			if(this.language!=null)
			{
				return;
			}

			context.Q();
			context.Jv(this.element.L);
			if(this.fileExpression==null)
			{
				throw new PFq("rsb:include","The file to be included must be specified.",this.element);
			}
			PFx script=this.LoadScript(context,this.fileExpression.o(context));
			
			if(script!=null)
			{
				// bku works as a stack of scripts being included. With more than 200 already on
				// it, for example from a file that includes itself, the include fails instead of
				// recursing further.
				if(context.m.bku.o()>200)
				{
					throw new PFq("rsb:include","Unable to include file because scripts circular references.",this.element);
				}
				
				context.m.bku.A(script);
				try
				{
					script.IE(context);
				}
				finally
				{
					// Popping in finally keeps the stack depth correct even when the included
					// script throws.
					context.m.bku.j();
				}
			}
		}

		public String w()
		{
			String result=this.language;
			return result;
		}

		public String d()
		{
			// The text is cached under the resolved path, which is computed without a context.
			String path=PMx.u((Pxr)null,this.element.ckt.clw,this.fileExpression.ToString());
			if(this.cache.ContainsKey(path))
			{
				String content=(String)this.cache.Q(path);
				return content;
			}
			else
			{
				String content=null;
				try
				{
					content=PMx.M((PFr)null,path);
				}
				catch(PFH e)
				{
					throw new PFq("rsb:include","Unable to read the file specified in include."+PoN.v(e),this.element);
				}
				this.cache.G(path,content);
				return content;
			}
		}

		private PFx LoadScript(Pxr context,String path)
		{
			try
			{
				String key=path;
				if(this.cache.ContainsKey(key))
				{
					return ((Psu)this.cache.Q(key)).Y;
				}
				if(path!=null&&!path.Equals(""))
				{
					String baseDir=this.element.ckt.clw;
					Psu loaded=null;
					if(path.IndexOf('~')!=-1)
					{
						path=PMx.w(context,path);
					}
					else if(baseDir!=null)
					{
						path=PMx.u(context,baseDir,path);
					}
					String fullPath=path;
					// The second Psu argument comes from PMx.w(path), unless resolvelocal
					// substitutes the including element's base directory.
					String directory=PMx.w(path);
					if(this.resolveLocal)
					{
						directory=baseDir;
					}
					loaded=new Psu(fullPath,directory);
					loaded.B();
					this.element.F(loaded.N);
					loaded.N.Q(this.element);
					if(loaded!=null)
					{
						this.cache.G(key,loaded);
						return loaded.Y;
					}
				}
			}
			catch(Exception ex)
			{
				throw new PFq("rsb:include","Could not include file "+path+". "+PoN.v(ex),this.element);
			}
			// A null or empty path yields null, which IE treats as nothing to run.
			return null;
		}
	}
}

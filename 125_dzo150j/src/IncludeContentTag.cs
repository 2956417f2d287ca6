/*
 * Copies the raw content of a named file to the current writer without parsing it. The constructor
 * only records the file expression. KY resolves the name either through the '~' rule or against
 * the node's chj location, then streams the file in 10 KB blocks.
 */
using System;

namespace dzo150j
{
	/// <summary>
	/// Summary description for IncludeContent.
	/// </summary>
	internal sealed class IncludeContentTag: GRE
	{
		private GuX node=null; 
		private GlV fileName=null;
		
		public IncludeContentTag (GuX node)
		{
			//set node
			this.node=node;

			//set attributes
			GaS e = node.cgh.N();
			for ( ; e.dg();  )
			{
				// get attribute element
				Guu attribute=(Guu)e.Oz();
				
				// get attribute name and value as string
				string att_name=((Guu)attribute).V();
				string att_value=((Guu)attribute).s();

				// Any attribute whose lowercased name starts with "file" or "document", such as
				// "filename", sets the file; a later match replaces an earlier one.
				if (att_name.ToLower().StartsWith("file") || att_name.ToLower().StartsWith("document"))
				{fileName = new GlV (att_value,node);}
				else 
				{
					throw new GpO("rsb:includec","Unknown attribute "+att_name+".",node);
				}
			}
			
			
		}
		public void KY(GKa renv)
		{
			renv.j();
			renv.Jf(node.q);

			// get the writer the file content is written to
			GRN writer = renv.I();
			// With no writer the tag does nothing, and this happens before the missing-file check.
			if (writer == null) return;
			
			if (fileName == null)
			{
				throw new GpO("rsb:includec","Missing file attribute.",node);
			}
			// get file content
			string name = fileName.j(renv);
			try 
			{	
				// A name that evaluates to null or an empty string writes nothing and raises no
				// error.
				if (name!=null && !name.Equals(""))
				{
					string includeFileProperty = node.T.chj;
					if (name.IndexOf('~') != -1)
					{
						name = Gil.wC(renv, name);
					}
					else if (includeFileProperty != null)
					{
						name = Gil.k(renv, includeFileProperty, name);
					}
					GRN s = null;
					try
					{
						GiB si = new Giq (renv);
						s=(GRN)si.aO(name, "r", false);	
						byte[] cbuf = new byte[10*1024];
						int rc1;
						while ((rc1 = s.au(cbuf, 0, (10*1024))) > 0)
						{
							writer.Kb(Gui.A(cbuf,0,rc1));
						}
					}
					finally 
					{
						try 
						{
							if (s != null) s.Kq();
						}
						catch (Exception) 
						{}
					}
				}
			}
			catch(Exception e)
			{
				throw new GpO("rsb:includec","Could not include file "+name+". "+Gup.P(e),node);
			}
			
		}
	}
}

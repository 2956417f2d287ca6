/*
 * Includes another script file and runs it in place of the tag. The sequence loaded for a name is
 * cached in map for each tag, so repeated executions load that file once. With resolvelocal, the
 * load happens at construction and is attached to the result of node.U(). When language is set, KY
 * does nothing and A returns the raw file text instead, which is also cached in map. A nesting
 * limit on renv.T.bki stops runaway includes.
 */
using System;

namespace dzo150j
{
	internal sealed class IncludeTag: GRE
	{
		GuX node; 
		GlV fileName=null;
		/// <summary>
		/// Shared cache holding Glm sequences keyed by the unresolved name passed to
		/// retrieveRSequence, and strings keyed by the resolved path in A.
		/// </summary>
		Gaq map = new Gaq();
		bool resolveLocal = false;
		string language = null;
		public IncludeTag (GuX node)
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

				// Matches are by prefix. file and document ignore letter case, while resolvelocal
				// and language are compared as written, so "ResolveLocal" is rejected as unknown.
				if (att_name.ToLower().StartsWith("file") || att_name.ToLower().StartsWith("document"))
				{fileName = new GlV (att_value,node);}
					
				else if (att_name.StartsWith("resolvelocal"))
				{ if (att_value.ToLower().Equals("true")) {resolveLocal=true;} }
				else if (att_name.StartsWith("language"))
				{ language = att_value; }
				else 
				{
					throw new GpO("rsb:include","Unknown attribute "+att_name+".",node);
				}
			}
			if (language!=null && (fileName==null || fileName.ToString().Equals("")))
			{
				throw new GpO("rsb:include","The file to be included must be specified when language is set.",node);
			}
			// Preloads at construction using the unevaluated file text and a null environment, and
			// stores the sequence on node.U().cgk.
			if (resolveLocal && language==null && fileName!=null)
			{
				Gpl tmp_seq = retrieveRSequence (null,fileName.ToString());
				node.U().cgk = tmp_seq;
			}
				
			
			
		}
		public void KY(GKa renv)
		{
			if (language!=null) {return;}
			renv.j();
			renv.Jf(node.q);
			
			if (fileName == null)
			{
				throw new GpO("rsb:include","The file to be included must be specified.",node);
			}
			// retrieve file content
			Gpl seq=retrieveRSequence (renv, fileName.j(renv));
			if (seq!=null)
			{
				// check for circular includes before executing
				if (renv.T.bki.m() > 200)
				{
					throw new GpO("rsb:include","Unable to include file because scripts circular references.",node);
				}
				// Pushing before running and popping in finally keep the count in bki equal to the
				// current nesting depth, which the check above caps at 200.
				renv.T.bki.W(seq);
				try 
				{
					seq.KY (renv);
				}
				finally 
				{
					renv.T.bki.X();
				}
			}
			
			
		}

		public string m()
		{
			return this.language;
		}

		public string A()
		{
			string target=Gil.k((GKa)null,this.node.T.chj,fileName.ToString());
			// check if content is already retrieved (and cached in map)
			if (this.map.ContainsKey(target))
			{
				return (string)this.map.A(target);
			}
			string content = null;
			try
			{
				content=Gil.k ((Gpa)null,target);
			}
			catch (GpX e)
			{
				throw new GpO("rsb:include","Unable to read the file specified in include."+Gup.P(e),node);
			}
			map.E (target, content);
			return content;
		}

		private Gpl retrieveRSequence (GKa renv, string name)
		{
			try 
			{
				
				// check if sequence is already retrieved (and cached in map)
				string target=name;
				if (this.map.ContainsKey(target))
				{
					return ((Glm)this.map.A(target)).bog;
				}
				
				//retrieve the file.
				if (name!= null && !name.Equals(""))
				{
					// resolve the file against the share location
					string shareLocation = this.node.T.chj;
					if (name.IndexOf('~') != -1)
					{
						name = Gil.wC(renv, name);
					}
					else if (shareLocation != null)
					{
						name = Gil.k(renv, shareLocation, name);
					}
					string subShareLocation=Gil.B(name);
					// resolvelocal keeps the including tag's share location for the loaded file
					// instead of the location Gil.B returns for the resolved name.
					if (resolveLocal) 
					{
						subShareLocation=shareLocation;
					}
					// retrieve file
					Glm seq = new Glm(name,subShareLocation);
					
					// initialize
					seq.r();

					this.node.h(seq.W);
					
					seq.W.t(node);

					// cache
					if (seq != null)
					{
						map.E (target, seq);
						return seq.bog;
					}

					
				
				}
			} 
			catch (Exception e)
			{
				throw new GpO("rsb:include","Could not include file "+name+". "+Gup.P(e),node);
			}
			
			return null;
		}
	}
}

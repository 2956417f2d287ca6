/*
 * Checks the OAuth settings in ctj that an authorization URL needs, then copies each result row
 * into cti. Each failed check throws through LGk.p with an "GetOAuthAuthorizationURL" label. Of
 * the cti settings, only "CallbackUrl" is carried over, into callback_url. ctg is then cleared, a
 * new LGH with ctj and this object goes to b.Xq, and J runs. ih appends received rows to ctg.
 */
using System;
using System.Data.Common;
using System.Web;
#region Using Directives
#endregion

using CancelEventArgs = System.ComponentModel.CancelEventArgs;

using TORTETEC;

namespace mivaNix
{
	class Lnr :  Lnc,  So,  EX
	{
		public  void  iC (LJu  b)
		{
			v(b);
			a(b);
		}
		
		public  void  a (LJu  b)
		{
			bool check=Lck.em(ctj.lz("version"));
			
			if(!check)
			{
				// Only an exact "1.0" version makes request_token_url mandatory. Other versions go
				// straight to the access-URL check.
				check=(ctj.lz("version")=="1.0")&&(Lck.em(ctj.lz("request_token_url")));
				if(check)
				{
					throw LGk.p("GetOAuthAuthorizationURL",("The OAuthRequestTokenURL must be specified when using OAuth version 1.0."),new object[]{});
				}
			}
			
			check=Lck.em(ctj.lz("access_token_url"));   
			
			if(check)
			{
				throw LGk.p("GetOAuthAuthorizationURL",("The OAuthAccessTokenURL must be specified."),new object[]{});
			}
			
			// The check fails if Lck.em holds for either client_id or client_secret, so both must
			// be supplied.
			check=(Lck.em(ctj.lz("client_id")))||(Lck.em(ctj.lz("client_secret")));
			if(check)
			{
				throw LGk.p("GetOAuthAuthorizationURL",("The OAuthClientId and OAuthClientSecret values must be specified."),new object[]{});
			}
			
			check=Lck.em(cti.CN("CallbackUrl"));
			if(!check)
			{
				ctj.gh("callback_url",cti.CN("CallbackUrl"));
			}
			
			ctg.Clear();
			
			b.Xq(new LGH(), ctj, this);
			J();
		}
		
		public  void  J ()
		{
			// J walks ctg row by row. Values under names prefixed "oauth:" and then "param:" go to
			// cti under keys that Lck.S builds from each name. A name is used only when it starts
			// with the prefix. cti.Ch runs once per row.
			for(int i=0;i<ctg.G();i++){
				LJm row=((LJm) ctg.R(i));
				LAw names=row.v("oauth:*");
				for(int j=0;j<names.G();j++){
					string name=((string) names.J(j));
					string key;
					
					if(name.StartsWith("oauth:"))
					{
						key=Lck.S(name,"oauth:","");
						cti.eM(key,row.x(name,1));
					}
				}
				names=row.v("param:*");
				for(int j=0;j<names.G();j++){
					string name=((string) names.J(j));
					string key;
					if(name.StartsWith("param:"))
					{
						key=Lck.S(name,"param:","");
						cti.eM(key,row.x(name,1));
					}
				}
				cti.Ch();
			}
		}
		public  string  gD ()
		{
			LbY info=new LbY();
			info.hM("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			info.hM("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.hM("<output name='id'             desc='Id of the returned entity.' />");
			info.hM("<output name='*'              desc='Entities may be returned with many values.' />");
			info.hM("</rsb:info>");
			
			return  info.ToString();
		}
		
		public  void  ih (LkY  b)
		{
			LJm row=((LkJ)b).I();
			ctg.Add(row);
		}
	}
}

/*
 * Lists entity sets and singletons. iC calls v and then hj. hj passes a new LGX with ctj and this
 * object to b.Xq, then walks W. ih appends every item it receives to W. For each item whose "kind"
 * qualifies, hj writes name, href and kind through b.eM and then calls b.Ch.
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
	class LnZ :  Lnc,  So,  EX
	{
		internal LAw W = new LAw();
		public  void  iC (LJu  b)
		{
			v(b);
			hj(b);
		}
		
		public  void  hj (LJu  b)
		{
			b.Xq(new LGX(), ctj, this);
			for(int i=0;i<W.G();i++){
				LkY item=((LkY) W.J(i));
				string kind=item.lz("kind");
				// The comparison is exact and case-sensitive. For example, "EntitySet" is listed,
				// while "entityset" or "FunctionImport" is skipped and produces no b.Ch call.
				bool listed=(kind.Equals("EntitySet"))||(kind.Equals("Singleton"));
				
				if(listed)
				{
					b.eM("name",item.lz("name"));
					b.eM("href",item.lz("href"));
					b.eM("kind",item.lz("kind"));
					b.Ch();
				}
			}
		}
		public  string  gD ()
		{
			LbY info=new LbY();
			info.hM("<rsb:info                     desc='Lists the entities in OData.'>");
			info.hM("<input name='*'               desc='There may be several inputs.' />");
			info.hM("<output name='name'     desc='The name of the item.' />");
			info.hM("<output name='href'     desc='The URL to the item.' />");
			info.hM("<output name='kind'     desc='The kind of item.' />");
			info.hM("</rsb:info>");
			
			return info.ToString();
		}
		public  void  ih (LkY  b)
		{
			W.Add(b);
		}
	}
}

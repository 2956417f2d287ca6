/*
 * Emits an item with a temporary title and description. DC picks the named item or the default one
 * and sets rss:title and rss:description from attributes or from the captured output of the child
 * commands. It optionally pushes a meta item, hands the item to context.OO, and then restores the
 * previous values.
 */
using System;

namespace rpo150X
{
	/// <summary>
	/// This class implements the rsb:push method.
	/// </summary>
	internal sealed class Cvv : Cql
	{
		private CSS encoding;
		private CSS description;
		private CSS itemName;
		private Col item;
		private CSS metaItem;
		private CyH node;
		private CSS title;
		
		public Cvv (CyH element)
		{
			node=element;
			CHi attributes=node.clg.g();
			while(attributes.Do())
			{
				Cyv attribute=(Cyv)attributes.DL();
				String name=attribute.B();
				String value=attribute.g();
				// item and title must match whole names. desc, meta and encod are accepted as
				// prefixes, so description and encoding also work.
				if (CMo.N(name, "item"))
					itemName=new CSS(value, node);
				else if (CMo.N(name, "title"))
					title=new CSS(value, node);
				else if (name.ToLower().StartsWith("desc"))
					this.description=new CSS(value, node);
				else if (name.ToLower().StartsWith("meta"))
					metaItem=new CSS(value, node);
				else if (name.ToLower().StartsWith("encod"))
					this.encoding=new CSS(value, node);
				else
					throw new Coy("rsb:push", "Unknown attribute "+name+".", node);
			}
		}
		
		public void DC (Caa context)
		{
			context.u();
			context.OX (node.clj);
			bool useEvdeFen=false;
			String descriptionText=null;
			String titleText=null;
			CHM oldDescription=null;
			CHM oldTitle=null;
			
			if (this.encoding!=null && this.encoding.Q(context).ToLower().Equals("evdefen"))
				useEvdeFen=true;
			
			if (itemName!=null)
			{
				item=context.e(itemName.Q(context));
				if (item==null)
					throw new Coy("rsb:push", "No such item "+itemName.Q(context), node);
			}
			else
				item=context.ks();
			
			if (title!=null)
				titleText=title.Q(context);
			
			if (this.description==null)
			{
				Cqg previousOutput=null;
				try
				{
					try
					{
						// Child output is redirected into capture while the children run. The
						// captured bytes are also copied to the original output, so the text is
						// both shown and used as the description.
						CMM capture=new CMM();
						previousOutput=context.ko();
						context.OP(capture);
						CHM children=node.r();
						CHi iterator=children.g();
						while(iterator.Do())
						{
							CyH child=(CyH)iterator.DL();
							Cql command=(Cql)child.b;
							if (command!=null)
								command.DC(context);
						}
						byte[] bytes=capture.N();
						if (bytes.Length > 0)
						{
							if (previousOutput!=null)
								previousOutput.Gv(bytes);
							descriptionText=CTf.d(bytes);
						}
					}
					catch (System.IO.IOException)
					{
						throw new Coy("rsb:push", "Unable to write to the template stream.", node);
					}
				}
				finally
				{
					// The original output is restored even if a child fails, and an empty capture
					// counts as no description.
					context.OP(previousOutput);
					if (descriptionText!=null && descriptionText.Equals(""))
						descriptionText=null;
				}
			}
			else
				descriptionText=this.description.Q(context);
			
			if (descriptionText!=null)
			{
				// Old values are saved before overwriting so the finally block can put them back
				// after OO. _evdefen_description is not among them and stays set on the item.
				oldDescription=item.UL("rss:description", false);
				item.nb("rss:description", descriptionText);
			}
			if (titleText!=null)
			{
				oldTitle=item.UL("rss:title", false);
				item.nb("rss:title", titleText);
			}
			if (useEvdeFen)
				item.nb("_evdefen_description", "true");
			
			Col meta=null;
			if (metaItem!=null)
				meta=context.e(metaItem.Q(context));
			if (meta!=null)
				context.ON(meta);
			try
			{
				context.OO(item);
			}
			finally
			{
				if (descriptionText!=null)
					item.nb("rss:description", oldDescription);
				if (titleText!=null)
					item.nb("rss:title", oldTitle);
				if (meta!=null)
					context.kL();
			}
		}
	}
}

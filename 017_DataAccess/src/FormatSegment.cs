/*
 * Produces the text of one bracketed formatter segment by running its FunctionCall list as a
 * pipeline: the first call yields a value from an item and attribute, and each later call receives
 * the previous result through kt.
 */
using System;

namespace DataAccess
{
	internal sealed class FormatSegment
	{
		internal FormatExpression AttributeName;
		internal FormatExpression ItemName;
		public System.String Evaluate(ScriptContext context, EvalContext evalContext)
		{
			System.String sb = "";
			for (int i = 0; i < Arguments.I(); i++)
			{
				FunctionCall call = (FunctionCall)Arguments.L(i);
				if (i == 0)
				{
					// In mode 0 without an item name the context's jq() item is read as metadata,
					// while an attribute starting with @ reads the _feeds item with type 4 and the
					// @ removed.
					if (this.Mode == 0)
					{
						AttributeItem item = null;
						int type = 2;
						bool meta = false;
						
						if (ItemName == null)
						{
							meta = true;
							item = context.jq();
							
							if (AttributeName != null && AttributeName.Evaluate(context).Length > 0 && AttributeName.Evaluate(context)[0] == '@')
							{
								type = 4;
								item = context.W("_feeds");
							}
						}
						else 
						{
							System.String item_name = ItemName.Evaluate(context);
							// Item names starting with _ are also treated as metadata, and an
							// unknown item throws.
							if (item_name.StartsWith("_"))
							{
								meta = true;
							}
							item = context.d(ItemName.Evaluate(context));
							if (item == null)
							{
								throw new ScriptException("rsb:format", "Item " + ItemName.Evaluate(context) + " specified in the formatter, does not exist.", evalContext);
							}
						}
						
						if (type == 4)
						{
							sb = call.i(context, item, meta, AttributeName.Evaluate(context).Substring(1), type);
						}
						else 
						{
							sb = call.i(context, item, meta, AttributeName.Evaluate(context), type);
						}
					}
					else if (this.Mode == 1)
					{
						System.String itemName = null;
						if (ItemName != null)
						{
							itemName = ItemName.Evaluate(context);
						}
						sb = call.A(context, itemName, AttributeName.Evaluate(context));
					}
				}
				else 
				{
					// A null result becomes an empty string before it is passed to the next call.
					if (sb == null)
					{
						sb = "";
					}
					sb = call.kt(context, sb);
				}
			}
			System.String result = sb;
			return result;
		}
		
		internal int Mode = 0;
		
		internal ObjectList Arguments = new ObjectList();
		public FormatSegment()
		{
		}
	}
}

/*
 * Executes an rsb:push statement, which pushes one feed item to the batch with a temporarily
 * overridden title and description. The item comes from the item attribute or from the batch
 * default. The description comes from the desc attribute or, failing that, from the output of the
 * statement's child handlers. The original fields are restored after PushItem, even if it fails,
 * and an optional meta item is pushed around the call.
 */
using System;
using System.IO;
using System.Text;
namespace App.Reporting
{
	internal sealed class PushHandler : IExecutable
	{
		private TemplateExpression encodingExpression;
		private TemplateExpression descriptionExpression;
		private TemplateExpression itemExpression;
		private FeedResponse item;
		private TemplateExpression metaExpression;
		private ScriptContext context;
		private TemplateExpression titleExpression;
		public PushHandler(ScriptContext context)
		{
			this.context = context;
			ItemEnumerator attributes = this.context.Attributes.Enumerate();
			while(attributes.HasNext())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.Next();
				string name = attribute.GetName();
				string value = attribute.GetValue();
				// Attribute names are matched case-insensitively. desc, meta and encod only need
				// to be prefixes, so "description" or "encoding" work, and any other name throws.
				if(StringHelper.EqualsIgnoreCase(name, "item"))
				{
					itemExpression = new TemplateExpression(value, this.context);
				}
				else if(StringHelper.EqualsIgnoreCase(name, "title"))
				{
					titleExpression = new TemplateExpression(value, this.context);
				}
				else if(name.ToLower().StartsWith("desc"))
				{
					descriptionExpression = new TemplateExpression(value, this.context);
				}
				else if(name.ToLower().StartsWith("meta"))
				{
					metaExpression = new TemplateExpression(value, this.context);
				}
				else if(name.ToLower().StartsWith("encod"))
				{
					encodingExpression = new TemplateExpression(value, this.context);
				}
				else
				{
					throw new ContextualError("rsb:push", "Unknown attribute " + name + ".", this.context);
				}
			}
		}
		public void Execute(FeedRequestBatch batch)
		{
			batch.CheckState();
			batch.SetLine(context.Line);
			bool evdefen = false;
			string description = null;
			string title = null;
			ValueList oldDescription = null;
			ValueList oldTitle = null;
			// The evaluated encoding is compared case-insensitively with evdefen; a match later
			// sets the _evdefen_description field on the item.
			if(encodingExpression != null && encodingExpression.Evaluate(batch).ToLower().Equals("evdefen"))
			{
				evdefen = true;
			}
			if(itemExpression != null)
			{
				item = batch.GetItem(itemExpression.Evaluate(batch));
				if(item == null)
				{
					throw new ContextualError("rsb:push", "No such item " + itemExpression.Evaluate(batch), context);
				}
			}
			else
			{
				item = batch.GetDefaultItem();
			}
			if(titleExpression != null)
			{
				title = titleExpression.Evaluate(batch);
			}
			if(descriptionExpression == null)
			{
				OutputStream previousOutput = null;
				try
				{
					// Child handlers write into an in-memory capture. The captured bytes are also
					// copied to the previous output and become the description.
					MemoryOutput capture = new MemoryOutput();
					previousOutput = batch.GetOutput();
					batch.SetOutput(capture);
					ItemEnumerator children = context.GetChildren().Enumerate();
					while(children.HasNext())
					{
						ScriptContext child = (ScriptContext)children.Next();
						IExecutable handler = (IExecutable)child.Handler;
						if(handler != null)
						{
							handler.Execute(batch);
						}
					}
					byte[] data = capture.ToArray();
					if(data.Length > 0)
					{
						if(previousOutput != null)
						{
							previousOutput.Write(data);
						}
						description = ByteConverter.GetString(data);
					}
				}
				catch(IOException)
				{
					throw new ContextualError("rsb:push", "Unable to write to the template stream.", context);
				}
				finally
				{
					// The previous output is restored even on failure, and an empty capture leaves
					// description null, so no override happens.
					batch.SetOutput(previousOutput);
					if(description != null && description.Equals(""))
					{
						description = null;
					}
				}
			}
			else
			{
				description = descriptionExpression.Evaluate(batch);
			}
			if(description != null)
			{
				// Old values are saved before they are overwritten so the finally block below can
				// put them back.
				oldDescription = item.GetValues("rss:description", false);
				item.SetField("rss:description", description);
			}
			if(title != null)
			{
				oldTitle = item.GetValues("rss:title", false);
				item.SetField("rss:title", title);
			}
			if(evdefen)
			{
				item.SetField("_evdefen_description", "true");
			}
			FeedResponse meta = null;
			if(metaExpression != null)
			{
				meta = batch.GetItem(metaExpression.Evaluate(batch));
			}
			if(meta != null)
			{
				batch.PushMeta(meta);
			}
			try
			{
				batch.PushItem(item);
			}
			finally
			{
				// Restoring in finally keeps the item unchanged for later statements even when
				// PushItem throws; meta is popped only if it was pushed.
				if(description != null)
				{
					item.SetFieldValues("rss:description", oldDescription);
				}
				if(title != null)
				{
					item.SetFieldValues("rss:title", oldTitle);
				}
				if(meta != null)
				{
					batch.PopMeta();
				}
			}
		}
	}
}

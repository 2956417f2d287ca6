/*
 * Executes an rsb:print statement. The element's text, evaluated as a template unless literal is
 * set, is written as ANSI bytes to the batch writer and, with printtofeed, to the response as
 * well.
 */
using System;
namespace App.Reporting
{
	internal sealed class PrintHandler : IExecutable
	{
		private TemplateExpression expression;
		private ScriptContext context;
		private TextBuilder text = new TextBuilder();
		internal bool LiteralMode = false;
		internal bool PrintToFeed = false;
		public PrintHandler(ScriptContext context)
		{
			this.context = context;
			text.Append(this.context.Text);
			ItemEnumerator attributes = this.context.Attributes.Enumerate();
			while(attributes.HasNext())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.Next();
				string name = attribute.GetName();
				string value = attribute.GetValue();
				// Each attribute must be printtofeed or literal, matched case-insensitively, with
				// the value "true"; any other name or value raises ContextualError.
				if(StringHelper.EqualsIgnoreCase(name, "printtofeed") && value.ToLower().Equals("true"))
				{
					PrintToFeed = true;
				}
				else if(StringHelper.EqualsIgnoreCase(name, "literal") && value.ToLower().Equals("true"))
				{
					this.LiteralMode = true;
				}
				else
				{
					throw new ContextualError("rsb:print", "Unknown attribute \"" + name + "\".", this.context);
				}
			}
		}
		/// <summary>
		/// Appended text must arrive before the first non-literal GetText, because the template is
		/// parsed once and then cached.
		/// </summary>
		internal void Append(string value)
		{
			text.Append(value);
		}
		public void Execute(FeedRequestBatch batch)
		{
			batch.CheckState();
			batch.SetLine(context.Line);
			try
			{
				byte[] data = this.GetBytes(batch, TextEncodingOptions.UseAnsi);
				OutputStream output = batch.GetWriter();
				if(output != null)
				{
					output.Write(data);
				}
				if(PrintToFeed && batch.Response != null)
				{
					batch.Response.Write(data);
				}
			}
			catch(System.Exception ex)
			{
				// Any failure, including template evaluation, is rethrown as a ContextualError
				// tied to this statement's context.
				throw new ContextualError("rsb:print", CodedMessageBase.GetMessage(ex), context);
			}
		}
		internal byte[] GetBytes(FeedRequestBatch batch, bool useAnsi)
		{
			if(useAnsi)
			{
				return ByteConverter.GetAnsiBytes(this.GetText(batch));
			}
			return ByteConverter.GetUtf8Bytes(this.GetText(batch));
		}
		internal string GetText(FeedRequestBatch batch)
		{
			if(this.LiteralMode)
			{
				return text.ToString();
			}
			if(this.expression == null)
			{
				this.expression = new TemplateExpression(text.ToString(), context, false);
			}
			return this.expression.Evaluate(batch);
		}
	}
}

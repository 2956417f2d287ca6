/*
 * Handles one rsb:catch element. The constructor allows it only under call, try, render or script
 * parents and accepts only a code attribute, which defaults to "*". Capture hands it an error, and
 * BindTable then runs its children only when the error's code matches. While they run, the error's
 * description, code and details are exposed as an _error input item, which is cleared afterwards.
 */
using System;

namespace SapConnector
{

	internal sealed class CatchHandler : ITableBinder
	{
		private bool isCaught;
		private ValueExpression codeExpression;
		private string code;
		private string errorName = null;
		private ColumnBuilder errorItem;
		private RfcException error;
		private XmlElement element;

		public CatchHandler(XmlElement catchElement)
		{
			KeyEnumerator attributes;
			XmlAttribute attribute;
			string name, value;

			element = catchElement;
			isCaught = false;

			ElementValidator.Validate(element.GetParent());
			if (!(element.GetParent().GetPrefix().Equals("call") || element.GetParent().GetPrefix().Equals("try") || element.GetParent().GetPrefix().Equals("render") || element.GetParent().GetPrefix().Equals("script")))
			{
				throw new RsbException("rsb:catch", "rsb:catch is not allowed as a child of " + element.GetParent().GetLocalName() + ".", element);
			}

			// Default pattern used when the element has no code attribute.
			codeExpression = new ValueExpression("*", element);
			attributes = element.Attributes.Enumerate();
			while (attributes.HasNext())
			{
				attribute = (XmlAttribute)attributes.Next();
				name = attribute.GetLocalName();
				value = attribute.GetValue();
				if (name.Equals("code"))
				{
					codeExpression = new ValueExpression(value, element);
				}
				else
				{
					throw new RsbException("rsb:catch", "Unknown attribute " + name + ".", element);
				}
			}
		}

		public bool IsCaught()
		{
			bool caught = isCaught;
			return caught;
		}

		public void BindTable(ExecutionContext context)
		{
			context.CheckCancelled();
			context.SetPosition(element.SiblingOrder);
			string description;
			ColumnBuilder input;
			KeyEnumerator children;
			XmlElement child;
			ITableBinder binder;

			if (error == null)
			{
				return;
			}

			// A static code is evaluated once and reused; a dynamic one is evaluated on every
			// error.
			if (codeExpression.IsDynamic() || code == null)
			{
				code = codeExpression.Evaluate(context);
			}

			if (!(TypeLookup.MatchesCode(error.GetCode(), code)))
			{
				return;
			}

			isCaught = true;

			description = error.GetDescription();
			input = context.GetInputItem();

			// The _error item is created on first use and reused afterwards; the finally block
			// below empties and resets it.
			if (errorItem == null || this.errorName == null)
			{
				this.errorName = context.CreateItemName("_error");
				errorItem = context.GetItem(this.errorName);
			}

			errorItem.SetValue("_description", description);
			errorItem.SetValue("_message", description);
			errorItem.SetValue("_code", error.GetCode());
			errorItem.SetValue("_details", error.GetDetails());
			// Linking the previous input item as a parent, then pushing, surrounds the children
			// with the error fields.
			errorItem.AddParent(input);
			context.PushInput(errorItem);

			try
			{
				children = element.GetChildren().Enumerate();
				while (children.HasNext())
				{
					child = (XmlElement)children.Next();
					binder = (ITableBinder)child.Tag;
					if (!(binder == null))
					{
						binder.BindTable(context);
					}
				}
			}
			finally
			{
				context.PopInput();
				errorItem.Clear(null);
				errorItem.Reset();
			}
		}

		public void Capture(RfcException caught)
		{
			isCaught = false;
			error = caught;
		}
	}
}

/*
 * Collects the text of the Code and Message elements that come after an Error element has started,
 * using the start, end and text callbacks of a response parser. Three flags record the parser's
 * position. Text goes to a buffer only while inError and that buffer's own flag are both set.
 */
namespace App.Connectors.Amazon
{
	internal sealed class ErrorResponseReader : ResponseParserBase
	{
		private bool inError;
		private bool inCode;
		private bool inMessage;
		private TextBuffer code = new TextBuffer();
		private TextBuffer message = new TextBuffer();
		public ErrorResponseReader(object owner) : base(null, owner)
		{
			z();
		}
		public override void AppendText(string text)
		{
			bool skip = !inError;
			if (!skip)
			{
				// Code is checked first, so if both flags were set at once, text would go to the
				// code buffer only.
				skip = !inCode;
				if (!skip)
				{
					code.j(text);
				}
				else
				{
					skip = !inMessage;
					if (!skip)
					{
						message.j(text);
					}
				}
			}
		}
		public override void OnElementEnd(string qualifiedName, string localName, string namespaceUri, bool isEmpty)
		{
			bool skip = !inError;
			if (!skip)
			{
				skip = !(J(localName, "Code") == 0);
				if (!skip)
				{
					inCode = false;
				}
				else
				{
					skip = !(J(localName, "Message") == 0);
					if (!skip)
					{
						inMessage = false;
					}
				}
			}
		}
		public override void OnElementStart(string qualifiedName, string localName, string namespaceUri, bool isEmpty)
		{
			bool skip = !(J(localName, "Error") == 0);
			if (!skip)
			{
				inError = true;
			}
			else
			{
				// Code and Message starts set their flags only after an Error start, so same-named
				// elements outside that context leave them unset.
				skip = !inError;
				if (!skip)
				{
					skip = !(J(localName, "Code") == 0);
					if (!skip)
					{
						inCode = true;
					}
					else
					{
						skip = !(J(localName, "Message") == 0);
						if (!skip)
						{
							inMessage = true;
						}
					}
				}
			}
		}
	}
}

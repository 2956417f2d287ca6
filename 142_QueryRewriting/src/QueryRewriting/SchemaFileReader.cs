/*
 * Fills a SchemaRegistry from a schema XML file through element start, element end and text
 * callbacks. Include elements hand .segment and .codelist files, resolved against the schema
 * file's directory, to SegmentHandler or CodeListFieldHandler. Text inside the Meta children is
 * collected, and ApplyMeta turns it into the registry's standard and release when Meta closes.
 * Structure is recorded only after a Group named "message" or "message_…" sets depth to 0. From
 * then on, Segment and Group elements build SchemaNode2 trees on groupStack, and LS and LE
 * segments open and close a loop node created by the reader. Each finished node is attached to the
 * group on top of the stack, or to the registry's top-level list when the stack is empty.
 */
using System;
using System.Data;

namespace QueryRewriting
{
	internal sealed class SchemaFileReader : EdiScanner
	{
		private SchemaRegistry registry;
		private string release;
		private string agency;
		private string version;
		private string text;
		private string schemaPath;
		/// <summary>
		/// depth is -1 outside the message group and otherwise counts the groups open inside it.
		/// </summary>
		private int depth;
		private SchemaNode2 current;
		private SegmentHandler segmentHandler;
		private CodeListFieldHandler codeListHandler;
		private ObjectList groupStack = new ObjectList();

		public SchemaFileReader(SchemaRegistry registry) : base((object) null, new object())
		{
			this.registry = registry;
			this.segmentHandler = new SegmentHandler(registry);
			this.codeListHandler = new CodeListFieldHandler(registry);
			this.depth = -1;
			this.current = null;
		}

		public void LoadSchema(string path)
		{
			// LoadSchema clears the parse state so one reader can load several files in turn.
			this.depth = -1;
			this.current = null;
			this.release = null;
			this.agency = null;
			this.ResetState();
			this.SetNamespaceAware(false);
			this.groupStack.Clear();
			this.schemaPath = path;
			this.ParseFile(path);
		}

		private void ProcessInclude(string href)
		{
			// href is resolved relative to the directory of the schema file being loaded.
			FileLocator file = new FileLocator(new FileLocator(this.schemaPath).GetDirectory(), href);
			string name = EdiHelper.ToLower(href);
			// Extensions are compared after lowercasing, so ".SEGMENT" also matches. Includes with
			// any other extension are ignored.
			if (name.EndsWith(".segment", System.StringComparison.Ordinal))
			{
				this.segmentHandler.ParseSegments(file.GetFullPath());
			}
			else if (name.EndsWith(".codelist", System.StringComparison.Ordinal))
			{
				this.codeListHandler.ParseCodeList(file.GetFullPath());
			}
		}

		private void ApplyMeta()
		{
			// Both Agency and Release must have closed before Meta closes; otherwise loading stops
			// with an error.
			if (this.agency == null || this.release == null)
			{
				throw EdiHelper.CreateError("Schema file is missing required information in the <Meta> element.");
			}
			if (StringHelper2.EqualsIgnoreCase(this.agency, "X12"))
			{
				this.registry.SetVersion(SchemaRegistry.StandardX12);
				// Example: release "4010" parses to 4010, and because it ends in "0" it becomes
				// 401, which is then left-padded with '0' to five characters, giving "00401".
				int number = EdiHelper.ParseInt(this.release);
				if (this.release.EndsWith("0", System.StringComparison.Ordinal))
				{
					number = number / 10;
				}
				this.release = EdiHelper.PadLeft(number, '0', 5);
				this.registry.SetRelease(this.release);
			}
			else
			{
				this.registry.SetVersion(SchemaRegistry.StandardEdifact);
				// The release is the Version text followed by the Release text. For example, "D"
				// and "96A" give "D96A".
				this.release = this.version + this.release;
				this.registry.SetRelease(this.release);
			}
		}

		private void ReadAttributes()
		{
			// Only name, ref, minOccurs and maxOccurs are applied to the current node; all other
			// attributes are ignored.
			for (int index = 0; index < this.attributes.Count; index++)
			{
				XmlAttribute attribute = (XmlAttribute) this.attributes[index];
				string maxValue;
				if (attribute.IsNamed("name"))
				{
					this.current.SetNodeName(attribute.GetValue());
				}
				else if (attribute.IsNamed("ref"))
				{
					this.current.SetRefName(attribute.GetValue());
				}
				else if (attribute.IsNamed("minOccurs"))
				{
					this.current.SetMinOccurs(EdiHelper.ParseInt(attribute.GetValue()));
				}
				else if (attribute.IsNamed("maxOccurs"))
				{
					maxValue = attribute.GetValue();
					// "unbounded" is matched without regard to case and is stored as -1.
					if (StringHelper2.EqualsIgnoreCase(maxValue, "unbounded"))
					{
						this.current.SetMaxOccurs(-1);
					}
					else
					{
						this.current.SetMaxOccurs(EdiHelper.ParseInt(maxValue));
					}
				}
			}
		}

		private void PushGroup(SchemaNode2 node)
		{
			this.groupStack.Add((object) node);
		}

		private SchemaNode2 PeekGroup()
		{
			SchemaNode2 result;
			// An empty stack yields null, which callers read as "attach at top level".
			if (this.groupStack.Count > 0)
			{
				result = (SchemaNode2) this.groupStack[this.groupStack.Count - 1];
			}
			else
			{
				result = null;
			}
			return result;
		}

		private SchemaNode2 PopGroup()
		{
			SchemaNode2 top = this.PeekGroup();
			SchemaNode2 result;
			// Popping an empty stack returns null and leaves the stack untouched.
			if (top != null)
			{
				this.groupStack.RemoveAtIndex(this.groupStack.Count - 1);
			}
			result = top;
			return result;
		}

		public override void OnElementStart(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			// Text is cleared at every start tag, so at an end tag it holds only the text since
			// the most recent start tag. That is reliable only for leaf elements such as Release.
			this.text = "";
			// Include is honoured at any depth, inside or outside the message group.
			if (StringHelper2.EqualsIgnoreCase(localName, "Include"))
			{
				this.ProcessInclude(this.GetAttribute("href"));
			}
			else if (this.depth >= 0)
			{
				if (StringHelper2.EqualsIgnoreCase(localName, "Segment"))
				{
					this.current = new SchemaNode2();
					this.ReadAttributes();
					// An LS segment opens a loop node: the loop is pushed before LS is attached,
					// so LS becomes the loop's first child. The loop's effective name, and so the
					// builder's loop name, then comes from LS.
					if (this.current.GetNodeName() != null && this.current.GetNodeName().Equals("LS"))
					{
						this.current.SetRefName("LS");
						SchemaNode2 loop = new SchemaNode2();
						loop.SetNodeName("LSLoop1");
						this.depth++;
						this.PushGroup(loop);
					}
					SchemaNode2 parent = this.PeekGroup();
					if (parent != null)
					{
						parent.AddChild(this.current);
					}
					else
					{
						this.registry.AddTopLevelNode(this.current);
					}
					// LE is first attached inside the loop. The loop is then popped and attached
					// to its own parent, so the loop's children run from LS through LE.
					if (this.current.GetNodeName() != null && this.current.GetNodeName().Equals("LE"))
					{
						this.current.SetRefName("LE");
						if ((this.depth = this.depth - 1) >= 0)
						{
							this.current = this.PopGroup();
							parent = this.PeekGroup();
							if (parent != null)
							{
								parent.AddChild(this.current);
							}
							else
							{
								this.registry.AddTopLevelNode(this.current);
							}
							this.current = null;
						}
					}
				}
				else if (StringHelper2.EqualsIgnoreCase(localName, "Group"))
				{
					// A group is pushed before its attributes are read and is attached to its
					// parent only at its end tag. This keeps it in document order among its
					// siblings.
					this.depth++;
					this.current = new SchemaNode2();
					this.PushGroup(this.current);
					this.ReadAttributes();
				}
			}
			else if (StringHelper2.EqualsIgnoreCase(localName, "Group"))
			{
				string name = EdiHelper.ToLower(this.GetAttribute("name"));
				// Names are lowercased first, so "Message" and "MESSAGE_850" both start structure
				// mode.
				if (name.Equals("message") || name.StartsWith("message_", System.StringComparison.Ordinal))
				{
					this.depth = 0;
					this.groupStack.Clear();
				}
			}
		}

		public override void OnElementEnd(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			// Element names are compared in lowercase, so "Release" and "RELEASE" are handled
			// alike.
			qualifiedName = EdiHelper.ToLower(qualifiedName);
			if (qualifiedName.Equals("release"))
			{
				this.release = this.text.Trim();
			}
			else if (qualifiedName.Equals("agency"))
			{
				this.agency = this.text.Trim();
			}
			else if (qualifiedName.Equals("version"))
			{
				this.version = this.text.Trim();
			}
			else if (qualifiedName.Equals("messagetype"))
			{
				this.registry.SetAgency(this.text.Trim());
			}
			else if (qualifiedName.Equals("meta"))
			{
				this.ApplyMeta();
			}
			else if (this.depth >= 0)
			{
				SchemaNode2 parent = null;
				if (qualifiedName.Equals("group"))
				{
					// Closing the message group itself takes depth from 0 to -1 without popping
					// anything, which ends structure mode. Inner groups reach 0 or more and are
					// popped and attached.
					if ((this.depth = this.depth - 1) >= 0)
					{
						this.current = this.PopGroup();
						parent = this.PeekGroup();
						if (parent != null)
						{
							parent.AddChild(this.current);
						}
						else
						{
							this.registry.AddTopLevelNode(this.current);
						}
						this.current = null;
					}
				}
			}
		}

		public override void OnText(string value)
		{
			// Text is appended because the parser may deliver one element's content in several
			// pieces.
			this.text += value;
		}
	}
}

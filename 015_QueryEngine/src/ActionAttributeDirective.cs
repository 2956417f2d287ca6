/*
 * Builds an IfRule from a tag node by reading its attr, action and item attributes into the
 * inherited selector and action fields during construction. The static constructor creates the
 * shared Keywords descriptor before any instance exists. Each constructor uses that descriptor to
 * resolve the display name, which GetDisplayName returns and error messages quote.
 */
using System;

namespace QueryEngine
{
	
	
	internal sealed class ActionAttributeDirective:IfRule
	{
		
		internal static KeywordDescriptor Keywords;
		
		//DTD for this tag
		
		// ATTRIBUTES
		// attr		NORMAL{0,1}
		// action	EVDEFEN{0,1}
		// item		NORMAL{0,1}
		
		//TAG CONTENTS
		// null
		
		
		private string displayName = null;
		public ActionAttributeDirective(NavigatorNode node):base()
		{
			element = node;
			displayName = ActionAttributeDirective.Keywords.ResolveName(node);
			elseBranch = null;
			
			//read the tag attributes from the tag start
			IValueHolder attributes = element.Attributes.GetIterator();
			// Each attribute is matched by its local name. Both attr and item become
			// AttributeValue selectors bound to the node, while action is kept as raw text; any
			// other name aborts compilation. A repeated attribute overwrites the earlier value.
			while (attributes.HasNext())
			{
				QualifiedAttribute attribute = (QualifiedAttribute) attributes.Next();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				bool mismatch = !TextUtil.EqualsIgnoreCase(name, "attr");
				if (!mismatch)
				{
					attrSelector = new AttributeValue(value, element);
				}
				else
				{
					mismatch = !TextUtil.EqualsIgnoreCase(name, "action");
					if (!mismatch)
					{
						action = value;
					}
					
					else
					{
						mismatch = !TextUtil.EqualsIgnoreCase(name, "item");
						if (!mismatch)
						{
							itemSelector = new AttributeValue(value, element);
						}
						else
						{
							throw new RuleCompileException(displayName, "Unknown attribute " + name + ".", element);
						}
					}
				}
			}
			
			operatorName = "null";
			
			// Either selector is enough, so construction fails only when both attr and item are
			// absent.
			if (attrSelector == null && itemSelector == null)
			{
				throw new RuleCompileException(displayName, "Attribute 'attr' must be specified for " + displayName + ".", element);
			}
		}
		
		public override string GetDisplayName()
		{
			string name = displayName;
			return name;
		}
		/// <summary>
		/// Runs once before the type is first used, so Keywords is set before any constructor calls
		/// ResolveName. The descriptor holds the base name, its rsb, api and arc prefixed forms,
		/// and two aliases.
		/// </summary>
		static ActionAttributeDirective()
		{
			string name = "notexist";
			string rsbName = "rsb:notexist";
			string apiName = "api:notexist";
			string arcName = "arc:notexist";
			string[] aliases = new string[]{"notexists", "null"};
			ActionAttributeDirective.Keywords = new KeywordDescriptor(name, rsbName, apiName, arcName, aliases);
		}
	}
}

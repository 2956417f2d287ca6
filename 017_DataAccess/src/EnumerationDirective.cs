/*
 * Runs its child directives once per enumerated value, exposing each value on a shared enumeration
 * item. The constructor turns the element's attributes into FormatExpression fields and rejects
 * unknown or conflicting ones. Evaluate resolves the source item, binds the enumeration item to
 * it, and picks one of three modes: a numeric or single-character range, a delimited list, or the
 * attributes of an item selected by name pattern or namespace. Each pass writes _value, _index and
 * related attributes and calls RunChildren, which also runs the header once. Attach collects
 * header and footer children, and the footer runs only if at least one pass ran.
 */
using System;

namespace DataAccess
{
	internal sealed class EnumerationDirective:Directive, IChildCollector
	{
		private FormatExpression _prefix;
		private FormatExpression _item;
		private EvalContext _element;
		private FormatExpression _namespace;
		private FormatExpression _listSeparator = null;
		private AttributeItem _enumItem = null;
		private FormatExpression _recurse = null;
		private FormatExpression _list = null;
		private System.String _dyntemp;
		private FormatExpression _range = null;
		private FormatExpression _separatorExpr = null;
		/// <summary>
		/// Reset to false at the start of each Evaluate and set by the first RunChildren; it makes
		/// the header run once, blanks the separator on the first pass, and gates the footer.
		/// </summary>
		private bool _isSeparatorProcessed = false;
		private bool _expand = false;
		private ItemEvaluator _headerEvaluator = null;
		private AttributeItem _sourceItem = null;
		private RsbScriptBlock _footerBlock = null;
		/// <summary>
		/// Used to split list text and to join several attribute values into one _value; a sep
		/// attribute overwrites it, and the new value stays for later evaluations.
		/// </summary>
		internal System.String SeparatorText = "\n";
		
		public EnumerationDirective(EvalContext element)
		{
			_element = element;
			// Each attribute of the element is mapped to one field; a later duplicate replaces the
			// earlier expression, and any unrecognized name throws.
			ChildEnumerator attribs = _element.d.h();
			while (attribs.vO())
			{
				NameValuePair pair = (NameValuePair) attribs.vn();
				System.String name, value;
				name = pair.T();
				value = pair.U();
				
				if (StringHelper.g(name, "item"))
				{
					this._item = new FormatExpression(value, _element);
				}
				
				else if (StringHelper.g(name, "attr") || StringHelper.g(name, "prefix"))
				{
					_prefix = new FormatExpression(value, _element);
				}
				
				else if (StringHelper.g(name, "ns"))
				{
					_namespace = new FormatExpression(value, _element);
				}
				
				else if (name.StartsWith("sep"))
				{
					_separatorExpr = new FormatExpression(value, _element);
				}
				
				else if (name.StartsWith("listseparator"))
				{
					_listSeparator = new FormatExpression(value, _element);
				}
				
				else if (StringHelper.g(name, "range"))
				{
					_range = new FormatExpression(value, _element);
				}
				
				else if (StringHelper.g(name, "list"))
				{
					_list = new FormatExpression(value, _element);
				}
				
				else if (StringHelper.g(name, "recurse"))
				{
					_recurse = new FormatExpression(value, _element);
				}
				
				else if (StringHelper.g(name, "expand"))
				{
					// Only a value that StringHelper.g matches against "true" enables expand; any
					// other value leaves it false.
					_expand = StringHelper.g(value, "true");
				}
				else 
				{
					throw new ScriptException("rsb:enum", "Unknown attribute " + name + ".", _element);
				}
			}
			
			// Source selection modes exclude each other: prefix versus namespace, list versus any
			// item selector or range, and range versus any item selector.
			if (_namespace != null && _prefix != null)
			{
				throw new ScriptException("rsb:enum", "An item can be enumerated based on a prefix OR a namespace, not both.", _element);
			}
			if (_list != null && (_item != null || _prefix != null || _namespace != null || _range != null))
			{
				throw new ScriptException("rsb:enum", "Only list and separator may be specified when enumerating through a list.", _element);
			}
			if (_range != null && (_item != null || _prefix != null || _namespace != null))
			{
				throw new ScriptException("rsb:enum", "Item, prefix or separator should not be specified while enumerating through a range", _element);
			}
		}
		
		/// <summary>
		/// Runs one enumeration pass. The separator starts as a comma, is replaced by sep and then
		/// by listseparator, and is forced to empty on the first pass so children can put it before
		/// every value; for values a, b, c the passes see "", ",", ",".
		/// </summary>
		private void RunChildren(ScriptContext context)
		{
			// An RsbStopException ends only the current pass; the caller's loop then continues
			// with the next value.
			try
			{
				System.String _separator = ",";
				if (_separatorExpr != null)
				{
					_separator = _separatorExpr.Evaluate(context);
				}
				if (_listSeparator != null)
				{
					_separator = _listSeparator.Evaluate(context);
				}
				if (!_isSeparatorProcessed)
				{
					if (_headerEvaluator != null)
					{
						_headerEvaluator.Evaluate(context);
					}
					_separator = "";
				}
				_isSeparatorProcessed = true;
				_enumItem.SetAttribute("_separator", _separator);
				// Child directives run in document order, and children with no attached directive
				// are skipped.
				ChildEnumerator ci = _element.V().h();
				while (ci.vO())
				{
					EvalContext cu = (EvalContext) ci.vn();
					Directive instruction = (Directive)cu.bwe;
					if (instruction != null)
					{
						instruction.Evaluate(context);
					}
				}
			}
			catch (RsbStopException)
			{
			}
		}
		
		/// <summary>
		/// Splits the list on every character of SeparatorText, so a multi-character separator acts
		/// as a set of delimiters. _count includes empty pieces, which are skipped, and _index
		/// keeps the original position: "a,,b" with sep "," gives _count 3 and passes for a at
		/// index 1 and b at index 3.
		/// </summary>
		private void EnumerateList(ScriptContext context)
		{
			System.String listText = _list.Evaluate(context);
			if (_separatorExpr != null)
			{
				SeparatorText = _separatorExpr.Evaluate(context);
			}
			System.String[] vals = listText.Split(SeparatorText.ToCharArray());
			_enumItem.SetAttribute("_count", "" + vals.Length);
			for (int j = 0; j < vals.Length; j++)
			{
				System.String val = vals[j].Trim();
				if (val.Equals(""))
				{
					continue;
				}
				_enumItem.SetAttribute("_index", "" + (j + 1));
				_enumItem.SetAttribute("_value", val);

				RunChildren(context);
			}
		}
		
		private void EnumerateRange(ScriptContext context)
		{
			System.String dots = _range.Evaluate(context);
			int loc = - 1;
			System.String low = null;
			System.String high = null;
			// A range containing ".." is split into both ends; a bare value is the high end, with
			// the low end "1" when PathHelper.JJ accepts it and "a" otherwise.
			if ((loc = dots.IndexOf("..")) >= 0)
			{
				low = StringHelper.K(dots, 0, loc);
				high = StringHelper.h(dots, loc + 2);
			}
			else 
			{
				high = dots;
				if (PathHelper.JJ(high))
				{
					low = "1";
				}
				else 
				{
					low = "a";
				}
			}
			// When PathHelper.JJ accepts the high end, both ends are converted to int with
			// PathHelper.g, and the low end must also be accepted or the range is rejected.
			if (PathHelper.JJ(high))
			{
				int incr = 1;
				int lowV = 0;
				int highV = PathHelper.g(high);
				if (PathHelper.JJ(low))
				{
					lowV = PathHelper.g(low);
				}
				else 
				{
					throw new ScriptException("rsb:enum", "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", _element);
				}
				
				if (highV < lowV)
				{
					incr = - 1;
				}
				// The loop is inclusive and steps by one toward the high end: low 5 and high 2
				// give incr -1 and values 5, 4, 3, 2.
				for (int i = lowV; i != highV + incr; i += incr)
				{
					_enumItem.SetAttribute("_value", "" + i);
					RunChildren(context);
				}
			}
			else if (high.Length == 1 && low.Length == 1)
			{
				// Otherwise both ends must be single characters, enumerated inclusively by
				// character code in either direction, so "z..x" yields z, y, x.
				char lowChar = low[0];
				char highChar = high[0];
				int incr = 1;
				if (highChar < lowChar)
				{
					incr = - 1;
				}
				for (int i = lowChar; i != highChar + incr; i += incr)
				{
					_enumItem.SetAttribute("_value", "" + ((char) i));
					RunChildren(context);
				}
			}
			else 
			{
				throw new ScriptException("rsb:enum", "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", _element);
			}
		}
		
		/// <summary>
		/// The enumeration item is created once per directive under a name from context.im("_enum")
		/// and then reused. Each call clears it, rebinds it to the source item and registers it
		/// with the context; the finally block undoes this even when an AbortException ends the
		/// loop early.
		/// </summary>
		public void Evaluate (ScriptContext context)
		{
			context.I();
			context.il(_element.bwb);
			_isSeparatorProcessed = false;
			System.String prefix = "*";
			System.String nameSpace = null;
			if (_dyntemp == null || _enumItem == null)
			{
				_dyntemp = context.im("_enum");
				_enumItem = context.W(_dyntemp);
			}
			if (_prefix != null)
			{
				prefix = _prefix.Evaluate(context);
				// An attr value like "src.name" selects item src and uses the lower-cased text
				// after the dot as the pattern; it cannot be combined with the item parameter and
				// may not end in a dot.
				int sidx = prefix.IndexOf('.');
				if (this._item != null && sidx != - 1)
				{
					throw new ScriptException("rsb:enum", "You can either specify an item name using the item parameter or as part of the attr parameter but not both. Item parameter specified is " + this._item.Evaluate(context) + " and attr parameter specified is " + prefix + ".", this._element);
				}
				if (sidx != - 1)
				{
					if (sidx == prefix.Length - 1)
					{
						throw new ScriptException("rsb:enum", "The attr paramter should not end in '.'", _element);
					}
					_sourceItem = context.d(StringHelper.K(prefix, 0, sidx));
					prefix = StringHelper.h(prefix, sidx + 1).ToLower();
				}
			}
			
			// The item name "_" and the absence of any item selector both fall back to
			// context.jq(); an item chosen through attr is kept when item is absent.
			if (this._item != null)
			{
				System.String itemName = this._item.Evaluate(context);
				if (itemName.Equals("_"))
				{
					_sourceItem = context.jq();
				}
				else 
				{
					_sourceItem = context.d(itemName);
				}
				if (_sourceItem == null)
				{
					throw new ScriptException("rsb:enum", "The item " + this._item.Evaluate(context) + " does not exist.", _element);
				}
			}
			else if (_sourceItem == null)
			{
				_sourceItem = context.jq();
			}
			if (_namespace != null)
			{
				nameSpace = _namespace.Evaluate(context);
			}
			this._enumItem.vX();
			this._enumItem.vz(_sourceItem);
			try
			{
				ObjectList keys = null;
				ObjectList vals = null;
				bool includeIndexed = true;
				context.ie(this._enumItem);
				context.io(this._enumItem);
				if (_range != null)
				{
					EnumerateRange(context);
				}
				else if (_list != null)
				{
					EnumerateList(context);
				}
				else 
				{
					// Only the value "false", in any case, turns off indexed names in the listing.
					if (this._recurse != null && this._recurse.Evaluate(context).ToLower().Equals("false"))
					{
						includeIndexed = false;
					}
					// A prefix ending in # or lacking a trailing * names a single attribute whose
					// values get one pass each: "tags#" with values x and y gives _attr tags#1 and
					// tags#2 with _index 1 and 2.
					if (prefix.EndsWith("#") || !prefix.EndsWith("*"))
					{
						if (prefix.EndsWith("#"))
						{
							prefix = StringHelper.K(prefix, 0, (prefix.Length - 1));
						}
						vals = _sourceItem.GetValues(prefix, true);
						if (vals != null)
						{
							for (int i = 0; i < vals.I(); i++)
							{
								this._enumItem.SetAttribute("_attr", prefix + "#" + (i + 1));
								this._enumItem.SetAttribute("_value", (System.String) vals.L(i));
								this._enumItem.SetAttribute("_index", "" + (i + 1));
								RunChildren(context);
							}
						}
					}
					else 
					{
						// Otherwise names matching the namespace (prefixed with @) or the pattern
						// are listed and sorted; names starting with _ are skipped, yet _index
						// still counts them as positions in the sorted list.
						if (nameSpace != null)
						{
							keys = _sourceItem.ListAttributeNames("@" + nameSpace, includeIndexed);
						}
						else 
						{
							keys = _sourceItem.ListAttributeNames(prefix, includeIndexed);
						}
						keys.Sort();
						if (_separatorExpr != null)
						{
							SeparatorText = _separatorExpr.Evaluate(context);
						}
						for (int i = 0; i < keys.I(); i++)
						{
							System.String key = (System.String) keys.L(i);
							System.String concat = "";
							if (key.StartsWith("_"))
							{
								continue;
							}
							else 
							{
								vals = _sourceItem.GetValues(key, true);
								// With expand, an attribute holding several values gets one pass
								// per value, all sharing the attribute's _index.
								if (_expand && vals.I() > 1)
								{
									for (int j = 0; j < vals.I(); j++)
									{
										this._enumItem.WriteAttribute("_count", "" + vals.I());
										this._enumItem.SetAttribute("_attr", key + "#" + (j + 1));
										this._enumItem.SetAttribute("_value", (System.String) vals.L(j));
										this._enumItem.SetAttribute("_index", "" + (i + 1));
										RunChildren(context);
									}
								}
								else 
								{
									// Without expand the values are joined with SeparatorText into
									// a single pass, so x and y with the default separator become
									// "x\ny" with _count 2.
									for (int j = 0; j < vals.I(); j++)
									{
										if (j != 0)
										{
											concat += SeparatorText;
										}
										concat += (System.String) vals.L(j);
									}
									this._enumItem.WriteAttribute("_count", "" + vals.I());
									this._enumItem.WriteAttribute("_attr", key);
									this._enumItem.WriteAttribute("_value", concat);
									this._enumItem.WriteAttribute("_index", "" + (i + 1));
									RunChildren(context);
								}
							}
						}
					}
				}
			}
			catch (AbortException)
			{
			}
			finally
			{
				this._enumItem.ClearAttribute(null);
				this._enumItem.vX();
				context.jl();
				context.jO();
				// _sourceItem is cleared so the next Evaluate resolves its source again instead of
				// reusing this one.
				_sourceItem = null;
			}
			// The footer runs only if at least one pass reached RunChildren.
			if (_footerBlock != null && _isSeparatorProcessed)
			{
				_footerBlock.Evaluate(context);
			}
		}
		
		/// <summary>
		/// Header children (ItemEvaluator) and footer children (RsbScriptBlock) are handed to
		/// _element.q and remembered; a later child of the same kind replaces the earlier one, and
		/// other children are left alone.
		/// </summary>
		public void Attach (EvalContext child)
		{
			if (child.bwe is ItemEvaluator)
			{
				_element.q(child);
				_headerEvaluator = ((ItemEvaluator) child.bwe);
			}
			else if (child.bwe is RsbScriptBlock)
			{
				_element.q(child);
				_footerBlock = ((RsbScriptBlock) child.bwe);
			}
		}
	}
}

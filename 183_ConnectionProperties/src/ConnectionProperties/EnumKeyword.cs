/*
 * Runs a script keyword body once per element of a sequence: the attribute values of an item, a
 * split list, or a numeric or single-character range. The constructor turns each script attribute
 * into an expression and rejects mixed modes. Execute wraps ExecuteEnumeration with enter, fail
 * and leave notices. ExecuteEnumeration publishes each element on a reusable enum item as _value,
 * _index, _attr, _count and _separator, and pushes that item as both current item and output. It
 * then calls ExecuteIteration, which runs the optional first handler before the first pass and the
 * children on every pass. The last handler runs after the loop only if some pass ran.
 */
using System;

namespace ConnectionProperties {
internal sealed class EnumKeyword : ScriptKeyword, OaQ {
	private ValueExpression attrExpr;
	private ValueExpression itemExpr;
	private ValueExpression nsExpr;
	private CommandContext node;
	/// <summary>
	/// Computed once from Descriptor in the constructor and returned by GetLocation for error
	/// messages and for non-script output.
	/// </summary>
	private string location=null;
	private ValueExpression listSeparatorExpr=null;
	private ValueExpression recurseExpr=null;
	private ValueExpression listExpr=null;
	private ValueExpression rangeExpr=null;
	private ValueExpression separatorExpr=null;
	/// <summary>
	/// Set only from the literal expand attribute and read at construction, not per run; it makes
	/// an attribute with several values yield one pass per value instead of one joined pass.
	/// </summary>
	private bool expand=false;
	private Olf firstHandler=null;
	private OCr lastHandler=null;
	/// <summary>
	/// Created on the first execution and kept for later ones; each run clears its attributes and
	/// children in the finally block.
	/// </summary>
	private AttributeItem enumItem=null;
	/// <summary>
	/// Reset at the start of each enumeration and set by the first pass. This way the first handler
	/// and the empty separator apply once, and the last handler is skipped when nothing was
	/// enumerated.
	/// </summary>
	private bool started=false;
	public EnumKeyword(CommandContext context) {
		node=context;
		location=Descriptor.j(context);
		ChildIterator iterator=node.dsc.T();
		// Each attribute must match a known name or construction fails; names beginning with sep
		// or listseparator are matched by prefix.
		while (iterator.Xm()) {
			ScopedAttribute attribute=(ScopedAttribute) iterator.oz();
			string name=attribute.GetName();
			string value=attribute.GetValue();
			if (StringHelper.L(name,"item")) {
				itemExpr=new ValueExpression(value,node);
			} else if (StringHelper.L(name,"attr") || StringHelper.L(name,"prefix")) {
				attrExpr=new ValueExpression(value,node);
			} else if (StringHelper.L(name,"ns")) {
				nsExpr=new ValueExpression(value,node);
			} else if (name.StartsWith("sep")) {
				separatorExpr=new ValueExpression(value,node);
			} else if (name.StartsWith("listseparator")) {
				listSeparatorExpr=new ValueExpression(value,node);
			} else if (StringHelper.L(name,"range")) {
				rangeExpr=new ValueExpression(value,node);
			} else if (StringHelper.L(name,"list")) {
				listExpr=new ValueExpression(value,node);
			} else if (StringHelper.L(name,"recurse")) {
				recurseExpr=new ValueExpression(value,node);
			} else if (StringHelper.L(name,"expand")) {
				expand=StringHelper.L(value,"true");
			} else {
				throw new ScriptException(GetLocation(),"Unknown attribute "+name+".",node);
			}
		}
		// Mode checks: prefix and namespace exclude each other, a list excludes item, prefix,
		// namespace and range, and a range excludes item, prefix and namespace; separator is
		// allowed with all of them.
		if (nsExpr != null && attrExpr != null) {
			throw new ScriptException(GetLocation(),"An item can be enumerated based on a prefix OR a namespace, not both.",node);
		}
		if (listExpr != null && (itemExpr != null || attrExpr != null || nsExpr != null || rangeExpr != null)) {
			throw new ScriptException(GetLocation(),"Only list and separator may be specified when enumerating through a list.",node);
		}
		if (rangeExpr != null && (itemExpr != null || attrExpr != null || nsExpr != null)) {
			throw new ScriptException(GetLocation(),"Item, prefix or separator should not be specified while enumerating through a range",node);
		}
	}
	private static void ExecuteIteration(EnumKeyword keyword, RequestContext context) {
		try {
			// The separator defaults to a comma, and listseparator overrides separator when both
			// are given. The first pass gets an empty separator instead, so elements a, b, c see
			// "", ",", ",".
			string separator=",";
			if (keyword.separatorExpr != null) {
				separator=keyword.separatorExpr.D(context);
			}
			if (keyword.listSeparatorExpr != null) {
				separator=keyword.listSeparatorExpr.D(context);
			}
			if (!keyword.started) {
				keyword.ExecuteFirst(context);
				separator="";
			}
			keyword.started=true;
			keyword.enumItem.SetAttribute("_separator",separator);
			// A BreakException is caught here, so it ends only this pass's children; the caller's
			// loop goes on to the next element.
			keyword.ExecuteChildren(context);
		} catch (BreakException) {
		}
	}
	private static void EnumerateList(EnumKeyword keyword, RequestContext context) {
		string list=keyword.listExpr.D(context);
		string delimiter="\n";
		if (keyword.separatorExpr != null) {
			delimiter=keyword.separatorExpr.D(context);
		}
		// Every character of the separator splits the list, which is newline by default. Example:
		// "a, b,,c" with separator "," gives four parts, so _count is 4. Passes run for a (_index
		// 1), b (_index 2) and c (_index 4), because blank parts are skipped but still counted.
		string[] parts=list.Split(delimiter.ToCharArray());
		keyword.enumItem.SetAttribute("_count",""+parts.Length);
		for (int index=0;index < parts.Length;index++) {
			string part=parts[index].Trim();
			if (part.Equals("")) {
				continue;
			}
			keyword.enumItem.SetAttribute("_index",""+(index + 1));
			keyword.enumItem.SetAttribute("_value",part);
			ExecuteIteration(keyword,context);
		}
	}
	private static void EnumerateRange(EnumKeyword keyword, RequestContext context) {
		string range=keyword.rangeExpr.D(context);
		int dots=-1;
		string start=null;
		string end=null;
		// With '..', start and end are taken from either side of it. With only one bound, the
		// start is 1 when xl accepts the end and a otherwise.
		if ((dots=range.IndexOf("..")) != -1) {
			start=StringHelper.E(range,0,dots);
			end=StringHelper.y(range,dots + 2);
		} else {
			end=range;
			if (AttributeNames.xl(end)) {
				start="1";
			} else {
				start="a";
			}
		}
		// When xl accepts the end, both bounds go through xK and are walked as integers; the start
		// must pass xl too, or the range is rejected.
		if (AttributeNames.xl(end)) {
			int step=1;
			int first=0;
			int last=AttributeNames.xK(end);
			if (AttributeNames.xl(start)) {
				first=AttributeNames.xK(start);
			} else {
				throw new ScriptException(keyword.GetLocation(),"Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :",keyword.node);
			}
			// The step follows the direction, and the loop stops just past last, so both bounds
			// are included either way: 3..1 yields 3, 2, 1.
			if (last < first) {
				step=-1;
			}
			for (int value=first;value != last + step;value += step) {
				keyword.enumItem.SetAttribute("_value",""+value);
				ExecuteIteration(keyword,context);
			}
		} else {
			// Otherwise both bounds must be single characters, walked by char code: z..w yields z,
			// y, x, w.
			if (end.Length == 1 && (start.Length == 1)) {
				char firstChar=start[0];
				char lastChar=end[0];
				int step=1;
				if (lastChar < firstChar) {
					step=-1;
				}
				for (int value=firstChar;value != lastChar + step;value += step) {
					keyword.enumItem.SetAttribute("_value",""+(char) value);
					ExecuteIteration(keyword,context);
				}
			} else {
				throw new ScriptException(keyword.GetLocation(),"Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :",keyword.node);
			}
		}
	}
	public void Execute(RequestContext context) {
		// A QueueException is reported through NotifyFail and rethrown; the leave notice is sent
		// in every case.
		context.SetStage(node.dsh);
		context.NotifyEnter(this);
		try {
			ExecuteEnumeration(this,context);
		} catch (QueueException ex) {
			context.NotifyFail(this,ex);
			throw ;
		} finally {
			context.NotifyLeave(this);
		}
	}
	public static void ExecuteEnumeration(EnumKeyword keyword, RequestContext context) {
		keyword.started=false;
		string attr="*";
		string ns=null;
		string enumName=null;
		AttributeItem item=null;
		if (keyword.enumItem == null) {
			enumName=context.GenerateUniqueName("_enum");
			keyword.enumItem=context.EnsureItem(enumName);
		}
		if (keyword.attrExpr != null) {
			attr=keyword.attrExpr.D(context);
			// An attr of the form item.name picks the item and the attribute together, with the
			// name part lower-cased. This form cannot be combined with the item attribute and
			// cannot end in a dot.
			int dot=attr.IndexOf('.');
			if (keyword.itemExpr != null && dot != -1) {
				throw new ScriptException(keyword.GetLocation(),"You can either specify an item name using the item parameter or as part of the attr parameter but not both. Item parameter specified is "+keyword.itemExpr.D(context) + " and attr parameter specified is " + attr + ".",keyword.node);
			}
			if (dot != -1) {
				if (dot == attr.Length - 1) {
					throw new ScriptException(keyword.GetLocation(),"The attr parameter should not end in '.'",keyword.node);
				}
				item=context.TryGetItem(StringHelper.E(attr,0,dot));
				attr=StringHelper.y(attr,dot + 1).ToLower();
			}
		}
		// An item name of _ means the current item, and a named item must exist. With neither an
		// item attribute nor an item part in attr, the current item is used.
		if (keyword.itemExpr != null) {
			string itemName=keyword.itemExpr.D(context);
			if (itemName.Equals("_")) {
				item=context.PeekItem();
			} else {
				item=context.TryGetItem(itemName);
			}
			if (item == null) {
				throw new ScriptException(keyword.GetLocation(),"The item " + keyword.itemExpr.D(context)+ " does not exist.",keyword.node);
			}
		} else if (item == null) {
			item=context.PeekItem();
		}
		if (keyword.nsExpr != null) {
			ns=keyword.nsExpr.D(context);
		}
		// The target item becomes the only child of the enum item, which is then pushed as item
		// and output for the children. The finally block pops both in reverse order and clears the
		// enum item.
		keyword.enumItem.ClearChildren();
		keyword.enumItem.AddChild(item);
		try {
			ItemList names=null;
			bool recurse=true;
			context.PushItem(keyword.enumItem);
			context.PushOutput(keyword.enumItem);
			if (keyword.rangeExpr != null) {
				EnumerateRange(keyword,context);
			} else if (keyword.listExpr != null) {
				EnumerateList(keyword,context);
			} else {
				// A recurse value of "false", in any case, turns recursion off; an absent
				// attribute or any other value keeps the default.
				if (keyword.recurseExpr != null && keyword.recurseExpr.D(context).ToLower().Equals("false")) {
					recurse=false;
				}
				// An attr ending in # or not ending in * names a single attribute, and each of its
				// values is one pass with _attr name#n. Example: color# with values red and blue
				// gives color#1/red, then color#2/blue.
				if (attr.EndsWith("#") || !attr.EndsWith("*")) {
					if (attr.EndsWith("#")) {
						attr=StringHelper.E(attr,0,attr.Length - 1);
					}
					AttributeRef reference=AttributeNames.y(attr,item.HasItems());
					if (reference != null) {
						ItemList values=item.FindValues(reference.j,true);
						if (values != null) {
							for (int index=0;index < values.y();index++) {
								keyword.enumItem.SetAttribute("_attr",attr + "#" + (index + 1));
								keyword.enumItem.SetAttribute("_value",(string) values.F(index));
								keyword.enumItem.SetAttribute("_index",""+(index + 1));
								ExecuteIteration(keyword,context);
							}
						}
					}
				} else {
					// Otherwise the matching names, or the names in the namespace, are sorted and
					// visited. Names starting with _ are skipped and do not advance position,
					// which becomes _index.
					if (ns != null) {
						names=item.QueryValues("@" + ns,recurse);
					} else {
						names=item.QueryValues(attr,recurse);
					}
					names.Sort();
					// Several values are joined with this delimiter, newline by default, unless
					// expand splits them. Example: values x and y give one pass with _value "x",
					// newline, "y" and _count 2.
					string delimiter="\n";
					if (keyword.separatorExpr != null) {
						delimiter=keyword.separatorExpr.D(context);
					}
					int position=0;
					for (int nameIndex=0;nameIndex < names.y();nameIndex++) {
						string name=(string) names.F(nameIndex);
						string joined="";
						if (name.StartsWith("_")) {
							continue;
						}
						position++;
						AttributeRef reference=AttributeNames.y(name,item.HasItems());
						if (reference != null) {
							ItemList values=item.FindValues(reference.j,true);
							if (values != null) {
								// With expand, every value of the name gets its own pass, and all
								// of those passes share the same _index.
								if (keyword.expand && values.y() > 1) {
									for (int index=0;index < values.y();index++) {
										keyword.enumItem.SetAttr("_count",""+values.y());
										keyword.enumItem.SetAttribute("_attr",name + "#" + (index + 1));
										keyword.enumItem.SetAttribute("_value",(string) values.F(index));
										keyword.enumItem.SetAttribute("_index",""+position);
										ExecuteIteration(keyword,context);
									}
								} else {
									for (int index=0;index < values.y();index++) {
										if (index != 0) {
											joined=joined + delimiter;
										}
										joined=joined + (string) values.F(index);
									}
									keyword.enumItem.SetAttr("_count",""+values.y());
									keyword.enumItem.SetAttr("_attr",name);
									keyword.enumItem.SetAttr("_value",joined);
									keyword.enumItem.SetAttr("_index",""+position);
									ExecuteIteration(keyword,context);
								}
							}
						}
					}
				}
			}
		} catch (AbortException) {
			//DO NOTHING
		} finally {
			keyword.enumItem.ClearAttribute(null);
			keyword.enumItem.ClearChildren();
			context.PopOutput();
			context.PopItem();
		}
		// The last handler runs only if at least one pass ran, and only after the enum item has
		// been popped.
		if (keyword.started) {
			keyword.ExecuteLast(context);
		}
	}
	/// <summary>
	/// Runs each child node's keyword in order; children without a keyword are skipped.
	/// </summary>
	protected internal void ExecuteChildren(RequestContext context) {
		if (node == null) {
			return;
		}
		ItemList children=node.y();
		ChildIterator iterator=children.T();
		while (iterator.Xm()) {
			CommandContext child=(CommandContext) iterator.oz();
			ScriptKeyword childKeyword=(ScriptKeyword) child.e;
			if (childKeyword != null) {
				childKeyword.Execute(context);
			}
		}
	}
	protected internal void ExecuteFirst(RequestContext context) {
		if (firstHandler != null) {
			firstHandler.Execute(context);
		}
	}
	protected internal void ExecuteLast(RequestContext context) {
		if (lastHandler != null) {
			lastHandler.Execute(context);
		}
	}
	/// <summary>
	/// Olf nodes become the first handler and OCr nodes the last; both are passed to node.fU, and
	/// any other kind is ignored.
	/// </summary>
	public void RegisterHandler(CommandContext context) {
		if (context.e is Olf) {
			node.fU(context);
			firstHandler=(Olf) context.e;
		} else if (context.e is OCr) {
			node.fU(context);
			lastHandler=(OCr) context.e;
		}
	}
	public string GetLocation() {
		string result=location;
		return result;
	}
	/// <summary>
	/// A script writer gets generated code; any other output receives only the location.
	/// </summary>
	public void WriteCode(ScriptOutput output) {
		if (output is ScriptWriter) {
			WriteScript((ScriptWriter) output);
		} else {
			output.v(GetLocation());
		}
	}
	/// <summary>
	/// Emits a call carrying every expression, then a body with one block each for the first
	/// handler, the children and the last handler, with a null placeholder for each one that is
	/// absent. When none are present it writes three nulls instead.
	/// </summary>
	private void WriteScript(ScriptWriter writer) {
		if (node != null) {
			writer.K(node).y();
		}
		writer.w("RSBEnumKeyWord.Exec(");
		writer.s("RSBEnumKeyWord",new object[] {GetLocation(),itemExpr,attrExpr,nsExpr,separatorExpr,listSeparatorExpr,rangeExpr,listExpr,recurseExpr,expand});
		ItemList children=node.y();
		if (firstHandler != null || children.y() > 0 || lastHandler != null) {
			writer.P(1).w("/*@*/) {/*@*/").y().g();
			if (firstHandler != null) {
				writer.w("/*@*/protected void execFirst/*@*//*#, delegate#*/(RSBIntContext ").w(writer.a()).w(") throws RSBException {").y().g();
				firstHandler.WriteCode(writer);
				writer.O().w("}").y();
				writer.N();
			} else {
				writer.w("/*#, null#*/");
			}
			if (children.y() > 0) {
				writer.w("/*@*/protected void execChildren/*@*//*#, delegate#*/(RSBIntContext ").w(writer.a()).w(") throws RSBException {").y().g();
				ChildIterator iterator=children.T();
				while (iterator.Xm()) {
					CommandContext child=(CommandContext) iterator.oz();
					ScriptKeyword childKeyword=(ScriptKeyword) child.e;
					if (childKeyword != null) {
						childKeyword.WriteCode(writer);
					}
				}
				writer.O().w("}").y();
				writer.N();
			} else {
				writer.w("/*#, null#*/");
			}
			if (lastHandler != null) {
				writer.w("/*@*/protected void execLast/*@*//*#, delegate#*/(RSBIntContext ").w(writer.a()).w(") throws RSBException {").y().g();
				lastHandler.WriteCode(writer);
				writer.O().w("}").y();
				writer.N();
			} else {
				writer.w("/*#, null#*/");
			}
			writer.O().w("/*@*/}/*@*//*#)#*/");
		} else {
			writer.P(1).w("/*#, null, null, null#*/)");
		}
		writer.w(", ");
		writer.i().w(")").E();
	}
	/// <summary>
	/// Supplies the keyword names and the location computation; it is read by the constructor.
	/// </summary>
	internal static KeywordDefinition Descriptor=new KeywordDefinition("enum","rsb:enum","api:enum","arc:enum",new string[0]);
}

}

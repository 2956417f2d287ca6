/*
 * Builds script directives from parsed elements. The conditional tags (check, equals, notequals,
 * notnull, null) read their element's attributes into TagBase fields and set an Operator string,
 * and the remaining three directives import a library, copy a file's raw bytes to the output, or
 * render another script file. Each constructor walks the attributes once, throws ScriptException
 * on any unknown name, then checks which attribute combinations are required. Rendering happens
 * later against a ScriptContext. IncludeTag caches loaded files per instance and limits nesting
 * through the engine's include stack.
 */
namespace DataAccess
{
internal sealed class CheckTag:TagBase
{
	/// <summary>
	/// When set, Render evaluates this expression itself as a truth test instead of going through
	/// TagBase's operator handling.
	/// </summary>
	private AttributeExpression valueExpression = null;

	public CheckTag(EvalContext c)
	{
		Element = c;
		ElseBlock = null;
		// Names match case-insensitively, and a repeated attribute replaces the earlier value
		// because each branch simply reassigns its field.
		KeyEnumerator attributes = Element.Attributes.GetEnumerator();
		while(attributes.HasNext())
		{
			NameValuePair attribute = (NameValuePair)attributes.Next();
			string name = attribute.GetName();
			string value = attribute.GetValue();
			if(StringHelper.EqualsIgnoreCase(name, "attr"))
			{
				Attribute = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name,"item"))
			{
				this.Item = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name,"action"))
			{
				Action = value;
			}
			else if(StringHelper.EqualsIgnoreCase(name, "value"))
			{
				this.valueExpression = new AttributeExpression(value,Element);
			}
			else
			{
				throw new ScriptException("rsb:check","Unknown attribute "+name+".",Element);
			}
		}
		// Operator only matters on the 'attr' path, which is handled by base.Render.
		Operator = "hasvalue";
		if (Attribute == null && this.valueExpression == null) { throw new ScriptException("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", Element); }
		// A 'value' check may not be combined with 'attr', and it is also rejected when the base
		// class's AttributeName is already non-null.
		if (this.valueExpression != null && (Attribute != null || this.AttributeName != null)) { throw new ScriptException("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", Element); }
	}
	public override void Render(ScriptContext c)
	{
		// Without 'value', the attr, item and action handling is left entirely to TagBase.Render.
		if(this.valueExpression == null)
		{
			base.Render(c);
			return;
		}
		string value = this.valueExpression.Evaluate(c);
		// Any result other than the empty string or "false" in any case counts as true. For
		// example "0" or "no" render the children, while "FALSE" goes to the else branch.
		if(!value.Equals("") && !StringHelper.EqualsIgnoreCase(value,"false"))
		{
			// Children render in element order, and a child whose Compiled object is not set is
			// skipped. ElseBlock starts null in the constructor, so the else branch runs only once
			// it has been assigned.
			KeyEnumerator children = Element.GetChildren().GetEnumerator();
			while(children.HasNext())
			{
				EvalContext child = (EvalContext)children.Next();
				Directive directive = (Directive)child.Compiled;
				if(directive != null)
				{
					directive.Render(c);
				}
			}
		}
		else if(ElseBlock != null)
		{
			ElseBlock.Render(c);
		}
	}
}
internal sealed class EqualsTag:TagBase
{
	private string caseMode = null;

	public EqualsTag(EvalContext c)
	{
		Element = c;
		ElseBlock = null;
		KeyEnumerator attributes = Element.Attributes.GetEnumerator();
		while(attributes.HasNext())
		{
			NameValuePair attribute = (NameValuePair)attributes.Next();
			string name = attribute.GetName();
			string value = attribute.GetValue();
			if(StringHelper.EqualsIgnoreCase(name, "attr"))
			{
				Attribute = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name, "action"))
			{
				Action = value;
			}
			else if(StringHelper.EqualsIgnoreCase(name,"item"))
			{
				this.Item = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name, "value"))
			{
				Value = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name, "case"))
			{
				caseMode = value;
			}
			else
			{
				throw new ScriptException("rsb:equals","Unknown attribute "+name+".",Element);
			}
		}
		Operator = "equals";
		// A case value of "ignore" or "insensitive", in any letter case, selects case-insensitive
		// comparison. Any other value, or no case attribute, keeps plain "equals".
		if(caseMode != null && (caseMode.ToLower().Equals("ignore") || caseMode.ToLower().Equals("insensitive")))
		{
			Operator = "equalsignorecase";
		}
		// Both sides of the comparison are required, while item and action stay optional.
		if (Attribute == null || Value == null) { throw new ScriptException("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", Element); }
	}
}
internal sealed class NotNullTag:TagBase
{
	public NotNullTag(EvalContext c)
	{
		Element = c;
		ElseBlock = null;
		KeyEnumerator attributes = Element.Attributes.GetEnumerator();
		while(attributes.HasNext())
		{
			NameValuePair attribute = (NameValuePair)attributes.Next();
			string name = attribute.GetName();
			string value = attribute.GetValue();
			if(StringHelper.EqualsIgnoreCase(name, "attr"))
			{
				Attribute = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name, "action"))
			{
				Action = value;
			}
			else if(StringHelper.EqualsIgnoreCase(name,"item"))
			{
				this.Item = new AttributeExpression(value,Element);
			}
			else
			{
				throw new ScriptException("rsb:notnull","Unknown attribute "+name+".",Element);
			}
		}
		Operator = "notnull";
		// An 'item' attribute alone also satisfies this check, even though the message names only
		// 'attr'.
		if (Attribute == null && this.Item == null) { throw new ScriptException("rsb:notnull", "Attribute 'attr' must be specified for rsb:notnull.", Element); }
	}
}
internal sealed class NotEqualsTag:TagBase
{
	public NotEqualsTag(EvalContext c)
	{
		Element = c;
		ElseBlock = null;
		KeyEnumerator attributes = Element.Attributes.GetEnumerator();
		while(attributes.HasNext())
		{
			NameValuePair attribute = (NameValuePair)attributes.Next();
			string name = attribute.GetName();
			string value = attribute.GetValue();
			if(StringHelper.EqualsIgnoreCase(name, "attr"))
			{
				Attribute = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name,"value"))
			{
				Value = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name,"item"))
			{
				this.Item = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name, "action"))
			{
				Action = value;
			}
			else
			{
				throw new ScriptException("rsb:notequals","Unknown attribute "+name+".",Element);
			}
		}
		Operator = "notequals";
		// As with equals, both the left expression and the comparison value must be present.
		if (Attribute == null || Value == null) { throw new ScriptException("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", Element); }
	}
}
internal sealed class NullTag:TagBase
{
	public NullTag(EvalContext c)
	{
		Element = c;
		ElseBlock = null;
		KeyEnumerator attributes = Element.Attributes.GetEnumerator();
		while(attributes.HasNext())
		{
			NameValuePair attribute = (NameValuePair)attributes.Next();
			string name = attribute.GetName();
			string value = attribute.GetValue();
			if(StringHelper.EqualsIgnoreCase(name, "attr"))
			{
				Attribute = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name, "action"))
			{
				Action = value;
			}
			else if(StringHelper.EqualsIgnoreCase(name,"item"))
			{
				this.Item = new AttributeExpression(value,Element);
			}
			else
			{
				throw new ScriptException("rsb:notexist","Unknown attribute "+name+".",Element);
			}
		}
		Operator = "null";
		// Either attr or item is enough to build the tag.
		if (Attribute == null && this.Item == null) { throw new ScriptException("rsb:null", "Attribute 'attr' must be specified for rsb:null.", Element); }
	}
}
internal sealed class ImportTag:Directive
{
	private AttributeExpression library;

	/// <summary>
	/// Holds the element this import was built from, and every attribute expression is bound to it.
	/// </summary>
	protected internal EvalContext Element;
	private AttributeExpression namespaceUri;
	private AttributeExpression prefix;
	public ImportTag(EvalContext c)
	{
		Element = c;
		// The owner is registered before any attribute is parsed, so registration has already
		// happened even if the constructor then throws.
		NamespaceRegistry.Register(c.GetOwner());
		KeyEnumerator attributes = Element.Attributes.GetEnumerator();
		while(attributes.HasNext())
		{
			NameValuePair attribute = (NameValuePair)attributes.Next();
			string name = attribute.GetName();
			string value = attribute.GetValue();
			if(StringHelper.EqualsIgnoreCase(name, "lib"))
			{
				this.library = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name,"prefix"))
			{
				prefix = new AttributeExpression(value,Element);
			}
			else if(StringHelper.EqualsIgnoreCase(name,"ns"))
			{
				namespaceUri = new AttributeExpression(value,Element);
			}
			else
			{
				throw new ScriptException("rsb:import","Unknown attribute "+name+".",Element);
			}
		}
		if (this.library == null) { throw new ScriptException("rsb:import", "Attribute 'lib' must be specified for rsb:import.", Element); }
		// A prefix needs a namespace, but a namespace may be given without a prefix.
		if (prefix != null && namespaceUri == null) { throw new ScriptException("rsb:import", "Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.", Element); }
	}
	public void Render(ScriptContext c)
	{
		ScriptWriter writer = c.GetWriter();
		// The library is evaluated on each render, and an absent ns or prefix is passed to the
		// writer as null.
		writer.Import(this.library.Evaluate(c),namespaceUri!=null?namespaceUri.Evaluate(c):null,prefix!=null?prefix.Evaluate(c):null);
	}
}
internal sealed class IncludeCodeTag:Directive
{
	private EvalContext element;
	private AttributeExpression file;

	public IncludeCodeTag(EvalContext c)
	{
		this.element = c;
		KeyEnumerator attributes = this.element.Attributes.GetEnumerator();
		while(attributes.HasNext())
		{
			NameValuePair attribute = (NameValuePair)attributes.Next();
			string name = attribute.GetName();
			string value = attribute.GetValue();
			// Any attribute whose name starts with "file" or "document", such as "filename", sets
			// the source. A missing file is reported only at render time, not here.
			if(name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
			{
				this.file = new AttributeExpression(value,this.element);
			}
			else
			{
				throw new ScriptException("rsb:includec","Unknown attribute "+name+".",this.element);
			}
		}
	}
	public void Render(ScriptContext c)
	{
		// The abort check runs and this element's line is recorded on the context before any other
		// work.
		c.CheckAbort();
		c.SetCurrentLine(this.element.Line);
		IFileStream output = c.GetOutputStream();
		// With no output stream the method returns at once, so even a missing file attribute goes
		// unreported.
		if(output==null)
		return;
		if(this.file==null)
		{
			throw new ScriptException("rsb:includec","Missing file attribute.",this.element);
		}
		string path = this.file.Evaluate(c);
		try
		{
			// A null or empty evaluated path silently includes nothing.
			if(path!=null && !path.Equals(""))
			{
				string directory = this.element.Source.Directory;
				// A path containing '~' anywhere is resolved as virtual. Otherwise it is combined
				// with the directory of the source holding this tag, when that directory is known.
				if(path.IndexOf('~')!=-1)
				{
					path = PathHelper.ResolveVirtual(c,path);
				}
				else if(directory!=null)
				{
					path = PathHelper.Combine(c, directory, path);
				}
				IFileStream input = null;
				try
				{
					IFileSession session = new FileServiceProvider(c);
					input = (IFileStream)session.Open(path, "r", false);
					byte[] buffer = new byte[10*1024];
					int read = 0;
					while((read=input.Read(buffer, 0, 10*1024))>0)
					{
						output.Write(ByteConverter.GetString(buffer,0,read));
					}
				}
				finally
				{
					// Close errors are swallowed so they neither replace an earlier exception nor
					// fail a copy that already finished.
					try
					{
						if(input!=null)
						{
							input.Close();
						}
					}
					catch(System.Exception)
					{ }
				}
			}
		}
		catch(System.Exception ex)
		{
			// Any failure from opening, reading or writing is rewrapped with the path, which by
			// then has already been resolved.
			throw new ScriptException("rsb:includec","Could not include file "+path+". "+ExceptionText.Describe(ex),this.element);
		}
	}
}
internal sealed class IncludeTag:Directive
{
	private EvalContext element;
	private AttributeExpression file;
	/// <summary>
	/// This cache is per instance. ResolveBlock stores IncludedFile objects under the raw path, and
	/// ReadContent stores file text under the combined path.
	/// </summary>
	private PersistStringReader cache = new PersistStringReader();

	private bool resolveLocal = false;
	private string language = null;
	public IncludeTag(EvalContext c)
	{
		element = c;
		KeyEnumerator attributes = element.Attributes.GetEnumerator();
		while(attributes.HasNext())
		{
			NameValuePair attribute = (NameValuePair)attributes.Next();
			string name = attribute.GetName();
			string value = attribute.GetValue();
			// The file prefixes match in any case, while resolvelocal and language are
			// prefix-matched case-sensitively. Resolvelocal turns on only for the value "true" in
			// any case.
			if(name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
			{
				file = new AttributeExpression(value,element);
			}
			else if(name.StartsWith("resolvelocal"))
			{
				if(value.ToLower().Equals("true"))
				{
					resolveLocal = true;
				}
			}
			else if(name.StartsWith("language"))
			{
				this.language = value;
			}
			else
			{
				throw new ScriptException("rsb:include","Unknown attribute "+name+".",element);
			}
		}
		// A language tag must name a non-empty file.
		if (this.language != null && (file==null || file.ToString().Equals(""))) { throw new ScriptException("rsb:include", "The file to be included must be specified when language is set.", element); }
		// With resolvelocal and no language, the file is loaded now from the unevaluated
		// expression text, with no context. The resulting block replaces the owner's compiled
		// directive.
		if (resolveLocal && this.language == null && file != null)
		{
			IScriptBlock block = this.ResolveBlock(null, file.ToString());
			element.GetOwner().Compiled = block;
		}
	}

	public void Render(ScriptContext c)
	{
		// Language tags render nothing here, and their file text is available only through
		// ReadContent.
		if(this.language != null)
		{
			return;
		}
		c.CheckAbort();
		c.SetCurrentLine(element.Line);
		if(file==null)
		{
			throw new ScriptException("rsb:include","The file to be included must be specified.",element);
		}
		IScriptBlock block = this.ResolveBlock(c, file.Evaluate(c));
		if(block != null)
		{
			// More than 200 nested includes is treated as a circular reference. The push and pop
			// in try/finally keep the stack balanced even when the block throws.
			if(c.Engine.IncludeStack.Size()>200)
			{
				throw new ScriptException("rsb:include", "Unable to include file because scripts circular references.", element);
			}
			c.Engine.IncludeStack.Push(block);
			try
			{
				block.Render(c);
			}
			finally
			{
				c.Engine.IncludeStack.Pop();
			}
		}
	}
	public string GetLanguage()
	{
		string c = this.language;
		return c;
	}
	public string ReadContent()
	{
		// The path is built from the raw expression text plus the source directory, so it is never
		// evaluated. Only ConversionException is rewrapped, and other errors propagate unchanged.
		string path = PathHelper.Combine((ScriptContext)(null), element.Source.Directory, file.ToString());
		if (cache.ContainsKey(path)) { return(string)cache.Get(path); }
		string content = null;
		try
		{
			content = PathHelper.ReadFile((ExecutionContext)(null), path);
		}
		catch(ConversionException ex)
		{
			throw new ScriptException("rsb:include","Unable to read the file specified in include."+ExceptionText.Describe(ex),element);
		}
		cache.Put(path, content);
		return content;
	}
	IScriptBlock ResolveBlock(ScriptContext c, string path)
	{
		try
		{
			// The lookup uses the path as passed in, before '~' or directory resolution, so a
			// repeated path returns the loaded block without reloading or reattaching it.
			string key = path;
			if (cache.ContainsKey(key)) { return ((IncludedFile)cache.Get(key)).Block; }
			if(path!=null && !path.Equals(""))
			{
				string directory = element.Source.Directory;
				if(path.IndexOf('~')!=-1)
				{
					path = PathHelper.ResolveVirtual(c,path);
				}
				else if(directory!=null)
				{
					path = PathHelper.Combine(c,directory,path);
				}
				string resolvedPath = path;
				// Nested includes resolve relative to the included file's own directory. With
				// resolvelocal they resolve relative to this tag's source directory instead.
				string baseDirectory = PathHelper.GetDirectory(path);
				if(resolveLocal)
				{
					baseDirectory = directory;
				}
				IncludedFile included = new IncludedFile(resolvedPath,baseDirectory);
				included.Load();
				// The loaded root is linked both ways into this element's tree. Because cached
				// keys return earlier, this happens once per distinct path.
				element.AddChild(included.Root);
				included.Root.SetParent(element);
				cache.Put(key, included);
				return included.Block;
			}
		}
		catch(System.Exception ex)
		{
			throw new ScriptException("rsb:include", "Could not include file "+path+". "+ExceptionText.Describe(ex), element);
		}
		// Reached only for a null or empty path, and Render then skips rendering.
		return null;
	}
}
}

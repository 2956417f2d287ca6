/*
 * Defines the script tags that are built from an XML node: condition tags that derive from
 * TagElement, and import and include tags that implement IExecutable. Each constructor walks the
 * node's attributes once, stores each recognised name in a field, and throws
 * MelmeTroScriptException for any unknown name or missing required combination. The condition tags
 * put their operands into shared base fields and set P to an operation string, so most of their
 * run-time behaviour lives in the base class. The IExecutable tags evaluate their AttributeValue
 * fields against the ExecutionContext only inside Render. IncludeTag also keeps a per-instance
 * cache of loaded files and calls bfy.i before and bfy.G after running an included script.
 */
using System;

/// <summary>
/// Handles rsb:check, whose mode depends on whether a value attribute was given: without it the
/// inherited OS runs with P set to "hasvalue", and with it the tag runs its own true or false
/// branch.
/// </summary>
internal sealed class CheckTag : TagElement
{
    //Fields
    private AttributeValue valueAttr = null;

    //Constructors
    public CheckTag(XmlNode node)
    {
        //Base Constructor
        base.R = node;
        // B starts null, and the false branch of OS tests B before calling it, so with B left null
        // a false value runs nothing.
        base.B = null;

        //Parse Tag Attributes
        NodeEnumerator attributes = base.R.Namespaces.OK();
        // The loop ends once OC returns false, and each entry is cast to XmlAttribute and matched
        // by local name through TextUtil.e. After the loop, attr or value must be present, and
        // value may not be combined with attr.
        while (true)
        {
            //Do we have more Attributes?
            if (!attributes.OC())
                break;

            //Extract out Attribute With Value
            XmlAttribute attribute = (XmlAttribute)attributes.Or();
            string name = attribute.GetLocalName();
            string value = attribute.GetValue();

            //Which Attribute?
            if (TextUtil.e(name, "attr"))
                base.V = new AttributeValue(value, base.R);
            else
                if (TextUtil.e(name, "item"))
                base.bkp = new AttributeValue(value, base.R);
            else
                if (TextUtil.e(name, "action"))
                base.bko = value;
            else
                if (TextUtil.e(name, "value"))
                valueAttr = new AttributeValue(value, base.R);
            else
                throw new MelmeTroScriptException("rsb:check", "Unknown attribute " + name + ".", base.R);
        }

        //Validate Parsing
        if (base.V == null && valueAttr == null)
            throw new MelmeTroScriptException("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", base.R);

        //Check Type
        if ((valueAttr != null) && (base.V != null || q != null))
            throw new MelmeTroScriptException("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", base.R);

        //Set Type Of Operation
        this.P = "hasvalue";
    }

    //Public Methods
    public override void OS(ExecutionContext context)
    {
        //Do Checks?
        if (valueAttr == null)
        {
            // With no value attribute, the work goes to TagElement.OS, which gets the V, bkp, bko
            // and P fields set in the constructor.
            base.OS(context);
            return;
        }

        //Get Value Of Check
        string checkValue = this.valueAttr.i(context);

        //Return Value Of True?
        if (!checkValue.Equals("") && !TextUtil.e(checkValue, "false"))
        {
            //Execute Go-Forward
            NodeEnumerator children = base.R.GetChildren().OK();
            // Any evaluated value other than the empty string or one matching "false" through
            // TextUtil.e counts as true, so for example "0" or "no" still run the children in
            // document order.
            while (children.OC())
            {
                XmlNode childNode = (XmlNode)children.Or();
                // Each child runs through its Tag, and child nodes whose Tag is null are skipped.
                IExecutable child = (IExecutable)childNode.Tag;
                if (child != null)
                    child.Render(context);
            }
        }
        else
        {
            //Execute Else-Clause
            if (this.B != null)
                this.B.OS(context);
        }
    }
}
/// <summary>
/// Handles rsb:equals, which needs both attr (into V) and value (into d), and picks its operation
/// from the optional case attribute.
/// </summary>
internal sealed class EqualsTag : TagElement
{
    //Fields
    private string caseOption = null;

    //Constructors
    public EqualsTag(XmlNode node)
    {
        //Base Constructor
        base.R = node;
        // The else target is cleared here, as in the other condition tags.
        base.B = null;

        //Parse Tag Attributes
        NodeEnumerator attributes = base.R.Namespaces.OK();
        // The recognised names are attr, action, item, value and case, and any other name rejects
        // the tag when it is built.
        while (true)
        {
            //Do we have more Attributes?
            if (!attributes.OC())
                break;

            //Extract out Attribute With Value
            XmlAttribute attribute = (XmlAttribute)attributes.Or();
            string name = attribute.GetLocalName();
            string value = attribute.GetValue();

            //Which Attribute?
            if (TextUtil.e(name, "attr"))
                base.V = new AttributeValue(value, base.R);
            else
                if (TextUtil.e(name, "action"))
                base.bko = value;
            else
                if (TextUtil.e(name, "item"))
                base.bkp = new AttributeValue(value, base.R);
            else
                if (TextUtil.e(name, "value"))
                base.d = new AttributeValue(value, base.R);
            else
                if (TextUtil.e(name, "case"))
                this.caseOption = value;
            else
                throw new MelmeTroScriptException("rsb:equals", "Unknown attribute " + name + ".", base.R);
        }

        //Validate Parsing
        if (base.V == null || base.d == null)
            throw new MelmeTroScriptException("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", base.R);

        //Ignore Case?
        if (this.caseOption != null && (this.caseOption.ToLower().Equals("ignore") || this.caseOption.ToLower().Equals("insensitive")))
        {
            //Set Type Of Operation
            this.P = "equalsignorecase";
            // The case option is lowercased before comparison, so "IGNORE" or "Insensitive" both
            // select "equalsignorecase", and returning here keeps the final assignment from
            // resetting P. Any other value, such as "sensitive", falls through to "equals".
            return;
        }

        //Set Type Of Operation
        this.P = "equals";
    }
}
/// <summary>
/// Handles rsb:notnull with P set to "notnull". Either attr or item satisfies the
/// required-attribute check, and no value operand is read.
/// </summary>
internal sealed class NotNullTag : TagElement
{
    //Constructors
    public NotNullTag(XmlNode node)
    {
        //Base Constructor
        base.R = node;
        base.B = null;

        //Parse Tag Attributes
        NodeEnumerator attributes = base.R.Namespaces.OK();
        // Only attr, action and item are recognised here.
        while (true)
        {
            //Do we have more Attributes?
            if (!attributes.OC())
                break;

            //Extract out Attribute With Value
            XmlAttribute attribute = (XmlAttribute)attributes.Or();
            string name = attribute.GetLocalName();
            string value = attribute.GetValue();

            //Which Attribute?
            if (TextUtil.e(name, "attr"))
                base.V = new AttributeValue(value, base.R);
            else
                if (TextUtil.e(name, "action"))
                base.bko = value;
            else
                if (TextUtil.e(name, "item"))
                base.bkp = new AttributeValue(value, base.R);
            else
                throw new MelmeTroScriptException("rsb:notnull", "Unknown attribute " + name + ".", base.R);
        }

        //Validate Parsing
        if (base.V == null && base.bkp == null)
            throw new MelmeTroScriptException("rsb:notnull", "Attribute 'attr' must be specified for rsb:notnull.", base.R);

        //Set Type Of Operation
        this.P = "notnull";
    }
}
/// <summary>
/// Handles rsb:notequals, which needs both attr and value. It has no case attribute, so there is no
/// case-insensitive variant, and P is always "notequals".
/// </summary>
internal sealed class NotEqualsTag : TagElement
{
    //Constructors
    public NotEqualsTag(XmlNode node)
    {
        //Base Constructor
        base.R = node;
        base.B = null;

        //Parse Tag Attributes
        NodeEnumerator attributes = base.R.Namespaces.OK();
        // The recognised names are attr, value, item and action.
        while (true)
        {
            //Do we have more Attributes?
            if (!attributes.OC())
                break;

            //Extract out Attribute With Value
            XmlAttribute attribute = (XmlAttribute)attributes.Or();
            string name = attribute.GetLocalName();
            string value = attribute.GetValue();

            //Which Attribute?
            if (TextUtil.e(name, "attr"))
                base.V = new AttributeValue(value, base.R);
            else
                if (TextUtil.e(name, "value"))
                base.d = new AttributeValue(value, base.R);
            else
                if (TextUtil.e(name, "item"))
                base.bkp = new AttributeValue(value, base.R);
            else
                if (TextUtil.e(name, "action"))
                base.bko = value;
            else
                throw new MelmeTroScriptException("rsb:notequals", "Unknown attribute " + name + ".", base.R);
        }

        //Validate Parsing
        if (base.V == null || base.d == null)
            throw new MelmeTroScriptException("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", base.R);

        //Set Type Of Operation
        this.P = "notequals";
    }
}
/// <summary>
/// Handles rsb:null, the counterpart of NotNullTag: the same three attributes, with either attr or
/// item required and P set to "null".
/// </summary>
internal sealed class NullTag : TagElement
{
    //Constructors
    public NullTag(XmlNode node)
    {
        //Base Constructor
        base.R = node;
        base.B = null;

        //Parse Tag Attributes
        NodeEnumerator attributes = base.R.Namespaces.OK();
        // Only attr, action and item are accepted.
        while (true)
        {
            //Do we have more Attributes?
            if (!attributes.OC())
                break;

            //Extract out Attribute With Value
            XmlAttribute attribute = (XmlAttribute)attributes.Or();
            string name = attribute.GetLocalName();
            string value = attribute.GetValue();

            //Which Attribute?
            if (TextUtil.e(name, "attr"))
                base.V = new AttributeValue(value, base.R);
            else
                if (TextUtil.e(name, "action"))
                base.bko = value;
            else
                if (TextUtil.e(name, "item"))
                base.bkp = new AttributeValue(value, base.R);
            else
                throw new MelmeTroScriptException("rsb:notexist", "Unknown attribute " + name + ".", base.R);
        }

        //Validate Parsing
        if (base.V == null && base.bkp == null)
            throw new MelmeTroScriptException("rsb:null", "Attribute 'attr' must be specified for rsb:null.", base.R);

        //Set Type Of Operation
        this.P = "null";
    }
}
/// <summary>
/// Handles rsb:import by implementing IExecutable directly instead of TagElement, so it keeps its
/// own node reference in the context field.
/// </summary>
internal sealed class ImportTag : IExecutable
{
    //Fields
    private AttributeValue libAttr = null;
    protected internal XmlNode context = null;
    private AttributeValue nsAttr = null;
    private AttributeValue prefixAttr = null;
    internal static char[] pathSeparators;

    //Constructors
    public ImportTag(XmlNode node)
    {
        this.context = node;
        ContextRegistry.G(node.GetParent());

        //Parse Tag Attributes
        NodeEnumerator attributes = this.context.Namespaces.OK();
        // The recognised names are lib, prefix and ns.
        while (true)
        {
            //Do we have more Attributes?
            if (!attributes.OC())
                break;

            //Extract out Attribute With Value
            XmlAttribute attribute = (XmlAttribute)attributes.Or();
            string name = attribute.GetLocalName();
            string value = attribute.GetValue();

            //Which Attribute?
            if (TextUtil.e(name, "lib"))
                this.libAttr = new AttributeValue(value, this.context);
            else
                if (TextUtil.e(name, "prefix"))
                this.prefixAttr = new AttributeValue(value, this.context);
            else
                if (TextUtil.e(name, "ns"))
                this.nsAttr = new AttributeValue(value, this.context);
            else
                throw new MelmeTroScriptException("rsb:import", "Unknown attribute " + name + ".", this.context);
        }

        //Validate Parsing
        if (this.libAttr == null)
            throw new MelmeTroScriptException("rsb:import", "Attribute 'lib' must be specified for rsb:import.", this.context);
        // lib is required, and prefix needs ns; ns alone is allowed. For example, lib plus prefix
        // without ns throws, while lib plus ns passes.
        if (this.prefixAttr != null && this.nsAttr == null)
            throw new MelmeTroScriptException("rsb:import", "Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.", this.context);
    }

    //Public Methods
    public void Render(ExecutionContext executionContext)
    {
        // All three attributes are evaluated against the given context on every render, and an
        // absent ns or prefix is passed to Jv as null.
        ImportWriter writer = executionContext.y();
        writer.Jv(this.libAttr.i(executionContext), this.nsAttr != null ? this.nsAttr.i(executionContext) : null, this.prefixAttr != null ? this.prefixAttr.i(executionContext) : null);
    }
}
/// <summary>
/// Handles rsb:includec, which copies a file's raw content into the current output stream rather
/// than running it as a script.
/// </summary>
internal sealed class IncludeContentTag : IExecutable
{
    //Fields
    private XmlNode node = null;
    private AttributeValue fileAttr = null;

    //Constructors
    public IncludeContentTag(XmlNode node)
    {
        //Base Constructor
        this.node = node;

        //Parse Tag Attributes
        NodeEnumerator attributes = this.node.Namespaces.OK();
        // Any attribute whose lowercased name starts with "file" or "document", such as "filename"
        // or "Document1", sets fileAttr, and the last match wins. A missing file is not rejected
        // here but only in Render.
        while (true)
        {
            //Do we have more Attributes?
            if (!attributes.OC())
                break;

            //Extract out Attribute With Value
            XmlAttribute attribute = (XmlAttribute)attributes.Or();
            string name = attribute.GetLocalName();
            string value = attribute.GetValue();

            //Which Attribute?
            if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
                this.fileAttr = new AttributeValue(value, this.node);
            else
                throw new MelmeTroScriptException("rsb:includec", "Unknown attribute " + name + ".", this.node);
        }
    }

    //Public Methods
    public void Render(ExecutionContext context)
    {
        //Execute
        context.d();
        // These calls run before the output check, so they happen even when nothing is written.
        context.Hn(this.node.Index);

        //Map Output Stream
        ResourceStream output = context.M();
        // A null output stream ends rendering quietly, and because this check comes before the
        // file check, a tag with no file throws only when there is output.
        if (output == null)
            return;

        if (this.fileAttr == null)
        {
            throw new MelmeTroScriptException("rsb:includec", "Missing file attribute.", this.node);
        }
        //Copy Contents Into Output Stream
        string path = this.fileAttr.i(context);
        // A null or empty path copies nothing. Any failure while resolving, opening or copying is
        // rethrown as MelmeTroScriptException carrying the path and the formatted inner error.
        try
        {
            //Make Stream?
            if (path != null && !path.Equals(""))
            {
                //Make Absolute?
                string baseDirectory = this.node.Resolver.cgk;
                // A path with '~' anywhere in it goes through PathUtil.M. Otherwise it is combined
                // with the node's cgk through PathUtil.X when cgk is non-null, and used unchanged
                // when it is null.
                if (path.IndexOf('~') != -1)
                    path = PathUtil.M(context, path);
                else
                    if (baseDirectory != null)
                    path = PathUtil.X(context, baseDirectory, path);

                ResourceStream input = null;
                try
                {
                    StreamOpener opener = new StreamOpener(context);
                    input = (ResourceStream)opener.JL(path, "r", false);
                    // Content is copied in blocks of up to 10240 bytes. Only the count actually
                    // read is converted by ByteText.h, and the loop stops once Jp returns zero or
                    // less.
                    byte[] buffer = new byte[10240];
                    int count = 0;
                    while ((count = input.Jp(buffer, 0, 10240)) > 0)
                        output.OK(ByteText.h(buffer, 0, count));
                }
                finally
                {
                    // Errors while closing the input are swallowed so they cannot replace an
                    // exception already thrown by the copy loop.
                    try
                    {
                        if (input != null)
                            input.On();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        catch (Exception ex)
        {
            throw new MelmeTroScriptException("rsb:includec", "Could not include file " + path + ". " + ErrorFormatter.N(ex), this.node);
        }
    }
}
/// <summary>
/// Handles rsb:include. The included file is either run as a script in Render, exposed as text
/// through LoadContent when language is set, or, with resolvelocal, loaded at construction and
/// attached to the parent node.
/// </summary>
internal sealed class IncludeTag : IExecutable
{
    //Class Level Variables
    private XmlNode node = null;
    /// <summary>
    /// The cache belongs to this tag instance. LoadScript stores CachedDocument entries under the
    /// raw path, and LoadContent stores strings under the resolved path.
    /// </summary>
    private AttributeMap cache = new AttributeMap();
    private bool resolveLocal = false;
    private string language = null;

    //Fields
    private AttributeValue fileAttr = null;

    //Constructors
    public IncludeTag(XmlNode node)
    {
        //Class Level Initialization
        this.node = node;

        //Setup Sources
        NodeEnumerator attributes = this.node.Namespaces.OK();
        // file and document are matched on the lowercased name, but resolvelocal and language are
        // matched case-sensitively on the raw name. resolvelocal turns on only for the value
        // "true" in any letter case. After the loop, setting language requires a non-empty file.
        while (true)
        {
            //Do we have more Attributes?
            if (!attributes.OC())
                break;

            //Extract out Attribute With Value
            XmlAttribute attribute = (XmlAttribute)attributes.Or();
            string name = attribute.GetLocalName();
            string value = attribute.GetValue();

            //Which Attribute?
            if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
                this.fileAttr = new AttributeValue(value, this.node);
            else
                if (name.StartsWith("resolvelocal"))
            {
                //Resolve Locally?
                if (value.ToLower().Equals("true"))
                    this.resolveLocal = true;
                continue;
            }
            else
                    if (name.StartsWith("language"))
            {
                //Set Language
                this.language = value;
                continue;
            }
            else
                throw new MelmeTroScriptException("rsb:include", "Unknown attribute " + name + ".", this.node);
        }

        //Sanity Check
        if (this.language != null && (this.fileAttr == null || this.fileAttr.ToString().Equals("")))
            throw new MelmeTroScriptException("rsb:include", "The file to be included must be specified when language is set.", this.node);

        //Embed File?
        if (!this.resolveLocal || this.language != null || this.fileAttr == null)
            return;

        //Attach Script To Parent Node
        ScriptElement script = this.LoadScript(null, this.fileAttr.ToString());
        // This runs only when resolvelocal is true, no language is set and a file is given. The
        // script is then loaded with a null context from fileAttr.ToString() rather than from an
        // evaluated value, and stored as the parent node's Tag.
        this.node.GetParent().Tag = script;
    }

    //Public Methods
    public void Render(ExecutionContext context)
    {
        //Included With A Language?
        if (this.language != null)
            return;

        //Add To Script Fragment Length
        context.d();
        // A tag with a language has already returned, so these calls run only for tags that
        // execute a script.
        context.Hn(this.node.Index);

        if (this.fileAttr == null)
        {
            throw new MelmeTroScriptException("rsb:include", "The file to be included must be specified.", this.node);
        }
        //Load File As Script
        ScriptElement script = this.LoadScript(context, this.fileAttr.i(context));
        // LoadScript returns null for a null or empty path, and then nothing is executed.
        if (script == null)
            return;

        //Circular Reference Check
        if (context.blf.bfy.X() > 200)
            throw new MelmeTroScriptException("rsb:include", "Unable to include file because scripts circular references.", this.node);

        //Keep Track Of The Global Order Of Execution
        context.blf.bfy.i((IExecutable)script);
        // The include is refused once bfy.X() exceeds 200. bfy.i receives the script before it
        // runs, and G sits in finally so every i is matched by a G even when Execute throws.
        try
        {
            //Execute
            script.Execute(context);
        }
        finally
        {
            context.blf.bfy.G();
        }
    }
    public string GetLanguage()
    {
        return this.language;
    }
    /// <summary>
    /// The file path comes from fileAttr.ToString() resolved against cgk with a null context, which
    /// relies on the constructor having required a file whenever language is set. Later calls for
    /// the same resolved path return the cached string without reading the file again.
    /// </summary>
    public string LoadContent()
    {
        //Do we have a cached file?
        string path = PathUtil.X(null, this.node.Resolver.cgk, this.fileAttr.ToString());
        if (this.cache.ContainsKey(path))
            return (string)this.cache.q(path);

        //Open File
        string content = null;
        try
        {
            content = PathUtil.c(null, path);
        }
        catch (MelmeTroException ex)
        {
            // Only MelmeTroException from PathUtil.c is wrapped here, and other exception types
            // propagate unchanged.
            throw new MelmeTroScriptException("rsb:include", "Unable to read the file specified in include." + ErrorFormatter.N(ex), this.node);
        }

        //Cache Contents
        this.cache.N(path, content);
        return content;
    }

    //Private Methods
    private ScriptElement LoadScript(ExecutionContext context, string path)
    {
        try
        {
            //Cached?
            string cacheKey = path;
            // The key is the path before any '~' or base-directory resolution, so the same
            // attribute text hits the same entry whatever the context resolves it to.
            if (this.cache.ContainsKey(cacheKey))
                return ((CachedDocument)this.cache.q(cacheKey)).bki;

            //Load From File
            if (path != null && !path.Equals(""))
            {
                //Make Absolute?
                string baseDirectory = this.node.Resolver.cgk;
                CachedDocument document = null;
                // Path resolution follows the same rules as IncludeContentTag: '~' goes through
                // PathUtil.M, otherwise the path is combined with cgk when cgk is non-null.
                if (path.IndexOf('~') != -1)
                    path = PathUtil.M(context, path);
                else
                    if (baseDirectory != null)
                    path = PathUtil.X(context, baseDirectory, path);

                //Resolve Base Directory
                string documentPath = path;
                string documentDirectory = PathUtil.l(path);
                // With resolveLocal, the document gets the including node's cgk as its directory
                // instead of the result of PathUtil.l for the resolved path.
                if (this.resolveLocal)
                    documentDirectory = baseDirectory;
                document = new CachedDocument(documentPath, documentDirectory);

                //Parse Into DOM
                document.u();
                // The parsed tree is appended under this include node and given this node as its
                // parent, which happens on every cache miss.
                this.node.AppendChild(document.J);
                document.J.SetParent(this.node);
                if (document != null)
                {
                    // Only the parsed document is cached, and bki is what callers receive as the
                    // script.
                    this.cache.N(cacheKey, document);
                    return document.bki;
                }
            }
        }
        catch (Exception ex)
        {
            // Any load or parse failure is rethrown with the path, which by this point may already
            // be the resolved form.
            throw new MelmeTroScriptException("rsb:include", "Could not include file " + path + ". " + ErrorFormatter.N(ex), this.node);
        }
        // This point is reached only for a null or empty path.
        return null;
    }
}

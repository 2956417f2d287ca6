/*
 * Implements the case, catch, if and check script keywords, plus a console reporter for result
 * records. Each rule is built from a NavigatorNode, checks its attributes (and, for case and
 * catch, its parent keyword), and throws RuleCompileException on bad input. At run time ApplyTo
 * pushes the rule on the ExecutionContext and runs the child elements kept in each child node's
 * UserData. It reports any ConnectionException and pops the rule in a finally block. The rules can
 * instead emit source through a CodeWriter, where the run-time checks become generated calls on
 * RSB* keyword classes.
 */
namespace QueryEngine
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading;
    /// <summary>
    /// Branch of a select: holds a value and a match mode that Matches uses to test an input
    /// string. ApplyTo runs the children without testing the match itself. Code can only be
    /// generated for it through CompileTo.
    /// </summary>
    internal sealed class CaseRule : ScriptElement
    {
        /// <summary>
        /// Compiled pattern for regex mode. It is built in the constructor when the value is
        /// static, otherwise in Matches.
        /// </summary>
        private Regex regex;
        private AttributeValue value;
        /// <summary>
        /// 0 = exact, 1 = glob, 2 = regex. It stays 0 when no match attribute is given.
        /// </summary>
        private int matchMode;
        private NavigatorNode element;
        private string displayName = null;

        public CaseRule(NavigatorNode node)
        {
            this.element = node;
            // The display name is resolved before any check so that every RuleCompileException
            // below can carry it.
            this.displayName = Keyword.ResolveName(node);
            this.matchMode = 0;
            ElementFactory.Create(this.element.GetParent());
            // Only a parent that matches SelectRule.Keyword is accepted; any other parent fails
            // compilation.
            if (!SelectRule.Keyword.Matches(this.element.GetParent().GetBaseUri()))
            {
                throw new RuleCompileException(this.GetDisplayName(), this.GetDisplayName() + " cannot be within " + this.element.GetParent().GetNamespaceUri() + ".", this.element);
            }
            // Attribute names are compared case-sensitively here, unlike in IfRule. Each attribute
            // must be value or match, and any other name throws.
            IValueHolder attributes = this.element.Attributes.GetIterator();
            while (attributes.MoveNext())
            {
                QualifiedAttribute current = (QualifiedAttribute) attributes.GetCurrent();
                string name = current.GetLocalName();
                string attributeValue = current.GetValue();
                if (name.Equals("value"))
                {
                    this.value = new AttributeValue(attributeValue, this.element);
                }
                else if (name.Equals("match"))
                {
                    // For example, match="glob" sets mode 1. A misspelled mode such as "Regex"
                    // falls through to the error below.
                    if (attributeValue.Equals("exact"))
                    {
                        this.matchMode = 0;
                    }
                    else if (attributeValue.Equals("glob"))
                    {
                        this.matchMode = 1;
                    }
                    else
                    {
                        if (!attributeValue.Equals("regex"))
                        {
                            throw new RuleCompileException(this.GetDisplayName(), "The attribute match can only take the values exact, glob and regex.", this.element);
                        }
                        this.matchMode = 2;
                    }
                }
                else
                {
                    throw new RuleCompileException(this.GetDisplayName(), "Unknown attribute " + name + ".", this.element);
                }
            }
            // The value attribute is required. Match may be omitted and then stays exact.
            if (this.value == null)
            {
                throw new RuleCompileException(this.GetDisplayName(), "Attribute value must be specified.", this.element);
            }
            // Runs after the attribute loop, so the final matchMode and value are known.
            this.CompileRegex();
        }

        private void CompileRegex()
        {
            // Only a static regex value is precompiled. It is evaluated with a null context
            // because a static value needs none.
            if (this.matchMode == 2 && !this.value.IsDynamic())
            {
                try
                {
                    this.regex = new Regex(this.value.Evaluate(null));
                }
                catch (ConnectionException ex)
                {
                    throw new RuleCompileException(this.GetDisplayName(), ex.GetDescription(), this.element);
                }
            }
        }

        /// <summary>
        /// Sets the position, pushes this rule, then runs each child that has a ScriptElement in
        /// its UserData, in document order.
        /// </summary>
        public void ApplyTo(ExecutionContext context)
        {
            context.SetPosition(this.element.Ordinal);
            context.PushElement(this);
            try
            {
                NodeList children = this.element.GetChildren();
                IValueHolder iterator = children.GetIterator();
                while (iterator.MoveNext())
                {
                    ScriptElement child;
                    // Child nodes whose UserData is null (such as text) are skipped.
                    if (((child = (ScriptElement) ((NavigatorNode) iterator.GetCurrent()).UserData) != null))
                    {
                        child.ApplyTo(context);
                    }
                }
            }
            catch (ConnectionException ex)
            {
                // The error is reported against this rule and then rethrown, so outer rules also
                // see it. The finally block keeps PushElement and PopElement balanced.
                context.ReportError(this, ex);
                throw;
            }
            finally
            {
                context.PopElement(this);
            }
        }

        /// <summary>
        /// Tests input against the evaluated value using the mode chosen at construction.
        /// </summary>
        public bool Matches(string input, ExecutionContext context)
        {
            switch (this.matchMode)
            {
                case 0:
                {
                    string expected = this.value.Evaluate(context);
                    // Exact mode uses string.Equals, which is ordinal and case-sensitive: "Abc"
                    // does not match "abc".
                    if (!input.Equals(expected))
                    {
                        return false;
                    }
                    return true;
                }
                case 1:
                {
                    string pattern = this.value.Evaluate(context);
                    return GlobMatcher.IsMatch(input, pattern);
                }
                case 2:
                {
                    // A dynamic value is evaluated and recompiled on every call. A static one is
                    // compiled once and reused.
                    if (this.value.IsDynamic() || this.regex == null)
                    {
                        this.regex = new Regex(this.value.Evaluate(context));
                    }
                    // Regex.Match searches anywhere in the input, so pattern "b" matches "abc".
                    // The pattern must use ^ and $ to require a whole-string match.
                    Match match = this.regex.Match(input);
                    return match.Success;
                }
                // The constructor only ever sets modes 0, 1 and 2.
                default:
                    return false;
            }
        }

        public string GetDisplayName()
        {
            return this.displayName;
        }

        /// <summary>
        /// A CodeWriter gets real output; any other ICodeWriter only records that the keyword is
        /// unsupported.
        /// </summary>
        public void WriteTo(ICodeWriter writer)
        {
            if (writer is CodeWriter)
            {
                this.WriteToCode((CodeWriter) writer);
            }
            else
            {
                writer.WriteUnsupported(this.GetDisplayName());
            }
        }

        private void WriteToCode(CodeWriter writer)
        {
            // Always throws. Case code is emitted only through CompileTo, which passes in the
            // select's variables.
            throw new ConnectionException(KeywordDescriptor.EnsurePrefix(this.GetDisplayName(), "compile"), "RSBCaseKeyWord only should be compiled via RSBSelectKeyWord.");
        }

        /// <summary>
        /// Emits this case as a guarded block. inputVar names the generated variable holding the
        /// tested string, and matchedVar, if not null, names a flag set when the block runs.
        /// </summary>
        public void CompileTo(ICodeWriter writer, string inputVar, string matchedVar)
        {
            if (writer is CodeWriter)
            {
                this.CompileToCode((CodeWriter) writer, inputVar, matchedVar);
            }
            else
            {
                writer.WriteUnsupported(this.GetDisplayName());
            }
        }

        /// <summary>
        /// Emitted shape, with inputVar "v" and matchedVar "m": if (&lt;new RSBCaseKeyWord(name,
        /// mode, value)&gt;.matches(v, ctx)) { children...; m = true; }.
        /// </summary>
        private void CompileToCode(CodeWriter writer, string inputVar, string matchedVar)
        {
            writer.WriteComment(this.GetDisplayName()).NewLine();
            writer.Append("if (");
            writer.AppendInstance("RSBCaseKeyWord", new object[]
            {
                this.GetDisplayName(),
                this.matchMode,
                this.value
            }).AppendFormat(".matches({0}, {1})) ", new string[]
            {
                inputVar,
                writer.GetContextName()
            }).Append("{").NewLine().Indent();
            NodeList children = this.element.GetChildren();
            IValueHolder iterator = children.GetIterator();
            while (iterator.MoveNext())
            {
                ScriptElement child;
                if (((child = (ScriptElement) ((NavigatorNode) iterator.GetCurrent()).UserData) != null))
                {
                    child.WriteTo(writer);
                }
            }
            // With a null matchedVar no flag assignment is emitted.
            if (!(matchedVar == null))
            {
                writer.AppendFormat("{0} = true", new string[]
                {
                    matchedVar
                }).EndStatement();
            }
            writer.Outdent().Append("}").NewLine();
        }

        /// <summary>
        /// The same keyword under its plain and three prefixed names, with an empty extra list.
        /// </summary>
        internal static KeywordDescriptor Keyword = new KeywordDescriptor("case", "rsb:case", "api:case", "arc:case", new string[0]);
    }
    /// <summary>
    /// Handles a ConnectionException raised under its parent. The caller stores the error with
    /// SetPendingError, then calls ApplyTo, then reads IsHandled. A matched error is exposed to the
    /// children as a pushed error item.
    /// </summary>
    internal sealed class CatchRule : ScriptElement
    {
        /// <summary>
        /// Code pattern tested against the error code. It defaults to "*" when no code attribute is
        /// given.
        /// </summary>
        private AttributeValue codePattern;
        /// <summary>
        /// Cached evaluation of codePattern. It is reused unless the pattern is dynamic.
        /// </summary>
        private string resolvedCode;
        /// <summary>
        /// Error item reused across catches by this rule. Its name is kept in errorItemName.
        /// </summary>
        private ResultRecord errorItem;
        /// <summary>
        /// Error set by SetPendingError and examined on the next ApplyTo.
        /// </summary>
        private ConnectionException pendingError;
        private NavigatorNode element;
        private string displayName = null;
        /// <summary>
        /// Result of the last ApplyTo. SetPendingError resets it to false.
        /// </summary>
        private bool handled = false;
        private string errorItemName = null;

        public CatchRule(NavigatorNode node)
        {
            this.element = node;
            this.displayName = Keyword.ResolveName(node);
            this.handled = false;
            ElementFactory.Create(this.element.GetParent());
            // The parent must match the call, list, control or root keyword; anything else fails
            // compilation.
            if (!CallOperation.CallKeyword.Matches(this.element.GetParent().GetBaseUri()) && !ListElement.Keyword.Matches(this.element.GetParent().GetBaseUri()) && !ControlElement.Keyword.Matches(this.element.GetParent().GetBaseUri()) && !RootElement.Keyword.Matches(this.element.GetParent().GetBaseUri()))
            {
                throw new RuleCompileException(this.GetDisplayName(), this.GetDisplayName() + " is not allowed as a child of " + this.element.GetParent().GetNamespaceUri() + ".", this.element);
            }
            // Set before reading attributes, so an explicit code attribute replaces it.
            this.codePattern = new AttributeValue("*", this.element);
            // Only the code attribute is accepted; any other name throws.
            IValueHolder attributes = this.element.Attributes.GetIterator();
            while (attributes.MoveNext())
            {
                QualifiedAttribute current = (QualifiedAttribute) attributes.GetCurrent();
                string name = current.GetLocalName();
                string attributeValue = current.GetValue();
                if (name.Equals("code"))
                {
                    this.codePattern = new AttributeValue(attributeValue, this.element);
                }
                else
                {
                    throw new RuleCompileException(this.GetDisplayName(), "Unknown attribute " + name + ".", this.element);
                }
            }
        }

        public bool IsHandled()
        {
            return this.handled;
        }

        public void ApplyTo(ExecutionContext context)
        {
            context.SetPosition(this.element.Ordinal);
            context.PushElement(this);
            try
            {
                // With no pending error the catch does nothing, and handled keeps the false value
                // from SetPendingError.
                if (this.pendingError == null)
                {
                    return;
                }
                // On a match TryCatch has already pushed the error item, so the children see it as
                // the current item.
                this.handled = CatchRule.TryCatch(this, this.pendingError, context);
                if (!this.handled)
                {
                    return;
                }
                try
                {
                    NodeList children = this.element.GetChildren();
                    IValueHolder iterator = children.GetIterator();
                    while (iterator.MoveNext())
                    {
                        ScriptElement child;
                        if (((child = (ScriptElement) ((NavigatorNode) iterator.GetCurrent()).UserData) != null))
                        {
                            child.ApplyTo(context);
                        }
                    }
                }
                finally
                {
                    // Cleanup runs in a finally block so the error item is popped even when a
                    // child throws.
                    CatchRule.Cleanup(this, context);
                }
            }
            catch (ConnectionException ex)
            {
                context.ReportError(this, ex);
                throw;
            }
            finally
            {
                context.PopElement(this);
            }
        }

        /// <summary>
        /// Returns true and pushes a filled error item when the error code matches the rule's
        /// pattern. A null error or a non-matching code returns false with nothing pushed.
        /// </summary>
        public static bool TryCatch(CatchRule rule, ConnectionException error, ExecutionContext context)
        {
            if (error == null)
            {
                return false;
            }
            // The pattern is evaluated once per rule unless it is dynamic, in which case it is
            // re-evaluated for every error.
            if (rule.codePattern.IsDynamic() || rule.resolvedCode == null)
            {
                rule.resolvedCode = rule.codePattern.Evaluate(context);
            }
            if (PathResolver.MatchesPattern(error.GetCode(), rule.resolvedCode))
            {
                string description = error.GetDescription();
                // The trace text starts with the error's own stack trace. Each inner exception,
                // outermost first, then adds an "InnerException: message" line and its own trace.
                string text = PathResolver.GetStackTrace(error);
                Exception innerException = error;
                while (innerException.InnerException != null)
                {
                    innerException = innerException.InnerException;
                    text += Environment.NewLine;
                    text = text + "InnerException: " + innerException.Message + Environment.NewLine;
                    text += PathResolver.GetStackTrace(innerException);
                }
                // Read before the push, so SetSource points at the item that was current when the
                // error was caught.
                ResultRecord currentItem = context.GetCurrentItem();
                if (rule.errorItem == null || rule.errorItemName == null)
                {
                    // The item is created once per rule with a context-generated name based on
                    // "_error", then refilled on later catches.
                    rule.errorItemName = context.NewItemName("_error");
                    rule.errorItem = context.CreateItem(rule.errorItemName);
                }
                rule.errorItem.SetValue("_description", description);
                // _message carries the same text as _description.
                rule.errorItem.SetValue("_message", description);
                rule.errorItem.SetValue("_code", error.GetCode());
                rule.errorItem.SetValue("_details", error.GetDetails());
                rule.errorItem.SetValue("_stacktrace", text);
                rule.errorItem.SetSource(currentItem);
                // The pushed item must be removed by Cleanup; ApplyTo and the generated code both
                // pair them in a finally block.
                context.PushItem(rule.errorItem);
                return true;
            }
            return false;
        }

        public static void Cleanup(CatchRule rule, ExecutionContext context)
        {
            // Pops the top item, which is the error item as long as the children left the item
            // stack balanced. The item is then detached from its parent and released.
            context.PopItem();
            rule.errorItem.SetParent(null);
            rule.errorItem.Release();
        }

        /// <summary>
        /// Clears handled along with storing the error, so IsHandled reflects only the next
        /// ApplyTo.
        /// </summary>
        public void SetPendingError(ConnectionException error)
        {
            this.handled = false;
            this.pendingError = error;
        }

        public string GetDisplayName()
        {
            return this.displayName;
        }

        public void WriteTo(ICodeWriter writer)
        {
            if (writer is CodeWriter)
            {
                this.WriteToCode((CodeWriter) writer);
            }
            else
            {
                writer.WriteUnsupported(this.GetDisplayName());
            }
        }

        /// <summary>
        /// Emits a declaration of a catch instance, then a guarded try/finally block that mirrors
        /// ApplyTo.
        /// </summary>
        private void WriteToCode(CodeWriter writer)
        {
            if (this.element != null)
            {
                writer.WriteLocation(this.element).NewLine();
            }
            string instanceVar = writer.DeclareInstance("RSBCatchKeyWord", new object[]
            {
                this.GetDisplayName(),
                this.codePattern
            });
            writer.EndStatement();
            // The caughtEx flag lets only the first matching catch in a block handle the error,
            // and exr holds the error passed to Exec. The surrounding generated code must declare
            // both variables.
            writer.AppendFormat("if (!" + writer.VarName("caughtEx") + " && RSBCatchKeyWord.Exec({0}, {1}, {2})) ", new string[]
            {
                instanceVar,
                writer.VarName("exr"),
                writer.GetContextName()
            }).Append("{").NewLine().Indent();
            writer.Append(writer.VarName("caughtEx")).Append(" = true").EndStatement();
            writer.Append("try {").NewLine().Indent();
            NodeList children = this.element.GetChildren();
            IValueHolder iterator = children.GetIterator();
            while (iterator.MoveNext())
            {
                ScriptElement child;
                if (((child = (ScriptElement) ((NavigatorNode) iterator.GetCurrent()).UserData) != null))
                {
                    child.WriteTo(writer);
                }
            }
            // The emitted finally block calls Cleanup, just as ApplyTo does.
            writer.Outdent().Append("} finally {").NewLine().Indent();
            writer.AppendFormat("RSBCatchKeyWord.Cleanup({0}, {1})", new string[]
            {
                instanceVar,
                writer.GetContextName()
            }).EndStatement();
            // The first brace closes the try/finally block, the second the if block.
            writer.Outdent().Append("}").NewLine();
            writer.Outdent().Append("}").NewLine();
        }

        internal static KeywordDescriptor Keyword = new KeywordDescriptor("catch", "rsb:catch", "api:catch", "arc:catch", new string[0]);
    }
    /// <summary>
    /// Conditional block: runs its children when the condition holds, otherwise an attached else
    /// branch. The condition is an expression or an attribute test against an item.
    /// </summary>
    internal class IfRule : ScriptElement, ICompilable
    {
        /// <summary>
        /// Shared by every IfRule and CheckRule instance. It maps evaluated expression text to its
        /// boolean result, so each distinct text is parsed only once.
        /// </summary>
        private static LookupTable<string, bool> ExpressionCache = new LookupTable<string, bool>();
        protected internal AttributeValue attrSelector = null;
        protected internal string action;
        protected internal ScriptElement elseBranch = null;
        protected internal AttributeValue itemSelector = null;
        protected internal AttributeValue valueSelector = null;
        /// <summary>
        /// Operator used when none is given: true when the item or attribute exists.
        /// </summary>
        protected internal string operatorName = "notnull";
        protected internal AttributeValue expression = null;
        protected internal NavigatorNode element;

        internal static KeywordDescriptor Keyword = new KeywordDescriptor("if", "rsb:if", "api:if", "arc:if", new string[0]);

        /// <summary>
        /// Also run as the base constructor for CheckRule, which sets the remaining fields itself.
        /// </summary>
        public IfRule() 
        {
            displayName = Keyword.QualifyName("");
        }

        public IfRule(NavigatorNode node)
        {
            this.element = node;
            this.displayName = IfRule.Keyword.ResolveName(node);
            this.elseBranch = null;
            // Attribute names are case-insensitive here. Exactly the names attr, value, action,
            // item, operator and exp are accepted.
            IValueHolder attributes = this.element.Attributes.GetIterator();
            while (attributes.MoveNext())
            {
                QualifiedAttribute current = (QualifiedAttribute) attributes.GetCurrent();
                string name = current.GetLocalName();
                string attributeValue = current.GetValue();
                if (TextUtil.EqualsIgnoreCase(name, "attr"))
                {
                    this.attrSelector = new AttributeValue(attributeValue, this.element);
                }
                else if (TextUtil.EqualsIgnoreCase(name, "value"))
                {
                    this.valueSelector = new AttributeValue(attributeValue, this.element);
                }
                else if (TextUtil.EqualsIgnoreCase(name, "action"))
                {
                    this.action = attributeValue;
                }
                else if (TextUtil.EqualsIgnoreCase(name, "item"))
                {
                    this.itemSelector = new AttributeValue(attributeValue, this.element);
                }
                else if (TextUtil.EqualsIgnoreCase(name, "operator"))
                {
                    this.operatorName = StringHelper.Normalize(attributeValue);
                }
                else
                {
                    if (!TextUtil.EqualsIgnoreCase(name, "exp"))
                    {
                        throw new RuleCompileException(this.displayName, "Unknown attribute " + name + ".", this.element);
                    }
                    this.expression = new AttributeValue(attributeValue, this.element);
                }
            }
            // Either attr or exp is required. When exp is present, Evaluate ignores attr, item and
            // value.
            if (this.attrSelector == null && this.expression == null)
            {
                throw new RuleCompileException(this.displayName, "Attribute 'attr' or 'exp' must be specified for " + this.displayName + ".", this.element);
            }
        }

        /// <summary>
        /// Applies operatorName to two strings. Four operators compare text directly; lessthan and
        /// greaterthan compare as numbers when both sides parse and as strings otherwise. Any other
        /// operator yields false.
        /// </summary>
        private bool Compare(string left, string right)
        {
            bool result = false;
            bool comparison;
            if (this.operatorName.Equals("equals"))
            {
                comparison = left.Equals(right);
            }
            else if (this.operatorName.Equals("equalsignorecase"))
            {
                comparison = TextUtil.EqualsIgnoreCase(left, right);
            }
            else if (this.operatorName.Equals("notequals"))
            {
                comparison = !left.Equals(right);
            }
            else if (this.operatorName.Equals("notequalsignorecase"))
            {
                comparison = !TextUtil.EqualsIgnoreCase(left, right);
            }
            else
            {
                // Example: "9" lessthan "10" parses both, 9 < 10, and returns true. A numeric test
                // that fails falls through with result false.
                try
                {
                    double leftNumber = double.Parse(left);
                    double rightNumber = double.Parse(right);
                    if (this.operatorName.Equals("lessthan"))
                    {
                        if (leftNumber < rightNumber)
                        {
                            return true;
                        }
                    }
                    else if (this.operatorName.Equals("greaterthan") && leftNumber > rightNumber)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // If either side does not parse, string.CompareTo decides: "10" lessthan "9a"
                    // is true because "1" sorts before "9".
                    if (this.operatorName.Equals("lessthan"))
                    {
                        if (left.CompareTo(right) < 0)
                        {
                            result = true;
                        }
                    }
                    else if (this.operatorName.Equals("greaterthan") && left.CompareTo(right) > 0)
                    {
                        result = true;
                    }
                }
                comparison = result;
            }
            return comparison;
        }

        /// <summary>
        /// Runs the children when the condition is true, then applies any action. Otherwise it runs
        /// the else branch.
        /// </summary>
        public virtual void ApplyTo(ExecutionContext context)
        {
            context.SetPosition(this.element.Ordinal);
            context.PushElement(this);
            try
            {
                if (this.EvaluateCondition(context))
                {
                    NodeList children = this.element.GetChildren();
                    IValueHolder iterator = children.GetIterator();
                    while (iterator.MoveNext())
                    {
                        ScriptElement child;
                        if (((child = (ScriptElement) ((NavigatorNode) iterator.GetCurrent()).UserData) != null))
                        {
                            child.ApplyTo(context);
                        }
                    }
                    // The action only fires after all children have run, and only in the true
                    // branch.
                    if (this.action != null)
                    {
                        if (TextUtil.EqualsIgnoreCase(this.action, "break"))
                        {
                            // break ends the enclosing loop through BreakException; continue skips
                            // the current record through RecordSkipException.
                            throw new BreakException(this.element);
                        }
                        if (TextUtil.EqualsIgnoreCase(this.action, "continue"))
                        {
                            throw new RecordSkipException(this.element);
                        }
                    }
                }
                else if (this.elseBranch != null)
                {
                    this.elseBranch.ApplyTo(context);
                }
            }
            catch (ConnectionException ex)
            {
                context.ReportError(this, ex);
                throw;
            }
            finally
            {
                context.PopElement(this);
            }
        }

        /// <summary>
        /// Hook for subclasses; CheckRule replaces it with its own test.
        /// </summary>
        protected internal virtual bool EvaluateCondition(ExecutionContext context)
        {
            return IfRule.Evaluate(this, context);
        }

        /// <summary>
        /// Expression mode evaluates exp as a formula and treats the result as a boolean. Attribute
        /// mode resolves an item and attribute name, then applies operatorName.
        /// </summary>
        public static bool Evaluate(IfRule rule, ExecutionContext context)
        {
            bool result = false;
            if (rule.expression != null)
            {
                string text = rule.expression.Evaluate(context);
                // Empty expression text gives false.
                if (!StringHelper.IsEmpty(text))
                {
                    if (IfRule.ExpressionCache.Contains(text))
                    {
                        result = IfRule.ExpressionCache.Get(text);
                    }
                    else
                    {
                        FormulaExpression formula = null;
                        try
                        {
                            // Parse errors become RuleCompileException carrying the text.
                            formula = FormulaExpression.Parse(text, 1);
                        }
                        catch (FormulaException ex)
                        {
                            throw new RuleCompileException(rule.GetDisplayName(), "Cannot parse expression: " + text + ". Error: " + StringHelper.GetMessage(ex), rule.element);
                        }
                        if (formula != null)
                        {
                            string value = null;
                            try
                            {
                                // The formula is evaluated without a context, so its result
                                // depends only on the text. This is why caching by text gives the
                                // same answer.
                                value = formula.Evaluate(null);
                            }
                            catch (FormulaException ex2)
                            {
                                throw new RuleCompileException(rule.GetDisplayName(), "Failed to eval expression: " + text + ". Error: " + StringHelper.GetMessage(ex2), rule.element);
                            }
                            try
                            {
                                // A value that ToBoolean rejects counts as true when it is not
                                // empty.
                                result = StringHelper.ToBoolean(value, false);
                            }
                            catch (ValueFormatException)
                            {
                                result = !StringHelper.IsEmpty(value);
                            }
                            // Only results that parsed and evaluated are cached; failures throw
                            // every time.
                            IfRule.ExpressionCache.Put(text, result);
                        }
                    }
                }
            }
            else
            {
                ResultRecord item = null;
                string attributeName = null;
                if (rule.itemSelector != null)
                {
                    item = context.GetItem(rule.itemSelector.Evaluate(context));
                }
                if (rule.attrSelector != null)
                {
                    int dotIndex;
                    // A dot splits attr at its first occurrence: "input.name" gives item "input"
                    // and attribute "name", and "a.b.c" gives item "a" and attribute "b.c". This
                    // overrides the item attribute.
                    if ((dotIndex = rule.attrSelector.Evaluate(context).IndexOf('.')) != -1)
                    {
                        item = context.GetItem(rule.attrSelector.Evaluate(context).Substring(0, dotIndex));
                        attributeName = rule.attrSelector.Evaluate(context).Substring(dotIndex + 1);
                    }
                    else
                    {
                        attributeName = rule.attrSelector.Evaluate(context);
                        // Without a dot, the item attribute picks the item, falling back to the
                        // current item.
                        if (rule.itemSelector == null)
                        {
                            item = context.GetCurrentItem();
                        }
                    }
                }
                // For a missing item, null gives true and hasvalue and notnull give false. Any
                // other operator throws.
                if (item == null)
                {
                    if (rule.operatorName.Equals("null"))
                    {
                        result = true;
                    }
                    else if (rule.operatorName.Equals("hasvalue"))
                    {
                        result = false;
                    }
                    else
                    {
                        if (!rule.operatorName.Equals("notnull"))
                        {
                            string subject = "";
                            if (rule.itemSelector != null)
                            {
                                subject = "Item " + rule.itemSelector.Evaluate(context);
                            }
                            else if (rule.attrSelector != null)
                            {
                                subject = "Attribute " + rule.attrSelector.Evaluate(context);
                            }
                            throw new RuleCompileException(rule.GetDisplayName(), subject + " does not exist, only null and notnull operators can be evaluated.", rule.element);
                        }
                    }
                }
                else if (attributeName != null)
                {
                    string actualValue = null;
                    int valueCount = item.ValueCount(attributeName);
                    string value;
                    if (rule.valueSelector != null)
                    {
                        value = rule.valueSelector.Evaluate(context);
                    }
                    else
                    {
                        value = null;
                    }
                    // When a value is given and the attribute has values, Compare decides,
                    // whatever the operator. With null, notnull or hasvalue this yields false.
                    if (valueCount > 0 && value != null)
                    {
                        actualValue = item.GetValue(attributeName);
                        result = rule.Compare(actualValue, value);
                    }
                    else if (rule.operatorName.Equals("null"))
                    {
                        // null is true only when the attribute has no values.
                        if (valueCount == 0)
                        {
                            result = true;
                        }
                    }
                    else if (rule.operatorName.Equals("notnull"))
                    {
                        if (valueCount > 0)
                        {
                            result = true;
                        }
                    }
                    else if (rule.operatorName.Equals("hasvalue"))
                    {
                        // hasvalue needs a non-empty value, so an attribute holding "" is false.
                        actualValue = item.GetValue(attributeName);
                        if (actualValue != null && !actualValue.Equals(""))
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        // This branch is reached when a comparison operator has no value to
                        // compare. The message names the cause: several values, a missing
                        // attribute, or a value that evaluates to null.
                        if (valueCount > 1)
                        {
                            throw new RuleCompileException(rule.GetDisplayName(), "The attribute '" + attributeName + "' has more than one value. It cannot be compared with a single value.", rule.element);
                        }
                        actualValue = item.GetValue(attributeName);
                        if (actualValue == null)
                        {
                            throw new RuleCompileException(rule.GetDisplayName(), "The attribute '" + attributeName + "' does not exist.", rule.element);
                        }
                        throw new RuleCompileException(rule.GetDisplayName(), string.Concat(new object[]
                                                                {
                                                                    "The value '",
                                                                    rule.valueSelector, "' against which the attribute '", attributeName,
                                                                    "' was being compared evaluates to null."
                                                                }), rule.element);
                    }
                }
                else
                {
                    // With no attribute name resolved, notnull is true and null stays false. Other
                    // operators throw.
                    if (rule.operatorName.Equals("notnull"))
                    {
                        result = true;
                    }
                    else if (!rule.operatorName.Equals("null"))
                    {
                        throw new RuleCompileException(rule.GetDisplayName(),
                                      "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.",
                                      rule.element);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Takes a child node holding an else section out of the children, so it does not run in
        /// the true branch, and keeps it as the else branch. Other nodes are ignored.
        /// </summary>
        public void AttachElseBlock(NavigatorNode node)
        {
            if (node.UserData is ElseSectionType)
            {
                this.element.RemoveChild(node);
                this.elseBranch = (ElseSectionType) node.UserData;
            }
        }

        public virtual string GetDisplayName()
        {
            return this.displayName;
        }

        public void WriteTo(ICodeWriter writer)
        {
            if (writer is CodeWriter)
            {
                this.WriteToCode((CodeWriter) writer);
            }
            else
            {
                writer.WriteUnsupported(this.GetDisplayName());
            }
        }

        /// <summary>
        /// Emits if (RSBIfKeyWord.Exec(...)) { children; action throw } else { else branch }.
        /// </summary>
        private void WriteToCode(CodeWriter writer)
        {
            if (this.element != null)
            {
                writer.WriteLocation(this.element).NewLine();
            }
            this.EmitIfHeader(writer);
            NodeList children = this.element.GetChildren();
            IValueHolder iterator = children.GetIterator();
            while (iterator.MoveNext())
            {
                ScriptElement child;
                if (((child = (ScriptElement) ((NavigatorNode) iterator.GetCurrent()).UserData) != null))
                {
                    child.WriteTo(writer);
                }
            }
            if (this.action != null)
            {
                if (TextUtil.EqualsIgnoreCase(this.action, "break"))
                {
                    // Mirrors ApplyTo: the action throw is emitted after the children.
                    writer.Append("throw new RSBBreakException(null)").EndStatement();
                }
                if (TextUtil.EqualsIgnoreCase(this.action, "continue"))
                {
                    writer.Append("throw new RSBContinueException(null)").EndStatement();
                }
            }
            if (this.elseBranch != null)
            {
                // The header left the block open and indented, so the else branch closes it and
                // opens a new one at the same depth.
                writer.Outdent().Append("} else {").NewLine().Indent();
                this.elseBranch.WriteTo(writer);
            }
            writer.Outdent().Append("}").NewLine();
        }

        /// <summary>
        /// Passes every condition field to a generated RSBIfKeyWord instance with the context. It
        /// opens the block that WriteToCode closes.
        /// </summary>
        protected internal virtual void EmitIfHeader(CodeWriter writer)
        {
            writer.Append("if (RSBIfKeyWord.Exec(");
            writer.AppendInstance("RSBIfKeyWord", new object[]
            {
                this.GetDisplayName(),
                this.itemSelector,
                this.attrSelector,
                this.operatorName,
                this.valueSelector,
                this.expression,
                this.action
            }).Append(", ");
            writer.AppendContext().Append(")) {").NewLine().Indent();
        }

        /// <summary>
        /// Private to IfRule; CheckRule keeps its own name field and overrides GetDisplayName.
        /// </summary>
        private string displayName = null;
    }
    /// <summary>
    /// Truthiness variant of if: tests either a value attribute directly or whether an attribute
    /// has a non-empty value.
    /// </summary>
    internal sealed class CheckRule : IfRule
    {
        private string displayName = null;
        private AttributeValue checkValue = null;

        public CheckRule(NavigatorNode node)
        {
            this.element = node;
            this.displayName = Keyword2.ResolveName(node);
            this.elseBranch = null;
            // Accepts only attr, item, action and value, case-insensitively. Operator and exp are
            // rejected as unknown.
            IValueHolder attributes = this.element.Attributes.GetIterator();
            while (attributes.MoveNext())
            {
                QualifiedAttribute current = (QualifiedAttribute) attributes.GetCurrent();
                string name = current.GetLocalName();
                string attributeValue = current.GetValue();
                if (TextUtil.EqualsIgnoreCase(name, "attr"))
                {
                    this.attrSelector = new AttributeValue(attributeValue, this.element);
                }
                else if (TextUtil.EqualsIgnoreCase(name, "item"))
                {
                    this.itemSelector = new AttributeValue(attributeValue, this.element);
                }
                else if (TextUtil.EqualsIgnoreCase(name, "action"))
                {
                    this.action = attributeValue;
                }
                else
                {
                    if (!TextUtil.EqualsIgnoreCase(name, "value"))
                    {
                        throw new RuleCompileException(this.displayName, "Unknown attribute " + name + ".", this.element);
                    }
                    // Stored in checkValue, not valueSelector, so the IfRule comparison path never
                    // runs for a check.
                    this.checkValue = new AttributeValue(attributeValue, this.element);
                }
            }
            // Forced after parsing, so attribute checks always use hasvalue.
            this.operatorName = "hasvalue";
            if (this.attrSelector == null && this.checkValue == null)
            {
                throw new RuleCompileException(this.displayName, "Attribute 'attr' or 'value' must be specified for " + this.displayName + ".", this.element);
            }
            // Exactly one of value and attr must be given.
            if (this.checkValue != null && this.attrSelector != null)
            {
                throw new RuleCompileException(this.displayName, "If 'value' is specified 'attr' may not be specfied in " + this.displayName + ".", this.element);
            }
        }

        protected internal override bool EvaluateCondition(ExecutionContext context)
        {
            return CheckRule.EvaluateCheck(this, context);
        }

        /// <summary>
        /// A value check is false for null, "" and "false" in any case; anything else, such as "0",
        /// is true. An attr check uses IfRule.Evaluate with hasvalue.
        /// </summary>
        public static bool EvaluateCheck(CheckRule rule, ExecutionContext context)
        {
            if (rule.checkValue != null)
            {
                string text = rule.checkValue.Evaluate(context);
                return text != null && !text.Equals("") && !TextUtil.EqualsIgnoreCase(text, "false");
            }
            return IfRule.Evaluate(rule, context);
        }

        public override string GetDisplayName()
        {
            return this.displayName;
        }

        /// <summary>
        /// Same as the if header with checkValue appended, targeting the generated check keyword.
        /// </summary>
        protected internal override void EmitIfHeader(CodeWriter writer)
        {
            writer.Append("if (RSBCheckKeyWord.Exec(");
            writer.AppendInstance("RSBCheckKeyWord", new object[]
            {
                this.GetDisplayName(),
                this.itemSelector,
                this.attrSelector,
                this.operatorName,
                this.valueSelector,
                this.expression,
                this.action,
                this.checkValue
            }).Append(", ");
            writer.AppendContext().Append(")) {").NewLine().Indent();
        }

        /// <summary>
        /// Name registration for the check keyword.
        /// </summary>
        internal static KeywordDescriptor Keyword2 = new KeywordDescriptor("check", "rsb:check", "api:check", "arc:check", new string[0]);
    }
    /// <summary>
    /// Writes each visited record to the context output as text. It uses a list layout (one "name :
    /// values" line per attribute) or a table whose columns are fixed by the first record.
    /// WriteHeader must run first to choose the layout and width.
    /// </summary>
    internal sealed class ConsoleReporter : ReporterBase, IStatementVisitor
    {
        /// <summary>
        /// Width of each padded cell. It defaults to 20 and is at least 10 after WriteHeader reads
        /// a width option.
        /// </summary>
        private int columnWidth = 20;
        /// <summary>
        /// 0 = list layout, 1 = table layout.
        /// </summary>
        private int layout = 0;
        private int columnCount = 0;
        /// <summary>
        /// Table columns taken from the first record and reused for every later record.
        /// </summary>
        private NodeList columns = null;
        /// <summary>
        /// Pending output, emptied by each Flush.
        /// </summary>
        private TextBuilder buffer = new TextBuilder();
        /// <summary>
        /// Count of records visited so far. It numbers list items and marks the first record.
        /// </summary>
        private int itemCount = 0;
        private string headerLine = "";
        private string rowLine = "";
        /// <summary>
        /// Fills headerLine and rowLine for one record. Attribute names are sorted first so output
        /// order is stable.
        /// </summary>
        private void FormatRecord(ResultRecord record)
        {
            NodeList names = record.GetNames(null, false);
            string[] array = new string[names.ItemCount()];
            for (int i = 0; i < names.ItemCount(); i++)
            {
                array[i] = (string) names.ItemAt(i);
            }
            Array.Sort<string>(array);
            if (this.layout == 0)
            {
                // List layout: a numbered banner, then one padded "name : values" line for each
                // parseable name.
                this.rowLine = this.rowLine + "\n  ##### Item " + this.itemCount + "#####\n";
                for (int j = 0; j < array.Length; j++)
                {
                    string name = array[j];
                    AttributeSpec spec = PathResolver.ParseName(name);
                    if (spec == null)
                    {
                        continue;
                    }
                    this.rowLine = string.Concat(new string[]
                    {
                        this.rowLine,
                        "\n",
                        this.PadColumn(name),
                        " : ",
                        this.JoinValues(record.GetValues(name, true))
                    });
                }
                return;
            }
            // Table layout on the first record builds the columns, header and first row together.
            if (this.columns == null)
            {
                this.columns = new NodeList();
                for (int k = 0; k < array.Length; k++)
                {
                    string name = array[k];
                    AttributeSpec spec = PathResolver.ParseName(name);
                    // Unparseable names and names with the rss prefix are left out of the columns.
                    if (spec == null || (spec.Prefix != null && spec.Prefix.Equals("rss")))
                    {
                        continue;
                    }
                    this.columns.Add(name);
                    this.headerLine += this.PadColumn(spec.Name);
                    this.rowLine += this.PadColumn(this.JoinValues(record.GetValues(name, true)));
                    this.columnCount++;
                }
                // If that filter left no columns, every name is used instead.
                if (this.columnCount == 0)
                {
                    for (int l = 0; l < array.Length; l++)
                    {
                        string name = array[l];
                        AttributeSpec spec = PathResolver.ParseName(name);
                        this.columns.Add(name);
                        this.headerLine += this.PadColumn(spec.Name);
                        this.rowLine += this.PadColumn(this.JoinValues(record.GetValues(name, true)));
                        this.columnCount++;
                    }
                    return;
                }
            }
            else
            {
                // Later records only fill cells for the fixed columns, so attributes not in the
                // first record are not shown.
                for (int m = 0; m < this.columns.ItemCount(); m++)
                {
                    string column = (string) this.columns.ItemAt(m);
                    this.rowLine += this.PadColumn(this.JoinValues(record.GetValues(column, true)));
                }
            }
        }

        /// <summary>
        /// Per-record state is reset, the record is formatted, and the text is flushed immediately.
        /// </summary>
        public void VisitStatement(ExecutionContext context, ResultRecord record)
        {
            this.columnCount = 0;
            this.itemCount++;
            this.headerLine = "";
            this.rowLine = "";
            this.FormatRecord(record);
            // The header goes out once, before the first row. In list layout it is empty, so only
            // a blank line is written.
            if (this.itemCount == 1)
            {
                this.buffer.Append(this.headerLine + "\n");
            }
            this.buffer.Append(this.rowLine + "\n");
            this.Flush(context);
        }

        /// <summary>
        /// Only flushes anything still buffered.
        /// </summary>
        public void WriteColumnMetadata(ExecutionContext context)
        {
            this.Flush(context);
        }

        private void Flush(ExecutionContext context)
        {
            try
            {
                // The buffered text is converted and written, then the buffer is replaced. With no
                // output stream the text is dropped.
                byte[] bytes = ByteConverter.ToBytes(this.buffer.ToString());
                if (context.Output != null)
                {
                    context.Output.Write(bytes);
                    context.Output.Flush();
                }
                this.buffer = new TextBuilder();
            }
            catch (Exception ex)
            {
                // Any failure in converting or writing is wrapped in a ConnectionException.
                throw new ConnectionException("rsb:console_repsonse", "Unable to write to the console." + "The write failed because of the following error." + CryptoException.Describe(ex));
            }
        }

        /// <summary>
        /// Turns values into one cell. Null or no values give "", one value is returned as is, and
        /// several are joined with commas after escaping commas inside each value with '/'.
        /// </summary>
        private string JoinValues(NodeList values)
        {
            string text = "";
            if (values != null)
            {
                if (values.ItemCount() == 1)
                {
                    text = (string) values.ItemAt(0);
                }
                else
                {
                    for (int i = 0; i < values.ItemCount(); i++)
                    {
                        if (i != 0)
                        {
                            text += ',';
                        }
                        text += PathResolver.EscapeChars((string) values.ItemAt(i), new char[]
                        {
                            ','
                        }, '/');
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Truncates and pads to columnWidth. With width 20, a 25-character text is cut to its
        /// first 14 characters plus " ..." and padded to 20.
        /// </summary>
        private string PadColumn(string text)
        {
            if (text.Length > this.columnWidth - 1)
            {
                text = TextUtil.Substring(text, 0, this.columnWidth - 6) + " ...";
            }
            string format = "{0,";
            if (this.layout == 0)
            {
                // A negative width left-aligns in list layout; table cells are right-aligned.
                format += "-";
            }
            format = format + this.columnWidth + "}";
            return string.Format(format, text);
        }

        /// <summary>
        /// Rethrows the given error unchanged.
        /// </summary>
        public void WritePayload(ExecutionContext context, ConnectionException error)
        {
            throw error;
        }

        /// <summary>
        /// A width option of "5" becomes 10. "0" is ignored, leaving the current width of at least
        /// 10.
        /// </summary>
        public void WriteHeader(ExecutionContext context)
        {
            if (context.Options.TableLayout)
            {
                this.layout = 1;
            }
            string width = context.Options.ColumnWidth;
            if (width != null)
            {
                int parsedWidth = PathResolver.ToInt(width);
                if (parsedWidth != 0)
                {
                    this.columnWidth = parsedWidth;
                }
                if (this.columnWidth < 10)
                {
                    this.columnWidth = 10;
                }
            }
        }
    }
}

/*
 * Implements rsb:try: runs its body directives, sends any failure to its catch handlers, and then
 * always runs its finally block. Catch and finally children are pulled out of the node during
 * building through AddChild, so the loop over children in Execute runs only the body.
 */
using System;

namespace DataAccess
{
    internal sealed class TryElement : Directive, IChildCollector
    {
        private ResultCollection catchHandlers;
        private EvalContext node;
        private FinallyBlock finallyBlock = null;

        public TryElement(EvalContext node)
        {
            this.node = node;
            catchHandlers = new ResultCollection();
            // Any attribute at all is rejected.
            if (node.Attributes != null && node.Attributes.Count() != 0)
            {
                throw new ScriptException("rsb:try", "rsb:try should not have any attributes.", this.node);
            }
        }

        public void Execute(ScriptContext context)
        {
            context.CheckState();
            context.SetLine(node.LineNumber);
            ResultCollection children;
            KeyEnumerator enumerator;
            EvalContext child;
            Directive directive;
            try
            {
                children = node.GetChildren();
                enumerator = children.Enumerate();
                while (enumerator.HasNext())
                {
                    child = (EvalContext)enumerator.Next();
                    directive = (Directive)child.Element;
                    if (directive != null)
                    {
                        directive.Execute(context);
                    }
                }
            }
            catch (ConversionException exception)
            {
                this.HandleException(exception, context);
            }
            catch (System.Exception exception)
            {
                // A ConversionException from the body goes to the handlers unchanged. Any other
                // exception is wrapped as a ConversionException with code "system" and the
                // formatted exception text, so handlers always receive one type.
                ConversionException wrapped = new ConversionException("system", ExceptionText.Format(exception));
                this.HandleException(wrapped, context);
            }
            finally
            {
                // Runs whether the body succeeded, a handler caught the error, or an error,
                // including one thrown by a handler, is propagating.
                if (finallyBlock != null)
                {
                    finallyBlock.Execute(context);
                }
            }
        }

        /// <summary>
        /// Handlers are tried in the order they were added: each is given the exception and
        /// executed, and the first that reports IsCaught stops the search. If none catches, the
        /// ConversionException is rethrown, so a non-conversion error leaves this element as the
        /// wrapped "system" exception.
        /// </summary>
        private void HandleException(ConversionException exception, ScriptContext context)
        {
            bool caught = false;
            for (int index = 0; index < catchHandlers.Count(); index++)
            {
                RsbCatchHandler handler = (RsbCatchHandler)catchHandlers.Get(index);
                handler.Catch(exception);
                handler.Execute(context);
                if ((caught = handler.IsCaught()))
                {
                    break;
                }
            }
            if (!caught)
            {
                throw exception;
            }
        }

        public void AddChild(EvalContext child)
        {
            if (child.Element is RsbCatchHandler)
            {
                node.RemoveChild(child);
                catchHandlers.Append(child.Element);
            }
            else if (child.Element is FinallyBlock)
            {
                if (finallyBlock == null)
                {
                    finallyBlock = (FinallyBlock)child.Element;
                }
                else
                {
                    // A second finally child is rejected, and the error uses the code rsb:script.
                    throw new ScriptException("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", node);
                }
                node.RemoveChild(child);
            }
        }
    }
}

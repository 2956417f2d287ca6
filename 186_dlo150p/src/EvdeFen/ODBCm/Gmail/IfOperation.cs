/*
 * Implements rsb:if: the constructor reads the element's attributes and requires attr or exp, and
 * Execute works out a boolean, then runs the child operations and an optional break or continue
 * action, or else runs the attached else operation. With exp, the evaluated text is parsed as an
 * expression and its boolean result is kept per text in one static cache that every instance
 * shares. Without exp, the tested item and attribute come from item and attr, and the operator
 * either compares a value or checks presence. AttachElse takes an rsb:else child out of the node
 * and keeps its operation.
 */
using System;

namespace EvdeFen.ODBCm.Gmail
{
  /// <summary>
  /// The rsb:if element.
  /// </summary>
  internal class IfOperation : IOperation, IElseContainer
  {
    #region Fields
    /// <summary>Value of the 'attr' attribute.</summary>
    protected internal AttributeExpression attributeExpression;

    /// <summary>Value of the 'action' attribute.</summary>
    protected internal string action;

    /// <summary>Operation run when the condition fails.</summary>
    protected internal IOperation elseOperation;

    /// <summary>Value of the 'item' attribute.</summary>
    protected internal AttributeExpression itemExpression;

    /// <summary>Node of the element.</summary>
    protected internal ScriptNode node;

    /// <summary>Value of the 'value' attribute.</summary>
    protected internal AttributeExpression valueExpression;

    /// <summary>Value of the 'exp' attribute.</summary>
    protected internal AttributeExpression expression;

    /// <summary>Name of the attribute that is tested.</summary>
    protected internal string attributeName = null;

    /// <summary>Item that is tested.</summary>
    protected internal Item item = null;

    /// <summary>Comparison operator.</summary>
    protected internal string operatorName = "notnull";

    /// <summary>Results of evaluated expressions.</summary>
    private static LookupCache<string, bool> expressionCache = new LookupCache<string, bool>();
    #endregion

    #region Constructors
    public IfOperation()
    {
    }

    /// <summary>
    /// Attribute names are matched ignoring case and any other name throws; the operator is
    /// lowercased, so its spelling is case-insensitive too.
    /// </summary>
    public IfOperation(ScriptNode node)
    {
      this.node = node;
      elseOperation = null;

      var attributes = node.Attributes.Iterator();

      while (attributes.HasNext())
      {
        var attribute = (ScriptAttribute)attributes.Next();
        var name = attribute.Name();
        var value = attribute.Value();

        if (StringUtil.EqualsIgnoreCase(name, "attr"))
          attributeExpression = new AttributeExpression(value, node);
        else if (StringUtil.EqualsIgnoreCase(name, "value"))
          valueExpression = new AttributeExpression(value, node);
        else if (StringUtil.EqualsIgnoreCase(name, "action"))
          action = value;
        else if (StringUtil.EqualsIgnoreCase(name, "item"))
          itemExpression = new AttributeExpression(value, node);
        else if (StringUtil.EqualsIgnoreCase(name, "operator"))
          operatorName = value.ToLower();
        else if (StringUtil.EqualsIgnoreCase(name, "exp"))
          expression = new AttributeExpression(value, node);
        else
          throw new ScriptNodeException("rsb:if", "Unknown attribute " + name + ".", node);
      }

      // At least one of the two must be given; the else branch of Execute relies on attr being set
      // when exp is absent.
      if (attributeExpression == null && expression == null)
        throw new ScriptNodeException("rsb:if", "Attribute 'attr' or 'exp' must be specified for rsb:if.", node);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Compares a value by the operator, as numbers where both parse.
    /// </summary>
    private bool Compare(string value, string compareTo)
    {
      // equals and notequals are case-sensitive string tests; the remaining operators are tried on
      // numbers first.
      if (operatorName.Equals("equals"))
        return value.Equals(compareTo);

      if (operatorName.Equals("equalsignorecase"))
        return StringUtil.EqualsIgnoreCase(value, compareTo);

      if (operatorName.Equals("notequals"))
        return !value.Equals(compareTo);

      // Operators other than the ones named here give false.
      var result = false;

      // When both sides parse as numbers they compare numerically: "10" greaterthan "9" is 10 > 9,
      // true, where a string comparison would say false.
      try
      {
        var left = double.Parse(value);
        var right = double.Parse(compareTo);

        if (operatorName.Equals("lessthan"))
          result = left < right;
        else if (operatorName.Equals("greaterthan"))
          result = left > right;
      }
      catch (Exception)
      {
        // Used when either side does not parse, so "apple" lessthan "banana" compares the strings
        // and gives true.
        if (operatorName.Equals("lessthan"))
          result = value.CompareTo(compareTo) < 0;
        else if (operatorName.Equals("greaterthan"))
          result = value.CompareTo(compareTo) > 0;
      }

      return result;
    }

    public virtual void Execute(ScriptContext context)
    {
      context.CheckState();
      context.SetLocation(node.Location);
      var result = false;

      if (expression != null)
      {
        var text = expression.Evaluate(context);

        // The cache is keyed by the evaluated text, so two nodes with the same text share one
        // result, which is stored only after evaluation succeeds.
        if (expressionCache.Contains(text))
        {
          result = expressionCache.Get(text);
        }
        else
        {
          try
          {
            var parsed = Expression.Parse(text, 1);

            try
            {
              var evaluated = parsed.Evaluate((string[])null);

              try
              {
                // A value that does not convert to a boolean counts as true when it is not empty.
                result = ValueConverter.ToBoolean(evaluated, false);
              }
              catch (ConversionException)
              {
                result = !ValueConverter.IsEmpty(evaluated);
              }
            }
            catch (ExpressionException ex)
            {
              throw new ScriptNodeException("rsb:if", "Failed to eval expression: " + text + ". Error: " + ValueConverter.GetMessage(ex), node);
            }

            expressionCache.Put(text, result);
          }
          catch (ExpressionException ex)
          {
            throw new ScriptNodeException("rsb:if", "Cannot parse expression: " + text + ". Error: " + ValueConverter.GetMessage(ex), node);
          }
        }
      }
      else
      {
        // item and attributeName are fields, so each run assigns them again before they are read.
        if (itemExpression != null)
          item = context.GetItem(itemExpression.Evaluate(context));

        if (attributeExpression != null)
        {
          // attr of the form "feed.title" selects item "feed" and attribute "title", splitting at
          // the first dot; the item prefix overrides the item attribute.
          var index = attributeExpression.Evaluate(context).IndexOf('.');

          if (index != -1)
          {
            item = context.GetItem(attributeExpression.Evaluate(context).Substring(0, index));
            attributeName = attributeExpression.Evaluate(context).Substring(index + 1);
          }
          else
          {
            attributeName = attributeExpression.Evaluate(context);

            if (itemExpression == null)
              item = context.GetCurrentItem();
          }
        }

        // A missing item makes null true and notnull or hasvalue false; every other operator
        // throws.
        if (item == null)
        {
          if (operatorName.Equals("null"))
          {
            result = true;
          }
          else if (operatorName.Equals("hasvalue"))
          {
            result = false;
          }
          else if (!operatorName.Equals("notnull"))
          {
            var subject = "";

            if (itemExpression != null)
              subject = "Item " + itemExpression.Evaluate(context);
            else if (attributeExpression != null)
              subject = "Attribute " + attributeExpression.Evaluate(context);

            throw new ScriptNodeException("rsb:if", subject + " does not exist, only null and notnull operators can be evaluated.", node);
          }
        }
        else if (attributeName != null)
        {
          string value = null;
          var valueCount = item.GetValueCount(attributeName);
          var compareTo = valueExpression != null ? valueExpression.Evaluate(context) : null;

          // When the attribute has values and a value was given, Compare decides for every
          // operator and only the first value is used; null or notnull with a value then yields
          // false.
          if (valueCount > 0 && compareTo != null)
          {
            value = item.GetValue(attributeName);
            result = Compare(value, compareTo);
          }
          else if (operatorName.Equals("null"))
          {
            if (valueCount == 0)
              result = true;
          }
          else if (operatorName.Equals("notnull"))
          {
            if (valueCount > 0)
              result = true;
          }
          else if (operatorName.Equals("hasvalue"))
          {
            // hasvalue needs the first value to be neither null nor empty, unlike notnull, which
            // only needs a value to exist.
            value = item.GetValue(attributeName);

            if (value != null && !value.Equals(""))
              result = true;
          }
          else
          {
            // Reached by any other operator when the attribute has no values or no value attribute
            // was given.
            if (valueCount > 1)
              throw new ScriptNodeException("rsb:if", "The attribute '" + attributeName + "' has more than one value. It cannot be compared with a single value.", node);

            if (value == null)
              throw new ScriptNodeException("rsb:if", "The attribute '" + attributeName + "' does not exist.", node);

            throw new ScriptNodeException("rsb:if", "The value '" + valueExpression + "' against which the attribute '" + attributeName + "' was being compared evaluates to null.", node);
          }
        }
        else
        {
          // Without an attribute name the item itself exists here, so notnull is true and null
          // stays false.
          if (operatorName.Equals("notnull"))
            result = true;
          else if (!operatorName.Equals("null"))
            throw new ScriptNodeException("rsb:if", "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.", node);
        }
      }

      // Children run only when the condition holds, and the action is checked only after they have
      // all run.
      if (result)
      {
        var children = node.Children().Iterator();

        while (children.HasNext())
        {
          var child = (ScriptNode)children.Next();
          var operation = (IOperation)child.Operation;

          if (operation != null)
            operation.Execute(context);
        }

        if (action != null)
        {
          // Action names are matched ignoring case; any other action value does nothing.
          if (StringUtil.EqualsIgnoreCase(action, "break"))
            throw new BreakException(node);

          if (StringUtil.EqualsIgnoreCase(action, "continue"))
            throw new ContinueException(node);
        }
      }
      else if (elseOperation != null)
      {
        elseOperation.Execute(context);
      }
    }

    /// <summary>
    /// Only an ElseOperation is taken; removing its node from the children keeps it from running as
    /// part of the true branch.
    /// </summary>
    public void AttachElse(ScriptNode elseNode)
    {
      if (elseNode.Operation is ElseOperation)
      {
        node.RemoveChild(elseNode);
        elseOperation = (ElseOperation)elseNode.Operation;
      }
    }
    #endregion
  }
}

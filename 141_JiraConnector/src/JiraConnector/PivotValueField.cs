/*
 * Evaluates a query column or intrinsic function. Create builds a row-number field for the
 * _ROW_NUMBER_ name and a general field otherwise. Bind calls CreateField, which binds the
 * children and asks the function for its result field through a resolver that searches the
 * children's named columns before the outer resolver. Both evaluators gather the children's raw
 * values as arguments and invoke the function. The two nested resolver types forward their
 * services to the given resolver, and a placeholder child fills the child list of an argument-less
 * column.
 */
namespace JiraConnector
{
  /// <summary>
  /// A rownode for normal query columns and for the parameterised query intrinsic functions.
  /// </summary>
  internal class PivotValueField : PivotMemberBase
  {
    private readonly iq function;
    private string caption;
    private readonly VV resolver;
    private readonly TT contextProvider;
    private int maxWidth = int.MaxValue;

    public static IExpressionNode Create(ITableReference table, OptionProvider options, IExpression source)
    {
      var name = table.R();
      iq function = yB.F.kO(table);
      VV resolver = options.Mv();

      // The reserved row-number name gets a subclass that reads the row's counter instead of
      // calling the function.
      if (IdentifierComparer.D(name, "_ROW_NUMBER_"))
      {
        return new RowNumberField(table, function, source, resolver);
      }

      return new PivotValueField(table, function, name, source, resolver);
    }

    public PivotValueField(ITableReference table, iq function, string name, IExpression source, VV resolver) : base(table, name, source)
    {
      caption = ((ColumnDescriptor)table).m();
      if (IdentifierComparer.f(caption))
      {
        caption = name;
      }

      this.resolver = resolver;
      // CreateField hands the resolved field to this adapter before building the column; the
      // adapter is then passed to every function call.
      contextProvider = new ContextProviderAdapter(resolver);

      this.function = function;

      // A reference with no arguments gets a placeholder child so the child list is not empty.
      // Both evaluators skip it, so the function still receives no arguments.
      if (table.m().W() == 0)
      {
        ReplaceChild(null, new PlaceholderRoot(this));
      }
    }


    /// <summary>
    /// Makes the physical column description for the logical column stored.
    /// </summary>
    protected override global::ColumnDescriptor CreateField(IEvalContext context)
    {
      // Children are bound first so the resolver below can read their column descriptors.
      foreach (var child in GetChildren())
      {
        child.Bind(context);
      }

      // Resolving through the wrapper lets names used in the arguments match the children's
      // columns before the outer resolver is asked.
      var resolverContext = new FieldResolverContext(resolver, GetChildren());
      qdc field = function.kb(resolverContext);

      contextProvider.o(field);
      global::ColumnDescriptor column = new global::ColumnDescriptor(-1, "", "", null, null, GetAlias(), caption,
        LxV.m(field.p), 0, field.J, field.G, field.T, false, false, false, true, true, false, false, null, null, null);

      return column;
    }

    public override void SetMaxWidth(int width)
    {
      // Only a node without an inner expression records a width; otherwise GetMaxWidth keeps
      // returning int.MaxValue.
      if (GetInnerExpression() == null)
      {
        maxWidth = width;
      }
    }


    /// <summary>
    /// Provides the maximum width of the column.
    /// </summary>
    public override int GetMaxWidth()
    {
      return maxWidth;
    }


    /// <summary>
    /// Evaluates the function for a logical column.
    /// </summary>
    protected override IValue CreateRowValue(IValueRow row)
    {
      BatchList<object> arguments = new BatchList<object>();

      foreach (var child in GetChildren())
      {
        if (child is PlaceholderRoot)
        {
          continue;
        }

        // Arguments are the children's raw values in child order, evaluated per row.
        IValue value = child.Evaluate(row);
        var raw = value.qN();
        arguments.Add(raw);
      }

      qkU call = function.kI(resolver);
      var result = call.ME(contextProvider, arguments.Is(typeof(object)));
      // For these call kinds the raw result goes through the resolver's style, with the column's
      // size and flags, before it is wrapped.
      if ((call is Lxd) || (call is qpx) || (call is LsH) ||
          (call is LsZ) || (call is qpH) || (call is Lfr) ||
          (call is Lks) || (call is LkE))
      {
        result = resolver.GetStyle().OP(result, activeField.GetSize(), activeField.GetFlags(), null);
      }

      IValue cell = new ValueCell(result, activeField.GetSize(), GetContext().Nx());

      return cell;
    }

    /// <summary>
    /// Evaluates the function for a physical column.
    /// </summary>
    protected override IValue CreateColumnValue(IValueRow row)
    {
      BatchList<object> arguments = new BatchList<object>();
      foreach (var child in GetChildren())
      {
        if (child is PlaceholderRoot)
        {
          continue;
        }

        IValue value = child.EvaluateAggregate(row);
        // Unlike the per-row path, a child yielding null still fills its slot with null, so
        // argument positions stay aligned with the children.
        if (value != null)
        {
          var raw = value.qN();
          arguments.Add(raw);
        }
        else
        {
          arguments.Add(null);
        }
      }

      qkU call = function.kI(resolver);
      // No style pass is applied on this path.
      IValue cell = new ValueCell(call.ME(contextProvider, arguments.Is(typeof(object))), activeField.GetSize(), GetContext().Nx());
      return cell;
    }


    /// <summary>
    /// Forwards the context services of the given resolver.
    /// </summary>
    internal sealed class ContextProviderAdapter : TT
    {
      private VV source;

      public ContextProviderAdapter(VV source)
      {
        this.source = source;
      }


      public override ConnectionInfo GetSummary()
      {
        return source.GetSummary();
      }

      public override qkw GetFormatter()
      {
        return source.GetFormatter();
      }

      public override LxL GetStyle()
      {
        return source.GetStyle();
      }

      public override LxL GetLayout()
      {
        return source.GetLayout();
      }

      public override dw GetPaging()
      {
        return source.GetPaging();
      }
    }


    /// <summary>
    /// A placeholder child that always evaluates to null.
    /// </summary>
    private sealed class PlaceholderRoot : ColumnReference
    {
      /// <summary>
      /// Built around an identifier token with no text. Bind does nothing, so the child binding in
      /// CreateField passes over it.
      /// </summary>
      public PlaceholderRoot(IExpression owner) : base(new IIssueSource(TokenKind.Identifier, null), owner, null)
      {
      }


      public override void Bind(IEvalContext context)
      {
        // NOP
      }

      public override IValue GetEmptyValue(IValueRow row)
      {
        return LiteralValue.NullLiteral;
      }

      public override IValue GetEmptyColumnValue(IValueRow row)
      {
        return LiteralValue.NullLiteral;
      }


      protected override LUs Clone()
      {
        // The copy is tied to the same inner expression as the original.
        LUs copy = new PlaceholderRoot(GetInnerExpression());
        return copy;
      }
    }


    /// <summary>
    /// A wrapper resolver which looks up fields in the source rownodes first.
    /// </summary>
    private sealed class FieldResolverContext : VV
    {
      private VV inner;
      private BatchList<IExpressionNode> children;

      public FieldResolverContext(VV inner, BatchList<IExpressionNode> children)
      {
        this.inner = inner;
        this.children = children;
      }


      public override ConnectionInfo GetSummary()
      {
        return inner.GetSummary();
      }

      public override LxL GetStyle()
      {
        return inner.GetStyle();
      }

      public override LxL GetLayout()
      {
        return inner.GetLayout();
      }

      public override dw GetPaging()
      {
        return inner.GetPaging();
      }

      public override qkw GetFormatter()
      {
        return inner.GetFormatter();
      }


      public override ColumnMetadata ResolveField(ColumnDescriptor item)
      {
        // Passes the item's name and, when present, the text from item.yv().n() to FindColumn. A
        // null result falls back to the outer resolver.
        global::ColumnDescriptor column = FindColumn(children, item.m(), item.yv() == null ? null : item.yv().n());

        ColumnMetadata resolved = column == null ? inner.ResolveField(item) : column;
        return resolved;
      }

      public override qkU GetSource(ITableReference table)
      {
        return inner.GetSource(table);
      }

      public override bool IsEnabled()
      {
        return bjr;
      }

      public override RouteMap<string, object> GetOptions()
      {
        return inner.GetOptions();
      }


      /// <summary>
      /// Depth-first search. An operand with a child list is searched recursively and never matched
      /// itself. A leaf matches when it is a non-constant named column with the sought name whose
      /// raw text passes the check. The first match in child and operand order wins.
      /// </summary>
      private global::ColumnDescriptor FindColumn(BatchList<IExpressionNode> nodes, string name, string rawText)
      {
        foreach (var node in nodes)
        {
          var operands = node.GetOperands();
          for (var i = 0; i < operands.Length; i++)
          {
            var operand = operands[i];
            var operandChildren = operand.GetChildren();
            if (operandChildren != null)
            {
              var found = FindColumn(operandChildren, name, rawText);
              if (found != null)
              {
                return found;
              }

              continue;
            }

            if ((operand is NamedColumnExpression) && !operand.IsConstant() && IdentifierComparer.D(operand.GetName(), name) && (IdentifierComparer.f(rawText) || IdentifierComparer.D(operand.GetRawText(), rawText)))
            {
              return operand.GetColumnDescriptor(-1, 0);
            }
          }
        }

        return null;
      }
    }
  }
}

using System;
using System.Data;


#region Imports
using System.Collections.Generic;
using System.Management;
#endregion

namespace DataProvider {
  ///
  /// Objects of this class represents an expression that evaluates to a constant. 
  ///
  class ValueHolder2 : BoundFactory, IElement {
      ///
      /// Creates an object that represents the given value. 
      /// @param a The object that represents the constant.
      ///
    
    public  ValueHolder2(Object a) : this(a, -99, false) {
    }
    
    public  ValueHolder2(Object a, int c, bool f) : base(a, f) {
      this.depth=c;
    }
    
      ///
      /// Method of interface IElement. 
      /// @returns the depth given at construction.
      ///
    public override int GetDepth() {
      int a;
      a=this.depth;
      return a;
    }
    
    internal ValueHolder2 CopyWith(int a, bool c) {
        // Copying requires a value to be present.
        Assertions.q(!this.IsEmpty(), "When copied, the value must be not null");
        ValueHolder2 f;
        f=new ValueHolder2(this.GetValue(), a, c);
        return f;
    }
    
    private  int depth;
  }
  
  /// 
  ///  Instances of this class represents an abstract implementation of postponed evaluation implemented via operations in various specialised classes.
  /// 
  abstract class Accumulator : ValueHolder2 {
      /// 
      ///  Specifies the actions to take on the reset of the instance.
      /// 
      protected abstract  void ResetInternal();
      /// 
      ///  Returns an empty instance of this implementation.
      /// 
      protected abstract  Accumulator CreateBlank();
      protected  Accumulator(Object a) : base(a, -99, false) {
      }
      
      ///
      /// Creates a copy of this evaluator with the same counter values.
      ///
      /// @returns a copy of this evaluator.
      ///
    
    public  Accumulator Clone() {
      Accumulator a;
      Accumulator c;
      a=this.CreateBlank();
      a.count=this.count;
      c=a;
      return c;
    }
    
    public  void Reset() {
    
      // The row count is cleared before the subclass resets its own state, so ResetInternal sees a
      // count of zero.
      this.count=0L;
      this.ResetInternal();
    }
    
    public  void Increment() {
    
      this.count++;
    }
    
    public  long GetCount() {
      long a;
      a=this.count;
      return a;
    }
    
    protected  void ClearCount() {
      this.count=0L;
    }
    /// 
    ///  Counts the number of invocations.
    /// 
    private  long count = 0;
  }
  
  ///
  /// Collects values for evaluation on demand and is not thread-safe. 
  ///
  class ListAccumulator : Accumulator {
    
    public  ListAccumulator() : base(null) {
    }
    
      ///
      ///  Computes the result from the collected values and stores it.
      /// 
      /// @param a The scale passed to the calculation.
      /// @param c The compilation context.
      ///
    
    public  void Finish(int a, ICompilationContext c) {
      IElement f;
    
      
      // The items are cleared after the result is computed, so calling Finish a second time finds
      // no items and keeps the result.
      if (this.items.Length()==0) return;
      f=new MedianCalculator(c).ComputeScaled(this.items, a);
      this.items.Clear();
      // The base setter is called here because this class's own SetValue override would add the
      // result to the items.
      base.SetValue(f.GetValue());
    }
    
    protected override Accumulator CreateBlank() {
    
      ListAccumulator a;
      a=new ListAccumulator();
      // The blank copy gets the same items in the same order, so its result matches this one.
      foreach (IElement c in this.items) a.items.Add(c);
      return a;
    }
    
    protected override void ResetInternal() {
    
      this.items.Clear();
      base.SetValue(null);
    }
    /// 
    ///  States whether no values were collected and no result is held.
    /// 
    public override bool IsEmpty() {
      bool a;
      a = this.items.Length()==0 && base.IsEmpty();
      return a;
    }
    public override void SetValue(Object a) {
    
      // Setting the value appends it to the collected items rather than replacing anything. The
      // stored result is written through the base setter in Finish and ResetInternal.
      this.items.Add((IElement)a);
    }
    /// 
    ///  The collected values. 
    /// 
    private  RecordList2<IElement> items = new RecordList2<IElement>();
  }
  
  ///
  /// Accumulator that distributes rows over a given number of buckets.
  ///
  class RangeAccumulator : Accumulator {
    
    public  RangeAccumulator(long a) : base(a) {
    }
    
    protected override void ResetInternal() {
    
      this.remainder=-1;
      this.SetValue(1L);
    }
    
    protected override Accumulator CreateBlank() {
      RangeAccumulator a;
      Accumulator c;
      // The copy keeps the current bucket number and remainder; Clone then copies the row count,
      // so bucketing continues exactly where it was.
      a=new RangeAccumulator((long)this.GetValue());
      a.remainder=this.remainder;
      c=a;
      return c;
    }
    
      ///
      /// Advances the bucket number for the current row.
      /// @param a The number of buckets.
      /// @param c The number of rows.
      /// @param f State if the evaluator must be reset first.
      ///
    
    public  void Accumulate(long a, int c, bool f) {
      long g;
      long i;
      long j;
      bool s;
    
      
      
      // Resetting sets the bucket number back to 1 and marks the remainder as unset, so a new
      // partition recomputes it from its own row count.
      if (f) this.Reset();
      // Rows per bucket, rounded down by integer division; for example, 10 rows in 3 buckets gives
      // 3.
      g=c/a;
      // The remainder is computed only once after a reset, because -1 marks it as unset. With 10
      // rows and 3 buckets it is 1, so one bucket takes an extra row.
      if (this.remainder<0) this.remainder=c-g*a;
      
      
      i=(long)this.GetValue();
      j=this.GetCount();
      // A bucket is closed once its row count passes the base size. At exactly the base size it is
      // closed only when no extra rows are left to hand out.
      s = j>g;
      if (j==g) {
        // While the remainder is positive, the current bucket takes one more row and uses up one
        // unit of the remainder. With 10 rows and 3 buckets the bucket sizes come out as 4, 3, 3.
        if (this.remainder>0) {
          s=false;
          this.remainder--;
        } else s=true;
        
      }
      
      // Moving to the next bucket restarts the row count at zero, and the Increment below then
      // counts the current row as the first row of the new bucket.
      if (s) {
        this.SetValue(i+1L);
        ClearCount();
      }
      this.Increment();
    }
    /// 
    ///  The number of buckets that still take one extra row.
    /// 
    private  long remainder=-1;
  }
  
  ///
  /// Accumulator computing the relative position of the current row.
  ///
  sealed class VarianceAccumulator : Accumulator {
    
    public  VarianceAccumulator(double a) : base(a) {
    }
    
    protected override void ResetInternal() {
    
    }
    
    protected override Accumulator CreateBlank() {
    
      Accumulator a;
      a = new VarianceAccumulator((double)this.GetValue());
      return a;
    }
    
      ///
      /// Evaluates the internal counter based upon the information about whether the current row passes test.
      /// @param a Count of all rows.
      /// @param c Specifies whether to reset first.
      /// @param f If it is time to evaluate this expression. 
      ///
    
    public  void AccumulateVariance(int a, bool c, bool f) {
      long g;
      double i;
    
      
      if (c) this.Reset();
      
      
      
      
      // The value is recomputed only when the caller asks for it, and the counter advances on
      // every call.
      if (f) {
        g=this.GetCount();
        // The count is the number of rows seen before this one, divided by (total rows - 1). The
        // fifth of 5 rows gives 4/4 = 1. With one row or none the result is 0, which also avoids
        // dividing by zero.
        i=a<=1?0:((double)g)/((double)(a-1));
        this.SetValue(i);
      }
      
      // The count is incremented after the value is computed, so the current row is not included
      // in its own numerator.
      this.Increment();
    }
  }
  
  /// 
  ///  Accumulator that holds an inner state value.
  /// 
  class StateAccumulator : Accumulator {
    private  IElement inner;
    public  StateAccumulator() : base(null) {
      Reset();
    }
    protected override void ResetInternal() {
      // The inner state restarts at 0.0 (a double) and the outer value at null every time this is
      // reset, including at construction.
      inner = new ValueHolder2(0d);
      SetValue(null);
    }
    protected override Accumulator CreateBlank() {
      StateAccumulator ret;
      ret = new StateAccumulator();
      ret.SetValue(GetValue());
      // The inner value is wrapped in a new holder so that later SetInner calls on the copy do not
      // replace this instance's inner element.
      ret.inner = new ValueHolder2(inner.GetValue());
      return ret;
    }
    public  IElement GetInner() {
      IElement ret;
      ret = inner;
      return ret;
    }
    public  void SetInner(IElement a) {
      inner = a;
    }
  }

  /// 
  ///  Instances of this class represents a concatenation of row values.
  /// 
  sealed class ConcatAccumulator : Accumulator {
    public  ConcatAccumulator() : base(null) {
    }
    private string ToText(IElement a, ICompilationContext c) {
      string ret;
      if (a.IsEmpty()) 
          return null;
      // Values whose hash differs from the default setting are turned into text through the
      // context matcher; any other value is cast directly to a string.
      if (a.GetHash() != BoundFactory.DefaultSettings.v.s()) {
          ret = c.GetMatcher(true).Qe(a.GetValue());
      } else
          ret = (string) a.GetValue();
      return ret;
    }
    public  void AppendValue(IElement a, RecordList2<IElement> c, ICompilationContext f) {
      string e = ToText(a, f);
    
      // No separator is written before the first value. Every later value is preceded by the first
      // extra argument as text, or by "," when that argument is missing or null.
      if (this.builder==null) {
        
        this.builder=new SqlBuilder();
      } else {
        string g=null;
        
        
        if (c!=null && c.Length()>0) {
          IElement i=c.GetAt(0);
          g = ToText(i, f);
          if (g==null) g = ",";
        }
      
        builder.NM(g==null?",":g);
      }
    
      // A null text value is still passed on, so empty inputs reach the builder as they are.
      builder.NM(e);
    }
    
    protected override Accumulator CreateBlank() {
    
      ConcatAccumulator a;
      a=new ConcatAccumulator();
      if (this.builder!=null) {
        a.builder=new SqlBuilder();
        // The copy gets a new builder that holds the same text, so appending to the copy does not
        // change this one.
        a.builder.NM(this.builder.ToString());
      }
      return a;
    }
    
    protected override void ResetInternal() {
      // Truncating the builder keeps it non-null, so after a reset IsEmpty returns false and
      // GetValue returns an empty string rather than null.
      if (this.builder!=null) this.builder.W(0);
    }
    /// 
    ///  States whether the value is null.
    /// 
    public override bool IsEmpty() {
      bool a;
      a = this.builder==null;
      return a;
    }
    public override void SetValue(Object a) {
    
    }
    public override Object GetValue() {
      Object a;
    
      a=this.IsEmpty()?null:this.builder.ToString();
      return a;
    }
    private  SqlBuilder builder;
  }
  
  ///
  /// Objects of this class represent a syntactic expression that is an operator or function invocation.
  ///
  abstract class NamedExpressionBase : ValueHolder2, IExpression, IMatchable {
      ///
      ///  Creates a new instance of this implementation.
      ///
    
    protected NamedExpressionBase(string a, IExpression c) : base(null) {
      this.parent=c;
      text=a;
    }
      ///
      ///  States whether the subexpressions of the two expressions are equal. 
      ///
      /// @param a The first expression
      /// @param c The second expression
      /// @param f Context where the two expressions are compared.
      /// @returns true if a equals c. 
      ///
    
    public static  bool AreEquivalent(IExpression a, IExpression c, ICompilationContext f) {
      bool s;
      RecordList2<IBaseNode> g=a.GetSubtree();
      RecordList2<IBaseNode> i=c.GetSubtree();
      
      // If exactly one subtree is null the expressions differ, and if both are null they are
      // equivalent. Otherwise children are compared by position and the first mismatch stops the
      // loop.
      if (g == null ^ i == null) s= false;
      else if (g == null && i == null) s=true;
      else if (g.Length()!=i.Length()) s=false; else {
        
        for (int r=0; r<g.Length(); r++) {
          IBaseNode t=g.GetAt(r);
          IBaseNode u=i.GetAt(r);
          if (!t.Matches(u, f)) {
            return false;
          }
        }
        s = true;
      }
      
      return s;
    }
      ///
      /// Creates column information describing this expression.
      ///
      /// @param a The column ordinal.
      /// @returns the column information.
      ///
    
    protected  ConnectionSettings5 CreateDefaultColumnInfo(int a) {
      string c=this.GetKind();
      if (c==null) c="";
      ConnectionSettings5 f;
      f = new ExtendedSettings(a, "", "", c, c, this.GetText(), this.GetLabel(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
      return f;
    }
      ///
      /// Method of interface IExpression.
      /// @returns false
      ///
    
    public  bool IsLeaf() {
      bool a = false;
      return a;
    }
      ///
      /// Method of interface IExpression.
      /// @returns false
      ///
    
    public  bool IsTerminal() {
      bool a;
    
      a = false;
      return a;
    }
      ///
      /// Sets the value bound to this expression.
      /// @param a The bound value.
      ///
    
    public  void Append(IElement a) {
    
      this.boundValue=a;
    }
      ///
      /// See interface {CODE}IExpression{CODE}.
      ///
    
    public  IElement GetTarget() {
      IElement a;
    
      a=this.boundValue;
      return a;
    }
      ///
      /// Method of interface IExpression.
      /// @param a {CODE}int{CODE}.
      /// @param c {CODE}int{CODE}.
      ///
    
    public  ConnectionSettings5 GetRange(int a, int c) {
    
      
      
      // Column info is created once and cached. Later calls reuse it, even when they pass a
      // different ordinal.
      if (this.columnInfo==null) this.columnInfo=this.CreateColumnInfo(a, c);
      ConnectionSettings5 f;
      f = ExtendedSettings.FromSettings(a, this.columnInfo.GetUsername(), this.columnInfo.GetDisplayName(), this.columnInfo.GetPassword(), this.columnInfo.GetUnitName(), this.columnInfo);
      return f;
    }
      ///
      /// Method of interface IExpression.
      /// @returns the text of this expression.
      ///
    
    public  string GetText() {
      string a;
      a = this.text;
      return a;
    }
      ///
      /// Method of interface IExpression.
      /// @returns the enclosing expression.
      ///
    
    public  IExpression GetParentExpression() {
      IExpression a;
      a = this.parent;
      return a;
    }
      ///
      /// Method of interface IMatchable.
      ///
    
    public  void Assign(Object a) {
      this.references.Add(a);
    }
      ///
      /// Removes the given reference.
      ///
    
    public  void Detach(Object a) {
      this.references.Remove(a);
    }
      ///
      /// Method of interface IMatchable.
      ///
    
    public  bool Matches(Object a) {
      bool f;
    
      if (a==null) f=false; else {
        foreach (Object c in this.references) {
          // References are compared by identity, not with Equals.
          if (a==c) {
            return true;
          }
        }
        f = false;
      }
      return f;
    }
      ///
      /// Method of interface IMatchable.
      ///
    
    public  bool MatchesAny(RecordList2<Object> a) {
      bool f;
      if (a==null) f=false; else {
        foreach (Object g in a) {
          if (this.Matches(g)) {
            return true;
          }
        }
        f = false;
      }
      return f;
    }
      ///
      /// Method of interface IExpression.
      ///
    
    public  bool Matches(IExpression a, ICompilationContext c) {
      bool f;
      
      if (!StringUtil.tA(this.GetText(), a.GetText())) f = false;
      else {
        f = NamedExpressionBase.AreEquivalent(this, a, c);
      }
      return f;
    }

      ///
      /// Method of interface IExpression
      ///
    
    public  IElement Wrap(IChildCollection a) {
      IElement c;
    
      // A bound value takes priority over computing the value from the rows.
      if (this.boundValue!=null) {
        c = this.boundValue;
      } else {
        c = this.ComputeValue(a);
      }
      return c;
    }
      ///
      /// Configurates this instance. 
      /// @param The new scale (decimals) for for example division operations.
      ///
    
    public virtual void SetArity(int a) {}
      ///
      /// Configurates this instance. 
      /// @param The new precision.
      ///
    
    public virtual void SetPriority(int a) {}
    /// 
    ///  Returns the text of this expression.
    /// 
    public virtual string GetLabel() {
      string a;
      a=this.GetText();
      return a;
    }
    /// 
    ///  The default implementation checks the outer feature.
    /// 
    public virtual bool IsConstant() {
      bool a;
      // Each of these default checks is true only when a parent exists and the parent reports the
      // same property; an expression without a parent reports false.
      a=this.GetParentExpression()!=null && this.GetParentExpression().IsConstant();
      return a;
    }
    /// 
    ///  The default implementation checks the outer feature.
    /// 
    public virtual bool IsAssignment() {
      bool a;
      a=this.GetParentExpression()!=null && this.GetParentExpression().IsAssignment();
      return a;
    }
    /// 
    ///  The default implementation checks the outer feature.
    /// 
    public virtual bool IsReturn() {
      bool a;
    
      a=this.GetParentExpression()!=null && this.GetParentExpression().IsReturn();
      return a;
    }
    /// 
    ///  The default implementation checks the outer feature.
    /// 
    public virtual bool IsSimple() {
      bool a;
    
      a=this.GetParentExpression()!=null && this.GetParentExpression().IsSimple();
      return a;
    }
    /// 
    ///  The default implementation checks the outer feature.
    /// 
    public virtual bool IsNullable() {
      bool a;
    
      a=this.GetParentExpression()!=null && this.GetParentExpression().IsNullable();
      return a;
    }
    /// 
    ///  The default implementation checks the outer feature.
    /// 
    public virtual bool IsStatic() {
      bool a;
    
      a=this.GetParentExpression()!=null && this.GetParentExpression().IsStatic();
      return a;
    }
    /// 
    ///  The default implementation checks the outer feature.
    /// 
    public virtual bool IsAbstract() {
      bool a;
    
      a=this.GetParentExpression()!=null && this.GetParentExpression().IsAbstract();
      return a;
    }
    /// 
    ///  The default implementation checks the outer feature.
    /// 
    public virtual bool IsSealedExpression() {
      bool a;
    
      a=this.GetParentExpression()!=null && this.GetParentExpression().IsSealedExpression();
      return a;
    }
    /// 
    ///  The default implementation does not alter anything.
    /// 
    public virtual void Bind(IBucketMap a) {}
    /// 
    ///  The default implementation does nothing.
    /// 
    public virtual void Reset() {}
    /// 
    ///  The text of this instance.
    /// 
    private  string text;
    /// 
    ///  A list of objects referencing this expression.
    /// 
    private  RecordList2<Object> references=new RecordList2<Object>();
    /// 
    ///  The value that was bound to this expression.
    /// 
    private  IElement boundValue=null;
    /// 
    ///  Creates a new instance of a ConnectionSettings5 describing this expression.
    /// 
    protected abstract  ConnectionSettings5 CreateColumnInfo(int p0, int p1);
    /// 
    ///  Evaluates this expression for the given rows.
    /// 
    protected abstract  IElement ComputeValue(IChildCollection p0);

    private  IExpression parent;
    /// 
    ///  See interface {CODE}IExpression{CODE}.
    /// 
    public abstract  void Link(IBaseNode p0, IBaseNode p1);
    public abstract  RecordList2<IBaseNode> GetSubtree();
    /// 
    ///  See interface IExpression.
    /// 
    public abstract  bool IsLiteral();
    public abstract string GetKind();
    public abstract void Prepare(ICompilationContext p0);
    /// 
    ///  Evaluates the final result for the given rows.
    /// 
    public abstract  IElement Unwrap(IChildCollection p0);
    public abstract  IExpression[] GetArguments();
    public abstract int GetArity();
    public abstract int GetPriority();

    private  ConnectionSettings5 columnInfo = null;
  }
  
  ///
  /// Objects of this class represent an aggregate function call within an expression. 
  ///
  class AggregateCallExpression : NamedExpressionBase, IFunctionNode, IBaseNode {
    
    public  AggregateCallExpression(FunctionCall c, IExpression f) : base(c.q(), f) {
      this.call = c;
      this.Assign(c);
      Activate();
    }
    
    protected  void Activate() {
      this.active=true;
    }
    
    protected  void Deactivate() {
      this.active=false;
    }
    
    protected  void NotifyFunction(IExpression c, IExpression f) {
    
      this.aggregate.OnBound(this.GetText(), this.argument, c, f);
    }
    
    public  void Resolve(IChildCollection c, int f, bool i) {
    
      aggregate.SetRow(c, f, i);
      rows=c;
    }
    
    protected virtual IElement GetInputValue(IChildCollection c) {
      IElement f;
    
      // A '*' argument contributes the constant 1 for every row instead of evaluating the
      // argument.
      f = this.isStar ? LiteralValue.One : this.argument.Wrap(c);
      
      return f;
    }
    /// 
    ///  States whether an additional argument depends on the row.
    /// 
    public  bool IsSatisfied() {
      bool c;
    
      c=this.hasRowArguments;
      return c;
    }
    
    private  void UpdateValues(IChildCollection c) {
      // The extra argument values are computed on first use and cached; they are recomputed per
      // row only when some extra argument depends on the row.
      if (this.values==null || this.IsSatisfied()) this.values=this.ComputeChildValues(c);
    }
    
      ///
      /// Evaluates the additional arguments.
      ///
    
    protected virtual RecordList2<IElement> ComputeChildValues(IChildCollection c) {
      RecordList2<IElement> f=null;
      
      if (this.extraArguments!=null) {
        f=new RecordList2<IElement>();
        foreach (IBaseNode i in this.extraArguments) f.Add(i.Wrap(c));
      }
      
      return f;
    }
    
    protected virtual AggregateFunction4 CreateFunction(IBaseNode c, ICompilationContext f) {
      AggregateFunction4 i;
      // The argument's column info is requested with ordinal -1.
      ConnectionSettings5 g=c.GetRange(-1, 0);
      
      if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.CountName)) i=new ValueReaderOperation(this, f);
      else if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.CountBigName)) i=new RawValueOperation(this, f);
      else {
      
        
        // Only the two count functions accept '*'; every other aggregate name throws here.
        if (this.isStar) throw new System.Exception("Aggregate function "+this.GetText().ToUpper()+" cannot contain '*' argument");
        if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.AvgName)) i=new OffsetOperation(this, g, f);
        else if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.VarName)) i=new SampleOperation(this, g, f);
        else if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.VarPName)) i=new StdDevOperation(this, g, f);
        else if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.StDevName)) i=new SampleStdDevOperation(this, g, f);
        else if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.StDevPName)) i=new PopulationStdDevOperation(this, g, f);
        else if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.MinName)) i=new MaxOperation(this, g, f);
        else if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.MaxName)) i=new MinOperation(this, g, f);
        else if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.SumName)) i=new WidenCastOperation(this, g, f);
        else if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.MedianName)) i=new FirstValueOperation(this, g, f);
        else if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.StringAggName)) i=new NthValueOperation(this, g, f);
        else i=new PassThroughOperation(null, g, f);
      }
      
      
      return i;
    }
    
      ///
      /// States whether the aggregate requires sorted input. 
      ///
    
    protected  bool RequiresOrdering() {
      bool c;
    
      c = this.aggregate.RequiresSorting();
      return c;
    }
    
    protected  bool IsDistinctAggregate() {
      bool c;
    
      c = this.aggregate.IsDistinct();
      return c;
    }
    
    public override void Prepare(ICompilationContext c) {
    
      // Prepare needs the main argument to have been linked already. The aggregate is created
      // last, after all arguments are prepared and hasRowArguments is known.
      Assertions.q(this.argument!=null);
      this.argument.Prepare(c);
      
      if (this.extraArguments!=null) {
        foreach (IBaseNode f in this.extraArguments) {
          f.Prepare(c);
          // Only extra arguments that are literal, nullable or static leave hasRowArguments false;
          // any other argument forces the values to be re-evaluated on every row.
          if (!(f.IsLiteral()||f.IsNullable()||f.IsStatic())) this.hasRowArguments=true;
        }
      }
      aggregate=this.CreateFunction(this.argument, c);
    }
    
    protected override IElement ComputeValue(IChildCollection c) {
      IElement i;
        // When inactive, a null input is passed, so the current accumulator is returned unchanged.
        if (!this.active) i = aggregate.AccumulateValue(null);
        else {
          IElement f = this.GetInputValue(c);
      
          this.UpdateValues(c);
      
          i=aggregate.AccumulateValue(f);
        }
      return i;
    }
    
    public override IElement Unwrap(IChildCollection c) {
    
      if (extraArguments!=null) {
        // The extra arguments are unwrapped first, before the aggregate's final value is read for
        // the current row index.
        foreach (IBaseNode f in extraArguments) f.Unwrap(c);
      }
      IElement i=aggregate.GetFinalValue(c);
      return i;
    }
    
    private  void SetArgument(IBaseNode c) {
      ITypeNode f;
      string i;
    
      if (c!=null && c is ITypeNode) {
        f = (ITypeNode) c;
        if (StringHelper2.EqualsIgnoreCase(f.GetName(), "*")) {
          isStar = true;
          i=f.GetLabel();
          // A '*' argument without a label gets a generated name made of the function text, "_"
          // and the static suffix.
          if (StringHelper2.IsNullOrEmpty(i)) i=this.GetText()+"_"+nameSuffix;
          // The '*' is replaced with the literal number 1 under that alias, and isStar records the
          // substitution.
          c = new AliasedOperator(new ValueExpression(LiteralKind.Number, "1"), this, i); 
        }
      }
      argument = c;
    }
    
    private  void AddArgument(IBaseNode c) {
        if (extraArguments == null)
            extraArguments = new RecordList2<IBaseNode>();
        extraArguments.Add(c);
    }
    
    private  void ReplaceArgument(IBaseNode c, IBaseNode f) {
    
      if (extraArguments==null) return;
      for (int i=0; i<extraArguments.Length(); i++) {
        IBaseNode t=extraArguments.GetAt(i);
        if (c==t) {
            if (f == null)
                extraArguments.RemoveAtPosition(i);
            else
                extraArguments.SetAt(i, f);
            break;
        }
      }
      // When the last extra argument is removed the list becomes null, so later code can treat
      // null as having no extra arguments.
      if (extraArguments.Length()==0) extraArguments=null;
    }
    
    protected  RecordList2<IBaseNode> GetChildList() {
      RecordList2<IBaseNode> c;
      c = extraArguments;
      return c;
    }

      ///
      /// Returns the values of the additional arguments.
      ///
    
    public  RecordList2<IElement> GetValues() {
      RecordList2<IElement> c;
    
      c = this.values;
      return c;
    }
    
      ///
      /// See interface {CODE}IExpression{CODE}.
      ///
    
    public override void Link(IBaseNode c, IBaseNode f) {
      
      
      // Once the argument is '*', linking is ignored unless this instance is also an INodeMatcher.
      if (this.isStar && !(this is INodeMatcher)) return;
      // A null target adds a node: the first one becomes the main argument and later ones go to
      // the extra arguments.
      if (c==null) {
        if (this.argument==null) this.SetArgument(f);
        else AddArgument(f);
      } else if (c==argument) {
        this.SetArgument(f);
      } else {
        ReplaceArgument(c, f);
      }
    }
    
    public override RecordList2<IBaseNode> GetSubtree() {
      RecordList2<IBaseNode> f;
    
      // The subtree is null until the main argument is set. When it is set, it is always the first
      // element, followed by the extra arguments in order.
      if (this.argument==null) f=null;
      else {
        RecordList2<IBaseNode> c = new RecordList2<IBaseNode>();
        c.Add(this.argument);
        
        if (extraArguments!=null) c.AddAll(extraArguments);
      
        f = c;
      }
      return f;
    }
    public override int GetHashCode() {
      int ret;
      ret = base.GetHashCode();
      return ret;
    }
    
      ///
      /// See interface IExpression.
      ///
    
    public override bool IsLiteral() {
      bool c;
      c = this.argument!=null && this.argument.IsLiteral();
      return c;
    }
    
      ///
      /// See interface IExpression.
      ///
    
    public override bool IsConstant() {
      bool c;
      c = false;
      return c;
    }
    public override bool IsSimple() {
    
      bool c = true;
      return c;
    }
    
      ///
      /// See interface IExpression.
      ///
    
    public override string GetKind() {
      string c;
      c = this.argument.GetKind();
      return c;
    }
    
      ///
      /// Method of interface IFunctionNode.
      ///
    
    public  bool IsFunction() {
      bool c;
    
      c = aggregate!=null && aggregate is OffsetOperation;
      return c;
    }
    
      ///
      /// Method of interface IFunctionNode.
      ///
    
    public  bool IsCallable() {
      bool c;
      c = StringHelper2.EqualsIgnoreCase(this.GetText(), "COUNT");
      return c;
    }
    
    public override string GetLabel() {
    
      string c = this.call.l();
      return c;
    }
    
    public override int GetArity() {
      int c;
      c = this.arity;
      return c;
    }
    
    public override void SetArity(int c) {
      this.arity=c;
    }
    
    public override int GetPriority() {
      int c;
      c=this.priority;
      return c;
    }
    
    public override void SetPriority(int c) {
      this.priority=c;
    }
    
    public override IExpression[] GetArguments() {
      IExpression[] c;
    
      
      
      
      IExpression[] f = new IExpression[] {this};
    
      c=f;
    
      return c;
    }
    
    protected override ConnectionSettings5 CreateColumnInfo(int c, int f) {
      ConnectionSettings5 z;
      int t, u, i, w;
      // The result column info is computed once from the aggregate's precision, size, scale and
      // length and then reused; the ordinal passed on later calls is ignored.
      if (this.resultInfo==null) {
        t=this.aggregate.GetColumnPrecision();
        u=this.aggregate.GetColumnSize(t, true);
        i=this.aggregate.GetColumnScale(t, true);
        w=this.aggregate.GetColumnLength(t, u, true);
        resultInfo=new ExtendedSettings(c, "", "", "", "", this.GetText(), this.GetLabel(), t, 0, u, w, i, false, false, false, true, true, false, false, null, null, null);
      }
      
      z = this.resultInfo;
      return z;
    }
    
    public  IChildCollection GetReturnList() {
      IChildCollection c;
    
      c=rows;
      return c;
    }
    /// 
    ///  Suffix used in generated names for '*' arguments.
    /// 
    private static  int nameSuffix=1;
    /// 
    ///  The function call this instance was created from. 
    /// 
    private  FunctionCall call;
    /// 
    ///  The main argument of the function.
    /// 
    private  IBaseNode argument;
    /// 
    ///  Additional arguments of the function.
    /// 
    private  RecordList2<IBaseNode> extraArguments;
    /// 
    ///  States whether an additional argument depends on the row.
    /// 
    private  bool hasRowArguments;
    /// 
    ///  The values of the additional arguments. 
    /// 
    private  RecordList2<IElement> values;
    /// 
    ///  The numerical precision.
    /// 
    private  int arity;
    /// 
    ///  The numerical scale (fractional length).
    /// 
    private  int priority;
    private  ConnectionSettings5 resultInfo = null;
    private  AggregateFunction4 aggregate;
    private  IChildCollection rows = null;
    private  bool isStar = false;
    private  bool active;
  }
  
  ///
  /// Instance of this class specifies how an aggregate function computation is performed.
  ///
  abstract class AggregateFunction4 {
      ///
      /// Instantiates a new instance of this implementation using the specified outer instance, column information and compilation context. 
      ///
    
    protected  AggregateFunction4(AggregateCallExpression a, ConnectionSettings5 c, ICompilationContext f) {
      this.settings = c;
      this.context = f;
      this.owner=a;
    }
      ///
      /// Called when the function is bound. The default implementation does nothing.
      ///
    
    public virtual void OnBound(string a, IExpression c, IExpression f, IExpression g) {}

    protected static void RequireOrderBy(string a) {
      throw new System.Exception("ORDER BY is mandated in the OVER clause for the function "+a+".");
    }
      ///
      /// Returns the expression that this instance is the aggregate of.
      ///
    
    protected  AggregateCallExpression GetOwner() {
      AggregateCallExpression a;
      a=this.owner;
      return a;
    }
      ///
      ///  Returns the compilation context provided when instantiating this instance.
      ///
    
    protected  ICompilationContext GetContext() {
      ICompilationContext a;
      a=this.context;
      return a;
    }
      ///
      /// Returns the result for the given accumulator. Default is to return the accumulator itself.
      ///
    
    protected virtual IElement GetResult(Accumulator a) {
      IElement c = a;
      return c;
    }
    
    protected virtual Accumulator GetAccumulatorAt(IChildCollection a, int c, bool f) {
      Accumulator g;
    
      // A row index beyond the collection gives a new empty wrapper instead of an out-of-range
      // access.
      if (a.Count<=c) g=new ValueWrapper(null);
      else g = (Accumulator) a.GetAt(c);
      return g;
    }
      ///
      ///  Combines the given value into the current accumulator.
      ///

    public IElement AccumulateValue(IElement a) {
      IElement c;
      // A null input, or an empty one when the function rejects empty values, leaves the
      // accumulator unchanged and returns it.
      if (a == null || (a.IsEmpty() && RejectsEmptyValues()))
          c = accumulator;
      else
          c = CombineValue(accumulator, a);
      return c;
    }
    public IElement GetFinalValue(IChildCollection a) {
      // This uses the row index stored by SetRow, so SetRow must be called before the final value
      // is read.
      Accumulator c = (Accumulator) a.GetAt(rowIndex);
      IElement f = GetResult(c);
      return f;
    }
      ///
      ///  Returns the numerical precision upon evaluation.
      ///
    
    public virtual int GetColumnPrecision() {
      int a = settings == null ? -99 : settings.GetPort();
      return a;
    }
      ///
      ///  Returns the column size for the given precision.
      ///  @param a The precision.
      ///  @param c Whether to guess.
      ///
    
    public virtual int GetColumnSize(int a, bool c) {
      int f;
      // When guessing is requested, or no argument settings exist, the size is taken from the
      // defaults for the given precision.
      if (settings == null || c) f = ReaderDefaults.m(a);
      else f=settings.GetRetryCount();
      return  f;
    }
      ///
      ///  Returns the specific numerical scale given the precision.
      ///  @param a The datatypes precision which is at least one.
      ///  @param c Whether to guess.
      ///
    
    public virtual int GetColumnScale(int a, bool c) {
      int f;
      if (settings == null || c) f = ReaderDefaults.W(a);
      else f=settings.GetPoolSize();
      return f;
    }
      ///
      /// Returns the column length.
      /// @param a The precision.
      /// @param c The column size.
      /// @param f Whether to guess.
      ///
    
    public virtual int GetColumnLength(int a, int c, bool f) {
      int g;
      if (settings == null || f) g = ReaderDefaults.B(a, c);
      else g = this.settings.GetRetryDelay();
      return g;
    }
      /// 
      ///  Selects the accumulator of the given row for evaluation.
      /// 
    public  void SetRow(IChildCollection a, int c, bool f) {
      rowIndex = c;
      accumulator = GetAccumulatorAt(a, c, f);
    }
    public virtual bool RejectsEmptyValues() {
      bool a;
      a = true;
      return a;
    }
    public virtual bool RequiresSorting() {
      bool a;
      a = false;
      return a;
    }
    public virtual bool IsDistinct() {
      bool a;
      a = false;
      return a;
    }
    protected abstract IElement CombineValue(Accumulator p0, IElement p1);
    /// 
    ///  The current accumulator. 
    /// 
    private  Accumulator accumulator;
    /// 
    ///  The index of the current accumulator.
    /// 
    private  int rowIndex;
    /// 
    ///  The expression that owns this instance.
    /// 
    private  AggregateCallExpression owner;
    /// 
    ///  The compilation context.
    /// 
    private  ICompilationContext context;
    /// 
    ///  The column information of the argument.
    /// 
    private  ConnectionSettings5 settings;
  }

  ///
  /// Objects of this class represent internal implementations of framework functions. 
  ///
  abstract class LeafExpression : NamedExpressionBase, IBaseNode {
    
    protected LeafExpression(string a, IExpression c) : base(a, c) {
    }
    
    protected override IElement ComputeValue(IChildCollection a) {
      IElement f;
      f = this.ComputeFromRow(a);
      
      return f;
    }
    /// 
    ///  This implementation returns null since it has no kind by itself.
    /// 
    public override string GetKind() {
      string a=null;
      return a;
    }
    public override int GetArity() {
      // Leaf expressions report the largest int for both arity and priority.
      int a = int.MaxValue;
      return a;
    }
    public override int GetPriority() {
      int a = int.MaxValue;
      return a;
    }

      ///
      /// Returns this element since it can be evaluated.
      ///

    public override IExpression[] GetArguments() {
      IExpression[] a;
      IExpression[] c= new IExpression[] { this};
      a=c;
      return a;
    }
    /// 
    ///  Computes the value for the given rows.
    /// 
    protected abstract  IElement ComputeFromRow(IChildCollection p0);
  }

  /// 
  ///  Bookkeeps the group evaluations.
  /// 
  class ValueSequence : RecordList2<IElement>, IChildCollection {
    /// 
    ///  This generates unique ids for each instance used for debugging.
    /// 
    private static  int nextId=0;
    private  int count;
    /// 
    ///  The number of free positions.
    /// 
    private  int free=0;
    /// 
    ///  The unique id of this instance used for debugging.
    /// 
    private  int id=nextId++;
    public  ValueSequence(int a) {
      this.count=a;
      this.free=a;
    }
    protected  ValueSequence(IChildCollection a) {
      foreach (IElement c in a) AddItem(c);
    
      this.count=a.GetCount();
      this.free=a.GetFree();
    }
    /// 
    ///  Returns the count of columns in the group.
    /// 
    public  int GetCount() {
      int a;
      a=this.count;
      return a;
    }
    /// 
    ///  Returns the number of free positions.
    /// 
    public  int GetFree() {
      int a;
    
      a=this.free;
      return a;
    }
    /// 
    ///  Sets the number of free positions. 
    /// 
    public  void RemoveAt2(int a) {
      this.free=a;
    }
    /// 
    ///  Return a clone of this instance.
    /// 
    /// @returns The cloned implementation of IChildCollection.
    /// 
    protected virtual ValueSequence CreateCopy() {
      ValueSequence a=new ValueSequence(this);
      return a;
    }
    public  IChildCollection GetSlice() {
      IChildCollection a;
      a=this.CreateCopy();
      return a;
    }
    /// 
    ///  Appends the specified variable to the group.
    /// 
    /// 
    ///  @param a
    /// 
    ///  The variable.
    /// 
    public virtual void AddItem(IElement a) {
      // A nested collection is flattened, so its elements are added one by one instead of as a
      // single element.
      if (a is IChildCollection) {
        foreach (IElement c in (IChildCollection) a) Add(c);
      
      
      }
      else Add(a);
    }
    /// 
    ///  Inserts the given element at the start of this instance.
    /// 
    /// @param a The object to add.
    /// 
    public  void RemoveItem(IElement a) {
      // Despite the name, this inserts the element at position 0 and removes nothing.
      this.InsertAt(0, a);
    }
    public override int GetHashCode() {
      int a = 1;
      // The hash combines element hashes in order with multiplier 31, and null elements count as
      // 0, so two sequences with the same elements in a different order usually hash differently.
      foreach (Object c in this) a=31*a+(c==null?0:c.GetHashCode());
      return a;
    }
    ///
    /// Returns a*a mod modulus for values below the modulus.
    ///
    
    private  long Scramble(long a) {
      long c;
      
      // Values at or above the modulus are returned unchanged. Below it, the square is reflected
      // when the input is more than half the modulus, so the result stays below the modulus.
      if(a>=modulus) return a;
      c  =a*a%(modulus);
      return a<=(modulus)/2?c:modulus-c;
    }
    
    public  void AddRange(IChildCollection a) {
    
      foreach (IElement c in a) AddItem(c);
    
      // The count is increased by a value scrambled twice from the incoming collection's count
      // plus 1000000, not by the plain element count. The cast to int can overflow and wrap.
      this.count+=(int)this.Scramble(this.Scramble(a.GetCount())+1000000);
    }
    /// 
    ///  Returns the hash code of the contents.
    /// 
    public  Object GetValue() {
      Object a;
    
      a = this.GetHashCode();
      return a;
    }
    /// 
    ///  The prime modulus used for scrambling.
    /// 
    private  static  long modulus=4294967291L;
    /// 
    ///  Returns the unique id of this instance. 
    /// 
    public  int GetCapacity() {
      int a;
      a=this.id;
      return a;
    }
  }

  /// 
  ///  Objects of this class represents binary operators.
  /// 
  abstract class BinaryExpression2 : LeafExpression {
      private  IBaseNode left;
      private  IBaseNode right;
      protected  BinaryExpression2(string a, IExpression c) : base(a, c) {
      }
      internal  void SetLeft(IBaseNode a) {
        this.left=a;
        // Changing an operand clears the cached child list so that GetSubtree rebuilds it.
        this.children=null;
      }
      internal  void SetRight(IBaseNode a) {
        this.right=a;
        this.children=null;
      }
      internal  IBaseNode GetLeft() {
        IBaseNode a;
        a=this.left;
        return a;
      }
      internal  IBaseNode GetRight() {
        IBaseNode a;
        a=this.right;
        return a;
      }

      ///
      /// Replaces an operand with the given node.
      ///
    
    public override void Link(IBaseNode a, IBaseNode c) {
      // Both operands are checked, so a node used on both sides is replaced on both.
      if (this.left == a) SetLeft(c);
      if (this.right==a) SetRight(c);
    }
      ///
      /// See interface {CODE}IExpression{CODE}.
      ///
    
    public override bool IsLiteral() {
      bool a;
      a = (this.left==null || this.left.IsLiteral()) && (this.right==null || this.right.IsLiteral());
      return a;
    }
    
    public override void Prepare(ICompilationContext a) {
    
      if (this.left!=null) this.left.Prepare(a);
      if (this.right != null) this.right.Prepare(a);
    }
    /// 
    ///  Lazily computes the children of this instance.
    /// 
    public override RecordList2<IBaseNode> GetSubtree() {
      RecordList2<IBaseNode> a;
    
      if (this.children!=null) a=this.children; else {
    
        // With no operands the cache stays null and null is returned, so the list is rebuilt on
        // the next call.
        if (this.left!=null || this.right != null){ 
          this.children = new RecordList2<IBaseNode>();
          if (this.left!=null) this.children.Add(this.left);
          if (this.right != null) this.children.Add(this.right);
        }
      
        a = this.children;
      }
      return a;
    }
    
    protected override IElement ComputeFromRow(IChildCollection a) {
      
    
      // Evaluation requires both operands to be set.
      Assertions.q(this.left!=null&&this.right!=null);
      IElement c = ComputeBinary(this.left.Wrap(a), this.right.Wrap(a));
      return c;
    }
    
    public override IElement Unwrap(IChildCollection a) {
    
      Assertions.q(this.left!=null&&this.right!=null);
      IElement c = EvaluateBinary(this.left.Unwrap(a), this.right.Unwrap(a));
      return c;
    }
    protected abstract  IElement ComputeBinary(IElement p0, IElement p1);
    protected abstract  IElement EvaluateBinary(IElement p0, IElement p1);
    private  RecordList2<IBaseNode> children;
  }
  
  /// 
  ///  Objects of this class represent constant values.
  /// 
  class LiteralValue : ValueHolder2 {
    
    /// <summary>
    /// Literals ignore SetValue, and SetData is the only way to change the stored value.
    /// </summary>
    public override void SetValue(Object a) {
    }
    
    public  LiteralValue(Object a, string c) : this(a, c, -99, false) {
    }
    
    public  LiteralValue(Object a, string c, int f, bool g) : base(a, f, g) {
      this.text=c;
    }
    
    public virtual IElement CloneLiteral() {
      IElement a;
      a = new LiteralValue(this.GetValue(), this.text, this.GetDepth(), false);
      return a;
    }
    public override void SetData(Object a) {
      base.SetValue(a);
    }
    public override string ToString() {
      string a;
      // A literal without text prints the same as the null literal.
      a=this.text==null?NullLiteral.ToString():this.text;
      return a;
    }
    public static  LiteralValue One=new LiteralValue(1, "1"), NullLiteral=new LiteralValue(null, "<null>"), ZeroPrecision11=new LiteralValue(0, "0", 11, false), ZeroPrecision12=new LiteralValue(0L, "0", 12, false);
    
      ///
      /// The representation as a string.
      ///
    
    private  string text;
  }
  
  ///
  /// Instances of this class represent truth values. 
  ///
  class BooleanLiteral : LiteralValue {
  
    public static  BooleanLiteral LogicalAnd(IElement a, IElement c) {
      BooleanLiteral f;
      // Here True wins if either side is True, and False only if both are False; anything else is
      // Unknown.
      if (a.Equals(BooleanLiteral.True) || c.Equals(BooleanLiteral.True)) f=BooleanLiteral.True;
      else if (a.Equals(BooleanLiteral.False)&&c.Equals(BooleanLiteral.False)) f=BooleanLiteral.False;
      else f=BooleanLiteral.Unknown;
      return f;
    }
    
      ///
      /// Creates a copy of this truth value.
      ///
    
    public override IElement CloneLiteral() {
      object a;
      IElement c;
      a=this.GetValue();
      if (a==null) c = new BooleanLiteral();
      else c = new BooleanLiteral((bool) a);
      return c;
    }
    
    public static  BooleanLiteral LogicalOr(IElement a, IElement c) {
      BooleanLiteral f;
    
      // Here True only if both sides are True, and False if either side is False; anything else is
      // Unknown.
      if (a.Equals(BooleanLiteral.True) && c.Equals(BooleanLiteral.True)) f=BooleanLiteral.True;
      else if (a.Equals(BooleanLiteral.False)||c.Equals(BooleanLiteral.False)) f=BooleanLiteral.False;
      else f=BooleanLiteral.Unknown;
      return f;
    }
    
    private BooleanLiteral() : base(null, null) {
    }
    
    private BooleanLiteral(bool a) : base(a, a?"true":"false") {
    }
    public override string ToString() {
    
      object a = GetValue();
      string c= a == null ? LiteralValue.NullLiteral.ToString() : base.ToString();
      return c;
    }
    public static  BooleanLiteral True=new BooleanLiteral(true), False=new BooleanLiteral(false), Unknown=new BooleanLiteral();
    public override int GetHashCode() {
      object a;
      int c;
      a=this.GetValue();
      // The three truth values hash to fixed, distinct numbers: Unknown to -2147483647, True to
      // int.MaxValue and False to 0.
      c=a==null?-2147483647:((bool) a)?int.MaxValue:0;
      return c;
    }
  }
  class NotReadyException : System.Exception {
    public  NotReadyException() {
    }
  }
  
  ///
  /// Instances of this class can be used to prevent an
  /// "infinite" loop between two parties. 
  ///
  class ReadyFlag {
      ///
      /// Default constructor. 
      ///
    
    public  ReadyFlag() {}
      ///
      /// Sets the block to true indicating that the subsequent notification should 
      /// only happen once.
      ///
    
    public  void MarkReady() {
    
      this.blocked=true;
    }
      ///
      /// Checks whether the chain is blocked and throws a NotReadyException if so.
      ///
    
    public  void EnsureReady() {
      
      // Once marked ready, every call throws until MarkNotReady clears the flag, which stops
      // repeated notification between two parties.
      if (this.blocked) throw new NotReadyException();
    }
      ///
      /// Unblocks this instance by setting the internal block flag to false.
      ///
    
    public  void MarkNotReady() {
    
      this.blocked = false;
    }
    /// 
    ///  States whether the chain is blocked.
    /// 
    private  bool blocked=false;
  }
}

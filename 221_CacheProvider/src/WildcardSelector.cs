/*
 * A selector fixed to the text "*" that never carries a value: HasValue is false and ResolveValue
 * hands back the shared null TypedValue.
 */
using System;

using CacheProvider;

namespace CacheProvider
{
  internal sealed class WildcardSelector : Selector, ISelectorMatch {
      public WildcardSelector() : 
              base("*") {
      }

      public WildcardSelector(Scope scope) : 
              base(scope, "*") {
      }

      /// <summary>
      /// Matches only the exact text "*"; StringUtil.pb is checked first, and when it is true the
      /// result is false without calling Equals.
      /// </summary>
      public override bool Equals(string text){
          bool result;
          bool empty = StringUtil.pb(text);
          if (!empty) {
              result = text.Equals("*");
          }
          else {
              result = false;
          }
          return result;
      }

      public override bool HasValue(){
          bool result = false;
          return result;
      }


      public override TypedValue ResolveValue(){
          TypedValue result = TypedValue.GetNullValue();
          return result;
      }


      public override object Clone() {
          WildcardSelector copy = new WildcardSelector(bqp);
          copy.CopyFrom(this);
          object result = copy;
          return result;
      }
  }

}

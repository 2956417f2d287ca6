/*
 * Holds helpers shared by command classes: a nested flag that switches CreateChildRequest and
 * HasData between two behaviours, and two static methods that copy a lookup table under
 * lower-cased keys. The flag starts false and is only changed through SetNested, so callers set it
 * before using the other instance methods.
 */
using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Runtime.CompilerServices;

using System.Security.Principal;
using System.Threading;

namespace App.Records {
internal class CommandHelperBase {
	private bool nested = false;
	public CommandHelperBase() {
	 
	}
	protected internal void SetNested(bool value) {
		nested = value;
	}
	protected internal bool IsNested() {
		bool result = nested;
		return result;
	}
	/// <summary>
	/// Builds a new table and leaves the input unchanged; keys that differ only in case end up on
	/// the same lowered key.
	/// </summary>
	protected internal static LookupTable<String, InfoBuilder> LowerKeys(LookupTable<String, InfoBuilder> table) {
	  LookupTable < string, InfoBuilder > lowered = new LookupTable < String, InfoBuilder > ();
    KeyEnumerator keys = table.x();
		while (keys.hs()) {
  		string key = (string) (keys.hi());
      lowered.f(key.ToLower(), table.f(key));
		} 
		return lowered;
	}
	protected internal static LookupTable<String, ValueSet<string>> LowerKeys2(LookupTable<String, ValueSet<string>> table) {
    LookupTable < string, ValueSet<string> > lowered = new LookupTable < String, ValueSet<string> > ();
    KeyEnumerator keys = table.x();
		while (keys.hs()) {
  		string key = (string) (keys.hi());
      lowered.f(key.ToLower(), table.f(key));
		} 
		return lowered;
	}
	/// <summary>
	/// The incoming record is read only when nested, to take its parameters; it is then replaced by
	/// a new record from context.KQ(), so the caller's record is never the one returned.
	/// </summary>
	protected internal IRecord CreateChildRequest(ExecutionContext context, IRecord record) {
    RequestParameters parameters = null;
		bool check = !nested;
		if(!check){
		  parameters = (RequestParameters) (record.hl());    
		}
		record = context.KQ();
		check = !nested;
		if(!check){
		    record.hZ(true);
		    record.en(parameters);
		}
    
	  return record;
	}
	/// <summary>
	/// When nested, a row count above zero from hc() counts as data; otherwise a non-empty hw()
	/// array does. A count or length of zero gives false.
	/// </summary>
	protected internal bool HasData(IRecord record) {
    bool result = false;
    bool check = !nested;
    if(!check){
      RowCollection rows = (RowCollection)record.hc();
      check = rows.H() <= 0;
      if(!check){
        result = true;
      }
    }else{
      check = record.hw().Length <= 0;
      if(!check){
        result = true;
      }
    }
    return result;
	}
}

}  // END NAMESPACE

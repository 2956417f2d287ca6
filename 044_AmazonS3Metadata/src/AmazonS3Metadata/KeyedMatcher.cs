/*
 * Groups matched values by key. The match state's AddMatchedValue splits each match into a key and
 * a value, then files the value under that key in a table held on the result row. AppendEndMarker
 * attaches a fresh table to the result when the element index has reached the end of the input.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace AmazonS3Metadata {
  internal sealed class KeyedMatcher : MatchNode {
    public KeyedMatcher(InputSource p, MatchOptions n) : base(p, n){

    }
    protected override MatchNode.MatchState CreateState(TokenStream input, ParseContext dataset) {
    MatchNode.MatchState ret =  new KeyedMatcher.KeyedMatchState(input.ReadColumn(-1, 1), dataset);
    return ret;
    }
    private sealed class KeyedMatchState : MatchNode.MatchState {
    public KeyedMatchState(SourceColumn i, ParseContext d)
            : base(i, d) {
    }
    public override ResultSet AppendEndMarker(ItemSequence input, int element, bool syntheticContext) {
    ResultSet ret =  base.AppendEndMarker(input, element, syntheticContext);
    ValueTable row1;
    ResultSet ret1;
    // When element is at or past the end of input (for example Count 3 and element 3), a new
    // ValueTable is set on the result.
    bool bool1 = input.Count > element;
    if(! bool1)
    {
      row1 = new ValueTable(InitializeGroupingSplit());
      ret.InitializeModifiableGroupingSplitOptions(row1);
    }
     ret1 = ret;
    return ret1;
    }
    public override ParseValue AddMatchedValue(ResultSet row, ParseValue current) {
    // The cast throws InvalidCastException unless current is an ArgumentList; child 0 yields the
    // key and child 1 the value.
    ArgumentList x1C =  (ArgumentList)current;
    ParseValue object1 =  x1C.GetChild(0);
    ParseValue object11 =  x1C.GetChild(1);
    MatchKey tagId = KeyHelper.GetGroup(object1);
    ValueTable row1 = (ValueTable)row.InitializeModifyableGroupingSplitOptions();
    ValueSet bool1;
    ParseValue row11;
    ParseValue ret;
    // The first value for a key creates and stores its KeyedValueSet; a repeated key reuses the
    // stored set, so equal keys share one set.
    bool bool11 = row1.ContainsKey(tagId);
    if(! bool11)
    {
      bool1 = new KeyedValueSet(0, true, tagId);

      row1.Add(tagId, bool1);
    }
    else
    {
      bool1 = row1.Get(tagId);
    }
    bool1.InitializeHead(object11);
    // The same row object is returned after the update.
    row11 = row;
    ret = row11;
    return ret;
    }

    }
  }

}

using System;
using System.Collections.Generic;
using System.Web;
using System.Transactions;
using System.Security;
using System.IO.Pipes;
using System.Linq;

namespace JiraConnector {
/// <summary>
/// Collects filter fields and the fields that depend on them, then reports every allowed
/// combination as an error message.
/// </summary>
internal class CombinationBuilder {
    private readonly BatchList<string> fields = new BatchList<string>();
    private readonly RouteMap<string, BatchList<string>> dependents = new RouteMap<string, BatchList<string>>();

    public void AddGroup(string field, params string[] dependentFields){
      //  Add this field.
      if (!Contains(field))
        fields.Add(field);
      //  Add the dependent lists.
      if (dependentFields != null && dependentFields.Length > 0){
        BatchList<string> list = new BatchList<string>();
        ConnectionStringParser.AddRange<string>(list, dependentFields);
        // Dependents are keyed by the normalized field name, so lookups must normalize the same
        // way.
        dependents.Put(ConnectionStringParser.NormalizeKey(field), list);
      }
    }
    
    public void Remove(string field) {
      // The index still advances after RemoveAt, so the entry that slides into slot j is not
      // checked.
      for (int j = 0; j < fields.Size(); ++j) {
        if (ConnectionStringParser.EqualsIgnoreCase(field, fields.ItemAt(j)))
          fields.RemoveAt(j);
      }
      
      //  Look this up in the dependent list.
      RemoveDependents(field);
    }
    
    private void RemoveDependents(string field) {
      field = ConnectionStringParser.NormalizeKey(field);
      if (dependents.ContainsKey(field)){
        BatchList<string> list = dependents.Get(field);
        
        // The entry is deleted before the dependents are walked, so a cycle between fields does
        // not recurse forever.
        dependents.Delete(field);
        
        foreach (string dependent in list){
          Remove(dependent);
        }
      }
    }

    private BatchList<string> GetDependents(string field) {
      BatchList<string> list = dependents.Get(ConnectionStringParser.NormalizeKey(field));
      return list;
    }

    private bool Contains(string field) {
      foreach (string existing in fields){
        if (ConnectionStringParser.EqualsIgnoreCase(field, existing)){
          return true;
        }
      }
      
      return false;
    }

    //  Goes through each possibility for *any* DependantFields column and adds a static list for each possibility.
    //  Example:
    //  Id IN (Id1, Id2) or Id IN (Id2, Id5)
    //  Id IN (Id1) or Id IN (Id2) or Id IN (Id3)
    //  Id IN (Id1, Id2) or Id IN (Id3) or Id IN (Id4)
    public void BuildCombinations() {
      //  Get all the items specified (remove duplicates).
      if (fields.Size() > 0) {
        BatchList<string> items = new BatchList<string>();
        items.AddAll(fields);
        
        BatchList<string> seen = new BatchList<string>();
        
        //  Remove each possibility that is in the return by example the return can have "Id1" but it can also have "Id1, Id2" and we don't need the second as it is already
        //  Providing the first.
        foreach (string field in items){
          // A field already removed as another field's dependent does not get its own dependents
          // removed.
          if (!seen.Contains(field)){
            BatchList<string> deps = GetDependents(field);
            if (deps == null){
              continue;
            }
            
            foreach (string dependent in deps){
              fields.Remove(dependent);
              seen.Add(dependent);
            }
          }
        }
        
        // The total is the product over fields of (1 + number of dependents). For example, A with
        // 2 dependents and B with none gives 3 × 1 = 3 combinations.
        int total = 1;
        foreach (string field in fields) {
          int choices = 1;
          BatchList<string> deps = GetDependents(field);
          if (deps != null) {
            choices += deps.Size();
          }
          total *= choices;
        }
        
        //  Get list of possible varations of the combinations.
        BatchList<string> combinations = new BatchList<string>(total);
        for (int j = 0; j < total; j++) {
          combinations.Add("");
        }
        
        int product = 1;
        foreach (string field in fields){
          BatchList<string> deps = GetDependents(field);
          int groupSize = 1;
          if (deps != null) {
            groupSize += deps.Size();
          }
          product *= groupSize;
          // The run length shrinks as product grows, so the first field changes slowest and the
          // last changes fastest, like digits of a counter.
          int run = total / product;
          int index = -1;
          for (int j = 0; j < total; j++) {
            string current = combinations.ItemAt(j);
            
            if (current.Length > 0) {
              current += ", ";
            }
            
            // Index -1 stands for the field itself; 0 and up pick its dependents in order.
            string value = index == -1 ? field : deps.ItemAt(index);
            current += ConnectionStringParser.Quote(value);
            
            combinations.SetAt(j, current);
            
            run--;
            
            if (run == 0) {
              //  Went through entire list, reset
              run = total / product;
              
              //  For each field, next index
              if (deps != null) {
                // After the last dependent, the index wraps back to -1, which is the field itself.
                index = (index + 1) == deps.Size() ? -1 : (index + 1);
              }
            }
          }
        }
        
        for (int j = 0; j < combinations.Size(); ++j){
          combinations.SetAt(j, "[" + combinations.ItemAt(j) + "]");
        }
        
        string message = ConnectionStringParser.Join(", or ", combinations);
        
        // This always throws when any field is present, so the method never returns normally in
        // that case; with no fields it returns silently.
        throw JiraErrors.CreateError(393219, "At least {0} must be specified in this SQL statement.", new object[] { message });
      }
    }
  }
}

/*
 * Carries one filter condition or assigned value: name, value string, comparison operator and
 * column definition, plus an optional ClientInfo and a note. The operator has a setter but no
 * getter, and no member of the class assigns note, so GetNote returns null.
 */
using evdefen.core;
using cloudmodel;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal class FilterValue
   {
      private ColumnInfo definition;
      private string name;
      private string value;
      private string note;
      private ClientInfo extra;
      /// <summary>
      /// Keeps the enum's default value when the parameterless constructor is used and SetOperator
      /// is never called.
      /// </summary>
      private ComparisonOperator comparisonOperator = default(ComparisonOperator);
      
      public FilterValue()
      {
      }
      
      /// <summary>
      /// Arguments are name, value, operator and definition, in that order, whatever order the
      /// assignments below use.
      /// </summary>
      public FilterValue(string a, string b, ComparisonOperator g, ColumnInfo j)
      {
         name = a;
         comparisonOperator = g;
         value = b;
         definition = j;
      }
      
      public ColumnInfo GetDefinition()
      {
         ColumnInfo a = definition;
         return a;
      }
      
      public void SetDefinition(ColumnInfo a)
      {
         definition = a;
      }
      
      public string GetName()
      {
         string a = name;
         return a;
      }
      
      public void SetName(string a)
      {
         name = a;
      }
      
      public void SetOperator(ComparisonOperator a)
      {
         comparisonOperator = a;
      }
      
      public string GetValue()
      {
         string a = value;
         return a;
      }
      
      public void SetValue(string a)
      {
         value = a;
      }
      
      public string GetNote()
      {
         string a = this.note;
         return a;
      }
      
      public ClientInfo GetExtra()
      {
         ClientInfo a = extra;
         return a;
      }
      
      public void SetExtra(ClientInfo a)
      {
         extra = a;
      }
   }
}

/*
 * Holds one column mapping: source and target names that can only be read, a display name and a
 * category that can also be replaced, and an options section. No member of the class assigns
 * sourceName, targetName or options, so their getters return the default null.
 */
using evdefen.core;
using evdefen.osrt;
using cloudmodel;
namespace DataProviderSettings
{
   internal class ColumnMapping
   {
      private string sourceName;
      private string targetName;
      private string displayName;
      private string category;
      private ConfigSection options;
      
      public string GetSourceName()
      {
         string a = this.sourceName;
         return a;
      }
      
      public string GetTargetName()
      {
         string a = targetName;
         return a;
      }
      
      public string GetDisplayName()
      {
         string a = displayName;
         return a;
      }
      
      public void SetDisplayName(string a)
      {
         displayName = a;
      }
      
      public string GetCategory()
      {
         string a = category;
         return a;
      }
      
      public void SetCategory(string a)
      {
         category = a;
      }
      
      public ConfigSection GetOptions()
      {
         ConfigSection a = options;
         return a;
      }
   }
}

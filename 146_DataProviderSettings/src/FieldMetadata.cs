/*
 * Describes one field with public flags and strings that carry defaults, plus a private options
 * section, and also serves as an IComparer for ordering field entries. The constructor fills only
 * key, category, title and description. Of the other fields, only title, description and category
 * have setters, so the rest keep their defaults unless the public fields are written directly.
 * AddOption recreates the options section if it is null and then stores the pair. Compare puts
 * pinned entries before unpinned ones and otherwise leaves the order to ch.mm on the lower-cased
 * keys.
 */
using System;
using System.Collections;
using evdefen.core;
using cloudmodel;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal class FieldMetadata
   : IComparer
   {
      public bool Pinned = false;
      public bool Mandatory = false;
      public bool Searchable = false;
      public bool Editable = false;
      public bool IsDefaultSet = false;
      public string Title = "";
      public string Description = "";
      public string Category = "";
      public string Key = "";
      public string ValueType = "string";
      public string Format = "";
      public bool Indexed = false;
      public string Group = "";
      public string Unit = "";
      public string Alias = "";
      public string Source = "";
      public string Hint = "";
      /// <summary>
      /// Order starts at -1 and no member of the class changes it, so GetOrder returns -1 unless
      /// the public field is written.
      /// </summary>
      public int Order = -1;
      private ConfigSection options = new ConfigSection();
      
      /// <summary>
      /// The parameter order differs from the assignment order: a becomes Key, e becomes Category,
      /// g becomes Title and l becomes Description.
      /// </summary>
      public FieldMetadata(string a, string e, string g, string l)
      {
         Key = a;
         Description = l;
         Title = g;
         Category = e;
      }
      
      public string GetSource()
      {
         string a = Source;
         return a;
      }
      
      public bool IsPinned()
      {
         bool a = this.Pinned;
         return a;
      }
      
      public bool IsMandatory()
      {
         bool a = Mandatory;
         return a;
      }
      
      public bool IsSearchable()
      {
         bool a = this.Searchable;
         return a;
      }
      
      public string GetHint()
      {
         string a = Hint;
         return a;
      }
      
      public bool IsEditable()
      {
         bool a = Editable;
         return a;
      }
      
      public string GetKey()
      {
         string a = Key;
         return a;
      }
      
      public string GetTitle()
      {
         string a = Title;
         return a;
      }
      
      public void SetTitle(string a)
      {
         Title = a;
      }
      
      public string GetDescription()
      {
         string a = Description;
         return a;
      }
      
      public void SetDescription(string a)
      {
         Description = a;
      }
      
      public string GetCategory()
      {
         string a = Category;
         return a;
      }
      
      public void SetCategory(string a)
      {
         Category = a;
      }
      
      public string GetValueType()
      {
         string a = ValueType;
         return a;
      }
      
      public string GetFormat()
      {
         string a = Format;
         return a;
      }
      
      public bool IsIndexed()
      {
         bool a = Indexed;
         return a;
      }
      
      public string GetGroup()
      {
         string a = Group;
         return a;
      }
      
      public string GetUnit()
      {
         string a = Unit;
         return a;
      }
      
      public string GetAlias()
      {
         string a = Alias;
         return a;
      }
      
      public int GetOrder()
      {
         int a = Order;
         return a;
      }
      
      public bool IsDefault()
      {
         bool a = IsDefaultSet;
         return a;
      }
      
      public ConfigSection GetOptions()
      {
         ConfigSection a = options;
         return a;
      }
      
      public void AddOption(string a, string e)
      {
         // options starts as a new section, but this null check still rebuilds it if the field is
         // null before the pair is passed to d.
         bool g = !(options == null);
         if (!g)
         {
            options = new ConfigSection();
         }
         options.d(a, e);
      }
      
      public int Compare(object a, object e)
      {
         FieldMetadata g, l;
         string m, o;
         int s;
         // Any null or non-FieldMetadata argument gives 0, so such items compare as equal to
         // everything.
         bool w = a == null || e == null || !(a is FieldMetadata) || !(e is FieldMetadata);
         if (!w)
         {
            g = (FieldMetadata) a;
            l = (FieldMetadata) e;
            // Example: when g is pinned and l is not, the result is -1 and g sorts first; the
            // reverse case at the next check gives 1.
            w = !g.Pinned || l.Pinned;
            if (!w)
            {
               s = -1;
            }
            else
            {
               w = g.Pinned || !l.Pinned;
               if (!w)
               {
                  s = 1;
               }
               else
               {
                  // When both entries or neither are pinned, the keys are lower-cased, so "Name"
                  // and "name" reach ch.mm as the same string.
                  m = g.GetKey().ToLower();
                  o = l.GetKey().ToLower();
                  s = ch.mm(m, o);
               }
            }
         }
         else
         {
            s = 0;
         }
         return s;
      }
   }
}

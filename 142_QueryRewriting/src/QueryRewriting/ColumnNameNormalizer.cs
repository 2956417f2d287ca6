/*
 * Rewrites column names in a parsed query to shortened names, optionally with vowels removed and
 * capped in length. VisitItem resolves each column reference to its table and builds a key from
 * the qualified table name and the column name. The columnNames cache maps that key to the new
 * name, so repeated references to one column get the same result. NormalizeName makes a name only
 * once per key. When a shortened name collides with one already given to another column of the
 * same table, a numeric suffix is put on it. Subquery items are handed to RewriteQuery.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Reflection.Emit;
using System.IO;
using System.Web;
using System.Xml.Serialization;
using System.Transactions;
using EvdeFen.Sql;
namespace QueryRewriting
{
  class ColumnNameNormalizer : QueryVisitor
  {
    private bool removeVowels;
    private int maxLength;
    /// <summary>
    /// Maps a normalized "table[column]" key to its new name. HasConflict scans these entries, so a
    /// name counts as taken only once it has been stored here.
    /// </summary>
    private ContextVariableDictionary<string,string> columnNames;
    public ColumnNameNormalizer()
    {
      columnNames=new ContextVariableDictionary<string,string>();
    }
    public void SetMaxLength(int length)
    {
      maxLength=length;
    }
    public void SetRemoveVowels(bool remove)
    {
      removeVowels=remove;
    }
    protected override IItem VisitItem(IItem item)
    {
      ColumnSpec2 table;
      ColumnSpec2 resolvedTable;
      string columnName;
      string key;
      string newName;
      ColumnRef column;
      LiveTableTarget target;
      bool rewritten;
      IItem result;
      if((item is ColumnRef))
      {
        table=item.GetTable();
        resolvedTable=QueryContext.ResolveTable((table==null)?(null):(table.GetName()));
        columnName=item.GetColumnName();
        // The key joins the resolved qualified table name and the column, so equal column names in
        // different tables get separate entries.
        key=ImportHelpers.Normalize(resolvedTable.GetQualifiedName()+"["+columnName+"]");
        if(columnNames.ContainsKey(key))
        {
          newName=columnNames.Get(key);
        }
        else
        {
          newName=NormalizeName(columnNames,resolvedTable,columnName,maxLength,removeVowels);
          columnNames.Put(key,newName);
        }
        // Only a column that appears in the select list keeps its alias. Other references are
        // rebuilt without one.
        if(QueryContext.GetSelectedItems().IndexOf(item)>-1)
        {
          column=new ColumnRef(item.GetTable(),newName,item.GetAlias(),item.GetContext());
        }
        else
        {
          column=new ColumnRef(item.GetTable(),newName,item.GetContext());
        }
        result=column;
      }
      else if((item is AliasedQueryItem))
      {
        // A subquery is rewritten through its own parser. The item is rebuilt only when
        // RewriteQuery reports a change.
        target=(LiveTableTarget)((QueryExpression)item.GetExpression()).GetQuery().GetTable();
        rewritten=RewriteQuery(new SqlParser(target));
        if(rewritten)
        {
          result=new AliasedQueryItem(item.GetAlias(),new QueryExpression(target));
        }
        else
        {
          result=item;
        }
      }
      else
      {
        result=base.VisitItem(item);
      }
      return result;
    }public static string NormalizeName(ContextVariableDictionary<string,string> names,ColumnSpec2 table,string name,int length,bool stripVowels)
    {
      string normalized=name;
      if(stripVowels)
      {
        string[] vowels=Vowels;
        int index=0;
        string vowel;
        while(index<vowels.Length)
        {
          vowel=vowels[index];
          normalized=normalized.Replace(vowel,"");
          index++;
        }
      }
      string result;
      // A length of -1 skips both truncation and the conflict check. The field's default of 0
      // becomes -1 after the decrement, so names are not cut but collisions are still resolved.
      if(length!=-1)
      {
        // One is taken off the limit before truncating, so a maxLength of 5 keeps at most 4
        // characters.
        length--;
        if(((length>0)&&(normalized.Length>length)))
        {
          normalized=StringHelper.Substring(normalized,0,length);
        }
        if(HasConflict(names,table,normalized))
        {
          normalized=ResolveConflict(names,table,normalized,length);
          if(normalized==null)
          {
            throw MessageFormatter.Create("ColumnNameNormalizer","Cannot resolve the conflicted column [{0}]",name);
          }
        }
      }
      result=normalized;
      return result;
    }private static bool HasConflict(ContextVariableDictionary<string,string> names,ColumnSpec2 table,string name)
    {
      string prefix;
      KeyEnumerator keys;
      string key;
      bool sameName;
      string keyPrefix;
      if(names!=null)
      {
        // The trailing "[" makes the prefix match only keys for exactly this table, not keys for a
        // table whose name only starts the same way.
        prefix=ImportHelpers.Normalize(table.GetQualifiedName()+"[");
        keys=names.GetKeys();
        while(keys.MoveNext())
        {
          key=((string)(keys.Current()));
          sameName=ImportHelpers.AreEqual(name,names.Get(key));
          // The length test keeps the substring inside the key before its prefix is compared.
          if((sameName&&(key.Length>prefix.Length)))
          {
            keyPrefix=StringHelper.Substring(key,0,prefix.Length);
            if(ImportHelpers.AreEqual(prefix,keyPrefix))
            {
              return true;
            }
          }
        }
      }
      return false;
    }
    private static string ResolveConflict(ContextVariableDictionary<string,string> names,ColumnSpec2 table,string name,int length)
    {
      string stem;
      int room;
      int suffix;
      string result;
      if((ImportHelpers.IsNullOrEmpty(name)))
      {
        result=null;
      }
      else
      {
        // With a limit of 3, a clash on "cou" tries "co0" through "co9". The stem then shrinks to
        // "c", which leaves room for "c00" and beyond.
        stem=StringHelper.Substring(name,0,name.Length-1);
        // When no positive limit applies, the suffix may grow without bound.
        room=length>0?length-stem.Length:int.MaxValue;
        suffix=0;
        while(true)
        {
          // When the counter has more digits than fit after the stem, another character is dropped
          // and the search starts over. Once the stem is empty the result is null, and
          // NormalizeName throws.
          if(string.Concat(suffix).Length>room)
          {
            result=ResolveConflict(names,table,stem,length);
            break;
          }
          if(!HasConflict(names,table,string.Concat(stem,suffix)))
          {
            result=string.Concat(stem,suffix);
            break;
          }
          suffix++;
        }
      }
      return result;
    }private static string[] Vowels={"a","e","i","o","u","y","A","E","I","O","U","Y"};
  }
}

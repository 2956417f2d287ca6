/*
 * Walks a query tree as a visitor and appends table names, filtered and rewritten by an
 * IRowComparer, to a caller-supplied list. VisitQuery treats a name as a source query, a parent,
 * or a plain table with options and an ordering chain, then follows its condition and hint. Nested
 * statements there are gathered by fresh collectors and appended afterwards. VisitExpression walks
 * subqueries with this same collector, and VisitReference rewrites collected entries whose name
 * matches an index.
 */
using System;
using System.Collections.Generic;

namespace DataProvider { 
  // Summary:
  //     collector of table references in expression
  /// <exclude/>
  internal sealed class TableCollector : IVisitor
  {
    // Fields:
    private readonly ItemList2<QualifiedName> tables;

    /// <summary>
    /// Decides per CollectKind whether a name is added (IsTrimmable) and whether its nested query
    /// is walked (IsPreserved), and produces the form that is added.
    /// </summary>
    private readonly IRowComparer comparer;
    
    // Constructors:
    public TableCollector(ItemList2<QualifiedName> tables, IRowComparer comparer)
    {
      this.tables = tables;
      this.comparer = comparer;
    }
    
    public void VisitQuery(QualifiedName query)
    {
      // The three branches exclude each other: a name with a source is never also handled as a
      // parent or plain table.
      if (query.HasSource())
      {
        if (comparer.IsTrimmable(query, CollectKind.Source))
        {
          tables.Add(comparer.TransformForKind(query, CollectKind.Source));
        }
        
        if (comparer.IsPreserved(query, CollectKind.Source))
        {
          SelectStatement source = query.GetSource();
          // Collecting into a separate list means a nested failure adds none of its partial
          // entries to the outer list.
          ItemList2<QualifiedName> nestedTables = new ItemList2<QualifiedName>();
          TableCollector nestedCollector = new TableCollector(nestedTables, comparer);
          try
          {
            source.Accept(nestedCollector);
          }
          catch(Exception ex)
          {
            throw new DetailedException("TableCollector", StringUtil.xB(ex));
          }
          
          tables.AddRange(nestedTables);
        }
      }
      else if (query.HasParent())
      {
        if (comparer.IsTrimmable(query, CollectKind.Parent))
        {
          tables.Add(comparer.TransformForKind(query, CollectKind.Parent));
        }
        
        if (comparer.IsPreserved(query, CollectKind.Parent))
        {
          QualifiedName parent = query.GetParent();
          ItemList2<QualifiedName> parentTables = new ItemList2<QualifiedName>();
          TableCollector parentCollector = new TableCollector(parentTables, comparer);
          try
          {
            parent.Accept(parentCollector);
          }
          catch(Exception ex)
          {
            throw new DetailedException("TableCollector", StringUtil.xB(ex));
          }
          
          tables.AddRange(parentTables);
        }
      }
      else
      {
        // The two tests split on HasOptions, so a plain table yields at most one entry, of kind
        // Table or Options.
        if(!query.HasOptions() && comparer.IsTrimmable(query,CollectKind.Table))
        {
          tables.Add(comparer.TransformForKind(query, CollectKind.Table));
        }
        
        if(query.HasOptions() && comparer.IsTrimmable(query,CollectKind.Options))
        {
          tables.Add(comparer.TransformForKind(query,CollectKind.Options));
        }
        
        CsvDialect ordering=query.GetOrdering();
        // The ordering is a chain: n() gives each item and g() the next link, ending at null.
        while(ordering!=null)
        {
          QualifiedName item=ordering.n();
          if(comparer.IsTrimmable(item,CollectKind.Table))
          {
            tables.Add(comparer.TransformForKind(item,CollectKind.Table));
          }
          
          ordering=ordering.g();
        }
      }
      
      // Runs after every branch; the condition's query is visited recursively into the same list.
      if(query.HasCondition())
      {
        Projection condition=query.GetCondition();
        
        QualifiedName conditionQuery=condition.g();
        
        VisitQuery(conditionQuery);
      }
      
      QueryDescriptor hint=query.GetHint();
      if(hint!=null && !StringUtil.vO(hint.GetName()))
      {
        QualifiedName hinted=QualifiedName.FromName(hint.GetName());
        if(comparer.IsTrimmable(hinted,CollectKind.Hint))
        {
          tables.Add(comparer.TransformForKind(hinted,CollectKind.Hint));
        }
      }
    }
    
    public void VisitNode(ColumnSchemaRow node)
    {
    }
    
    public void VisitItem(SqlNode item)
    {
    }
    
    public void VisitExpression(Predicate expression)
    {
      // Subqueries here are walked by this collector itself, so their tables go straight into the
      // shared list; IsPreserved with Source kind can stop the descent.
      if(expression is ValuePredicate)
      {
        SelectStatement statement=((ValuePredicate)expression).GetValue();
        if(!comparer.IsPreserved(QualifiedName.BeginNestedQuery(statement).tV(),CollectKind.Source))
        {
          return;
        }
        try
        {
          statement.Accept(this);
        }
        catch(Exception ex)
        {
          throw new DetailedException("TableCollector", StringUtil.xB(ex));
        }
      }
      else if(expression is IJoinNode)
      {
        SelectStatement statement=((IJoinNode)expression).tu();
        if(!comparer.IsPreserved(QualifiedName.BeginNestedQuery(statement).tV(),CollectKind.Source))
        {
          return;
        }
        try
        {
          statement.Accept(this);
        }
        catch(Exception ex)
        {
          throw new DetailedException("TableCollector", StringUtil.xB(ex));
        }
      }
    }
    
    public void VisitReference(IndexDefinition index)
    {
      string name=index.GetName();
      int count=tables.GetCount();
      // Runs backwards because matches are removed and re-appended: with 3 entries and a match at
      // 1, the list becomes old 0, old 2, new entry, and the loop moves to index 0, never
      // revisiting the new entry.
      for(int i=count-1;i>=0;i--)
      {
        QualifiedName table=tables.GetAt(i);
        if(StringUtil.tA(table.GetName(),name))
        {
          tables.RemoveAt(i);
          // The replacement keeps the table's name and alias and adds the index's data type.
          tables.Add(QualifiedName.Begin(table.GetName()).H(index.GetDataType()).U(table.GetAlias()).U());
        }
      }
    }
  }
}

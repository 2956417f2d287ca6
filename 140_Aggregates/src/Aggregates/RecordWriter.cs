/*
 * Turns an INSERT, DELETE or UPDATE query into one XML record and hands it to a
 * PolicyRecordHandler, together with the object name and a method name. The method name is formed
 * as Create, Delete or Update followed by the object name. Each operation requires the matching
 * OTHER:SUPPORTS flag on the table, which defaults to false. For DELETE and UPDATE,
 * CollectKeyCriteria adds the equality conditions from the criteria to keyCriteria. FillKeyValues
 * then writes each value at its column's path, and Execute wraps the result in an element named by
 * the table's object path.
 */
using System;
using AnotherCode;
using EvdeFen.ODBC;
using Aggregates;
namespace Aggregates
{
  //--------------------------------------------------------------------------------------------------------
  // class RecordWriter
  //--------------------------------------------------------------------------------------------------------
  internal class RecordWriter : ServiceRequestBase, IRequestHandler
  {
    //----------------------------------------------------------------------------
    //
    // Instance fields
    //
    //----------------------------------------------------------------------------
    private string gpObject;
    //----------------------------------------------------------------------------
    // Handler
    public void Execute(RequestContext2 context)
    {
      Initialize(context);
      QueryOperatorType operation=Query.H();
      gpObject=Query.P().I();
      string method="";
      Npx table=ServiceUtil.y(context, gpObject, true);
      gpObject=table.F();
      // Starts from the query's nf() collection; delete and update add their key comparisons to
      // the same collection.
      CriteriaCollection<CriteriaItem> keyCriteria=Query.P().nf();
      CriteriaSource criteria=Query.P().nq();
      ColumnList columns=ServiceUtil.k(context, table.F());
      yH recordBuilder=new yH();
      recordBuilder.G(false);
      XmlStringBuilder xml=new XmlStringBuilder();
      string objectPath="";
      {
        if( operation == QueryOperatorType.Insert )
        {
          {
            if( !StringUtil.Cl(table.Xp("OTHER:SUPPORTSINSERT"), false) )
            {
              throw (new ServiceException("500", "Table does not support INSERT operations."));
            }
            // For example, gpObject "Customer" gives method "CreateCustomer". Delete and update
            // follow the same pattern.
            method="Create" + gpObject;
            objectPath=table.Xp("OTHER:CREATEOBJECTPATH");
          }
        }
        else if( operation == QueryOperatorType.Delete )
        {
          {
            if( !StringUtil.Cl(table.Xp("OTHER:SUPPORTSDELETE"), false) )
            {
              throw (new ServiceException("500", "Table does not support DELETE operations."));
            }
            this.CollectKeyCriteria(criteria, keyCriteria);
            objectPath=table.Xp("OTHER:DELETEOBJECTPATH");
            method="Delete" + gpObject;
          }
        }
        else if( operation == QueryOperatorType.Update )
        {
          {
            if( !StringUtil.Cl(table.Xp("OTHER:SUPPORTSUPDATE"), false) )
            {
              throw (new ServiceException("500", "Table does not support UPDATE operations."));
            }
            this.CollectKeyCriteria(criteria, keyCriteria);
            objectPath=table.Xp("OTHER:UPDATEOBJECTPATH");
            method="Update" + gpObject;
          }
        }
      }
      // Runs for all three operations; any other operation reaches it with an empty method and
      // object path.
      FillKeyValues(recordBuilder, keyCriteria, columns, context, operation);
      // The record text takes the form <objectPath>, a line break, the built fields, a line break,
      // then </objectPath>.
      xml.dv("<").dv(objectPath).dv(">").dv("\r\n");
      xml.dv(recordBuilder.ToString()).dv("\r\n");
      xml.dv("</").dv(objectPath).dv(">");
      RequestData.qw("record", xml.ToString());
      RequestData.qw("gpobject", gpObject);
      RequestData.qw("method", method);
      context.ql(new PolicyRecordHandler(), RequestData);
    }
    //----------------------------------------------------------------------------
    // Utility methods
    //----------------------------------------------------------------------------
    internal static void FillKeyValues(yH recordBuilder, CriteriaCollection<CriteriaItem> criteria, ColumnList columns, RequestContext2 context, QueryOperatorType operation)
    {
      {
        // When the first column's P() value is "BackOfficeRoleAssignment", the connection's
        // CompanyId is written at b:Key/b:CompanyKey/c:Id before any column value.
        if( StringUtil.CD(columns.W(0).P(), "BackOfficeRoleAssignment") )
        {
          recordBuilder.M("b:Key/b:CompanyKey/c:Id", ((ConnectionContext)(context.sE("connection"))).Am("CompanyId"));
        }
      }
      // Each column takes its value from the first criterion with the same name; the inner break
      // stops after that criterion. A column whose path fails the StringUtil.xD test is skipped
      // entirely.
      for(int i=0; i < columns.c(); i++)
      {
        ColumnInfo column=columns.W(i);
        foreach( CriteriaItem item in criteria.Q() )
        {
          {
            if( StringUtil.CD(column.N(), item.F()) )
            {
              string value=((Hbo)(item.nE().nt())).j();
              string columnName=column.N();
              string path=column.Xp("");
              {
                if( StringUtil.xD(path) )
                {
                  break;
                }
              }
              {
                // For delete, the first "/"-separated segment of the path is blanked. For example,
                // "a/b/c" is rebuilt from ["","b","c"] and becomes "/b/c".
                if( operation == QueryOperatorType.Delete )
                {
                  string[] parts=StringUtil.hD(path, "/");
                  parts[0]="";
                  path=StringUtil.lK("/", parts);
                }
              }
              {
                // For a column flagged OTHER:ISAGGREGATE, a value containing "#TEMP" names a temp
                // table whose rows are expanded into items; any other value goes to
                // recordBuilder.F.
                if( StringUtil.Cl(column.Xp("OTHER:ISAGGREGATE"), false) )
                {
                  {
                    if( StringUtil.ln(value, "#TEMP", true) )
                    {
                      AddTempTableItems(recordBuilder, columnName, value, context);
                    }
                    else
                    {
                      recordBuilder.F(path, value, false);
                    }
                  }
                }
                else if( operation == QueryOperatorType.Delete )
                {
                  {
                    // On delete, the BatchID column is never written into the record.
                    if( !StringUtil.CD(columnName, "BatchID") )
                    {
                      recordBuilder.M(path, value);
                    }
                  }
                }
                else
                {
                  recordBuilder.M(path, value);
                }
              }
              break;
            }
          }
        }
      }
    }
    /// <summary>
    /// The table name is the part of the value before "#TEMP", found case-insensitively, so
    /// "Lines#TEMP1" gives "Lines". Any failure while reading the rows is rethrown as a
    /// ServiceException that names the temp table.
    /// </summary>
    private static void AddTempTableItems(yH recordBuilder, string columnName, string tempTable, RequestContext2 context)
    {
      string tableName=StringSlicer.D(tempTable, 0, tempTable.ToUpper().IndexOf("#TEMP"));
      ParameterSet[] rows;
      try
      {
        ConnectionContext connection=(ConnectionContext)(context.sE("CONNECTION"));
        rows=HTl.M(connection.Ag(), tempTable, columnName, tableName, false, false);
      }
      catch (System.Exception)
      {
        throw (new ServiceException("500", ("Failed to get items from temp table: " + tempTable)));
      }
      ColumnList columns=ServiceUtil.k(context, tableName);
      {
        if( rows.Length > 0 )
        {
          for(int i=0; i < columns.c(); i++)
          {
            ColumnInfo column=columns.W(i);
            for(int row=0; row < rows.Length; row++)
            {
              string[] names=rows[row].CX();
              foreach( string name in names )
              {
                {
                  // Every field name in a temp row must exist in the table's columns; one unknown
                  // name aborts the whole write.
                  if( !columns.j(name, name) )
                  {
                    throw (new ServiceException("500", (((("Could not find column: " + name) + " in table: ") + tableName))));
                  }
                  {
                    if( StringUtil.CD(name, column.N()) )
                    {
                      string pathTemplate=column.Xp("");
                      // The row number is given to StringUtil.AQ with the column's path template,
                      // so each temp row lands on its own item path.
                      string itemPath=StringUtil.AQ(pathTemplate, ("" + row));
                      string itemValue=rows[row].sJ(name);
                      recordBuilder.M(itemPath, itemValue);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Recurses only through AND groups, so everything under an OR is dropped. Only comparisons of
    /// the form column = value become keys. For example, "a = 1 AND (b = 2 OR c = 3)" yields only
    /// a.
    /// </summary>
    private void CollectKeyCriteria(CriteriaSource source, CriteriaCollection<CriteriaItem> keys)
    {
      {
        if( source is CriteriaLogicalGroup )
        {
          CriteriaLogicalGroup group=(CriteriaLogicalGroup)(source);
          LogicalOperator logicalOperator=group.Q();
          {
            if( logicalOperator == LogicalOperator.And )
            {
              this.CollectKeyCriteria(group.e(), keys);
              this.CollectKeyCriteria(group.j(), keys);
            }
          }
        }
        else if( source is CriteriaComparison )
        {
          CriteriaComparison comparison=(CriteriaComparison)(source);
          {
            if( comparison.G() is ColumnReference && comparison.x() == CriteriaOperator.Eq && comparison.c() is ValueExpression )
            {
              ColumnReference key=new ColumnReference(((ColumnReference)(comparison.G())).F(), (ValueExpression)(comparison.c()));
              keys.Add(key);
            }
          }
        }
      }
    }
    /// <summary>
    /// This handler never pages, so it returns null.
    /// </summary>
    public string GetPageToken()
    {
      string token=null;
      return token;
    }
  }
}

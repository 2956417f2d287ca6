/*
 * Turns a parsed SELECT into a SOQL query string and runs it. HM either uses a SOQL value supplied
 * with the statement, or assembles one from the cri builder's clauses. It stores the query and
 * related options in crh, picks one of four executor classes, and passes everything to WAg.g. MN
 * is then called for each row: on the first row it renames columnMap entries from internal names
 * to column names, and on every row it cuts all-day event datetimes down to dates. Queries on
 * OrderItemsRest are handed to WtS instead. Some server error messages are turned into fqB
 * exceptions that name the filter fields the server requires.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using rfo200D;
using EvdeFen.Sdk;

namespace rfo200D{
   internal class WtR : WAg, jM, Nt {
      private fjX columnMap;
      private string sourceTableName;

      public string HP()
      {
         string p="";
         return p;
      }

      public void HM(fRY context)
      {
         // L(context) runs before anything reads u, crh, cri or e.
         this.L(context);
         if ((this.u.T() != XSX.QO) && (this.u.T() != XSX.az))
         {
            throw WSj.X("300","Only Tables can be used as DDL targets.");
         }

         // A non-empty SOQL value found through the statement's kP() replaces the one taken from
         // the context.
         string soql=context.eq("SOQL");
         if (u != null && !Dz.CT(vR.SK(u.s().kP(),"SOQL")))
         {
            soql=vR.SK(u.s().kP(),"SOQL");
         }

         string tableName=u.X().I();
         // OrderItemsRest is handed to WtS, and none of the remaining code in HM runs for it.
         if (Dz.ly(tableName,"OrderItemsRest"))
         {
            context.MG(new WtS(),this.crh);
         }
         else
         {
            bool useBulkApi=Dz.lh(this.e.qH("usebulkapi"),false);
            // The two bulk flags end up mutually exclusive. For example, usebulkapi=true with
            // BulkAPIVersion=v2 gives useBulkApi=false and useBulkApiV2=true.
            bool useBulkApiV2=useBulkApi && Dz.ly(this.e.qH("BulkAPIVersion"),"v2");
            if (useBulkApiV2)
            {
               useBulkApi=false;
            }

            bool supportEnhancedSql=Dz.lh(this.e.qH("SupportEnhancedSQL"),true);
            if (context.eq("OriginalTableName") != null)
            {
               tableName=context.eq("OriginalTableName");
               // Because the test runs on the lowercased name, both "__c" and "__C" are cut off.
               // For example, "Invoice__c" becomes "Invoice".
               if (this.crk && tableName.ToLower().EndsWith("__c"))
               {
                  tableName=fjR.g(tableName,0,tableName.Length - 3);
               }

               this.sourceTableName=tableName;
               this.cri.VB(tableName);
            }

            this.eventTable=this.FindEventTable();
            if (this.eventTable != null)
            {
               this.CheckAllDayEvent();
            }

            // Only the first bulk path resumes from a stored "bulkiterator". Whenever that
            // iterator and its u field exist, HM returns here, and WAg.K is called only when
            // u.di() is true.
            if (useBulkApi)
            {
               const string iteratorKey="bulkiterator";
               XgX stateStore=(XgX) context.ek("statestore");
               XkU bulkIterator=(XkU) stateStore.bS(iteratorKey);
               int bulkQueryTimeout=((Yg) this.e).Nt("BulkQueryTimeout",25);
               if (bulkIterator != null && bulkIterator.u != null)
               {
                  if (bulkIterator.u.di())
                  {
                     WAg.K(context,bulkIterator,this.crj,bulkQueryTimeout);
                  }

                  return;
               }
            }

            this.isJoin=this.W();
            if (this.isJoin)
            {
               this.isParentToChildInnerJoin=this.cri.s();
               this.isChildToParentInnerJoin=this.cri.VJ();
            }

            bool alwaysConvertCurrency=Dz.lh(this.e.qH("AlwaysConvertCurrency"),false);
            this.cri.VQ(alwaysConvertCurrency);
            string columns=this.cri.Q();
            string aliasMap=this.cri.VQ();
            if (this.isJoin)
            {
               this.crh.bu("IsJoin","true");
               this.crh.bu("IsP2cInnerJoin",string.Concat(this.isParentToChildInnerJoin));
               this.crh.bu("IsC2pInnerJoin",string.Concat(this.isChildToParentInnerJoin));
               string joinTables=this.cri.T();
               this.crh.bu("JoinTables",joinTables);
               tableName=this.cri.Q(tableName);
               ((Yg) this.e).Nr("Parsing State: JoinRelations='" + joinTables + "'AliasMap='" + aliasMap + "'IsP2cInnerJoin='" + this.isParentToChildInnerJoin + "'IsC2pInnerJoin='" + this.isChildToParentInnerJoin + "'",4);
            }
            else
            {
               ((Yg) this.e).Nr("Parsing State: AliasMap='" + aliasMap + "'",4);
               this.crh.bu("IsJoin","false");
            }

            string filterScope=this.e.qH("FilterScope");
            // Keeps the name from before WAg.h renames it, because the column lookup at vR.U needs
            // it. In the join case, this is the value already passed through cri.Q.
            string baseTableName=tableName;
            bool renameColumns=this.crk || this.crl;
            tableName=WAg.h(renameColumns,this.e,tableName);
            string query="SELECT " + columns + " FROM " + tableName;
            // With supplied SOQL, the query gets only the default FilterScope and the SOQL text.
            // No WHERE, LIMIT or other clause is built here, and supportsChunking keeps its
            // initial true.
            if (soql != null && !soql.Equals(""))
            {
               query=WtR.AppendScope(query,null,filterScope);
               query += " " + soql;
            }
            else
            {
               string where=this.cri.p();
               string orderBy=this.cri.X();
               string groupBy=this.cri.R();
               string having=this.cri.J();
               string limit=this.F();
               string offset=this.A();
               // Clauses are appended in SOQL order: scope, WHERE, GROUP BY, HAVING, ORDER BY,
               // LIMIT, OFFSET. A scope from cri.ap() takes part alongside the FilterScope
               // setting.
               query=WtR.AppendScope(query,this.cri.ap(),filterScope);
               if (where != null && !where.Equals(""))
               {
                  query=query + " WHERE " + where;
               }

               if (groupBy != null && !groupBy.Equals(""))
               {
                  query=query + " GROUP BY " + groupBy;
               }

               if (having != null && !having.Equals(""))
               {
                  query=query + " HAVING " + having;
               }

               if (orderBy != null && !orderBy.Equals(""))
               {
                  query=query + " ORDER BY " + orderBy;
               }

               bool hasAggregateFunction=false;
               string upperQuery=query.ToUpper();
               // Looks for any name from WAf.v written directly before "(", skipping
               // CONVERTCURRENCY and TOLABEL. For example, if COUNT is in the list, "SELECT
               // COUNT(Id) FROM Lead" sets hasAggregateFunction.
               foreach (string function in WAf.v)
               {
                  if (function.Equals("CONVERTCURRENCY") || function.Equals("TOLABEL"))
                  {
                     continue;
                  }

                  if (upperQuery.Contains(function + "("))
                  {
                     hasAggregateFunction=true;
                     break;
                  }
               }

               this.hasAggregation=!Dz.CT(groupBy + having) || hasAggregateFunction;
               if (!Dz.CT(limit))
               {
                  // An aggregate function without GROUP BY yields a single row, and LIMIT is not
                  // appended in that case. With COUNT(Id), no GROUP BY and a limit of 10, the
                  // query ends without LIMIT 10.
                  if (!(hasAggregateFunction && Dz.CT(groupBy)))
                  {
                     query=query + " LIMIT " + limit;
                  }
               }

               if (Dz.z(offset,0) != 0)
               {
                  query=query + " OFFSET " + offset;
               }

               // Chunking stays allowed only when WHERE, ORDER BY, LIMIT and OFFSET are all empty,
               // because their concatenation is tested as a single string.
               this.supportsChunking=Dz.CT(where + orderBy + limit + offset);
            }

            this.crh.bu("batchsize","2000");
            this.crh.bu("query",query);
            if (!Dz.CT(aliasMap))
            {
               this.crh.bu("aliasmapping",aliasMap);
            }

            jz tableColumns=vR.U(context,baseTableName);
            WtR.AddCompoundFieldNames(tableColumns,this.crh,"xmlcompoundfieldname","xmlaggregatedfields");
            if (this.crm)
            {
               WtR.AddCompoundFieldNames(tableColumns,this.crh,"compoundfieldname","aggregatedfields");
            }

            // A selected column whose int_DSType is xsd:base64Binary turns off both bulk modes.
            if (!this.isJoin && !this.hasAggregation)
            {
               if (useBulkApi || useBulkApiV2)
               {
                  foreach (XAX column in this.u.X().kt().s())
                  {
                     if (column is XAp)
                     {
                        int index=tableColumns.U(column.v(),column.X());
                        if (index > -1 && Dz.ly(tableColumns.L(index).ky("int_DSType"),"xsd:base64Binary"))
                        {
                           useBulkApi=false;
                           useBulkApiV2=false;
                           break;
                        }
                     }
                  }
               }
            }

            jM executor;
            // Joins and aggregations always use WSU. WSU is replaced by WSY, with the "rows@next"
            // value passed on as "querylocator", when that value is present.
            if ((useBulkApi || useBulkApiV2) && !this.isJoin && !this.hasAggregation)
            {
               if (useBulkApi)
               {
                  this.crh.bu("chunksize",this.e.qH("ChunkSize"));
                  this.crh.bu("rows@next",context.eq("rows@next"));
                  this.crh.bu("objectname",tableName);
                  this.crh.bu("bulkQuerySupportsChunking",string.Concat(this.supportsChunking));
                  if (this.crk)
                  {
                     this.crh.bu("aliasmapping",WtR.BuildAliasMapping(aliasMap,this.cri.Vs(),this.e));
                  }

                  executor=new WSt();
               }
               else
               {
                  this.crh.bu("rows@next",context.eq("rows@next"));
                  executor=new WSR();
               }
            }
            else
            {
               executor=new WSU();
               if (context.eq("rows@next") != null)
               {
                  this.crh.bu("querylocator",context.eq("rows@next"));
                  executor=new WSY();
               }
            }

            try
            {
               WAg.g(executor,context,this.crh,this);
            }
            catch (gS ex)
            {
               // ThrowRequiredFilters may throw its own fqB first. If it does not, then with
               // SupportEnhancedSQL on, an invalid-id-field message ends HM quietly. Every other
               // error is rethrown.
               string message=Dz.GY(ex);
               this.ThrowRequiredFilters(message);
               if (supportEnhancedSql)
               {
                  string lowerMessage=message.ToLower();
                  if (lowerMessage.Contains("invalid id field:") || lowerMessage.Contains("invalid_id_field"))
                  {
                     return;
                  }

                  throw ex;
               }
               else
               {
                  throw ex;
               }
            }
         }
      }


      /// <summary>
      /// The column map is remapped once, on the first row, and only when crk or crl is set.
      /// Without a sourceTableName, each table in cri.Vs() is remapped under its own alias.
      /// Otherwise only the source table is remapped.
      /// </summary>
      public void MN(fYC row)
      {
         if ((this.crk || this.crl) && this.columnMap == null)
         {
            this.columnMap=(fjX) row.du();
            if (Dz.CT(this.sourceTableName))
            {
               foreach (XRS table in this.cri.Vs().s())
               {
                  WtR.E(this.columnMap,vR.Q(this.e,table.Q()),"internal",this.isJoin,table.n());
               }
            }
            else
            {
               WtR.E(this.columnMap,vR.Q(this.e,this.sourceTableName),"internal",this.isJoin,this.sourceTableName);
            }
         }

         // The unqualified IsAllDayEvent column is checked first. The alias-qualified form, used
         // when event is joined, is checked only if the unqualified value is not "true".
         if (this.eventTable != null && "true".Equals(row.eu("IsAllDayEvent")))
         {
            WtR.TrimToDate(row,"StartDateTime");
            WtR.TrimToDate(row,"EndDateTime");
         }
         else if (this.eventTable != null && "true".Equals(row.eu(this.eventTable.n() + ".IsAllDayEvent")))
         {
            WtR.TrimToDate(row,this.eventTable.n() + ".StartDateTime");
            WtR.TrimToDate(row,this.eventTable.n() + ".EndDateTime");
         }

         this.crg.dk();
      }


      /// <summary>
      /// A scope matching "NONE" adds nothing. For example, "SELECT Id FROM Account" with an
      /// effective scope of "Everything" becomes "SELECT Id FROM Account USING SCOPE Everything".
      /// </summary>
      private static string AppendScope(string query,string scope,string defaultScope)
      {
         string effectiveScope=Dz.lq(scope,defaultScope);
         if (!Dz.CT(effectiveScope) && !Dz.ly(effectiveScope,"NONE"))
         {
            query=query + " USING SCOPE " + effectiveScope;
         }

         return query;
      }


      /// <summary>
      /// Keeps the text before the first 'T' of a non-empty value, then parses it with the pattern
      /// yyyy-MM-dd and writes it back to the same column.
      /// </summary>
      private static void TrimToDate(fYC row,string column)
      {
         string value=row.eu(column);
         if (!Dz.CT(value))
         {
            string datePart=fjR.g(value,0,value.IndexOf('T'));
            row.bu(column,gv.J(datePart,"yyyy-MM-dd",false).ToString());
         }
      }


      /// <summary>
      /// Adds internal=name pairs for each column whose "internal" attribute is non-empty and
      /// differs from its name. Whenever the builder is non-empty it ends in ';', and the last
      /// character is dropped. For example, aliasMap "a=b" plus a column with internal "Foo__c" and
      /// name "Foo" gives "a=b;Foo__c=Foo".
      /// </summary>
      private static string BuildAliasMapping(string aliasMap,XUp<XRS> tables,tL connection)
      {
         fjL builder=new fjL(aliasMap);
         if (builder.L() > 0 && builder.n(builder.L() - 1) != ';')
         {
            builder.dV(';');
         }

         foreach (XRS table in tables.s())
         {
            jz columns=vR.Q(connection,table.Q());
            foreach (XjU column in columns.F())
            {
               if (!Dz.CT(column.ky("internal")) && !Dz.ly(column.W(),column.ky("internal")))
               {
                  builder.dV(column.ky("internal")).dV("=").dV(column.W()).dV(";");
               }
            }
         }

         return builder.L() > 0 ? fjR.R(builder,0,builder.L() - 1) : "";
      }


      /// <summary>
      /// Repeated attribute values are collapsed through the ffW keys. The output is written as
      /// "x;y;", with a trailing ';'. Nothing is written when no column has the attribute.
      /// </summary>
      private static void AddCompoundFieldNames(jz columns,fYC row,string attributeName,string outputName)
      {
         fjL names=new fjL();
         ffW<string,object> unique=new ffW<string,object>();
         object marker=new object();
         foreach (XjU column in columns.F())
         {
            if (!Dz.CT(column.ky(attributeName)))
            {
               unique.K(column.ky(attributeName),marker);
            }
         }

         if (unique.Q() > 0)
         {
            fLp enumerator=Dz.GT(unique);
            while (enumerator.uq())
            {
               string name=(string) enumerator.ua();
               names.dV(name).dV(";");
            }

            row.bu(outputName,names.ToString());
         }
      }


      /// <summary>
      /// Returns the main table when it matches "event", or else the first joined table that
      /// matches. Returns null when neither does.
      /// </summary>
      private XRS FindEventTable()
      {
         XRD select=(XRD) this.u.X();
         if (Dz.ly(select.I(),"event"))
         {
            return select.kG();
         }

         foreach (XtW join in select.Se().s())
         {
            if (Dz.ly(join.K().Q(),"event"))
            {
               return join.K();
            }
         }

         return null;
      }


      /// <summary>
      /// Moves each ordinal from its internal-name key, where '/' has been replaced, to the
      /// lowercased column name, prefixed with the alias when joining. If the target key already
      /// exists, the internal key is left in place, and the target is written only after the loop.
      /// For example, with "foo__c"→3 and an existing "foo", "foo" is written with 3 at the end and
      /// "foo__c" remains.
      /// </summary>
      public static void E(fjX columnMap,jz columns,string attributeName,bool isJoin,string tableAlias)
      {
         ffW<string,int> pending=new ffW<string,int>();
         foreach (XjU column in columns.F())
         {
            string columnName=column.W().ToLower();
            string internalName=(isJoin ? tableAlias + "." : "") + Dz.gv(column.ky(attributeName),"/","_");
            if (Dz.CT(internalName))
            {
               continue;
            }

            internalName=internalName.ToLower();
            if (!columnMap.ContainsKey(internalName))
            {
               continue;
            }

            int ordinal=(int) columnMap.h(internalName);
            string targetName=(isJoin ? Dz.Cs(tableAlias) + "." : "") + columnName;
            if (!columnMap.ContainsKey(targetName))
            {
               columnMap.Remove(internalName);
               columnMap.X(targetName,ordinal);
            }
            else
            {
               pending.K(targetName,ordinal);
            }
         }

         fLp enumerator=pending.X();
         while (enumerator.uq())
         {
            string key=(string) enumerator.ua();
            int ordinal=pending.n(key);
            columnMap.X(key,ordinal);
         }
      }


      /// <summary>
      /// IsAllDayEvent is added to the select list only when the event table has that column and
      /// StartDateTime or EndDateTime is selected, so MN can read it from each row. In every other
      /// case, eventTable is cleared and MN skips the date trimming.
      /// </summary>
      private void CheckAllDayEvent()
      {
         jz eventColumns=vR.U(this.crg,"event");
         int index=eventColumns.U("IsAllDayEvent",null);
         if (index > -1)
         {
            string[] dateColumns=new string[2] {  "StartDateTime","EndDateTime"};
            bool hasDateColumn=false;
            foreach (XAX column in this.cri.VT().kt().s())
            {
               string name=column.v();
               if (column is XAp && Dz.gI(dateColumns,name,true))
               {
                  hasDateColumn=true;
                  break;
               }
            }

            if (hasDateColumn)
            {
               this.cri.VT().kt().Add(new XAp(this.eventTable,"IsAllDayEvent"));
            }
            else
            {
               this.eventTable=null;
            }
         }
         else
         {
            this.eventTable=null;
         }
      }


      /// <summary>
      /// Returns normally when no known pattern matches, and the caller then continues its own
      /// handling. For a malformed query, the fields between the first '[' and ']' after "column is
      /// required" are split on ','.
      /// </summary>
      private void ThrowRequiredFilters(string message)
      {
         int malformedIndex=message.IndexOf("[sf:MALFORMED_QUERY]");
         int externalIndex=message.IndexOf("[sf:EXTERNAL_OBJECT_UNSUPPORTED_EXCEPTION]");
         if (malformedIndex >= 0)
         {
            int position=message.IndexOf("column is required");
            if (position >= 0)
            {
               string fields=fjR.X(message,position);
               fields=fjR.g(fields,fields.IndexOf("[") + 1,fields.IndexOf("]"));
               throw new fqB("500",Dz.hl(fields,","));
            }
            else if (Dz.gg(message,"Implementation restriction: When querying the Vote object, you must filter using the following syntax",true))
            {
               throw new fqB("500",new string[3] {  "ParentId","ParentType","Id"});
            }
         }
         else if (externalIndex >= 0)
         {
            int position=message.IndexOf("Where clauses should contain");
            if (position >= 0)
            {
               // Adding 29 to position skips the 28-character phrase "Where clauses should
               // contain" and one more character, and the end index leaves off the message's last
               // two characters.
               string fields=fjR.g(message,position + 29,message.Length - 2);
               throw new fqB("500",Dz.hl(fields,","));
            }
            else
            {
               position=message.IndexOf("The WHERE clause must contain a ");
               if (position >= 0)
               {
                  // Adding 32 to position skips exactly "The WHERE clause must contain a ". The
                  // field list ends where "field expression" begins.
                  string fields=fjR.g(message,position + 32,message.IndexOf("field expression"));
                  throw new fqB("500",Dz.hl(fields,","));
               }
            }
         }
      }


      private bool isJoin=false;
      private bool hasAggregation=false;
      /// <summary>
      /// Starts true and is recomputed only on the path that builds the clauses, so queries built
      /// from supplied SOQL keep true.
      /// </summary>
      private bool supportsChunking=true;
      private bool isParentToChildInnerJoin=false;
      private bool isChildToParentInnerJoin=false;
      private XRS eventTable=null;
   }
}

/*
 * Table list over Kr<uCl> that finds entries by index or name and maps field names to uCl values.
 * Entries compare by L, then m, then N, with null ordered first. Bad indexes and names are
 * reported through RA and RO, which throw Fa.
 */
using System;
using System.Data.Common;
namespace ljo230d
{
 internal class Cat: Kr<uCl>
 {
  public Cat(uCl[] tables): 
  base(tables){
  }
  public Cat(): 
  base(new uCl[0]){
  }
  public uCl ln(int index) {
   uCl table;
   table=g(index);
   return table;
  }
  public uCl lD(string name) {
   uCl table;
   table=w(name);
   return table;
  }
  public uCl[] L() {
   uCl[] tables;
   tables=k.o();
   return tables;
  }
  /// <summary>
  /// Builds a probe uCl from the three parts and returns the index of the first entry that CD finds
  /// equal, or -1. An exception from one entry skips only that entry.
  /// </summary>
  public int U(string catalog,string schema,string name) {
   int count=P();
   uCl target=new uCl(catalog,schema,name,null,null,null,false, null);
   for (int index=0; index<count; index++) {
    try {
     uCl candidate=ln(index);
     if (this.CD(target,candidate)==0) {
      return index;
     }
    } catch (Exception) {
    }
   }
   return -1;
  }
  public override string Cb(int index,string property) {
   string value;
   value=g(index).kb(property);
   return value;
  }
  public override string Cb(string name,string property) {
   string value;
   value=w(name).kb(property);
   return value;
  }
  public override string[] CG(int index,string property) {
   string[] values;
   values=g(index).Xh();
   return values;
  }
  public override string[] RS(string name) {
   string[] values;
   values=w(name).Xh();
   return values;
  }
  /// <summary>
  /// Null sorts before any non-null entry and two nulls are equal. Otherwise the first differing
  /// part among L, m and N decides.
  /// </summary>
  public override int CD(uCl first,uCl second) {
   int result;
   if (first!=null) {
    if (second!=null) {
     result=F(first.L(),second.L());
     if (result==0) {
      result=F(first.m(),second.m());
      if (result==0) {
       result=F(first.N(),second.N());
      }
     }
    } else {
     result=1;
    }
   } else {
    if (second!=null) {
     result=-1;
    } else {
     result=0;
    }
   }
   return result;
  }
  protected internal override string Rn(uCl table) {
   string name;
   name=table.N();
   return name;
  }
  /// <summary>
  /// Unknown field names fall back to N, the same value TableName gives.
  /// </summary>
  protected internal override string Cj(uCl table,string field) {
   string value;
   if (vE.pb("CatalogName",field)) {
    value=table.L();
   } else if (vE.pb("SchemaName",field)) {
    value=table.m();
   } else if (vE.pb("TableName",field)) {
    value=table.N();
   } else if (vE.pb("InternalTableName",field)) {
    value=table.kb("InternalTableName");
   } else if (vE.pb("TableType",field)) {
    value=table.c();
   } else {
    value=table.N();
   }
   return value;
  }
  /// <summary>
  /// Kind 1001 is decided by a() alone. For TableName, an entry with a non-empty InternalTableName
  /// is first tested on that value. If that fails, the ordinary TableName test runs.
  /// </summary>
  protected internal override bool fl(uCl table,int kind,string value,string field) {
   if (kind==1001) {
    return !table.a();
   }
   if (field!=null&&field.Equals("TableName")) {
    string internalName=table.kb("InternalTableName");
    if (internalName!=null&&internalName.Length>0) {
     if (base.fl(table,kind,value,"InternalTableName")) {
      return true;
     }
    }
   }
   return base.fl(table,kind,value,field);
  }
  protected internal override void RA(int index) {
   throw new Fa("SqlException",CNC.P("Invalid table index [{0}].",index));
  }
  protected internal override void RO(string name) {
   throw new Fa("SqlException",CNC.P("Invalid table name \u0027{0}\u0027",name));
  }
 }
}

/*
 * Models table references and statement-valued columns. CmU wraps a statement as a value, and CmE
 * is a column whose value is a CmU. CmI describes a table by database, schema, name and alias, and
 * can also point to a right-hand table, a nested statement or a table descriptor. It builds dotted
 * names with optional quotes and follows the right-table and nested chains to the table they
 * finally refer to.
 */
using System;
using eo160m;

namespace eo160m
{
  internal sealed class CmE : Con, CIl
  {
    private readonly CmU statementRef;

    /// <summary>
    /// Without a name, EC on this column returns false.
    /// </summary>
    public CmE(CmU v) : base(null, null)
    {
      this.statementRef = v;
    } // constructor

    public CmE(string vString, CmU v) : base(vString, vString)
    {
      this.statementRef = v;
    } // constructor
      
    public override Cov EL()
    {
      Cov retVO = statementRef;
      return retVO;
    }
      
    public override System.Object pG()
    {
      // The clone shares the same CmU, not a cloned one.
      CmE clone = new CmE(t(), statementRef);
      clone.pz(this);
      return clone;
    }

    /// <summary>
    /// No column name ever matches this column.
    /// </summary>
    public override bool Equals(string colName)
    {
      bool ret = false;
      return ret;
    }

    public override bool pr()
    {
      bool unc = false;
      return unc;
    }

    public override CmA pB()
    {
      CmA i = CmA.D();
      return i;
    }

    /// <summary>
    /// True only when a name was given, which requires the string constructor with a non-null
    /// string.
    /// </summary>
    public override bool EC()
    {
      bool ec;
      if (t() != null)
      {
        ec = true;
      }
      else
      {
        ec = false;
      }
      return ec;
    }
      
  }


  internal sealed class CmU : Cov
  {
    //
    // Fields -
    //
    
    private readonly CJS statement;

    //
    // Constructor
    //

    public CmU(CJS stmt)
    {
      this.statement = stmt;
    }

    //
    // Methods -
    //

    public CJS R()
    {
      return statement;
    }
      
    public override bool pr()
    {
      bool unc = false;
      return unc;
    }

    public override CmA pB()
    {
      CmA i = CmA.D();
      return i;
    }
      
    /// <summary>
    /// The wrapped statement is deep-cloned, and pz copies nothing, so the clone holds only that
    /// statement.
    /// </summary>
    public override System.Object pG()
    {
      System.Object o = new CmU((CJS)statement.pG());
      return o;
    }
      
    protected override void pz(Cov  from)
    {
    }

  }



  internal sealed class CmI : CIl, CIT
  {
    //
    // private class object members, etc --
    //
    private readonly string databaseName;
    private readonly string schemaName;
    private readonly string tableName;
    private readonly string tableAlias;
    private readonly CJd columnRef;
    private readonly CmI rightTable;
    private readonly CJS nestedStatement;
    private readonly CJo tableInfo;
    /// <summary>
    /// The only mutable field; clones copy it by reference.
    /// </summary>
    private Cmo drilling;

    //
    // constructors - 
    //


    public CmI(CJo table) :
      this(
           null, 
           null, 
           table.D(),
           table.D(),
           null,
           null,
           null,
           table
          )
    {
    }
    //

    public CmI(string t):
      this(
           null,
           null,
           t,
           t,
           null,
           null,
           null,
           null
          )
    {}         // only table


    public CmI(string tbn, string tan) :
      this( 
           null,
           null,
           tbn,
           tan,
           null,
           null,
           null,
           null
          )
    {} // with alias

    public CmI(string dn, string sn, string tbn):
      this(
           dn, 
           sn, 
           tbn, 
           tbn, 
           null, 
           null, 
           null, 
           null
          )
    {} // dn, sn, tn

    public CmI(string dn, string sn, string tbn, string tan) : 
      this(
           dn,
           sn,
           tbn,
           tan,
           null,
           null,
           null,
           null
          )
    {} // with tan

    /// <summary>
    /// The second argument becomes the table name and the third the alias.
    /// </summary>
    public CmI(CJS s, string ans, string tbn) : 
           this(
                null,
                null,
                ans,
                tbn,
                null, 
                null, 
                s, 
                null
               )
    {} 

    /// <summary>
    /// The fixed name "NESTED_QUERY" stands in as the table name, and tbn becomes the alias.
    /// </summary>
    public CmI(CJS s, string tbn) :
           this(
                null, 
                null,
                "NESTED_QUERY",
                tbn, 
                null,
                null, 
                s, 
                null
               )
    {} 


    /// <summary>
    /// The fixed name "NESTED_JOIN" is used as the table name, with the right-hand table attached.
    /// </summary>
    public CmI(string tan, CmI right) :
           this(
                null, 
                null,
                "NESTED_JOIN",
                tan,
                null, 
                right, 
                null, 
                null
               )
    {} 

    public CmI(string dn, string sn, string tbn, string tan, CmI right) :
           this(
                dn,
                sn,
                tbn,
                tan,
                null,
                right,
                null,
                null
               )
    {}

    public CmI(string dn, string sn, string tbn, string tan, CJd column, CmI right, CJS statement, CJo table) 
    {
      this.databaseName = dn;
      this.schemaName = sn;
      this.tableName = tbn;
      this.tableAlias = tan;
      this.columnRef = column;
      this.rightTable = right;
      this.nestedStatement = statement;
      this.tableInfo = table;
    } // constructor

    
    //
    // Clone Method
    //

    public System.Object pG()
    {
      CmI clone = new CmI(
                          databaseName,  
                          schemaName, 
                          tableName,
                          tableAlias,
                          columnRef,
                          rightTable,
                          nestedStatement,
                          tableInfo
                         );
      clone.drilling = this.drilling;
      return clone;
    }

    public string e()
    {
      string returnValue = this.databaseName;
      return returnValue;
    } // method getDatabaseName
      
    public string l()
    {
      string returnValue = this.schemaName;
      return returnValue;
    } // method getSchemaName
      
    public string x()
    {
      string returnValue = this.tableName;
      return returnValue;
    }
      
    public string Y()
    {
      string returnValue = this.tableAlias;
      return returnValue;
    }

    public CJd b()
    {
      CJd returnValue = this.columnRef;
      return returnValue;
    }

    public CmI g()
    {
      CmI returnValue = this.rightTable;
      return returnValue;
    }

    public CJS S()
    {
      CJS returnValue = this.nestedStatement;
      return returnValue;
    }
       
    public CJo j()
    {
      CJo returnValue = this.tableInfo;
      return returnValue;
    }


    /// <summary>
    /// '\0' means no quotes, so database "d" with table "t" gives "d.t".
    /// </summary>
    public string m()
    {
      string name = R('\0');
      return name; 
    }

    public string R(char quote)
    {
      string name = l(quote, quote);
      return name;
    }
      
    /// <summary>
    /// Each present part is quoted when its quote character is not '\0', and a dot is added only
    /// once the buffer holds text. For example, database "d", no schema, table "t" and '[' ']' give
    /// "[d].[t]". The alias is never included.
    /// </summary>
    public string l(char openQuote, char closeQuote)
    {
      ECv sbuf = new ECv();

      if (databaseName != null)
      {
        if (openQuote != '\0')
        {
          sbuf.da(openQuote);
        }

        sbuf.da(databaseName);
        if (closeQuote != '\0')
        {
          sbuf.da(closeQuote);
        }
      }

      if (schemaName != null)
      {
        if (sbuf.j() > 0)
        {
          sbuf.da(".");
        }

        if (openQuote != '\0')
        {
          sbuf.da(openQuote);
        }

        sbuf.da(this.schemaName);
        if (closeQuote != '\0')
        {
          sbuf.da(closeQuote);
        }
      }
      
      if (tableName != null)
      {
        if (sbuf.j() > 0)
        {
          sbuf.da(".");
        }

        if (openQuote != '\0')
        {
          sbuf.da(openQuote);
        }

        sbuf.da(this.tableName);
        if (closeQuote != '\0')
        {
          sbuf.da(closeQuote);
        }
      }

      string qualifiedName = sbuf.ToString();
      return qualifiedName;
    }

    /// <summary>
    /// Falls back to the alias whenever CmG.U rejects the table name.
    /// </summary>
    public string c()
    {
      string actualName = x();
      if (!CmG.U(actualName))
      {
        actualName = Y();
      }
      return actualName;
    }

    /// <summary>
    /// A right-hand table takes precedence over a nested statement and is followed recursively. A
    /// nested statement is followed through its ps() table, and when there is neither, this table
    /// is returned.
    /// </summary>
    public CmI t()
    {
      CmI ret;

      if (this.rightTable != null)
      {
        ret = this.rightTable.t();
      }
      else if (nestedStatement != null)
      {
        CmI innerTable = nestedStatement.ps();
        if (innerTable != null)
        {
          ret = innerTable.t();
        }
        else
        {
          ret = this;
        }
      }
      else
      {
        ret = this;
      }

      return ret;
    }

    public void pX(WZ mfb)
    {
            mfb.@is(this);
    }

    public bool U()
    {
      bool t2 = (nestedStatement != null);
      return t2;
    }

    public bool v()
    {
      bool retVal = (this.rightTable!=null);
      return retVal;
    }

    public bool F()
    {
      bool retVal = (tableInfo!=null);
      return retVal;
    }
       
    public bool q()
    {
      bool t2 = (b() != null);
      return t2;
    }
      
    /// <summary>
    /// A null alias always gives false. For example, no table name with alias "a" gives true, and
    /// table "t" with alias "o" gives true when WI.FC finds them different.
    /// </summary>
    public bool W()
    {
      bool t2 = ((x() == null && Y() != null)
                    || (x() != null && Y() != null && !WI.FC(x(), Y())));
      return t2;
    }

  }

  internal class Cmo
  {
  }
    
} // namespace

/*
 * Lists custom segments. When no internalid or scriptid criteria are given, FE first collects
 * every customization reference with qye. It then requests details with qyq, calling getSearchType
 * after each 1000th reference and once more for any remainder. When criteria are given, the
 * references are built from them and one getSearchType call is made. Received rows reach C through
 * GT, and both requests read and clear the same C and dhh.
 */
using System.Data.SqlTypes;

namespace dno230Y
{
    /// <summary>
    /// Handler class for custom segments.
    /// </summary>
    internal class qmK : qmf , Vc, Aey
    {
    public string GD()
    {
        string result = "";
        return result;
    }

    /// <summary>
    /// Default handler for this logical operation.
    /// </summary>
    /// <Param name="p">The operation context.</Param>
    public void FE(hKf p)
    {
      J(p);
      string idstring = yX.GG(Y.b().hm(), "internalid");
      Ame[] objids = qmf.TT(Y.b().hm(), "internalid");
      string rtsidstring = yX.GG(Y.b().hm(), "scriptid");
      Ame[] rtsobjids = qmf.TT(Y.b().hm(), "scriptid");
      // All four lookups being null means no filter, so every reference is first fetched with
      // includeinactives "false".
      if ((idstring == null) && (objids == null) && (rtsidstring == null) && (rtsobjids == null))
      {
        dhh.PP("customizationtype", "customSegment");
        dhh.PP("includeinactives", "false");
        C.Clear();
        d(new qye(), p, dhh, this);
        // jK is called on the four keys before any "#"-suffixed reference values are added.
        dhh.jK("basereftype");  
        dhh.jK("type");  
        dhh.jK("internalid");
        dhh.jK("scriptid");
        for(int i=0;i < C.C();i++) 
        {
          qeR item = C.f(i);
          dhh.PP("basereftype#", "CustomizationRef" );
          dhh.PP("type#", "customSegment" );
          dhh.PP("internalid#", item.jQ("customizationref_internalid"));
          dhh.PP("scriptid#", item.jQ("customizationref_scriptid"));          
          // At i = 999, 1999 and so on, getSearchType runs and jK is called on the four keys
          // again. With 2500 rows this gives calls after rows 1000 and 2000.
          if((i+1)%1000==0)
          {
            getSearchType();
            dhh.jK("basereftype");  
            dhh.jK("type");  
            dhh.jK("internalid");
            dhh.jK("scriptid");
          }//if
        }//for
        // The final call covers the remainder and runs only when dhh.jh("basereftype") is above
        // zero.
        if (dhh.jh("basereftype") > 0)
          getSearchType();
      }//if
      else
      {
        // size counts the references to send. It is 1 for a single or empty internalid. Otherwise
        // it is the number of objids entries, counting entries that add no value.
        int size = 1;
        if((idstring == null) && (objids == null))
          dhh.PP("internalid", "");
        else if (idstring != null)
          dhh.PP("internalid", idstring);
        else
        {
          size = 0;
          for(int i=0;i < objids.Length;i++) 
          {
            size++;
            if((objids[i] is Ayt) && (((Ayt)objids[i]).BU().QE(null)!=null))
              dhh.PQ("internalid", ((Ayt)objids[i]).BU().QE(null));
          }//for
        }//else
        // Script ids are added the same way but do not change size.
        if((rtsidstring == null) && (rtsobjids == null))
          dhh.PP("scriptid", "");
        else if (rtsidstring != null)
          dhh.PP("scriptid", rtsidstring);
        else
        {
          for(int i=0;i < rtsobjids.Length;i++) 
          {
            if((rtsobjids[i] is Ayt) && (((Ayt)rtsobjids[i]).BU().QE(null)!=null))
              dhh.PQ("scriptid", ((Ayt)rtsobjids[i]).BU().QE(null));
          }//for
        }//else
        // size is raised to at least 1, so there is always one basereftype and type pair. For
        // example, three objids give three pairs.
        if (size == 0)
          size = 1;
        for(int i=0; i < size ; i++)
        {
          dhh.PQ("basereftype", "CustomizationRef" );
          dhh.PQ("type", "customSegment" );
        }
        getSearchType();
      }//else
    }

    /// <summary>
    /// C.Clear runs before qyq is sent on this.c with dhh. Each returned row is then written to
    /// this.c under fixed keys, with one this.c.yK call per row.
    /// </summary>
    private void getSearchType() 
    {
      C.Clear();
      d(new qyq(), this.c, dhh, this);
      for(int i=0;i < C.C();i++) 
      {
        qeR item = C.f(i);
        this.c.NB("internalid", item.jQ("searchrow_internalid"));      
        this.c.NB("scriptid", item.jQ("scriptid"));      
        this.c.NB("Label", item.jQ("label"));      
        this.c.NB("RecordType_InternalId", item.jQ("recordtype_internalid"));      
        this.c.NB("RecordType_Name", item.jQ("recordtype_name"));      
        this.c.NB("recordscriptid", item.jQ(""));      
        this.c.NB("fieldtype", item.jQ("fieldtype"));      
        this.c.NB("isinactive", item.jQ("isinactive"));      
        this.c.NB("showinlist", item.jQ("showinlist"));      
        this.c.NB("hasglimpact", item.jQ("hasglimpact"));      
        this.c.NB("ismandatory", item.jQ("ismandatory"));
        this.c.yK();
      }
    }

    ///<summary>
    /// Adds a row received from the service to the buffered rows.
    ///</summary>
    ///<Param name="rowInfo">The received row.</param>
    public void GT(qeR rowInfo)
    {
      C.Add(rowInfo);
    }
  }//Handler class
}

/*
 * Lists custom record types. With no internalid or scriptid criteria, every customization
 * reference of type customRecordType is fetched first with qye. Details are then requested through
 * getSearchType after each 1000th reference and once for the remainder. With criteria, one
 * reference is built per internalid entry and a single getSearchType call is made. Rows arrive
 * through GT into C, which both requests share, and getSearchType writes each detail row to
 * this.c.
 */
using System.Data.SqlTypes;

namespace dno230Y
{
    /// <summary>
    /// Handler class for custom record types.
    /// </summary>
    internal class qmV : qmf , Vc, Aey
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
      // No criteria of either kind means every reference is fetched first, with includeinactives
      // "false".
      if ((idstring == null) && (objids == null) && (rtsidstring == null) && (rtsobjids == null))
      {
        dhh.PP("customizationtype", "customRecordType");
        dhh.PP("includeinactives", "false");
        C.Clear();
        d(new qye(), p, dhh, this);
        // jK is called on the four keys before the "#"-suffixed values of each reference are
        // added.
        dhh.jK("basereftype");  
        dhh.jK("type");  
        dhh.jK("internalid");
        dhh.jK("scriptid");
        for(int i=0;i < C.C();i++) 
        {
          qeR item = C.f(i);
          dhh.PP("basereftype#", "CustomizationRef" );
          dhh.PP("type#", "customRecordType" );
          dhh.PP("internalid#", item.jQ("customizationref_internalid"));
          dhh.PP("scriptid#", item.jQ("customizationref_scriptid"));          
          // At i = 999, 1999 and so on, the collected references are sent and jK is called on the
          // four keys again. With 1500 rows this gives one call here and one after the loop.
          if((i+1)%1000==0)
          {
            getSearchType();
            dhh.jK("basereftype");  
            dhh.jK("type");  
            dhh.jK("internalid");
            dhh.jK("scriptid");
          }//if
        }//for
        // The remainder is sent only when dhh.jh("basereftype") is above zero.
        if (dhh.jh("basereftype") > 0)
          getSearchType();
      }//if
      else
      {
        // size is 1 for an empty or single internalid. For an objids array it is the array length,
        // even for entries that add no value.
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
        // Script ids are added in the same way but leave size unchanged.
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
        // size is raised to at least 1, and one basereftype and type pair is added per counted id.
        if (size == 0)
          size = 1;
        for(int i=0; i < size ; i++)
        {
          dhh.PQ("basereftype", "CustomizationRef" );
          dhh.PQ("type", "customRecordType" );
        }
        getSearchType();
      }//else
    }

    private void getSearchType() 
    {
      // These ten names match the row fields read into the "...Aggregate" keys below. For example,
      // row field "childrenList" is written as "childrenListAggregate".
      dhh.PP("listnames", "childrenList,formsList,linksList,managersList,onlineFormsList,parentsList,permissionsList,sublistsList,tabsList,translationsList");
      // GT appends to C and the loop below reads all of C, so C.Clear runs before qyq is sent.
      C.Clear();
      d(new qyq(), this.c, dhh, this);
      for(int i=0;i < C.C();i++) 
      {
        qeR item = C.f(i);
        this.c.NB("internalid", item.jQ("searchrow_internalid"));      
        this.c.NB("scriptid", item.jQ("scriptid"));      
        // The row field "recordName" is written under the key "Name".
        this.c.NB("Name", item.jQ("recordName"));      
        this.c.NB("accessType", item.jQ("accessType"));      
        this.c.NB("allowAttachments", item.jQ("allowAttachments"));      
        this.c.NB("allowNumberingOverride", item.jQ("allowNumberingOverride"));      
        this.c.NB("allowQuickSearch", item.jQ("allowQuickSearch"));      
        this.c.NB("description", item.jQ("description"));      
        this.c.NB("disclaimer", item.jQ("disclaimer"));      
        // The row field is "enableDle", while the key written is "enableInlineEditing".
        this.c.NB("enableInlineEditing", item.jQ("enableDle"));
        this.c.NB("enableMailMerge", item.jQ("enableMailMerge"));      
        this.c.NB("enableNameTranslation", item.jQ("enableNameTranslation"));      
        this.c.NB("enableNumbering", item.jQ("enableNumbering"));      
        this.c.NB("includeName", item.jQ("includeName"));      
        this.c.NB("isAvailableOffline", item.jQ("isAvailableOffline"));      
        this.c.NB("isInactive", item.jQ("isInactive"));      
        this.c.NB("isNumberingUpdateable", item.jQ("isNumberingUpdateable"));      
        this.c.NB("isOrdered", item.jQ("isOrdered"));      
        this.c.NB("numberingCurrentNumber", item.jQ("numberingCurrentNumber"));      
        this.c.NB("numberingInit", item.jQ("numberingInit"));      
        this.c.NB("numberingMinDigits", item.jQ("numberingMinDigits"));      
        this.c.NB("numberingPrefix", item.jQ("numberingPrefix"));      
        this.c.NB("numberingSuffix", item.jQ("numberingSuffix"));      
        this.c.NB("owner_internalid", item.jQ("owner_internalid"));      
        this.c.NB("owner_name", item.jQ("owner_name"));      
        this.c.NB("showCreationDate", item.jQ("showCreationDate"));      
        this.c.NB("showCreationDateOnList", item.jQ("showCreationDateOnList"));      
        this.c.NB("showId", item.jQ("showId"));      
        this.c.NB("showLastModified", item.jQ("showLastModified"));      
        this.c.NB("showLastModifiedOnList", item.jQ("showLastModifiedOnList"));      
        this.c.NB("showNotes", item.jQ("showNotes"));      
        this.c.NB("showOwner", item.jQ("showOwner"));      
        this.c.NB("childrenListAggregate", item.jQ("childrenList"));      
        this.c.NB("formsListAggregate", item.jQ("formsList"));      
        this.c.NB("linksListAggregate", item.jQ("linksList"));      
        this.c.NB("managersListAggregate", item.jQ("managersList"));      
        this.c.NB("onlineFormsListAggregate", item.jQ("onlineFormsList"));      
        this.c.NB("parentsListAggregate", item.jQ("parentsList"));      
        this.c.NB("permissionsListAggregate", item.jQ("permissionsList"));      
        this.c.NB("sublistsListAggregate", item.jQ("sublistsList"));      
        this.c.NB("tabsListAggregate", item.jQ("tabsList"));      
        this.c.NB("translationsListAggregate", item.jQ("translationsList"));
        // Called once per row, after all of that row's values have been passed to this.c.NB.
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

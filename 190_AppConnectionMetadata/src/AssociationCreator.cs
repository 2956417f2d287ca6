/*
 * Builds the request that links an existing source entity to an existing target entity through a
 * navigation property. Execute calls CD on the query and then BuildAssociation. BuildAssociation
 * checks two provider capabilities and reads the source table's metadata to get its key type and
 * the navigation column's target table. It reads that table's metadata for the destination key
 * type, then fills dji with the source id, destination id, navigation name and method before
 * passing an AssociationRequest to query.UY. When the nested "query" object passes bp(), no
 * completion callback is given and success is reported right away.
 */
using System;

using App.ConnectionMetadata;

namespace App.ConnectionMetadata
{
//' <summary> 
//' The class for creating an association (Insert Links).
//' </summary>
internal class AssociationCreator : OperationHelper, IBatchWriter, ICompletionCallback
{

public string EmptyContent()
{
    string result = "";

    return result;
} // EmptyContent


/// <summary>
/// Prepares the request by analyzing the query and generating the action used to retrieve data remotely.
/// </summary>
/// <param name="query">The query instance containing the filter to analyze.</param>
public void Execute(IRequestContext query)
{
    // CD must run first: BuildAssociation reads the instance fields djq, djh, dji and djj as they
    // stand after that call.
    CD(query);
		
    this.BuildAssociation(query);
} // Execute


/// <summary>
/// Prepares the request to create a single association remotely.
/// </summary>
/// <param name="query">The query instance containing the filter to analyze.</param>
public void BuildAssociation(IRequestContext query)
{
    bool isInsertQuery = djq.ix(ProviderCapabilities.y);
    bool useInsertAction = djq.ix(ProviderCapabilities.v);

    // Both capability checks must pass. If either fails, nothing is written to dji and the
    // exception from ExceptionFactory.w is thrown.
    if (!(isInsertQuery && useInsertAction))
    {
        throw ExceptionFactory.w("CreateAssociation", "The provider does not allow the \"{0}\" operation.", new object[] { "CreateAssociation" });
    }

    // The source table name comes from djh, while the navigation property name and the ids come
    // from the query.
    string tableName = djh.xx("fromtable");
    EntityLink[] metadata = MetadataHelper.m((IMetadataProvider)djq, tableName);
    string primaryColumnType = "";
    string referenceColumnType = "";
    string referenceColumnsetName = query.xx("tonavigationproperty");
    bool isCollection = false;

    // Every column is scanned. Any column passing jv() supplies the source key type. The
    // navigation column whose internal name matches the requested property supplies the target
    // table and the collection flag. If several columns match, the last one wins.
    for (int i = 0; i < metadata.Length; i++)
    {
        if (metadata[i].jv())
        {
            primaryColumnType = metadata[i].sW("other:internaldatatype");
        }
        else if (KeywordValidator.sy(metadata[i].sW("other:isnavigation"), false) && KeywordValidator.sU(metadata[i].sW("other:internalcolumnname"), referenceColumnsetName))
        {
 	        referenceColumnType = metadata[i].sW("other:navgationreftable");
            isCollection = KeywordValidator.sy(metadata[i].sW("other:naviscollection"), false);
        }
    } // for

    // When djj fails the KeywordValidator.Wv check, it is replaced by dji's "url" entry, so both
    // URIs below start from that value.
    if (KeywordValidator.Wv(djj))
    {
        djj = dji.DU("url");
    }

    // If no navigation column matched, referenceColumnType keeps its initial value and this check
    // throws a 500 error before any URI is built.
    if (KeywordValidator.Wv(referenceColumnType))
    {
        throw new ODataOperationException("500", "Unable to perform an association on [" + referenceColumnsetName + "]. Could not identify a matching EntitySet to reference the existing entity from.");
    }

    // With UseBaseUrl set, both URIs come from OperationHelper.pO. Otherwise the table name is
    // appended directly to djj, so "svc/" and "Orders" give "svc/Orders".
    string referenceUri = (this.UseBaseUrl) ? OperationHelper.pO(djj, referenceColumnType, query, this.SkipValidation) : (djj + referenceColumnType);
    string baseUri = (this.UseBaseUrl) ? OperationHelper.pO(djj, tableName, query, this.SkipValidation) : (djj + tableName);

    // The destination key type falls back to "Edm.String" only when reading the target table's
    // columns fails with exactly the "Unable to retrieve columns" message for that table. Any
    // other ODataOperationException is rethrown.
    try
    {
        metadata = MetadataHelper.m((IMetadataProvider)djq, referenceColumnType);

        for (int i = 0; i < metadata.Length; i++)
        {
            if (metadata[i].jv())
            {
                this.DestinationKeyType = metadata[i].sW("other:internaldatatype");
                break;
            } // if
        } // for
    }
    catch (ODataOperationException ex)
    {
        string str = KeywordValidator.Qr(ex);

        if (KeywordValidator.sU(str, ExceptionFactory.J("Unable to retrieve columns for table [{0}].", new object[] { referenceColumnType })))
        {
            this.DestinationKeyType = "Edm.String";
        }
        else
            throw;
    } // try-catch

    // The "convertdatetimetogmt" setting is read first. Only when it is false does the
    // "ConvertToGMT" setting decide the value.
    bool convertToGMT = (djq.pi("convertdatetimetogmt", false)) ? djq.pi("convertdatetimetogmt", false) : djq.pi("ConvertToGMT", false);
    double odataVersion = r();

    // The value from r() is stored with ',' replaced by '.', so a culture that prints "4,01" still
    // yields "4.01".
    dji.nY("odataversion", r().ToString().Replace(',', '.'));

    k(dji, MetadataHelper.y(query, tableName, this.SkipValidation));

    // An explicit UrlId is used as the sourceid unchanged. Otherwise the sourceid is baseUri + "("
    // + formatted fromid + ")/", so "svc/Orders" with a formatted key of 5 gives "svc/Orders(5)/".
    if (KeywordValidator.Wv(query.xx("UrlId")) == false)
    {
        dji.nY("sourceid", query.xx("UrlId"));
    }
    else
    {
        dji.nY("sourceid", baseUri + "(" + FormatKey(primaryColumnType, query.xx("fromid"), odataVersion, "", convertToGMT, Q(), m(), N(), "", true) + ")/");
    }

    dji.nY("destinationentityset", referenceColumnsetName);

    // The destination id is built the same way from ToUrlId, or from referenceUri and toid
    // formatted with DestinationKeyType.
    if (KeywordValidator.Wv(query.xx("ToUrlId")) == false)
    {
        dji.nY("destinationid", query.xx("ToUrlId"));
    }
    else
    {
        dji.nY("destinationid", referenceUri + "(" + FormatKey(this.DestinationKeyType, query.xx("toid"), odataVersion, "", convertToGMT, Q(), m(), N(), "", true) + ")/");
    }

    // An explicit method from the query's Efo.aN entry is upper-cased. Otherwise only a
    // non-collection navigation gets "PUT", and for a collection no method is set here.
    if (KeywordValidator.Wv(query.xx(Efo.aN)) == false)
    {
        dji.nY("method", query.xx(Efo.aN).ToUpper());
    }
    else
    if (!isCollection)
    {
        dji.nY("method", "PUT");
    } // if else if
	
    IQueryContext queryFilter = (IQueryContext)query.xY("query");
    bool queryHasFilter = queryFilter != null && queryFilter.bp();

    // When the nested query passes bp(), null is passed as the callback and completion is
    // signalled here with Success set to "true". Otherwise this instance is the callback.
    query.UY(new AssociationRequest(), dji, (queryHasFilter) ? null : this);

    if (queryHasFilter)
    {
        query.ni("Success", "true");
        query.CA();
    }
} // BuildAssociation


/// <summary>
/// Passes every argument unchanged to ODataFormatter.J and returns its result.
/// </summary>
public string FormatKey(string inputColumnType, string columnOutputValue, double odataVersion, string enumTypeName, bool convertToGMT, string dateTimeLiteral, string dateLiteral, string timeLiteral, string schemaName, bool asLiteral)
{
    string response = ODataFormatter.J(inputColumnType, columnOutputValue, odataVersion, enumTypeName, convertToGMT, dateTimeLiteral, dateLiteral, timeLiteral, schemaName, asLiteral);

    return response;
}


public void HandleCancel(ChangeResponse connection)
{
    djh.CA();
} // HandleCancel


/// <summary>
/// Passed to OperationHelper.pO and MetadataHelper.y when URIs and table metadata are built.
/// </summary>
protected internal bool SkipValidation = false;

/// <summary>
/// Chooses between OperationHelper.pO and plain concatenation onto djj when building both URIs.
/// </summary>
protected internal bool UseBaseUrl = true;

/// <summary>
/// Set by BuildAssociation from the target table's jv() column, or to "Edm.String" on the fallback,
/// and then used to format the destination key.
/// </summary>
protected internal string DestinationKeyType = "";


} // AssociationCreator



}

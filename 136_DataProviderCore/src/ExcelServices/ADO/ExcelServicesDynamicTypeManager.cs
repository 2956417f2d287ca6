/*
 * Holds static lookup tables and builds request pipelines: the static constructor fills the
 * special-column attribute directory and maps upper-case operation keys to the query,
 * column-listing and table-listing operation types, and CreateHandlerChain wraps an HTTP transport
 * in retry, optional cookie authentication and logging handlers.
 */
using System;

using MelmeTro;
using System.Collections.Generic;

namespace ExcelServices.ADO
{
internal class ExcelServicesDynamicTypeManager {
  public static LinkedHashMapDesigner<string, Type> reflectionCache = new LinkedHashMapDesigner<string,Type>();
  public static LinkedHashMapDesigner<string, Type> connectionTypes = null;

  public static SpecialAttributesDirectory specialCols=null;

  public static IRequestHandler CreateHandlerChain(RequestSettings settings, AuthenticationScheme scheme)
  {
    // Each handler gets the next inner one when it is built, so logging is outermost and transport
    // innermost, with cookie authentication placed outside retry only for the cookie scheme.
    IRequestHandler transport = new HttpTransportHandler(settings, null);
    IRequestHandler retry = new RetryHandler(settings, transport);
    if (scheme == AuthenticationScheme.Cookie)
    {
      IRequestHandler auth = new CookieAuthenticationHandler(settings, retry);
      return new LoggingHandler(settings, auth);
    }
    return new LoggingHandler(settings, retry);
  }

	 static ExcelServicesDynamicTypeManager()
	 {
	    specialCols = new SpecialAttributesDirectory();
	    specialCols.Put(SpecialAttribute.COUNT, new String[]{"COUNT"});
	    specialCols.Put(SpecialAttribute.HREF, ColumnNames.Href);
	    specialCols.Put(SpecialAttribute.ISHREFLOCAL, false);
	    specialCols.Put(SpecialAttribute.HREFPARAMS, new String[]{"Url","User","File"});
	    specialCols.Put(SpecialAttribute.QUERYABLE, true);
	    specialCols.Put(SpecialAttribute.OPTIONS, typeof(ExcelServicesEntityConfigOptions));

	    //Select
	    reflectionCache.Put("MELMETRO.EXCELSERVICESADOOPS.QUERY", typeof(ExcelServicesQueryOps));
	    //List Columns
	    reflectionCache.Put("MELMETRO.EXCELSERVICESADOOPS.LISTCOLUMNS", typeof(ExcelServicesListColumnOps));
	    //List Tables
	    reflectionCache.Put("MELMETRO.EXCELSERVICESADOOPS.LISTTABLES", typeof(ExcelServicesListTableOps));
	  }
}
}

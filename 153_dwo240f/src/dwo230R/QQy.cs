/*
 * Holds the paging state for one REST query and converts it between request attributes and
 * rows@next values. The constructor takes the first paging style found among pageurlpath,
 * pageoffsetparam, pagenumberparam and pagetokenpath, checks its companion attributes, and
 * classifies each configured location by its prefix. setNextPageInputInfo loads the position
 * carried by the rows@next input and resets the row counter, which setVars then writes into the
 * outgoing request and setNextPageValue advances row by row. setNextPageElementLocation and
 * hasMorePages handle the response side, mapping the next token, url or hasmore flag into item
 * attributes and reading the flag back.
 */
using System;
using MelmeTro;

namespace dwo230R {
  /// <summary>
  /// This class provides an abstraction of paging mechanisms.
  /// Different paging mechanisms are commonly seen in different API implementations.
  /// </summary>
  internal sealed class QQy {
    // paging types
    private const int NoneT = 0;
    /// <summary>
    /// Codes stored in pageType; with NoneT the per-page methods return without changes and
    /// hasMorePages returns false.
    /// </summary>
    private const int OFFSETPARAM = 1;
    private const int TOKEN = 2;
    private const int PAGENUMBERPARAM = 3;
    private const int URLBODY = 4;

    // value location types
    private const int ROW = 0;
    /// <summary>
    /// Codes returned by GetValueLocationType; QUERYSTRING below shares the value 0 with ROW, so a
    /// plain parameter name classified as ROW is written to the query string by setVarLocation.
    /// </summary>
    private const int JSONPATH = 1;
    private const int MAP = 2;
    private const int HEADER = 3;

    // variable location types
    private const int QUERYSTRING = 0;

    /// <summary>
    /// nextPageUrlXpath is the response location of the next url or token, pageOffsetNextName is
    /// the request parameter for offset, page number or token and, for URL paging, later caches the
    /// base URL, and nextOffset is the configured start value.
    /// </summary>
    private string nextPageUrlXpath;
    private string pageOffsetNextName;
    private string pageSizeParam;
    private int nextOffset;

    //new next page url or token returned with the current page.
    private string nextPageUrl;

    // location of the indicator telling whether more pages are available
    private string pageMoreXpath;
    /// <summary>
    /// Meaningful only when pageMoreXpath is set.
    /// </summary>
    private int hasMoreLocationType;

    // type of location of the paging token or url to next.
    private int nextPageParamLocType;

    // page size passed in by the caller
    private int requestedPageSize;

    public int getOperationType() {
      int ret = pageType;
      return ret;
    }

    /// <summary>
    /// Determines whether another page should be requested.
    /// Clears rows@next when the hasmore indicator reports that no pages remain.
    /// </summary>
    public bool hasMorePages(RSBItem item) {
      // With a hasmore path, a header location is read from the item attribute named by the full
      // path, while every other location is read from hasmorepages, the name the response mappings
      // below assign; an RSBException while reading is ignored and the type rules below decide.
      if (!KK.aG(pageMoreXpath)) {
        try {
          if (hasMoreLocationType == HEADER) {
            if (!KK.Rk(item.GetAttr(pageMoreXpath), true)) {
              item.SetAttr("rows@next", (string)null);
              return false;
            }
          } else {
            if (!KK.Rk(item.GetAttr("hasmorepages"), true)) {
              item.SetAttr("rows@next", (string)null);
              return false;
            }
          }
        } catch (RSBException) {
        }
      }

      // Unless the flag reported no more pages, only header-sourced URL paging, offset paging and
      // page-number paging continue; TOKEN and NoneT return false.
      if (pageType == URLBODY) {
        return nextPageParamLocType == HEADER;
      }
      return pageType == OFFSETPARAM || pageType == PAGENUMBERPARAM;
    }

    /// <summary>
    /// rowsOnCurrentPage counts rows since setNextPageInputInfo last reset it; pageSize is the
    /// configured size, possibly capped by the expected result size.
    /// </summary>
    private int pageType = NoneT;
    private int rowsOnCurrentPage = 0;
    private int pageSize;


    // location type of the page size parameter
    private int outputPageSize;

    // current offset or page number
    private int rowsReturned = 0;
    private int expectedResultSize;

    /// <summary>
    /// Creates a paging utility given the paging info
    /// </summary>
    /// <param name="pagingInfo">Item holding the paging attributes.</param>
    /// <param name="rSize">Expected result size, or 0 when unknown.</param>
    /// <param name="inPSize">Requested page size, or 0 when unknown.</param>
    public QQy(RSBItem pagingInfo, int rSize, int inPSize) {
      parsePagingInfo(pagingInfo, rSize, inPSize);
      findInputLocations();
    }

    private void parsePagingInfo(RSBItem pagingInfo, int rSize, int inPSize) {
      // Negative sizes are stored as 0, so later checks only need to test for 0.
      if (rSize > 0) {
        expectedResultSize = rSize;
      } else {
        expectedResultSize = 0;
      }
      if (inPSize > 0) {
        requestedPageSize = inPSize;
      } else {
        requestedPageSize = 0;
      }
      // general logic to see if any can be set regardless of type
      if (!KK.aG(pagingInfo.GetAttr("hasmorepath"))) {
        pageMoreXpath = pagingInfo.GetAttr("hasmorepath");
        hasMoreLocationType = GetValueLocationType(pageMoreXpath);
      }

      // determine which paging type is being requested.
      // Only one of the recognized attributes should have a value
      if (!KK.aG(pagingInfo.GetAttr("pageurlpath"))) {
        // The branches stop at the first style present, in the order pageurlpath, pageoffsetparam,
        // pagenumberparam, pagetokenpath; attributes of later styles are ignored.
        pageType = URLBODY;
        nextPageUrlXpath = pagingInfo.GetAttr("pageurlpath");
        // For URL paging the size is stored only when both pagesize and pagesizeparam are present;
        // otherwise pageSize stays 0 and setVars never sends it.
        if (!KK.aG(pagingInfo.GetAttr("pagesize"))) {
          if (!KK.aG(pagingInfo.GetAttr("pagesizeparam"))) {
            pageSize = KK.Rs(pagingInfo.GetAttr("pagesize"), 0);
            pageSizeParam = pagingInfo.GetAttr("pagesizeparam");
          }
        }
        return;

      } else if (!KK.aG(pagingInfo.GetAttr("pageoffsetparam"))) {

        pageType = OFFSETPARAM;
        // The value is a name, optionally followed by a semicolon and a start value that goes
        // through KK.Rs with fallback 1; with no start value the offset starts at 0.
        string[] test = KK.ak(pagingInfo.GetAttr("pageoffsetparam"), ";");
        pageOffsetNextName = test[0];
        if (test.Length > 1) {
          nextOffset = KK.Rs(test[1], 1);
        } else {
          nextOffset = 0;
        }
        pageSizeParam = pagingInfo.GetAttr("pagesizeparam");
        pageSize = KK.Rs(pagingInfo.GetAttr("pagesize"), 0);

        // override the page size with max results in case page size is bigger..
        if (rSize > 0 && pageSize > rSize && !KK.aG(pageSizeParam)) {
          pageSize = rSize;
        }

        // A zero size is rejected because setNextPageValue compares the row count with pageSize to
        // decide when a page is full.
        if (pageSize == 0) {
          throw new RSBException("PagingInfo", "pagesize must be set to an integer greater than 0 representing the page size if pageoffsetparam is set.");
        }

        if (pageOffsetNextName.Length < 1) {
          throw new RSBException("PagingInfo", "pageoffsetparam must be the name of the api query parameter for specifying the offset.");
        }

        return;
      } else if (!KK.aG(pagingInfo.GetAttr("pagenumberparam"))) {


        pageType = PAGENUMBERPARAM;

        string[] test = KK.ak(pagingInfo.GetAttr("pagenumberparam"), ";");
        pageOffsetNextName = test[0];
        if (test.Length > 1) {
          nextOffset = KK.Rs(test[1], 1);
        } else {
          // Page numbering starts at 1 unless a start value follows the semicolon.
          nextOffset = 1;
        }
        pageSizeParam = pagingInfo.GetAttr("pagesizeparam");
        pageSize = KK.Rs(pagingInfo.GetAttr("pagesize"), 0);

        // The size is required only when a size parameter must be sent; with pageSize 0,
        // setNextPageValue moves on after any page that has rows.
        if (!KK.aG(pageSizeParam) && pageSize == 0) {
          throw new RSBException("PagingInfo", "pagesize must be set to the desired page size if pagesizeparam is set.");
        }

        return;
      } else if (!KK.aG(pagingInfo.GetAttr("pagetokenpath"))) {

        // Token paging needs both the request parameter name and the response path; either one
        // alone throws, here or in the final branch.
        if (KK.aG(pagingInfo.GetAttr("pagetokenparam"))) {
          throw new RSBException("PagingInfo", "pagetokenpath must be accompanied by pagetokenparam which specifies the query parameter name of the paging token input.");
        }


        pageType = TOKEN;
        pageOffsetNextName = pagingInfo.GetAttr("pagetokenparam");
        nextPageUrlXpath = pagingInfo.GetAttr("pagetokenpath");

        if (pageOffsetNextName.Length < 1) {
          throw new RSBException("PagingInfo", "pagetokenparam must contain the query parameter name of the page token input.");
        }
        if (nextPageUrlXpath.Length < 1) {
          throw new RSBException("PagingInfo", "pagetokenpath must contain the xpath of the paging token output.");
        }

        return;

      } else if (!KK.aG(pagingInfo.GetAttr("pagetokenparam")) && KK.aG(pagingInfo.GetAttr("pagetokenpath"))) {
        throw new RSBException("PagingInfo", "pagetokenparam must be accompanied by pagetokenpath which specifies the xpath of the paging token output.");
      }
    }


    private int GetValueLocationType(string pageLocToken) {
      // Example: /items/next and $.meta.next give JSONPATH, header:X-More gives HEADER, a value
      // starting with { gives MAP, and a bare name such as offset gives ROW.
      if (pageLocToken.StartsWith("/") || pageLocToken.StartsWith("$.")) {
        return JSONPATH;
      }

      if (pageLocToken.StartsWith("header:")) {
        return HEADER;
      }

      if (pageLocToken.StartsWith("{")) {
        return MAP;
      }

      return ROW;
    }

    private void findInputLocations() {
      // The next-page parameter's location comes from the request parameter name when one exists,
      // otherwise from the response path; URL paging has only the path at this point, so
      // header:Link yields HEADER.
      if (pageType == NoneT) {
        return;
      }
      if (!KK.aG(pageOffsetNextName)) {
        nextPageParamLocType = GetValueLocationType(pageOffsetNextName);
      } else if (!KK.aG(nextPageUrlXpath)) {
        nextPageParamLocType = GetValueLocationType(nextPageUrlXpath);
      }

      if (!KK.aG(pageSizeParam)) {
        outputPageSize = GetValueLocationType(pageSizeParam);
      }
    }

    /// <summary>
    /// Maps the paging token or next page url, and the hasmore indicator, to the response attributes.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="hasMoreIsSetInline"></param>
    private void getOutputToken(RSBItem context, bool hasMoreIsSetInline) {
      // Inline, a path starting with / is mapped as an element path and any other path as a row
      // column alias, both feeding rows@next.
      if (hasMoreIsSetInline) {
        if (nextPageUrlXpath.StartsWith("/")) {
          context.SetAttr("elementmappath#", nextPageUrlXpath);
          context.SetAttr("elementmapname#", "rows@next");

        } else {
          context.SetAttr("rowcolumnmapname#", "rows@next");
          context.SetAttr("rowcolumnmapalias#", nextPageUrlXpath);
        }

        if (!KK.aG(pageMoreXpath)) {

          if (this.hasMoreLocationType == HEADER) {
            // The 7 passed to jNR.C equals the length of the header: prefix that
            // GetValueLocationType tests for, here and in the other pushresponseheader# calls.
            context.SetAttr("pushresponseheader#", jNR.C(pageMoreXpath, 7));

          } else if (this.hasMoreLocationType == JSONPATH) {

            context.SetAttr("elementmappath#", pageMoreXpath);
            context.SetAttr("elementmapname#", "hasmorepages");

          } else {

            context.SetAttr("rowcolumnmapname#", "hasmorepages");
            context.SetAttr("rowcolumnmapalias#", pageMoreXpath);
          }
        }
      } else {
        // Outside inline mode the next token is always mapped as an element path, and so is the
        // hasmore flag for every non-header location, including ROW and MAP.
        context.SetAttr("elementmappath#", nextPageUrlXpath);
        context.SetAttr("elementmapname#", "rows@next");
        if (!KK.aG(pageMoreXpath)) {
          if (hasMoreLocationType == HEADER) {
            context.SetAttr("pushresponseheader#", jNR.C(pageMoreXpath, 7));
          } else {
            context.SetAttr("elementmappath#", pageMoreXpath);
            context.SetAttr("elementmapname#", "hasmorepages");
          }
        }
      }
    }

    /// <summary>
    /// Maps the hasmore indicator to the response attributes for offset and page number paging.
    /// </summary>
    private void getOutputRowCount(RSBItem context, bool hasMoreIsSetInline) {
      // Only the hasmore flag is mapped here; for offset, page-number and header-based URL paging,
      // rows@next is computed by setNextPageValue instead.
      if (!KK.aG(pageMoreXpath)) {
        if (this.hasMoreLocationType == HEADER) {
          context.SetAttr("pushresponseheader#", jNR.C(pageMoreXpath, 7));

        } else if (this.hasMoreLocationType == JSONPATH) {

          context.SetAttr("elementmappath#", pageMoreXpath);
          context.SetAttr("elementmapname#", "hasmorepages");

        } else if (hasMoreIsSetInline) {

          // ROW and MAP locations use a row column alias only in inline mode and otherwise fall
          // back to an element path.
          context.SetAttr("rowcolumnmapname#", "hasmorepages");
          context.SetAttr("rowcolumnmapalias#", pageMoreXpath);

        } else {
          context.SetAttr("elementmappath#", pageMoreXpath);
          context.SetAttr("elementmapname#", "hasmorepages");
        }
      }
    }

    /// <summary>
    /// Sets the response attributes that locate the next page information for the current paging type.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="hasMoreIsSetInline"></param>
    public void setNextPageElementLocation(RSBItem context, bool hasMoreIsSetInline) {
      switch (pageType) {
        case TOKEN:
          // Token and URL paging cannot map the next value without the response path, so both
          // throw here.
          if (KK.aG(nextPageUrlXpath)) {
            throw new RSBException("PagingInfo", "The path to the paging token has not been set. This is set via pagetokenout for the rows@next attribute.");
          }
          getOutputToken(context, hasMoreIsSetInline);
          break;
        case OFFSETPARAM:
          getOutputRowCount(context, hasMoreIsSetInline);
          break;
        case PAGENUMBERPARAM:
          getOutputRowCount(context, hasMoreIsSetInline);
          break;
        case URLBODY:
          if (KK.aG(nextPageUrlXpath)) {
            throw new RSBException("PagingInfo", "The path to the next page url has not been set. This is set via pageurlpath for the rows@next attribute.");
          }

          // URL paging with a JSON location reuses the token mapping; any other location is
          // handled as a header, pushed so that setNextPageValue can read the link value from the
          // attribute of that name.
          if (nextPageParamLocType == JSONPATH) {
            getOutputToken(context, hasMoreIsSetInline);
          } else {
            context.SetAttr("pushresponseheader#", jNR.C(nextPageUrlXpath, 7));
            getOutputRowCount(context, hasMoreIsSetInline);
          }
          break;
        default:
          return;
      }
    }

    //the url body response match returns everything with http, I try to break it off at the end..
    private string getNextPageFromBody(string urlBody) {
      // An empty result tells setNextPageValue that there is no further page.
      if (KK.aG(urlBody)) {
        return "";
      }
      // Entries are split at commas; the first entry containing ; rel="next" or ; rel='next' is
      // cut before that marker and ends the loop, and if none matches, the last entry is kept.
      string[] links = KK.mj(urlBody, true, ',');

      string nextLink = "";
      foreach (string link in links) {
        if (KK.mY(link, "; rel=\"next\"", false)) {
          nextLink = jNR.L(link, 0, link.IndexOf("; rel=\"next\""));
          break;
        } if (KK.mY(link, "; rel='next'", false)) {
          nextLink = jNR.L(link, 0, link.IndexOf("; rel='next'"));
          break;
        }
        nextLink = link;
      }
      if (KK.aG(nextLink)) {
        return "";
      }
      string foundLink = "";
      string[] patternStrs = {
        "((https?)://[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|])",
        "(/[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|])"
      };

      // Example: </items?page=2>; rel="next" becomes </items?page=2>, and because < and > fall
      // outside both character classes, the second pattern yields /items?page=2. Absolute http or
      // https links are tried first; within a pattern the last match wins.
      foreach (string patternStr in patternStrs) {
        System.Text.RegularExpressions.Regex R = new System.Text.RegularExpressions.Regex(patternStr);
        foreach (System.Text.RegularExpressions.Match m in R.Matches(nextLink)) {
          foundLink = m.ToString();
        }
        if (!KK.aG(foundLink)) {
          return foundLink;
        }

      }
      return foundLink;
    }

    /// <summary>
    /// This code will get invoked for each row.  If we are done
    /// then rows@next stays empty and that is how the driver will know to stop getting the next page
    /// </summary>
    /// <param name="context"></param>
    public void setNextPageValue(RSBItem context) {
      switch (pageType) {
        case TOKEN:
          throw new RSBException("HttpadoPager", "SetOutputOffset is not used  with TOKEN type ");
        case OFFSETPARAM:
          // Each row raises the count, and from the row where the count reaches pageSize,
          // rows@next is set to rowsReturned + pageSize; for example, offset 100 with pageSize 50
          // gives 150 from the 50th row on.
          rowsOnCurrentPage++;

          // With a known expected size, the value is also withheld when pageSize equals expected
          // minus rowsReturned minus requestedPageSize, for example 200 - 100 - 50 = 50 with
          // pageSize 50.
          if (!(rowsOnCurrentPage < pageSize || (expectedResultSize != 0 && (expectedResultSize <= 0 || pageSize == expectedResultSize - rowsReturned - requestedPageSize)))) {
            context.SetAttr("rows@next", KK.aM(this.rowsReturned + pageSize));
          }
          break;
        case PAGENUMBERPARAM:
          // With a page size, a full page moves to the next number, so page 3 with 25 rows per
          // page sets 4 at the 25th row; without one, the first row of a page sets the next number
          // if rows@next is still empty.
          if (pageSize > 0) {
            rowsOnCurrentPage++;

            if (rowsOnCurrentPage >= pageSize) {
              context.SetAttr("rows@next", KK.aM(rowsReturned + 1));
            }
          } else if (KK.aG(context.GetAttr("rows@next"))) {
            context.SetAttr("rows@next", KK.aM(rowsReturned + 1));
          }
          break;
        case URLBODY:
          // Only a header-sourced link is parsed row by row; a JSON-located URL reaches rows@next
          // through the mapping getOutputToken sets up.
          if (nextPageParamLocType != HEADER) {
            throw new RSBException("HttpadoPager", "SetOutputOffset is not used  with URL type passed via body");
          }
          // The header value is read from the item attribute named by the full configured path,
          // and an empty parse leaves rows@next untouched.
          string next = getNextPageFromBody(context.GetAttr(nextPageUrlXpath));
          if (!KK.aG(next)) {
            context.SetAttr("rows@next", next);
          }
          break;
        default:
          return;
      }
    }

    public void setNextPageInputInfo(RSBContext context) {
      // This needs to run before setVars and row counting, because it loads the position they use
      // and resets rowsOnCurrentPage.
      switch (pageType) {
        case TOKEN:
          nextPageUrl = context.GetInput("rows@next");
          break;
        case OFFSETPARAM:
          // A missing rows@next falls back through KK.Rs to requestedPageSize, and a resulting 0
          // is replaced by a positive configured start offset.
          this.rowsReturned = KK.Rs(context.GetInput("rows@next"), requestedPageSize);
          if (this.rowsReturned == 0 && nextOffset > 0) {
            this.rowsReturned = nextOffset;
          }
          rowsOnCurrentPage = 0;
          break;
        case PAGENUMBERPARAM:
          // Without rows@next the page number falls back to nextOffset, which is 1 unless a start
          // value was configured.
          this.rowsReturned = KK.Rs(context.GetInput("rows@next"), nextOffset);
          rowsOnCurrentPage = 0;
          break;
        case URLBODY:
          nextPageUrl = context.GetInput("rows@next");
          break;
        default:
          return;
      }
    }


    /// <summary>
    /// locType 0 covers both QUERYSTRING and ROW; an empty name skips the query pair, JSONPATH goes
    /// to QQl.A with the type code, and HEADER or MAP throw.
    /// </summary>
    private void setVarLocation(RSBItem context, string paramName, string paramValue, int locType, int varJavaType) {
      switch (locType) {
        case QUERYSTRING:
          if (!KK.aG(paramName)) {
            context.SetAttr("paramname#", paramName);
            context.SetAttr("paramvalue#", paramValue);
          }
          break;
        case JSONPATH:
          QQl.A(context, paramName, paramValue, varJavaType);
          break;
        default:
          throw new RSBException("httpadopager", "Paging location of " + locType + " not supported.");
      }
    }

    /// <summary>
    /// The four lists are parallel and read by one index, so each needs one entry per location;
    /// JSONPATH entries are gathered and passed to QQl.v in a single call after the loop, while
    /// query pairs are written at once.
    /// </summary>
    private void setVarLocationForCombined(RSBItem context, jNB<string> paramNames, jNB<string> paramValues, jNB<int> locTypes, jNB<int> javaTypes) {
      int i = -1;

      bool hasheaders = false;
      jNB<string> headerNames = new jNB<string>();
      jNB<string> headerValues = new jNB<string>();
      jNB<int> javaHeaderTypes = new jNB<int>();

      foreach (int locationType in locTypes) {
        i++;

        switch (locationType) {
          case QUERYSTRING:
            if (!KK.aG(paramNames.D(i))) {
              context.SetAttr("paramname#", paramNames.D(i));
              context.SetAttr("paramvalue#", paramValues.D(i));
            }
            break;
          case JSONPATH:
            hasheaders = true;
            headerNames.Add(paramNames.D(i));
            headerValues.Add(paramValues.D(i));
            javaHeaderTypes.Add(javaTypes.D(i));

            break;
          default:
            throw new RSBException("httpadopager", "Paging location of " + locationType + " not supported.");
        }
      }
      if (hasheaders) {
        QQl.v(context, headerNames, headerValues, javaHeaderTypes);
      }
    }

    /// <summary>
    /// Sets the paging variables of the next request for the current paging type.
    /// </summary>
    /// <param name="context"></param>
    public void setVars(RSBItem context) {
      switch (pageType) {
        case TOKEN:
          // Nothing is written until a token has been loaded from rows@next, so the first request
          // carries no token.
          if (!KK.aG(nextPageUrl)) {
            setVarLocation(context, pageOffsetNextName, nextPageUrl, nextPageParamLocType, GT<Gy>.X);
          }
          break;
        case OFFSETPARAM:
          // With a size parameter, the position and the size are sent together, for example offset
          // 150 and size 50; otherwise only the position is sent.
          if (!KK.aG(pageSizeParam)) {
            jNB<string> names = new jNB<string>();
            names.Add(pageOffsetNextName);
            jNB<string> values = new jNB<string>();
            values.Add(KK.aM(this.rowsReturned));
            jNB<int> locationTypes = new jNB<int>();
            locationTypes.Add(nextPageParamLocType);
            jNB<int> javatypes = new jNB<int>();
            javatypes.Add(GT<Gy>.e);
            names.Add(pageSizeParam);
            values.Add(KK.aM(pageSize));
            locationTypes.Add(outputPageSize);
            javatypes.Add(GT<Gy>.e);
            setVarLocationForCombined(context, names, values, locationTypes, javatypes);
          } else {
            setVarLocation(context, pageOffsetNextName, KK.aM(this.rowsReturned), nextPageParamLocType, GT<Gy>.e);
          }
          break;
        case PAGENUMBERPARAM:
          // Same as offset paging, with rowsReturned holding the page number instead of a row
          // offset.
          if (!KK.aG(pageSizeParam)) {
            jNB<string> names = new jNB<string>();
            names.Add(pageOffsetNextName);
            jNB<string> values = new jNB<string>();
            values.Add(KK.aM(this.rowsReturned));
            jNB<int> locationTypes = new jNB<int>();
            locationTypes.Add(nextPageParamLocType);
            jNB<int> javatypes = new jNB<int>();
            javatypes.Add(GT<Gy>.e);
            names.Add(pageSizeParam);
            values.Add(KK.aM(pageSize));
            locationTypes.Add(outputPageSize);
            javatypes.Add(GT<Gy>.e);
            setVarLocationForCombined(context, names, values, locationTypes, javatypes);
          } else {
            setVarLocation(context, pageOffsetNextName, KK.aM(this.rowsReturned), nextPageParamLocType, GT<Gy>.e);
          }
          break;
        case URLBODY:
          if (!(nextPageUrl == null)) {
            // The base URL is resolved once and cached in pageOffsetNextName, preferring the
            // baseuri attribute over a value KK.aM derives from uri, so later pages reuse it after
            // uri is overwritten below.
            if (this.pageOffsetNextName == null) {
              if (!KK.aG(context.GetAttr("baseuri"))) {
                this.pageOffsetNextName = context.GetAttr("baseuri");
              } else {
                string BU = context.GetAttr("uri");
                this.pageOffsetNextName = KK.aM(BU, true);
              }

            }
            // Unless the next URL starts with the cached base or passes the KK.mA checks, it is
            // combined with the base through KK.Rq to support relative links, and a failure is
            // rethrown naming both values.
            if (!(nextPageUrl.StartsWith(this.pageOffsetNextName) || KK.mA(nextPageUrl, "", true) || KK.mA(nextPageUrl, "", true))) {
              // support a relative url passed back in the body
              try {
                nextPageUrl = KK.Rq(this.pageOffsetNextName, nextPageUrl);
              } catch (Exception) {

                throw new RSBException("httpadopager", "failed to combine the base URL of " + this.pageOffsetNextName + " with the next page URL " + nextPageUrl);
              }

            }

            context.SetAttr("uri", nextPageUrl);

            // On follow-up pages the size is re-sent only when its location is neither ROW nor
            // MAP; on the first page, with no next URL, it is sent whenever pageSize is above 0
            // and a size parameter exists.
            if (!(KK.aG(pageSizeParam) || outputPageSize == ROW || outputPageSize == MAP)) {
              setVarLocation(context, pageSizeParam, KK.aM(pageSize), outputPageSize, GT<Gy>.e);
            }
          } else if (pageSize > 0) {
            if (!KK.aG(pageSizeParam)) {
              setVarLocation(context, pageSizeParam, KK.aM(pageSize), outputPageSize, GT<Gy>.e);
            }
          }

          break;
        default:
          break;
      }
    }
  }
}

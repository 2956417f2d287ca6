/*
 * Adds paging to REST requests. VEk reads a page size and offset from an index query, builds a VEP
 * from the item's paging attributes, and forwards calls to it. VEP knows five modes: 0 none, 1
 * offset parameter, 2 token, 3 page number and 4 next-page URL. It picks the mode from
 * pageurlpath, pageoffsetparam, pagenumberparam and pagetokenpath, in that order of precedence.
 * For each request, UpdateContext reads rows@next from the context and writes paging parameters
 * and response mappings onto the item. Each UpdateContextResults call counts one result row and
 * may set rows@next, and HasMoreResults decides whether another page follows.
 */
using System;

using MelmeTro;

namespace dwo240f
{
  class VEk
  {
    /// <summary>
    /// This stays null when the item is null. In that case every method does nothing and
    /// HasMoreResults returns false.
    /// </summary>
    private VEP _pagingInfo;

    public VEk(MelmeTro.RSBItem op, MelmeTro.RSBContext context) : this(op, (gZr)context.GetObject("query")) { }

    public VEk(MelmeTro.RSBItem op, gZr query)
    {
      if (op != null)
      {
        int pageSize = 0;
        int pageOffset = 0;
        // A null query, or a base query that is not a gZf, leaves both values at 0.
        gYX basequery = query == null ? null : query.b();
        if (basequery is gZf)
        {
          gZf indexQuery = (gZf)basequery;
          pageSize = indexQuery.x();
          pageOffset = indexQuery.S();
        }
        // Argument order matters: x() becomes VEP's _maxRows and S() becomes its _globalLimit.
        _pagingInfo = new VEP(op, pageSize, pageOffset);
      }
    }

    public void UpdateContext(MelmeTro.RSBItem op, MelmeTro.RSBContext con)
    {
      UpdateContext(op, con, false);
    }

    public void UpdateContext(MelmeTro.RSBItem op, MelmeTro.RSBContext con, bool input2output)
    {
      // Nothing is written unless VEP has a paging mode above 0.
      if (_pagingInfo != null && op != null && con != null)
      {
        if (_pagingInfo.GetPageInfoType() > 0)
        {
          // rows@next must be read first, because SetNextPageInfoOutput writes the offset, page
          // number or token that SetNextPageInput derived from it.
          _pagingInfo.SetNextPageInput(con);        
          _pagingInfo.SetPageCriteria(op, input2output);
          _pagingInfo.SetNextPageInfoOutput(op);
        }
      }
    }

    public void UpdateContextResults(MelmeTro.RSBItem results)
    {
      if (_pagingInfo != null)
      {
        // In token mode (2) VEP throws here, so callers must not use this method with token
        // paging.
        _pagingInfo.SetOutputOffset(results);
      }
    }

    /// <summary>
    /// Token-mode overload: the paging token goes onto op while the response mappings go onto
    /// _input, and any other mode throws. Unlike the three-argument form, it does not check op or
    /// con for null.
    /// </summary>
    public void UpdateContext(MelmeTro.RSBItem op, MelmeTro.RSBContext con, bool input2output, MelmeTro.RSBItem _input)
    {
      if (_pagingInfo != null)
      {
        int pagingType = _pagingInfo.GetPageInfoType();
        if (pagingType != 2)
        {
          throw new MelmeTro.RSBException("HttpAdoPager", "SetPagingParams with both input and _input need only be called for TOKEN type");
        }
        _pagingInfo.SetNextPageInput(con);
        _pagingInfo.SetPageCriteria(_input, input2output);
        _pagingInfo.SetNextPageInfoOutput(op);
      }
    }

    public bool HasMoreResults(MelmeTro.RSBItem results)
    {
      bool hasMore = false;
      if (_pagingInfo != null)
      {
        hasMore = _pagingInfo.HasMoreResults(results);
      }
      return hasMore;
    }
  }

  /// <summary>
  /// Holds one query's paging settings and the per-page state. SetNextPageInput resets _offset,
  /// _rowCount or _nextPage from rows@next at the start of each page.
  /// </summary>
  sealed class VEP
  {
    private string _pageParam, _nextPagePath, _pageSizeParam, _nextPage, _hasMorePath;
    /// <summary>
    /// _pageParamType, _pageSizeParamType and _hasMoreType hold GetDataType codes. The same codes
    /// serve as parameter locations in InputParamHelper.
    /// </summary>
    private int _offset, _startOffset, _rowCount, _globalLimit, _maxRows, _pageParamType, _pageSizeParamType, _hasMoreType;
    private int _pagingType = 0;
    private int _pageSize = 0;

    public int GetPageInfoType()
    {
      return _pagingType;
    }

    /// <summary>
    /// BuildDataTypes must follow BuildPagingInfo because it classifies the names that
    /// BuildPagingInfo stored.
    /// </summary>
    public VEP(MelmeTro.RSBItem op, int maxRowsToFetch, int globalLimit)
    {
      BuildPagingInfo(op, maxRowsToFetch, globalLimit);
      BuildDataTypes();
    }

    private void BuildPagingInfo(MelmeTro.RSBItem op, int maxRowsToFetch, int globalLimit)
    {

      // Zero and negative limits both end up as 0. SetOutputOffset reads a _maxRows of 0 as no row
      // limit.
      if (maxRowsToFetch > 0)
      {
        _maxRows = maxRowsToFetch;
      }
      else
      {
        _maxRows = 0;
      }

      if (globalLimit > 0)
      {
        _globalLimit = globalLimit;
      }
      else
      {
        _globalLimit = 0;
      }


      // The hasmore path is recorded in every mode, including 0.
      if (!LA.Gh(op.GetAttr("hasmorepath")))
      {
        _hasMorePath = op.GetAttr("hasmorepath");
        _hasMoreType = GetDataType(_hasMorePath);
      }
      // A next-page URL path takes precedence over all other settings. Its page size is kept only
      // when both pagesize and pagesizeparam pass the !LA.Gh test.
      if (!LA.Gh(op.GetAttr("pageurlpath")))
      {
        _pagingType = 4;
        _nextPagePath = op.GetAttr("pageurlpath");

        if (!LA.Gh(op.GetAttr("pagesize")) && !LA.Gh(op.GetAttr("pagesizeparam")))
        {
          _pageSize = LA.LQ(op.GetAttr("pagesize"), 0);
          _pageSizeParam = op.GetAttr("pagesizeparam");
        }
      }
      else if (!LA.Gh(op.GetAttr("pageoffsetparam")))
      {
        _pagingType = 1;
        // The first element from LA.NS is the parameter name. A second element, if present, is
        // read into _startOffset; without one the offset starts at 0.
        String[] parts = LA.NS(op.GetAttr("pageoffsetparam"), ";");
        _pageParam = parts[0];
        if (parts.Length > 1)
        {
          _startOffset = LA.LQ(parts[1], 1);
        }
        else
        {
          _startOffset = 0;
        }

        _pageSizeParam = op.GetAttr("pagesizeparam");
        _pageSize = LA.LQ(op.GetAttr("pagesize"), 0);
        // The page size is lowered to the row limit under the LA.Gh test on _pageSizeParam, so
        // pagesize 100 with _maxRows 40 gives 40.
        if (_maxRows > 0 && _pageSize > _maxRows && !LA.Gh(_pageSizeParam))
        {
          _pageSize = _maxRows;
        }

        // Offset mode needs a non-zero page size because SetOutputOffset advances the offset by
        // that amount.
        if (_pageSize == 0)
        {
          throw new MelmeTro.RSBException("PagingInfo", "pagesize must be set to an integer greater than 0 representing the page size if pageoffsetparam is set.");
        }

        if (_pageParam.Length < 1)
        {
          throw new MelmeTro.RSBException("PagingInfo", "pageoffsetparam must be the name of the api query parameter for specifying the offset.");
        }

      }
      else if (!LA.Gh(op.GetAttr("pagenumberparam")))
      {
        // Page numbers start at 1 unless a second part gives another start.
        _pagingType = 3;

        String[] parts = LA.NS(op.GetAttr("pagenumberparam"), ";");
        _pageParam = parts[0];
        if (parts.Length > 1)
        {
          _startOffset = LA.LQ(parts[1], 1);
        }
        else
        {
          _startOffset = 1;
        }

        _pageSizeParam = op.GetAttr("pagesizeparam");
        _pageSize = LA.LQ(op.GetAttr("pagesize"), 0);

        if (!LA.Gh(_pageSizeParam) && _pageSize == 0)
        {
          throw new MelmeTro.RSBException("PagingInfo", "pagesize must be set to the desired page size if pagesizeparam is set.");
        }

      }
      else if (!LA.Gh(op.GetAttr("pagetokenpath")))
      {
        if (!!LA.Gh(op.GetAttr("pagetokenparam")))
          throw new MelmeTro.RSBException("PagingInfo", "pagetokenpath must be accompanied by pagetokenparam which specifies the query parameter name of the paging token input.");

        _pagingType = 2;
        _pageParam = op.GetAttr("pagetokenparam");
        _nextPagePath = op.GetAttr("pagetokenpath");

        if (_pageParam.Length < 1)
        {
          throw new MelmeTro.RSBException("PagingInfo", "pagetokenparam must contain the query parameter name of the page token input.");
        }

        if (_nextPagePath.Length < 1)
        {
          throw new MelmeTro.RSBException("PagingInfo", "pagetokenpath must contain the xpath of the paging token output.");

        }
      }
      else if (!(LA.Gh(op.GetAttr("pagetokenparam"))) && LA.Gh(op.GetAttr("pagetokenpath")))
      {
        // This is reached only when no mode matched, so a pagetokenparam without a pagetokenpath
        // is rejected here.
        throw new MelmeTro.RSBException("PagingInfo", "pagetokenparam must be accompanied by pagetokenpath which specifies the xpath of the paging token output.");

      }
    }

    /// <summary>
    /// Codes: 1 for values starting "/" or "$.", 3 for "header:", 2 for "{", and 0 for anything
    /// else. For example, "header:Link" gives 3 and "page" gives 0.
    /// </summary>
    private int GetDataType(string valueString)
    {
      int dataType;
      if (valueString.StartsWith("/") || valueString.StartsWith("$.")) //xpath
      {
        dataType = 1;
      }
      else if (valueString.StartsWith("header:")) //response header
      {
        dataType = 3;
      }
      else if (valueString.StartsWith("{")) //template
      {
        dataType = 2;
      }
      else
      {
        dataType = 0;
      }
      return dataType;
    }


    private void BuildDataTypes()
    {
      if (_pagingType == 0)
        return;

      //calculate the location type of the paging parameter
      if (!LA.Gh(_pageParam))
      {
        // URL mode (4) stores no _pageParam at construction, so its type comes from _nextPagePath.
        // "/next" gives 1, a body URL, and "header:Link" gives 3, a header URL.
        _pageParamType = GetDataType(_pageParam);
      }
      else if (!LA.Gh(_nextPagePath))
      {
        _pageParamType = GetDataType(_nextPagePath);
      }

      //calculate the location type of the page size parameter
      if (!LA.Gh(_pageSizeParam))
      {
        _pageSizeParamType = GetDataType(_pageSizeParam);
      }
    }

    /// <summary>
    /// Maps the response value holding the next token or URL to rows@next, and the hasmore value to
    /// hasmorepages. Each is mapped either as an element path or as a row-column alias.
    /// </summary>
    private void SetTokenParams(MelmeTro.RSBItem op, bool input2output)
    {
      if (input2output)
      {
        // When copying input to output, only values starting "/" become element paths. "$." paths
        // and plain names use the row-column alias.
        if (_nextPagePath.StartsWith("/"))
        {
          op.SetAttr("elementmappath#", _nextPagePath);
          op.SetAttr("elementmapname#", "rows@next");
        }
        else
        {
          op.SetAttr("rowcolumnmapname#", "rows@next");
          op.SetAttr("rowcolumnmapalias#", _nextPagePath);
        }
        if (!LA.Gh(_hasMorePath))
        {
          switch (_hasMoreType)
          {
            case 3:
              // 7 is the length of the "header:" prefix that produced type 3.
              op.SetAttr("pushresponseheader#", JqD.H(_hasMorePath, 7));
              break;
            case 1:
              op.SetAttr("elementmappath#", _hasMorePath);
              op.SetAttr("elementmapname#", "hasmorepages");
              break;

            default:
              op.SetAttr("rowcolumnmapname#", "hasmorepages");
              op.SetAttr("rowcolumnmapalias#", _hasMorePath);
              break;
          }
        }
      }
      else
      {
        // Without input2output, every non-header value, "$." paths and plain names included, is
        // mapped as an element path.
        op.SetAttr("elementmappath#", _nextPagePath);
        op.SetAttr("elementmapname#", "rows@next");
        if (!LA.Gh(_hasMorePath))
        {
          switch (_hasMoreType)
          {
            case 3:
              op.SetAttr("pushresponseheader#", JqD.H(_hasMorePath, 7));
              break;
            default:
              op.SetAttr("elementmappath#", _hasMorePath);
              op.SetAttr("elementmapname#", "hasmorepages");
              break;
          }
        }
      }
    }

    /// <summary>
    /// This is the same hasmorepages mapping as in SetTokenParams, except that type 1 values are
    /// element paths in both directions.
    /// </summary>
    private void SetHasMoreParams(MelmeTro.RSBItem op, bool input2output)
    {
      if (!LA.Gh(_hasMorePath))
      {
        switch (_hasMoreType)
        {
          case 3:
            op.SetAttr("pushresponseheader#", JqD.H(_hasMorePath, 7));
            break;
          case 1:
            op.SetAttr("elementmappath#", _hasMorePath);
            op.SetAttr("elementmapname#", "hasmorepages");
            break;
          default:

            if (input2output)
            {
              op.SetAttr("rowcolumnmapname#", "hasmorepages");
              op.SetAttr("rowcolumnmapalias#", _hasMorePath);
            }
            else
            {
              op.SetAttr("elementmappath#", _hasMorePath);
              op.SetAttr("elementmapname#", "hasmorepages");
            }
            break;
        }
      }
    }

    /// <summary>
    /// URL mode maps a body URL the way a token is mapped. A header URL is requested through
    /// pushresponseheader# and later read by SetOutputOffset.
    /// </summary>
    public void SetPageCriteria(MelmeTro.RSBItem op, bool input2output)
    {
      switch (_pagingType)
      {
        case 2: // TOKEN
          if (LA.Gh(_nextPagePath))
          {
            throw new MelmeTro.RSBException("PagingInfo", "The path to the paging token has not been set. This is set via pagetokenout for the rows@next attribute.");
          }
          SetTokenParams(op, input2output);
          break;
        case 1:
        case 3:
          SetHasMoreParams(op, input2output);
          break;
        case 4: //URL
          if (LA.Gh(_nextPagePath))
          {
            throw new MelmeTro.RSBException("PagingInfo", "The path to the next page url has not been set. This is set via pageurlpath for the rows@next attribute.");
          }
          if (_pageParamType == 1)
          {
            SetTokenParams(op, input2output);
          }
          else
          {
            op.SetAttr("pushresponseheader#", JqD.H(_nextPagePath, 7));
            SetHasMoreParams(op, input2output);
          }
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Of the parts LA.oq returns for ',', one containing rel="next", in double or single quotes,
    /// is passed to JqD.Q with the index of that marker. The regexes then pick out a URL.
    /// </summary>
    private string GetNextURLFromHeaders(string links)
    {
      String[] parts;
      string link;
      String[] regexs;
      string filteredLinks;
      System.Text.RegularExpressions.Regex re;
      //parse the links and separate them out

      if (LA.Gh(links))
      {
        return "";
      }

      parts = LA.oq(links, true, ',');
      links = "";
      foreach (string item in parts)
      {
        if (LA.ob(item, "; rel=\"next\"", false))
        {
          links = JqD.Q(item, 0, item.IndexOf("; rel=\"next\""));
          break;
        }
        else if (LA.ob(item, "; rel='next'", false))
        {
          links = JqD.Q(item, 0, item.IndexOf("; rel='next'"));
          break;
        }
        links = item;
      }

      if (LA.Gh(links))
      {
        return "";
      }

      filteredLinks = "";
      regexs = new String[] { @"((https?)://[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|])", @"(/[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|])" };
      // Within one pattern the last match is kept, and the first pattern with any match decides
      // the result. An absolute http or https URL therefore wins over a bare path, and
      // "</items?page=2>" gives "/items?page=2".
      foreach (string regex in regexs) //parse out URL from links
      {
        re = new System.Text.RegularExpressions.Regex(regex);
        foreach (System.Text.RegularExpressions.Match m in re.Matches(links))
        {
          filteredLinks = m.ToString();
        }
        if (!LA.Gh(filteredLinks))
        {
          return filteredLinks;
        }
      }

      return filteredLinks;
    }

    /// <summary>
    /// Writes rows@next only after enough rows for a full page have been counted, so a short page
    /// leaves it unset.
    /// </summary>
    public void SetOutputOffset(MelmeTro.RSBItem op)
    {

      switch (_pagingType)
      {
        case 2:
          throw new MelmeTro.RSBException("HttpadoPager", "SetOutputOffset is not used  with TOKEN type ");
        case 1:
          _rowCount++;
          // Example: with page size 50, offset 0 and no row limit, rows@next receives 50 from the
          // 50th row on. With _maxRows 100, _globalLimit 0 and offset 50, the remaining 50 equals
          // the page size, so rows@next is not set.
          if (_rowCount >= _pageSize && (_maxRows == 0 || (_maxRows > 0 && _pageSize != _maxRows - _offset - _globalLimit)))
          {
            op.SetAttr("rows@next", LA.Gj(_offset + _pageSize));
          }
          break;
        case 3:
          // Page-number mode advances by one page, not by rows: offset 3 with a full page gives
          // rows@next 4. Without a page size, every row is handled under the LA.Gh test on the
          // current rows@next.
          if (_pageSize > 0)
          {
            _rowCount++;
            if (_rowCount >= _pageSize)
            {
              op.SetAttr("rows@next", LA.Gj(_offset + 1));
            }
          }
          else if (LA.Gh(op.GetAttr("rows@next")))
          {
            op.SetAttr("rows@next", LA.Gj(_offset + 1));
          }
          break;
        case 4:

          // Only header URLs are handled. The link value is read from the result attribute named
          // by _nextPagePath, such as "header:Link".
          if (_pageParamType != 3)
          {
            throw new MelmeTro.RSBException("HttpadoPager", "SetOutputOffset is not used  with URL type passed via body");
          }
          string val = GetNextURLFromHeaders(op.GetAttr(_nextPagePath));
          if (!LA.Gh(val))
          {
            op.SetAttr("rows@next", val);
          }

          break;
      }
    }

    /// <summary>
    /// Runs at the start of each page. The row count is reset so that SetOutputOffset counts the
    /// new page from zero.
    /// </summary>
    public void SetNextPageInput(MelmeTro.RSBContext con)
    {
      switch (_pagingType)
      {
        case 2: // TOKEN
          this._nextPage = con.GetInput("rows@next");
          break;
        case 1:
          // LA.LQ falls back to _globalLimit here, and an offset of 0 is replaced by a positive
          // _startOffset. So with _globalLimit 0 and _startOffset 1, the first page uses offset 1.
          _offset = LA.LQ(con.GetInput("rows@next"), _globalLimit);
          if (_offset == 0 && _startOffset > 0)
          {
            _offset = _startOffset;
          }
          _rowCount = 0;
          break;
        case 3:
          _offset = LA.LQ(con.GetInput("rows@next"), _startOffset);
          _rowCount = 0;
          break;
        case 4: // URL
          this._nextPage = con.GetInput("rows@next");
          break;
      }
    }


    /// <summary>
    /// Location 0 adds a paramname#/paramvalue# query pair, skipped under the LA.Gh test on the
    /// name. Location 1 hands the value to VEE.t for the body. Codes 2, 3 and any others throw.
    /// </summary>
    private void InputParamHelper(MelmeTro.RSBItem op, string name, string value, int location, int dataType)
    {
      switch (location)
      {
        case 0: //query param
          if (!LA.Gh(name))
          {
            op.SetAttr("paramname#", name);
            op.SetAttr("paramvalue#", value);
          }
          break;
        case 1: //request body
          VEE.t(op, name, value, dataType);
          break;
        default:
          throw new MelmeTro.RSBException("httpadopager", "Paging location of " + location + " not supported.");
      }
    }

    /// <summary>
    /// The fourth argument holds locations and the fifth holds data types. Query entries are
    /// written at once, while body entries are gathered and passed to VEE.o in one call, so offset
    /// and size go into the same body.
    /// </summary>
    private void InputParamListHelper(MelmeTro.RSBItem op, JAM<string> names, JAM<string> values, JAM<int> types, JAM<int> dataTypes)
    {
      int index = -1;
      bool needsBody = false;

      JAM<string> bodyNames = new JAM<string>();
      JAM<string> bodyValues = new JAM<string>();
      JAM<int> bodyDataTypes = new JAM<int>();

      foreach (int type in types)
      {
        index++;
        switch (type)
        {
          case 0:
            if (!LA.Gh(names.Pk(index)))
            {
              op.SetAttr("paramname#", names.Pk(index));
              op.SetAttr("paramvalue#", values.Pk(index));
            }
            break;
          case 1:
            needsBody = true;
            bodyNames.Add(names.Pk(index));
            bodyValues.Add(values.Pk(index));
            bodyDataTypes.Add(dataTypes.Pk(index));
            break;
          default:
            throw new MelmeTro.RSBException("httpadopager", "Paging location of " + type + " not supported.");
        }
      }
      if (needsBody)
      {
        VEE.o(op, bodyNames, bodyValues, bodyDataTypes);
      }
    }

    public void SetNextPageInfoOutput(MelmeTro.RSBItem op)
    {
      switch (_pagingType)
      {
        case 0:
          break;
        case 2: // TOKEN
          // No token parameter is written while LA.Gh holds for _nextPage.
          if (!LA.Gh(_nextPage))
          {
            InputParamHelper(op, _pageParam, _nextPage, _pageParamType, Wr<WP>.c);
          }
          break;
        case 1:
          // The position is always sent, and the page size is added when a size parameter is
          // configured. For example, offset 100 and size 50 give two parameters, "100" and "50".
          if (!LA.Gh(_pageSizeParam))
          {
            JAM<string> names = new JAM<string>();
            JAM<string> values = new JAM<string>();
            JAM<int> locs = new JAM<int>();
            JAM<int> types = new JAM<int>();
            names.Add(_pageParam);
            values.Add(LA.Gj(_offset));
            locs.Add(_pageParamType);
            types.Add(Wr<WP>.o);

            names.Add(_pageSizeParam);
            values.Add(LA.Gj(_pageSize));
            locs.Add(_pageSizeParamType);
            types.Add(Wr<WP>.o);

            InputParamListHelper(op, names, values, locs, types);
          }
          else
          {
            InputParamHelper(op, _pageParam, LA.Gj(_offset), _pageParamType, Wr<WP>.o);
          }
          break;
        case 3:
          if (!LA.Gh(_pageSizeParam))
          {
            JAM<string> names = new JAM<string>();
            JAM<string> values = new JAM<string>();
            JAM<int> locs = new JAM<int>();
            JAM<int> types = new JAM<int>();
            names.Add(_pageParam);
            values.Add(LA.Gj(_offset));
            locs.Add(_pageParamType);
            types.Add(Wr<WP>.o);

            names.Add(_pageSizeParam);
            values.Add(LA.Gj(_pageSize));
            locs.Add(_pageSizeParamType);
            types.Add(Wr<WP>.o);

            InputParamListHelper(op, names, values, locs, types);
          }
          else
          {
            InputParamHelper(op, _pageParam, LA.Gj(_offset), _pageParamType, Wr<WP>.o);
          }
          break;
        case 4: // URL
          // While _nextPage is null, uri is left as it is and only the page size can be added.
          if (_nextPage != null)
          {
            // The base URL is worked out once and kept in _pageParam for later pages. It is
            // baseuri when that is set, otherwise LA.ND applied to uri.
            if (_pageParam == null)
            {
              if (!LA.Gh(op.GetAttr("baseuri")))
              {
                _pageParam = op.GetAttr("baseuri");
              }
              else
              {
                string baseuri = op.GetAttr("uri");
                _pageParam = LA.ND(baseuri, true);
              }
            }
            if (!_nextPage.StartsWith(_pageParam) && !LA.oY(_nextPage, "http://", true) && !LA.oY(_nextPage, "https://", true))
            {
              try
              {
                _nextPage = LA.LF(_pageParam, _nextPage);
              }
              catch (Exception)
              {
                throw new MelmeTro.RSBException("httpadopager", "failed to combine the base URL of " + _pageParam + " with the next page URL " + _nextPage);
              }
            }
            op.SetAttr("uri", _nextPage);

            // On later pages the size parameter is re-sent only for location types other than 0
            // and 2.
            if (!LA.Gh(_pageSizeParam) && _pageSizeParamType != 0 && _pageSizeParamType != 2)
            {
              InputParamHelper(op, _pageSizeParam, LA.Gj(_pageSize), _pageSizeParamType, Wr<WP>.o);
            }
          }
          else if (_pageSize > 0)
          {
            if (!LA.Gh(_pageSizeParam))
            {
              InputParamHelper(op, _pageSizeParam, LA.Gj(_pageSize), _pageSizeParamType, Wr<WP>.o);
            }
          }
          break;
      }
    }

    //Determines whether or not to re-execute a query for the next page
    public bool HasMoreResults(MelmeTro.RSBItem results)
    {
      //If a hasmore path is present, stop when it reports no more pages
      if (!LA.Gh(_hasMorePath))
      {

        // An RSBException while reading these values is ignored, and the decision falls through to
        // the mode checks below.
        try
        {
          // A header value is read directly from the result attribute named by _hasMorePath, while
          // other types were mapped to hasmorepages.
          if (_hasMoreType == 3)//read from the response header
          {
            // A false reading clears rows@next as well as returning false.
            if (!LA.LS(results.GetAttr(_hasMorePath), true))
            {
              results.SetAttr("rows@next", (string)null);
              return false;
            }

          }
          else if (!LA.LS(results.GetAttr("hasmorepages"), true))
          {
            results.SetAttr("rows@next", (string)null);
            return false;
          }
        }
        catch (MelmeTro.RSBException) { }


      }

      if (_pagingType == 4)
      {
        return (_pageParamType == 3); //if URL is from body, we asume no next page for correct behaviour, this should have been set in the output offset
      }

      return (_pagingType == 1 || _pagingType == 3); //only for pageoffset, pagenumber, we don't know if there were more results if result size < page size
    }

  }
}

/*
 * Queries entity records with a RetrieveMultiple request and turns the streamed XML response into
 * rows. Qh reads paging, row-limit and formatting inputs into fields, then builds either a
 * QueryExpression body from the static templates or a FetchXML body with paging attributes spliced
 * in, and hands it with a URL from BPk.k to J. The response is walked element by element: D and p
 * pass each element's path to ReadElementStart and ReadElementText, which compare it with the
 * lower-case path constants and write values into the shared request object with mu. request.YG is
 * called when the next entity or the totalrecordcount element opens. Fields such as valueType,
 * attributeKey and the collection lists carry state from one element event to the next, so events
 * must arrive in document order.
 */
namespace ralriRen {
  /// <summary>
  /// Instances keep state: one Qh call and the parse of its response share the fields below. Qh
  /// resets rowCount, maxRows and beforeFirstEntity, but pagingCookie and pageNumber keep their
  /// earlier values when the BYn.kj check on their input is true, and entitiesFound and moreRecords
  /// are never reset there.
  /// </summary>
  internal class Bno :
    BPk, wT {
    /// <summary>
    /// Set by Qh and written to by the parse handlers through mu, so Qh must run before any
    /// response is parsed or the handlers reach a null request.
    /// </summary>
    private BuM request;

    /// <summary>
    /// Builds the description by appending fragments one at a time with tD and returning
    /// info.ToString(); the call order is the order of the declarations in the result, with the
    /// shared BPd.ciy fragment right after the opening info element.
    /// </summary>
    public string NV ( ) {
      BEA info =
        new BEA ( );
      info.tD ( "<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>" );

      info.tD ( BPd.ciy );
      info.tD ( "<input name='entityset'        desc='The entity set to search.' required='true' />" );
      info.tD ( "<input name='select'           desc='Specifies a sub set of properties to return.' default='*' />" );
      info.tD ( "<input name='orderby'          desc='Determines what values are used to order a collection of records.' />" );
      info.tD ( "<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>" );
      info.tD ( "<input name='pagecount'        desc='The page number of results currently being read.' />" );
      info.tD ( "<input name='resultsreturned'  desc='Number of results already returned.' />" );
      info.tD ( "<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />" );
      info.tD ( "<input name='query'            desc='Query XML that specifies the object to query, the fields to return, and any conditions.' />" );
      info.tD ( "<input name='top'              desc='Determines the maximum number of records to return.' />" );
      info.tD ( "<input name='cache:*'          desc='The metedata of each columns.' />" );

      // Connection settings for timeout, proxy, firewall and logging follow the query inputs; some
      // single calls add several input elements at once.
      info.tD ( "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" );
      info.tD ( "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" );
      info.tD ( "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" );
      info.tD ( "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" );

      info.tD ( "" );
      info.tD ( "<output name='*'             desc='Output varies depending on the type of entity.' />" );
      info.tD ( "</rsb:info>" );
      string result =
        info.ToString ( );
      return result;
    }

    /// <summary>
    /// Reads the inputs into fields before anything is built, because the parse handlers later rely
    /// on rowCount, maxRows, pagingCookie and pageNumber to decide whether a row is emitted and
    /// what rows@next holds.
    /// </summary>
    public void Qh ( BuM input ) {
      request =
        input;
      x (
        input );

      rowCount =
        0;
      string top,
        pageSize,
        fetchXml;
      // Here and below, an input replaces a field's current value only when BYn.kj returns false
      // for it; otherwise the field keeps its initial or earlier value.
      bool isEmpty =
        BYn.kj (
          request.bQ ( InputNames.xT ) );
      if ( !isEmpty ) {
        rowCount =
          BYn.kF (
            request.bQ ( InputNames.xT ) );
      }

      // A cookie taken from the input is sent with the request; otherwise the one held from
      // earlier, or the empty initial value, is used.
      isEmpty =
        BYn.kj (
          request.bQ ( InputNames.xj ) );
      if ( !isEmpty ) {
        pagingCookie =
          request.bQ (
            InputNames.xj );
      }

      isEmpty =
        BYn.kj (
          request.bQ ( InputNames.xG ) );
      if ( !isEmpty ) {
        pageNumber =
          BYn.kF (
            request.bQ ( InputNames.xG ) );
      }


      top =
        request.bQ (
          InputNames.xd );
      isEmpty =
        BYn.kj (
          top );
      if ( !isEmpty ) {
        maxRows =
          BYn.kF (
            top );
      }
      else {
        // -1 stands for no row limit: ReadElementStart skips both limit checks when maxRows is -1,
        // so every entity after the first entity start is counted.
        maxRows =
          -1;
      }


      pageSize =
        input.bQ (
          InputNames.xY );
      // The flag is negated here: isEmpty is true when BYn.kj(pageSize) is false, so the
      // replacement with BPd.cja below happens when BYn.kj(pageSize) is true, the opposite sense
      // from the checks above.
      isEmpty =
        !BYn.kj (
          pageSize );
      if ( !isEmpty ) {
        pageSize =
          string.Concat (
            BPd.cja );
      }


      // Decides whether option-set attributes are written as raw values or replaced by their text
      // from the formattedvalues section of each entity.
      useFormattedValues =
        BYn.Sr (
          input.bQ (
            InputNames.x
          ),
          false );
      fetchXml =
        input.bQ (
          InputNames.T );
      // Reset for each query so the first entity start of the new response emits no row.
      beforeFirstEntity =
        true;
      // When BYn.kj(fetchXml) is true the QueryExpression path is taken with the entity name from
      // InputNames.c; otherwise the FetchXML input is sent with paging attributes added.
      isEmpty =
        !BYn.kj (
          fetchXml );
      if ( !isEmpty ) {
        entityName =
          BPd.y (
            input.bQ (
              InputNames.c
            )
          );
        // pageNumber is passed as text through string.Concat; pageSize is the value possibly
        // replaced above.
        SendQueryExpression (
          input,
          entityName,
          pageSize,
          string.Concat (
            pageNumber
          ),
          pagingCookie
        );
      }
      else {
        SendFetchXml (
          input,
          pageSize,
          string.Concat (
            pageNumber
          ),
          pagingCookie
        );
      }

      ( (
        BPd
        )
        this ).g (
          "SearchException"
        );
    }

    /// <summary>
    /// Builds a RetrieveMultiple body from the FetchXML input: paging attributes are spliced into
    /// the fetch tag, CRLF pairs are removed, and the text goes through BYn.kt and then i.
    /// </summary>
    private void SendFetchXml ( BuM input, string count, string page, string cookie ) {
      string fetchXml =
        input.bQ (
          InputNames.T
        );
      string body,
        serviceUrl;
      bool hasQuery =
        !BYn.kj (
          fetchXml
        );
      // The exception returned by Bni.i is thrown before any request is prepared.
      if ( !hasQuery ) {
        throw Bni.i (
          "CoreException",
          "The fetchXML is null or empty.",
          new object[0]
        );
      }

      string original =
        fetchXml;
      string fetchStart =
        "<fetch ";
      // Example: cookie empty, page "2" and count "50" turn "<fetch mapping='logical'>" into
      // "<fetch paging-cookie="" page="2" count="50" mapping='logical'>". The match needs the
      // space after fetch, so a bare "<fetch>" is left as it is, and every occurrence of "<fetch "
      // gets the attributes.
      string[] parts =
        new string[7];
      parts [
          0 ]=
        "<fetch paging-cookie=\"";
      parts [
          1 ]=
        cookie;
      parts [
          2 ]=
        "\" page=\"";
      parts [
          3 ]=
        page;
      parts [
          4 ]=
        "\" count=\"";
      parts [
          5 ]=
        count;
      parts [
          6 ]=
        "\" ";
      fetchXml =
        original.Replace (
          fetchStart,
          string.Concat (
            parts
          )
        );
      // Only CRLF pairs are removed; a lone LF or CR stays in the text.
      fetchXml =
        fetchXml.Replace (
          "\r\n",
          ""
        );
      fetchXml =
        BYn.kt (
          fetchXml
        );
      body =
        i (
          fetchXml
        );
      // The same URL is used as the target and passed into w when building the prefix.
      serviceUrl =
        BPk.k (
          ( (
            BPd
            )
            this ).f
        );
      // The variable is reused as a flag on R: when R is true the body goes through BPk.x with the
      // RetrieveMultiple value from BPk.U; when R is false BPd.U gets the text from w, built from
      // the InputNames.Q input, placed before the body.
      hasQuery =
        !( (
          BPd
          )
          this ).R;
      if ( !hasQuery ) {
        J (
          BPk.x (
            ( (
              BPd
              )
              this ).I,
            serviceUrl,
            BPk.U (
              "RetrieveMultiple",
              false
            ),
            body
          )
        );
      }
      else {
        J (
          BPd.U (
            ( (
              BPd
              )
              this ).I,
            null,
            serviceUrl,
            this.w (
              input.bQ (
                InputNames.Q
              ),
              "RetrieveMultiple",
              serviceUrl,
              false
            ) +
            body
          )
        );
      }
    }

    /// <summary>
    /// Uses the same dispatch on R as SendFetchXml, but the body is a QueryExpression: orders from
    /// BPd.B with OrderTemplate, the column set from the select input, page info from count, page
    /// and cookie, and the InputNames.xP input inserted as criteria.
    /// </summary>
    protected internal void SendQueryExpression ( BuM input, string entity, string count, string page, string cookie ) {
      string body =
        BuildQueryExpression (
          entity,
          BPd.B (
            input,
            OrderTemplate
          ),
          BuildColumnSet (
            input ),
          BuildPageInfo (
            count,
            page,
            cookie
          ),
          input.bQ (
            InputNames.xP
          )
        );
      string serviceUrl =
        BPk.k (
          ( (
            BPd
            )
            this ).f
        );
      bool notSoap =
        !( (
          BPd
          )
          this ).R;
      if ( !notSoap ) {
        J (
          BPk.x (
            ( (
              BPd
              )
              this ).I,
            serviceUrl,
            BPk.U (
              "RetrieveMultiple",
              false
            ),
            body
          )
        );
      }
      else {
        J (
          BPd.U (
            ( (
              BPd
              )
              this ).I,
            null,
            serviceUrl,
            this.w (
              input.bQ (
                InputNames.Q
              ),
              "RetrieveMultiple",
              serviceUrl,
              false
            ) +
            body
          )
        );
      }
    }

    /// <summary>
    /// Fills QueryExpressionTemplate by position: {0} entity, {1} orders, {2} column set, {3} page
    /// info, {4} criteria. Column set and criteria land right after the opening query tag, page
    /// info after Orders.
    /// </summary>
    private string BuildQueryExpression ( string entity, string orders, string columnSet, string pageInfo, string criteria ) {
      string template =
        QueryExpressionTemplate;
      string result;
      object[] values =
        new object[5];
      values [
        0 ]=
        entity;
      values [
        1 ]=
        orders;
      values [
        2 ]=
        columnSet;
      values [
        3 ]=
        pageInfo;
      // Criteria text is inserted unescaped, so it must already be XML that fits inside the query
      // element.
      values [
        4 ]=
        criteria ==
        null ?
          "" :
          criteria;
      result =
        string.Format (
          template,
          values
        );
      return result;
    }

    /// <summary>
    /// Turns the select input into a ColumnSet. A select for which BYn.kj is true, or exactly "*",
    /// gives no Columns entries; otherwise each comma-separated name becomes one arr:string
    /// element. Example: "name,revenue" yields two entries. Names are not trimmed, so "name,
    /// revenue" keeps a leading space in the second.
    /// </summary>
    protected internal string BuildColumnSet ( BuM input ) {
      string select =
        input.bQ (
          InputNames.xS
        );
      string columnsXml =
        "";
      string[] columns;
      string result;
      bool allColumns =
        BYn.kj (
          select
        ) ||
        select.Equals (
          "*"
        );
      if ( !allColumns ) {
        string selectList =
          select;
        char[] separators =
          new char[1];
        separators [
            0 ]=
          ',';
        columns =
          selectList.Split (
            separators
          );
        for ( int index = 0; index < columns.Length; index++ ) {
          columnsXml +=
            string.Format (
              ColumnTemplate,
              columns [
                index ]
            );
        }
      }

      // AllColumns is derived from the built XML rather than from select: it is "true" only when
      // BYn.kj is true for columnsXml.
      result =
        string.Format (
          ColumnSetTemplate,
          BYn.kj (
            columnsXml
          ) ?
            "true" :
            "false",
          columnsXml
        );
      return result;
    }

    /// <summary>
    /// count, page and cookie are inserted as given, so a cookie holding markup must already be
    /// escaped for XML.
    /// </summary>
    private string BuildPageInfo ( string count, string page, string cookie ) {
      string result =
        string.Format (
          PageInfoTemplate,
          count,
          page,
          cookie
        );
      return result;
    }

    /// <summary>
    /// End-of-element hook: ReadElementText runs with base.h, cjg and cjf before base.p; any
    /// exception from either is caught and only recorded, so parsing goes on after a bad element.
    /// </summary>
    public override void p ( string uri, string localName, string qualifiedName, bool isEmpty ) {
      try {
        HandleElementEnd (
          base.h.ToString ( ),
          cjg,
          cjf.ToString ( )
        );
        base.p (
          uri,
          localName,
          qualifiedName,
          isEmpty
        );
      }
      catch ( System.Exception error ) {
        // cjd is set only when BYn.kj(cjd) is true, so the earliest error message is kept and
        // later ones are dropped.
        bool hasError =
          !BYn.kj (
            cjd
          );
        if ( !hasError ) {
          Bno self =
            this;
          string format =
            "The XML could not be parsed: {0}";
          string[] args = new string[1];
          args [ 0 ]=
            BYn.On (
              error
            );
          self.cjd =
            BYn.SJ (
              format,
              args
            );
        }
      }
    }

    /// <summary>
    /// Start-of-element hook: base.D runs before ReadElementStart, the reverse of the order in p,
    /// with the same capture of errors into cjd.
    /// </summary>
    public override void D ( string uri, string localName, string qualifiedName, bool isEmpty ) {
      try {
        base.D (
          uri,
          localName,
          qualifiedName,
          isEmpty
        );
        HandleElementStart (
          base.h.ToString ( ),
          cjg
        );
      }
      catch ( System.Exception error ) {
        bool hasError =
          !BYn.kj (
            cjd
          );
        if ( !hasError ) {
          Bno self =
            this;
          string format =
            "The XML could not be parsed: {0}";
          string[] args = new string[1];
          args [ 0 ]=
            BYn.On (
              error
            );
          self.cjd =
            BYn.SJ (
              format,
              args
            );
        }
      }
    }

    protected internal void HandleElementEnd ( string path, string name, string text ) {
      ReadElementText (
        path,
        name,
        text
      );
    }

    protected internal void HandleElementStart ( string path, string name ) {
      ReadElementStart (
        path,
        name
      );
    }

    /// <summary>
    /// Called at each element end with the element's path and text. The first chain writes the
    /// current attribute's value according to valueType; the second, independent chain handles
    /// keys, attribute ends, entity ends, paging fields and formatted values, so both can act on
    /// the same element.
    /// </summary>
    private void ReadElementText ( string path, string name, string text ) {
      string lowerPath =
        path.ToLower ( );
      string aliasKey,
        columnKey,
        mappedColumn;
      // skip is false for the empty type and the listed scalar types, whose value is the text of
      // the value element itself; money, optionsetvalue, entityreference, entitycollection and
      // aliasedvalue have nested content and are handled in the else branches.
      bool skip =
        !this.valueType.Equals ( "" ) &&
        !this.valueType.Equals (
          "bigint"
        ) &&
        !this.valueType.Equals (
          "boolean"
        ) &&
        !this.valueType.Equals (
          "calendarrules"
        ) &&
        !this.valueType.Equals (
          "datetime"
        ) &&
        !this.valueType.Equals (
          "decimal"
        ) &&
        !this.valueType.Equals (
          "double"
        ) &&
        !this.valueType.Equals (
          "int"
        ) &&
        !this.valueType.Equals (
          "managedproperty"
        ) &&
        !this.valueType.Equals (
          "memo"
        ) &&
        !this.valueType.Equals (
          "partylist"
        ) &&
        !this.valueType.Equals (
          "string"
        ) &&
        !this.valueType.Equals (
          "guid"
        ) &&
        !this.valueType.Equals (
          "virtual"
        );
      if ( !skip ) {
        skip =
          !lowerPath.Equals (
            AttributeValuePath
          );
        if ( !skip ) {
          request.mu (
            attributeKey,
            text
          );
        }
      }
      else {
        // Money and option-set numbers sit one level deeper, at value/value.
        skip =
          !this.valueType.Equals (
            "money"
          );
        if ( !skip ) {
          skip =
            !lowerPath.Equals (
              ValueValuePath
            );
          if ( !skip ) {
            request.mu (
              attributeKey,
              text
            );
          }
        }
        else {
          skip =
            !this.valueType.Equals (
              "optionsetvalue"
            );
          if ( !skip ) {
            skip =
              !lowerPath.Equals (
                ValueValuePath
              );
            if ( !skip ) {
              skip =
                !useFormattedValues;
              // With formatted values on, the raw option number is not written; attributeKey is
              // handed to optionSetColumns.q as both arguments, and the formatted-value branch
              // later looks names up in optionSetColumns.
              if ( !skip ) {
                optionSetColumns.q (
                  attributeKey,
                  attributeKey
                );
              }
              else {
                request.mu (
                  attributeKey,
                  text
                );
              }
            }
          }
          else {
            skip =
              !this.valueType.Equals (
                "entityreference"
              );
            if ( !skip ) {
              skip =
                !lowerPath.Equals (
                  ValueIdPath
                );
              if ( !skip ) {
                // An entity reference gives three outputs named attributeKey plus the
                // InputNames.Wh, WO and Wf suffixes, for its id, logical name and name.
                request.mu (
                  attributeKey + InputNames.Wh,
                  text
                );
              }
              else {
                skip =
                  !lowerPath.Equals (
                    ValueLogicalNamePath
                  );
                if ( !skip ) {
                  request.mu (
                    attributeKey + InputNames.WO,
                    text
                  );
                }
                else {
                  skip =
                    !lowerPath.Equals (
                      ValueNamePath
                    );
                  if ( !skip ) {
                    request.mu (
                      attributeKey + InputNames.Wf,
                      text
                    );
                  }
                }
              }
            }
            else {
              skip =
                !this.valueType.Equals (
                  "entitycollection"
                );
              if ( !skip ) {
                // collectionKey comes from the key of each inner pair and is cleared when that
                // pair ends, so a value is matched only with its own key.
                skip =
                  !lowerPath.Equals (
                    CollectionKeyPath
                  );
                if ( !skip ) {
                  collectionKey =
                    text.ToLower ( );
                }

                // Collection members are accumulated only for the key matched by InputNames.WS. The
                // values are joined with the InputNames.W separator and written out when the attribute
                // element closes.
                skip =
                  !collectionKey.Equals (
                    InputNames.WS
                  ) ||
                  !lowerPath.Equals (
                    CollectionIdPath
                  );
                if ( !skip ) {
                  // Each item is followed by InputNames.W, so the list ends with a separator: ids
                  // a and b accumulate as a, W, b, W.
                  this.collectionIds =
                    this.collectionIds +
                    text +
                    InputNames.W;
                }
                else {
                  skip =
                    !collectionKey.Equals (
                      InputNames.WS
                    ) ||
                    !lowerPath.Equals (
                      CollectionLogicalNamePath
                    );
                  if ( !skip ) {
                    this.collectionLogicalNames =
                      this.collectionLogicalNames +
                      text +
                      InputNames.W;
                  }
                  else {
                    skip =
                      !collectionKey.Equals (
                        InputNames.WS
                      ) ||
                      !lowerPath.Equals (
                        CollectionNamePath
                      );
                    if ( !skip ) {
                      collectionNames =
                        collectionNames +
                        text +
                        InputNames.W;
                    }
                  }
                }
              }
              else {
                skip =
                  !this.valueType.Equals (
                    "aliasedvalue"
                  );
                if ( !skip ) {
                  // aliasKey uses the entity and attribute names captured from earlier elements,
                  // so entitylogicalname and attributelogicalname must end before the aliased
                  // value; both keep their last values from one attribute to the next.
                  aliasKey =
                    this.aliasEntityName +
                    "_" +
                    this.aliasAttributeName;
                  // columnKey is the second name the aliased value is written under and the key
                  // used for optionSetColumns.
                  columnKey =
                    BYn.Cf (
                      attributeKey,
                      ".",
                      "-"
                    );


                  // Both value/value and value/value/value count as the aliased value's text; text
                  // for which BYn.kj is true is not written under either name.
                  skip =
                    !lowerPath.Equals (
                      AliasedValuePath
                    ) &&
                    !lowerPath.Equals (
                      AliasedValueValuePath
                    );
                  if ( !skip ) {
                    skip =
                      BYn.kj (
                        text
                      );
                    if ( !skip ) {
                      request.mu (
                        aliasKey,
                        text
                      );
                      request.mu (
                        columnKey,
                        text
                      );
                    }

                    // Aliased option sets pass columnKey and aliasKey to q; the formatted-value
                    // branch later calls U with columnKey and writes the text under the name it
                    // returns.
                    skip =
                      !this.aliasedValueType.Equals (
                        "optionsetvalue"
                      ) ||
                      !useFormattedValues;
                    if ( !skip ) {
                      optionSetColumns.q (
                        columnKey,
                        aliasKey
                      );
                    }
                  }
                  else {
                    skip =
                      !lowerPath.Equals (
                        EntityLogicalNamePath
                      );
                    if ( !skip ) {
                      this.aliasEntityName =
                        text;
                    }
                    else {
                      skip =
                        !lowerPath.Equals (
                          AttributeLogicalNamePath
                        );
                      if ( !skip ) {
                        this.aliasAttributeName =
                          text;
                      }
                      else {
                        // An aliased entity reference writes id, logical name and name under
                        // aliasKey with the same suffixes as a direct reference.
                        skip =
                          !this.aliasedValueType.Equals (
                            "entityreference"
                          );
                        if ( !skip ) {
                          skip =
                            !lowerPath.Equals (
                              AliasedIdPath
                            );
                          if ( !skip ) {
                            request.mu (
                              aliasKey + InputNames.Wh,
                              text
                            );
                          }
                          else {
                            skip =
                              !lowerPath.Equals (
                                AliasedLogicalNamePath
                              );
                            if ( !skip ) {
                              request.mu (
                                aliasKey + InputNames.WO,
                                text
                              );
                            }
                            else {
                              skip =
                                !lowerPath.Equals (
                                  AliasedNamePath
                                );
                              if ( !skip ) {
                                request.mu (
                                  aliasKey + InputNames.Wf,
                                  text
                                );
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      // Second chain: runs for every element end, whatever the first chain did.
      skip =
        !lowerPath.Equals (
          AttributeKeyPath
        );
      if ( !skip ) {
        // The key element ends before its value, so attributeKey is set in time for the value
        // handling on the elements that follow.
        attributeKey =
          text;
      }
      else {
        skip =
          !lowerPath.Equals (
            CollectionAttributePath
          );
        if ( !skip ) {
          collectionKey =
            "";
        }
        else {
          // End of a whole attribute pair: an entity collection writes its three joined lists,
          // then all per-attribute state is cleared so the next pair starts empty.
          skip =
            !lowerPath.Equals (
              AttributePath
            );
          if ( !skip ) {
            skip =
              !this.valueType.Equals (
                "entitycollection"
              );
            if ( !skip ) {
              request.mu (
                attributeKey + InputNames.Wi,
                this.collectionIds
              );
              request.mu (
                attributeKey + InputNames.WY,
                this.collectionLogicalNames
              );
              request.mu (
                attributeKey + InputNames.Wj,
                collectionNames
              );
            }

            attributeKey =
              "";
            this.valueType =
              "";
            this.collectionIds =
              "";
            this.collectionLogicalNames =
              "";
            collectionNames =
              "";
          }
          else {
            // End of an entity: from here on, the next entity or totalrecordcount start emits a
            // row; option-set registrations belong to one entity and are dropped.
            skip =
              !lowerPath.Equals (
                EntityPath
              );
            if ( !skip ) {
              beforeFirstEntity =
                false;
              optionSetColumns.Clear ( );
            }
            else {
              skip =
                !lowerPath.Equals (
                  MoreRecordsPath
                );
              if ( !skip ) {
                // Stored lower-cased, so the check against "true" in ReadElementStart ignores
                // case.
                this.moreRecords =
                  text.ToLower ( );
              }
              else {
                skip =
                  !lowerPath.Equals (
                    PagingCookiePath
                  );
                if ( !skip ) {
                  // The response cookie replaces the request cookie and is what rows@next carries.
                  pagingCookie =
                    BYn.kt (
                      text.ToLower ( )
                    );
                }
                else {
                  // At the end of the InputNames.WQ path with no entities element seen, cjd gets a
                  // fixed message unless it already holds one.
                  skip =
                    !lowerPath.Equals (
                      InputNames.WQ
                    ) ||
                    entitiesFound;
                  if ( !skip ) {
                    skip =
                      !BYn.kj (
                        cjd
                      );
                    if ( !skip ) {
                      cjd =
                        "The result could not be obtained from the response XML.";
                    }
                  }
                  else {
                    // Formatted values arrive as string key and value pairs; the key sets
                    // attributeKey so the value end can build columnKey from it.
                    skip =
                      !useFormattedValues ||
                      !lowerPath.Equals (
                        FormattedKeyPath
                      );
                    if ( !skip ) {
                      attributeKey =
                        text;
                    }
                    else {
                      skip =
                        !useFormattedValues ||
                        !lowerPath.Equals (
                          FormattedValuePath
                        );
                      if ( !skip ) {
                        columnKey =
                          BYn.Cf (
                            attributeKey,
                            ".",
                            "-"
                          );
                        // A formatted value is written only when q() is above zero and columnKey
                        // is present, that is, for names registered during the current entity.
                        skip =
                          optionSetColumns.q ( ) <=
                          0 ||
                          !optionSetColumns.ContainsKey (
                            columnKey
                          );
                        if ( !skip ) {
                          mappedColumn =
                            optionSetColumns.U (
                              columnKey
                            ).ToString ( );
                          skip =
                            BYn.kj (
                              mappedColumn
                            );
                          if ( !skip ) {
                            request.mu (
                              mappedColumn,
                              text
                            );
                          }
                        }
                      }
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
    /// Called at each element start: marks that the entities element exists, reads the type
    /// attribute of value elements into valueType or aliasedValueType, and decides when a row is
    /// complete.
    /// </summary>
    private void ReadElementStart ( string path, string name ) {
      string lowerPath =
        path.ToLower ( );
      int count,
        index;
      bool skip =
        !lowerPath.Equals (
          EntitiesPath
        );
      if ( !skip ) {
        entitiesFound =
          true;
      }
      else {
        skip =
          !lowerPath.Equals (
            AttributeValuePath
          );
        if ( !skip ) {
          count =
            cje.L ( );
          skip =
            count <=
            0;
          if ( !skip ) {
            // Looks by index for the entry where cje.g(index), lower-cased, equals "type" and
            // takes cje.H at that index; if several match the last wins, and if none match
            // valueType keeps its cleared value.
            for ( index = 0; index < count; index++ ) {
              skip =
                !cje.g (
                  index
                ).ToLower (
                ).Equals (
                  "type"
                );
              if ( !skip ) {
                this.valueType =
                  cje.H (
                    index
                  ).ToLower ( );
                this.valueType =
                  BPk.f (
                    this.valueType
                  );
              }
            }
          }
        }
        else {
          // AliasedValuePath is the same string as ValueValuePath, so this runs for every
          // value/value start; aliasedValueType is read only where valueType is aliasedvalue.
          skip =
            !lowerPath.Equals (
              AliasedValuePath
            );
          if ( !skip ) {
            count =
              cje.L ( );
            skip =
              count <=
              0;
            if ( !skip ) {
              for ( index = 0; index < count; index++ ) {
                skip =
                  !cje.g (
                    index
                  ).ToLower (
                  ).Equals (
                    "type"
                  );
                if ( !skip ) {
                  this.aliasedValueType =
                    cje.H (
                      index
                    ).ToLower ( );
                  this.aliasedValueType =
                    BPk.f (
                      this.aliasedValueType
                    );
                }
              }
            }
          }
          else {
            // && binds tighter than ||: skip before the first entity, or when the path is neither
            // an entity nor totalrecordcount. So the first entity start does nothing, and each
            // later entity start, and the totalrecordcount start, closes the entity read before
            // it.
            skip =
              beforeFirstEntity ||
              !lowerPath.Equals (
                EntityPath
              ) &&
              !lowerPath.Equals (
                TotalRecordCountPath
              );
            if ( !skip ) {
              // With a limit set, no row is counted or emitted once rowCount has reached maxRows.
              // Example: maxRows 2 and three entities: the second entity start makes rowCount 1,
              // the third makes it 2, and at totalrecordcount 2 > 2 fails, so the third entity is
              // not emitted.
              skip =
                maxRows !=
                -1 &&
                !(
                  maxRows >
                  rowCount
                );
              if ( !skip ) {
                rowCount++;
                // rows@next is written only when moreRecords is "true" and, after counting this
                // row, the limit is not yet met; with maxRows -1 only moreRecords decides.
                // moreRecords holds the last morerecords text read, possibly from an earlier
                // response.
                skip =
                  !this.moreRecords.Equals (
                    "true"
                  ) ||
                  maxRows <=
                  rowCount &&
                  !(
                    maxRows ==
                    -1
                  );
                if ( !skip ) {
                  // The value is rowCount, the next page number and the cookie, joined by CRLF.
                  // Example: rowCount 50, pageNumber 1 and cookie c give 50, CRLF, 2, CRLF, c.
                  BuM target =
                    request;
                  string key =
                    "rows@next";
                  object[] parts =
                    new object[5];
                  parts [
                    0 ]=
                    rowCount;
                  parts [
                    1 ]=
                    "\r\n";
                  parts [
                    2 ]=
                    pageNumber +
                    1;
                  parts [
                    3 ]=
                    "\r\n";
                  parts [
                    4 ]=
                    pagingCookie;
                  target.mu (
                    key,
                    string.Concat (
                      parts
                    )
                  );
                }

                // Called for every counted row, whether or not rows@next was written.
                request.YG ( );
              }
            }
          }
        }
      }
    }

    public Bno ( ) : base ( ) { }
    /// <summary>
    /// The path constants are lower case because both handlers lower-case the incoming path, and
    /// Equals needs each to match the full path exactly.
    /// </summary>
    private static string ResultPath =
      "/envelope/body/retrievemultipleresponse/retrievemultipleresult";


    private static string TotalRecordCountPath =
      string.Concat (
        ResultPath,
        "/totalrecordcount"
      );

    private static string MoreRecordsPath =
      string.Concat (
        ResultPath,
        "/morerecords"
      );

    private static string PagingCookiePath =
      string.Concat (
        ResultPath,
        "/pagingcookie"
      );

    private static string EntitiesPath =
      string.Concat (
        ResultPath,
        "/entities"
      );

    private static string EntityPath =
      string.Concat (
        EntitiesPath,
        "/entity"
      );

    /// <summary>
    /// One attribute pair of an entity; its key and value children are addressed by the constants
    /// below.
    /// </summary>
    private static string AttributePath =
      string.Concat (
        EntityPath,
        "/attributes/keyvaluepairofstringanytype"
      );

    private static string AttributeKeyPath =
      string.Concat (
        AttributePath,
        "/key"
      );

    private static string AttributeValuePath =
      string.Concat (
        AttributePath,
        "/value"
      );

    private static string ValueValuePath =
      string.Concat (
        AttributePath,
        "/value/value"
      );

    private static string ValueIdPath =
      string.Concat (
        AttributePath,
        "/value/id"
      );

    private static string ValueLogicalNamePath =
      string.Concat (
        AttributePath,
        "/value/logicalname"
      );

    private static string ValueNamePath =
      string.Concat (
        AttributePath,
        "/value/name"
      );

    /// <summary>
    /// These paths address attributes of entities nested in an attribute's value, used when
    /// valueType is entitycollection.
    /// </summary>
    private static string CollectionAttributePath =
      string.Concat (
        AttributePath,
        "/value/entities/entity/attributes/keyvaluepairofstringanytype"
      );

    private static string CollectionKeyPath =
      string.Concat (
        AttributePath,
        "/value/entities/entity/attributes/keyvaluepairofstringanytype/key"
      );

    private static string CollectionIdPath =
      string.Concat (
        AttributePath,
        "/value/entities/entity/attributes/keyvaluepairofstringanytype/value/id"
      );

    private static string CollectionLogicalNamePath =
      string.Concat (
        AttributePath,
        "/value/entities/entity/attributes/keyvaluepairofstringanytype/value/logicalname"
      );

    private static string CollectionNamePath =
      string.Concat (
        AttributePath,
        "/value/entities/entity/attributes/keyvaluepairofstringanytype/value/name"
      );

    private static string EntityLogicalNamePath =
      string.Concat (
        AttributePath,
        "/value/entitylogicalname"
      );

    private static string AttributeLogicalNamePath =
      string.Concat (
        AttributePath,
        "/value/attributelogicalname"
      );

    private static string AliasedValuePath =
      string.Concat (
        AttributePath,
        "/value/value"
      );

    private static string AliasedValueValuePath =
      string.Concat (
        AliasedValuePath,
        "/value"
      );

    private static string AliasedIdPath =
      string.Concat (
        AliasedValuePath,
        "/id"
      );

    private static string AliasedLogicalNamePath =
      string.Concat (
        AliasedValuePath,
        "/logicalname"
      );

    private static string AliasedNamePath =
      string.Concat (
        AliasedValuePath,
        "/name"
      );

    /// <summary>
    /// Formatted values sit inside each entity and are read only when useFormattedValues is true.
    /// </summary>
    private static string FormattedValuesPath =
      string.Concat (
        EntityPath,
        "/formattedvalues"
      );

    private static string FormattedKeyPath =
      string.Concat (
        FormattedValuesPath,
        "/keyvaluepairofstringstring/key"
      );

    private static string FormattedValuePath =
      string.Concat (
        FormattedValuesPath,
        "/keyvaluepairofstringstring/value"
      );

    /// <summary>
    /// The template starts at the Body element and ends by closing Envelope, so whatever is placed
    /// before the body must open the envelope. It is passed to string.Format, so any literal brace
    /// added to it must be doubled.
    /// </summary>
    private static string QueryExpressionTemplate =
      "\n  " +
      "<soap:Body>" +
      "" +
      "\n    " +
      "<RetrieveMultiple xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">" +
      "" +
      "\n      " +
      "<query i:type=\"b:QueryExpression\"" +
      "" +
      "\n      " +
      "xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\"" +
      "" +
      "\n      " +
      "xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">{2}{4}" +
      "" +
      "\n        " +
      "<b:EntityName>{0}</b:EntityName>" +
      "" +
      "\n        " +
      "<b:Orders>{1}" +
      "\n        " +
      "</b:Orders>{3}" +
      "" +
      "\n      " +
      "</query>" +
      "" +
      "\n    " +
      "</RetrieveMultiple>" +
      "" +
      "\n  " +
      "</soap:Body>" +
      "" +
      "\n" +
      "</soap:Envelope>";

    /// <summary>
    /// {0} count, {1} page number, {2} paging cookie; the total record count is requested every
    /// time.
    /// </summary>
    private static string PageInfoTemplate =
      "\n         " +
      "<b:PageInfo>" +
      "" +
      "\n           " +
      "<b:Count>{0}</b:Count>" +
      "" +
      "\n           " +
      "<b:PageNumber>{1}</b:PageNumber>" +
      "" +
      "\n           " +
      "<b:PagingCookie>{2}</b:PagingCookie>" +
      "" +
      "\n           " +
      "<b:ReturnTotalRecordCount>true</b:ReturnTotalRecordCount>" +
      "" +
      "\n         " +
      "</b:PageInfo>";

    /// <summary>
    /// This class never formats it; it is only passed to BPd.B.
    /// </summary>
    private static string OrderTemplate =
      "\n           " +
      "<b:OrderExpression>" +
      "" +
      "\n              " +
      "<b:AttributeName>{0}</b:AttributeName>" +
      "" +
      "\n              " +
      "<b:OrderType>{1}</b:OrderType>" +
      "" +
      "\n           " +
      "</b:OrderExpression>";

    private static string ColumnSetTemplate =
      "\n        " +
      "<b:ColumnSet>" +
      "" +
      "\n          " +
      "<b:AllColumns>{0}</b:AllColumns>" +
      "" +
      "\n          " +
      "<b:Columns>{1}" +
      "\n          " +
      "</b:Columns>" +
      "" +
      "\n        " +
      "</b:ColumnSet>";

    /// <summary>
    /// One entry per selected column; {0} is the name exactly as split from the select input.
    /// </summary>
    private static string ColumnTemplate =
      "\n              " +
      "<arr:string xmlns:arr=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\">{0}</arr:string>";

    /// <summary>
    /// Set when the entities element opens and checked at the end of the InputNames.WQ path to
    /// report a response without results.
    /// </summary>
    private bool entitiesFound =
      false;

    /// <summary>
    /// True until the first entity ends; while true, entity starts emit no row.
    /// </summary>
    private bool beforeFirstEntity =
      true;

    /// <summary>
    /// Lower-cased morerecords text; only the exact value "true" allows rows@next.
    /// </summary>
    private string moreRecords =
      "false";

    /// <summary>
    /// Cookie sent with the request and, after parsing, the lower-cased response cookie passed
    /// through BYn.kt.
    /// </summary>
    private string pagingCookie =
      "";

    /// <summary>
    /// Name of the attribute being read, set from key elements and cleared at each attribute end;
    /// every value output is named from it.
    /// </summary>
    private string attributeKey =
      "";

    /// <summary>
    /// Lower-cased type of the current value, read from its type attribute through BPk.f; empty is
    /// handled like a plain scalar.
    /// </summary>
    private string valueType =
      "";

    private string aliasedValueType =
      "";

    /// <summary>
    /// Rows counted so far, starting from the InputNames.xT input when given, so earlier pages
    /// count toward maxRows.
    /// </summary>
    private int rowCount =
      0;

    private int maxRows =
      0;

    /// <summary>
    /// Page requested now; rows@next advertises pageNumber + 1.
    /// </summary>
    private int pageNumber =
      1;

    private string entityName =
      "";

    /// <summary>
    /// Separator-terminated lists gathered for one entitycollection attribute and written when it
    /// ends.
    /// </summary>
    private string collectionIds =
      "";

    private string collectionNames =
      "";

    private string collectionLogicalNames =
      "";

    /// <summary>
    /// Lower-cased key of the current inner pair of a collection; only InputNames.WS collects
    /// values.
    /// </summary>
    private string collectionKey =
      "";

    /// <summary>
    /// Names captured from an aliased value and joined with "_" to name its output.
    /// </summary>
    private string aliasEntityName =
      "";

    private string aliasAttributeName =
      "";

    /// <summary>
    /// Option-set registrations for the current entity, cleared at each entity end.
    /// </summary>
    private BEB optionSetColumns =
      new BEB ( );

    private bool useFormattedValues =
      false;
  }
}

/*
 * Fetches a Swagger 2.0 style JSON document over HTTP, parses it and keeps the result in a static
 * cache keyed by url. e builds the request and passes the response text to ParseDocument, which
 * hands this object to the parser, runs it and copies the collected parts into swaggerDocument. yE
 * appends each name to currentPath, yV routes each value by the exact current path, and yk files
 * each finished tag, parameter, response, operation, path item, property or definition into its
 * parent before trimming the path. All three share cursor fields such as currentPathKey,
 * currentMethod and currentSchema, and working collections that are replaced with new ones after
 * each hand-off.
 */
using System;

namespace fn230e
{
  /// <summary>
  /// One instance carries the state of one parse, while the static cache and cacheLock are shared
  /// by all instances.
  /// </summary>
  internal class nuB
    : nO
  {



    /// <summary>
    /// Configures the parser with this object and the input, runs it with g, then attaches the
    /// collections the handlers filled to swaggerDocument and returns that same object.
    /// </summary>
    private nuP ParseDocument
    (
      string input
    , string inputKind
    )
    {



      nuP iResult;



      // This object is given to the parser before the input and the options are set.
      parser.m
      (
        this
      );

      parser.U
      (
        false
      );

      parser.s
      (
        true
      );

      // inputKind must not be null, since Equals is called on it. Only the exact, case-sensitive
      // kind "DATA", which e passes, goes through L, and every other value goes through Q.
      if
      (
        inputKind.Equals
        (
          "DATA"
        )
      )
      {
        parser.L
        (
          input
        );
      }
      else
      {
        parser.Q
        (
          input
        );
      }

      // The four options are set after the input and before g. The handlers below rely on
      // parser.N, G and t to find array entries.
      parser.a
      (
        "CacheContent=False"
      );

      parser.a
      (
        "TrackNameStackIndexes=True"
      );

      parser.a
      (
        "FireEndElementBeforeStackUpdate=True"
      );

      parser.a
      (
        "FireEventsOnBrackets=True"
      );



      // Once g returns, the collections built by yE, yV and yk are read below.
      parser.g
      (

      );



      // A stored exception stops the method before swaggerDocument is filled. An EP is rethrown as
      // it is, and any other exception is wrapped in a new EP labelled "Json" with the text aB.lt
      // gives for it.
      if
      (
        parseError != null
      )
      {
        if
        (
          parseError is EP
        )
        {
          throw ( EP ) parseError;
        }
        else
        {
          throw new EP
          (
            "Json"
          , aB.lt
            (
              parseError
            )
          );
        }
      }
      // Each collection attached here was filled by the handlers. For example, pathItems holds one
      // entry per closed path key.
      swaggerDocument.G
      (
        info
      );

      swaggerDocument.K
      (
        schemes
      );

      swaggerDocument.O
      (
        tags
      );

      swaggerDocument.C
      (
        pathItems
      );

      swaggerDocument.I
      (
        definitions
      );

      // This is the instance field itself, so e caches the very object this parse wrote to.
      iResult = swaggerDocument;

      return iResult;
    }

    /// <summary>
    /// Calls e with a null access token, so which header branch e takes depends on what aB.yj
    /// returns for null.
    /// </summary>
    public nuP w
    (
      nVB connection
    , string url
    , ER log
    )
    {


      nuP iResult;



      iResult = this.e
      (
        connection
      , url
      , null
      , log
      );

      return iResult;
    }

    /// <summary>
    /// Returns the parsed document for url from a static cache shared by all instances. It uses
    /// double-checked locking: a first lookup, then a second check, both under cacheLock, so
    /// two threads asking for the same url fetch it only once. Documents from other urls also wait
    /// while one fetch is in progress.
    /// </summary>
    public nuP e
    (
      nVB connection
    , string url
    , string accessToken
    , ER log
    )
    {



      nuP iResult;



      // The first check also takes the lock, because another thread may be writing the cache.
      if
      (
        (
          iResult = nuB.FindCached
          (
            url
          )
        ) != null
      )
      {
      }
      else
      {
        lock
        (
          nuB.cacheLock
        )
        {

          if
          (
            nuB.cache.ContainsKey
            (
              url
            )
          )
          {
            iResult = nuB.cache.Mx
            (
              url
            );
          }
          else
          {
            nz mHttp;
            na rResponse;


            // The request object gets the connection and the log, and exactly one authorization
            // source is set on it before br is given the url.
            mHttp = new nz
            (
              connection
            , log
            );


            // When aB.yj returns false for accessToken, the token goes into an
            // "Authorization=Bearer " entry through MG. When it returns true, MM receives what
            // connection.iN returns for "authorization".
            if
            (
              !aB.yj
              (
                accessToken
              )
            )
            {
              mHttp.MG
              (
                "Authorization=Bearer " + accessToken
              );
            }
            else
            {
              mHttp.MM
              (
                connection.iN
                (
                  "authorization"
                )
              );
            }



            mHttp.br
            (
              url
            );

            // The response wraps mHttp. Its text is read by nJ.Y and handed to ParseDocument as
            // "DATA" input.
            rResponse = new na
            (
              mHttp
            );

            // The document is stored only after ParseDocument returns. A parse that throws
            // therefore leaves the url uncached, and the next call fetches it again.
            try
            {
              swaggerDocument = ParseDocument
              (
                new nJ
                (
                ).Y
                (
                  rResponse
                )
              , "DATA"
              );

              nuB.cache.dW
              (
                url
              , swaggerDocument
              );
            }
            finally
            {
              // This runs whether parsing succeeded or threw, so U is called once for each fetch.
              rResponse.U
              (
              );
            }



            // swaggerDocument is this instance's field, which is now also the cached value for
            // url.
            iResult = swaggerDocument;
          }
        }
      }



      return iResult;
    }

    /// <summary>
    /// This is empty. The document is built only by yE, yV and yk.
    /// </summary>
    public void s
    (
    )

    {
      return;
    }

    public void u
    (
    )

    {
      return;
    }

    /// <summary>
    /// Extends currentPath by one segment for each name, and by a bracketed segment for a "[" or
    /// "{" that opens an array entry. Before extending, it compares the parent path with known
    /// locations to record whether the new name is a path key, method, response code, property or
    /// definition. Example: at "//json//paths" the name "/pets" becomes currentPathKey, and the
    /// path becomes "//json//paths//pets".
    /// </summary>
    public void yE
    (
      string name
    )

    {



      int index;
      string arrayItem;



      // An empty name adds nothing, and a bracket adds a segment only when it opens an array
      // entry.
      if
      (
        name.Equals
        (
          ""
        )
        ||
        name.Equals
        (
          "["
        )
        ||
        name.Equals
        (
          "{"
        )
      )
      {
        if
        (
          name.Equals
          (
            "["
          )
          ||
          name.Equals
          (
            "{"
          )
        )
        {
          // This is the same index expression yk uses, so the segment added here is removed at the
          // matching closing bracket.
          index = parser.N
          (
          ) - 1;

          if
          (
            IsArrayItem
            (
              index
            )
          )
          {
            // The segment wraps t's value for the parent entry in brackets. The definition checks
            // in yV expect allOf entries to appear as //[0] and //[1].
            arrayItem = "["
                      + parser.t
                        (
                          index - 1
                        )
                      + "]";

            currentPath = currentPath + "//" + arrayItem;
          }
          else
          {
            // Do nothing!
          }
        }
        else
        {
          // Do nothing!
        }
      }
      else
      {
        // currentElement keeps the last real name. yV uses it to tell keys such as name, in, type
        // and description apart.
        currentElement = name;

        // These checks look at the parent path, before name is appended, so each one identifies
        // what kind of key name is.
        if
        (
          currentPath.Equals
          (
            "//json//paths"
          )
        )
        {
          // A key directly under paths, for example "/pets/{id}".
          currentPathKey = name;
        }
        else
        if
        (
          currentPath.Equals
          (
            "//json//paths/"
            + currentPathKey
          )
        )
        {
          // A key directly under a path key is taken as the method. yk files only get, post, put,
          // delete and patch.
          currentMethod = name;
        }
        else
        if
        (
          currentPath.Equals
          (
            "//json//paths/"
            + currentPathKey
            + "//"
            + currentMethod
            + "//responses"
          )
        )
        {
          // Keys under responses are response codes such as "200".
          currentResponseCode = name;
        }
        else
        if
        (
          currentPath.StartsWith
          (
            "//json//paths/"
            + currentPathKey
            + "//"
            + currentMethod
            + "//parameters"
          )
          &&
          currentPath.EndsWith
          (
            "schema//properties"
          )
        )
        {
          // Inside a parameter's schema properties, each key is a body property name. yV and yk
          // use it to match that property's $ref, type and closing brace.
          currentPropertyName = name;
        }
        else
        if
        (
          currentPath.Equals
          (
            "//json//definitions//" + currentDefinitionName + "//properties"
          )
          ||
          (
            currentPath.StartsWith
            (
              "//json//definitions//" + currentDefinitionName + "//allOf//["
            )
            &&
            currentPath.EndsWith
            (
              "//properties"
            )
          )
        )
        {
          // Keys of a definition's properties, whether direct or inside any allOf entry, are
          // property names.
          currentPropertyName = name;
        }
        else
        if
        (
          currentPath.Equals
          (
            "//json//definitions"
          )
        )
        {
          // Each key under definitions starts a new definition typed "object". yV replaces it with
          // an nGO if its type is "array".
          currentDefinitionName = name;

          currentDefinition = new nGk
          (
          );

          ( ( nGk ) currentDefinition ).t
          (
            "object"
          );
        }
        else
        {
          // Do nothing!
        }



        // Path keys begin with "/", so joining them with one "/" still yields the "//" separator
        // that yk cuts at. For example, "//json//paths" + "/" + "/pets/{id}" gives
        // "//json//paths//pets/{id}", and cutting at the last "//" restores "//json//paths".
        if
        (
          name.StartsWith
          (
            "/"
          )
        )
        {
          currentPath = currentPath + "/" + name;
        }
        else
        {
          currentPath = currentPath + "//" + name;
        }



        // Each definition property starts as an empty nul. yV replaces it with a typed schema when
        // a type arrives, and yk leaves it out if it is still a nul whose m() returns null.
        if
        (
          currentPath.Equals
          (
            "//json//definitions//" + currentDefinitionName + "//properties//" + currentPropertyName
          )
          ||
          (
            currentPath.StartsWith
            (
              "//json//definitions//" + currentDefinitionName + "//allOf//["
            )
            &&
            currentPath.EndsWith
            (
              "//properties//" + currentPropertyName
            )
          )
        )
        {
          currentSchema = new nul
          (
          );
        }
      }



      return;
    }

    /// <summary>
    /// Assigns one value to the object being built, choosing the target by the exact currentPath
    /// and, where fields share a parent, by currentElement. The branches are tested in order and
    /// only the first match acts, so a value at an unlisted path is ignored. The list branches for
    /// schemes, operation tags, required and enum add on every call, so repeated calls with the
    /// same path collect all items.
    /// </summary>
    public void yV
    (
      string data
    )
    {


      string value;


      // value has been through aB.SW once here. The swagger, host and basePath branches pass it
      // through aB.SW a second time.
      value = aB.SW
      (
        data
      , true
      );

      if
      (
        currentPath.Equals
        (
          "//json//swagger"
        )
      )
      {
        swaggerDocument.S
        (
          aB.SW
          (
            value
          , true
          )
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//host"
        )
      )
      {
        swaggerDocument.v
        (
          aB.SW
          (
            value
          , true
          )
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//basePath"
        )
      )
      {
        swaggerDocument.P
        (
          aB.SW
          (
            value
          , true
          )
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//schemes"
        )
      )
      {
        // Each call adds one scheme converted by nuS.Y.
        schemes.Add
        (
          nuS.Y
          (
            value
          )
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//info//version"
        )
      )
      {
        info.G
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//info//title"
        )
      )
      {
        info.q
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//info//description"
        )
      )
      {
        info.B
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//info//termsOfService"
        )
      )
      {
        info.H
        (
          value
        );
      }
      else
      if
      (
        currentPath.StartsWith
        (
          "//json//tags"
        )
      )
      {
        // The path starts with "//json", so any occurrence of externalDocs has an index above 0.
        // Every value below a tag's externalDocs takes this branch.
        if
        (
          currentPath.IndexOf
          (
            "externalDocs"
          ) > 0
        )
        {
          if
          (
            externalDocs == null
          )
          {
            // Created at most once per tag, on its first value, and attached to the tag at once.
            // yk clears it when the tag closes, so the next tag gets its own.
            externalDocs = new nGP
            (
            );

            tag.B
            (
              externalDocs
            );
          }
          else
          {
            // Do nothing!
          }

          // currentElement, not the path, picks the field, so a description here goes to
          // externalDocs and not to the tag.
          if
          (
            currentElement.Equals
            (
              "description"
            )
          )
          {
            externalDocs.w
            (
              value
            );
          }
          else
          if
          (
            currentElement.Equals
            (
              "url"
            )
          )
          {
            externalDocs.t
            (
              value
            );
          }
          else
          {
            // Do nothing!
          }
        }
        else
        {
          if
          (
            currentElement.Equals
            (
              "name"
            )
          )
          {
            tag.q
            (
              value
            );
          }
          else
          if
          (
            currentElement.Equals
            (
              "description"
            )
          )
          {
            tag.n
            (
              value
            );
          }
          else
          {
            // Do nothing!
          }
        }
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//tags"
        )
      )
      {
        // Each tag string of the operation is collected. The list is handed to the operation when
        // it closes.
        operationTags.Add
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//operationId"
        )
      )
      {
        operation.O
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//description"
        )
      )
      {
        operation.B
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//responses//"
          + currentResponseCode
          + "//description"
        )
      )
      {
        // The response being built is filed under currentResponseCode by yk.
        response.Y
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//responses//"
          + currentResponseCode
          + "//schema//$ref"
        )
      )
      {
        // A direct $ref is held in responseReference. yk uses it only while responseSchemaType
        // stays empty.
        responseReference.B
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//responses//"
          + currentResponseCode
          + "//schema//type"
        )
      )
      {
        // A typed schema replaces any earlier currentSchema, and its class is picked by the type
        // name. For example, "integer" gives an nGy, and a name not listed, such as "object" or
        // "number", falls back to an nux as "string" does. From here on yk files this schema
        // instead of responseReference.
        responseSchemaType = value;



        if
        (
          responseSchemaType.Equals
          (
            "boolean"
          )
        )
        {
          currentSchema = new nGW
          (
          );
        }
        else
        if
        (
          responseSchemaType.Equals
          (
            "array"
          )
        )
        {
          currentSchema = new nGn
          (
          );
        }
        else
        if
        (
          responseSchemaType.Equals
          (
            "integer"
          )
        )
        {
          currentSchema = new nGy
          (
          );
        }
        else
        if
        (
          responseSchemaType.Equals
          (
            "string"
          )
        )
        {
          currentSchema = new nux
          (
          );
        }
        else
        if
        (
          responseSchemaType.Equals
          (
            "date"
          )
        )
        {
          currentSchema = new nGS
          (
          );
        }
        else
        if
        (
          responseSchemaType.Equals
          (
            "date-time"
          )
        )
        {
          currentSchema = new nGa
          (
          );
        }
        else
        {
          currentSchema = new nux
          (
          );
        }



        currentSchema.D
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//responses//"
          + currentResponseCode
          + "//schema//additionalProperties//type"
        )
      )
      {
        // A schema type must have been seen first, since currentSchema is null at the start of
        // each response.
        currentSchema.D
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//responses//"
          + currentResponseCode
          + "//schema//additionalProperties//format"
        )
      )
      {
        currentSchema.X
        (
          value
        );
      }
      else
      if
      (
        currentPath.StartsWith
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//responses//"
          + currentResponseCode
          + "//schema//properties"
        )
        &&
        currentPath.EndsWith
        (
          "$ref"
        )
      )
      {
        // A $ref anywhere below the schema's properties is passed to the same responseReference as
        // a direct $ref.
        responseReference.B
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//responses//"
          + currentResponseCode
          + "//schema//description"
        )
      )
      {
        currentSchema.@as
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//responses//"
          + currentResponseCode
          + "//schema//items//$ref"
        )
      )
      {
        // The cast requires the response schema type to have been "array", so that currentSchema
        // is an nGn.
        var itemReference = new nul
        (
        );

        itemReference.B
        (
          value
        );

        ( ( nGn ) currentSchema ).uk
        (
          itemReference
        );
      }
      else
      if
      (
        currentPath.StartsWith
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//parameters"
        )
        &&
        currentElement.Equals
        (
          "name"
        )
      )
      {
        // A parameter's name may come before or after its "in" value. It is kept in parameterName
        // and also given to currentParameter if one exists. Before the first parameter
        // currentParameter is null, and after each parameter it is a placeholder nuH that the "in"
        // branch replaces.
        parameterName = value;



        if
        (
          currentParameter != null
        )
        {
          currentParameter.QE
          (
            parameterName
          );
        }
        else
        {
          // Do nothing!
        }
      }
      else
      if
      (
        currentPath.StartsWith
        (
          "//json//paths/"
          + currentPathKey
          + "//"
          + currentMethod
          + "//parameters"
        )
      )
      {
        // The "in" value picks the class: path gives nuH, body gives nGl, formData gives nGM, and
        // anything else, such as query, gives nuO. The stored name is then applied and cleared so
        // the next parameter cannot reuse it.
        if
        (
          currentElement.Equals
          (
            "in"
          )
        )
        {
          if
          (
            value.Equals
            (
              "path"
            )
          )
          {
            currentParameter = new nuH
            (
            );
          }
          else
          if
          (
            value.Equals
            (
              "body"
            )
          )
          {
            currentParameter = new nGl
            (
            );
          }
          else
          if
          (
            value.Equals
            (
              "formData"
            )
          )
          {
            currentParameter = new nGM
            (
            );
          }
          else
          {
            currentParameter = new nuO
            (
            );
          }

          currentParameter.QE
          (
            parameterName
          );

          parameterName = "";
        }
        else
        {
          // Do nothing!
        }



        // These checks go by currentElement, so a nested key with the same name also matches
        // unless the path test excludes it.
        if
        (
          currentParameter is nuH
        )
        {
          if
          (
            currentElement.Equals
            (
              "type"
            )
          )
          {
            ( ( nuH ) currentParameter ).Qx
            (
              value
            );
          }
          else
          if
          (
            currentElement.Equals
            (
              "required"
            )
          )
          {
            currentParameter.Qb
            (
              aB.MP
              (
                value
              , false
              )
            );
          }
          else
          if
          (
            currentElement.Equals
            (
              "description"
            )
          )
          {
            currentParameter.Qp
            (
              value
            );
          }
          else
          {
            // Do nothing!
          }
        }
        else
        if
        (
          currentParameter is nuO
        )
        {
          // An items//type belongs to the array's element, not to the parameter, so it does not
          // reach Qx.
          if
          (
            currentElement.Equals
            (
              "type"
            )
            &&
            !currentPath.EndsWith
            (
              "//items//type"
            )
          )
          {
            ( ( nuO ) currentParameter ).Qx
            (
              value
            );
          }
          else
          if
          (
            currentElement.Equals
            (
              "required"
            )
          )
          {
            currentParameter.Qb
            (
              aB.MP
              (
                value
              , false
              )
            );
          }
          else
          if
          (
            currentElement.Equals
            (
              "description"
            )
          )
          {
            currentParameter.Qp
            (
              value
            );
          }
          else
          {
            // Do nothing!
          }
        }
        else
        if
        (
          currentParameter is nGl
        )
        {
          // For a body parameter, the schema's required names, type and $ref go to bodySchema and
          // each property goes to bodyProperty. yk finishes all of them.
          if
          (
            currentElement.Equals
            (
              "description"
            )
          )
          {
            currentParameter.Qp
            (
              value
            );
          }
          else
          if
          (
            currentElement.Equals
            (
              "required"
            )
            &&
            !currentPath.EndsWith
            (
              "schema//required"
            )
          )
          {
            // The parameter's own required flag and the schema's required list share the key
            // "required". The path ending tells them apart.
            currentParameter.Qb
            (
              aB.MP
              (
                value
              , false
              )
            );
          }
          else
          if
          (
            currentPath.EndsWith
            (
              "schema//required"
            )
          )
          {
            requiredNames.Add
            (
              value
            );
          }
          else
          if
          (
            currentPath.EndsWith
            (
              "schema//type"
            )
          )
          {
            bodySchema.t
            (
              value
            );
          }
          else
          if
          (
            currentPath.EndsWith
            (
              "schema//$ref"
            )
          )
          {
            bodySchema.aW
            (
              value
            );
          }
          else
          if
          (
            currentPath.EndsWith
            (
              "schema//properties//" + currentPropertyName + "//$ref"
            )
          )
          {
            // A property with a $ref becomes a nul reference and one with a type becomes an nux.
            // yk files whichever was set last when the property's object closes.
            bodyProperty = new nul
            (
            );

            ( ( nul ) bodyProperty ).B
            (
              value
            );
          }
          else
          if
          (
            currentPath.EndsWith
            (
              "schema//properties//" + currentPropertyName + "//type"
            )
          )
          {
            bodyProperty = new nux
            (
            );

            ( ( nux ) bodyProperty ).D
            (
              value
            );
          }
          else
          {
            // Do nothing!
          }
        }
        else
        {
          // Do nothing!
        }
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//type"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//type"
        )
      )
      {
        // Only "array" changes the definition's class, to nGO. Other types keep the nGk created in
        // yE. In this method, allOf entry [1] supplies type, description, required and property
        // values, and entry [0] supplies only the $ref.
        if
        (
          value.Equals
          (
            "array"
          )
        )
        {
          currentDefinition = new nGO
          (
          );

          ( ( nGO ) currentDefinition ).q
          (
            value
          );
        }
        else
        {
          // Do nothing!
        }
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//description"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//description"
        )
      )
      {
        // The description goes to whichever of the two definition classes is current.
        if
        (
          currentDefinition is nGO
        )
        {
          ( ( nGO ) currentDefinition ).n
          (
            value
          );
        }
        else
        if
        (
          currentDefinition is nGk
        )
        {
          ( ( nGk ) currentDefinition ).H
          (
            value
          );
        }
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//required"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//required"
        )
      )
      {
        // Names collect in the shared requiredNames list, which yk hands to the definition.
        requiredNames.Add
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//$ref"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[0]//$ref"
        )
      )
      {
        // Takes a $ref written directly on the definition or in the first allOf entry.
        currentDefinition.aW
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//properties//" + currentPropertyName + "//$ref"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//properties//" + currentPropertyName + "//$ref"
        )
      )
      {
        // Only an nGC or a nul schema takes a property $ref, and any other schema ignores it.
        if
        (
          currentSchema is nGC
        )
        {
          ( ( nGC ) currentSchema ).G
          (
            value
          );
        }
        else
        if
        (
          currentSchema is nul
        )
        {
          ( ( nul ) currentSchema ).B
          (
            value
          );
        }
        else
        {
          // Do nothing!
        }
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//properties//" + currentPropertyName + "//type"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//properties//" + currentPropertyName + "//type"
        )
      )
      {
        // A type of "null" leaves the schema as it is and skips D. The types string, integer,
        // number, date and datetime (spelled here without a hyphen) carry currentSchema.up() into
        // the new schema, while array, boolean, float and object start empty. An unknown type
        // keeps the current schema and still gets D(value).
        if
        (
          aB.MC
          (
            value
          , "null"
          )
        )
        {
          // Do nothing!
        }
        else
        {
          if
          (
            value.Equals
            (
              "string"
            )
          )
          {
            currentSchema = new nux
            (
              currentSchema.up
              (
              )
            );
          }
          else
          if
          (
            value.Equals
            (
              "integer"
            )
          )
          {
            currentSchema = new nGT
            (
              currentSchema.up
              (
              )
            );
          }
          else
          if
          (
            value.Equals
            (
              "array"
            )
          )
          {
            currentSchema = new nGn
            (
            );
          }
          else
          if
          (
            value.Equals
            (
              "number"
            )
          )
          {
            currentSchema = new nGR
            (
              currentSchema.up
              (
              )
            );
          }
          else
          if
          (
            value.Equals
            (
              "boolean"
            )
          )
          {
            currentSchema = new nGW
            (
            );
          }
          else
          if
          (
            value.Equals
            (
              "float"
            )
          )
          {
            currentSchema = new nGd
            (
            );
          }
          else
          if
          (
            value.Equals
            (
              "date"
            )
          )
          {
            currentSchema = new nGS
            (
              currentSchema.up
              (
              )
            );
          }
          else
          if
          (
            value.Equals
            (
              "datetime"
            )
          )
          {
            currentSchema = new nGa
            (
              currentSchema.up
              (
              )
            );
          }
          else
          if
          (
            value.Equals
            (
              "object"
            )
          )
          {
            currentSchema = new nGC
            (
            );
          }
          else
          {
            // Do nothing!
          }



          currentSchema.D
          (
            value
          );
        }
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//properties//" + currentPropertyName + "//description"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//properties//" + currentPropertyName + "//description"
        )
      )
      {
        currentSchema.@as
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//properties//" + currentPropertyName + "//format"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//properties//" + currentPropertyName + "//format"
        )
      )
      {
        currentSchema.X
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//properties//" + currentPropertyName + "//enum"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//properties//" + currentPropertyName + "//enum"
        )
      )
      {
        // The list is created on the property's first enum value, and yk resets it. The same
        // growing list is handed to the nux each time, so in the end it holds every value.
        if
        (
          enumValues == null
        )
        {
          enumValues = new nOu<string>
          (
          );
        }

        enumValues.Add
        (
          value
        );

        if
        (
          currentSchema is nux
        )
        {
          ( ( nux ) currentSchema ).D
          (
            enumValues
          );
        }
        else
        {
          // Do nothing!
        }
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//properties//" + currentPropertyName + "//items//type"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//properties//" + currentPropertyName + "//items//type"
        )
      )
      {
        // The element type of an array property goes to the property schema's X.
        currentSchema.X
        (
          value
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//properties//" + currentPropertyName + "//items//$ref"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//properties//" + currentPropertyName + "//items//$ref"
        )
      )
      {
        // The element format is marked "object" and a nul reference is added. The cast requires
        // the property's type to have been "array", so that currentSchema is an nGn.
        currentSchema.X
        (
          "object"
        );

        var propertyItemReference = new nul
        (
        );

        propertyItemReference.B
        (
          value
        );

        ( ( nGn ) currentSchema ).uk
        (
          propertyItemReference
        );
      }
      else
      if
      (
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//items//$ref"
        )
        ||
        currentPath.Equals
        (
          "//json//definitions//" + currentDefinitionName + "//allOf//[1]//items//$ref"
        )
      )
      {
        // The cast requires the definition's type to have been "array", which turned it into an
        // nGO.
        var definitionItemReference = new nul
        (
        );

        definitionItemReference.B
        (
          value
        );

        ( ( nGO ) currentDefinition ).B
        (
          definitionItemReference
        );
      }
      else
      {
        // Do nothing!
      }



      return;
    }

    /// <summary>
    /// Finishes whatever object the closing name ends, then removes that name's segment from
    /// currentPath. The completion checks run before the cut, so a closing "}" still sees the path
    /// of the object it closes. Only the first matching check acts.
    /// </summary>
    public void yk
    (
      string name
    )
    {



      int index;



      if
      (
        !name.Equals
        (
          ""
        )
      )
      {
        // The EndsWith test keeps the closing brace of a tag's externalDocs from finishing the
        // tag. The tag's own brace closes at a path like "//json//tags//[0]".
        if
        (
          currentPath.StartsWith
          (
            "//json//tags"
          )
          &&
          (
            !currentPath.EndsWith
            (
              "externalDocs"
            )
          )
          &&
          name.Equals
          (
            "}"
          )
        )
        {
          tags.Add
          (
            tag
          );

          // The tag is replaced and externalDocs cleared, so the next tag's values never reach the
          // filed one.
          tag = new nuG
          (
          );

          if
          (
            externalDocs != null
          )
          {
            externalDocs = null;
          }
          else
          {
            // Do nothing!
          }
        }
        else
        if
        (
          currentPath.StartsWith
          (
            "//json//paths/" + currentPathKey
            + "//" + currentMethod
            + "//parameters"
          )
          &&
          currentPath.EndsWith
          (
            "schema//properties//" + currentPropertyName
          )
          &&
          name.Equals
          (
            "}"
          )
        )
        {
          // Files the body property under its name and resets the cursor. bodyProperty is set to
          // an empty nul for the next property.
          properties.dW
          (
            currentPropertyName
          , bodyProperty
          );

          currentPropertyName = "";
          bodyProperty = new nul
          (
          );
        }
        else
        if
        (
          currentPath.StartsWith
          (
            "//json//paths/" + currentPathKey
            + "//" + currentMethod
            + "//parameters"
          )
          &&
          currentPath.EndsWith
          (
            "schema"
          )
          &&
          name.Equals
          (
            "}"
          )
        )
        {
          // The schema takes the shared required and property collections, which are then replaced
          // rather than cleared, so later values do not change what was handed over.
          bodySchema.S
          (
            requiredNames
          );

          bodySchema.v
          (
            properties
          );

          requiredNames = new nOu<string>
          (
          );

          properties = new OdG<string, nMQ>
          (
          );
        }
        else
        if
        (
          currentPath.StartsWith
          (
            "//json//paths/" + currentPathKey
            + "//" + currentMethod
            + "//parameters//["
          )
          &&
          currentPath.EndsWith
          (
            "]"
          )
          &&
          name.Equals
          (
            "}"
          )
        )
        {
          // A body parameter takes bodySchema, and a fresh one is made for the next body
          // parameter.
          if
          (
            currentParameter is nGl
          )
          {
            ( ( nGl ) currentParameter ).D
            (
              bodySchema
            );

            bodySchema = new nGk
            (
            );
          }
          else
          {
            // Do nothing!
          }



          // Every parameter is added, whatever its class. The placeholder nuH that follows keeps
          // currentParameter non-null for the next parameter's name.
          parameters.Add
          (
            currentParameter
          );

          currentParameter = new nuH
          (
          );
        }
        else
        if
        (
          currentPath.Equals
          (
            "//json//paths/" + currentPathKey
            + "//" + currentMethod
            + "//responses//"
            + currentResponseCode
          )
          &&
          name.Equals
          (
            "}"
          )
        )
        {
          // An empty responseSchemaType means no type was seen, so the $ref holder is used. For
          // example, schema {"$ref": "#/definitions/Pet"} files responseReference, while schema
          // {"type": "array"} files the nGn.
          if
          (
            responseSchemaType.Equals
            (
              ""
            )
          )
          {
            response.n
            (
              responseReference
            );
          }
          else
          {
            response.n
            (
              currentSchema
            );
          }



          responses.dW
          (
            currentResponseCode
          , response
          );

          // Resets the per-response state. currentSchema goes back to null, so the next response
          // needs its own type first.
          responseSchemaType = "";
          response = new nuE
          (
          );
          responseReference = new nul
          (
          );
          currentSchema = null;
        }
        else
        if
        (
          currentPath.Equals
          (
            "//json//paths/"
            + currentPathKey
            + "//" + currentMethod
          )
          &&
          name.Equals
          (
            "}"
          )
        )
        {
          // Hands the operation its tags, responses, parameters and method, then places it on the
          // path item by method. Any other method, such as head, is not placed, but its
          // collections are still reset below.
          operation.Y
          (
            operationTags
          );

          operation.P
          (
            responses
          );

          operation.v
          (
            parameters
          );

          operation.X
          (
            currentMethod
          );



          if
          (
            currentMethod.Equals
            (
              "get"
            )
          )
          {
            pathItem.l
            (
              operation
            );
          }
          else
          if
          (
            currentMethod.Equals
            (
              "post"
            )
          )
          {
            pathItem.G
            (
              operation
            );
          }
          else
          if
          (
            currentMethod.Equals
            (
              "put"
            )
          )
          {
            pathItem.f
            (
              operation
            );
          }
          else
          if
          (
            currentMethod.Equals
            (
              "delete"
            )
          )
          {
            pathItem.I
            (
              operation
            );
          }
          else
          if
          (
            currentMethod.Equals
            (
              "patch"
            )
          )
          {
            pathItem.j
            (
              operation
            );
          }
          else
          {
            // Do nothing!
          }



          // New collections for the next operation, while the filed operation keeps the old ones.
          operationTags = new nOu<string>
          (
          );
          responses = new OdG<string, nuE>
          (
          );
          parameters = new nOu<nMf>
          (
          );
          operation = new nGf
          (
          );
        }
        else
        if
        (
          currentPath.Equals
          (
            "//json//paths/"
            + currentPathKey
          )
          &&
          name.Equals
          (
            "}"
          )
        )
        {
          // Files the path item under its key, for example "/pets", after its operations have been
          // placed.
          pathItems.dW
          (
            currentPathKey
          , pathItem
          );

          pathItem = new nuV
          (
          );
        }
        else
        if
        (
          (
            currentPath.Equals
            (
              "//json//definitions//" + currentDefinitionName + "//properties//" + currentPropertyName
            )
            ||
            (
              currentPath.StartsWith
              (
                "//json//definitions//" + currentDefinitionName + "//allOf//["
              )
              &&
              currentPath.EndsWith
              (
                "//properties//" + currentPropertyName
              )
            )
          )
          &&
          currentSchema != null
          &&
          name.Equals
          (
            "}"
          )
        )
        {
          // A property still holding the initial nul whose m() returns null is left out. Any other
          // schema is filed under the property name.
          if
          (
            currentSchema is nul
            &&
            ( ( nul ) currentSchema ).m
            (
            ) == null
          )
          {
            // Do nothing!
          }
          else
          {
            properties.dW
            (
              currentPropertyName
            , currentSchema
            );
          }

          // Clearing enumValues makes the next property start its own enum list.
          currentPropertyName = "";
          enumValues = null;
          currentSchema = null;
        }
        else
        if
        (
          currentPath.Equals
          (
            "//json//definitions//" + currentDefinitionName
          )
          &&
          name.Equals
          (
            "}"
          )
        )
        {
          // Only an nGk receives the required names and properties, and an nGO is filed without
          // them. The shared lists are reset either way.
          if
          (
            currentDefinition is nGk
          )
          {
            ( ( nGk ) currentDefinition ).S
            (
              requiredNames
            );

            ( ( nGk ) currentDefinition ).v
            (
              properties
            );
          }
          else
          {
            // Do nothing!
          }



          definitions.dW
          (
            currentDefinitionName
          , currentDefinition
          );

          requiredNames = new nOu<string>
          (
          );
          properties = new OdG<string, nMQ>
          (
          );
          currentDefinition = null;
        }
        else
        {
          // Do nothing!
        }



        // The path is cut only while it still contains a "//" separator.
        if
        (
          currentPath.Length > 0
          &&
          currentPath.LastIndexOf
          (
            "//"
          ) > -1
        )
        {
          if
          (
            name.Equals
            (
              "]"
            )
            ||
            name.Equals
            (
              "}"
            )
          )
          {
            // This is the same index as in yE. A bracket pops a segment only when IsArrayItem
            // shows that it closes an array entry, so the brackets of ordinary objects and lists
            // leave the path alone.
            index = parser.N
            (
            ) - 1;

            if
            (
              IsArrayItem
              (
                index
              )
            )
            {
              currentPath = nnE.S
                            (
                              currentPath
                            , 0
                            , currentPath.LastIndexOf
                              (
                                "//"
                              )
                            );
            }
            else
            {
              // Do nothing!
            }
          }
          else
          {
            // Any other name removes the last segment. For example, "//json//info//title" becomes
            // "//json//info".
            currentPath = nnE.S
                          (
                            currentPath
                          , 0
                          , currentPath.LastIndexOf
                            (
                              "//"
                            )
                          );
          }
        }
        else
        {
          // Do nothing!
        }
      }
      else
      {
        // Do nothing!
      }



      return;
    }

    /// <summary>
    /// Takes a code and a message but keeps neither, and does not set parseError.
    /// </summary>
    public void yJ
    (
      int code
    , string message
    )
    {
      return;
    }

    public void yT
    (
      string name
    )
    {
      return;
    }

    public void yd
    (
      string name
    )
    {
      return;
    }



    /// <summary>
    /// Tells whether the entry at index sits directly inside an array by checking that the entry
    /// before it is "[". For example, if parser.N() returns 3, the callers pass 2 and G(1) is
    /// tested. An index below 1 has no entry before it and gives false.
    /// </summary>
    private bool IsArrayItem
    (
      int index
    )

    {
      bool iResult;



      if
      (
        index < 1
      )
      {
        iResult = false;
      }
      else
      {
        iResult = parser.G
                  (
                    index - 1
                  ).Equals
                  (
                    "["
                  );
      }



      return iResult;
    }



    /// <summary>
    /// Empties the cache shared by all instances, so the next e call for any url fetches and parses
    /// again.
    /// </summary>
    public static void v
    (
    )
    {
      nuB.cache.Clear
      (
      );



      return;
    }



    /// <summary>
    /// The document that ParseDocument fills and e caches. It is created with the instance and
    /// never replaced.
    /// </summary>
    private nuP swaggerDocument = new nuP
    (
    );



    /// <summary>
    /// Holds the names joined from the root, for example "//json//paths//pets//get". yE appends to
    /// it and yk trims it.
    /// </summary>
    private string currentPath = "";



    /// <summary>
    /// Cursors for the current key, method, response code, property and definition. yE sets each
    /// one from the parent path, and yV and yk use them to build the exact paths they compare.
    /// </summary>
    private string currentElement = "";
    private string currentPathKey = "";
    private string currentMethod = "";
    private string currentResponseCode = "";
    private string currentPropertyName = "";
    private string unusedName = "";
    private string currentDefinitionName = "";



    /// <summary>
    /// Each instance has its own parser. IsArrayItem and the bracket handling query its N, G and t.
    /// </summary>
    private OP parser = new OP
    (
    );



    /// <summary>
    /// pathItems, definitions, tags, schemes and info go to swaggerDocument in ParseDocument. The
    /// other collections are working buffers that are replaced after each hand-off.
    /// </summary>
    private OdG<string, nuV> pathItems = new OdG<string, nuV>
    (
    );

    private OdG<string, nuE> responses = new OdG<string, nuE>
    (
    );

    /// <summary>
    /// Shared by body schemas and definitions, like requiredNames. Both are replaced after a schema
    /// or definition closes.
    /// </summary>
    private OdG<string, nMQ> properties = new OdG<string, nMQ>
    (
    );



    private nOu<nMf> parameters = new nOu<nMf>
    (
    );

    private nOu<string> requiredNames = new nOu<string>
    (
    );

    private nOu<nuS> schemes = new nOu<nuS>
    (
    );

    private nOu<string> operationTags = new nOu<string>
    (
    );

    private OdG<string, nMI> definitions = new OdG<string, nMI>
    (
    );

    private nOu<nuG> tags = new nOu<nuG>
    (
    );



    /// <summary>
    /// Objects under construction. yk files each one when its closing brace arrives and replaces it
    /// with a new one.
    /// </summary>
    private nuV pathItem = new nuV
    (
    );

    private nuE response = new nuE
    (
    );

    private nuG tag = new nuG
    (
    );



    private nGI info = new nGI
    (
    );

    private nGf operation = new nGf
    (
    );



    /// <summary>
    /// Holds a response's $ref until the response closes.
    /// </summary>
    private nul responseReference = new nul
    (
    );



    /// <summary>
    /// Set by the last $ref or type seen for a body property.
    /// </summary>
    private nMQ bodyProperty = null;

    /// <summary>
    /// Checked after the parse. A non-null value makes ParseDocument throw an EP.
    /// </summary>
    private System.Exception parseError = null;



    /// <summary>
    /// The schema being built for a response or a definition property. It is null between responses
    /// and between properties.
    /// </summary>
    private nMJ currentSchema = null;



    /// <summary>
    /// currentParameter is null until the first parameter's "in" value, and after that it holds a
    /// placeholder nuH between parameters.
    /// </summary>
    private nMf currentParameter = null;
    private nMI currentDefinition = null;

    /// <summary>
    /// Empty unless the current response's schema had a type. yk uses it to choose between
    /// currentSchema and responseReference.
    /// </summary>
    private string responseSchemaType = "";
    /// <summary>
    /// Holds a name seen before its parameter's "in" value.
    /// </summary>
    private string parameterName = "";

    /// <summary>
    /// The schema of the body parameter being read.
    /// </summary>
    private nGk bodySchema = new nGk
    (
    );

    /// <summary>
    /// externalDocs is created once for each tag and enumValues once for each property. Null means
    /// none yet.
    /// </summary>
    private nGP externalDocs = null;
    private nOu<string> enumValues = null;



    /// <summary>
    /// Parsed documents by url, shared by all instances. The reads and writes in e take cacheLock.
    /// </summary>
    private static OdG<string, nuP> cache = new OdG<string, nuP>
    (
    );



    private static object cacheLock = new object
    (
    );



    /// <summary>
    /// The lookup runs under the lock so it never reads the cache during a write. An unknown url
    /// gives null.
    /// </summary>
    private static nuP FindCached
    (
      string url
    )
    {
      lock
      (
        nuB.cacheLock
      )
      {
        return nuB.cache.ContainsKey
        (
          url
        ) ? nuB.cache.Mx
        (
          url
        ) : null;
      }
    }
  }
}

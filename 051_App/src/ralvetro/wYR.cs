/*
 * Generates an OpenAPI 3.0.1 description as JSON and writes it to the response. xk begins three
 * builders: gen for the whole document (version, info, servers), geo for the paths and this.k for
 * the component schemas. fA adds one POST path and its input and output schemas for each action
 * element. As adds an object schema and the collection, count, keyed and property paths for each
 * table element. xg then nests geo and this.k into gen, adds the shared error schemas and the
 * security schemes, and writes the text out, so it must come after every fA and As call for the
 * document.
 */
using ralvetro;
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security.Cryptography;

namespace ralvetro
{
	internal sealed class wYR : wYT
	{
        /// <summary>
        /// Prefix for every $ref; a schema written into this.k is referenced as this prefix plus
        /// the same name, so both sides must use one name.
        /// </summary>
        private static string SchemaPrefix = "#/components/schemas/";
        /// <summary>
        /// Shared default response for JSON operations; it points at the EvdeFenError schema that
        /// xg adds to the components, so the two names must stay in step.
        /// </summary>
        private static string ErrorResponse = string.Concat("{\"description\":\"Unexpected error\",\"content\":{\"application/json\":{\"schema\":{\"$ref\":\"", SchemaPrefix, "EvdeFenError\"}}}}");
        /// <summary>
        /// Same as ErrorResponse but under a text/plain content type, used by the count and
        /// property-value paths whose success bodies are plain text.
        /// </summary>
        private static string TextErrorResponse = string.Concat("{\"description\":\"Unexpected error\",\"content\":{\"text/plain; charset=utf-8\":{\"schema\":{\"$ref\":\"", SchemaPrefix, "EvdeFenError\"}}}}");


#region  Protected Internal Methods


        /// <summary>
        /// Starts the document: sets the content type, reads the version setting into n, picks the
        /// title, writes openapi and info into gen, adds a servers entry when a provider and data
        /// source exist, and begins geo and this.k before handing this.k to C. Every later method
        /// reads n, so it is settled here first.
        /// </summary>
        public override void xk(wjB response)
        {
            I = wBR.X("aws", response.gck);
            // The header is set only when response.L("") returns an object; otherwise no
            // Content-Type is written here.
            if (response.L("") != null)
            {
                response.L("").Nz("Content-Type", "application/json;charset=utf-8");
            }
            // n is replaced only when UnV.QF does not reject the odata:defaultversion value;
            // otherwise it keeps its prior value, which later decides between the d and value
            // response wrappers.
            if (!UnV.QF(response.X().Nm("odata:defaultversion", true)))
            {
                this.n = UnV.b(response.X().Nm("odata:defaultversion", true), wTz.B, UnV.B);
            }
            string title;

            // Default title; the lookup below can only prepend to it, so a failed or empty lookup
            // leaves exactly OpenAPI.
            title  = "OpenAPI";
            // Any exception from the lookup is swallowed by the empty catch, so the document is
            // still produced with the default title.
            try
            {
                wgQ client = new wgQ( response ) ;
                // Queries rsbGetInfo for api.rsc; only the first returned row is read.
                wjj[] array = client.NB( "rsbGetInfo?name=api.rsc" , null ) ;
                if ((array != null) && (array.Length > 0) && !UnV.QF(array[0].mx( "info:title" )))
                {
                   // Example: an info:title of Sales gives the title Sales OpenAPI.
                   title = array[0].mx( "info:title" ) + " " + title;
                }
            }
            catch (Exception)
            {
            }
			
            // gen receives openapi 3.0.1 and an info block whose version is fixed at 1.0.0; info
            // is built in its own builder and inserted from its text.
            gen.J();
            gen.U( "openapi" , "3.0.1" );
            wTB info = new wTB();
            info.J();
            info.U( "title" , title );
            info.U( "version" , "1.0.0" );
            info.U();
            gen.X( "info" , info.ToString() , false );

            // The servers entry is written only when both wzT.C() and its S() return non-null;
            // otherwise the document has no servers.
            wjm provider = wzT.C() ;
            if( provider != null )
            {
                wjV ds = provider.S() ;
                if( ds != null )
                {
                    // An odata:link value is used as the URL unchanged; only when UnV.QF rejects
                    // it is the URL rebuilt from the data source.
                    string name = response.X().e( "odata:link" ) ;
                    if( UnV.QF( name ) )
                    {
                        string path = ds.E() ;
                        // The cut at the last $oas happens only when it is found past position 0,
                        // so a path that starts with $oas or lacks it is kept whole.
                        int index = UnV.Qj( path ).LastIndexOf("$oas");

                        if (index > 0)
                        {
                            path = mXS.D(path, 0, index);
                        }

						// Runs as long as path ends with a slash, so any number of trailing
						// slashes is handled, not just one.
						while (path.EndsWith("/"))
						{
                            path = mXS.D(path, 0, path.Length - 1);
                        }
						
                        // The scheme is https when ds.L("") matches ON under UnV.pJ and http
                        // otherwise; the URL is the scheme, ://, the host value and the trimmed
                        // path.
                        name = UnV.pJ( ds.L( "" ), "ON" ) ? "https" : "http";
                        name = name + "://" + ds.P( "host" ) + path;
                    }
                    // servers holds a single entry with this url.
                    gen.U( "servers" ).S().J().U( "url" , name ).U().R();
                }
            }
            // geo and this.k are begun here and only completed in xg, so fA and As must run
            // between the two calls; C receives this.k after it has been begun.
            geo.J();
            this.k.J();
            C(this.k);
        }

        /// <summary>
        /// Finishes the document: nests geo under paths, appends the EvdeFenError and
        /// EvdeFenInError schemas to this.k and nests it under components.schemas. It then adds the
        /// security schemes and writes the text. The error schema's error property holds a $ref to
        /// EvdeFenInError, which has string code and message properties.
        /// </summary>
        public override void xg( wjB response )
        {
            geo.U();
            gen.X( "paths" , geo.ToString() , false );
            this.k.U( "EvdeFenError" ).J().U( "type" , "object" ).U( "properties" ).J().U( "error" ).J();
            this.k.U( "$ref" , SchemaPrefix + "EvdeFenInError" );
            this.k.U().U().U();
            this.k.U( "EvdeFenInError" ).J().U( "type" , "object" ).U( "properties" ).J().U( "code" ).J().U( "type" , "string" ).U().U( "message" ).J().U( "type" , "string" ).U().U().U();
            this.k.U();
            gen.U( "components" ).J().X( "schemas" , this.k.ToString() , false );
            // Three security schemes: an API key header named wBT.J, an API key query parameter
            // named @ followed by wBT.H, and HTTP basic.
            gen.U( "securitySchemes" ).J();
            gen.U( "authtoken_header" ).J().U( "type" , "apiKey" ).U( "in" , "header" ).U( "name" , wBT.J ).U();
            gen.U( "authtoken_query" ).J().U( "type" , "apiKey" ).U( "in" , "query" ).U( "name" , "@" + wBT.H ).U();
            gen.U( "basic" ).J().U( "scheme" , "basic" ).U( "type" , "http" ).U();
            gen.U().U().U();
            // The whole JSON text passes through waD.v and is handed to X together with the
            // response.
            X( response , waD.v( gen.ToString() ) );
            // Y() is called on geo, this.k and gen only after the write.
            geo.Y();
            this.k.Y();
            gen.Y();
        }



        /// <summary>
        /// Adds one POST operation at a slash plus the action name. Each odata:pname entry is
        /// matched by index with odata:prequired, odata:pdescription, odata:pmode and
        /// odata:pdefault. Input parameters become string properties of the input schema, output
        /// parameters string properties of the items of the output array schema. Example: action
        /// Foo with a required input a and an output b gives a required requestBody pointing at
        /// p("Foo_input"), whose required list holds a, and a 200 response pointing at
        /// p("Foo_output").
        /// </summary>
        protected internal override void fA( waI element )
        {
            wzz pNames = element.Nf("odata:pname", false);
            string name = element.e("odata:action");
            wTB op = new wTB();
            op.J().U("post").J();
            // The action's odata:description serves as both summary and description, and the
            // operation is tagged with the action name.
            op.U("summary", element.e("odata:description"));
            op.U("description", element.e("odata:description"));
            op.U("tags").S().X(name).R();

            // The three builders stay null until a parameter needs them, which is how later code
            // knows whether any input, required input or output parameter exists.
            wTB requestBody = null;
            wTB required = null;
            wTB response = null;


			if (pNames != null && (pNames.U() > 0))
            {

                for (int index = 0; index < pNames.U(); index++)
                {
                    string pName = (string)pNames.X(index);

                    // false is the fallback passed to UnV.pH, so a parameter without prequired is
                    // optional.
                    bool pRequired = UnV.pH(i(element, "odata:prequired", index), false);
                    string pDescription = i(element, "odata:pdescription", index);
                    string pMode = i(element, "odata:pmode", index);
                    string pDefault = i(element, "odata:pdefault", index);
                    // Only the modes input and output are handled; a parameter whose pmode matches
                    // neither is not described anywhere.
                    if (UnV.pJ(pMode, "input"))
                    {

                        if (requestBody == null)
                        {
                            requestBody = new wTB();
                        }
                        requestBody.U(pName).J();
                        requestBody.U("type", "string");
                        requestBody.U("description", pDescription);

                        if (pRequired)
                        {
                            if (required == null)
                            {
                                required = new wTB();
                            }
                            required.X(pName);
                        }

                        // A default is written only when UnV.QF does not reject pdefault.
                        if (!UnV.QF(pDefault))
                        {
                            requestBody.U("default", pDefault);
                        }

                        requestBody.U();

                    }
                    else if (UnV.pJ(pMode, "output"))
                    {
                        if (response == null)
                        {
                            response = new wTB();
                        }
                        response.U(pName).J();
                        response.U("type", "string");
                        response.U("description", pDescription).U();
                    }
                }
            }
            // Both schema names are computed even when only one schema is written, and each
            // operation and schema refers to the same p() result.
            string action = p(name + "_input");
            string action2 = p(name + "_output");
            if (requestBody != null)
            {
                op.U("requestBody").J().U("content").J().U("application/json").J();
                op.U("schema").J();
                op.U("$ref", SchemaPrefix + action);
                op.U().U().U();
                // requestBody required is true only when at least one input parameter is required;
                // otherwise the flag is absent.
                if (required != null)
                {
                    op.X("required", "true", false);
                }
                op.U();
                // The input schema is an object whose properties are the collected requestBody
                // text; its required array is copied in only when present.
                this.k.U(action).J();
                this.k.U("type", "object");
                if (required != null)
                {
                    this.k.U("required").S().D(required.ToString()).R();
                }
                this.k.U("properties").J().D(requestBody.ToString()).U();
                this.k.U();
            }
            // The 200 response always exists; content is added only when there are output
            // parameters.
            op.U("responses").J().U("200").J();
            op.U("description", "The action result");
            if (response != null)
            {
                op.U("content").J().U("application/json").J().U("schema").J();
                op.U("$ref", SchemaPrefix + action2);
                op.U().U().U();
                // The output schema is an array of objects, so a result is described as a list of
                // rows with the output parameters as string properties.
                this.k.U(action2).J();
                this.k.U("type", "array").U("items").J().U("type", "object").U("properties").J();
                this.k.D(response.ToString()).U().U().U();
            }
            // The default error response sits under the key from U(), wYT.O is given the operation
            // before the remaining calls, and the finished text is stored in geo under a slash
            // plus the action name.
            op.U().X( U() , ErrorResponse, false).U();
            wYT.O( op );
            op.U().U();
            geo.X("/" + name, op.ToString(), false);
        }

        /// <summary>
        /// Describes one table element: builds its object schema from the odata:c lists and adds
        /// paths for the methods named in odata:methods. Nothing is written unless the column list
        /// and methods are non-empty and odata:table is non-null. Listed get and post go on the
        /// collection path. Delete and put go there when supportsUpdateDelete is true, and
        /// otherwise onto the keyed path, which is written only when supportsUpdateDelete is false
        /// and at least one column is a key.
        /// </summary>
        protected internal override void As( waI element , bool supportsUpdateDelete )
        {
            wzz nList = element.Nf("odata:cname", false);
            string tableName = element.e("odata:table");
            // Each entry of methods is compared with get, post, delete and put; unmatched entries
            // add nothing, and a repeated entry adds its operation again.
            string[] methods = UnV.n(element.e("odata:methods"), true, ",", true);
            // keyName and keyJson are parallel lists: the same index holds a key column's name and
            // its odata:cdatatype, used later for the path parameters.
            mXX<string> keyName = new mXX<string>();
            mXX<string> keyJson = new mXX<string>();

            if ((nList != null) && (nList.U() > 0) && (methods != null) && (methods.Length > 0) && (tableName != null))
            {
                wTB object1 = new wTB();
                wTB requiredNames = null;

                object1.J().U("type", "object");
                object1.U("properties").J();

                // data1 is shared by all columns and later by the key parameters; after wYT.D,
                // slot 0 is written as type and a non-null slot 1 as format.
                string[] data1 = new string[2];
                for (int index = 0; index < nList.U(); index++)
                {

                    // The column name after wBR.qH is used for the property, the required list and
                    // the key parameters alike.
                    string textSanitize = wBR.qH((string)nList.X(index));
                    // iskey falls back to false and isnullable to true, so a column with neither
                    // attribute is optional and not a key.
                    bool index1 = UnV.pH( wYT.i(element, "odata:iskey", index) , false);
                    bool index2 = UnV.pH(wYT.i(element, "odata:isnullable", index), true);
                    string index3 = wYT.i( element , "odata:cdatatype" , index );
                    // csize uses -1 as its fallback; any value above -1, including 0, writes
                    // maxLength.
                    int num1 = UnV.pT( wYT.i( element , "odata:csize" , index ) , -1 );
                    string index4 = wYT.i(element, "odata:cdescription", index);

                    object1.U(textSanitize).J();
                    object1.U("description", index4);

                    wYT.D( index3 , data1 );

                    object1.U("type", data1[0]);
                    
                    if (data1[1] != null)
                    {
                        object1.U("format", data1[1]);
                    }
                    if (num1 > -1)
                    {
                        object1.X("maxLength", UnV.Qn(num1),false);
                    }
                    
                    object1.U();

                    // A column is required when it is not nullable or when it is a key, so a key
                    // column marked nullable is still required; requiredNames is created on the
                    // first such column only.
                    if ((!index2) || index1)
                    {
                        if (requiredNames == null)
                        {
                            requiredNames = new wTB();
                            requiredNames.S();
                        }
                        requiredNames.X(textSanitize);
                    }
                    if (index1)
                    {
                        keyName.Add(textSanitize);
                        keyJson.Add( index3 );
                    }
                }
                object1.U();

                // The required array is added only when at least one column qualified.
                if (requiredNames != null)
                {
                    requiredNames.R();
                    object1.U("required").D(requiredNames.ToString());
                }

                object1.U();
                // The schema is stored under p(tableName), the same name every $ref for this table
                // uses.
                string name = p(tableName);
                this.k.X(name, object1.ToString(), false);
                wTB object2 = new wTB();
                object2.J();
                // First pass: every matching method for the collection path, a slash plus the
                // table name, goes into object2, which is stored in geo after the loop.
                for (int index = 0; index < methods.Length; index++)
                {
                    if (UnV.pJ(methods[index], "get"))
                    {
                        object2.U("get").J();
                        object2.U("summary", "Return " + tableName);
                        object2.U("description", "Returns records from the " + tableName + " entity that match the specified query parameters.  All records will be returned when no parameters are specified.");
                        object2.U("tags").S().X(tableName).R();
                        // The operationIds use the prefixes getAll, create, delete and update plus
                        // the table name, and the later passes use get with Count, no suffix or
                        // Property, so the ids differ within a table.
                        object2.U("operationId", "getAll" + tableName);


                        // The list query takes six query options: $select, $orderby and $filter as
                        // strings, $top and $skip as integers and $count as a boolean.
                        object2.U("parameters").S();
                        object2.J().U("name", "$select").U("in", "query").U("schema").J().U("type", "string").U();
                        object2.U("description", "A comma-separated list of properties to include in the results. When this field is left empty, all properties will be returned.").U();
                        object2.J().U("name", "$orderby").U("in", "query").U("schema").J().U("type", "string").U();
                        object2.U("description", "Order the results by this property in ascending or descending order.  Example for ascending: 'Name ASC' Example for descending: 'Name DESC'").U();
                        object2.J().U("name", "$top").U("in", "query").U("schema").J().U("type", "integer").U();
                        object2.U("description", "The number of results to return.").U();
                        object2.J().U("name", "$skip").U("in", "query").U("schema").J().U("type", "integer").U();
                        object2.U("description", "This is the offset of results to skip when returning results.").U();
                        object2.J().U("name", "$count").U("in", "query").U("schema").J().U("type", "boolean").U();
                        object2.U("description", "When set, the results will return a count of results and not the actual results.").U();
                        object2.J().U("name", "$filter").U("in", "query").U("schema").J().U("type", "string").U();
                        object2.U("description", "Use this to filter the results by specific property values. For example, you can use the following filter to retrieve records with the name 'John': $filter=Name eq 'John'").U();
                        object2.R();
                        
                        object2.U("responses").J();
                        object2.U("200").J();
                        object2.U("description", tableName + " response").U("content").J().U("application/json").J().U("schema").J();
                        object2.U("type", "object").U("properties").J();
                        // When n is at most wTz.g the array sits under d.results, otherwise under
                        // value; the second check on the same condition keeps the extra calls for
                        // the d wrapper paired.
                        if (this.n <= wTz.g)
                        {
                            object2.U("d").J().U("type", "object").U("properties").J().U("results");
                        }
                        else
                        {
                            object2.U("value");
                        }
                        object2.J().U("type", "array").U("items").J();
                        object2.U("$ref", SchemaPrefix + p(tableName));
                        object2.U().U();
                        if (this.n <= wTz.g)
                        {
                            object2.U().U();
                        }
                        
                        object2.U().U().U().U().U();
                        // ErrorResponse goes under the key from U() next to the 200 entry.
                        object2.X(U() , ErrorResponse, false);
                        object2.U();
                        wYT.O( object2 );

                        
                        object2.U();
                    }
                    else if (UnV.pJ(methods[index], "post"))
                    {
                        // post answers 201 with the entity, wrapped in d under the same n
                        // condition as the list; its request body is required and references the
                        // table schema.
                        object2.U("post").J();
                        object2.U("summary", "Create " + tableName);
                        object2.U("description", "Creates a new " + tableName + " object with the specified parameters.");
                        object2.U("tags").S().X(tableName).R();
                        object2.U("operationId", "create" + tableName);
                        object2.U("requestBody").J();
                        object2.U("description", "The " + tableName + " entity to post");
                        object2.U("content").J().U("application/json").J().U("schema").J().U("$ref", SchemaPrefix + p(tableName)).U().U().U();
                        object2.X("required", "true", false).U();
                        object2.U("responses").J();
                        object2.U("201").J();
                        object2.U("description", tableName + " created");
                        object2.U("content").J().U("application/json").J();
                        object2.U("schema").J();
                        if (this.n <= wTz.g)
                        {
                            object2.U("type", "object").U("properties").J().U("d").J();
                        }
                        object2.U("$ref", SchemaPrefix + p(tableName));
                        if (this.n <= wTz.g)
                        {
                            object2.U().U();
                        }
                        object2.U().U().U().U();
                        object2.X(U() , ErrorResponse, false).U();
                        wYT.O( object2 );

                        object2.U();
                    }
                    else if (supportsUpdateDelete && UnV.pJ(methods[index], "delete"))
                    {
                        // With supportsUpdateDelete, delete sits on the collection path with an
                        // empty parameters list and answers 204.
                        object2.U("delete").J();
                        object2.U("summary", "Delete " + tableName);
                        object2.U("description", "Deletes the specified " + tableName + " object.");
                        object2.U("tags").S().X(tableName).R();
                        object2.U("operationId", "delete" + tableName);
                        object2.U("parameters").S().R();
                        object2.U("responses").J();
                        object2.U("204").J().U("description", tableName + " deleted");
                        object2.U().X( U() , ErrorResponse, false).U();
                        wYT.O( object2 );

                        object2.U();
                    }
                    else if (supportsUpdateDelete && UnV.pJ(methods[index], "put"))
                    {
                        // With supportsUpdateDelete, put also sits on the collection path; the
                        // body is required and the 204 response carries an empty content object.
                        object2.U("put").J();
                        object2.U("summary", "Update " + tableName);
                        object2.U("description", "Updates the specified " + tableName + " object.");
                        object2.U("tags").S().X(tableName).R();
                        object2.U("operationId", "update" + tableName);
                        object2.U("requestBody").J();
                        object2.U("description", "The " + tableName + " entity to update.");
                        object2.X("required", "true", false);
                        object2.U("content").J().U("application/json").J();
                        object2.U("schema").J().U("$ref", SchemaPrefix + p(tableName));
                        object2.U().U().U().U();

                        object2.U("responses").J();
                        object2.U("204").J().U("description", tableName + " updated").U("content").J().U().U();
                        object2.X(U(), ErrorResponse, false);
                        object2.U();
                        wYT.O( object2 );
                        object2.U();
                    }
                }
                // The collection path is stored even when no method matched, in which case it
                // holds no operations.
                object2.U();
                geo.X("/" + tableName, object2.ToString(), false);

                // Second pass: each get adds a count path, the collection path plus /$count, whose
                // only query option is $filter and whose 200 body is plain text.
                for (int index = 0; index < methods.Length; index++)
                {
                    if (UnV.pJ(methods[index], "get"))
                    {

                        // object2.Y() is called before reuse, and the count path's text is stored
                        // in geo inside the loop.
                        object2.Y().J().U("get").J();
                        object2.U("summary", "Return count of " + tableName);
                        object2.U("description", "Returns count of records from the " + tableName + " entity that match the specified query parameters.  All count will be returned when no parameters are specified.");
                        object2.U("tags").S().X(tableName).R();
                        object2.U("operationId", "get" + tableName + "Count");
                        object2.U("parameters").S();
                        object2.J().U("name", "$filter").U("in", "query");
                        object2.U("schema").J().U("type", "string").U();
                        object2.U("description", "Use this to filter the results by specific property values. For example, you can use the following filter to retrieve records with the name 'John': $filter=Name eq 'John'").U();
						object2.R();
                        
                        object2.U("responses").J();
                        object2.U("200").J();
						object2.U("description", "The count");
                        object2.U("content").J().U("text/plain; charset=utf-8").J().U("schema").J();
                        // The count schema is written by U with SchemaPrefix, followed by format
                        // int32.
                        U( object2 , SchemaPrefix);
                        object2.U("format", "int32").U().U().U();

                        object2.U().X(U(), TextErrorResponse, false).U();
                        wYT.O( object2 );
                        object2.U().U();
                        geo.X("/" + tableName + "/$count", object2.ToString(), false);
                    }
                }
                // The keyed path is built only when supportsUpdateDelete is false and at least one
                // key column was found.
                if (!supportsUpdateDelete && keyName.M() > 0)
                {
                    // Key path example: table Orders with key Id gives /Orders('{Id}', before the
                    // last step; keys A and B give /Orders(A='{A}',B='{B}', because names are
                    // written only with more than one key. mXS.D then gets the length minus one
                    // before the closing parenthesis is appended.
                    string data5 = "/" + tableName + "(";
                    wTB data6 = new wTB();
                    for (int index = 0; index < keyName.M(); index++)
                    {
                        string textSanitize = keyName.p(index);
                        data6.J();
                        // Each key becomes a required path parameter whose type and format come
                        // from wYT.D on the key's cdatatype; data6 collects them so every keyed
                        // operation can copy the same list.
                        data6.U("name", textSanitize).U("in", "path").U("description", "The key " + textSanitize).X("required", "true", false);
						
                        wYT.D(keyJson.p(index), data1);
                        
                        data6.U("schema").J();
                        data6.U("type", data1[0]);
                        if (data1[1] != null)
                        {
                            data6.U("format", data1[1]);
                        }
                        data6.U().U();

                        if (keyName.M() > 1)
                        {
                            data5 = data5 + textSanitize + "=";
                        }
                        data5 = data5 + "'{" + textSanitize + "}',";
                    }
                    data5 = mXS.D(data5, 0, data5.Length - 1) + ")";
                    // object2 is reused for the keyed path; get, delete and put each copy data6
                    // into their parameters.
                    object2.Y().J();
                    for (int index = 0; index < methods.Length; index++)
                    {
                        if (UnV.pJ(methods[index], "get"))
                        {
							// The keyed get adds a $select query option to the key parameters and
							// returns one entity, wrapped in d under the same n condition as the
							// list.
							object2.U("get").J();
                            object2.U("summary", "Return a single " + tableName);
                            object2.U("description", "Returns a single " + tableName + " object using the specified key.");
                            object2.U("tags").S().X(tableName).R();
                            object2.U("operationId", "get" + tableName);
                            object2.U("parameters").S();
                            object2.D(data6.ToString());
							object2.J().U("name", "$select").U("in", "query");
                            object2.U("schema").J().U("type", "string").U();
                            object2.U("description", "Select structural property").U();
							
                            object2.R();
							
                            object2.U("responses").J();
                            object2.U("200").J();
                            object2.U("description", tableName + " response");
                            object2.U("content").J().U("application/json").J();
                            object2.U("schema").J();
                            if (this.n <= wTz.g)
                            {
                                object2.U("type", "object").U("properties").J().U("d").J();
                            }
                            object2.U("$ref", SchemaPrefix + p(tableName));
                            if (this.n <= wTz.g)
                            {
                                object2.U().U();
                            }
                            object2.U().U().U().U();
                            
                            object2.X(U() , ErrorResponse, false);

                            object2.U();
                            wYT.O( object2 );

                            object2.U();
                        }
                        else if (UnV.pJ(methods[index], "delete"))
                        {
							// The keyed delete answers 204 with an empty content object.
							object2.U("delete").J();
                            object2.U("summary", "Delete " + tableName);
                            object2.U("description", "Deletes the specified " + tableName + " object.");
                            object2.U("tags").S().X(tableName).R();
                            object2.U("operationId", "delete" + tableName);
                            object2.U("parameters").S();
							object2.D(data6.ToString());
							object2.R();
                            object2.U("responses").J();
                            object2.U("204").J().U("description", tableName + " deleted");
							
                            object2.U("content").J().U().U();
                            
                            object2.X(U() , ErrorResponse, false);
                            
                            object2.U();
                            wYT.O( object2 );
                            
                            object2.U();
                        }
                        else if (UnV.pJ(methods[index], "put"))
                        {
                            // The keyed put describes both a 200 with the entity and a 204 with
                            // empty content.
                            object2.U("put").J();
                            object2.U("summary", "Update " + tableName);
                            object2.U("description", "Updates the specified " + tableName + " object.");
                            object2.U("tags").S().X(tableName).R();
                            object2.U("operationId", "update" + tableName);
                            object2.U("parameters").S();
							object2.D(data6.ToString()).R();
							
                            object2.U("requestBody").J();
                            object2.U("description", "The " + tableName + " entity to update.");
                            object2.X("required", "true", false);
							object2.U("content").J().U("application/json").J();
                            object2.U("schema").J().U("$ref", SchemaPrefix + p(tableName));
                            object2.U().U().U().U();

                            object2.U("responses").J();
                            object2.U("200").J();
                            object2.U("description", "EntitySet " + tableName);
                            object2.U("content").J().U("application/json").J();
                            object2.U("schema").J();
                            if (this.n <= wTz.g)
                            {
                                object2.U("type", "object").U("properties").J().U("d").J();
                            }
                            object2.U("$ref", SchemaPrefix + p(tableName));
                            if (this.n <= wTz.g)
                            {
                                object2.U().U();
                            }
                            object2.U().U().U().U();
                            
							
                            object2.U("204").J().U("description", tableName + " updated");
							object2.U("content").J().U().U();
                            
                            
                            object2.X(U() , ErrorResponse, false);
                            
                            object2.U();
                            wYT.O( object2 );
                            object2.U();
                        }
                    }
                    object2.U();

                    // The keyed path is stored once, after all methods are handled.
                    geo.X(data5, object2.ToString(), false);

                    // Third pass: each get adds the keyed path plus /{propertyName}/$value, a
                    // plain-text read of one property chosen by a required propertyName path
                    // parameter placed after the key parameters.
                    for (int index = 0; index < methods.Length; index++)
                    {
                        if (UnV.pJ(methods[index], "get"))
                        {

                            object2.Y().J().U("get").J();
							
                            object2.U("summary", "Return specified property value of specified " + tableName);
                            object2.U("description", "Returns property value of " + tableName + " object using the specified key and property name.");
                            object2.U("tags").S().X(tableName).R();
                            object2.U("operationId", "get" + tableName + "Property");
                            object2.U("parameters").S();
							object2.D(data6.ToString());
							object2.J().U("name", "propertyName").U("in", "path");
                            object2.U("schema").J().U("type", "string").U();
                            object2.U("description", "The property name").X("required", "true", false).U();

							object2.R();
                            object2.U("responses").J();
                            object2.U("200").J();
							
                            object2.U("description", "The property value");
                            object2.U("content").J().U("text/plain; charset=utf-8").J();
                            object2.U("schema").J();
                            // The property value schema is written by U with SchemaPrefix, as for
                            // the count.
                            U( object2 , SchemaPrefix);

                            object2.U().U().U().U();
                            object2.X(U() , TextErrorResponse, false);

                            object2.U();
                            wYT.O( object2 );
                            object2.U();
                            
                            object2.U();
                            geo.X(data5 + "/{propertyName}/$value", object2.ToString(), false);
                        }
                    }
                }
            }
        }
#endregion  
	}
}

/*
 * Talks to the SharePoint Lists SOAP service. Every request method calls r(), checks the list
 * name, names the SOAP action with G(), adds parameters with d() or h(), hands
 * SoapEnvelopeFactory.S() to l() or o(), and then walks the response by path with Q() and E(). One
 * shared ItemList of ListRow objects holds the items: GetListItems fills it, NewItem, UpdateItem
 * and DeleteItem turn it into an UpdateListItems batch through SendBatch, and the batch response
 * may replace it. Settings live in fields that Reset restores and ApplyOption reads or writes by
 * name, and results go to an IResultHandler owner when one is given.
 */
using System;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace SharePointProvider
{    
    internal sealed class ListsWebServiceClient
        : SoapClientBase
    {
        /// <summary>
        /// The handler is captured only when owner implements IResultHandler; otherwise
        /// NotifyStatus, NotifyRow and OnRowField forward nothing. A ServiceException thrown by
        /// Reset is swallowed so construction still completes, but any field after the failing step
        /// keeps its initializer value.
        /// </summary>
        public ListsWebServiceClient( Object owner, Object workspace )
            : base( owner, workspace )
        {
            if ( owner is IResultHandler )
            {
                // Parent result handler
                this.handler = (IResultHandler) owner;
            }

            try
            {
                Reset();
            }
            catch ( ServiceException )
            {

            }
        }

        /// <summary>
        /// Queued messages feed AddAttachment, which can take the first one in place of its path
        /// argument when allowLocalFile is on.
        /// </summary>
        public void AddMessage(string message)
        {
            this.messages.d( message );
        }
        
        /// <summary>
        /// These values, not the field initializers, are the effective defaults, because the
        /// constructor calls Reset. For example, returnItems is declared false but is true after
        /// construction, and so are includeUnspecifiedFields, continueOnError and useRawTagNames.
        /// Clearing rows here also drops every fetched or pending item.
        /// </summary>
        public void Reset()
        {
            this.messages.d( "" );

            // Set default for ListName
            this.listName.v( "" );

            // Set default for Query
            this.query.v( "" );

            // Set default for paging position
            this.nextPosition.v( "" );

            // Set default for Scope
            this.scope.v( "" );

            // Set default for RawEntry
            this.rawEntry.v( "" );

            // Set default for RowLimit
            this.rowLimit.v( "" );

            // Set default for Subfolder
            this.subfolder.v( "" );

            // Set default for QueryOptions
            this.queryOptions.v( "" );

            // Clear row objects
            this.rows.Clear();

            // Set default for ViewId
            this.viewId.v( "" );

            // Set default for ReturnItems
            this.returnItems = true;

            // Set default for Moderate
            this.moderate = false;

            // Set default for ExpandRecurrence
            this.expandRecurrence = false;

            // Set default for IncludeUnspecifiedFields
            this.includeUnspecifiedFields = true;

            // Set default for IncludeFieldsWithViewId
            this.includeFieldsWithViewId = false;

            // Set default for ContinueOnError
            this.continueOnError = true;

            // Set default for EscapeXML
            this.escapeXml = false;

            // Set default for UseRawTagNames
            this.useRawTagNames = true;

            // Set default for AllowLocalFile
            this.allowLocalFile = false;
            this.attachmentSource = null;

            this.B();
        }
        
        public void AddAttachment(string itemId, string path)
        {
            XmlBuilder action = new XmlBuilder();
            XmlBuilder baseName = new XmlBuilder();
            MimeAttachment attachment = new MimeAttachment();

            this.r();
            this.ValidateListName();

            // Content sources are tried in this order: an attachmentSource object first, then
            // messages.l() when allowLocalFile is on and messages.I() is above zero, then the path
            // argument.
            if ( this.attachmentSource != null )
            {
                this.N( this.attachmentSource, attachment );
            }
            else if ( this.allowLocalFile && this.messages.I() > 0 )
            {
                this.Y( this.messages.l(), attachment );
            }
            else
            {
                this.Y( path, attachment );
            }

            // The fileName parameter always comes from the path argument, even when a message or
            // attachmentSource supplies the content. The builder is trimmed only when the '/'
            // lookup returns a non-negative position.
            baseName.v( path );
            if ( baseName.Cf( '/' ) >= 0 )
            {
                baseName.CC( baseName.Cf( '/' ) + 1 );
            }

            // set SOAP action
            this.G( "AddAttachment", action );

            this.d( "listName", listName.S() );
            this.d( "listItemID", itemId );
            this.d( "fileName", baseName.S() );
            this.k( "attachment", attachment.n(), attachment.j() );

            attachment = null;

            // Submit query to SharePoint List Service
            this.o( SoapEnvelopeFactory.S(), true );
        }

        /// <summary>
        /// Sends every held row as a New batch, so rows must be prepared through GetRows first.
        /// With moderate set, the method name becomes Moderate instead of New.
        /// </summary>
        public void NewItem()
        {
            this.r();
            this.ValidateListName();
            this.SendBatch( "New" );
        }

        /// <summary>
        /// Sends the request only: unlike GetAttachmentCollection, no response path is walked and
        /// no handler is notified.
        /// </summary>
        public void DeleteAttachment( string itemId, string url )
        {
            XmlBuilder action = new XmlBuilder();

            this.r();
            this.ValidateListName();

            // set SOAP action
            this.G("DeleteAttachment", action);

            this.d("listName", listName.S());
            this.d("listItemID", itemId);
            this.d("url", url);

            this.l(SoapEnvelopeFactory.S());
        }

        /// <summary>
        /// Same flow as NewItem, with the Delete command applied to every held row.
        /// </summary>
        public void DeleteItem()
        {
            this.r();
            this.ValidateListName();        
            this.SendBatch( "Delete" );
        }

        /// <summary>
        /// Reports each attachment of one item through NotifyStatus, and keeps no list of its own.
        /// </summary>
        public void GetAttachmentCollection(string itemId)
        {
            XmlBuilder action = new XmlBuilder();
            XmlBuilder path = new XmlBuilder();

            this.r();
            this.ValidateListName();

            // set SOAP action
            this.G( "GetAttachmentCollection", action );

            this.d( "listName", listName.S() );
            this.d( "listItemID", itemId );
            
            // Submit query to SharePoint List Service
            this.l( SoapEnvelopeFactory.S() );
                
            // Response nodes are addressed by paths that start from the action text. After Q()
            // selects the Attachments node, E() gives the loop bound.
            path.v( action.S() );    
            path.B("/Attachments");

            base.Q(path.S());
            int count = base.E();

            for (int i = 0; i < count; ++i)
            {                         
                XmlBuilder itemPath = new XmlBuilder();
                XmlBuilder url = new XmlBuilder();

                itemPath.v(path.S());
                // Item indexes in the path are 1-based: for i = 0 the path is the action text
                // followed by /Attachments/[1].
                itemPath.B("/[");
                itemPath.a(i + 1);
                itemPath.B("]");

                base.Q(itemPath.S());
                    
                // Each URL is reshaped by FormatAttachmentUrl before NotifyStatus, so without an
                // IResultHandler owner the URLs are read but go nowhere.
                this.FormatAttachmentUrl(base.S(), url);
                this.NotifyStatus(url.S());          
            }

            base.n();
        }

        /// <summary>
        /// Fetches one page of items. Rows are cleared only when nextPosition is empty, so a call
        /// made after a response that carried ListItemCollectionPositionNext appends to the rows
        /// already held. When J is true, each response's position is stored back into nextPosition
        /// for the next call.
        /// </summary>
        public void GetListItems()
        {
            XmlBuilder action = new XmlBuilder();
            XmlBuilder path = new XmlBuilder();
            XmlBuilder viewFields = new XmlBuilder();

            this.r();
            this.ValidateListName();

            // set SOAP action
            this.G("GetListItems", action);

            // Set listName
            this.d("listName", listName.S());
                
            // Set viewId
            this.d("viewName", viewId.S());

            // Set query
            string queryText = this.query.S();
            this.h("query", queryText);

            if (this.nextPosition.P() == 0)
            {
                // Clear rows when no paging is pending
                this.rows.Clear();
            }        

            // Set ViewFields
            viewFields.B("<ViewFields>");

            // Each name FieldRefReader yields from ViewFieldNames becomes one FieldRef element.
            // With useRawTagNames false, the name is first passed through S() into encoded. With
            // raw names, the name Title gives <FieldRef Name="Title" />.
            FieldRefReader reader = new FieldRefReader();
            reader.w( ViewFieldNames.S(), "," );
            while (reader.P())
            {
                string fieldName = reader.h();
                XmlBuilder encoded = new XmlBuilder();

                if (useRawTagNames == false)
                {
                    XmlBuilder source = new XmlBuilder();
                    source.v( fieldName );
                    this.S( source, encoded );
                    fieldName = encoded.S();
                }

                viewFields.B("<FieldRef Name=\"");
                viewFields.B(fieldName);
                viewFields.B("\" />");
                    
            } //while (reader.P())

            viewFields.B( "</ViewFields>" );
            
            // viewFields carries the built element when includeFieldsWithViewId is true or viewId
            // is empty. A set viewId with includeFieldsWithViewId false sends an empty string
            // instead.
            this.h( "viewFields", includeFieldsWithViewId ? viewFields.S() : viewId.P() > 0 ? "" : viewFields.S() );

            // Set RowLimit
            this.d("rowLimit", rowLimit.S());

            // Configure rooted Query Options
            XmlBuilder options = new XmlBuilder();
            options.v( "<QueryOptions>" );
            // A non-empty queryOptions is inserted verbatim and takes the place of everything
            // built below. Subfolder, expandRecurrence, scope and paging are then not sent, and
            // nextPosition is left as it was.
            if ( queryOptions.P() > 0 )
            {
                // Set query options
                options.B( queryOptions.S() );
            }
            else
            {
                if ( subfolder.P() > 0)
                {
                    // Set folder
                    options.B( "<Folder>" );
                    options.B( subfolder.S() );
                    options.B( "</Folder>" );
                }

                if ( this.expandRecurrence )
                {
                    // Set ExpandRecurrence
                    options.B( "<ExpandRecurrence>TRUE</ExpandRecurrence>" );
                }

                // The position is written with Cu rather than B and then cleared, so each stored
                // position goes out in one request only; the response handling below stores the
                // next one.
                if ( this.nextPosition.P() > 0 )
                {
                    // Add paging element 
                    options.B( "<Paging ListItemCollectionPositionNext=\"" );
                    options.Cu( this.nextPosition.S() );
                    options.B( "\" />" );

                    // Clear paging options
                    this.nextPosition.o();
                }

                if ( scope.P() > 0 )
                {
                    // Set query scope
                    options.B( "<ViewAttributes Scope=\"" );
                    options.B( scope.S() );
                    options.B( "\" />" );
                }
            }

            options.B( "</QueryOptions>" );

            this.h( "queryOptions", options.S() );
            
            this.d("webID", "");
            
            // Submit query to SharePoint List Service
            this.l(SoapEnvelopeFactory.S());

            // Rows and the next paging position are read only when J is true; otherwise rows stay
            // as cleared or accumulated above.
            if (J == true)
            {
                // Determined entries per iteration
                path.v( action.S() );
                path.B( "/listitems/rs:data/" );

                base.Q(path.S());
                // Over two calls: the first sends no Paging element and stores the returned
                // position; the second keeps the earlier rows, sends that position, and stores the
                // position after it.
                this.nextPosition.v( this.kB( "ListItemCollectionPositionNext" ) );
                
                int count = base.E();
                for (int i = 0; i < count; ++i)
                {
                    path.v( action.S() );
                    // Items are 1-based in the path: i = 0 selects the action text followed by
                    // /listitems/rs:data/[1].
                    path.B( "/listitems/rs:data/[" );
                    path.a( i + 1 );
                    path.B( "]" );

                    base.Q(path.S());

                    ListRow newRow = new ListRow();
                    rows.Add( newRow );

                    ListRow row = (ListRow) rows.x();

                    // Each kept attribute becomes one column of the new row. Its name goes into
                    // the id column and its value, from n(field), into the title column, which is
                    // the layout FindFieldValue and SendBatch read back.
                    int fieldCount = ((ResultReader)this).G();
                    for (int field = 0; field < fieldCount; ++field)
                    {
                        string name = I(field);
                        XmlBuilder decoded = new XmlBuilder();

                        // convert to open tag names
                        if (useRawTagNames == false)
                        {
                            XmlBuilder source = new XmlBuilder();
                            source.v( name );

                            this.w( source, decoded );
                            name = decoded.S();
                        }

                        // Filtering sees the name after any w() conversion, so IsFieldIncluded
                        // compares converted names when useRawTagNames is false.
                        if ( IsFieldIncluded(name) )
                        {
                            // Encode attribute occurance                      
                            row.AppendRow();

                            // Encode attribute name
                            row.SetId(name);

                            // Encode attribute value
                            row.SetTitle(n(field));
                        }
                                                
                    }//for(field = 0; field < fieldCount; ++field)

                     // Add inverse list for fields
                    rawEntry.v( j() );
                    
                    // rawEntry holds j() only around this callback, so a handler that reads the
                    // RawEntry option through ApplyOption inside NotifyRow gets the current item.
                    // The index passed is the 0-based loop counter i.
                    this.NotifyRow( i, this.kB( "ows_ID" ), this.kB( "ows_Title" ), this.kB( "ows_Created" ) );

                    rawEntry.o();
                } //for(i = 0; i < count; ++i)
            }

            base.n();
        }

        /// <summary>
        /// Scans the row's columns in order and returns the title of the first column whose id k()
        /// reports equal to fieldName. For a row with ids ows_ID, ows_Title and titles 5, Doc,
        /// asking for ows_Title stops at column 1 and returns Doc. The scan moves the row's cursor,
        /// and a missing field returns "", which cannot be told apart from an empty value.
        /// </summary>
        public string FindFieldValue( int rowIndex, string fieldName )
        {
            ListRow row = (ListRow) rows.o( rowIndex );

            for ( int i = 0; i < row.GetColumnCount(); ++i )
            {
                row.SetColumnIndex( i );

                if ( this.k( row.GetCurrentId(), fieldName ) == 0 )
                {
                    return row.GetCurrentTitle();
                }
            }

            return "";
        }

        /// <summary>
        /// Same flow as NewItem, with the Update command applied to every held row.
        /// </summary>
        public void UpdateItem()
        {
            this.r();
            this.ValidateListName();
            this.SendBatch( "Update" );
        }

        /// <summary>
        /// Both builders start as the full url. The separator position from Cg divides it into the
        /// leading part kept in result, up to separator + 1, and the trailing part held in
        /// fileName, which is then added back with Cs.
        /// </summary>
        private void FormatAttachmentUrl(string url, XmlBuilder result)
        {
            XmlBuilder fileName = new XmlBuilder();
            fileName.v( url );
            result.v( url );

            int separator;

            separator = fileName.Cg( "/" );

            fileName.CC( separator + 1 );
            result.v( 0, separator + 1 );

            result.Cs( fileName.S() );
        }

        /// <summary>
        /// Throws ServiceException 903 when listName is empty. Because every request method calls
        /// this before G() and any parameter, no request is built for an empty list name, and the
        /// error reaches the caller.
        /// </summary>
        private void ValidateListName()
        {
            if( this.listName.P() == 0 )
            {
                throw new ServiceException( 903, "No ListName has been specified." );
            }
        }

        /// <summary>
        /// Builds one UpdateListItems call from all held rows. The Batch root carries OnError
        /// Continue or Return according to continueOnError, plus a RootFolder when subfolder is
        /// set. Each row becomes a Method whose ID begins with its 0-based position and which is
        /// tagged Moderate, whatever the command, when moderate is true.
        /// </summary>
        private void SendBatch(string command)
        {
            XmlBuilder batch = new XmlBuilder();
            XmlBuilder fieldName = new XmlBuilder();
            XmlBuilder encodedName = new XmlBuilder();
            XmlBuilder action = new XmlBuilder();
            XmlBuilder path = new XmlBuilder();

            if ( this.continueOnError == true )
            {
                batch.v( "<Batch OnError=\"Continue\"" );
            }
            else
            {
                batch.v( "<Batch OnError=\"Return\"" );
            }

            if ( subfolder.P() > 0 )
            {
                // Set RootFolder from Subfolder field
                batch.B( " RootFolder=\"" );
                batch.B( subfolder.S() );
                batch.B( "\"");
            }

            // Terminate initial element
            batch.B( ">" );

            // Rows go out in list order; with no rows the request still carries an empty Batch
            // element.
            for ( int i = 0; i < rows.S(); ++i )
            {
                batch.B( "<Method ID=\"" );
                batch.a( i );
                batch.B( "" );
                if ( moderate == true )
                {
                    batch.B( "Moderate" );
                }
                else
                {
                    batch.B( command );
                }

                batch.B( "\">" );

                ListRow row = (ListRow) rows.o( i );
                for ( int j = 0; j < row.GetColumnCount(); ++j )
                {
                    row.SetColumnIndex( j );

                    // A column whose created text gives zero from h() becomes a Field named by its
                    // id (passed through S()) with its title as the value. Any other column
                    // contributes its created text verbatim instead of a Field.
                    if ( ((TextComparer)this).h( row.GetCurrentCreated() ) == 0 )
                    {
                        // Add as field
                        fieldName.v( row.GetCurrentId() );

                        this.S( fieldName, encodedName );

                        batch.B( "<Field Name=\"" );
                        batch.B( encodedName.S() );
                        batch.B( "\">" );

                        // With escapeXml the value goes through Cu; otherwise it is appended
                        // unchanged with B.
                        if (escapeXml == true)
                        {
                            batch.Cu(row.GetCurrentTitle());
                        }
                        else
                        {
                            batch.B(row.GetCurrentTitle());
                        }
                        batch.B( "</Field>" );
                    }
                    else
                    {
                        // Add as special build
                        batch.B( row.GetCurrentCreated() );
                    }

                }//for (j = 0; j < row.GetColumnCount(); ++j)

                batch.B( "</Method>" );

            } // for (int i = 0; i < rows.S(); ++i)

            batch.B( "</Batch>" );

            // set SOAP action
            this.G( "UpdateListItems", action );

            // set listName
            this.d( "listName", listName.S() );
           
            // Set updates
            this.h( "updates", batch.S() );
              
            // Submit query to SharePoint List Service
            this.l( SoapEnvelopeFactory.S() );

            // Parse query SharePoint List Service
            this.I( "UpdateListItems", "" );

            // With returnItems true, rows is cleared and refilled from the response, so afterwards
            // it holds what the service returned rather than what was sent; with it false, the
            // sent rows stay. Unlike GetListItems, every attribute is kept and no name passes
            // through w().
            if ( this.returnItems == true )
            { 
                path.v( action.S() );
                path.B( "/Results/" );

                base.Q(path.S());
                int count = base.E();
                    
                // Clear for new entries
                rows.Clear();

                for (int i = 0; i < count; ++i)
                {                         
                    // Set IPath
                    path.v( action.S() );
                    path.B( "/Results/[" );
                    path.a( i + 1 );
                    path.B( "]/z:row" );

                    // Result entries for which G(path) is false are skipped, but i still advances,
                    // so the index given to NotifyRow is the result's position, not a count of
                    // rows added.
                    if ( ((ResultReader)this).G( path.S() ) == true )
                    {

                        base.Q( path.S() );

                        ListRow newRow = new ListRow();
                        rows.Add( newRow );

                        ListRow row = (ListRow) rows.x();

                        int fieldCount = ((ResultReader)this).G();
                        for (int field = 0; field < fieldCount; ++field)
                        {

                            // Encode attribute occurance
                            row.AppendRow();

                            // Encode attribute name
                            row.SetId( I(field) );

                            // Encode attribute value
                            row.SetTitle( n(field) );
                        }
                        
                        // Add inverse list for fields
                        rawEntry.v( j() );

                        this.NotifyRow( i, this.kB( "ows_ID" ), this.kB( "ows_Title" ), this.kB( "ows_Created" ) );

                        rawEntry.o();
                    }
                }
            }

            base.n();
        }

        /// <summary>
        /// Decides whether GetListItems keeps an attribute. Either quick path accepts everything;
        /// otherwise both sides lose a leading ows_ (four characters, hence CC(4)) before k()
        /// compares them. So ows_Title matches an accepted name Title or ows_Title, and the loop
        /// stops at the first match.
        /// </summary>
        private bool IsFieldIncluded( string name )
        {
            bool t = false;

            // --(execute quick path)---

            if ( includeUnspecifiedFields == true )
            {
                // Reset leaves includeUnspecifiedFields true, so by default every field passes and
                // ViewFieldNames only shapes the request.
                t = true;
            }
            else if ( ViewFieldNames.P() == 0 ) 
            {
                // When the optional fields parameter is empty, accept every field
                t = true;
            }
            else
            {
                XmlBuilder candidate = new XmlBuilder();
                candidate.v( name );

                // --(execute long path)---

                // Copy passed string
                candidate.d();

                // Remove assigned prefix
                if ( candidate.CN( "ows_" ) == true )
                {
                    // Remove prefix
                    candidate.CC( 4 );
                }

                // Compare with accepted field names
                FieldRefReader reader = new FieldRefReader();
                reader.w( ViewFieldNames.S(), "," );
                while ( reader.P() )
                {
                    // Encode field names
                    XmlBuilder accepted = new XmlBuilder();
                    accepted.v( reader.h() );

                    // Copy passed string
                    accepted.d();

                    // Remove assigned prefix
                    if ( accepted.CN( "ows_" ) == true )
                    {
                        // Skip past prefix
                        accepted.CC( 4 );
                    }

                    // Do comparison
                    if ( this.k( accepted.S(), candidate.S() ) == 0 )
                    {
                        t = true;
                        break;
                    }
                } //while(reader.P())
            }
            
            return t;       
        }

        /// <summary>
        /// Returns the live list, not a copy: rows edited here are what the next NewItem,
        /// UpdateItem or DeleteItem sends, and later fetches or batch results replace them.
        /// </summary>
        public ItemList GetRows()
        {
            ItemList result = this.rows;

            return result;
        }

        public void SetListName(string value)
        {
            this.listName.v( value );
        }

        /// <summary>
        /// A non-empty position makes the next GetListItems keep the existing rows and send a
        /// Paging element.
        /// </summary>
        public void SetNextPosition(string value)
        {
            this.nextPosition.v( value );
        }

        public void SetQuery(string value)
        {
            this.query.v( value );
        }

        /// <summary>
        /// Status text is dropped when no IResultHandler owner was given.
        /// </summary>
        public void NotifyStatus(string status)
        {
            // notify handler if present
            if ( this.handler != null )
            {
                this.handler.OA( status );
            }            
        }

        public void NotifyRow( int index, string id, string title, string created )
        {
            // notify handler if present
            if ( this.handler != null )
            {
                this.handler.b(index, id, title, created);
            }
        }

        /// <summary>
        /// Base handling runs before the handler sees the field.
        /// </summary>
        public override void OnRowField(int index, string value)
        {
            base.OnRowField( index, value );

            // notify handler if present
            if ( this.handler != null )
            {
                this.handler.R(index, value);
            }
        }
        
        /// <summary>
        /// Reads or writes one named setting. When option.S() is true the current value comes back
        /// as text, with booleans as True or False. Otherwise the field is set from option.j(), or
        /// from option.a() for switches, and "" is returned. Names not listed here go to the base
        /// class.
        /// </summary>
        protected internal override string ApplyOption(QueryParameters option)
        {
            string result = "";

            if (option.P("RowLimit"))
            {
                if (option.S())
                {
                    result = this.rowLimit.S();
                }
                else
                {
                    this.rowLimit.v(option.j());
                }
            }
            else if (option.P("RawEntry"))
            {
                if (option.S())
                {
                    result = this.rawEntry.S();
                }
                else
                {
                    this.rawEntry.v(option.j());
                }
            }
            else if (option.P("Subfolder"))
            {
                if (option.S())
                {
                    result = this.subfolder.S();
                }
                else
                {
                    this.subfolder.v(option.j());
                }
            }
            else if (option.P("ExpandRecurrence"))
            {
                if (option.S())
                {
                    result = expandRecurrence.ToString();
                }
                else
                {
                    this.expandRecurrence = option.a();
                }
            }
            else if ( option.P( "IncludeUnspecifiedFields" ) )
            {
                if ( option.S() )
                {
                    result = includeUnspecifiedFields.ToString();
                }
                else
                {
                    this.includeUnspecifiedFields = option.a();
                }
            }
            else if (option.P("Scope"))
            {
                if (option.S())
                {
                    result = this.scope.S();
                }
                else
                {
                    this.scope.v(option.j());
                }
            }
            else if (option.P("QueryOptions"))
            {
                if (option.S())
                {
                    result = this.queryOptions.S();
                }
                else
                {
                    this.queryOptions.v(option.j());
                }
            }
            else if (option.P("ViewId"))
            {
                if (option.S())
                {
                    result = this.viewId.S();
                }
                else
                {
                    this.viewId.v(option.j());
                }
            }
            else if (option.P("ReturnItems"))
            {
                if (option.S())
                {
                    result = this.returnItems.ToString();
                }
                else
                {
                    this.returnItems = option.a();
                }
            }
            else if (option.P("Moderate"))
            {
                if (option.S())
                {
                    result = this.moderate.ToString();
                }
                else
                {
                    this.moderate = option.a();
                }
            }
            else if (option.P("IncludeFieldsWithViewId"))
            {
                if (option.S())
                {
                    result = this.includeFieldsWithViewId.ToString();
                }
                else
                {
                    this.includeFieldsWithViewId = option.a();
                }
            }
            else if (option.P("ContinueOnError"))
            {
                if ( option.S() )
                {
                    result = this.continueOnError.ToString();
                }
                else
                {
                    this.continueOnError = option.a();
                }
            }
            else if (option.P("EscapeXML"))
            {
                if ( option.S() )
                {
                    result = this.escapeXml.ToString();
                }
                else
                {
                    this.escapeXml = option.a();
                }
            }
            else if (option.P("UseRawTagNames"))
            {
                if ( option.S() )
                {
                    result = this.useRawTagNames.ToString();
                }
                else
                {
                    this.useRawTagNames = option.a();
                }
            }
            else if (option.P("AllowLocalFile"))
            {
                if ( option.S() )
                {
                    result = this.allowLocalFile.ToString();
                }
                else
                {
                    this.allowLocalFile = option.a();
                }
            }
            else
            {
                result = base.ApplyOption(option);
            }

            return result;
        }

        // Attributes
        private bool returnItems = false; 
        /// <summary>
        /// These initializers hold only until the constructor's Reset call, which turns
        /// returnItems, includeUnspecifiedFields, continueOnError and useRawTagNames on.
        /// </summary>
        private bool moderate = false;
        private bool expandRecurrence = false;
        private bool includeUnspecifiedFields = false;
        private bool includeFieldsWithViewId = false;
        private bool continueOnError = false;
        private bool escapeXml = false;
        private bool useRawTagNames = false;
        private bool allowLocalFile = false;

        // Collections
        private ItemList rows = new ItemList();

        /// <summary>
        /// Set only by the constructor; while null, every notification method does nothing.
        /// </summary>
        private IResultHandler handler = null;
        
        // Arguments
        private XmlBuilder listName = new XmlBuilder();
        private XmlBuilder query = new XmlBuilder();
        /// <summary>
        /// Paging cursor shared by GetListItems and SetNextPosition: whether it is empty decides if
        /// rows are cleared, and it is cleared once sent.
        /// </summary>
        private XmlBuilder nextPosition = new XmlBuilder();
        private XmlBuilder scope = new XmlBuilder();
        /// <summary>
        /// Holds the current item's raw entry only while NotifyRow runs; ApplyOption exposes it
        /// under RawEntry.
        /// </summary>
        private XmlBuilder rawEntry = new XmlBuilder();
        private XmlBuilder rowLimit = new XmlBuilder();
        /// <summary>
        /// Used both as the Folder query option in GetListItems and as the Batch RootFolder in
        /// SendBatch.
        /// </summary>
        private XmlBuilder subfolder = new XmlBuilder();
        /// <summary>
        /// When non-empty, replaces every built query option in GetListItems.
        /// </summary>
        private XmlBuilder queryOptions = new XmlBuilder();

        // Messages
        private MessageQueue messages = new MessageQueue();

        /// <summary>
        /// Sent as viewName in GetListItems; when set, it also empties viewFields unless
        /// includeFieldsWithViewId is true.
        /// </summary>
        private XmlBuilder viewId = new XmlBuilder();

        // Attachment source
        private AttachmentSource attachmentSource = null;

    } // class ListsWebServiceClient: SoapClientBase
}//namespace

/*
 * Reads and changes the views of a list over SOAP. Callers fill the view settings through the
 * setters and then call one of the Prepare methods. Each Prepare method records an operation code,
 * checks the fields that operation needs, and runs Execute. Execute builds the request for that
 * code and copies the view data from the results back into the same fields, so the getters
 * afterwards return what came back. The view collection call can also keep each view's attributes
 * in parallel string lists and report each view to the owning ViewSink. ResolveField exposes the
 * row limit, the stored views, the calendar data and the last raw entry by name.
 */
using System;

namespace SharePointProvider
{
    internal sealed class ListViewsClient : SoapClientBase
    {
        /// <summary>
        /// Set only when the owner passed to the constructor is a ViewSink. Otherwise it stays
        /// null, and NotifyViewInfo and OnError then skip the callback.
        /// </summary>
        private ViewSink viewSink = null;
        private XmlBuilder       listName = new XmlBuilder();
        private XmlBuilder       viewName = new XmlBuilder();
        private XmlBuilder         viewId = new XmlBuilder();
        private XmlBuilder        viewUrl = new XmlBuilder();
        private XmlBuilder       viewType = new XmlBuilder();
        private XmlBuilder     viewFields = new XmlBuilder();
        private XmlBuilder          query = new XmlBuilder();
        /// <summary>
        /// Prefix put in front of every result path ("/View", "/Views/[k]" and so on) before that
        /// path goes to Q. Each case in Execute also hands it to G.
        /// </summary>
        private XmlBuilder       rootPath = new XmlBuilder();
        private XmlBuilder       viewData = new XmlBuilder();
        private XmlBuilder calendarViewStyles = new XmlBuilder();
        /// <summary>
        /// Holds the j() output for the view read by GetView, or for the last entry walked by
        /// GetViewCollection, and is returned for the RawEntry field.
        /// </summary>
        private XmlBuilder       rawEntry = new XmlBuilder();
        private bool     isDefaultView = false;
        /// <summary>
        /// Operation code set by the Prepare methods: 1 add, 2 delete, 3 get, 4 get collection, 5
        /// update. ResetState sets it to 0, which matches no case in Execute.
        /// </summary>
        private int       operation = 0;
        /// <summary>
        /// Value sent in the paged RowLimit element. It starts at 100 and ResetState restores 100.
        /// Replies to GetView and UpdateView overwrite it, and so does writing the RowLimit field.
        /// </summary>
        private int        rowLimit = 100;
        /// <summary>
        /// Parallel lists filled by GetViewCollection only while storeViews is set, where the same
        /// position in each list describes one view. ResetState leaves these lists and storeViews
        /// untouched.
        /// </summary>
        private StringList      viewIds = new StringList();
        private StringList    viewNames = new StringList();
        private StringList    viewTypes = new StringList();
        private StringList     viewUrls = new StringList();
        private StringList viewDefaults = new StringList();
        private bool        storeViews = false;

        /// <summary>
        /// ResetState runs here so every builder starts in a known state. Any ServiceException it
        /// raises is ignored, so construction does not fail for that reason.
        /// </summary>
        public ListViewsClient( Object owner, Object context )
            : base( owner, context )
        {
            if ( owner is ViewSink ) viewSink = (ViewSink) owner;

            try
            {
                this.ResetState();
            }
            catch ( ServiceException )
            {
            }
        }

        public string GetListName()
        {
            string value = this.listName.S();
            return ( value );
        }

        public string GetQuery()
        {
            string value = this.query.S();
            return ( value );
        }

        public string GetViewName()
        {
            string value = this.viewName.S();
            return ( value );
        }

        public string GetViewId()
        {
            string value = this.viewId.S();
            return ( value );
        }

        public string GetViewType()
        {
            string value = this.viewType.S();
            return ( value );
        }

        public string GetViewFields()
        {
            string value = this.viewFields.S();
            return ( value );
        }

        public void SetListName( string value )
        {
            this.listName.v( value );
        }

        public void SetQuery( string value )
        {
            this.query.v( value );
        }

        public void SetViewName( string value )
        {
            this.viewName.v( value );
        }

        public void SetViewId( string value )
        {
            this.viewId.v( value );
        }

        public void SetViewType( string value )
        {
            this.viewType.v( value );
        }

        public void SetViewFields( string value )
        {
            this.viewFields.v( value );
        }

        public void SetViewUrl( string value )
        {
            this.viewUrl.v( value );
        }

        public bool GetDefaultView()
        {
            bool value = this.isDefaultView;
            return ( value );
        }

        public void SetDefaultView( bool value )
        {
            this.isDefaultView = value ;
        }

        /// <summary>
        /// Execute runs this check after the operation-specific checks. So an add with neither a
        /// list nor a view name raises the 901 view-name error, not 903.
        /// </summary>
        private void ValidateListName()
        {
            if ( this.listName.P() == 0 )
            {
                throw new ServiceException( 903, "List not specified." );
            }
        }

        private void ValidateViewName()
        {
            if ( this.viewName.P() == 0 )
            {
                throw new ServiceException( 901, "ViewName not specified." );
            }
        }

        private void ValidateViewId()
        {
            if ( this.viewId.P() == 0 )
            {
                throw new ServiceException( 902, "ViewId not specified." );
            }
        }

        private void ValidateViewFields()
        {
            if ( this.viewFields.P() == 0 )
            {
                throw new ServiceException( 904, "ViewFields not specified." );
            }
        }

        /// <summary>
        /// Only add and update call this, so delete and get leave the type unchecked. Code 906 is
        /// thrown unless CR matches one of the three names.
        /// </summary>
        private void ValidateViewType()
        {
            if ( ! ( this.viewType.CR( "Calendar" ) ||
                     this.viewType.CR( "Grid"     ) ||
                     this.viewType.CR( "Html"     )    ) )
            {
                throw new ServiceException( 906, "Invalid ViewType. ViewType must be " +
                    "one of the values \"Calendar\", \"Grid\" or \"Html\"." );
            }
        }

        /// <summary>
        /// Returns E() for the node at rootPath plus path, or 0 if any step throws. A missing or
        /// unreadable node therefore makes the callers' loops run zero times.
        /// </summary>
        private int CountNodes( string path )
        {
            XmlBuilder temp = new XmlBuilder();
            int count = 0;

            try
            {
                temp.v( rootPath.S() );
                temp.B( path );
                this.Q( temp.S() );
                count = base.E();
            }
            catch ( Exception )
            {
            }

            return ( count );
        }

        /// <summary>
        /// Copies the Name, DisplayName, Type and Url attributes and the DefaultView flag of the
        /// node at path into the fields behind the getters. Name goes to viewId and DisplayName to
        /// viewName. This method catches no exceptions, so a failure here leaves Execute.
        /// </summary>
        private void ReadViewAttributes( string path )
        {
            XmlBuilder temp = new XmlBuilder();

            temp.v( this.rootPath.S() );
            temp.B( path );
            this.Q( temp.S() );

            this.SetViewId( ( (ResultReader) this ).l( "Name"        ) );
            this.SetViewName( ( (ResultReader) this ).l( "DisplayName" ) );
            this.SetViewType( ( (ResultReader) this ).l( "Type"        ) );
            this.SetViewUrl( ( (ResultReader) this ).l( "Url"         ) );
            this.SetDefaultView( this.kk( "DefaultView" ) );
        }

        /// <summary>
        /// mode chooses what is read: 1 takes j(), 0 takes S(), and 2 takes S() and wraps it in a
        /// CalendarViewStyles element only when P() reports more than 0. Any other mode puts
        /// nothing into target after o(). Exceptions are swallowed, so target keeps whatever it
        /// held when the failure happened.
        /// </summary>
        private void ReadNodeValue( string path, int mode, XmlBuilder target )
        {
            XmlBuilder fullPath = new XmlBuilder();
            XmlBuilder styles = new XmlBuilder();

            try
            {
                // target.o() runs before any step that can throw.
                target.o();

                fullPath.v( rootPath.S() );
                fullPath.B( path );
                Q( fullPath.S() );

                if ( mode == 1 )
                {
                    target.v( j() );
                }
                else if ( mode == 0 )
                {
                    target.v( S() );
                }
                else if ( mode == 2 )
                {
                    styles.v( S() );

                    if ( styles.P() > 0 )
                    {
                        target.v( "<CalendarViewStyles>" );
                        target.Co( styles.S() );
                        target.B( "</CalendarViewStyles>" );
                    }
                }

            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// Reads the node text with mode 0 and returns defaultValue when P() reports 0, otherwise
        /// G(). The row limit is read with a default of 100, so a reply without RowLimit text puts
        /// 100 back.
        /// </summary>
        private int ReadInt( string path, int defaultValue )
        {
            XmlBuilder text = new XmlBuilder();

            this.ReadNodeValue( path, 0, text );

            return ( text.P() == 0 ? defaultValue : text.G() );
        }

        /// <summary>
        /// Rebuilds viewFields from the reply. CountNodes gives n, then entries 1 to n are
        /// addressed as "/View/ViewFields/[k]" and their Name attributes are passed to B one after
        /// another. This is the comma-separated form that BuildViewFields reads.
        /// </summary>
        private void ReadViewFields()
        {
            int count = this.CountNodes( "/View/ViewFields" );

            this.viewFields.o();

            for ( int i = 0 ; i < count ; ++i )
            {
                XmlBuilder path = new XmlBuilder();

                path.v( this.rootPath.S() );
                path.B( "/View/ViewFields/[" );
                // Path positions start at 1, so loop index 0 addresses "[1]".
                path.a( i + 1 );
                path.B( "]" );
                Q( path.S() );

                string name = ( (ResultReader) this ).l( "Name" );

                // The comma is added only once viewFields reports P() above 0 after the o() before
                // the loop, so the first name gets no comma before it.
                if ( this.viewFields.P() > 0 )
                {
                    this.viewFields.B( "," );
                }

                this.viewFields.B( name );
            }
        }

        /// <summary>
        /// Writes one FieldRef element for each item the reader yields from the viewFields text,
        /// which is read with "," as separator.
        /// </summary>
        private void BuildViewFields( XmlBuilder target )
        {
            FieldRefReader reader = new FieldRefReader();

            target.v( "<ViewFields>" );

            for ( reader.w( this.viewFields.S(), "," ) ; reader.P() ; )
            {
                target.B( "<FieldRef Name=\"" );
                target.B( reader.h() );
                target.B( "\" />" );
            }

            target.B( "</ViewFields>" );
        }

        /// <summary>
        /// The element is always marked Paged='TRUE'. With the default row limit its value is 100.
        /// </summary>
        private void BuildRowLimit( XmlBuilder target )
        {
            target.v( "<RowLimit Paged='TRUE'>"    );
            target.a( this.rowLimit );
            target.B( "</RowLimit>"               );
        }

        /// <summary>
        /// Adds the attribute only when h(value) is above 0. The value goes through
        /// SecurityElement.Escape, so quotes, ampersands and angle brackets in it cannot close the
        /// single-quoted attribute early.
        /// </summary>
        private void AppendAttribute( string name, string value, XmlBuilder target )
        {
            if ( ( (TextComparer) this ).h( value ) > 0 )
            {
                target.B( " "    );
                target.B( name   );
                target.B( "='"   );
                target.B( System.Security.SecurityElement.Escape( value ) );
                target.B( "'"    );
            }
        }

        /// <summary>
        /// Only UpdateView uses this. It gathers Name, DefaultView, Type, DisplayName and Url into
        /// one attribute string and passes it to V with "View". DefaultView is written as TRUE or
        /// FALSE here, while AddView's makeViewDefault uses lowercase true or false.
        /// </summary>
        private void BuildViewAttributes()
        {
            XmlBuilder temp = new XmlBuilder();

            this.AppendAttribute( "Name"       , this.viewId.S()                     , temp );
            this.AppendAttribute( "DefaultView", this.isDefaultView ? "TRUE" : "FALSE", temp );
            this.AppendAttribute( "Type"       , this.viewType.S()                   , temp );
            this.AppendAttribute( "DisplayName", this.viewName.S()                   , temp );
            this.AppendAttribute( "Url"        , this.viewUrl.S()                    , temp );

            this.V( "View", temp.S(), "" );
        }

        /// <summary>
        /// r() runs first, then the list check, then the case for the current operation. Delete,
        /// get and update send viewId as the viewName parameter, but add sends viewName. After an
        /// add, the reply's Name attribute becomes viewId.
        /// </summary>
        private void Execute()
        {
            XmlBuilder fields = new XmlBuilder();
            XmlBuilder path = new XmlBuilder();
            int count;

            this.r();
            this.ValidateListName();

            switch ( this.operation )
            {
                case 1:   // Add View

                    this.G( "AddView", this.rootPath );
                    this.d( "listName", this.listName.S() );
                    this.d( "viewName", this.viewName.S() );

                    // The same fields builder is passed to BuildViewFields and handed to h, and
                    // only afterwards passed to BuildRowLimit and handed to h again. The rowLimit
                    // build must therefore stay after the viewFields text is sent.
                    this.BuildViewFields( fields );
                    this.h( "viewFields", fields.S() );
                    this.h( "query", this.query.S() );
                    this.BuildRowLimit( fields );
                    this.h( "rowLimit", fields.S() );
                    this.d( "type", this.viewType.S() );
                    this.d( "makeViewDefault", this.isDefaultView ? "true" : "false" );

                    // After the call, the reply's view attributes, query and field list replace
                    // the values the caller set.
                    this.l( this.aji.S() );
                    this.ReadViewAttributes( "/View" );
                    this.ReadNodeValue( "/View/Query", 1, this.query );
                    this.ReadViewFields();

                    break;

                case 2:   // Delete View

                    this.G( "DeleteView", this.rootPath );
                    this.d( "listName", this.listName.S() );
                    this.d( "viewName", this.viewId.S() );

                    this.l( aji.S() );

                    break;

                case 3:   // Get View

                    this.G( "GetView", this.rootPath );
                    this.d( "listName", this.listName.S() );
                    this.d( "viewName", this.viewId.S() );

                    this.l( this.aji.S() );
                    this.ReadViewAttributes( "/View" );
                    // Unlike add and update, get also keeps the raw view node and its ViewData and
                    // CalendarViewStyles, with mode 2 wrapping the styles. It also reads the row
                    // limit, falling back to 100.
                    this.rawEntry.v( j() );

                    this.ReadNodeValue( "/View/Query", 1, this.query );
                    this.ReadNodeValue( "/View/ViewData", 1, this.viewData );
                    this.ReadNodeValue( "/View/CalendarViewStyles", 2, this.calendarViewStyles );
                    this.ReadViewFields();
                    this.rowLimit = this.ReadInt( "/View/RowLimit", 100 );

                    break;

                case 4:   // Get View Collection

                    // With storeViews off, the lists keep whatever an earlier collection call put
                    // in them.
                    if ( this.storeViews )
                    {
                        this.viewIds.a();
                        this.viewNames.a();
                        this.viewTypes.a();
                        this.viewUrls.a();
                        this.viewDefaults.a();
                    }

                    this.G( "GetViewCollection", this.rootPath );
                    this.d( "listName", this.listName.S() );

                    this.l( this.aji.S() );

                    // Each view is addressed as "/Views/[k]" for k from 1 to the count. When
                    // CountNodes fails the count is 0, and nothing is stored or reported.
                    count = this.CountNodes( "/Views" );

                    for ( int i = 0 ; i < count ; ++i )
                    {
                        path.v( this.rootPath.S() );
                        path.B( "/Views/[" );
                        path.a( i + 1 );
                        path.B( "]" );
                        this.Q( path.S() );

                        // rawEntry is replaced for each view, so after the loop it holds the last
                        // one.
                        this.rawEntry.v( j() );

                        string id = ( (ResultReader) this ).l( "Name" );
                        string displayName = ( (ResultReader) this ).l( "DisplayName" );
                        string type = ( (ResultReader) this ).l( "Type" );
                        string url = ( (ResultReader) this ).l( "Url" );
                        bool isDefault = this.kk( "DefaultView" );

                        if ( this.storeViews )
                        {
                            this.viewIds.iT( id );
                            this.viewNames.iT( displayName );
                            this.viewTypes.iT( type );
                            this.viewUrls.iT( url );
                            // viewDefaults holds the text "True" or "False", and ViewIsDefault
                            // returns it unchanged.
                            this.viewDefaults.iT( isDefault ? "True" : "False" );
                        }

                        // The sink gets the same five values read just above, read again from the
                        // current node.
                        this.NotifyViewInfo( ( (ResultReader) this ).l( "Name" ),
                            ( (ResultReader) this ).l( "DisplayName" ),
                            ( (ResultReader) this ).l( "Type" ),
                            ( (ResultReader) this ).l( "Url" ),
                            this.kk( "DefaultView" ) );
                    }

                    break;

                case 5:   // Update View

                    // Update sends the attributes from BuildViewAttributes before query,
                    // viewFields and rowLimit. The reply then overwrites the fields as in add, and
                    // the row limit as well.
                    this.G( "UpdateView", this.rootPath );
                    this.d( "listName", this.listName.S() );
                    this.d( "viewName", this.viewId.S() );

                    this.BuildViewAttributes();

                    this.h( "query", this.query.S() );
                    this.BuildViewFields( fields );
                    this.h( "viewFields", fields.S() );
                    this.BuildRowLimit( fields );
                    this.h( "rowLimit", fields.S() );

                    this.l( aji.S() );
                    this.ReadViewAttributes( "/View" );

                    this.ReadNodeValue( "/View/Query", 1, query );
                    this.ReadViewFields();
                    this.rowLimit = this.ReadInt( "/View/RowLimit", 100 );

                    break;
            }
        }

        /// <summary>
        /// Recreates any null builder, calls base.B(), then calls o() on each builder and restores
        /// the flag, operation code and row limit. storeViews and the five stored view lists are
        /// left as they are.
        /// </summary>
        public void ResetState()
        {
            if ( this.listName   == null ) this.listName   = new XmlBuilder();
            if ( this.viewName   == null ) this.viewName   = new XmlBuilder();
            if ( this.viewId     == null ) this.viewId     = new XmlBuilder();
            if ( this.viewUrl    == null ) this.viewUrl    = new XmlBuilder();
            if ( this.viewType   == null ) this.viewType   = new XmlBuilder();
            if ( this.rawEntry   == null ) this.rawEntry   = new XmlBuilder();
            if ( this.viewFields == null ) this.viewFields = new XmlBuilder();
            if ( this.query      == null ) this.query      = new XmlBuilder();
            if ( this.rootPath   == null ) this.rootPath   = new XmlBuilder();
            if ( this.viewData   == null ) this.viewData   = new XmlBuilder();
            if ( this.calendarViewStyles == null ) this.calendarViewStyles = new XmlBuilder();

            base.B();

            this.listName.o();
            this.viewName.o();
            this.viewId.o();
            this.viewUrl.o();
            this.viewType.o();
            this.viewFields.o();
            this.query.o();
            this.rawEntry.o();
            this.rootPath.o();
            this.viewData.o();
            this.calendarViewStyles.o();

            this.isDefaultView = false;
            this.operation = 0;
            this.rowLimit = 100;
        }

        /// <summary>
        /// Each Prepare method sets operation before its checks. A check that throws therefore
        /// leaves operation set without Execute having run. Add needs a view name, view fields and
        /// a valid type.
        /// </summary>
        public void PrepareAddView()
        {
            this.operation = 1;

            this.ValidateViewName();
            this.ValidateViewFields();
            this.ValidateViewType();

            this.Execute();
        }

        /// <summary>
        /// Of the view fields, delete checks only viewId.
        /// </summary>
        public void PrepareDeleteView()
        {
            this.operation = 2;

            this.ValidateViewId();

            this.Execute();
        }

        /// <summary>
        /// Get checks only viewId, and its reply refreshes every view field plus rawEntry, viewData
        /// and calendarViewStyles.
        /// </summary>
        public void PrepareGetView()
        {
            this.operation = 3;

            this.ValidateViewId();

            this.Execute();
        }

        /// <summary>
        /// No view fields are checked; only the list name, inside Execute.
        /// </summary>
        public void PrepareGetViewCollection()
        {
            this.operation = 4;

            this.Execute();
        }

        /// <summary>
        /// Update checks viewId and the type. The view name and view fields are not checked.
        /// </summary>
        public void PrepareUpdateView()
        {
            this.operation = 5;

            this.ValidateViewId();
            this.ValidateViewType();

            this.Execute();
        }

        /// <summary>
        /// Does nothing when the owner was not a ViewSink.
        /// </summary>
        public void NotifyViewInfo( string id,  string displayName, string type,
            string url, bool isDefault)
        {
            if ( this.viewSink != null )
                this.viewSink.D( id, displayName, type, url, isDefault );
        }

        /// <summary>
        /// The base class handles the error before the sink hears of it.
        /// </summary>
        public override void OnError( int code, string message )
        {
            base.OnError( code, message );

            if ( this.viewSink != null )
                this.viewSink.k( code, message );
        }

        /// <summary>
        /// Names are matched with P(), and S() chooses between reading and, for RowLimit and
        /// StoreViews, writing. Writes return "". CalendarViewData and CalendarViewStyles come from
        /// the last GetView, and RawEntry from the last GetView or GetViewCollection.
        /// </summary>
        protected internal override string ResolveField(QueryParameters parameters)
        {
            string value;

            // Reading returns rowLimit as text, for example "100". Writing stores x(), which the
            // next add or update sends in its RowLimit element.
            if ( parameters.P( "RowLimit" ) )
            {
                if ( parameters.S() )
                {
                    value = this.rowLimit + "";
                }
                else
                {
                    this.rowLimit = parameters.x();
                    value = "";
                }
            }
            else if ( parameters.P( "CalendarViewData" ) && parameters.S() )
            {
                value = this.viewData.S();
            }
            else if ( parameters.P( "CalendarViewStyles" ) && parameters.S() )
            {
                value = this.calendarViewStyles.S();
            }
            else if ( parameters.P( "StoreViews" ) )
            {
                // Works like RowLimit. Reading gives "True" or "False", because a bool
                // concatenated with "" turns into that text. Writing takes a().
                if ( parameters.S() )
                {
                    value = this.storeViews + "";
                }
                else
                {
                    this.storeViews = parameters.a();
                    value = "";
                }
            }
            else if ( parameters.P( "ViewCount" ) && parameters.S() )
            {
                value = this.viewIds.m()   + "";
            }
            else if ( parameters.P( "ViewId" ) && parameters.S() )
            {
                int index = parameters.l();
                value = index <= this.viewIds.m()      ? this.viewIds.iX( index ) : "";
            }
            else if ( parameters.P( "ViewName" ) && parameters.S() )
            {
                int index = parameters.l();
                value = index <= this.viewNames.m()    ? this.viewNames.iX( index ) : "";
            }
            else if ( parameters.P( "ViewType" ) && parameters.S() )
            {
                int index = parameters.l();
                value = index <= this.viewTypes.m()    ? this.viewTypes.iX( index ) : "";
            }
            else if ( parameters.P( "ViewURL" ) && parameters.S() )
            {
                int index = parameters.l();
                value = index <= this.viewUrls.m()     ? this.viewUrls.iX( index ) : "";
            }
            else if ( parameters.P( "ViewIsDefault" ) && parameters.S() )
            {
                int index = parameters.l();
                value = index <= this.viewDefaults.m() ? this.viewDefaults.iX( index ) : "";
            }
            else if ( parameters.P( "RawEntry" ) && parameters.S() )
            {
                value = this.rawEntry.S();
            }
            else
            {
                value = base.ResolveField( parameters );
            }

            return ( value );
        }
    }
}

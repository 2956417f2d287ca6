/*
 * Builds EDI output one segment at a time from calls that open and close an interchange, a
 * functional group, a transaction, a segment, an element and a component. The current nesting
 * level is kept in the state field: 0 nothing open, 1 interchange, 2 group, 3 transaction. Each
 * Start method first closes deeper open levels, opens the output when nothing was open, and begins
 * an EdiLoop as the current segment; element and component calls then fill that segment by index.
 * FlushSegment serializes the current segment through the handler picked by GetStandardId, encodes
 * it with the configured text encoding, writes it to the stream and passes the same bytes to the
 * listener. The End methods write trailer segments from the counts gathered along the way, and
 * CloseOutput releases the streams the writer owns.
 */
using System;
using System.Data;
using System.Windows.Forms;
namespace DataProvider
{
    /// <summary>
    /// Subclass of EdiTranslator that keeps component type 0 right after construction and again
    /// after every settings reset.
    /// </summary>
    internal sealed class ResettableEdiWriter :DataProvider.EdiTranslator
    {
        public ResettableEdiWriter ( object owner , object settings ) : base ( owner, settings )
        {
            this.SetComponentType ( 0 );
        }
        public override void ResetSettings ( )
        {
            // The base reset runs first, so component type 0 replaces whatever value that reset
            // leaves behind.
            base.ResetSettings ( );
            this.SetComponentType ( 0 );
        }
    }
    /// <summary>
    /// Its public methods must be called in nesting order: StartInterchange, an optional
    /// StartFunctionalGroup, StartTransaction, then StartSegment or StartLoop with element calls,
    /// closed by the matching End methods. A Start call at an outer level closes any inner levels
    /// itself.
    /// </summary>
    internal class EdiWriter :DataProvider.X12ParserSettings
    {
        /// <summary>
        /// Selects the ending appended after each segment: 0 appends nothing, 1 appends "\r", 2
        /// appends "\n" and any other value appends "\r\n"; it can only be changed while nothing is
        /// open.
        /// </summary>
        private int segmentSuffix;
        /// <summary>
        /// Holds 0, 1 or 2. With 0, OpenOutput refuses any path that EdiHelpers.IsValidUom accepts,
        /// and 2 sets the flag passed to FileWriteStream.
        /// </summary>
        private int fileWriteMode;
        /// <summary>
        /// Set once the header string from BuildHeaderString has been written, so later
        /// interchanges to the same target skip it; it is cleared when the output path changes or
        /// the writer resets.
        /// </summary>
        private bool headerWritten;
        private int state;
        /// <summary>
        /// Holds the level that was open when the current transaction started (0, 1 or 2).
        /// EndTransaction returns to it, and EndInterchange uses it to decide whether a group must
        /// be closed as well.
        /// </summary>
        private int previousState;
        /// <summary>
        /// Counts the groups in the current interchange and is cleared by StartInterchange.
        /// </summary>
        private int groupCount;
        /// <summary>
        /// Counts the transactions since the last StartFunctionalGroup, or since OpenOutput when no
        /// group was started.
        /// </summary>
        private int transactionCount;
        /// <summary>
        /// Counts the segments of the current transaction, including the header written by
        /// StartTransaction and the trailer written by EndTransaction; the trailer receives this
        /// value.
        /// </summary>
        private int segmentCount;
        /// <summary>
        /// Running number that BeginSegment hands to each segment; it starts at 0 for the first
        /// segment after OpenOutput.
        /// </summary>
        private int segmentIndex;
        /// <summary>
        /// Position of the element being written in currentSegment; only EndElement,
        /// StartRepeatElement and WriteElementData move it.
        /// </summary>
        private int elementIndex;
        /// <summary>
        /// A value of -1 means no component has been written yet, so the pre-increment in
        /// WriteComponent yields 0.
        /// </summary>
        private int componentIndex;
        private int subComponentIndex;
        /// <summary>
        /// True between StartElement and EndElement. EndElement advances elementIndex only when
        /// this flag is set, so calling EndElement twice does not skip a position.
        /// </summary>
        private bool elementOpen;
        /// <summary>
        /// Names of the loops opened in the current transaction; every StartTransaction replaces it
        /// with a fresh list.
        /// </summary>
        private DataProvider.ItemList loopStack;
        /// <summary>
        /// Segment being filled, or null between segments; FlushSegment writes it and then clears
        /// it.
        /// </summary>
        private DataProvider.EdiLoop currentSegment;
        /// <summary>
        /// The envelope segments are kept so their trailers can be built from them and so
        /// ValidateHeaderSegment can recognise them.
        /// </summary>
        private DataProvider.EdiLoop interchangeSegment;
        private DataProvider.EdiLoop groupSegment;
        private DataProvider.EdiLoop transactionSegment;
        private DataProvider.EdiReader transactionSchema;
        private bool includeUna = true;
        private bool transactionOnly = false;
        private bool includeEmptyElements = true;
        private bool expandQualifierValues = false;
        private string controllingAgency = "UN";
        private string encoding = "ascii";
        private string loopTypeTag = "";
        private string outputFilePath = "";
        private DataProvider.TextBuilder outputText = new DataProvider.TextBuilder ( );
        /// <summary>
        /// Null until OpenOutput creates a stream. It stays null when outputBuffered is set and no
        /// file path is given, and then the bytes reach only the listener.
        /// </summary>
        private DataProvider.StreamWrapper output = null;
        /// <summary>
        /// Tells CloseOutput whether it may close output: true for a stream that OpenOutput
        /// created, and for an existing stream only when closeStreamAfterInterchange is set.
        /// </summary>
        private bool ownsOutput = false;
        /// <summary>
        /// Receives errors, field errors and every written byte array. It is null when the owner
        /// does not implement IEdiConfigurable, and then these notifications are dropped.
        /// </summary>
        private DataProvider.IEdiConfigurable listener = null;
        private DataProvider.IEdiWriter jsonWriter = null;
        private bool crossFieldValidation = false;
        private bool fieldDatatypeValidation = false;
        private bool closeStreamAfterInterchange = false;
        private bool outputBuffered = false;
        public EdiWriter ( object owner, object settings ) : base ( settings )
        {
            // The owner becomes the listener only if it implements IEdiConfigurable. ResetWriter
            // builds the JSON writer with that listener, so the listener has to be set before the
            // call below.
            if ( owner != null && owner is DataProvider.IEdiConfigurable )
            {
                this.listener = (DataProvider.IEdiConfigurable) owner;
            }
            this.ResetWriter ( );
        }
        /// <summary>
        /// Closes the output only when close is true; any exception raised while closing is
        /// discarded and never reaches the caller.
        /// </summary>
        public override void cX ( bool close )
        {
            try
            {
                if ( close )
                {
                    this.CloseOutput ( );
                }
            }
            catch ( System.Exception )
            {
            }
        }
        public bool IsCrossFieldValidationEnabled ( )
        {
            return crossFieldValidation;
        }
        public void SetCrossFieldValidationEnabled ( bool value )
        {
            crossFieldValidation = value;
        }
        public bool IsFieldDatatypeValidationEnabled ( )
        {
            return fieldDatatypeValidation;
        }
        public void SetCheckIsaQualifiers ( bool value )
        {
            fieldDatatypeValidation = value;
        }
        public int GetErrorLevel ( )
        {
            return fileWriteMode;
        }
        /// <summary>
        /// Values outside the range fall back to 0: 3 or -1 are stored as 0, while 0, 1 and 2 are
        /// kept.
        /// </summary>
        public void SetFileWriteMode ( int value )
        {
            fileWriteMode = value;
            if ( fileWriteMode < 0 || fileWriteMode > 2 )
            {
                fileWriteMode = 0;
            }
        }
        public bool GetAllowGs6DigitsDate ( )
        {
            return transactionOnly;
        }
        public void SetTransactionOnly ( bool value )
        {
            transactionOnly = value;
        }
        public bool IsIncludeEmptyElements ( )
        {
            return includeEmptyElements;
        }
        public void SetIncludeEmptyElements ( bool value )
        {
            includeEmptyElements = value;
        }
        public bool IsExpandQualifierValues ( )
        {
            return expandQualifierValues;
        }
        public void SetExpandQualifierValues ( bool value )
        {
            expandQualifierValues = value;
        }
        public string GetPosition ( )
        {
            return controllingAgency;
        }
        public void SetControllingAgency ( string value )
        {
            controllingAgency = value;
        }
        public string GetUseRepetitionSeparator ( )
        {
            return encoding;
        }
        public void SetTextEncoding ( string value )
        {
            encoding = value;
        }
        /// <summary>
        /// Clearing headerWritten makes the next StartInterchange write the header string again,
        /// into the new target.
        /// </summary>
        public void SetOutputFilePath ( string value )
        {
            outputFilePath = value;
            headerWritten = false;
        }
        public int GetCheckIsaQualifiers ( )
        {
            return segmentSuffix;
        }
        /// <summary>
        /// Ignored once any level is open (state not 0), so the line ending cannot change partway
        /// through an output.
        /// </summary>
        public void SetSegmentSuffix ( int value )
        {
            if ( state == 0 )
            {
                segmentSuffix = value;
            }
        }
        public bool IsIncludeUna ( )
        {
            return includeUna;
        }
        public void SetIncludeUna ( bool value )
        {
            includeUna = value;
        }
        public void SetHeaderWritten ( bool value )
        {
            headerWritten = value;
        }
        /// <summary>
        /// Standard 2 receives the flag through SetTrimValues on X12XmlConverter and standard 6
        /// through SetEscaped on X12Document. Every other standard ignores it, and so does any call
        /// made while GetStandardHandler returns null.
        /// </summary>
        public void PropagateTestIndicator ( bool value )
        {
            if ( GetStandardId ( ) == 2 && this.GetStandardHandler ( ) != null )
            {
                DataProvider.X12XmlConverter converter = (DataProvider.X12XmlConverter) this.GetStandardHandler ( );
                converter.SetTrimValues ( value );
            }
            if ( GetStandardId ( ) == 6 && this.GetStandardHandler ( ) != null )
            {
                DataProvider.X12Document document = (DataProvider.X12Document) this.GetStandardHandler ( );
                document.SetEscaped ( value );
            }
        }
        public bool GetJsonElementPrefix ( )
        {
            return closeStreamAfterInterchange;
        }
        public void SetCloseStreamAfterInterchange ( bool value )
        {
            closeStreamAfterInterchange = value;
        }
        public void SetOutputBuffered ( bool value )
        {
            outputBuffered = value;
        }
        /// <summary>
        /// Runs a full ResetWriter: the counters, the output path and the header flag are cleared,
        /// any open stream is closed, and a new JSON writer is created.
        /// </summary>
        public void GetOutputCommentsToJson ( )
        {
            this.ResetWriter ( );
        }
        public void StartInterchange ( string version )
        {
            DataProvider.SyntaxBase syntax = this.GetStandardHandler ( );
            DataProvider.ArchiveException error = null;
            // Closes every open level first, so a second StartInterchange ends the previous
            // interchange, with its trailer and CloseOutput, before it starts a new one.
            this.CloseLevelsAbove ( 0 );
            // For standard 6, StartLoop needs the loop type tag that X12Document supplies.
            if ( GetStandardId ( ) == 6 )
            {
                loopTypeTag = ( (DataProvider.X12Document) syntax ).TypeTag;
            }
            try
            {
                // OpenOutput acts only while state is 0, which the line above has just ensured, so
                // each interchange opens its output anew.
                this.OpenOutput ( );
                if ( GetStandardId ( ) != 2 )
                {
                    // Outside standard 2, segments cannot be delimited when the terminator is
                    // '\0', segmentSuffix is 0 and the handler reports a maximum nesting of 0 or
                    // less, so this case fails with code 1010.
                    if ( this.GetEnvelope ( ).m ( ) == 0 && segmentSuffix == 0 && syntax.GetMaxNesting ( ) <= 0 )
                    {
                        throw new DataProvider.ArchiveException ( 1010 , "Suffix is required when segment delimiter is empty." );
                    }
                }
                syntax.SetVersionCode ( version );
                // While includeUna is on, the header is emitted at most once per output target,
                // because headerWritten stays true across later interchanges.
                if ( includeUna && ! headerWritten )
                {
                    headerWritten = true;
                    this.WriteText ( syntax.BuildHeaderString ( ) );
                }
                // The state moves to 1 before the header segment is begun, so that later Start
                // calls see an open interchange.
                state = 1;
                // When the handler has no control number, no interchange header segment is created
                // and interchangeSegment stays null.
                if ( syntax.HasControlNumber ( ) )
                {
                    interchangeSegment = new DataProvider.EdiLoop ( );
                    syntax.WriteStartSegment ( interchangeSegment );
                    this.BeginSegment ( interchangeSegment );
                }
                this.groupCount = 0;
            }
            catch ( DataProvider.ArchiveException ex )
            {
                error = ex;
            }
            finally
            {
                // Each ArchiveException is first reported to the listener through OnError and then
                // rethrown below, so the caller still gets it.
                if ( error != null )
                {
                    this.OnError ( error.U ( ) , error.A ( ) );
                }
            }
            if ( error != null )
            {
                throw error;
            }
        }
        public void StartFunctionalGroup ( )
        {
            DataProvider.ArchiveException error = null;
            DataProvider.SyntaxBase syntax = this.GetStandardHandler ( );
            // Closes an open group or transaction first, so each StartFunctionalGroup ends the
            // previous group together with its trailer.
            this.CloseLevelsAbove ( 1 );
            try
            {
                this.OpenOutput ( );
                // The pending segment, normally the interchange header, is flushed in every case
                // except one: standard 5 in state 1 with a segment that holds no fields. That
                // empty segment is then replaced by the group segment below and never written.
                if ( currentSegment != null ) if ( state != 1 || GetStandardId ( ) != 5 || ( currentSegment.GetSegmentCount ( ) > 0 ) )
                {
                    this.FlushSegment ( );
                }
                state = 2;
                groupSegment = new DataProvider.EdiLoop ( );
                // The handler fills the new group segment before it becomes current, and
                // groupSegment keeps it for the trailer.
                syntax.WriteEndSegment ( groupSegment );
                this.BeginSegment ( groupSegment );
                // Transactions are counted per group, so that count restarts here while the group
                // count grows by one.
                transactionCount = 0;
                this.groupCount ++;
            }
            catch ( DataProvider.ArchiveException ex )
            {
                error = ex;
            }
            finally
            {
                if ( error != null )
                {
                    this.OnError ( error.U ( ) , error.A ( ) );
                }
            }
            if ( error != null )
            {
                throw error;
            }
        }
        public void StartTransaction ( string transactionSet )
        {
            DataProvider.ArchiveException error = null;
            DataProvider.SyntaxBase syntax = this.GetStandardHandler ( );
            // Closes a transaction that is still open, writing its trailer, so transactions never
            // nest.
            this.CloseLevelsAbove ( 2 );
            try
            {
                this.OpenOutput ( );
                if ( currentSegment != null ) if ( state != 1 || GetStandardId ( ) != 5 || ( currentSegment.GetSegmentCount ( ) > 0 ) )
                {
                    this.FlushSegment ( );
                }
                transactionSchema = this.FindSegment ( transactionSet );
                // A missing schema is reported as error 1005 but is not thrown. The transaction
                // goes on, and StartSegment then builds its segments without definitions.
                if ( transactionSchema == null )
                {
                    string message = "Could not find schema for transaction set " + transactionSet;
                    this.OnError ( 1005 , message );
                }
                // Storing the current level lets EndTransaction return to whatever surrounds the
                // transaction. That level is 0 when a transaction is written without an open
                // interchange.
                previousState = state;
                state = 3;
                // When the handler allows it, a transaction header segment is built and counted as
                // the first segment, so segmentCount starts at 1; otherwise counting starts at 0.
                if ( syntax.AllowsRepeats ( ) )
                {
                    transactionSegment = new DataProvider.EdiLoop ( );
                    // Syntax versions 1 and 2 receive the controlling agency value, which
                    // GetPosition returns, before the header is built; other versions receive
                    // nothing.
                    if ( syntax.GetSyntaxVersion ( ) == 1 )
                    {
                        ( (DataProvider.EdifactSyntax) syntax ).SetInterchangeTag ( this.GetPosition ( ) );
                    }
                    else if ( syntax.GetSyntaxVersion ( ) == 2 )
                    {
                        ( (DataProvider.X12XmlConverter) syntax ).SetFormatHeader ( this.GetPosition ( ) );
                    }
                    syntax.WriteSegmentHeader ( transactionSchema , transactionSet , transactionSegment );
                    this.BeginSegment ( transactionSegment );
                    segmentCount = 1;
                }
                else
                {
                    segmentCount = 0;
                }
                transactionCount ++;
                // Each transaction starts with an empty loop list, so loops left open in the
                // previous transaction are forgotten.
                loopStack = new DataProvider.ItemList ( );
            }
            catch ( DataProvider.ArchiveException ex )
            {
                error = ex;
            }
            finally
            {
                if ( error != null )
                {
                    this.OnError ( error.U ( ) , error.A ( ) );
                }
            }
            if ( error != null )
            {
                throw error;
            }
        }
        public void StartSegment ( string tag , string name , string rawText , bool outsideTransaction )
        {
            // A TA1 segment is accepted only directly inside an interchange (state 1). Any other
            // tag needs an open transaction unless outsideTransaction is true.
            if ( tag.Equals ( "TA1" ) )
            {
                if ( state == 1 == false )
                {
                    throw DataProvider.EdiHelpers.ErrorFromMessage ( "Cannot create a new TA1 segment before creating a interchange first." );
                }
            }
            else if ( state != 3 && ! outsideTransaction )
            {
                throw DataProvider.EdiHelpers.ErrorFromMessage ( "Cannot create a new segment before creating a transaction first." );
            }
            // The previous segment is written before the new one begins, and segmentCount grows by
            // one for every segment started here.
            if ( currentSegment != null )
            {
                this.FlushSegment ( );
            }
            DataProvider.EdiLoop segment;
            if ( transactionSchema != null )
            {
                // The tag is looked up first in the transaction schema and then in the handler's
                // own descriptors; a tag found in neither throws SegmentNotDefinedError.
                DataProvider.EdiNodeValue definition = transactionSchema.r ( tag );
                if ( definition == null )
                {
                    definition = this.GetStandardHandler ( ).GetSegmentDescriptor ( tag );
                }
                if ( definition == null )
                {
                    throw DataProvider.EdiHelpers.SegmentNotDefinedError ( tag );
                }
                segment = new DataProvider.EdiLoop ( );
                segment.ResetWithDefinition ( definition );
                if ( DataProvider.EdiHelpers.IsEmpty ( name ) == false )
                {
                    segment.SetName ( name );
                }
                if ( DataProvider.EdiHelpers.IsEmpty ( rawText ) == false )
                {
                    segment.SetRawText ( rawText );
                }
                this.BeginSegment ( segment );
            }
            else
            {
                // Without a schema the segment has no definition, so StartElement skips its
                // position check; the name falls back to the tag when none is given.
                segment = new DataProvider.EdiLoop ( );
                segment.SetName ( DataProvider.EdiHelpers.IsEmpty ( name ) ? tag : name );
                if ( DataProvider.EdiHelpers.IsEmpty ( rawText ) == false )
                {
                    segment.SetRawText ( rawText );
                }
                this.BeginSegment ( segment );
            }
            segmentCount ++;
        }
        public void EndSegment ( )
        {
            this.FlushSegment ( );
        }
        public void EndTransaction ( )
        {
            // Worked count: the header counts as 1 in StartTransaction, four StartSegment calls
            // raise segmentCount to 5, and the trailer built here receives 6 because it counts
            // itself.
            this.FlushSegment ( );
            DataProvider.SyntaxBase syntax = this.GetStandardHandler ( );
            if ( state == 3 && syntax.AllowsNesting ( ) )
            {
                segmentCount ++;
                currentSegment = new DataProvider.EdiLoop ( );
                syntax.WriteSegmentBody ( transactionSchema , transactionSegment , currentSegment , segmentCount );
                this.FlushSegment ( );
            }
            transactionSchema = null;
            transactionSegment = null;
            // In transaction-only mode, the flag that GetAllowGs6DigitsDate returns, ending a
            // transaction also ends the output: the state goes back to 0 and the stream is closed.
            if ( this.GetAllowGs6DigitsDate ( ) )
            {
                state = 0;
                this.CloseOutput ( );
                return;
            }
            // Returns to the enclosing level, for example 2 when the transaction was started
            // inside a group.
            state = previousState;
        }
        public void EndFunctionalGroup ( )
        {
            this.FlushSegment ( );
            // An open transaction is ended first. After that the state has to be 2, so calling
            // this with no group open throws.
            if ( state == 3 )
            {
                this.EndTransaction ( );
            }
            if ( state != 2 )
            {
                throw DataProvider.EdiHelpers.ErrorFromMessage ( "There is no open functional group" );
            }
            DataProvider.SyntaxBase syntax = this.GetStandardHandler ( );
            // Syntax version 5 gets no group trailer; every other version gets one built from
            // groupSegment and the number of transactions in this group.
            if ( syntax.GetSyntaxVersion ( ) != 5 )
            {
                currentSegment = new DataProvider.EdiLoop ( );
                syntax.WriteClosingSegment ( groupSegment , currentSegment , transactionCount );
                this.FlushSegment ( );
            }
            state = 1;
            groupSegment = null;
        }
        public void EndInterchange ( )
        {
            this.FlushSegment ( );
            // Closes whatever is still open below the interchange before the interchange trailer
            // is written.
            if ( state == 2 )
            {
                this.EndFunctionalGroup ( );
            }
            else if ( state == 3 )
            {
                // A transaction started inside a group is ended through EndFunctionalGroup, which
                // ends the transaction and then the group. A transaction started directly in the
                // interchange only needs EndTransaction.
                if ( previousState == 2 )
                {
                    this.EndFunctionalGroup ( );
                }
                else
                {
                    this.EndTransaction ( );
                }
            }
            DataProvider.SyntaxBase syntax = this.GetStandardHandler ( );
            // The trailer count is the number of groups, or the number of transactions when no
            // group was written. Two groups give 2; three transactions without groups give 3.
            if ( state == 1 && syntax.AllowsEmptyValues ( ) )
            {
                currentSegment = new DataProvider.EdiLoop ( );
                syntax.WriteEndingSegment ( interchangeSegment , currentSegment , this.groupCount == 0 ? transactionCount : this.groupCount );
                this.FlushSegment ( );
            }
            state = 0;
            interchangeSegment = null;
            // CloseOutput calls CloseLevelsAbove(0) again, but the state is already 0 here, so no
            // level is closed twice.
            this.CloseOutput ( );
        }
        public void SetElementValue ( string name , bool previous )
        {
            // With previous set to true this names the element just completed, because EndElement
            // has already moved elementIndex one past it. A field that is missing at that index is
            // first created through RequireSegment.
            int index = previous ? elementIndex - 1 : elementIndex;
            DataProvider.RepeatingFieldState field = null;
            if ( index < currentSegment.GetSegmentCount ( ) )
            {
                field = currentSegment.GetSegment ( index );
            }
            if ( field == null )
            {
                currentSegment.RequireSegment ( index );
                field = currentSegment.GetSegment ( index );
            }
            field.SetName ( name );
        }
        public void StartLoop ( string name )
        {
            if ( state != 3 )
            {
                throw DataProvider.EdiHelpers.ErrorFromMessage ( "Cannot start a loop before creating a transaction first." );
            }
            // The pending segment is written before the loop opens, so it does not end up inside
            // the loop.
            if ( currentSegment != null )
            {
                this.FlushSegment ( );
            }
            loopStack.Add ( name );
            // Standard 2 writes the loop as an opening XML element and standard 6 writes it
            // through the JSON writer, in both cases only when d returns nonzero for the name and
            // "*".
            if ( GetStandardId ( ) == 2 && this.d ( name , "*" ) != 0 )
            {
                string tag = "<" + name + " type=\"Loop\">";
                this.WriteText ( tag );
            }
            if ( GetStandardId ( ) == 6 && this.d ( name , "*" ) != 0 )
            {
                this.jsonWriter.Wb ( );
                this.jsonWriter.T ( this.loopTypeTag , "Loop" , 2 );
                this.jsonWriter.z ( name );
                this.jsonWriter.Wq ( );
            }
        }
        public void EndLoop ( )
        {
            // Throws when no loop is open. Otherwise the pending segment is flushed so that it is
            // written inside the loop, before the loop closes.
            if ( loopStack.Count == 0 )
            {
                throw DataProvider.EdiHelpers.ErrorFromMessage ( "No loop need to end." );
            }
            if ( currentSegment != null )
            {
                this.FlushSegment ( );
            }
            // The name is taken through StackUtil.q before the last entry of the list is removed;
            // standard 2 uses it for the closing XML tag.
            string name = (string) DataProvider.StackUtil.q ( this.loopStack );
            this.loopStack.RemoveAt ( loopStack.Count - 1 );
            if ( GetStandardId ( ) == 2 && this.d ( name , "*" ) != 0 )
            {
                this.WriteText ( "</" + name + ">" );
            }
            if ( GetStandardId ( ) == 6 && this.d ( name , "*" ) != 0 )
            {
                this.jsonWriter.Wf ( );
                this.jsonWriter.WS ( );
            }
        }
        public void WriteElement ( string value )
        {
            // Writes one simple element at the current position and advances elementIndex by one.
            // If an element was still open, StartElement closes it first, so the value lands at
            // the next position.
            this.EnsureSegmentStarted ( );
            this.StartElement ( );
            this.currentSegment.SetValueAt ( this.elementIndex , value );
            this.EndElement ( );
        }
        public void StartElement ( )
        {
            this.EnsureSegmentStarted ( );
            if ( elementOpen )
            {
                this.EndElement ( );
            }
            // When the segment has a definition, every position must map to an element definition.
            // Writing a fourth element into a segment defined with three elements fails with code
            // 1010.
            DataProvider.SchemaNode3 element = this.currentSegment.GetElementDefinition ( this.elementIndex );
            if ( element == null && currentSegment.GetDefinition ( ) != null )
            {
                throw new DataProvider.ArchiveException ( 1010 , "Transaction schema does not include a data element at position " + this.elementIndex );
            }
            // Both counters are set to -1, so the first WriteComponent writes component 0.
            componentIndex = - 1;
            subComponentIndex = - 1;
            elementOpen = true;
        }
        public void EndElement ( )
        {
            this.EnsureSegmentStarted ( );
            if ( elementOpen )
            {
                this.elementIndex ++;
                elementOpen = false;
            }
        }
        public void StartRepeatElement ( )
        {
            this.EnsureSegmentStarted ( );
            DataProvider.SyntaxBase syntax = this.GetStandardHandler ( );
            // Requires repetition support from the handler and a repetition separator other than
            // '\0' in the envelope.
            if ( ! syntax.SupportsGroups ( ) )
            {
                throw new DataProvider.ArchiveException ( 1010 
                    , "The current EDI standard/version does not support repeatable elements." );
            }
            if ( this.GetEnvelope ( ).s ( ) == '\0' )
            {
                throw new DataProvider.ArchiveException ( 1010 
                    , "A RepeatDelimiter must be set before starting a new document if repeated elements are used." );
            }
            // After WriteElement the element is closed and elementIndex already points past it, so
            // stepping back attaches the repetition to the element just written. An element
            // written at index 2 leaves the index at 3, and this brings it back to 2.
            if ( ! elementOpen )
            {
                elementIndex --;
            }
            DataProvider.RepeatingFieldState field = this.currentSegment.GetSegment ( elementIndex );
            field.AddRepetition ( );
            componentIndex = - 1;
            subComponentIndex = - 1;
        }
        public void WriteComponent ( string value )
        {
            this.EnsureSegmentStarted ( );
            if ( elementOpen == false )
            {
                throw new DataProvider.ArchiveException ( 1010 , "StartElement must be called before calling WriteComponentString." );
            }
            // The component index is raised before use, so the calls after StartElement write
            // components 0, 1, 2 and onward, and each call restarts the sub-component count.
            this.currentSegment.SetComponent ( elementIndex , this.componentIndex = this.componentIndex + 1 , value );
            subComponentIndex = - 1;
        }
        public void WriteRepeatedComponent ( string value )
        {
            this.EnsureSegmentStarted ( );
            if ( elementOpen == false )
            {
                throw new DataProvider.ArchiveException ( 1010 , "StartElement must be called before calling WriteComponentString." );
            }
            // Writes the next sub-component under the component that WriteComponent wrote last;
            // the numbering restarts at 0 after every WriteComponent.
            this.currentSegment.SetComponent ( elementIndex , componentIndex , subComponentIndex = subComponentIndex + 1 , value );
        }
        public void WriteFunctionalGroupTag ( bool start )
        {
            // Only standard 2 writes functional group tags. A pending segment that holds at least
            // one field is flushed first, so it comes before the tag.
            if ( GetStandardId ( ) != 2 )
            {
                return;
            }
            if ( currentSegment != null && currentSegment.GetSegmentCount ( ) > 0 )
            {
                this.FlushSegment ( );
            }
            this.WriteText ( "<" + ( start ? "FunctionalGroup" : "/FunctionalGroup" ) + ">" );
        }
        protected internal override string ReadSetting ( DataProvider.ConfigEntry entry )
        {
            // For each known key, a bare key returns the current value as text (booleans as "True"
            // or "False", delimiters as one-character strings), and a key with a value sets it and
            // returns "". Unknown keys go to the base class. The delimiter and suffix setters have
            // no effect while any level is open.
            if ( entry.KeyIs ( "ElementDelimiter" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetElementSeparator ( ) + "";
                }
                this.SetElementSeparator ( this.ReadOptionalChar ( entry ) );
            }
            else if ( entry.KeyIs ( "SegmentDelimiter" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetSegmentTerminator ( ) + "";
                }
                // Unlike the other delimiters, this one is read with ReadChar with true as the
                // second argument.
                this.SetSegmentTerminator ( this.ReadChar ( entry , true ) );
            }
            else if ( entry.KeyIs ( "ComponentDelimiter" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetComponentSeparator ( ) + "";
                }
                this.SetComponentSeparator ( this.ReadOptionalChar ( entry ) );
            }
            else if ( entry.KeyIs ( "ReleaseChar" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetReleaseCharacter ( ) + "";
                }
                this.SetReleaseCharacter ( this.ReadOptionalChar ( entry ) );
            }
            else if ( entry.KeyIs ( "RepetitionChar" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetRepetitionSeparator ( ) + "";
                }
                this.SetRepetitionSeparator ( this.ReadOptionalChar ( entry ) );
            }
            else if ( entry.KeyIs ( "IncludeUNA" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.IsIncludeUna ( ) + "";
                }
                this.SetIncludeUna ( entry.GetBoolean ( ) );
            }
            else if ( entry.KeyIs ( "EdifactSyntaxVersion" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetEdifactSyntaxVersion ( );
                }
                this.SetEdifactSyntaxVersion ( entry.GetValue ( ) );
            }
            else if ( entry.KeyIs ( "SegmentSuffix" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetCheckIsaQualifiers ( ) + "";
                }
                this.SetSegmentSuffix ( entry.GetInt ( ) );
            }
            else if ( entry.KeyIs ( "encoding" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetUseRepetitionSeparator ( );
                }
                this.SetTextEncoding ( entry.GetValue ( ) );
            }
            else if ( entry.KeyIs ( "CloseStreamAfterInterchange" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetJsonElementPrefix ( ) + "";
                }
                this.SetCloseStreamAfterInterchange ( entry.GetBoolean ( ) );
            }
            else if ( entry.KeyIs ( "CrossFieldValidationEnabled" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.IsCrossFieldValidationEnabled ( ) + "";
                }
                this.SetCrossFieldValidationEnabled ( entry.GetBoolean ( ) );
            }
            else if ( entry.KeyIs ( "FieldDatatypeValidationEnabled" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.IsFieldDatatypeValidationEnabled ( ) + "";
                }
                this.SetCheckIsaQualifiers ( entry.GetBoolean ( ) );
            }
            else if ( entry.KeyIs ( "TransactionOnly" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetAllowGs6DigitsDate ( ) + "";
                }
                this.SetTransactionOnly ( entry.GetBoolean ( ) );
            }
            else if ( entry.KeyIs ( "IncludeEmptyElements" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.IsIncludeEmptyElements ( ) + "";
                }
                this.SetIncludeEmptyElements ( entry.GetBoolean ( ) );
            }
            else if ( entry.KeyIs ( "ExpandQualifierValues" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.IsExpandQualifierValues ( ) + "";
                }
                this.SetExpandQualifierValues ( entry.GetBoolean ( ) );
            }
            else if ( entry.KeyIs ( "UNH2ControllingAgency" ) )
            {
                if ( entry.IsBareKey ( ) )
                {
                    return this.GetPosition ( ) + "";
                }
                this.SetControllingAgency ( entry.GetValue ( ) );
            }
            else
            {
                return base.ReadSetting ( entry );
            }
            return "";
        }
        public void WriteElementData ( DataProvider.RepeatingFieldState field , string name )
        {
            // Writes one field into the current segment: it moves forward to the field's schema
            // position, writes its repetitions, components and sub-components through the element
            // and component calls above, and finally names the element it wrote.
            DataProvider.EdiNodeValue definition = currentSegment.GetDefinition ( );
            DataProvider.SchemaNode3 particle = field.GetParticle ( );
            // When the field has a particle and the segment has a definition, positions are
            // skipped until the definition element equals the particle, and the skipped positions
            // stay unwritten. Reaching definition.r() without a match throws
            // SegmentNotDefinedError with the field's resolved value.
            if ( particle != null && definition != null )
            {
                DataProvider.SchemaNode3 element = currentSegment.GetElementDefinition ( elementIndex );
                while ( element.EqualsNode ( particle ) == false )
                {
                    elementIndex ++;
                    if ( elementIndex >= definition.r ( ) )
                    {
                        throw DataProvider.EdiHelpers.SegmentNotDefinedError ( field.ResolveValue ( ) );
                    }
                    element = currentSegment.GetElementDefinition ( elementIndex );
                }
            }
            if ( field.HasComplexContent ( ) )
            {
                // Complex content is written as a single open element. Each repetition after the
                // first is added through StartRepeatElement, which keeps elementIndex because the
                // element is still open.
                int repetitions = field.GetExtraRepetitions ( );
                if ( repetitions > 0 )
                {
                    this.StartElement ( );
                    for ( int repetition = 0 ; repetition < repetitions ; repetition ++ )
                    {
                        field.SetCurrentIndex ( repetition );
                        if ( repetition > 0 )
                        {
                            this.StartRepeatElement ( );
                        }
                        DataProvider.ComponentCollection components = field.GetPath ( );
                        // With no components (a null collection, or a count from GetText of 0 or
                        // less), the field's value text is written as one component.
                        if ( components == null || components.GetText ( ) <= 0 )
                        {
                            this.WriteComponent ( field.GetValueText ( ) );
                            continue;
                        }
                        for ( int index = 0 ; index < components.GetText ( ) ; index ++ )
                        {
                            DataProvider.EdiElement2 component = components.GetAt ( index );
                            bool hasChildren = component.HasChildren ( );
                            // A component that HasChildren reports true for gets an empty value.
                            // Any other component writes its path and then sub-components: one for
                            // each child when GetChildCount is positive, otherwise its own path
                            // once more.
                            this.WriteComponent ( hasChildren ? "" : component.GetPath ( ) );
                            if ( hasChildren == false )
                            {
                                if ( component.GetChildCount ( ) > 0 )
                                {
                                    for ( int childIndex = 0 ; childIndex < ( (DataProvider.ComponentCollection) component ).GetText ( ) ; childIndex ++ )
                                    {
                                        DataProvider.EdiElement2 child = component.GetAt ( childIndex );
                                        this.WriteRepeatedComponent ( child.GetPath ( ) );
                                    }
                                }
                                else
                                {
                                    this.WriteRepeatedComponent ( component.GetPath ( ) );
                                }
                            }
                        }
                    }
                    this.EndElement ( );
                }
                else
                {
                    this.StartElement ( );
                    DataProvider.ComponentCollection components = field.GetPath ( );
                    if ( components == null || components.GetText ( ) <= 0 )
                    {
                        this.WriteComponent ( field.GetValueText ( ) );
                    }
                    else
                    {
                        for ( int index = 0 ; index < components.GetText ( ) ; index ++ )
                        {
                            DataProvider.EdiElement2 component = components.GetAt ( index );
                            bool hasChildren = component.HasChildren ( );
                            this.WriteComponent ( hasChildren ? "" : component.GetPath ( ) );
                            if ( hasChildren == false )
                            {
                                if ( component.GetChildCount ( ) > 0 )
                                {
                                    for ( int childIndex = 0 ; childIndex < ( (DataProvider.ComponentCollection) component ).GetText ( ) ; childIndex ++ )
                                    {
                                        DataProvider.EdiElement2 child = component.GetAt ( childIndex );
                                        this.WriteRepeatedComponent ( child.GetPath ( ) );
                                    }
                                }
                                else
                                {
                                    this.WriteRepeatedComponent ( component.GetPath ( ) );
                                }
                            }
                        }
                    }
                    this.EndElement ( );
                }
            }
            else
            {
                // For simple content each repetition is a complete WriteElement. With 3
                // repetitions, the first is written normally and the next two each call
                // StartRepeatElement, which steps elementIndex back onto the written element
                // before writing.
                int repetitions = field.GetExtraRepetitions ( );
                if ( repetitions > 0 )
                {
                    for ( int repetition = 0 ; repetition < repetitions ; repetition ++ )
                    {
                        field.SetCurrentIndex ( repetition );
                        if ( repetition > 0 )
                        {
                            this.StartRepeatElement ( );
                        }
                        this.WriteElement ( field.GetValueText ( ) );
                    }
                }
                else
                {
                    this.WriteElement ( field.GetValueText ( ) );
                }
            }
            // EndElement left elementIndex one past the element just written, so previous set to
            // true names that element.
            this.SetElementValue ( name , true );
        }
        private void ResetWriter ( )
        {
            // Clears the output path, the file write mode, the suffix, the header flag and the
            // counters, closes any open stream while ignoring IOException, and builds a new JSON
            // writer. includeUna, the validation flags, the encoding and the other settings keep
            // their values.
            segmentSuffix = 0;
            fileWriteMode = 0;
            headerWritten = false;
            previousState = 0;
            transactionSchema = null;
            loopStack = null;
            outputFilePath = "";
            outputText.s ( );
            this.SetPosition ( 0 );
            this.ResetCounters ( );
            if ( output != null )
            {
                try
                {
                    output.CloseStream ( );
                }
                catch ( System.IO.IOException )
                {
                }
                output = null;
            }
            jsonWriter = new DataProvider.IEdiWriter ( listener , base.P );
        }
        private void ResetCounters ( )
        {
            // Returns the state to 0 and clears the counts and segment references. OpenOutput
            // calls this, so every output starts with zero counts.
            state = 0;
            segmentIndex = 0;
            segmentCount = 0;
            groupCount = 0;
            transactionCount = 0;
            currentSegment = null;
            groupSegment = null;
            interchangeSegment = null;
            transactionSegment = null;
            elementIndex = 0;
            componentIndex = 0;
            subComponentIndex = 0;
            elementOpen = false;
        }
        protected internal char GetComponentSeparator ( )
        {
            char separator = this.GetEnvelope ( ).j ( );
            return separator;
        }
        protected internal void SetComponentSeparator ( char value )
        {
            // All five delimiter setters apply only while state is 0; during an interchange the
            // call is silently ignored.
            if ( state == 0 )
            {
                this.GetEnvelope ( ).H ( value );
            }
        }
        protected internal char GetElementSeparator ( )
        {
            char separator = this.GetEnvelope ( ).T ( );
            return separator;
        }
        protected internal void SetElementSeparator ( char value )
        {
            if ( state == 0 )
            {
                this.GetEnvelope ( ).B ( value );
            }
        }
        protected internal char GetSegmentTerminator ( )
        {
            char terminator = this.GetEnvelope ( ).m ( );
            return terminator;
        }
        protected internal void SetSegmentTerminator ( char value )
        {
            if ( state == 0 )
            {
                this.GetEnvelope ( ).j ( value );
            }
        }
        protected internal char GetRepetitionSeparator ( )
        {
            char separator = this.GetEnvelope ( ).s ( );
            return separator;
        }
        protected internal void SetRepetitionSeparator ( char value )
        {
            if ( state == 0 )
            {
                this.GetEnvelope ( ).C ( value );
            }
        }
        protected internal char GetReleaseCharacter ( )
        {
            char release = this.GetEnvelope ( ).I ( );
            return release;
        }
        protected internal void SetReleaseCharacter ( char value )
        {
            if ( state == 0 )
            {
                this.GetEnvelope ( ).r ( value );
            }
        }
        private string GetEdifactSyntaxVersion ( )
        {
            string version;
            // Standard 1 reads the version code from its EdifactSyntax handler; every other
            // standard reports "1".
            if ( GetStandardId ( ) == 1 )
            {
                version = ( (DataProvider.EdifactSyntax) this.GetStandardHandler ( ) ).GetSyntaxVersionCode ( );
            }
            else
            {
                version = "1";
            }
            return version;
        }
        private void SetEdifactSyntaxVersion ( string version )
        {
            // Other standards ignore the value.
            if ( GetStandardId ( ) == 1 )
            {
                ( (DataProvider.EdifactSyntax) this.GetStandardHandler ( ) ).SetSyntaxVersion ( version );
            }
        }
        private void OpenOutput ( )
        {
            // Does nothing while any level is open, so nested Start calls reuse the output that is
            // already open.
            if ( state != 0 )
            {
                return;
            }
            // In mode 0, a path that EdiHelpers.IsValidUom accepts is rejected with code 306
            // before anything is opened.
            if ( outputFilePath.Length > 0 && this.GetErrorLevel ( ) == 0 && DataProvider.EdiHelpers.IsValidUom ( outputFilePath ) )
            {
                throw new DataProvider.ArchiveException ( 306 , "File \"" + outputFilePath + "\" exists and FileWriteMode is not set to overwrite or append." );
            }
            this.ResetCounters ( );
            this.ownsOutput = false;
            if ( output == null )
            {
                if ( outputFilePath.Length > 0 )
                {
                    try
                    {
                        // The FileWriteStream flag is true only in mode 2, and a
                        // FileNotFoundException becomes ArchiveException 306.
                        output = new DataProvider.FileWriteStream ( outputFilePath , this.GetErrorLevel ( ) == 2 );
                    }
                    catch ( System.IO.FileNotFoundException ex )
                    {
                        throw new DataProvider.ArchiveException ( 306 , "An I/O exception has occurred: " + DataProvider.ArchiveException.A ( ex ) );
                    }
                }
                else
                {
                    // With outputBuffered set and no path, no stream is created, yet ownsOutput is
                    // still set below; the bytes then reach only the listener through
                    // NotifyBytesWritten.
                    if ( outputBuffered == false )
                    {
                        output = new DataProvider.MemoryOutputStream ( );
                    }
                }
                this.ownsOutput = true;
            }
            else
            {
                // An existing stream is closed by CloseOutput only when
                // closeStreamAfterInterchange is true.
                this.ownsOutput = closeStreamAfterInterchange;
            }
        }
        private void CloseOutput ( )
        {
            // When called from EndInterchange or EndTransaction the state is already 0 and this
            // closes nothing. When called from cX it first ends every open level, with its
            // trailers.
            this.CloseLevelsAbove ( 0 );
            try
            {
                if ( output != null )
                {
                    // The stream is always flushed; an owned memory stream also hands its content
                    // to outputText through Y before the stream is closed and dropped.
                    output.FlushStream ( );
                    if ( this.ownsOutput )
                    {
                        if ( output is DataProvider.MemoryOutputStream )
                        {
                            outputText.Y ( ( (DataProvider.MemoryOutputStream) output ).x ( ) );
                        }
                        output.CloseStream ( );
                        output = null;
                    }
                }
            }
            catch ( System.IO.IOException )
            {
                // Any IOException during flush or close becomes ArchiveException 306.
                throw new DataProvider.ArchiveException ( 306 , "Error writing data." );
            }
        }
        private void CloseLevelsAbove ( int level )
        {
            // Each CloseCurrentLevel lowers the state through an End method, so the loop stops
            // once the state reaches the given level. Closing to level 1 from state 3 ends the
            // transaction and then the group.
            while ( state > level )
            {
                this.CloseCurrentLevel ( );
            }
        }
        private void EnsureSegmentStarted ( )
        {
            if ( currentSegment == null )
            {
                throw new DataProvider.ArchiveException ( 1010 , "A new segment must be started before writing elements or components to it." );
            }
        }
        private void CloseCurrentLevel ( )
        {
            // The pending segment is written before the level's trailer is built.
            this.FlushSegment ( );
            switch ( state )
            {case 1 :
                    this.EndInterchange ( );
                    break;
            case 2 :
                    this.EndFunctionalGroup ( );
                    break;
            case 3 :
                    this.EndTransaction ( );
                    break;}
        }
        private void FlushSegment ( )
        {
            // Serializes, encodes and writes the current segment, then clears it. With no current
            // segment it only resets the indexes, which lets the End methods call it whenever they
            // need to.
            System.Text.StringBuilder text = new System.Text.StringBuilder ( );
            string lineEnding = "";
            DataProvider.X12XmlConverter converter = null;
            DataProvider.X12Document document = null;
            int headerFlag = 0;
            try
            {
                if ( currentSegment != null )
                {
                    this.ValidateHeaderSegment ( );
                    // Validation runs only when the base-class GetErrorLevel is nonzero. SetLoaded
                    // receives the field datatype flag, and cross-field checks also need their own
                    // flag.
                    if ( base.GetErrorLevel ( ) != 0 )
                    {
                        currentSegment.SetLoaded ( this.IsFieldDatatypeValidationEnabled ( ) );
                        currentSegment.ValidateSegments ( this , true );
                        if ( this.IsCrossFieldValidationEnabled ( ) )
                        {
                            currentSegment.ProcessSegments ( this );
                        }
                    }
                    // Standard 2 gets a line-ending string from segmentSuffix (1 gives "\r", 2
                    // gives "\n", any other nonzero value gives "\r\n") plus the XML comment
                    // setting. Standard 6 writes through X12Document and the JSON writer, and
                    // every other standard serializes with the envelope delimiters.
                    if ( GetStandardId ( ) == 2 )
                    {
                        if ( segmentSuffix == 1 )
                        {
                            lineEnding = "\r";
                        }
                        else if ( segmentSuffix == 2 )
                        {
                            lineEnding = "\n";
                        }
                        else if ( segmentSuffix != 0 )
                        {
                            lineEnding = "\r\n";
                        }
                        converter = (DataProvider.X12XmlConverter) this.GetStandardHandler ( );
                        converter.SetOutputLevel ( this.GetUseXmlComments ( ) );
                        converter.WriteNode ( currentSegment , lineEnding , this.IsIncludeEmptyElements ( ) , this.IsExpandQualifierValues ( ) , text );
                    }
                    else if ( GetStandardId ( ) == 6 )
                    {
                        document = (DataProvider.X12Document) this.GetStandardHandler ( );
                        document.WriteNode ( currentSegment , this.IsIncludeEmptyElements ( ) , this.IsExpandQualifierValues ( ) , text , this.jsonWriter );
                    }
                    else
                    {
                        if ( GetStandardId ( ) == 5 )
                        {
                            // For standard 5 the header flag is 1 only when the segment name fits
                            // the level: FHS in an interchange, BHS in a group, MSH in a
                            // transaction.
                            if ( ( state == 1 && DataProvider.EdiHelpers.AreEqual ( currentSegment.GetName ( ) , "FHS" ) )
                                || ( state == 2 && DataProvider.EdiHelpers.AreEqual ( currentSegment.GetName ( ) , "BHS" ) )
                                || ( state == 3 && DataProvider.EdiHelpers.AreEqual ( currentSegment.GetName ( ) , "MSH" ) ) )
                            {
                                headerFlag = 1;
                            }
                        }
                        currentSegment.WriteSegments ( this.GetEnvelope ( ) , headerFlag , this.IsIncludeEmptyElements ( ) , text );
                    }
                    // The bytes are encoded with the text encoding name, which
                    // GetUseRepetitionSeparator returns; the same bytes go to the stream, when
                    // there is one, and to the listener.
                    byte[] bytes = DataProvider.StringHelper.sk ( text.ToString ( ) , this.GetUseRepetitionSeparator ( ) );
                    if ( output != null )
                    {
                        output.Write ( bytes );
                    }
                    this.NotifyBytesWritten ( bytes );
                    currentSegment = null;
                    // Standard 6 gets no line ending after a segment.
                    if ( GetStandardId ( ) != 6 )
                    {
                        this.WriteLineEnding ( );
                    }
                }
            }
            catch ( System.IO.IOException ex )
            {
                throw DataProvider.EdiHelpers.WrapException ( ex );
            }
            finally
            {
                // This runs even when writing fails, so a failed segment is dropped and the next
                // one starts at element 0 with both component counters at -1.
                this.currentSegment = null;
                this.elementIndex = 0;
                this.componentIndex = - 1;
                this.subComponentIndex = - 1;
            }
        }
        private void ValidateHeaderSegment ( )
        {
            // Only the interchange, group and transaction header segments are passed to the
            // handler for the control number check.
            if ( currentSegment == interchangeSegment || currentSegment == groupSegment || currentSegment == transactionSegment )
            {
                this.GetStandardHandler ( ).ValidateControlNumber ( currentSegment );
            }
        }
        private void BeginSegment ( DataProvider.EdiLoop segment )
        {
            // Makes the segment current with fresh indexes and gives it the running segmentIndex
            // before incrementing it: the first segment after OpenOutput gets 0, the next one 1.
            currentSegment = segment;
            subComponentIndex = - 1;
            this.componentIndex = - 1;
            elementIndex = 0;
            elementOpen = false;
            DataProvider.EdiLoop target = segment;
            int index;
            segmentIndex = ( index = segmentIndex ) + 1;
            target.SetCurrentIndex ( index );
        }
        private void WriteText ( string text )
        {
            // Used for the header string and for the XML loop and group tags; the text is encoded
            // as segments are, and WriteBytes appends the line ending.
            byte[] bytes = DataProvider.StringHelper.sk ( text , this.GetUseRepetitionSeparator ( ) );
            this.WriteBytes ( bytes , 0 , bytes.Length );
        }
        private void WriteBytes ( byte[] buffer , int offset , int count )
        {
            try
            {
                // A null or empty buffer writes nothing, not even a line ending.
                if ( buffer != null && count > 0 )
                {
                    if ( output != null )
                    {
                        output.WriteRange ( buffer , offset , count );
                    }
                    this.NotifyBytesWritten ( buffer );
                    this.WriteLineEnding ( );
                }
            }
            catch ( System.IO.IOException ex )
            {
                throw DataProvider.EdiHelpers.WrapException ( ex );
            }
        }
        private void WriteLineEnding ( )
        {
            byte[] bytes;
            // The same mapping as in FlushSegment; with a suffix of 0, neither the stream nor the
            // listener receives anything.
            if ( segmentSuffix == 1 )
            {
                bytes = DataProvider.StringHelper.sk ( "\r" , this.GetUseRepetitionSeparator ( ) );
            }
            else if ( segmentSuffix == 2 )
            {
                bytes = DataProvider.StringHelper.sk ( "\n" , this.GetUseRepetitionSeparator ( ) );
            }
            else if ( segmentSuffix != 0 )
            {
                bytes = DataProvider.StringHelper.sk ( "\r\n" , this.GetUseRepetitionSeparator ( ) );
            }
            else
            {
                return;
            }
            if ( output != null )
            {
                output.Write ( bytes );
            }
            this.NotifyBytesWritten ( bytes );
        }
        public override void OnError ( int code , string message )
        {
            // Without a listener the error is dropped; the throwing Start methods still rethrow it
            // to the caller.
            if ( listener != null )
            {
                listener.RaiseErrorEvent ( code , message );
            }
        }
        public override void EmitSegment ( int code , string message , int segmentNumber , string segmentTag , string unused , string elementName , string elementValue , int elementPosition , int componentPosition , int repetition )
        {
            // Forwards the details to RaiseEventNotification, dropping the unused text, the
            // component position and the repetition.
            this.RaiseEventNotification ( code , message , segmentNumber , segmentTag , elementName , elementValue , elementPosition );
        }
        public virtual void RaiseEventNotification ( int code , string message , int segmentNumber , string segmentTag , string elementName , string elementValue , int elementPosition )
        {
            // Hook that subclasses can override; without a listener it does nothing.
            if ( listener != null )
            {
                listener.RaiseFieldError ( code , message , segmentNumber , segmentTag , elementName , elementValue , elementPosition );
            }
        }
        public virtual void NotifyBytesWritten ( byte[] bytes )
        {
            // Receives every byte array written, segments and line endings alike, even when no
            // stream exists.
            if ( listener != null )
            {
                listener.WriteOutputBytes ( bytes );
            }
        }
    }
    internal sealed class DefaultEdiWriter :DataProvider.EdiWriter
    {
        public DefaultEdiWriter ( object owner , object settings ) : base ( owner, settings )
        {
            // The standard is set to 1 after the base constructor has already run ResetWriter, so
            // that reset happens under the id the base class leaves in place.
            this.SetStandardId ( 1 );
        }
    }
}

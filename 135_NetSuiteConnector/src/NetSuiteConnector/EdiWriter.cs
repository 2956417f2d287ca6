using System;
using System.IO;
using System.Text;
namespace NetSuiteConnector{
/// <summary>
/// A base class for the Edifact Writer class. 
/// </summary>
internal class EdiWriter : EdiWriterBase{

    /// <summary>
    /// Line ending after each segment: 1 gives "\r", 2 gives "\n", any other nonzero value gives
    /// "\r\n", and 0 adds nothing.
    /// </summary>
    private int segmentSuffix;
    private string typeTag="";
    private string filePath="";
    private int fileWriteMode;
    private bool headerWritten;

    private DataBuffer outputData=new DataBuffer();

    /// <summary>
    /// Nesting level: 0 means nothing is open, 1 an interchange, 2 a functional group and 3 a
    /// transaction set. Setters for delimiters and the suffix only take effect while this is 0.
    /// </summary>
    private int state;
    /// <summary>
    /// Level to go back to when a transaction ends. It is 1 when the transaction sits directly in
    /// the interchange and 2 when it sits inside a group.
    /// </summary>
    private int previousState;
    private ChannelStream output=null;
    private bool elementStarted;
    private int groupCount;
    private int transactionCount;
    private int segmentCount;
    private int segmentIndex;
    private int elementIndex;
    private int componentIndex;
    private int subComponentIndex;
    /// <summary>
    /// Stack of open loop names. It is replaced with a new list by every BeginTransaction.
    /// </summary>
    private ObjectList loops;
    private EdiSegment currentSegment;
    private EdiSegment interchangeHeader;
    private EdiSegment groupHeader;
    private EdiSegment transactionHeader;
    private SchemaDefinition schema;
    /// <summary>
    /// When true, CloseOutput disposes the stream and sets it to null. When false, the stream stays
    /// open for the next interchange.
    /// </summary>
    private bool ownsOutput=false;
    private EdiListener listener=null;

    private bool includeUNA;
    private bool transactionOnly;
    private bool includeEmptyElements;
    private bool expandQualifierValues;
    private string controllingAgency;
    private string encoding;
    private bool crossFieldValidation;
    private bool fieldDatatypeValidation;
    private JsonWriter jsonWriter=null;
    private bool closeStreamAfterInterchange=false;
    private bool useMemoryStream;

/// <summary>
///  Instantiates a writer that reports its events to the given listener.  
/// </summary>
/// <param name="listenerObject">
///  - the listener that receives events
/// </param>
/// <param name="properties">
///  - a list of coupling properties
/// </param>
    public EdiWriter(Object listenerObject, Object properties):base(properties){
	

	// Any object that is not an EdiListener is ignored, so events go nowhere instead of causing a
	// cast failure.
	bool skip=listenerObject==null || !(listenerObject is EdiListener);
	if (!skip) {
		listener=(EdiListener)listenerObject;
	    }
	// Initialize has to come first because it also closes and drops any stream and builds a new
	// JsonWriter. The defaults below are set after it.
	Initialize();
	encoding="ascii";
	includeUNA=true;
	transactionOnly=false;
	includeEmptyElements=true;
	expandQualifierValues=false;
	controllingAgency="UN";
	crossFieldValidation=false;
	fieldDatatypeValidation=false;
	closeStreamAfterInterchange=false;
	useMemoryStream=false;	    
    }

    /// <summary>
    /// Any exception raised while closing is swallowed, so Close never throws.
    /// </summary>
    public override void Close(bool closeOutput){
	
	try{
	    bool skip=!closeOutput;
	    if (!skip) {
		    CloseOutput();
		}
	}
	catch(Exception){}
    }

    /// <summary>
    /// Returns whether cross field validation is enabled. 
    /// </summary>
    public bool GetCrossFieldValidation(){
	bool result=crossFieldValidation;
	return result;	
    }

    /// <summary>
    /// Sets whether cross field validation is enabled. 
    /// </summary>
    public void SetCrossFieldValidation(bool value){
	crossFieldValidation=value;
    }

    /// <summary>
    /// Returns whether datatype validation is enabled. 
    /// </summary>
    public bool GetFieldDatatypeValidation(){
	bool result=fieldDatatypeValidation;
	return result;
    }

    /// <summary>
    /// Sets whether datatype validation is enabled. 
    /// </summary>
    public void SetFieldDatatypeValidation(bool value){
	fieldDatatypeValidation=value;
    }

/// <summary>
/// Returns the action to be performed when the file specified by the File property exists. 
/// </summary>
    public int GetFileWriteMode(){
	
	int result=fileWriteMode;
	return result;

    }

/// <summary>
/// Sets the action to be performed when the file specified by the File property exists. 
/// </summary>
    public void SetFileWriteMode(int value){
	
	fileWriteMode=value;
	// Only 0, 1 and 2 are kept. Anything else, including negative values, falls back to 0. For
	// example 5 becomes 0.
	bool skip=fileWriteMode>=0 && !(fileWriteMode>2);
	if (!skip) {
		fileWriteMode=0;	       
	    }
    }

    /// <summary>
    /// Returns whether only TS should be written to the file. 
    /// </summary>
    public bool GetTransactionOnly(){
	bool result=transactionOnly;
	return result;
    }

    /// <summary>
    /// Sets whether only TS should be written to the file. 
    /// </summary>
    public void SetTransactionOnly(bool value){
	transactionOnly=value;
    }

    /// <summary>
    /// Returns whether empty elements should be printed. 
    /// </summary>
    public bool GetIncludeEmptyElements(){
	bool result=includeEmptyElements;
	return result;
    }

    /// <summary>
    /// Sets whether empty elements should be printed. 
    /// </summary>
    public void SetIncludeEmptyElements(bool value){
	includeEmptyElements=value;
    }

    /// <summary>
    /// Returns whether qualifier descriptions should be printed along with the qualifier value. 
    /// </summary>
    public bool GetExpandQualifierValues(){
	bool result=expandQualifierValues;
	return result;
    }

    /// <summary>
    /// Sets whether qualifier descriptions should be printed along with the qualifier value. 
    /// </summary>
    public void SetExpandQualifierValues(bool value){
	expandQualifierValues=value;
    }

    /// <summary>
    /// Returns the controlling agency to write in the UNH2. 
    /// </summary>
    public string GetControllingAgency(){
	string result=controllingAgency;
	return result;
    }

    /// <summary>
    /// Sets the controlling agency to write in the UNH2. 
    /// </summary>
    public void SetControllingAgency(string value){
	controllingAgency=value;
    }

    /// <summary>
    /// Returns the character set encoding of the stream. 
    /// </summary>
    public string GetEncoding(){
	string result=encoding;
	return result;
    }

    /// <summary>
    /// Sets the character set encoding of the stream. 
    /// </summary>
    public void SetEncoding(string value){
	encoding=value;
    }

    /// <summary>
    /// Sets the path to the file. The File property must be an absolute path. 
    /// </summary>
    public void SetFilePath(string path){
	
	filePath=path;
	// A new path means the UNA header has to be written again into that file.
	headerWritten=false;	
    }

    /// <summary>
    /// Returns the segment suffix character. 
    /// </summary>
    public int GetSegmentSuffix(){

	int result=segmentSuffix;
	return result;
    }

    /// <summary>
    /// Sets the segment suffix character. 
    /// </summary>
    public void SetSegmentSuffix(int value){

	// Changes made while an interchange is open are silently dropped, so segments already written
	// keep the same ending.
	bool skip=!(state==0);
	if (!skip) {
            segmentSuffix=value;
	}
    }

    /// <summary>
    /// Returns if the UNA segment (service string advice) should be printed. 
    /// </summary>
    public bool GetIncludeUNA(){
	bool result=this.includeUNA;
	return result;
    }

    /// <summary>
    /// Sets if the UNA segment (service string advice) should be printed. 
    /// </summary>
    public void SetIncludeUNA(bool value){
	this.includeUNA=value;
    }

    public void SetHeaderWritten(bool value){
	headerWritten=value;
    }

    public void ApplyFormatterFlag(bool value){
	
	EdifactFormatter formatter;
	EdiXmlWriter xmlWriter;
	// Mode 2 sends the flag to the EdifactFormatter and mode 6 sends it to the escaping of the
	// EdiXmlWriter. In every other mode the flag has no effect.
	bool skip=base.u()!= 2 || jM()==null;
	if (!skip) {
		formatter=(EdifactFormatter)jM();
		formatter.w(value);
	    }
	skip=base.u()!= 6 || jM()==null;
	if (!skip) {
		xmlWriter=(EdiXmlWriter)jM();
		xmlWriter.SetEscapeOutput(value);
	    }
    }
    public bool GetCloseStreamAfterInterchange(){
	bool result=closeStreamAfterInterchange;
	return result;
    }
    public void SetCloseStreamAfterInterchange(bool value){
	
	closeStreamAfterInterchange=value;
    }
    public void SetUseMemoryStream(bool value){
	useMemoryStream=value;	
    }

    public void ResetState(){
	Initialize();
    }

/// <summary>
/// Starts a new interchange. 
/// </summary>
   public void BeginInterchange(string name){
       
	EdiHandlerBase handler=jM();
	EdiException error=null;

	// Any interchange that is still open is closed and its trailers are written before the new one
	// starts.
	CloseToLevel(0);
	bool skip=!(base.u()==6);
	if (!skip) {
		typeTag=((EdiXmlWriter)handler).TypeTag;	    
	    }

	try{
            OpenOutput();
            skip=base.u() == 2;
	    if (!skip) {
		    // In any mode other than 2, if there is no segment delimiter, no suffix, and the
		    // handler count is 0, segments could not be told apart, so this case is rejected.
		    skip=ju().y()!=0 || segmentSuffix!=0 || handler.kmm()>0;
		    if (!skip) {
			    throw new EdiException(1010,"Suffix is required when segment delimiter is empty.");
			}
		}
	    handler.WriteName(name);
	    // The header is written only once per file path, even when several interchanges go to the
	    // same file, until SetFilePath or SetHeaderWritten clears the flag.
	    skip=!this.includeUNA || headerWritten;
	    if (!skip) {
		    headerWritten=true;
		    WriteRaw(handler.ReadKey());
		}
	    // The state must be 1 before BeginSegment so that later writes see an open interchange.
	    state=1;	    
	    skip=!handler.kmk();
	    if (!skip) {
		    interchangeHeader=new EdiSegment();
		    handler.AppendMeta(interchangeHeader);
		    BeginSegment(interchangeHeader);
		}
	    groupCount=0;	    

	}
	catch(EdiException ex){
	    error=ex;
	}
	finally{
	    // The listener is told about the error before it is thrown again to the caller, so each
	    // failure is reported exactly once.
	    skip = error == null;
	    if (!skip) {
		    OnError(error.J(), error.V());
		}
	}
	skip = error == null;
	if (!skip) {
		throw error;
	    }
   }
/// <summary>
/// Starts a new UNG group or functional group. 
/// </summary>
   public void BeginFunctionalGroup(){
       
	EdiException error=null;
	EdiHandlerBase handler=jM();
	// An open group or transaction is closed first, which keeps groups from nesting.
	CloseToLevel(1);
	bool skip;
	try{
            OpenOutput();
            // In mode 5, an interchange header that has no elements is held back instead of being
            // written as an empty segment.
            skip=currentSegment == null || state==1 && base.u()==5 && !(currentSegment.V()>0);
	    if (!skip) {
		    WriteCurrentSegment();
		}
	    state=2;	    
	    groupHeader=new EdiSegment();
	    handler.AppendTypeName(groupHeader);
	    BeginSegment(groupHeader);
	    transactionCount=0;	    
	    // The group count goes into the interchange trailer written by EndInterchange.
	    groupCount++;
	}
	catch(EdiException ex){
	    error=ex;
	}
	finally{
	    skip=error == null;
	    if (!skip) {
		    OnError(error.J(), error.V());
		}
	}
	skip=error == null;
	if (!skip) {
		throw error;
	    }
   }

/// <summary>
/// Starts a new transaction set. 
/// </summary>
    public void BeginTransaction(string name){
       
	EdiException error=null;
	EdiHandlerBase handler=jM();
	CloseToLevel(2);
	bool skip;
	try{
            OpenOutput();
            skip=currentSegment==null || state==1 && base.u()==5 && !(currentSegment.V()>0);
	    if (!skip) {
		    WriteCurrentSegment();
		}
	    
	    schema=M(name);
	    // A missing schema is reported to the listener but does not stop the transaction. Segments
	    // are then written without schema lookup.
	    skip=!(schema == null);
	    if (!skip) {
		    string message="Could not find schema for transaction set "+name;
		    OnError(1005, message);
		}
	    // This has to be captured before the state becomes 3, so that EndTransaction returns to
	    // the group or the interchange.
	    previousState=state;
	    state=3;
	    skip=!handler.kmL();
	    if (!skip) {
		    transactionHeader=new EdiSegment();
		    skip=!(handler.GetNodeKind()==1);
		    if (!skip) {
			    ((X12Formatter)handler).K(GetControllingAgency());
			}
		    else{
			skip=!(handler.GetNodeKind()==2);
			if (!skip) {
				((EdifactFormatter)handler).K(GetControllingAgency());
			    }
		    }		    
		    handler.AppendGroup(schema, name, transactionHeader);
		    BeginSegment(transactionHeader);
		    // The header counts as the first segment, so the trailer count includes both the
		    // header and the trailer.
		    this.segmentCount=1;		    
		}
	    else{
		this.segmentCount=0;		
	    }
	    transactionCount++;	    
	    loops=new ObjectList();
	    
	}
	catch(EdiException ex){
	    error=ex;
	}
	finally{
	    skip=error == null;
	    if (!skip) {
		    OnError(error.J(), error.V());
		}
	}
	skip=error == null;
	if (!skip) {
		throw error;
	    }
    }

/// <summary>
/// Starts a new segment for the given tag. Any pending segment is written first. After this, StartElement, WriteComponent and WriteSubComponent set data in the new segment.
/// </summary>
    public void WriteSegment(string tag, string name, string label, bool allowOutsideTransaction){
       
	SegmentSchema segmentSchema;
	EdiSegment segment;

	bool skip=!tag.Equals("TA1");
	if (!skip) {
		// A TA1 segment is accepted only while the state is exactly 1, that is, inside an
		// interchange but outside any group or transaction.
		skip= state==1;
		if (!skip) {		    
		    throw EdiHelper.w("Cannot create a new TA1 segment before creating a interchange first.");
		}
	    }
	else{
	    // Outside a transaction, non-TA1 segments are allowed only when allowOutsideTransaction is
	    // true.
	    skip= state==3 ? true : allowOutsideTransaction;
	    if (!skip) {
		    throw EdiHelper.w("Cannot create a new segment before creating a transaction first.");
		}
	}

	// The pending segment is flushed first, because BeginSegment replaces currentSegment.
	skip=currentSegment == null;
	if (!skip) {
		WriteCurrentSegment();
	    }
	skip=schema == null;
	if (!skip) {
		segmentSchema=schema.w(tag);
		skip=!(segmentSchema == null)  ;
		if (!skip) {
			// If the transaction schema does not have the tag, the handler's own definitions are
			// tried. If neither has it, an exception is thrown.
			segmentSchema=jM().FindChild(tag);
		    }
		skip=!(segmentSchema == null)  ;
		if (!skip) {
			throw EdiHelper.C(tag);
		    }
		segment=new EdiSegment();
		segment.y(segmentSchema);
		skip=EdiHelper.N(name);
		if (!skip) {
			segment.i(name);
		    }
		skip=EdiHelper.N(label);
		if (!skip) {
			segment.C(label);
		    }
		BeginSegment(segment);
	    }
	else{
	    segment=new EdiSegment();
	    // With no schema, the tag itself is used as the segment name when no name is given.
	    segment.i(EdiHelper.N(name) ? tag : name);
	    skip=EdiHelper.N(label);
	    if (!skip) {
		    segment.C(label);
		}
	    BeginSegment(segment);
	}
	segmentCount++;	
   }

/// <summary>
/// Writes the current segment.
/// </summary>
    public void FlushSegment(){
	WriteCurrentSegment();	    
    }

/// <summary>
/// This method ends an open transaction set by inserting the closing UNT segment and to write it to the output stream. 
/// </summary>
    public void EndTransaction(){
       
	WriteCurrentSegment();	
	EdiHandlerBase handler=jM();
	bool skip = state!=3 || !handler.kma();
	if (!skip) {
		// The trailer is counted before it is built, so the count it carries includes itself.
		segmentCount++;
		currentSegment=new EdiSegment();
		handler.AppendComposite(schema, transactionHeader, currentSegment, segmentCount);
		WriteCurrentSegment();
	    }
	schema=null;
	transactionHeader=null;
	// In transaction-only mode, each transaction ends the output, and no group or interchange
	// trailer follows.
	skip=!this.GetTransactionOnly();
	if (!skip) {
		state=0;
		CloseOutput();
	    }
	else{
	    state=previousState;	    
	}
    }

/// <summary>
/// This method ends the open functional group by inserting the closing UNE segment and to write it to the file. This method is called when a UNG functional group is ending. 
/// </summary>
    public void EndFunctionalGroup(){
       
	WriteCurrentSegment();	
	// A transaction that is still open is closed first, so its trailer comes before the group
	// trailer.
	bool skip=!(state==3);
	if (!skip) {
		EndTransaction();		
	    }
	// This is also reached after an implicit EndTransaction. It throws if that transaction was not
	// inside a group.
	skip=state==2 ;
	if (!skip) {
		throw EdiHelper.w("There is no open functional group");		
	    }
	EdiHandlerBase handler=jM();
	// In mode 5, no group trailer segment is produced.
	skip=handler.GetNodeKind()==5;
	if (!skip) {
		currentSegment=new EdiSegment();
		handler.AppendFooterFields(groupHeader, currentSegment, transactionCount);
		WriteCurrentSegment();
	    }
	state=1;	
	groupHeader=null;
    }

    public void EndInterchange(){
       
	WriteCurrentSegment();	
	bool skip = !(state==2);
	if (!skip) {
		EndFunctionalGroup();
	    }
	else{
	    // A transaction that is still open is closed through its group when it has one, so both
	    // trailers are written in order.
	    skip = !(state == 3);
	    if (!skip) {		 
			skip = !(previousState == 2);
			if (!skip) {
				EndFunctionalGroup();
			    }
			else{
			    EndTransaction();
			}
	    }
	}		

	EdiHandlerBase handler=jM();
	skip = state!=1 || !handler.kmW();
	if (!skip) {
		currentSegment=new EdiSegment();
		// The interchange trailer counts groups. When no groups were opened, it counts the
		// transactions instead. For example, 0 groups and 3 transactions give 3.
		handler.AppendHeaderFields(interchangeHeader, currentSegment, groupCount==0 ? transactionCount : groupCount);
		WriteCurrentSegment();
	    }
	state = 0;
	interchangeHeader=null;		
	// Closing at the end of every interchange means a stream owned by the writer never stays open
	// between interchanges.
	CloseOutput();
    
    }

/// <summary>
/// Sets the value of the current or the preceding element of the current segment.
/// </summary>
    public void SetComponentValue(string value, bool previous){
       
	// With previous set, the target is the element just finished by EndElement, which is the
	// element index minus 1.
	int index= previous ? this.elementIndex-1 : this.elementIndex;	
	EdiElement element= null;
	bool skip = index >= currentSegment.V();
	if (!skip) {
		element=currentSegment.J(index);
	    }
	skip=!(element == null);
	if (!skip) {
		// A missing element at that index is created on demand before the value is set.
		currentSegment.kJ(index);
		element=currentSegment.J(index);		
	    }
	element.C(value);	
    }

/// <summary>
/// Starts a new loop. 
/// </summary>
    public void StartLoop(string name){
       
	string tag;
	bool skip = state==3 ;
	if (!skip) {
		throw EdiHelper.w("Cannot start a loop before creating a transaction first.");
	    }
	skip = currentSegment==null;
	if (!skip) {
		WriteCurrentSegment();
	    }
	
	loops.Add(name);
	// Loop names for which u(name, "*") returns 0 produce no loop markup in XML or JSON mode.
	skip = base.u()!=2 || u(name, "*")==0;
	if (!skip) {
		tag="<"+name+" type=\"Loop\">";
		WriteRaw(tag);
	    }
	skip = base.u()!=6 || u(name, "*")==0;
	if (!skip) {
		jsonWriter.oC();	
		jsonWriter.e(typeTag, "Loop", 2);
		jsonWriter.uj(name);
		jsonWriter.ob();
	    }
	
    }

/// <summary>
/// Ends the innermost open loop. This method must be called once for each loop that was started. 
/// </summary>
    public void EndLoop(){
       
	string name;	
	bool skip=!(loops.Count==0);
	if (!skip) {
		throw EdiHelper.w("No loop need to end.");
	    }
	skip=currentSegment==null;
	if (!skip) {
		WriteCurrentSegment();
	    }
	
	// The most recently started loop is closed first. EndLoop calls must mirror StartLoop calls in
	// reverse order.
	name=(string)StackHelper.i(loops);
	loops.RemoveAt(loops.Count-1);	
	
	skip = base.u()!=2 || u(name, "*")==0;
	if (!skip) {
		WriteRaw("</"+name+">");
	    }
	skip = base.u()!=6 || u(name, "*")==0;
	if (!skip) {
		jsonWriter.oG();
		jsonWriter.ow();		
	    }
    
    }

    public void WriteDataElement(string value){
       
	EnsureSegmentStarted();		
	StartElement();
	currentSegment.C(elementIndex, value);
	EndElement();	
    }

/// <summary>
/// Starts a new element within the current Segment. 
/// </summary>
    public void StartElement(){
       
	EnsureSegmentStarted();
	// Calling StartElement twice in a row closes the previous element, so the element index
	// advances by one.
	bool skip = !elementStarted;
	if (!skip) {
		EndElement();	    
	    }
	SchemaNode node=currentSegment.ki(elementIndex);	
	// The position check happens only when the segment has a schema. Segments built without a
	// schema accept any number of elements.
	skip=node != null || currentSegment.N()==null;
	if (!skip) {
		throw new EdiException(1010,
			      "Transaction schema does not include a data element at position "+elementIndex);		    
	    }
	// The component and subcomponent indexes start at -1 because each write increments them before
	// use, so the first value lands at 0.
	componentIndex = -1;
	subComponentIndex = -1;
	elementStarted=true;	
    }

    public void EndElement(){
       
	EnsureSegmentStarted();
	bool skip=!elementStarted;
	if (!skip) {
		elementIndex++;
		elementStarted=false;
	    }
    }
    
    public void StartRepeatElement(){
       
	EnsureSegmentStarted();	
	EdiHandlerBase handler=jM();
	bool skip=handler.kmY();
	if (!skip) {
		throw new EdiException(1010, "The current EDI standard/version does not support repeatable elements.");
	    }
	// A repetition character of '\0' means none is set, and repeats could not be separated.
	skip=!(ju().H()=='\0');
	if (!skip) {
		throw new EdiException(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
	    }
	

	// After EndElement, the element index is one past the element. Stepping back one lets the
	// repeat attach to that same element.
	skip=!elementStarted;
	if (skip) {
	    elementIndex--;
	}
		
	EdiElement element=currentSegment.J(elementIndex);
	element.dc();
	componentIndex = -1;
	subComponentIndex = -1;
    }

/// <summary>
/// Sets a string for a simple element data item. 
/// </summary>   
    public void WriteComponent(string value){
       
	EnsureSegmentStarted();	
	bool skip=elementStarted;
	if (!skip) {
		throw new EdiException(1010,"StartElement must be called before calling WriteComponentString.");
	    }
	// The component index is advanced before it is used. Each call writes the next component, and
	// the subcomponent count restarts.
	currentSegment.u(elementIndex, componentIndex=componentIndex+1, value);	
	subComponentIndex = -1;
    }

/// <summary>
/// Sets a string for a composite element data item. 
/// </summary>
    public void WriteSubComponent(string value){
       
	EnsureSegmentStarted();
	bool skip = elementStarted;
	if (!skip) {
		throw new EdiException(1010,"StartElement must be called before calling WriteComponentString.");	    
	    }
	// Subcomponents go into the current component. WriteComponent must come first, or the
	// component index is still -1.
	currentSegment.u(elementIndex, componentIndex, subComponentIndex=subComponentIndex+1, value);	
    }

    public void WriteFunctionalGroupTag(bool start){
       
	bool skip=!(base.u()==2);
	if (!skip) {
		skip=currentSegment==null || !(currentSegment.V()>0);
		if (!skip) {
			WriteCurrentSegment();
		    }
		WriteRaw("<"+(start ? "FunctionalGroup" : "/FunctionalGroup")+">");
	    }
	
    }

    protected internal override string ApplySetting(SettingsReader setting){
	
	// Each known name is read when setting.J() is true and written otherwise. Unknown names go to
	// the base class. The returned value is an empty string after a write.
	bool skip=!setting.d("ElementDelimiter");
	if (!skip) {
		skip=!setting.J();
		if (!skip) {
			return GetElementDelimiter() + "";
		    }
		SetElementDelimiter(K(setting));
	    }
	else{
	    skip=!setting.d("SegmentDelimiter");
	    if (!skip) {
		    skip=!setting.J();
		    if (!skip) {
			    return GetSegmentDelimiter() + "";
			}
		    // The segment delimiter goes through a different parser than the other delimiters.
		    SetSegmentDelimiter(this . i(setting, true));
		}
	    else{
		skip=!setting.d("ComponentDelimiter");
		if (!skip) {
			skip=!setting.J();
			if (!skip) {
				return GetComponentDelimiter() + "";
			    }
			SetComponentDelimiter(K(setting));
		    }
		else{
		    skip=!setting.d("ReleaseChar");
		    if (!skip) {
			    skip=!setting.J();
			    if (!skip) {
				    return GetReleaseChar() + "";
				}
			    SetReleaseChar(K(setting));	
			}
		    else{
			skip=!setting.d("RepetitionChar");
			if (!skip) {
				skip=!setting.J();
				if (!skip) {
					return GetRepetitionChar() + "";
				    }
				this . SetRepetitionChar(K(setting));
			    }
			else{
			    skip=!setting.d("IncludeUNA");
			    if (!skip) {
				    skip=!setting.J();
				    if (!skip) {
					    return GetIncludeUNA() + "";
					}
				    SetIncludeUNA(setting.s());
				}
			    else{
				skip=!setting.d("EdifactSyntaxVersion"); 
				if (!skip) {
					skip=!setting.J();
					if (!skip) {
						return GetSyntaxVersion();
					    }
					SetSyntaxVersion(setting.x());
				    }
				else{
				    skip=!setting.d("SegmentSuffix");
				    if (!skip) {
					    skip=!setting.J();
					    if (!skip) {
						    return this . GetSegmentSuffix() + "";
						}
					    SetSegmentSuffix(setting.b());
					}
				    else{
					skip=!setting.d("encoding");
					if (!skip) {
						skip=!setting.J();
						if (!skip) {
							return GetEncoding();
						    }
						SetEncoding(setting.x());
					    }
					else{
					    skip=!setting.d("CloseStreamAfterInterchange");
					    if (!skip) {
						    skip=!setting.J();
						    if (!skip) {
							    return GetCloseStreamAfterInterchange() + "";
							}
						    SetCloseStreamAfterInterchange(setting.s());	
						}
					    else{
						skip=!setting.d("CrossFieldValidationEnabled");
						if (!skip) {
							skip=!setting.J();
							if (!skip) {
								return GetCrossFieldValidation() + "";
							    }
							SetCrossFieldValidation(setting.s());
						    }
						else{
						    skip=!setting.d("FieldDatatypeValidationEnabled");
						    if (!skip) {
							    skip=!setting.J();
							    if (!skip) {
								    return GetFieldDatatypeValidation() + "";
								}
							    SetFieldDatatypeValidation(setting.s());
							}
						    else{
							skip=!setting.d("TransactionOnly");
							if (!skip) {
								skip=!setting.J();
								if (!skip) {
									return this . GetTransactionOnly() + "";
								    }
								this . SetTransactionOnly(setting.s());
							    }
							else{
							    skip=!setting.d("IncludeEmptyElements");
							    if (!skip) {
								    skip=!setting.J();
								    if (!skip) {
									    return GetIncludeEmptyElements() + "";
									}
								    SetIncludeEmptyElements(setting.s());
								}
							    else{
								skip=!setting.d("ExpandQualifierValues");
								if (!skip) {
									skip=!setting.J();
									if (!skip) {
										return GetExpandQualifierValues() + "";
									    }
									SetExpandQualifierValues(setting.s());
								    }
								else{
								    skip=!setting.d("UNH2ControllingAgency");
								    if (!skip) {
									    skip=!setting.J();
									    if (!skip) {
										    return GetControllingAgency();
										}
									    this . SetControllingAgency(setting.x());	
									}
								    else{					 
									
									return base.ApplySetting(setting);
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
		}		
	    }
	}	
	return "";
    }
/// <summary>
/// Writes an element, with its repetitions, components and subcomponents, into the current segment. 
/// </summary>
    public void WriteComposite(EdiElement element, string value){
       
	SegmentSchema segmentSchema=currentSegment.N();
	SchemaNode elementNode = element.w();
	// Element positions in the schema that are skipped are left empty until one matches the
	// element's schema node. Running past the last position throws.
	if (!(elementNode == null) && !(segmentSchema == null)) {
		SchemaNode node=currentSegment.ki(elementIndex);
		while (!node.IsEquivalentTo(elementNode)) {
			elementIndex++;
			bool inRange = elementIndex<segmentSchema.x();
			if (!inRange) {
				throw EdiHelper.C(element . d());
			    }
			node=currentSegment.ki(elementIndex);
		    }
	    }
	bool skip = !element . K();
	if (!skip) {
		int count = element . r();
		skip=count <= 0;
		if (!skip) {
			StartElement();
			for (int i=0 ; i<count ; i++) {
				element.p(i);
				// The first occurrence uses the element that was just started. Each later one
				// opens a repetition.
				skip=i <= 0;
				if (!skip) {
					StartRepeatElement();
				    }
				CompositeSchema composite = element . b();
				// A simple element, or a composite with no components, writes its value as a
				// single component.
				skip=composite != null && composite . u()>0;
				if (!skip) {
					WriteComponent(element . A());
				    }
				else{
				    for (int n=0 ; n<composite . u() ; n++) {
					    ComponentSchema component = composite . A(n);
					    bool hasParts = component . A();
					    // A component that has its own parts gets an empty component slot, and its
					    // values go into subcomponents.
					    WriteComponent(hasParts ? "" : component . J());
					    skip = !hasParts;
					    if (!skip) {
						    skip = component . y()>0;
						    if (!skip) {
							    WriteSubComponent(component . J());
							}
						    else{
							for (int m=0 ; m<((CompositeSchema)component).u() ; m++) {
								ComponentSchema part = component . A(m);
								WriteSubComponent(part . J());
							    }
						    }
						}				    
					}
				}
			    }
			EndElement();
		    }
		else{
		    StartElement();	    

		    CompositeSchema composite = element . b();
		    skip=composite != null && composite . u()>0;
		    if (!skip) {
			    WriteComponent(element . A());
			}
		    else{
			for (int n=0 ; n<composite . u() ; n++) {
				ComponentSchema component = composite . A(n);
				bool hasParts = component . A();
				WriteComponent(hasParts ? "" : component . J());
				skip = !hasParts;
				if (!skip) {
					skip = component . y()>0;
					if (!skip) {
						WriteSubComponent(component . J());
					    }
					else{
					    for (int m=0 ; m<((CompositeSchema)component).u() ; m++) {
						    ComponentSchema part = component . A(m);
						    WriteSubComponent(part . J());
						}
					}
				    }				    
			    }
		    }
		    EndElement();
		}
	    }
	else{
	    int count = element.r();
	    skip=count <= 0;
	    if (!skip) {
		    for (int i=0 ; i<count ; i++) {
			    element.p(i);
			    skip=i<=0;
			    if (!skip) {
				    StartRepeatElement();
				}
			    WriteDataElement(element.A());
			}
		}
	    else{
		WriteDataElement(element.A());
	    }	    
	}
	// The extra value goes to the element just written, because EndElement has already moved the
	// index past it.
	SetComponentValue(value, true);
    }
    
   void Initialize(){
	
	segmentSuffix=0;
	fileWriteMode=0;
	headerWritten=false;
	previousState=0;
	schema=null;
	loops=null;	
	filePath="";
	outputData.i();
	C(0);
	ResetCounters();
	bool skip=output==null;
	if (!skip) {
		try{
		    // IO errors while closing a stream left over from earlier are ignored, so a reset
		    // always succeeds.
		    output.kYS();		    
		}
		catch(System.IO.IOException){}
		output=null;		
	    }
	// A new JsonWriter means no nesting from an earlier document carries over.
	jsonWriter=new JsonWriter(listener, q);
    }

   void ResetCounters(){		
	state=0;
	segmentIndex=0;
	segmentCount=0;
	groupCount=0;
	transactionCount=0;
	currentSegment=null;
	groupHeader=null;
	interchangeHeader=null;
	transactionHeader = null;
	elementIndex=0;
	componentIndex=0;
	subComponentIndex=0;
	elementStarted=false;

    }
    
/// <summary>
/// Obtains the Component data item delimiter that is currently being used by the Edifact Writer. 
/// </summary>	
    protected internal char GetComponentDelimiter(){
	
	char result=ju().x();
	return result;

    }

/// <summary>
/// Sets the character to use for the component delimiter. 
/// </summary>	
    protected internal void SetComponentDelimiter(char value){

	bool skip=!(state==0);
	if (!skip) {
            ju().r(value);
	}
    }        

/// <summary>
/// Obtains the Element (Data Item) delimiter that is currently being used by the Edifact Writer. 
/// </summary>	
    protected internal char GetElementDelimiter(){
	
	char result=ju().r();
	return result;
    }

/// <summary>
/// Sets the character to use for the element delimiter. 
/// </summary>	
    protected internal void SetElementDelimiter(char value){
	
	bool skip=!(state==0);
	if (!skip) {
            ju().p(value);
	}
    }
	
/// <summary>
/// Obtains the Segment delimiter that is currently being used by the Edifact Writer. 
/// </summary>	
    protected internal char GetSegmentDelimiter(){
	
	char result=ju().y();
	return result;
    }

/// <summary>
/// Sets the character to use for the segment delimiter. 
/// </summary>	
    protected internal void SetSegmentDelimiter(char value){
	bool skip=!(state==0);
	if (!skip) {
            ju().s(value);
	}
    }
	
/// <summary>
/// Obtains the character repeating item that is currently being used by the Edifact Writer. 
/// </summary>	
    protected internal char GetRepetitionChar(){
	
	char result=ju().H();
	return result;
    }

/// <summary>
/// Sets the character to use for the repetition character. 
/// </summary>	
    protected internal void SetRepetitionChar(char value){	
	bool skip=!(state==0);
	if (!skip) {
            ju().M(value);
	}
    }

/// <summary>
/// Obtains the Release character that is currently being used by the Edifact Writer. 
/// </summary>	
    protected internal char GetReleaseChar(){
	char result=ju().w();
	return result;
    }

/// <summary>
/// Sets the character to use for the release character. 
/// </summary>	
    protected internal void SetReleaseChar(char value){
	
	bool skip=!(state==0);
	if (!skip) {
            ju().f(value);
	}
    }

    
    private string GetSyntaxVersion(){
	
	string result;
	bool skip=!(base.u()==1);
	if (!skip) {
		result=((X12Formatter)jM()).C();    
	    }
	else{
	    result="1";
	}

	return result;
    }

    private void SetSyntaxVersion(string value){
	
	bool skip=!(base.u()==1);
	if (!skip) {
		((X12Formatter)jM()).p(value);
	    }	
    }

/// <summary>
/// This method is used internally to create an output stream the component will use to write Edifact data to. 
/// </summary>
    private void OpenOutput(){

	// This only works when nothing is open. Nested Begin calls reuse the current stream.
	bool skip=state==0;
	if (!skip) {
		return;
	    }
	// Mode 0 will not overwrite an existing file. Mode 2 opens the file for appending.
	skip=filePath.Length<=0 || GetFileWriteMode()!=0 || !EdiHelper.XN(filePath);
	if (!skip) {
	    throw new EdiException(306, "File \""+filePath+"\" exists and FileWriteMode is not set to overwrite or append.");
	    }
	
	ResetCounters();
	ownsOutput = false;
	skip = !(output==null);
	if (!skip) {
		skip=filePath.Length<=0;
		if (!skip) {
			try{
			    output=new FileOutputStream(filePath, GetFileWriteMode()==2);
			}
			catch(FileNotFoundException ex){
			    throw new EdiException(306, "An I/O exception has occurred: "+EdiException.O(ex));
			}
		    }
		else{
		    // With no path and no memory stream, output stays null. Bytes then reach only the
		    // listener through OnBytesWritten.
		    skip = useMemoryStream;
		    if (!skip) {
			    output = new MemoryOutputStream();
			}
		}
		ownsOutput = true;
	    }
	else{
	    // For a stream supplied from outside, whether it closes after the interchange depends on
	    // CloseStreamAfterInterchange.
	    ownsOutput = closeStreamAfterInterchange;	
	}
    }

    ///<summary>
    /// This method is used internally to close the open levels and the output. 
    ///</summary>
    private void CloseOutput(){
	
	// Trailers for every open level are written before the stream is flushed.
	CloseToLevel(0);	    
	try{
	    bool skip=output==null;
	    if (!skip) {
		    output.kYn();
		    skip=!ownsOutput;
		    if (!skip) {
			    skip = !(output is MemoryOutputStream);
			    if (!skip) {
				    // The memory contents are saved into outputData before the stream is disposed,
				    // because after that they cannot be reached.
				    outputData.b(((MemoryOutputStream)output).O());
				}
			    output.kYS();
			    output=null;
			}
		}
	}
	catch(IOException){
	    throw new EdiException(306,"Error writing data.");
	}
    }

    private void CloseToLevel(int level){
	// Each pass closes the innermost level. EndX lowers the state, which ends the loop.
	while(state>level){
	    CloseCurrentLevel();	    
	}
    }

/// <summary>
/// Check for segment started. 
/// </summary>
    private void EnsureSegmentStarted(){
	
	bool skip=!(currentSegment==null);
	if (!skip) {
		throw new EdiException(1010, "A new segment must be started before writing elements or components to it.");
	    }   
    }

/// <summary>
/// This method closes the innermost open group, message or interchange. 
/// </summary>   
    private void CloseCurrentLevel(){
     
	WriteCurrentSegment();
	switch(state){
	case 1:
	    EndInterchange();
	    break;
	case 2:
	    EndFunctionalGroup();
	    break;
	case 3:
	    EndTransaction();
	    break;
	}
    }

/// <summary>
/// Writes the current segment to the output. 
/// </summary>
    private void WriteCurrentSegment(){
	
	StringBuilder text=new StringBuilder();
	string lineEnd="";
	EdifactFormatter formatter=null;
	EdiXmlWriter xmlWriter=null;	
	int headerMode=0;
	try{
            bool skip = currentSegment == null;
	    if (!skip) {
		PrepareSegmentEnd();
		// Validation runs only when base.Q() is not 0. Cross-field checks also need
		// CrossFieldValidation to be enabled.
		skip = base.Q() == 0;
		if (!skip) {
			currentSegment.p(GetFieldDatatypeValidation());
			currentSegment.s(this, true);
			skip = !GetCrossFieldValidation();
			if (!skip) {
				currentSegment.kl(this);
			    }
		    }
		skip = !(base.u()==2);
		if (!skip) {
			// In mode 2, the line ending is passed to the formatter and the suffix 0 adds none.
			skip=!(segmentSuffix==1);
			if (!skip) {
				lineEnd="\r";
			    }
			else{
			    skip=!(segmentSuffix==2);
			    if (!skip) {
				    lineEnd="\n";
				}
			    else{
				skip=segmentSuffix == 0;
				if (!skip) {
					lineEnd="\r\n";
				    }
			    }
			}
			formatter=(EdifactFormatter)jM();
			formatter.C(base.i());
			formatter.d(currentSegment, lineEnd, GetIncludeEmptyElements(), GetExpandQualifierValues(), text);
		    }
		else{
		    skip = !(base.u()==6);
		    if (!skip) {
			    xmlWriter=(EdiXmlWriter)jM();
			    xmlWriter.WriteDocument(currentSegment, GetIncludeEmptyElements(), GetExpandQualifierValues(), text, jsonWriter);
			}
		    else{
			// In mode 5, the FHS, BHS and MSH headers at their matching level are written with
			// header mode 1.
			skip = base.u()==5 && (state == 1 && EdiHelper.d(currentSegment.x(), "FHS") || (state == 2 && EdiHelper.d(currentSegment.x(), "BHS"))
					 || (state == 3 && EdiHelper.d(currentSegment.x(), "MSH"))) ? false : true;
			if (!skip) {
				headerMode=1;
			    }
			currentSegment.C(ju(), headerMode, GetIncludeEmptyElements(), text);
		    }
		}
		byte[] bytes=StringUtil.ur(text.ToString(), GetEncoding());		
		skip=output == null;
		if (!skip) {
			output.Ug(bytes);
		    }
		OnBytesWritten(bytes);
		currentSegment=null;
		
		// In mode 6, the suffix is skipped because the JSON/XML writer controls its own layout.
		skip = base.u()==6;
		if (!skip) {
		    WriteSuffix();
		}
	    }
	    
	}
	catch(IOException ex){
	    throw EdiHelper.XV(ex);
	}
	finally{
	    // This runs even after an IO failure, so a broken segment is dropped and the next segment
	    // starts with clean indexes.
	    currentSegment=null;	    
	    elementIndex=0;
	    componentIndex=-1;
	    subComponentIndex=-1;
	}
    }
/// <summary>
/// Lets the handler reset its output when an interchange, group or transaction header segment ends. 
/// </summary>
    private void PrepareSegmentEnd(){
       
	// Only the three header segments currently held trigger ResetOutput. Other segments leave the
	// handler alone.
	bool skip=!ReferenceEquals(currentSegment, interchangeHeader) && !ReferenceEquals(currentSegment, groupHeader) && !ReferenceEquals(currentSegment, transactionHeader);
	if (!skip) {
		jM().ResetOutput(currentSegment);
	    }
   }

/// <summary>
/// Starts a new data segment. 
/// </summary>
   private void BeginSegment(EdiSegment segment){
       
	currentSegment=segment;
	subComponentIndex = -1;
	componentIndex = -1;
	elementIndex=0;
	elementStarted=false;
	// Each segment gets the next running index. ResetCounters sets this back to 0 for each new
	// output.
	currentSegment.e(segmentIndex++);
   }

/// <summary>
/// Use this method to insert a string directly into the file. 
/// </summary>
    private void WriteRaw(string text){
       
	byte[] bytes=StringUtil.ur(text, GetEncoding());
	WriteBytes(bytes, 0, bytes.Length);
   }

/// <summary>
/// Allows the Edifact Writer to write the string of data passed to the method directly to the file. 
/// </summary>
   private void WriteBytes(byte[] data, int offset, int length){
       
	try{
            // Null or empty data writes nothing, and not even a suffix.
            bool skip = data == null || !(length>0);
	    if (!skip) {
		    skip=output == null;
		    if (!skip) {
			    output.mk(data, offset, length);
			}
		    OnBytesWritten(data);
		    // Raw text, such as the UNA or loop tags, is followed by the same suffix as a segment.
		    WriteSuffix();
		}
	}
	catch(IOException ex){
	    throw EdiHelper.XV(ex);
	}
   }

    private void WriteSuffix(){
       
	byte[] bytes;	
	bool skip=!(segmentSuffix==1);
	if (!skip) {
		bytes=StringUtil.ur("\r", GetEncoding());
	    }
	else{
	    skip=!(segmentSuffix==2);
	    if (!skip) {
		    bytes=StringUtil.ur("\n", GetEncoding());
		}
	    else{
		skip = segmentSuffix==0;
		if (!skip) {
			bytes=StringUtil.ur("\r\n", GetEncoding());
		    }
		else{
		    return;		    
		}
	    }
	}
	skip=output == null;
	if (!skip) {
		output.Ug(bytes);
	    }
	OnBytesWritten(bytes);    
	
    }


    //Error Handling
    public override void OnError(int code, string message){
	
	bool skip=listener == null;
	if (!skip) {
		listener.R(code, message);
	}
    }
    /// <summary>
    /// Only some of the arguments are passed on. The unused, extra and extraIndex arguments are
    /// dropped.
    /// </summary>
    public override void RaiseEvent(int code, string message, int index, string segmentTag, string unused, string elementName, string elementValue, int count, int extra, int extraIndex){
       
	OnElement(code, message, index, segmentTag, elementName, elementValue, count);
    }
    public virtual void OnElement(int code, string message, int index, string segmentTag, string elementName, string elementValue, int count){
	bool skip= listener == null;
	if (!skip) {
		listener . S(code, message, index, segmentTag, elementName, elementValue, count);
	    }
    }
    public virtual void OnBytesWritten(byte[] data){
	bool skip=listener == null;
	if (!skip) {
		listener.kaF(data);
	    }
    }    
}
}

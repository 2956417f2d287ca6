/*
 * Parses a binary log stream into event objects, one per ReadEvent call. Open loads the start of
 * the file into one large byte buffer. Every Read helper then takes its bytes at bufferPos and
 * advances filePosition by the same amount, so filePosition always holds the absolute file offset.
 * ReadEvent is a small state machine: it checks the four-byte header, reads the first event header
 * to fix binlogVersion, then alternates between reading a common header and dispatching on
 * eventType. Table-map events are cached by id in tableMaps and row events look their column
 * layout up there, so a table map must be read before the rows that use it.
 */
using System;
using System.IO;

namespace QueryEngine  {
internal class BinlogReader  {
	  /// <summary>
	  /// Requires file.M() and file.Q() both to be true. The first read fills as much of the buffer
	  /// as the source gives. A short read marks the source exhausted and zero bytes throws.
	  /// startOffset is acted on only after the format description event is parsed.
	  /// </summary>
	  public void Open(string path, int startOffset){
		ConnectionStringBuilder file= new ConnectionStringBuilder(path);
		bool ok=file.M()&&file.Q();
		if (!ok){
			throw new Exception("File not found, path: "+path);
		}
		source=new ByteSource(file);
		int read;
		// bufferEnd is the index of the last valid byte, inclusive, so reading 100 bytes sets it
		// to 99; every available count below is bufferEnd - bufferPos + 1.
		read=source.R(buffer,0,buffer.Length);
		ok=read>=buffer.Length;
		if (!ok){
			sourceExhausted=true;
		}
		ok=read>0;
		if (ok){
			bufferEnd=read-1;
		}
		else{
			throw new Exception("This file is empty, path: "+path);
		}
		// From here filePosition grows only through the Read, Skip and Advance helpers.
		filePosition=0;
		this.startPosition=startOffset;
	}
	/// <summary>
	/// Called after each event. It compacts only when fewer than 8192 bytes of the array lie past
	/// bufferPos. While the source is not exhausted, every read has filled the array, so bufferEnd
	/// is buffer.Length - 1 and the array tail equals the unread bytes; that is why the tail length
	/// can come from the array size.
	/// </summary>
	private void RefillBuffer(){
		bool check=sourceExhausted;
		if (check){
			return;
		}
		int remaining=buffer.Length-bufferPos;
		check=remaining>=8192;
		if (check){
			return;
		}
		ByteCopy.x(buffer, bufferPos, buffer, 0, remaining);
		bufferEnd=remaining-1;
		bufferPos=0;
		int free=buffer.Length-remaining;
		// A read shorter than the free space means the source has no more data, so no later refill
		// is tried.
		int read=source.R(buffer,remaining,free);
		check=read<free;
		if (check){
			sourceExhausted=true;
		}
		check=read>0;
		if (check){
			bufferEnd+=read;
		}
	}
	/// <summary>
	/// When true, row events come back with only their table id read. The caller must then call
	/// ReadRowValues or SkipRemainingEvent before the next ReadEvent, because the next header is
	/// read from wherever the position stands.
	/// </summary>
	public void SetParseRows(bool value){
		deferRows=value;
	}
	/// <summary>
	/// Offset of the first byte after the current event.
	/// </summary>
	public int GetNextPosition(){
		int result=nextPosition;
		return result;
	}
	/// <summary>
	/// Returns the map cached under tableId by an earlier table-map event.
	/// </summary>
	public TableMapEvent GetTableMap(long tableId){
		TableMapEvent table=tableMaps.Get(tableId);
		return table;
	}
	/// <summary>
	/// Does nothing when Open never set a source; otherwise forwards to source.PN().
	/// </summary>
	public void Close(){
		bool closed=(source==null);
		if (!closed){
			source.PN();
		}
	}
	/// <summary>
	/// Moves the unread bytes to index 0 and fills the rest from the source. Example: with
	/// bufferPos 8388000 and bufferEnd 8388607, 608 bytes move to the front and up to 8388000 more
	/// are read after them.
	/// </summary>
	private void FillBuffer(){
		int remaining=bufferEnd-bufferPos+1;
		ByteCopy.x(buffer, bufferPos, buffer, 0, remaining);
		bufferEnd=remaining-1;
		bufferPos=0;
		int free=buffer.Length-remaining;
		int read=source.R(buffer,remaining,free);
		if (read<free){
			sourceExhausted=true;
		}
		if (read>0){
			bufferEnd+=read;
		}
	}
	/// <summary>
	/// Throws CdcException when fewer than count bytes are buffered and compaction cannot help,
	/// either because the source is exhausted or because bufferPos is already 0. A request larger
	/// than the whole buffer therefore always throws.
	/// </summary>
	private void EnsureAvailable(int count){
		int available=bufferEnd-bufferPos+1;
		bool enough=available>=count;
		if (!enough&&!sourceExhausted&&bufferPos>0){
			FillBuffer();
			available=bufferEnd-bufferPos+1;
			enough=available>=count;
		}
		if (!enough){
			throw new CdcException((string)null,"Insufficient incoming buffer to read.");
		}
	}
	private void SkipByte(){
		Skip(1);
	}
	/// <summary>
	/// Each fixed-width reader ensures its bytes first, then advances in finally, after the return
	/// value has been computed.
	/// </summary>
	private int ReadInt32(){
		EnsureAvailable(4);
		try{
			return LittleEndianReader.H(buffer,bufferPos);
		}
		finally{
			bufferPos+=4;
			filePosition+=4;
		}
	}
	private int ReadUInt8(){
		EnsureAvailable(1);
		try{
			return LittleEndianReader.d(buffer,bufferPos);
		}
		finally{
			bufferPos++;
			filePosition++;
		}
	}
	private int ReadUInt16(){
		EnsureAvailable(2);
		try{
			return LittleEndianReader.W(buffer,bufferPos);
		}
		finally{
			bufferPos+=2;
			filePosition+=2;
		}
	}
	private int ReadUInt24(){
		EnsureAvailable(3);
		try{
			// Little-endian 3-byte value: bytes 0x01 0x02 0x03 give 0x030201.
			return (buffer[bufferPos+2]<<16)|(buffer[bufferPos+1]<<8)|buffer[bufferPos];
		}
		finally{
			bufferPos+=3;
			filePosition+=3;
		}
	}
	/// <summary>
	/// Assembles count bytes lowest first through ReadUInt8, so the position advances byte by byte;
	/// bytes 0x10 0x27 with count 2 give 0x2710, which is 10000.
	/// </summary>
	private long ReadLittleEndian(int count){
		EnsureAvailable(count);
		long value=0;
		int index;
		for (index=0; index<count; index++){
			value|=(long)(ReadUInt8()) << (index<<3);
		}
		long result;
		result=value;
		return result;
	}
	private long ReadInt64(){
		EnsureAvailable(8);
		try{
			return LittleEndianReader.S(buffer,bufferPos);
		}
		finally{
			// Unchecked advance, since EnsureAvailable already covered these 8 bytes.
			Advance(8,false);
		}
	}
	/// <summary>
	/// Size of one packed decimal part: 4 bytes per full group of 9 digits plus 1 to 4 bytes for
	/// the leftover. Example: 20 digits are 2 groups (8 bytes) and 2 leftover digits (1 byte), so
	/// 9.
	/// </summary>
	private int GetDecimalByteCount(int digits){
		int fullGroups=digits/9;
		int fullBytes=fullGroups*4;
		int leftover=digits%9;
		int leftoverBytes=0;
		switch (leftover){
			case 1:
			case 2:
				leftoverBytes=1;
				break;
			case 3:
			case 4:
				leftoverBytes=2;
				break;
			case 5:
			case 6:
				leftoverBytes=3;
				break;
			case 7:
			case 8:
				leftoverBytes=4; break;
		}
		int result;
		result=fullBytes+leftoverBytes;
		return result;
	}
	/// <summary>
	/// Writes nothing and returns false when value is 0 and pad is false. With pad set, zeros are
	/// added on the left up to width, so 42 with width 9 becomes 000000042. Callers feed the result
	/// back in as pad, so leading zero groups are dropped but zeros after the first digit are kept.
	/// </summary>
	private bool AppendDigits(SqlBuilder builder, int width, int value, bool pad){
		bool check=value!=0||pad;
		if (!check){
			return false;
		}
		string digits=StringUtil.mQ(value);
		check=!pad;
		if (!check){
			int length=digits.Length;
			check=width>length;
			if (check){
				int index;
				for (index=0; index<width-length; index++){
					builder.Py("0");
				}
			}
		}
		builder.Py(digits);
		return true;
	}
	/// <summary>
	/// Returns the number of characters appended, and 0 for a null or empty array. The integer part
	/// stores its leftover group first and its 9-digit groups after it; the fraction part stores
	/// the full groups first and the leftover last, which is why the two branches read around the
	/// leftover in opposite order.
	/// </summary>
	private int AppendDecimalDigits(SqlBuilder builder, byte[] bytes, int digits, bool integerPart){
		int startLength=builder.C();
		bool check=bytes!=null&&bytes.Length!=0;
		if (!check){
			return 0;
		}
		int fullGroups=digits/9;
		int leftover=digits%9;
		int leftoverBytes=0;
		int offset=0;
		check=integerPart;
		if (!check){
			int group;
			for (group=0; group<fullGroups; group++){
				int value=LittleEndianReader.k(bytes,group*4);
				AppendDigits(builder,9,value,true);
				offset+=4;
			}
		}
		check=leftover>0;
		if (check){
			int value=0;
			switch (leftover){
				case 1:
				case 2:
					leftoverBytes=1; value=LittleEndianReader.d(bytes,offset);
					break;
				case 3:
				case 4:
					leftoverBytes=2; value=LittleEndianReader.B(bytes,offset);
					break;
				case 5:
				case 6:
					leftoverBytes=3; value=LittleEndianReader.g(bytes,offset);
					break;
				case 7:
				case 8:
					leftoverBytes=4; value=LittleEndianReader.k(bytes,offset);
					break; }
			// Fraction leftovers are zero-padded to their digit count; the integer leftover is
			// not, so a zero there writes nothing.
			AppendDigits(builder,leftover,value,!integerPart);
		}
		check=!integerPart;
		if (!check){
			// If the leftover wrote nothing, started stays false and zero groups are skipped until
			// the first non-zero one.
			bool started=(builder.C()>startLength);
			int group;
			for (group=0; group<fullGroups; group++){
				int value=LittleEndianReader.k(bytes,leftoverBytes+group*4);
				started=AppendDigits(builder,9,value,started);
			}
		}
		int result;
		result=builder.C()-startLength;
		return result;
	}
	/// <summary>
	/// The sign is the top bit of the first stored byte, and set means non-negative. For negative
	/// values every byte of both parts is inverted before decoding. Example: precision 5 and scale
	/// 2 give 3 integer digits in 2 bytes and 2 fraction digits in 1 byte, so 3 bytes are consumed.
	/// </summary>
	private decimal ReadDecimal(int precision, int scale){
		int integerBytes=GetDecimalByteCount(precision-scale);
		int fractionBytes=GetDecimalByteCount(scale);
		EnsureAvailable(integerBytes+fractionBytes);
		try{
			bool negative=false;
			byte[] integerData=new byte[integerBytes];
			ByteCopy.x(buffer,bufferPos,integerData,0,integerBytes);
			byte[] fractionData=new byte[fractionBytes];
			ByteCopy.x(buffer,(bufferPos+integerBytes),fractionData,0,fractionBytes);
			// With no integer bytes the sign bit sits on the first fraction byte.
			byte[] signData=(integerBytes>0 ? integerData : fractionData);
			bool check=((signData[0]&128)!=0);
			if (!check){
				negative=true;
				int index;
				for (index=0; index<integerData.Length; index++){
					integerData[index]=(byte)(~integerData[index]);
				}
				for (index=0; index<fractionData.Length; index++){
					fractionData[index]=(byte)(~fractionData[index]);
				}
			}
			// Cleared after any inversion so the sign bit is not decoded as a digit.
			signData[0]=(byte)(signData[0]&127);
			SqlBuilder text= new SqlBuilder((negative ? "-" : ""));
			int integerDigits=AppendDecimalDigits(text,integerData,(precision-scale),true);
			// An integer part that wrote no digits becomes a single 0, keeping the text parseable.
			check=(integerDigits==0);
			if (check){
				text.Py("0");
			}
			else{
				// More than 28 digits may exceed System.Decimal. 29 digits are compared as text
				// with the largest Decimal value, which works because both strings have the same
				// length; longer values throw.
				check=integerDigits>28;
				if (check){
					bool outOfRange=false;
					check=(integerDigits==29);
					if (check){
						string digits=negative ? text.ToString().Substring(1) : text.ToString();
						check=digits.CompareTo("79228162514264337593543950335")>0;
						if (check){
							outOfRange=true;}
					}
					else{
						outOfRange=true;
					}
					if (outOfRange){
						throw new Exception("The Decimal value is out of range, value: "+text.ToString());
					}
				}
			}
			check=scale>0;
			if (check){
				text.Py(".");
				AppendDecimalDigits(text,fractionData,scale,false);
			}
			decimal result;
			result=System.Convert.ToDecimal(text.ToString(), System.Globalization.CultureInfo.InvariantCulture);
			return result;
		}
		finally{
			// Runs whether decoding succeeds or throws, so the decimal's bytes are always
			// consumed.
			Advance((integerBytes+fractionBytes),false);
		}
	}
	/// <summary>
	/// The bytes go to StringUtil.EG together with "utf-8", then are skipped.
	/// </summary>
	private string ReadString(int length){
		EnsureAvailable(length);
		try{
			return StringUtil.EG(buffer, bufferPos, length,"utf-8");
		}
		finally{
			bufferPos+=length;
			filePosition+=length;
		}
	}
	private long ReadLengthEncoded(){
		long result=ReadLengthEncodedInteger(false);
		return result;
	}
	/// <summary>
	/// Counts outside 0..int.MaxValue throw CdcException, since they become array sizes.
	/// </summary>
	private int ReadCount(){
		long count=ReadLengthEncoded();
		bool valid=count>=0&&count<=int.MaxValue;
		if (!valid){
			throw new CdcException((string)null,"Invalid length-encoded count.");
		}
		return (int)count;
	}
	/// <summary>
	/// A first byte below 251 is the value itself; 252 is followed by a 2-byte value, 253 by 3
	/// bytes and 254 by 8 bytes. 251 and 255 throw.
	/// </summary>
	private long ReadLengthEncodedInteger(bool flag){
		int first=ReadUInt8();
		long value;
		bool small=(first<251);
		if (!small){
			bool check=(first==252);
			if (!check){
				check=(first==253);
				if (!check){
					check=(first==254);
					if (!check){
						throw new Exception("Invalid length-encoded integer");}
					else{
						value=ReadInt64();
					}
				}
				else{
					value=ReadUInt24();
				}
			}
			else{
				value=ReadUInt16();
			}
		}
		else{
			value=first;
		}
		return value;
	}
	/// <summary>
	/// One length byte, then that many bytes as a string.
	/// </summary>
	private string ReadShortString(){
		int length=ReadUInt8();
		string result=ReadString(length);
		return result;
	}
	/// <summary>
	/// A zero count returns an empty array without touching the buffer.
	/// </summary>
	private byte[] ReadBytes(int count){
		bool empty=(count==0);
		if (empty){
			return new byte[0];
		}
		EnsureAvailable(count);
		try{
			byte[] result;
			result=new byte[count];
			ByteCopy.x(buffer, bufferPos, result, 0, count);
			return result;
		}
		finally{
			bufferPos+=count;
			filePosition+=count;
		}
	}
	private void Skip(int count){
		Advance(count,true);
	}
	/// <summary>
	/// Callers pass false only after ensuring the bytes themselves.
	/// </summary>
	private void Advance(int count, bool check){
		bool unchecked_=!check;
		if (!unchecked_){
			EnsureAvailable(count);
		}
		bufferPos+=count;
		filePosition+=count;
	}
	/// <summary>
	/// States: 0 start, 1 file header, 2 first event header, 3 later headers, 4 event body, -1
	/// finished. Header states record their fields and recurse into state 4, so one call consumes
	/// exactly one event. After the last event every call returns null.
	/// </summary>
	public BinlogEvent ReadEvent(){
		switch (this.state){
		case 0:
			this.state=1;
			return ReadEvent();
		case 1:
		{
			// Any mismatch with magic throws.
			byte[] header= ReadBytes(4);
			for (int index=0; index < magic.Length; index++){
				if (header[index]!=magic[index]){
					throw new Exception("This is not a Binlog file.");
				}
			}
			this.state=2;
			return ReadEvent();
		}
		case 2:
		{
			// Common header: timestamp 4 bytes, type 1, server id 4, size 4. Only a type 1 or type
			// 15 event may come first; for type 1, size 69 means version 1 and 75 means version 3.
			eventTimestamp=ReadInt32();
			eventType=ReadUInt8();
			serverId=ReadInt32();
			eventSize=ReadInt32();
			if ((eventType==1)){
				if ((eventSize==69)){binlogVersion=1;}
				else if ((eventSize==75)){binlogVersion=3;}
				else{ throw new Exception("Invalid event size "+eventSize); }
			}
			else if ((eventType==15)){
				binlogVersion=4;
			}
			else{
				throw new Exception("Unexpected first event "+eventType);
			}
			// Versions above 1 add next position and flags, making the header 19 bytes instead of
			// 13.
			bool hasExtendedHeader=(binlogVersion>1);
			if (hasExtendedHeader){
				nextPosition=ReadInt32();eventFlags=ReadUInt16();
			}
			this.state=4;
			return ReadEvent();
		}
		case 3:
		{
			// The stored next-position field is read and discarded; nextPosition is recomputed as
			// start plus size, so an event at 4000 with size 120 ends at 4120.
			int eventStart=filePosition;
			eventTimestamp=ReadInt32();
			eventType=ReadUInt8();
			serverId=ReadInt32();
			eventSize=ReadInt32();
			bool hasExtendedHeader=(binlogVersion>1);
			if (hasExtendedHeader){
				ReadInt32();
				nextPosition=(eventStart+eventSize);
				eventFlags=ReadUInt16();
			}
			this.state=4;
			return ReadEvent();
		}
		// Types 1, 2, 4, 15, 19, 20 to 25 and 30 to 32 have parsed bodies; other types up to 35
		// are skipped to nextPosition, and anything else throws.
		case 4:
			BinlogEvent evt=null;
			if ((eventType==1)){
				evt=this.ReadStartEvent();}
			else if ((eventType==2)){
				evt=this.ReadQueryEvent();
			}
			else if ((eventType==3)){
				evt=SkipEvent();
			}
			else if ((eventType==4)){
				evt=ReadRotateEvent();
			}
			else if ((eventType==5)){
				evt=SkipEvent();
			}
			else if ((eventType==6)){
				evt=SkipEvent();
			}
			else if ((eventType==7)){
				evt=SkipEvent();
			}
			else if ((eventType==8)){
				evt=SkipEvent();
			}
			else if ((eventType==9)){
				evt=SkipEvent();
			}
			else if ((eventType==10)){
				evt=SkipEvent();
			}
			else if ((eventType==11)){
				evt=SkipEvent();
			}
			else if ((eventType==12)){
				evt=SkipEvent();
			}
			else if ((eventType==13)){
				evt=SkipEvent();
			}
			else if ((eventType==14)){
				evt=SkipEvent();
			}
			else if ((eventType==15)){
				evt=this.ReadFormatDescriptionEvent();
				formatDescription=(FormatDescriptionEvent)evt;
				// Once the format is known, a start offset past the 4-byte header is reached by
				// skipping in chunks no larger than the buffer, so each Skip stays within what
				// EnsureAvailable can provide.
				bool skipAhead=(startPosition>4);
				if (skipAhead){
					while (filePosition<startPosition){
						Skip(Math.Min(startPosition-filePosition,buffer.Length));
					}
				}
			}
			else if ((eventType==16)){
				evt=SkipEvent();
			}
			else if ((eventType==17)){
				evt=SkipEvent();
			}
			else if ((eventType==18)){
				evt=SkipEvent();
			}
			else if ((eventType==19)){
				evt=ReadTableMapEvent();
			}
			else if ((eventType==20)){
				evt=ReadRowsEvent();
			}
			else if ((eventType==21)){
				evt=ReadRowsEvent();
			}
			else if ((eventType==22)){
				evt=ReadRowsEvent();
			}
			else if ((eventType==23)){
				evt=ReadRowsEvent();
			}
			else if ((eventType==24)){
				evt=ReadRowsEvent();
			}
			else if ((eventType==25)){
				evt=ReadRowsEvent();
			}
			else if ((eventType==26)){
				evt=SkipEvent();
			}
			else if ((eventType==27)){
				evt=SkipEvent();
			}
			else if ((eventType==28)){
				evt=SkipEvent();
			}
			else if ((eventType==29)){
				evt=SkipEvent();
			}
			else if ((eventType==30)){
				evt=ReadRowsEvent();
			}
			else if ((eventType==31)){
				evt=ReadRowsEvent();
			}
			else if ((eventType==32)){
				evt=ReadRowsEvent();
			}
			else if ((eventType==33)){
				evt=SkipEvent();
			}
			else if ((eventType==34)){
				evt=SkipEvent();
			}
			else if ((eventType==35)){
				evt=SkipEvent();
			}
			else{
				throw new Exception("Unknown event type "+eventType);
			}
			evt.ServerId=serverId;
			evt.Timestamp=eventTimestamp;
			// Refills first, so bufferPos > bufferEnd means the source has nothing left. A rotate
			// event also ends reading.
			RefillBuffer();
			if ((eventType==4 || (bufferPos>bufferEnd))){
				this.state=-1;}
			else{
				this.state=3;
			}
			return evt;
		case -1:
			return null;
		default:
			return null;
		}
	}
	/// <summary>
	/// Position is present only for versions above 1. The name length is eventSize minus 19, 8 and
	/// the 4 trailing flag bytes there, or minus 16 and 4 otherwise; size 60 on version 4 gives a
	/// 29-byte name.
	/// </summary>
	private BinlogEvent ReadRotateEvent(){
		RotateEvent rotate = new RotateEvent();
		bool hasExtendedHeader=(binlogVersion>1);
		if (hasExtendedHeader){
			rotate.Position=ReadInt64();
		}
		rotate.NextFileName=ReadString(eventSize-(binlogVersion>1 ? 19 : 16)-(binlogVersion>1 ? 8 : 0)-4);
		rotate.Flags=ReadInt32();
		BinlogEvent result;
		result=rotate;
		return result;
	}
	/// <summary>
	/// Relies on nextPosition, which only the extended header provides, so version 1 throws.
	/// </summary>
	private BinlogEvent SkipEvent(){
		bool unsupported=(binlogVersion <= 1);
		if (unsupported){
			throw new Exception("This binlog version does not support skipping event "+eventType);
		}
		BinlogEvent skipped = new BinlogEvent(eventType);
		Skip(nextPosition-filePosition);
		BinlogEvent result;
		result=skipped;
		return result;
	}
	/// <summary>
	/// Overwrites binlogVersion with the event's own value, which changes how later headers are
	/// read.
	/// </summary>
	private BinlogEvent ReadStartEvent(){
		StartEvent start = new StartEvent();
		start.BinlogVersion=ReadUInt16();
		start.ServerVersion=ReadString(50);
		start.CreateTime=ReadInt32();
		binlogVersion=start.BinlogVersion;
		BinlogEvent result;
		result=start;
		return result;
	}
	/// <summary>
	/// hasFractionalTimes comes from comparing the dotted version parts in order: a major above 5
	/// means true and below 5 false; an equal major defers to the minor against 6, then to the
	/// third part against 4. So 5.6.4 and 8.0 give true, while 5.6.3 and 5.5.1 give false. Text
	/// without a dot leaves the flag unchanged.
	/// </summary>
	private BinlogEvent ReadFormatDescriptionEvent(){
		FormatDescriptionEvent description= new FormatDescriptionEvent();
		description.Version=ReadUInt16();
		description.ServerVersionText=ReadString(50);
		bool hasDots=(description.ServerVersionText.IndexOf('.')>0);
		if (hasDots){
			string[] parts=description.ServerVersionText.Split('.');
			for (int index=0; index<parts.Length; index++){
				int number=StringUtil.Aq(parts[index],0);
				bool check=(index==0);
				if (check){
					check=(number>5);
					if (check){
						hasFractionalTimes=true;
						break;
					}
					check=(number<5);
					if (check){
						hasFractionalTimes=false;
						break;
					}
				}
				else if ((index==1)){
					check=(number>6);
					if (check){
						hasFractionalTimes=true;
						break;
					}
					check=(number<6);
					if (check){
						hasFractionalTimes=false;
						break;
					}
				}
				else if ((index==2)){
					check=(number<4);
					if (check){
						hasFractionalTimes=false;
						break;
					}
					hasFractionalTimes=true;
				}
			}
		}
		description.HeaderLength=ReadInt32();
		description.ChecksumType=ReadUInt8();
		// The remaining bytes, with ChecksumType's value also subtracted, become the post-header
		// lengths: eventSize 100 with ChecksumType 1 leaves 42.
		description.PostHeaderLengths=ReadBytes(eventSize-description.ChecksumType-2-50-4-1);
		BinlogEvent result;
		result=description;
		return result;
	}
	/// <summary>
	/// The statement runs from after the schema name and its following byte to 4 bytes before
	/// nextPosition; the status block exists only from version 4 and is skipped unread.
	/// </summary>
	private BinlogEvent ReadQueryEvent(){
		QueryEvent query = new QueryEvent();
		query.ThreadId=ReadInt32();
		query.ExecutionTime=ReadInt32();
		int schemaLength=ReadUInt8();
		query.ErrorCode=ReadUInt16();
		int statusLength=0;
		bool hasStatus=(binlogVersion >= 4);
		if (hasStatus){
			statusLength=ReadUInt16();
		}
		Skip(statusLength);
		query.Schema=ReadString(schemaLength);
		SkipByte();
		query.Statement=ReadString(GetRemaining()-4);
		this.SkipToNextEvent();
		BinlogEvent result;
		result=query;
		return result;
	}
	/// <summary>
	/// A post-header length of 6 means a 4-byte id; any other value, including -1 before a format
	/// description, means 6 bytes.
	/// </summary>
	private long ReadTableId(){
		int postHeaderLength=GetPostHeaderLength(eventType);
		long tableId;
		bool shortId=(postHeaderLength==6);
		if (!shortId){
			tableId=this.ReadLittleEndian(6);
		}
		else{
			tableId=this.ReadLittleEndian(4);
		}
		return tableId;
	}
	private BinlogEvent ReadTableMapEvent(){
		TableMapEvent table = new TableMapEvent();
		table.TableId=ReadTableId();
		table.ColumnCount=ReadUInt16();
		table.SchemaName=ReadShortString();
		SkipByte();
		table.TableName=ReadShortString();
		SkipByte();
		// Column types and metadata are stored one byte per int; ReadValue later walks ColumnMetas
		// using offsets from GetMetaLength.
		int columnCount=ReadCount();
		EnsureAvailable(columnCount);
		table.ColumnTypes=new int[columnCount];
		int index;
		for (index=0; index<table.ColumnTypes.Length; index++){
			table.ColumnTypes[index]=ReadUInt8();
		}
		int metaCount=ReadCount();
		EnsureAvailable(metaCount);
		table.ColumnMetas=new int[metaCount];
		for (index=0; index<metaCount; index++){
			table.ColumnMetas[index]=ReadUInt8();
		}
		int bitmapLength;
		// One bit per column, rounded up: 9 columns need 2 bytes.
		bitmapLength=((columnCount+7)/8);
		table.NullBitmap=ReadBytes(bitmapLength);
		this.SkipToNextEvent();
		tableMaps.Put(table.TableId,table);
		BinlogEvent result;
		result=table;
		return result;
	}
	private BinlogEvent ReadRowsEvent(){
		// Kept in currentRows so a deferred ReadRowValues call can finish this event.
		currentRows = new RowsEvent(eventType);
		currentRows.TableIdValue=ReadTableId();
		bool defer=deferRows;
		if (!defer){
			ReadRowValues();
		}
		BinlogEvent result;
		result=currentRows;
		return result;
	}
	/// <summary>
	/// Reads at least one row, and continues while more than 4 bytes remain before nextPosition.
	/// Each row's first image goes to InsertRows; for types 24 and 31 an after image follows and
	/// goes to UpdateRows, so the two lists stay index-aligned.
	/// </summary>
	public void ReadRowValues(){
		RowsEvent rows= currentRows;
		rows.InsertRows = new ItemList<object[]>();
		rows.UpdateRows = new ItemList<object[]>();
		rows.RowColumnCount=ReadUInt16();
		bool check=(eventType == 31 || eventType == 30 || eventType == 32);
		if (check){
			// The extra block's length includes its own 2-byte length field.
			int extraLength=ReadUInt16();
			rows.ColumnBitmap=ReadBytes(extraLength-2);
		}
		int columnCount=ReadCount();
		TableMapEvent table=tableMaps.Get(rows.TableIdValue);
		// Without a cached table map only a count of 0 passes; more columns than the map lists
		// throws.
		bool fits=columnCount<=(table==null ? 0 : table.ColumnTypes.Length);
		if (!fits){
			throw new CdcException((string)null,"Column count exceeds the table definition.");
		}
		byte[] presentColumns=ReadBytes((columnCount+7)/8);
		byte[] presentUpdateColumns=null;
		check=(eventType == 24 || eventType == 31);
		if (check){
			presentUpdateColumns=ReadBytes((columnCount+7)/8);
		}
		do{
			byte[] nullBitmap=ReadBytes((columnCount+7)/8);
			object[] values=new object[columnCount];
			int metaOffset=0;
			int column;
			for (column=0; column<columnCount; column++){
				// metaOffset advances for null columns too, so each column's metadata stays at a
				// fixed place in ColumnMetas.
				int metaLength=GetMetaLength(table.ColumnTypes[column]);
				check=IsBitSet(nullBitmap,column);
				if (check){
					metaOffset+=metaLength;continue;
				}
				values[column]=ReadValue( table.ColumnTypes[column], table.ColumnMetas, metaOffset);
				metaOffset+=metaLength;
			}
			rows.InsertRows.Add(values);
			check=(eventType == 24 || eventType == 31);
			if (check){
				byte[] afterNullBitmap=ReadBytes((columnCount+7)/8);
				object[] afterValues= new object[columnCount];
				metaOffset=0;
				for (column=0; column<columnCount; column++){
					int metaLength=GetMetaLength(table.ColumnTypes[column]);
					check=IsBitSet(afterNullBitmap,column);
					if (check){
						metaOffset+=metaLength;continue;
					}
					afterValues[column]=ReadValue( table.ColumnTypes[column], table.ColumnMetas, metaOffset);
					metaOffset+=metaLength;
				}
				rows.UpdateRows.Add(afterValues);
			}
		} while (GetRemaining()>4);
		this.SkipToNextEvent();
	}
	public void SkipRemainingEvent(){
		this.SkipToNextEvent();
	}
	private double ReadDouble(){
		EnsureAvailable(8);
		try{
			return LittleEndianReader.e(buffer,bufferPos);
		}
		finally{
			Skip(8);
		}
	}
	private float ReadFloat(){
		EnsureAvailable(4);
		try{
			return LittleEndianReader.x(buffer,bufferPos);
		}
		finally{
			Skip(4);
		}
	}
	/// <summary>
	/// Number of metadata bytes each column type takes in a table map; unlisted types take none.
	/// </summary>
	private int GetMetaLength(int type){
		switch (type){
		case 0: return 2;
		case 4:
		case 5: return 1;
		case 15:
		case 253:
		case 254: return 2;
		case 252: return 1;
		case 245: return 1;
		case 16: return 2;
		case 246:
		case 247:
		case 248: return 2;
		case 17:
		case 18:
		case 19: return 1;
		case 255: return 1;
		case 13: return 0;
		default: return 0;
		}
	}
	/// <summary>
	/// Type 254 metadata can carry another type: when the first meta byte lacks both 0x30 bits, the
	/// type becomes meta | 0x30 and the missing bits extend the maximum length. Example: meta bytes
	/// 0xCE and 0x2C give type 0xFE and maximum 0x2C | (0x30 &lt;&lt; 4) = 812, so the length
	/// prefix is 2 bytes.
	/// </summary>
	private object ReadValue(int type, int []metas, int offset){
		int maxLength=0;
		bool check=(type==254);
		if (check){
			check=(metas[offset]&0x30)==0x30;
			if (!check){
				type=metas[offset]|0x30;
				maxLength=metas[(offset+1)] | (((metas[offset]&0x30)^0x30) << 4);
			}
		}
		switch (type){
		case 254:
		case 253:
		{
			// A first meta byte of 247 or 248 means an integer whose width in bytes is the second
			// meta byte.
			check=(metas[offset]==247 || metas[offset]==248);
			if (check){
				return this.ReadLittleEndian(metas[(offset+1)]);
			}
			long length;
			// Length prefix is one byte for a maximum below 256, else two.
			check=(maxLength<256);
			if (!check){
				length=ReadUInt16();
			}
			else{
				length=ReadUInt8();
			}
			return ReadString((int)length);
		}
		case 255:
		{
			long length=this.ReadLittleEndian(metas[offset]);
			return ReadString((int)length);
		}
		case 247:
		case 248:
		{
			return this.ReadLittleEndian(metas[(offset+1)]);
		}
		case 15:
		{
			byte[] metaBytes= new byte[2];
			metaBytes[0]=(byte)(metas[offset]);
			metaBytes[1]=(byte)(metas[(offset+1)]);
			// The two meta bytes give the declared maximum, which picks the prefix width the same
			// way.
			long declaredLength= LittleEndianReader.W(metaBytes,0);
			long length=0;
			check=(declaredLength < 256);
			if (!check){
				length=ReadUInt16();
			}
			else{
				length=ReadUInt8();
			}
			return ReadString((int)length);
		}
		case 252:
		{
			// The meta byte gives the width of the length prefix.
			long length= this.ReadLittleEndian(metas[offset]);
			return ReadBytes((int)length);
		}
		case 245:
		{
			long length= this.ReadLittleEndian(metas[offset]);
			return ReadString((int)length);
		}
		case 16:
		{
			// One extra byte when the first meta byte is non-zero; one byte or fewer comes back as
			// an int, more as a byte array.
			int byteCount=( metas[offset]>0 ? 1 : 0)+metas[(offset+1)];
			check=(byteCount > 1);
			if (!check){
				return ReadUInt8();
			}
			else{
				return ReadBytes(byteCount);
			}
		}
		case 0:
		case 246: return ReadDecimal(metas[offset],metas[(offset+1)]);
		case 1: return ReadUInt8();
		case 2: return ReadUInt16();
		case 9: return ReadUInt24();
		case 3: return ReadInt32();
		case 8: return ReadInt64();
		case 5: return this.ReadDouble();
		case 4: return this.ReadFloat();
		// Stored as an offset from 1900.
		case 13: return ReadUInt8()+1900;
		case 10:
		{
			byte[] date=ReadBytes(3);
			int year=((date[2]&0xFF)<<7)+((date[1]&0xFE)>>1);
			int month=((date[1]&0x1)<<3)+((date[0]&0xE0)>>5);
			int day=(date[0]&0x1F);
			return new DateTimeParts(year,month,day,0,0,0,0);
		}
		case 7:
		case 12:
		{
			int year=0;
			int month=0;
			int day=0;
			int hour=0;
			int minute=0;
			int second=0;
			int fraction=0;
			check=(type==7);
			if (check){
				return new TimestampParts(ReadInt32(),0);
			}
			// Digits packed as YYYYMMDDhhmmss: 12345678901234 splits into 1234, 56, 78 and 90, 12,
			// 34 by the divisions below. Zero returns DateTimeParts.Zero.
			long packedValue=ReadInt64();
			check=(packedValue==0);
			if (check){
				return DateTimeParts.Zero;
			}
			long datePart=packedValue/1000000;
			long timePart=packedValue%1000000;
			year=(int)(datePart/10000);
			month=(int)((datePart%10000)/100);
			day=(int)(datePart%100);
			hour=(int)(timePart/10000);
			minute=(int)((timePart%10000)/100);
			second=(int)(timePart%100);
			return new DateTimeParts(year,month,day,hour,minute,second,fraction);
		}
		case 18:
		{
			// Five big-endian bytes: top bit masked off, then year*13+month in 17 bits, day 5,
			// hour 5, minute 6 and second 6, followed by fraction bytes sized by the column's
			// precision.
			check=this.hasFractionalTimes;
			if (check){
				byte[] packed=ReadBytes(5);
				int yearMonth=((packed[0]&127)<<10)+((packed[1]&255)<<2)+((packed[2]&192)>>6);
				int year=yearMonth/13;
				int month=yearMonth%13;
				int day=(packed[2]&62)>>1;
				int hour=((packed[2]&1)<<4)+((packed[3]&240)>>4);
				int minute=((packed[3]&15)<<2)+((packed[4]&192)>>6);
				int second=(packed[4]&63);
				int fraction=ReadFractionalSeconds(metas[offset]);
				return new DateTimeParts(year,month,day,hour,minute,second,fraction);
			}
			else{
				// Two 4-byte little-endian integers hold the date as YYYYMMDD digits and the time
				// as hhmmss.
				int datePart=ReadUInt8()+(ReadUInt8()<<8)+(ReadUInt8()<<16)+(ReadUInt8()<<24);
				int day=datePart%100;
				int month=(datePart%10000)/100;
				int year=(datePart/10000);
				int timePart=ReadUInt8()+(ReadUInt8()<<8)+(ReadUInt8()<<16)+(ReadUInt8()<<24);
				int second=timePart%100;
				int minute=(timePart%10000)/100;
				int hour=timePart/10000;
				return new DateTimeParts(year,month,day,hour,minute,second,0);
			}
		}
		case 17:
		{
			byte[] packed= ReadBytes(4);
			// Seconds are read big-endian; without fractional times the bytes are reversed first,
			// so the stored order is little-endian.
			check=this.hasFractionalTimes;
			if (!check){
				byte swap=packed[0];
				packed[0]=packed[3];
				packed[3]=swap;
				swap=packed[1];
				packed[1]=packed[2];
				packed[2]=swap;
			}
			int epochSeconds=((packed[0]&0xFF)<<24)+((packed[1]&0xFF)<<16)+((packed[2]&0xFF)<<8)+(packed[3]&0xFF);
			int fraction=ReadFractionalSeconds(metas[offset]);
			return new TimestampParts(epochSeconds,fraction);
		}
		case 11:
		{
			int days=0;
			bool signFlag=true;
			int hours=0;
			int minutes=0;
			int seconds=0;
			int fraction=0;
			// Length 0 means zero time; 8 bytes carry days, sign, hours, minutes and seconds, and
			// 12 add a 4-byte fraction. A sign byte of 0 sets signFlag.
			int length=ReadUInt8();
			check=(length==0);
			if (!check){
				check=(length==8 || length==12);
				if (!check){
					throw new Exception("Invalid binary length for type "+type);
				}
				days=ReadInt32();
				signFlag=(ReadUInt8()==0);
				hours=ReadUInt8();
				minutes=ReadUInt8();
				seconds=ReadUInt8();
				check=(length==12);
				if (check){
					fraction=ReadInt32();
				}
				return new TimeParts(days,signFlag,hours,minutes,seconds,fraction);
			}
			else{
				return TimeParts.Zero;
			}
		}
		case 19:
		{
			check=hasFractionalTimes;
			if (check){
				// Three big-endian bytes: flag in the top bit, 10 bits of hours, 6 of minutes, 6
				// of seconds, then fraction bytes.
				byte[] packed=ReadBytes(3);
				bool signFlag=(((packed[0]&128)>>7) != 0);
				int hours=((packed[0]&63)<<4)+((packed[1]&240)>>4);
				int minutes=((packed[1]&15)<<2)+((packed[2]&192)>>6);
				int seconds=(packed[2]&63);
				int fraction=ReadFractionalSeconds(metas[offset]);
				return new TimeParts(0,signFlag,hours,minutes,seconds,fraction);
			}
			else{
				// A 3-byte second count is split up: 90061 gives 1 day, 1 hour, 1 minute and 1
				// second.
				int packedTime=ReadUInt8()+(ReadUInt8()<<8)+(ReadUInt8()<<16);
				int seconds=packedTime%60;
				int minutes=(packedTime%3600)/60;
				int hours=(packedTime%86400)/3600;
				int days=(packedTime/86400);
				return new TimeParts(days,false,hours,minutes,seconds,0);
			}
		}
		default:
			throw new Exception("Unknown MySQL data type "+type);
		}
	}
	/// <summary>
	/// Precision 1 or 2 reads 1 byte, 3 or 4 reads 2, 5 or 6 reads 3, anything else none and yields
	/// 0. Bytes are big-endian and odd precisions drop one digit: precision 3 with 0x04 0xD2 gives
	/// 1234, then 123.
	/// </summary>
	private int ReadFractionalSeconds(int precision){
		int byteCount=0;
		bool check=(precision==1 || precision==2);
		if (!check){
			check=(precision==3 || precision==4);
			if (!check){
				check=(precision==5 || precision==6);
				if (check){
					byteCount=3;
				}
			}
			else{
				byteCount=2;
			}
		}
		else{
			byteCount=1;
		}
		byte[] bytes=ReadBytes(byteCount);
		int value=0;
		int index;
		for (index=0; index<bytes.Length; index++){
			byte current=bytes[index];
			value+=(current&0xFF) << ((bytes.Length-1-index)*8);
		}
		check=(precision%2==1);
		if (check){
			value/=10;
		}
		int result;
		result=value;
		return result;
	}
	/// <summary>
	/// Bits count from the least significant bit of each byte: column 10 is byte 1, mask 4.
	/// </summary>
	private static bool IsBitSet(byte[] bitmap, int index){
		int mask=1 << (index % 8);
		bool result=((bitmap[(index/8)]&0xFF&mask)!=0);
		return result;
	}
	private void SkipToNextEvent(){
		int remaining=(nextPosition-filePosition);
		Skip(remaining);
	}
	private int GetRemaining(){
		int remaining=(nextPosition-filePosition);
		return remaining;
	}
	/// <summary>
	/// Indexed directly by event type; -1 until a format description has been read.
	/// </summary>
	private int GetPostHeaderLength(int type){
		bool known=(formatDescription!=null);
		if (known){
			return formatDescription.PostHeaderLengths[type];
		}
		else{
			return -1;
		}
	}
	public BinlogReader(){}
	/// <summary>
	/// Absolute offset of the next unread byte, moved in step with bufferPos.
	/// </summary>
	private int filePosition;
	private int startPosition;
	private int eventTimestamp;
	private int eventType;
	private int serverId;
	private int eventSize;
	/// <summary>
	/// End of the current event; skips and row loops measure against it.
	/// </summary>
	private int nextPosition;
	private int eventFlags;
	private SyncHashtable<long,TableMapEvent> tableMaps= new SyncHashtable<long,TableMapEvent>();
	private ByteSource source=null;
	private bool sourceExhausted=false;
	/// <summary>
	/// No single value or skip may exceed this size.
	/// </summary>
	private byte[] buffer= new byte[8388608];
	private int bufferEnd=0;
	private int bufferPos=0;
	/// <summary>
	/// ReadEvent state; -1 once reading has ended.
	/// </summary>
	private int state=0;
	private int binlogVersion=1;
	private FormatDescriptionEvent formatDescription=null;
	private RowsEvent currentRows=null;
	private bool deferRows=false;
	private static byte[] magic= new byte[]{(byte)(254), (byte)98, (byte)105, (byte)110};
	/// <summary>
	/// Set from the server version in the format description and chooses the packed or older layout
	/// for the time types.
	/// </summary>
	internal bool hasFractionalTimes=true;
	private static object[] columnTypeInfo= new object[]{0, 2, "DECIMAL", 1, 0, "TINY", 2, 0, "SHORT", 3, 0, "LONG", 4, 1, "FLOAT", 5, 1, "DOUBLE", 6, 0, "NULL", 7, 0, "TIMESTAMP", 8, 0, "LONGLONG", 9, 0, "INT24", 10, 0, "DATE", 
	11, 0, "TIME", 12, 0, "DATETIME", 13, 0, "YEAR", 14, 0, "NEWDATE", 15, 2, "VARCHAR", 16, 0, "BIT", 17, 0, "TIMESTAMP2", 
	18, 0, "DATETIME2", 19, 0, "TIME2", 245, 1, "JSON", 246, 2, "NEWDECIMAL", 247, 2, "ENUM", 248, 2, "SET", 249, 0, "TINY_BLOB", 
	250, 0, "MEDIUM_BLOB", 251, 0, "LONG_BLOB", 252, 1, "BLOB", 253, 2, "VAR_STRING", 254, 2, "STRING", 255, 0, "GEOMETRY" };
}
}

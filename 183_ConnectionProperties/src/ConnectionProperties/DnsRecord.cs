/*
 * Holds one DNS resource record and renders any of its fields as text on demand. The constructor
 * picks one of three sources: raw record bytes at an offset inside a whole message, a
 * space-separated text line, or a list of prebuilt values. FormatField follows whichever source is
 * set. A static table maps each type code to a type name and field names and bounds the field
 * index. Callers pick a field with SetFieldIndex and then read it with FormatField or
 * GetFieldText. The result stays cached in fieldBuffer until a different index is chosen.
 */
using System;
using System.Collections;

namespace ConnectionProperties
{
internal sealed class DnsRecord:AuthenticationBase2
	{
	/// <summary>
	/// Indexed by type code. Slots without an entry stay null, which makes HasTypeInfo false, so
	/// such records report no fields and an empty type name.
	/// </summary>
	private static RecordTypeInfo[] recordTypes;

static DnsRecord()
		{
		recordTypes=new RecordTypeInfo[256];
		for(int i=0;i<256;i++)
				{
				recordTypes[i]=null;
				}
		recordTypes[1]=new RecordTypeInfo("A",new string[]{"ADDRESS"});
		recordTypes[2]=new RecordTypeInfo("NS",new string[]{"DNAME"});
		recordTypes[3]=new RecordTypeInfo("MD",new string[]{"MADNAME"});
		recordTypes[4]=new RecordTypeInfo("MF",new string[]{"MADNAME"});
		recordTypes[5]=new RecordTypeInfo("CNAME",new string[]{"CNAME"});
		recordTypes[6]=new RecordTypeInfo("SOA",new string[]{"MNAME","RNAME","SERIAL","REFRESH","RETRY","EXPIRE","MINIMUM"});
		recordTypes[7]=new RecordTypeInfo("MB",new string[]{"MADNAME"});
		recordTypes[8]=new RecordTypeInfo("MG",new string[]{"MGMNAME"});
		recordTypes[9]=new RecordTypeInfo("MR",new string[]{"NEWNAME"});
		recordTypes[10]=new RecordTypeInfo("NULL",new string[0]);
		recordTypes[11]=new RecordTypeInfo("WKS",new string[]{"ADDRESS","PROTOCOL","SERVICEMAP"});
		recordTypes[12]=new RecordTypeInfo("PTR",new string[]{"PTRDNAME"});
		recordTypes[13]=new RecordTypeInfo("HINFO",new string[]{"CPU","OS"});
		recordTypes[14]=new RecordTypeInfo("MINFO",new string[]{"RMAILBX","EMAILBX"});
		recordTypes[15]=new RecordTypeInfo("MX",new string[]{"PREFERENCE","EXCHANGE"});
		recordTypes[16]=new RecordTypeInfo("TXT",new string[]{"TXT"});
		recordTypes[17]=new RecordTypeInfo("RP",new string[]{"MBOXDNAME","TXTDNAME"});
		recordTypes[18]=new RecordTypeInfo("AFSDB",new string[]{"SUBTYPE","HOSTNAME"});
		recordTypes[19]=new RecordTypeInfo("X25",new string[]{"PSDNADDRESS"});
		recordTypes[20]=new RecordTypeInfo("ISDN",new string[]{"ISDNADDRESS"});
		recordTypes[21]=new RecordTypeInfo("RT",new string[]{"PREFERENCE","INTERMEDIATE"});
		recordTypes[28]=new RecordTypeInfo("AAAA",new string[]{"ADDRESS"});
		recordTypes[33]=new RecordTypeInfo("SRV",new string[]{"PRIORITY","WEIGHT","PORT","TARGET"});
		recordTypes[35]=new RecordTypeInfo("NAPTR",new string[]{"ORDER","PRIORITY","FLAGS","SERVICES","REGEXP","REPLACEMENT"});
		recordTypes[37]=new RecordTypeInfo("CERT",new string[]{"TYPE","KEYTAG","ALGORITHM","CERTIFICATE"});
		recordTypes[38]=new RecordTypeInfo("A6",new string[]{"PREFIX_LEN","ADDRESS_SUFFIX","PREFIX_NAME"});
		recordTypes[39]=new RecordTypeInfo("DNAME",new string[]{"DNAME"});
		}
	/// <summary>
	/// Stays -1 until SetFieldIndex runs. With -1, text-form FormatField picks the last word.
	/// </summary>
	private int fieldIndex=-1;
	private byte[] data=null;
	private int offset=0;
	private string name="";
	private int recordClass=0;
	private int recordType=0;
	private int dataLength=0;
	private ArrayList values=new ArrayList();
	/// <summary>
	/// The plain* fields back the text-line constructor, and the getters read them whenever data is
	/// null.
	/// </summary>
	private string plainName=null;
	private int plainType=0;
	private int plainClass=0;
	private string plainText=null;
	/// <summary>
	/// Cache of the current field's rendered bytes. An empty buffer means not yet computed, so
	/// FormatField and GetFieldBytes rebuild it, and SetFieldIndex clears it only when the index
	/// changes.
	/// </summary>
	private ByteBuffer fieldBuffer=new ByteBuffer();

public DnsRecord()
		{
		}

/// <summary>
/// Wire form. start is the offset of the record data inside the whole message, and the message is
/// kept so compressed names can follow pointers back into it. length is the record data length.
/// </summary>
public DnsRecord(byte[] message,int start,int length,string recordName,int classValue,int typeValue)
		{
		data=message;
		offset=start;
		name=recordName;
		recordClass=classValue;
		recordType=typeValue;
		dataLength=length;
		}

/// <summary>
/// Text form: FormatField later splits text on spaces to get the fields.
/// </summary>
public DnsRecord(string recordName,int typeValue,int classValue,string text)
		{
		plainName=recordName;
		plainType=typeValue;
		plainClass=classValue;
		plainText=text;
		}

/// <summary>
/// Value form: the non-empty list makes FormatField hand off to GetFieldBytes.
/// </summary>
public DnsRecord(ArrayList fieldValues,int length,string recordName,int classValue,int typeValue)
		{
		values=fieldValues;
		name=recordName;
		recordClass=classValue;
		recordType=typeValue;
		dataLength=length;
		}

public string GetName()
		{
		// A null data selects the text-form fields, and the value-form constructor also leaves
		// data null.
		string result=(data==null?plainName:name);
		return result;
		}

private bool HasTypeInfo()
		{
		// Only codes 1 to 255 that have a table entry count, so any other type yields zero fields.
		bool result=GetRecordType()>0&&GetRecordType()<256&&recordTypes[GetRecordType()]!=null;
		return result;
		}

public int GetFieldCount()
		{
		int result=(HasTypeInfo()?recordTypes[GetRecordType()].FieldCount:0);
		return result;
		}

public void SetFieldIndex(int index)
		{
		// With no type info the count is zero, so every index throws here.
		bool flag=index>=0&&index<GetFieldCount();
		if(!flag)
			{
			throw new PgpException(221,"Field index out of range.");
			}
		// Selecting the same index again keeps the cached value.
		flag=fieldIndex!=index;
		if(!flag)
			{
			return;
			}
		fieldIndex=index;
		fieldBuffer.Reset();
		}

public string GetFieldName()
		{
		// Needs SetFieldIndex first, because with fieldIndex still -1 the array lookup throws
		// IndexOutOfRangeException.
		string result=(HasTypeInfo()?recordTypes[GetRecordType()].FieldNames[fieldIndex]:"");
		return result;
		}

public int GetRecordClass()
		{
		int result=(data==null?plainClass:recordClass);
		return result;
		}

public int GetRecordType()
		{
		int result=(data==null?plainType:recordType);
		return result;
		}

public string GetTypeName()
		{
		string result=(HasTypeInfo()?recordTypes[GetRecordType()].Name:"");
		return result;
		}

public byte[] GetFieldBytes(int index)
		{
		// Value form. With nothing cached, WKS (11) and SRV (33) build a fresh buffer that is
		// returned without caching. Field 0 is text, and later fields are the byte or int stored
		// in the list; the unboxing cast throws InvalidCastException if another type is stored.
		// Other types cache the value's ToString text.
		bool flag=!(fieldBuffer.GetLength()==0);
		if(!flag)
			{
			ByteBuffer buffer=new ByteBuffer();
			switch(recordType)
					{
					case 11:
						flag=!(index==0);
						if(!flag)
							{
							buffer.AppendText((string)values[index]);
							}
						else
							{
							buffer.AppendByte((byte)values[index]);
							}
						return buffer.ToArray();
					case 33:
						flag=!(index==0);
						if(!flag)
							{
							buffer.AppendText((string)values[index]);
							}
						else
							{
							buffer.AppendInt((int)values[index]);
							}
						return buffer.ToArray();
					}
				fieldBuffer.AppendText(values[index].ToString());
			}
		return fieldBuffer.ToArray();
		}

/// <summary>
/// Writes one 16-bit group from two bytes as up to four digits, one per nibble, with leading zero
/// nibbles dropped. The final nibble is always written, so an all-zero group gives one digit. For
/// bytes 0x01 0x02 the first nibble is skipped, but the zero nibble of the second byte is kept
/// because a nonzero nibble precedes it, so digits for 1, 0 and 2 are written.
/// </summary>
private void AppendHexGroup(ByteBuffer output,byte[] source,int position)
		{
		byte[] digits={48,49,50,51,52,53,54,55,56,57,97,98,99,100,101,102};
		bool skip=(source[position]&0xF0)==0;
		if(!skip)
			{
			output.AppendInt(digits[(source[position]>>4)&0xF]);
			}
		skip=((source[position]&0xF0)==0)&&((source[position]&0xF)==0);
		if(!skip)
			{
			output.AppendInt(digits[source[position]&0xF]);
			}
		skip=((source[position]&0xFF)==0)&&((source[position+1]&0xF0)==0);
		if(!skip)
			{
			output.AppendInt(digits[(source[position+1]>>4)&0xF]);
			}
		output.AppendInt(digits[source[position+1]&0xF]);
		}

/// <summary>
/// Value form delegates to GetFieldBytes. Text form uses the word at index, or the last word when
/// index is negative. Wire form parses from offset. A non-empty fieldBuffer is returned as is, so
/// the cache only matches index when index came through SetFieldIndex.
/// </summary>
public byte[] FormatField(int index)
		{
		bool flag=values.Count<=0;
		if(!flag)
			{
			return GetFieldBytes(index);
			}
		flag=!(data==null);
		if(!flag)
			{
			flag=!(fieldBuffer.GetLength()==0);
			if(!flag)
				{
				string[] parts=StringUtil.Dm(plainText," ");
				string part=(index>=0?parts[index]:parts[parts.Length-1]);
				fieldBuffer.AssignText(StringUtil.Z(part,new char[]{'.'}));
				}
			return fieldBuffer.ToArray();
			}
		flag=!(fieldBuffer.GetLength()==0);
		if(!flag)
			{
			// Multi-field types parse each field in order, resetting the buffer before each one
			// and breaking once index is reached, so the buffer ends up holding just that field.
			// An index that matches no break falls through to the last field.
			int pos=offset;
			switch(recordType)
					{
					case 1:
						// A record: each of the four address bytes becomes its decimal text via
						// StringUtil.nx, with a separator byte between them.
						fieldBuffer.Append(StringUtil.nx(""+(data[pos++]&0xFF))).AppendByte((byte)46);
						fieldBuffer.Append(StringUtil.nx(""+(data[pos++]&0xFF))).AppendByte((byte)46);
						fieldBuffer.Append(StringUtil.nx(""+(data[pos++]&0xFF))).AppendByte((byte)46);
						fieldBuffer.Append(StringUtil.nx(""+(data[pos++]&0xFF)));
						break;
					case 2:
					case 3:
					case 4:
					case 5:
					case 7:
					case 8:
					case 9:
					case 12:
					case 19:
					case 20:
					case 39:
						// Types with a single name field; ReadName clears the buffer and follows
						// compression pointers.
						pos=ReadName(data,pos,fieldBuffer);
						break;
					case 28:
						// AAAA: first finds the longest run of all-zero groups among the eight
						// groups. A run is only compared against the best once a non-zero group
						// ends it or the loop finishes, and ties keep the earlier run.
						byte[] colon=StringUtil.nx(":");
						byte[] doubleColon=StringUtil.nx("::");
						int start=pos;
						int bestStart=(-1);
						int bestLength=0;
						int runStart=(-1);
						int runLength=0;
						for(int group=0;group<8;group++)
								{
								bool isZero=(data[start+(group*2)]==0&&data[start+(group*2)+1]==0);
								if(!isZero)
									{
									bool inRun=!(runStart==(-1));
									if(inRun)
										{
										inRun=ah_NotBetter(bestStart,runLength,bestLength);
										if(!inRun)
											{
											bestStart=runStart;
											bestLength=runLength;
											}
										runStart=(-1);
										}
									continue;
									}
								bool running=!(runStart==(-1));
								if(!running)
									{
									runStart=group;
									runLength=1;
									}
								else
									{
									runLength++;
									}
								}
						bool noRun=runStart==(-1);
						if(!noRun)
							{
							// A run still open after group 7 is judged by the same rule.
							bool keep=bestStart!=(-1)&&!(runLength>bestLength);
							if(!keep)
								{
								bestStart=runStart;
								bestLength=runLength;
								}
							}
						// A lone zero group is not compressed, and bestStart -1 means no double
						// colon is written.
						bool compress=bestStart==(-1)||!(bestLength<2);
						if(!compress)
							{
							bestStart=(-1);
							}
						// Embedded IPv4 forms are a best run at group 0 of length 6, or of length
						// 5 when both bytes of group 5 are 255. These forms print the last four
						// bytes as decimal numbers instead of digit groups.
						bool plain=bestStart!=0||bestLength!=6&&(bestLength!=5||data[start+10]!=255||!(data[start+10+1]==255));
						if(!plain)
							{
							fieldBuffer.AssignAll(doubleColon);
							plain=!(bestLength==5);
							if(!plain)
								{
								fieldBuffer.AssignAll(StringUtil.nx(""));
								}
							fieldBuffer.Append(StringUtil.nx(""+(data[start+12]&0xFF)));
							fieldBuffer.AppendByte((byte)46);
							fieldBuffer.Append(StringUtil.nx(""+(data[start+12+1]&0xFF)));
							fieldBuffer.AppendByte((byte)46);
							fieldBuffer.Append(StringUtil.nx(""+(data[start+12+2]&0xFF)));
							fieldBuffer.AppendByte((byte)46);
							fieldBuffer.Append(StringUtil.nx(""+(data[start+12+3]&0xFF)));
							break;
							}
						// With groups 2 to 6 zero, bestStart is 2 and bestLength 5. The loop
						// writes group 0, a colon and group 1, adds one more colon at group 2,
						// jumps to group 7, and gives that group its own colon. A run ending at
						// group 8 gets a closing colon, and a run at group 0 starts with one,
						// forming the leading double colon.
						for(int group=0;group<8;group++)
								{
								bool other=!(group==bestStart);
								if(!other)
									{
									fieldBuffer.Append(colon);
									group+=bestLength;
									other=!(group==8);
									if(!other)
										{
										fieldBuffer.Append(colon);
										break;
										}
									}
								other=group==0;
								if(!other)
									{
									fieldBuffer.Append(colon);
									}
								AppendHexGroup(fieldBuffer,data,start+(group*2));
								}
						break;
					case 6:
						// SOA: two names, then five 4-byte numbers read with StringUtil.L.
						// ReadName resets the buffer itself, while the numbers reset it
						// explicitly.
						pos=ReadName(data,pos,fieldBuffer);
						if(index==0)
							{
							break;
							}
						pos=ReadName(data,pos,fieldBuffer);
						if(index==1)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,4)));
						pos+=4;
						if(index==2)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,4)));
						pos+=4;
						if(index==3)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,4)));
						pos+=4;
						if(index==4)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,4)));
						pos+=4;
						if(index==5)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,4)));
						pos+=4;
						break;
					case 16:
						// TXT: the first byte is a length and that many bytes follow. Only the
						// first string of the record is read.
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.w(data,pos+1,data[pos]&0xFF));
						pos+=(data[pos]&0xFF)+1;
						break;
					case 13:
						fieldBuffer.Reset();
						// HINFO: two length-prefixed strings, one after the other.
						fieldBuffer.Append(StringUtil.w(data,pos+1,data[pos]&0xFF));
						pos+=(data[pos]&0xFF)+1;
						if(index==0)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.w(data,pos+1,data[pos]&0xFF));
						pos+=(data[pos]&0xFF)+1;
						break;
					case 14:
					case 17:
						// MINFO and RP: two consecutive names.
						pos=ReadName(data,pos,fieldBuffer);
						if(index==0)
							{
							break;
							}
						pos=ReadName(data,pos,fieldBuffer);
						break;
					case 15:
					case 18:
					case 21:
						// MX, AFSDB and RT: a 2-byte value read with StringUtil.L, then a name.
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,2)));
						pos+=2;
						if(index==0)
							{
							break;
							}
						pos=ReadName(data,pos,fieldBuffer);
						break;
					case 11:
						// WKS: address as in the A case, then a protocol byte, then a port bitmap.
						fieldBuffer.Append(StringUtil.nx(""+(data[pos++]&0xFF))).AppendByte((byte)46);
						fieldBuffer.Append(StringUtil.nx(""+(data[pos++]&0xFF))).AppendByte((byte)46);
						fieldBuffer.Append(StringUtil.nx(""+(data[pos++]&0xFF))).AppendByte((byte)46);
						fieldBuffer.Append(StringUtil.nx(""+(data[pos++]&0xFF)));
						if(index==0)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+(data[pos++]&0xFF)));
						if(index==1)
							{
							break;
							}
						fieldBuffer.Reset();
						// Each set bit is a port number, counted from 0 at the high bit of the
						// first bitmap byte, and ports are joined with byte 32. For a first bitmap
						// byte of 0x41, bits 1 and 7 are set, giving ports 1 and 7.
						byte mask=128;
						for(int port=0;pos<data.Length;pos++)
								{
								for(int bit=0;bit<8;bit++,port++)
										{
										if((data[pos]&(mask>>bit))==0)
											{
											continue;
											}
										if(fieldBuffer.GetLength()>0)
											{
											fieldBuffer.AppendByte((byte)32);
											}
										fieldBuffer.Append(StringUtil.nx(""+port));
										}
								}
						break;
					case 33:
						// SRV: three 2-byte values, then the target name.
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,2)));
						pos+=2;
						if(index==0)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,2)));
						pos+=2;
						if(index==1)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,2)));
						pos+=2;
						if(index==2)
							{
							break;
							}
						pos=ReadName(data,pos,fieldBuffer);
						break;
					case 35:
						// NAPTR: two 2-byte values, then each later field is read with ReadName.
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,2)));
						pos+=2;
						if(index==0)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,2)));
						pos+=2;
						if(index==1)
							{
							break;
							}
						pos=ReadName(data,pos,fieldBuffer);
						if(index==2)
							{
							break;
							}
						pos=ReadName(data,pos,fieldBuffer);
						if(index==3)
							{
							break;
							}
						pos=ReadName(data,pos,fieldBuffer);
						if(index==4)
							{
							break;
							}
						pos=ReadName(data,pos,fieldBuffer);
						break;
					case 37:
						// CERT: 2-, 2- and 1-byte values, then the remaining dataLength-5 bytes
						// copied raw; GetFieldText passes that last field through StringUtil.E.
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,2)));
						pos+=2;
						if(index==0)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,2)));
						pos+=2;
						if(index==1)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+StringUtil.L(data,pos,1)));
						pos+=1;
						if(index==2)
							{
							break;
							}
						fieldBuffer.Reset();
						fieldBuffer.AppendRange(data,pos,pos+dataLength-5);
						break;
					case 38:
						// A6: the first byte is shown as the prefix length.
						int prefixLength=StringUtil.L(data,pos,1);
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(""+prefixLength));
						if(index==0)
							{
							break;
							}
						pos+=1;
						fieldBuffer.Reset();
						fieldBuffer.Append(StringUtil.nx(StringUtil.wM(data,pos,16-prefixLength) ?? ""));
						if(index==1)
							{
							break;
							}
						pos=ReadName(data,16,fieldBuffer);
						break;
					default:
						// Table types with no case above, such as NULL (10), end here with error
						// 223.
						string msg="Unknown record type (can't parse fields).";
						throw new PgpException(223,msg);
					}
			}
		return fieldBuffer.ToArray();
		}

/// <summary>
/// True when a best run exists and the current run is not longer, so the best stays.
/// </summary>
private static bool ah_NotBetter(int bestStart,int runLength,int bestLength)
		{
		return bestStart!=(-1)&&!(runLength>bestLength);
		}

/// <summary>
/// Only CERT field 3 goes through StringUtil.E(8, …) before the common StringUtil.nR step.
/// </summary>
public string GetFieldText()
		{
		byte[] value=FormatField(fieldIndex);
		bool plain=!(recordType==37&&fieldIndex==3);
		if(!plain)
			{
			return StringUtil.nR(StringUtil.E(8,value));
			}
		return StringUtil.nR(value);
		}

/// <summary>
/// Starts a fresh name in output and returns the position just after the name, so multi-field
/// parsing can continue from there.
/// </summary>
private static int ReadName(byte[] message,int position,ByteBuffer output)
		{
		output.Reset();
		int next=ReadLabels(message,position,output,true);
		return next;
		}

private static int ReadLabels(byte[] message,int position,ByteBuffer output,bool follow)
		{
		return ReadLabels(message,position,output,follow,position);
		}

/// <summary>
/// A position out of range returns message.Length, and a zero byte ends the name. A length byte
/// with either top bit set is read as a 14-bit pointer from its low six bits and the next byte; for
/// example, 0xC0 0x0C points to offset 12. The pointer is followed only when it lies before limit,
/// which starts at the name's first byte and then becomes each pointer target, so every jump goes
/// strictly backwards and loops cannot recurse forever. The returned position is just past the
/// pointer, not past the labels it points to.
/// </summary>
private static int ReadLabels(byte[] message,int position,ByteBuffer output,bool follow,int limit)
		{
		bool flag=position<message.Length&&!(position<0);
		if(!flag)
			{
			return message.Length;
			}
		flag=!(message[position]==0);
		if(!flag)
			{
			return position+1;
			}
		flag=((message[position]&0xC0)==0);
		if(!flag)
			{
			if(position+1<message.Length)
				{
				int pointer=(256*(message[position]&0x3F))+message[position+1];
				if(pointer<limit)
					{
					ReadLabels(message,pointer,output,follow,pointer);
					}
				}
			return position+2;
			}
		flag=!(message[position]==0);
		if(!flag)
			{
			return position+1;
			}
		flag=output.GetLength()<=0;
		if(!flag)
			{
			// Separator byte between labels, never before the first one.
			output.AppendByte((byte)46);
			}
		output.AppendRange(message,position+1,(position+1)+message[position]);
		flag=follow;
		if(!flag)
			{
			return (position+1)+message[position];
			}
		return ReadLabels(message,(position+1)+message[position],output,follow,limit);
		}

public override object Clone()
		{
		// MemberwiseClone is shallow, so the clone shares data, values and fieldBuffer with this
		// record. Formatting a field on one therefore changes the cached value the other sees.
		object copy=MemberwiseClone();
		return copy;
		}
	}
}

/*
 * Decodes DNS resource record fields from one of three sources: wire-format bytes within a
 * message, a space-separated text line, or a list of already-parsed values. A static table maps
 * each type code to its type name and ordered field names. Callers select a field with j(index),
 * which resets the shared buffer when the index changes. U(index) then decodes that field into
 * buffer only while buffer is empty, so repeated reads of the same field reuse the cached bytes. D
 * returns the selected field as a string.
 */
namespace fbo230O {
internal sealed class DpX:DvN {
	/// <summary>
	/// Indexed directly by the 8-bit type code; a null slot marks a type this class does not know.
	/// </summary>
	private static Dpi[] recordTypes;

	/// <summary>
	/// Only codes 1–21, 28, 33, 35, 37, 38 and 39 get entries, so for example code 22 stays null
	/// and IsKnownType reports false for it.
	/// </summary>
	static DpX() {
		recordTypes=new Dpi[256];
		for(int a=0;(a<256);a++) {
			recordTypes[a]=null;
		}
		recordTypes[1]=new Dpi("A",new string[]{"ADDRESS"});
		recordTypes[2]=new Dpi("NS",new string[]{"DNAME"});
		recordTypes[3]=new Dpi("MD",new string[]{"MADNAME"});
		recordTypes[4]=new Dpi("MF",new string[]{"MADNAME"});
		recordTypes[5]=new Dpi("CNAME",new string[]{"CNAME"});
		recordTypes[6]=new Dpi("SOA",new string[]{"MNAME","RNAME","SERIAL","REFRESH","RETRY","EXPIRE","MINIMUM"});
		recordTypes[7]=new Dpi("MB",new string[]{"MADNAME"});
		recordTypes[8]=new Dpi("MG",new string[]{"MGMNAME"});
		recordTypes[9]=new Dpi("MR",new string[]{"NEWNAME"});
		recordTypes[10]=new Dpi("NULL",new string[0] {
		});
		recordTypes[11]=new Dpi("WKS",new string[]{"ADDRESS","PROTOCOL","SERVICEMAP"});
		recordTypes[12]=new Dpi("PTR",new string[]{"PTRDNAME"});
		recordTypes[13]=new Dpi("HINFO",new string[]{"CPU","OS"});
		recordTypes[14]=new Dpi("MINFO",new string[]{"RMAILBX","EMAILBX"});
		recordTypes[15]=new Dpi("MX",new string[]{"PREFERENCE","EXCHANGE"});
		recordTypes[16]=new Dpi("TXT",new string[]{"TXT"});
		recordTypes[17]=new Dpi("RP",new string[]{"MBOXDNAME","TXTDNAME"});
		recordTypes[18]=new Dpi("AFSDB",new string[]{"SUBTYPE","HOSTNAME"});
		recordTypes[19]=new Dpi("X25",new string[]{"PSDNADDRESS"});
		recordTypes[20]=new Dpi("ISDN",new string[]{"ISDNADDRESS"});
		recordTypes[21]=new Dpi("RT",new string[]{"PREFERENCE","INTERMEDIATE"});
		recordTypes[28]=new Dpi("AAAA",new string[]{"ADDRESS"});
		recordTypes[33]=new Dpi("SRV",new string[]{"PRIORITY","WEIGHT","PORT","TARGET"});
		recordTypes[35]=new Dpi("NAPTR",new string[]{"ORDER","PRIORITY","FLAGS","SERVICES","REGEXP","REPLACEMENT"});
		recordTypes[37]=new Dpi("CERT",new string[]{"TYPE","KEYTAG","ALGORITHM","CERTIFICATE"});
		recordTypes[38]=new Dpi("A6",new string[]{"PREFIX_LEN","ADDRESS_SUFFIX","PREFIX_NAME"});
		recordTypes[39]=new Dpi("DNAME",new string[]{"DNAME"});
	}

	/// <summary>
	/// Stays -1 until j is called, so P needs a prior j to have a valid index into the field-name
	/// array.
	/// </summary>
	private int fieldIndex=-1;
	private byte[] rawData=null;
	private int dataOffset=0;
	private string recordName="";
	private int recordClass=0;
	private int recordType=0;
	private int dataLength=0;
	/// <summary>
	/// When this list is non-empty, U hands every read to C instead of decoding rawData or
	/// textData.
	/// </summary>
	private System.Collections.ArrayList values=new System.Collections.ArrayList();
	private string textName=null;
	private int textType=0;
	private int textClass=0;
	private string textData=null;
	/// <summary>
	/// Holds the decoded bytes of the current field and acts as the cache U checks through
	/// buffer.W().
	/// </summary>
	private wSg buffer=new wSg();

	public DpX() {
	}
	/// <summary>
	/// Compression pointers inside names are read as absolute positions in data, so data should be
	/// the whole message and offset the start of this record's data.
	/// </summary>
	public DpX(byte[] data,int offset,int length,string name,int klass,int type) {
		rawData=data;
		dataOffset=offset;
		recordName=name;
		recordClass=klass;
		recordType=type;
		dataLength=length;
	}

	/// <summary>
	/// Leaves rawData null, which makes A, j() and W read the text fields instead of the wire
	/// fields.
	/// </summary>
	public DpX(string name,int type,int klass,string text) {
		textName=name;
		textType=type;
		textClass=klass;
		textData=text;
	}
	public DpX(System.Collections.ArrayList fieldValues,int length,string name,int klass,int type) {
		this.values=fieldValues;
		this.recordName=name;
		this.recordClass=klass;
		this.recordType=type;
		this.dataLength=length;
	}


	public string A() {
		string name=((rawData==null) ? textName : recordName);
		return name;
	}

	/// <summary>
	/// Type 0 and anything outside 1–255 count as unknown even before the table is consulted.
	/// </summary>
	private bool IsKnownType() {
		bool known=(W()>0 && W()<256 && recordTypes[W()]!=null);
		return known;
	}

	public int F() {
		int count=IsKnownType() ? recordTypes[W()].Y : 0;
		return count;
	}

	/// <summary>
	/// Valid indexes run from 0 to F()-1; for an MX record F() is 2, so j(2) throws JSb 221. For an
	/// unknown type F() is 0, so every index is rejected. Selecting the index already in use keeps
	/// the cached buffer.
	/// </summary>
	public void j(int index) {
		if(!(index<0 || index>=F())) {
		} else {
			throw new JSb(221,"Field index out of range.");
		}
		if(!(fieldIndex!=index)) {
		} else {
			fieldIndex=index;
			buffer.T();
		}
	}

	public string P() {
		string fieldName=IsKnownType() ? recordTypes[W()].E[fieldIndex] : "";
		return fieldName;
	}

	public int j() {
		int klass=(rawData==null) ? textClass : recordClass;
		return klass;
	}

	public int W() {
		int type=(rawData==null) ? textType : recordType;
		return type;
	}

	public string y() {
		string typeName=IsKnownType() ? recordTypes[W()].v : "";
		return typeName;
	}

	/// <summary>
	/// Builds a field from the values list, switching on recordType. For types 11 and 33, element 0
	/// is cast to string and later elements to byte or int; a value of another runtime type fails
	/// the cast. These two types write into a fresh wSg that is not cached. Every other type stores
	/// ToString() of the element in buffer.
	/// </summary>
	public byte[] C(int index) {
		wSg item=null;
		byte[] result;
		if(buffer.W()==0) {
			item=new wSg();
			switch(recordType) {
			case 11:
				if(!(index==0)) {
					item.E(((byte)values[index]));
				} else {
					item.P(((string)values[index]));
				}
				result=item.L();
				return result;
			case 33:
				if(!(index==0)) {
					item.U(((int)values[index]));
				} else {
					item.P(((string)values[index]));
				}
				result=item.L();
				return result;
			}
			buffer.P(values[index].ToString());
		}
		result=buffer.L();
		return result;
	}

	/// <summary>
	/// Writes the 16-bit group at offset as hex digits without leading zero nibbles, but always
	/// writes the last nibble. Bytes 0x01,0x00 give three digits (1,0,0), and 0x00,0x00 give a
	/// single digit (0).
	/// </summary>
	private void AppendHexGroup(wSg target,byte[] data,int offset) {
		byte[] hexDigits=new byte[]{48,49,50,51,52,53,54,55,56,57,97,98,99,100,101,102};
		if(!(((data[offset] & 240))==0)) {
			target.U(hexDigits[((data[offset] >> 4) & 15)]);
		}
		if(!((((data[offset] & 240))==0) && (((data[offset] & 15))==0))) {
			target.U(hexDigits[(data[offset] & 15)]);
		}
		if(!((((data[offset] & 255))==0) && (((data[offset + 1] & 240))==0))) {
			target.U(hexDigits[((data[offset + 1] >> 4) & 15)]);
		}
		target.U(hexDigits[(data[offset + 1] & 15)]);
	}

	/// <summary>
	/// Returns the requested field. Wire data is decoded by walking the earlier fields of the
	/// record in order, because their lengths vary. Each numeric field resets buffer before it is
	/// written, and ReadName resets it for names, so after the early break only the requested field
	/// remains.
	/// </summary>
	public byte[] U(int index) {
		byte[] result;
		if(!(values.Count>0)) {
			if(!(rawData==null)) {
				if(buffer.W()==0) {
					int pos=dataOffset;
					switch(recordType) {
					case 1:
						// The four address bytes are written in decimal with a separator byte
						// between them.
						buffer.i(wSC.WG(""+ (rawData[pos++] & 255))).E(46);
						buffer.i(wSC.WG(""+ (rawData[pos++] & 255))).E(46);
						buffer.i(wSC.WG(""+ (rawData[pos++] & 255))).E(46);
						buffer.i(wSC.WG(""+ (rawData[pos++] & 255)));
						break;
					// Types 2, 3, 4, 5, 7, 8 and 9, like 12, 19, 20 and 39 below, consist of a
					// single name.
					case 2:
						pos=ReadName(rawData,pos,buffer);
						break;
					case 3:
						pos=ReadName(rawData,pos,buffer);
						break;
					case 4:
						pos=ReadName(rawData,pos,buffer);
						break;
					case 5:
						pos=ReadName(rawData,pos,buffer);
						break;
					case 7:
						pos=ReadName(rawData,pos,buffer);
						break;
					case 8:
						pos=ReadName(rawData,pos,buffer);
						break;
					case 9:
						pos=ReadName(rawData,pos,buffer);
						break;
					// Finds the longest run of all-zero 16-bit groups. A later run replaces the
					// best one only if it is strictly longer, so ties keep the first run.
					case 28:
						byte[] colon=wSC.WG(":");
						byte[] doubleColon=wSC.WG("::");
						int start=pos;
						int bestStart=-1;
						int bestLength=0;
						int runStart=-1;
						int runLength=0;
						int group;
						for(group=0;(group<8);group++) {
							if(rawData[(start + (group * 2))]==0 && rawData[((start + (group * 2)) + 1)]==0) {
								if(runStart==-1) {
									runStart=group;
									runLength=1;
								} else {
									runLength++;
								}
							} else {
								if(runStart!=-1) {
									if(!((bestStart!=-1) && runLength<=bestLength)) {
										bestStart=runStart;
										bestLength=runLength;
									}
									runStart=-1;
								}
							}
						}
						if(runStart!=-1) {
							if(!((bestStart!=-1) && runLength<=bestLength)) {
								bestStart=runStart;
								bestLength=runLength;
							}
						}
						// A lone zero group is not compressed and is written as a normal group.
						if(bestStart!=-1 && bestLength<2) {
							bestStart=-1;
						}
						// A zero run that starts at group 0 and covers 6 groups, or covers 5
						// groups followed by a group whose two bytes are both 255, is written as
						// the double separator followed by the last four bytes in dotted decimal.
						if(bestStart==0 && (bestLength==6 || (bestLength==5 && rawData[(start + 10)]==255 && rawData[((start + 10) + 1)]==255))) {
							buffer.j(doubleColon);
							if(!(bestLength==5)) {
							} else {
								buffer.j(wSC.WG(""));
							}
							buffer.i(wSC.WG(""+ (rawData[(start + 12)] & 255))).E(46);
							buffer.i(wSC.WG(""+ (rawData[((start + 12) + 1)] & 255))).E(46);
							buffer.i(wSC.WG(""+ (rawData[((start + 12) + 2)] & 255))).E(46);
							buffer.i(wSC.WG(""+ (rawData[((start + 12) + 3)] & 255)));
						} else {
							// Worked example: groups 1,0,0,0,0,0,0,1 give bestStart 1 and length
							// 6. Group 0 writes 1, the jump writes two colons, and group 7 writes
							// 1, giving 1::1. With all eight groups zero, the run reaches group 8,
							// so the output is just two colons.
							for(group=0;(group<8);group++) {
								if(group==bestStart) {
									buffer.i(colon);
									group=group + bestLength;
									if(!(group==8)) {
									} else {
										buffer.i(colon);
										break;
									}
								}
								if(!(group!=0)) {
								} else {
									buffer.i(colon);
								}
								AppendHexGroup(buffer,rawData,(start + (group * 2)));
							}
						}
						break;
					// Reads the two names, then five 4-byte numbers, stopping as soon as the
					// requested index has been produced.
					case 6:
						pos=ReadName(rawData,pos,buffer);
						if(!(index==0)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						if(!(index==1)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,4)));
						pos=pos + 4;
						if(!(index==2)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,4)));
						pos=pos + 4;
						if(!(index==3)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,4)));
						pos=pos + 4;
						if(!(index==4)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,4)));
						pos=pos + 4;
						if(!(index==5)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,4)));
						pos=pos + 4;
						break;
					// Only the first length-prefixed string is read: one length byte, then that
					// many bytes.
					case 16:
						buffer.T();
						buffer.i(wSC.i(rawData,(pos + 1),(rawData[pos] & 255)));
						pos=pos + (rawData[pos] + 1);
						break;
					// Reads two length-prefixed strings. The position advances by the length byte
					// plus one for each string.
					case 13:
						buffer.T();
						buffer.i(wSC.i(rawData,(pos + 1),(rawData[pos] & 255)));
						pos=pos + ((rawData[pos] & 255) + 1);
						if(!(index==0)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.i(rawData,(pos + 1),(rawData[pos] & 255)));
						pos=pos + ((rawData[pos] & 255) + 1);
						break;
					case 14:
						pos=ReadName(rawData,pos,buffer);
						if(!(index==0)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						break;
					case 17:
						pos=ReadName(rawData,pos,buffer);
						if(!(index==0)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						break;
					// Reads a 2-byte number, then a name. Types 18 and 21 below use the same
					// layout.
					case 15:
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,2)));
						pos=pos + 2;
						if(!(index==0)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						break;
					case 18:
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,2)));
						pos=pos + 2;
						if(!(index==0)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						break;
					// Reads four address bytes, then one protocol byte, then a bitmap. Each set
					// bit adds its port number, with the top bit of the first byte as port 0. A
					// bitmap byte of 0x60 yields ports 1 and 2, separated by a single byte.
					case 11:
						buffer.i(wSC.WG(""+ (rawData[pos++] & 255))).E(46);
						buffer.i(wSC.WG(""+ (rawData[pos++] & 255))).E(46);
						buffer.i(wSC.WG(""+ (rawData[pos++] & 255))).E(46);
						buffer.i(wSC.WG(""+ (rawData[pos++] & 255)));
						if(!(index==0)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ (rawData[pos++] & 255)));
						if(!(index==1)) {
						} else {
							break;
						}
						buffer.T();
						byte mask=128;
						for(int port=0;(pos<rawData.Length);pos++) {
							for(int bit=0;(bit<8);bit++) {
								if(!(((rawData[pos] & (mask >> bit)))==0)) {
									if(!(buffer.W()>0)) {
									} else {
										buffer.E(32);
									}
									buffer.i(wSC.WG(""+ port));
								}
								port++;
							}
						}
						break;
					case 21:
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,2)));
						pos=pos + 2;
						if(!(index==0)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						break;
					// Reads three 2-byte numbers, then the target name.
					case 33:
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,2)));
						pos=pos + 2;
						if(!(index==0)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,2)));
						pos=pos + 2;
						if(!(index==1)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,2)));
						pos=pos + 2;
						if(!(index==2)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						break;
					// Reads 2, 2 and 1 header bytes, so the certificate spans dataLength minus 5
					// bytes starting after them.
					case 37:
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,2)));
						pos=pos + 2;
						if(!(index==0)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,2)));
						pos=pos + 2;
						if(!(index==1)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,1)));
						pos++;
						if(!(index==2)) {
						} else {
							break;
						}
						buffer.T();
						buffer.C(rawData,pos,((pos + dataLength) - 5));
						break;
					// Reads two 2-byte numbers, then four values that are each read with ReadName.
					case 35:
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,2)));
						pos=pos + 2;
						if(!(index==0)) {
						} else {
							break;
						}
						buffer.T();
						buffer.i(wSC.WG(""+ wSC.F(rawData,pos,2)));
						pos=pos + 2;
						if(!(index==1)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						if(!(index==2)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						if(!(index==3)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						if(!(index==4)) {
						} else {
							break;
						}
						pos=ReadName(rawData,pos,buffer);
						break;
					case 19:
						pos=ReadName(rawData,pos,buffer);
						break;
					case 20:
						pos=ReadName(rawData,pos,buffer);
						break;
					// The prefix-length byte decides how many address bytes wSC.yN reads, namely
					// 16 minus the prefix length.
					case 38:
						int prefixLength=wSC.F(rawData,pos,1);
						buffer.T();
						buffer.i(wSC.WG(""+ prefixLength));
						if(!(index==0)) {
						} else {
							break;
						}
						pos++;
						buffer.T();
						buffer.i(wSC.WG(((wSC.yN(rawData,pos,(16 - prefixLength))) ?? "")));
						if(!(index==1)) {
						} else {
							break;
						}
						ReadName(rawData,16,buffer);
						break;
					case 39:
						pos=ReadName(rawData,pos,buffer);
						break;
					case 12:
						pos=ReadName(rawData,pos,buffer);
						break;
					// Type 10 has a table entry but no field, so j rejects any index before this
					// point is reached.
					default:
						string message="Unknown record type (can't parse fields).";
						throw new JSb(223,message);
					}
				}
				result=buffer.L();
			} else {
				// Splits the text on spaces and takes the part at index; a negative index selects
				// the last part.
				if(buffer.W()==0) {
					string[] parts=wSC.us(textData," ");
					string part=((index>=0) ? parts[index] : parts[(parts.Length - 1)]);
					buffer.o(wSC.ur(part,new char[]{'.'}));
				}
				result=buffer.L();
			}
		} else {
			result=C(index);
		}
		return result;
	}

	/// <summary>
	/// The certificate field (type 37, index 3) goes through wSC.s(8, …) before it is turned into a
	/// string; every other field is converted directly.
	/// </summary>
	public string D() {
		byte[] fieldData=U(fieldIndex);
		string text=((recordType!=37 || !((fieldIndex==3)))) ? wSC.Ws(fieldData) : wSC.Ws(wSC.s(8,fieldData));
		return text;
	}


	/// <summary>
	/// Resets target before reading. Returns the position just after the name in its original
	/// place, which is two bytes past a compression pointer.
	/// </summary>
	private static int ReadName(byte[] data,int offset,wSg target) {
		target.T();
		int next=ReadLabels(data,offset,target,true);
		return next;
	}

	private static int ReadLabels(byte[] data,int offset,wSg target,bool recurse) {
		int next=ReadLabels(data,offset,target,recurse,offset);
		return next;
	}

	/// <summary>
	/// Follows a compression pointer only if it points strictly before limit, and the pointer
	/// target then becomes the new limit. Every jump therefore goes backward and the chain must
	/// end: a pointer at 40 leading to 12 is followed, and from then on only targets below 12 are
	/// accepted. A jump's own return value is discarded. An offset outside data yields data.Length.
	/// </summary>
	private static int ReadLabels(byte[] data,int offset,wSg target,bool recurse,int limit) {
		int next;
		if(!(((offset<data.Length) && ((offset>=0))))) {
			next=data.Length;
		} else {
			if(!(data[offset]==0)) {
				if(!(((data[offset] & 192))==0)) {
					// A pointer is the low 6 bits of this byte combined with the next byte as a
					// 14-bit position.
					int pointer=(256 * (data[offset] & 63)) + data[(offset + 1)];
					if(pointer<limit) {
						ReadLabels(data,pointer,target,recurse,pointer);
					}
					next=offset + 2;
				} else {
					if(!(data[offset]==0)) {
						if(!(target.W()>0)) {
						} else {
							target.E(46);
						}
						target.C(data,(offset + 1),((offset + 1) + data[offset]));
						// With recurse false, only one label is read; ReadName always passes true.
						if(!recurse) {
							next=((offset + 1) + data[offset]);
						} else {
							next=ReadLabels(data,((offset + 1) + data[offset]),target,recurse,limit);
						}
					} else {
						next=offset + 1;
					}
				}
			} else {
				next=offset + 1;
			}
		}
		return next;
	}

	/// <summary>
	/// MemberwiseClone makes a shallow copy, so the clone shares buffer, values and rawData with
	/// the original. Calling j on either one resets the cached field of both.
	/// </summary>
	public override object Clone() {
		object copy=MemberwiseClone();
		return copy;
	}
}}

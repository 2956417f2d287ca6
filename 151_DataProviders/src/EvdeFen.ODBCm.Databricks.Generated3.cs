  /// <summary>
  /// Carries a string link plus four 64-bit counters and copies them to and from an HVE in the same
  /// way TSparkArrowBatch does. Read takes field headers until a Stop tag and matches numbers 1 to
  /// 5, expecting String for FileLink and I64 for the other four. After the loop it throws HWR(1)
  /// if any of the five was not seen with its expected tag. Write always emits all five in number
  /// order, between the fw and gu calls, with the same names, tags and numbers that Read checks.
  /// </summary>
  [System.Serializable()]
  internal class TSparkArrowResultLink: DataProviders.HVW, DataProviders.HVV {
    private string _fileLink;
    private long _expiryTime;
    private long _startRowOffset;
    private long _rowCount;
    private long _bytesNum;

    public string FileLink {
      get {
        return _fileLink;
      }
      set {
        _fileLink = value;
      }
    }
    public long ExpiryTime {
      get {
        return _expiryTime;
      }
      set {
        _expiryTime = value;
      }
    }
    public long StartRowOffset {
      get {
        return _startRowOffset;
      }
      set {
        _startRowOffset = value;
      }
    }
    public long RowCount {
      get {
        return _rowCount;
      }
      set {
        _rowCount = value;
      }
    }
    public long BytesNum {
      get {
        return _bytesNum;
      }
      set {
        _bytesNum = value;
      }
    }
    public TSparkArrowResultLink() {
    }

    public void Read(DataProviders.HVE iprot) {
      // P is called before the try and O in the finally block, so O runs whether Read returns or
      // throws HWR. If P itself throws, O is not reached.
      iprot.P();
      
      try
      {
        // There is one flag per field, and it turns true only when its number arrives with the
        // right tag, because all five fields are required.
        bool isset_fileLink=false;
        bool isset_expiryTime=false;
        bool isset_startRowOffset=false;
        bool isset_rowCount=false;
        bool isset_bytesNum=false;
        
        iprot.gw();
        while (true)
        {
          DataProviders.HWM field = iprot.gS();
          if (field.i() == DataProviders.HWK.Stop) { 
            break;
          }
          
          switch (field.v())
          {
            case 1:
              if (field.i() == DataProviders.HWK.String) {
                // The String-tagged link is read with xp and written with gn, whereas
                // TSparkArrowBatch uses xc and go for its String-tagged byte array.
                this.FileLink = iprot.xp();
                isset_fileLink = true;
              } else { 
                // A wrong tag hands the field to HWp.v with that tag, and the flag stays false.
                DataProviders.HWp.v(iprot, field.i());
              }
              break;
            case 2:
              if (field.i() == DataProviders.HWK.I64) {
                this.ExpiryTime = iprot.xL();
                isset_expiryTime = true;
              } else { 
                DataProviders.HWp.v(iprot, field.i());
              }
              break;
            case 3:
              if (field.i() == DataProviders.HWK.I64) {
                this.StartRowOffset = iprot.xL();
                isset_startRowOffset = true;
              } else { 
                DataProviders.HWp.v(iprot, field.i());
              }
              break;
            case 4:
              if (field.i() == DataProviders.HWK.I64) {
                this.RowCount = iprot.xL();
                isset_rowCount = true;
              } else { 
                DataProviders.HWp.v(iprot, field.i());
              }
              break;
            case 5:
              if (field.i() == DataProviders.HWK.I64) {
                this.BytesNum = iprot.xL();
                isset_bytesNum = true;
              } else { 
                DataProviders.HWp.v(iprot, field.i());
              }
              break;
            // Unknown numbers, such as a sixth field, go to HWp.v and are not an error.
            default: 
              DataProviders.HWp.v(iprot, field.i());
              break;
          }
          iprot.gf();
        }
        iprot.gb();
        // The checks run in field order, so with several fields missing the exception comes from
        // the first check that fails. Every check passes the same argument 1 to HWR, so the
        // exception does not tell which field was absent.
        if (!isset_fileLink) {
          throw new DataProviders.HWR(1);
        }
        
        if (!isset_expiryTime) {
          throw new DataProviders.HWR(1);
        }
        
        if (!isset_startRowOffset) {
          throw new DataProviders.HWR(1);
        }
        
        if (!isset_rowCount) {
          throw new DataProviders.HWR(1);
        }
        
        if (!isset_bytesNum) {
          throw new DataProviders.HWR(1);
        }
      }
      finally
      {
        iprot.O();
      }
    }

    public void Write(DataProviders.HVE oprot) {
      oprot.P();
      
      try
      {
        DataProviders.HWq
 struc = new DataProviders.HWq("TSparkArrowResultLink");
        oprot.fw(struc);
        DataProviders.HWM
 field = new DataProviders.HWM();
        field.O("fileLink"); 
        field.i(DataProviders.HWK.String);
        field.v((short)(1));
        oprot.fb(field);
        // Every field is written with no condition, and none is guarded by an isset flag the way
        // the optional field in TSparkGetDirectResults is.
        oprot.gn(this.FileLink);
        oprot.ga();
        field.O("expiryTime"); 
        field.i(DataProviders.HWK.I64);
        field.v((short)(2));
        oprot.fb(field);
        oprot.gI(this.ExpiryTime);
        oprot.ga();
        field.O("startRowOffset"); 
        field.i(DataProviders.HWK.I64);
        field.v((short)(3));
        oprot.fb(field);
        oprot.gI(this.StartRowOffset);
        oprot.ga();
        field.O("rowCount"); 
        field.i(DataProviders.HWK.I64);
        field.v((short)(4));
        oprot.fb(field);
        oprot.gI(this.RowCount);
        oprot.ga();
        field.O("bytesNum"); 
        field.i(DataProviders.HWK.I64);
        field.v((short)(5));
        oprot.fb(field);
        oprot.gI(this.BytesNum);
        oprot.ga();
        oprot.gu();
        oprot.gk();
      }
      finally
      {
        oprot.O();
      }
    }


    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("TSparkArrowResultLink(");
      __sb.Append(", FileLink: ");
      // Append(string) adds nothing for a null FileLink. With FileLink "f" and all counters 0, the
      // text ends ", FileLink: f, ExpiryTime: 0, StartRowOffset: 0, RowCount: 0, BytesNum: 0)".
      __sb.Append(FileLink);
      __sb.Append(", ExpiryTime: ");
      __sb.Append(ExpiryTime);
      __sb.Append(", StartRowOffset: ");
      __sb.Append(StartRowOffset);
      __sb.Append(", RowCount: ");
      __sb.Append(RowCount);
      __sb.Append(", BytesNum: ");
      __sb.Append(BytesNum);
      __sb.Append(")");
      return __sb.ToString();
    }
  }

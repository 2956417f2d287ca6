  /// <summary>
  /// Holds a byte array and a row count and moves them to and from an HVE through Read and Write.
  /// Read takes field headers until one is tagged Stop, keeps the String-tagged field numbered 1
  /// and the I64-tagged field numbered 2, and throws HWR(1) unless both were kept. Write emits the
  /// same two fields in order, with the names, tags and numbers that Read checks.
  /// </summary>
  [System.Serializable()]
  internal class TSparkArrowBatch: DataProviders.HVW, DataProviders.HVV {
    private byte[] _batch;
    private long _rowCount;

    public byte[] Batch {
      get {
        return _batch;
      }
      set {
        _batch = value;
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
    public TSparkArrowBatch() {
    }

    public void Read(DataProviders.HVE iprot) {
      iprot.P();
      
      try
      {
        bool isset_batch=false;
        bool isset_rowCount=false;
        
        iprot.gw();
        while (true)
        {
          DataProviders.HWM field = iprot.gS();
          if (field.i() == DataProviders.HWK.Stop) { 
            break;
          }
          
          // Numbers other than 1 and 2 go to HWp.v and never cause a failure, and a repeated
          // number overwrites the earlier value.
          switch (field.v())
          {
            case 1:
              // A field whose number matches but whose tag differs goes to HWp.v and leaves its
              // flag false, so it still ends in HWR(1).
              if (field.i() == DataProviders.HWK.String) {
                this.Batch = iprot.xc();
                isset_batch = true;
              } else { 
                DataProviders.HWp.v(iprot, field.i());
              }
              break;
            case 2:
              if (field.i() == DataProviders.HWK.I64) {
                this.RowCount = iprot.xL();
                isset_rowCount = true;
              } else { 
                DataProviders.HWp.v(iprot, field.i());
              }
              break;
            default: 
              DataProviders.HWp.v(iprot, field.i());
              break;
          }
          iprot.gf();
        }
        iprot.gb();
        // Both checks run only after the loop has met Stop, and the O call in the finally block
        // still runs when either one throws.
        if (!isset_batch) {
          throw new DataProviders.HWR(1);
        }
        
        if (!isset_rowCount) {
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
 struc = new DataProviders.HWq("TSparkArrowBatch");
        oprot.fw(struc);
        // One HWM instance serves both fields, and its three setters run again before each fb
        // call, so each header carries its own name, tag and number.
        DataProviders.HWM
 field = new DataProviders.HWM();
        field.O("batch"); 
        field.i(DataProviders.HWK.String);
        field.v((short)(1));
        oprot.fb(field);
        oprot.go(this.Batch);
        oprot.ga();
        field.O("rowCount"); 
        field.i(DataProviders.HWK.I64);
        field.v((short)(2));
        oprot.fb(field);
        oprot.gI(this.RowCount);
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
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("TSparkArrowBatch(");
      __sb.Append(", Batch: ");
      // Append(object) writes the array's ToString, which is its type name and not its bytes, and
      // a null Batch adds nothing.
      __sb.Append((object)this.Batch);
      __sb.Append(", RowCount: ");
      __sb.Append(RowCount);
      __sb.Append(")");
      return __sb.ToString();
    }
  }

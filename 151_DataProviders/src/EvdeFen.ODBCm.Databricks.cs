/*
 * Holds a required row limit and an optional byte limit and exchanges them with an HVE. The
 * MaxBytes setter records presence in __isset.maxBytes, and Write and ToString include the byte
 * limit only when that flag is set. Read throws HWR(1) only when field 1 is missing.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Text;

  [Serializable()]
  internal class TSparkGetDirectResults: DataProviders.HVW, DataProviders.HVV {
    #region 'Properties'

    private long _maxRows;
    ///<summary>
    /// 
    ///<para>This field is required.</para>
    ///</summary> 
    public long MaxRows {
      get {
        return _maxRows;
      }
      set {
        _maxRows = value;
      }
    }

    private long _maxBytes;
    [Serializable()]
    public struct Isset {
      public bool maxBytes;
    }
    /// <summary>
    /// __isset is a public field, so a caller can clear maxBytes to drop field 2 from Write and
    /// ToString without changing _maxBytes.
    /// </summary>
    public Isset __isset;
    ///<summary>
    /// 
    ///<para>This field is optional.</para>
    ///</summary> 
    public long MaxBytes {
      get {
        return _maxBytes;
      }
      set {
        // Any assignment sets the flag, including 0, so MaxBytes = 0 is written as field 2 with
        // value 0 rather than left out.
        __isset.maxBytes = true;
        _maxBytes = value;
      }
    }
    #endregion

    public TSparkGetDirectResults() {
    }

    public TSparkGetDirectResults(long maxRows) : this() {
      this.MaxRows = maxRows;
    }

    public void Read(DataProviders.HVE iprot) {
      iprot.P();
      
      try
      {
        bool isset_maxRows=false;
        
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
              if (field.i() == DataProviders.HWK.I64) {
                this.MaxRows = iprot.xL();
                isset_maxRows = true;
              } else { 
                DataProviders.HWp.v(iprot, field.i());
              }
              break;
            case 2:
              if (field.i() == DataProviders.HWK.I64) {
                // The value is assigned through the property so that the flag is set. Nothing
                // clears the flag when field 2 is absent, so an object that is read again keeps an
                // earlier MaxBytes flagged.
                this.MaxBytes = iprot.xL();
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
        if (!isset_maxRows) {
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
 struc = new DataProviders.HWq("TSparkGetDirectResults");
        oprot.fw(struc);
        DataProviders.HWM
 field = new DataProviders.HWM();
        field.O("maxRows"); 
        field.i(DataProviders.HWK.I64);
        field.v((short)(1));
        oprot.fb(field);
        oprot.gI(this.MaxRows);
        oprot.ga();
        // After new TSparkGetDirectResults(100), Write sends only field 1 with 100. After MaxBytes
        // = 4096, it also sends field 2 with 4096.
        if (__isset.maxBytes) {
          field.O("maxBytes"); 
          field.i(DataProviders.HWK.I64);
          field.v((short)(2));
          oprot.fb(field);
          oprot.gI(this.MaxBytes);
          oprot.ga();
        }
        oprot.gu();
        oprot.gk();
      }
      finally
      {
        oprot.O();
      }
    }


    public override string ToString() {
      StringBuilder __sb = new StringBuilder("TSparkGetDirectResults(");
      __sb.Append(", MaxRows: ");
      __sb.Append(this.MaxRows);
      if (__isset.maxBytes) {
        __sb.Append(", MaxBytes: ");
        __sb.Append(MaxBytes);
      }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

using System;
using System.IO;
using System.Text;
#if NET462
using System.Security;
#endif
#if EF6
using System.Data.Entity;
#endif
#if EF6 || EFCORE
using System.ComponentModel.DataAnnotations.Schema;
#endif

namespace belmelia {
  #region Using

  #endregion

  internal class dlB : dKp { // class Internal EDI writer
    private int segmentSuffix; // 0 none, 1 CR, 2 LF, otherwise CRLF
    private int fileWriteMode;
    private bool wroteUna;
    private int level; // 0 none, 1 interchange, 2 group, 3 transaction
    private int savedLevel;
    private int groupCount;
    private int transactionCount;
    private int segmentCount;
    private int segmentIndex;
    private int elementIndex; // element index
    private int repeatIndex;
    private int componentIndex; // component index
    private bool insideElement;
    private AFx loopTags; // the loop tags
    private dlY currentSegment;
    private dlY interchangeSegment; // interchange part
    private dlY groupSegment; // group part
    private dlY transactionSegment; // transaction part
    private dFI transactionSchema; // transaction schema
    private bool includeUna; // include UNA
    private bool transactionOnly;
    private bool includeEmptyElements;
    private bool expandQualifierValues;
    private string controllingAgency; // the controlling agency
    private string encoding; // the output encoding
    private bool crossFieldValidation; // use cross field validation
    private bool fieldDatatypeValidation; // use field datatype validation
    private bool suppressBufferWriter;

    private string cascadeDestination = "";
    private string destinationPath = ""; // the destination of the message
    private dOA message = new dOA(); // used to holds the message
    private AFz writer = null; // the writer to use
    private bool ownsWriter = false; // we created our own writer, close it on dispose

    private dlI wrapper = null;
    private dUB nodeWriter = null;
    private bool closeStreamAfterInterchange = false;

    #region Constructor

    // Creates a new instance of the Edi Writer
    public dlB(Object owner, Object options) : base(options) {// Checks the type of the parameters 
      bool flag = owner == null || !(owner is dlI); // wrapper not null and a Ceo?   
      if (!flag) {
        wrapper = (dlI) owner;
      }
      Setup(); // set-up

      encoding = "ascii";
      includeUna = true;
      transactionOnly = false;
      includeEmptyElements = true;
      expandQualifierValues = false;
      controllingAgency = "UN";
      crossFieldValidation = false;
      fieldDatatypeValidation = false;
      closeStreamAfterInterchange = false;
      suppressBufferWriter = false;
    }
    #endregion Constructor

    public override void la(bool arg) { // DataInterface Virtual void Close
      try {
        bool flag = !arg;
        if (!flag) {
          Finish();
        }
      } catch (Exception) {
      }
    }

    public bool w() { // Bool CrossFieldValidationEnabled
      bool result = crossFieldValidation;
      return result;
    } // Bool CrossFieldValidationEnabled

    public void t(bool value) { // Bool CrossFieldValidationEnabled
      crossFieldValidation = value;
    } // Bool CrossFieldValidationEnabled

    public bool F() { // Bool FieldDatatypeValidationEnabled
      bool result = fieldDatatypeValidation;
      return result;
    } // Bool FieldDatatypeValidationEnabled

    public void L(bool value) { // Bool FieldDatatypeValidationEnabled
      fieldDatatypeValidation = value;
    } // Bool FieldDatatypeValidationEnabled	

    public int V() { // Int FileWriteMode
      int result = fileWriteMode;
      return result;
    } // Int FileWriteMode

    public void e(int value) { // Int FileWriteMode
      fileWriteMode = value;
      bool flag = fileWriteMode >= 0 && !(fileWriteMode > 2);
      if (!flag) {
        fileWriteMode = 0;
      }
    } // Int FileWriteMode

    public bool D() { // Bool TransactionOnly
      bool result = transactionOnly;
      return result;
    } // Bool TransactionOnly

    public void n(bool value) { // Bool TransactionOnly
      transactionOnly = value;
    } // Bool TransactionOnly

    public bool h() { // Bool IncludeEmptyElements
      bool result = includeEmptyElements;
      return result;
    } // Bool IncludeEmptyElements

    public void b(bool value) { // Bool IncludeEmptyElements
      includeEmptyElements = value;
    } // Bool IncludeEmptyElements

    public bool X() { // Bool ExpandQualifierValues
      bool result = expandQualifierValues;
      return result;
    } // Bool ExpandQualifierValues

    public void c(bool value) { // Bool ExpandQualifierValues
      expandQualifierValues = value;
    } // Bool ExpandQualifierValues

    public string e() { // String UNH2ControllingAgency
      string result = controllingAgency;
      return result;
    } // String UNH2ControllingAgency

    public void D(string value) { // String UNH2ControllingAgency
      controllingAgency = value;
    } // String UNH2ControllingAgency

    public string k() { // String Encoding
      string result = encoding;
      return result;
    } // String Encoding

    public void F(string value) { // String Encoding
      encoding = value;
    } // String Encoding

    public void s(string arg) { // String DestinationURL - Path/NonFile
      destinationPath = arg;
      wroteUna = false; // reset wrote UNA
    } // String DestinationURL - Path/NonFile

    public int n() { // Int SegmentSuffix
      int result = segmentSuffix;
      return result;
    } // Int SegmentSuffix

    public void X(int value) { // Int SegmentSuffix
      bool flag = !(level == 0);
      if (!flag) {
        segmentSuffix = value;
      }
    } // Int SegmentSuffix

    public bool r() { // Bool IncludeUNA
      bool result = includeUna;
      return result;
    } // Bool IncludeUNA

    public void A(bool value) { // Bool IncludeUNA
      includeUna = value;
    } // Bool IncludeUNA

    public void Y(bool arg) { // bool wroteUna
      wroteUna = arg;
    }

    public void G(bool arg) { // bool trimWhiteSpace
      dxO standardV;
      dxQ standardM;

      bool flag = base.r() != 2 || this.He() == null;
      if (!flag) {
        standardV = (dxO) this.He();
        standardV.F(arg);
      }
      flag = base.r() != 6 || this.He() == null;
      if (!flag) {
        standardM = (dxQ) this.He();
        standardM.p(arg);
      }
    }

    public bool b() { // bool closeStreamAfterInterchange
      bool result = closeStreamAfterInterchange;
      return result;
    }

    public void u(bool arg) { // bool closeStreamAfterInterchange
      closeStreamAfterInterchange = arg;
    }

    public void Z(bool arg) { // bool suppressBufferWriter
      suppressBufferWriter = arg;
    }

    public void i() { // void reset
      Setup();
    }

    // -------------------------------------------------------------------
    // the EdiWriter interface

    // Begins a new interchange
    public void Lt(string header) { // Virtual EdiVoid StartInterchange
      dxU standard = this.He(); // the standard
      dWA error = null;
      bool flag;

      CloseDocument(0); // close out any existing document data
      flag = !(base.r() == 6);
      if (!flag) {
        cascadeDestination = ((dxQ) standard).R;
      }

      try {
        Prepare();
        flag = base.r() == 2;
        if (!flag) {
          flag = this.Hc().i() != 0 || segmentSuffix != 0 || standard.fUQ() > 0;
          if (!flag) {
            throw new dWA(1010, "Suffix is required when segment delimiter is empty.");
          }
        }
        standard.faf(header); // write header
        flag = !includeUna || wroteUna;
        if (!flag) {
          wroteUna = true;
          WriteTag(standard.fUN());
        }

        level = 1; // stage one

        flag = !standard.fUd();
        if (!flag) {
          interchangeSegment = new dlY();
          standard.fad(interchangeSegment);
          StartSegment(interchangeSegment);
        }
        groupCount = 0;
      } catch (dWA ex) {
        error = ex;
      } finally {
        flag = error == null;
        if (!flag) {
          this.N(error.fIl(), error.fIK());
        }
      }
      flag = error == null;
      if (!flag) {
        throw error;
      }
    } // Virtual EdiVoid StartInterchange

    public void G() { // Virtual EdiVoid StartFunctionalGroup
      dWA error = null;
      dxU standard = this.He(); // the standard
      bool flag;

      CloseDocument(1); // close a functional group and other parts
      try {
        Prepare();

        flag = this.currentSegment == null || (level == 1 && base.r() == 5 && !(this.currentSegment.p() > 0));
        if (!flag) {
          WriteSegment();
        }
        level = 2;
        groupSegment = new dlY();
        standard.faP(groupSegment);
        StartSegment(groupSegment);

        transactionCount = 0; // reset functional group transaction count
        groupCount++;
      } catch (dWA ex) {
        error = ex;
      } finally {
        flag = error == null;
        if (!flag) {
          this.N(error.fIl(), error.fIK());
        }
      }
      flag = error == null;
      if (!flag) {
        throw error;
      }
    } // Virtual EdiVoid StartFunctionalGroup

    // Starts a new transaction inside a functional group
    public void LL(string transactionType) { // Virtual EdiVoid StartTransaction
      dWA error = null;
      dxU standard = this.He(); // the standard
      CloseDocument(2); // close a transaction and other parts
      string text;
      bool flag;

      try {
        Prepare();

        flag = this.currentSegment == null || (level == 1 && base.r() == 5 && !(this.currentSegment.p() > 0));
        if (!flag) {
          WriteSegment();
        }

        // Find the schema for the transaction
        this.transactionSchema = this.HM(transactionType);
        flag = !(this.transactionSchema == null);
        if (!flag) {
          text = "Could not find schema for transaction set " + transactionType;
          this.N(1005, text);
        }

        // Write the transaction header
        this.savedLevel = this.level; // save level
        this.level = 3;
        flag = !standard.fUv();
        if (!flag) {
          this.transactionSegment = new dlY();

          // Use the controlling agency for the message header
          flag = !(standard.fUW() == 1);
          if (!flag) {
            ((dxv) standard).u(this.e());
          }
          else {
            flag = !(standard.fUW() == 2);
            if (!flag) {
              ((dxO) standard).k(this.e());
            }
          }
          standard.NQ(this.transactionSchema, transactionType, this.transactionSegment);
          StartSegment(this.transactionSegment);
          segmentCount = 1;
        }
        else {
          segmentCount = 0;
        }
        transactionCount++; // transaction count
        loopTags = new AFx(); // make sure it's empty

      } catch (dWA ex) {
        error = ex;
      } finally {
        flag = error == null;
        if (!flag) {
          this.N(error.fIl(), error.fIK());
        }
      }

      flag = error == null;
      if (!flag) {
        throw error;
      }
    } // Virtual EdiVoid StartTransaction

    public void w(string tag, string name, string label, bool force) { // Virtual EdiVoid StartElement
      // Check all the preconditions
      bool flag = !tag.Equals("TA1");
      if (!flag) {
        flag = this.level == 1;
        if (!flag) {
          throw dxT.t(
            "Cannot create a new TA1 segment before creating a interchange first.");
        }
      }
      else {
        flag = this.level == 3 ? true : force;
        if (!flag) {
          throw dxT.t(
            "Cannot create a new segment before creating a transaction first.");
        }
      }

      flag = this.currentSegment == null;
      if (!flag) {
        WriteSegment(); // write the existing segment first
      }
      flag = transactionSchema == null;
      if (!flag) {
        dFA schema = transactionSchema.c(tag); // look up the existing schema using a hash

        // Look up the schema from the specific standard
        flag = !(schema == null);
        if (!flag) {
          schema = this.He().faS(tag);
        }

        // Oops, cannot find the schema for the standard/transaction...
        flag = !(schema == null);
        if (!flag) {
          throw dxT.n(tag);
        }

        dlY segment = new dlY();
        segment.t(schema);
        flag = dxT.e(name);
        if (!flag) {
          segment.n(name);
        }
        flag = dxT.e(label);
        if (!flag) {
          segment.b(label);
        }
        StartSegment(segment);
      }
      else {
        dlY segment = new dlY();
        segment.n(dxT.e(name) ? tag : name);
        flag = dxT.e(label);
        if (!flag) {
          segment.b(label);
        }
        StartSegment(segment);
      }
      this.segmentCount++;
    } // Virtual EdiVoid StartElement

    // Writes a TA1 segment at the current position
    public void yw() { // Virtual void WriteTA1
      WriteSegment(); // write the current TA1/element
    } // void WriteTA1

    public void yF() { // Virtual EdiVoid EndTransaction
      WriteSegment(); // write last element
      dxU standard = this.He(); // the standard

      bool flag = !(this.level == 3 && standard.fUE());
      if (!flag) {
        this.segmentCount++;
        this.currentSegment = new dlY();
        standard.aC(this.transactionSchema, this.transactionSegment, this.currentSegment, this.segmentCount);
        WriteSegment();
      }

      this.transactionSchema = null;
      this.transactionSegment = null;

      flag = !(this.D());
      if (!flag) {
        this.level = 0;
        this.Finish(); // exit the interchange
      }
      else {
        this.level = this.savedLevel;
      }
    } // Virtual EdiVoid EndTransaction

    public void yV() { // Virtual EdiVoid EndFunctionalGroup
      WriteSegment(); // write last element
      bool flag = !(this.level == 3);
      if (!flag) {
        yF();
      }

      flag = this.level == 2;
      if (!flag) {
        throw dxT.t("There is no open functional group");
      }

      dxU standard = this.He(); // the standard
      flag = (standard.fUW() == 5);
      if (!flag) {
        this.currentSegment = new dlY();
        standard.NB(groupSegment, this.currentSegment, transactionCount);
        WriteSegment();
      }
      this.level = 1;
      groupSegment = null;
    } // Virtual EdiVoid EndFunctionalGroup

    public void yD() { // Virtual EdiVoid EndInterchange
      WriteSegment(); // write last element
      bool flag = !(this.level == 2);
      if (!flag) {
        yV();
      }
      else {
        flag = !(this.level == 3);
        if (!flag) {
          flag = !(this.savedLevel == 2);
          if (!flag) {
            yV();
          }
          else {
            yF();
          }
        }
      }
      dxU standard = this.He(); // the standard
      flag = this.level != 1 || !standard.fUP();
      if (!flag) {
        this.currentSegment = new dlY();
        standard.NO(interchangeSegment, this.currentSegment, groupCount == 0 ? transactionCount : groupCount);
        WriteSegment();
      }
      this.level = 0;
      interchangeSegment = null;

      Finish();
    } // Virtual EdiVoid EndInterchange

    // Writes a string to the current element
    public void X(string value, bool previous) { // Virtual EdiVoid WriteElementString
      int index = previous ? elementIndex - 1 : elementIndex;
      dlv ele = null;

      bool flag = index >= this.currentSegment.p();
      if (!flag) {
        ele = this.currentSegment.s(index);
      }

      flag = !(ele == null);
      if (!flag) {
        this.currentSegment.LW(index);
        ele = this.currentSegment.s(index);
      }
      ele.F(value);
    } // Virtual EdiVoid WriteElementString

    public void LP(string arg) { // Virtual EdiVoid StartLoop
      string tag;

      bool flag = this.level == 3;
      if (!flag) {
        throw dxT.t(
          "Cannot start a loop before creating a transaction first.");
      }

      flag = this.currentSegment == null;
      if (!flag) {
        WriteSegment(); // write the current segment
      }

      loopTags.Add(arg); // set stack
      flag = base.r() != 2 || s(arg, "*") == 0;
      if (!flag) {
        tag = "<" + arg + " type=\"Loop\">";
        WriteTag(tag);
      }

      flag = base.r() != 6 || s(arg, "*") == 0;
      if (!flag) {
        nodeWriter.NX(); // node
        nodeWriter.r(cascadeDestination, "Loop", 2);
        nodeWriter.Bp(arg);
        nodeWriter.Ns();
      }
    } // Virtual EdiVoid StartLoop

    public void yh() { // Virtual EdiVoid EndLoop
      string tag;
      bool flag = !(loopTags.Count == 0);
      if (!flag) {
        throw dxT.t("No loop need to end.");
      }

      flag = this.currentSegment == null;
      if (!flag) {
        WriteSegment(); // write the current segment
      }

      tag = (string) IWc.A(loopTags);
      loopTags.RemoveAt(loopTags.Count - 1); // remove the last element
      flag = base.r() != 2 || s(tag, "*") == 0;
      if (!flag) {
        WriteTag("</" + tag + ">");
      }
      flag = base.r() != 6 || s(tag, "*") == 0;
      if (!flag) {
        nodeWriter.NL(); // element                
        nodeWriter.NF();
      }
    } // Virtual EdiVoid EndLoop

    public void LW(string value) { // Virtual EdiVoid WriteComponentString
      EnsureSegment();
      yX();
      this.currentSegment.b(elementIndex, value);
      ye();
    } // Virtual EdiVoid WriteComponentString

    public void yX() { // Virtual EdiVoid StartComponent
      EnsureSegment();
      dKW ele;

      bool flag = !insideElement;
      if (!flag) {
        ye();
      }
      ele = this.currentSegment.u(elementIndex);
      flag = ele != null || this.currentSegment.b() == null;
      if (!flag) {
        throw new dWA(1010, "Transaction schema does not include a data element at position " + elementIndex);
      }

      repeatIndex = -1;
      this.componentIndex = -1;
      insideElement = true;
    } // Virtual EdiVoid StartComponent

    public void ye() { // new EndElement
      EnsureSegment();
      bool flag = !insideElement;
      if (!flag) {
        elementIndex++;  // begin next element in segment
        insideElement = false;
      }
    } // new EndElement				

    // Starts a repetition of the current or previous element
    public void yk() { // Virtual EdiVoid StartRepeat
      EnsureSegment();
      dxU standard = this.He();
      dlv ele;

      bool flag = standard.fUS();
      if (!flag) {
        throw new dWA(1010,
          "The current EDI standard/version does not support repeatable elements.");
      }
      flag = !(this.Hc().j() == '\0');
      if (!flag) {
        throw new dWA(1010,
          "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
      }

      flag = !insideElement; // if we're in the middle of an element, keep going
      if (flag) {
        elementIndex--;  // step back to the previous element
      }
      ele = this.currentSegment.s(elementIndex);
      ele.oa();
      repeatIndex = -1;
      this.componentIndex = -1;
    } // Virtual EdiVoid StartRepeat

    public void LR(string value) { // Virtual EdiVoid WriteChar
      EnsureSegment();
      bool inside = insideElement;
      if (!inside) {
        throw new dWA(1010, "StartElement must be called before calling WriteComponentString.");
      }
      this.currentSegment.F(elementIndex, (repeatIndex = repeatIndex + 1), value);
      this.componentIndex = -1;
    } // Virtual EdiVoid WriteChar

    public void Le(string arg) { // Virtual EdiVoid WriteComponentChar
      EnsureSegment();
      bool inside = insideElement; // bool IsInsideElement
      if (!inside) {
        throw new dWA(1010,
          "StartElement must be called before calling WriteComponentString.");
      }

      this.currentSegment.c(elementIndex, repeatIndex, (this.componentIndex = this.componentIndex + 1), arg);
    } // Virtual EdiVoid WriteComponentChar

    public void LO(bool start) { // Virtual EdiVoid WriteGroupTag
      string tag;
      bool flag = !(base.r() == 2);
      if (!flag) {
        flag = this.currentSegment == null || !(this.currentSegment.p() > 0);
        if (!flag) {
          WriteSegment(); // write the current segment first
        }
        tag = "<" + (start ? "FunctionalGroup" : "/FunctionalGroup") + ">";
        WriteTag(tag);
      }
    } // Virtual EdiVoid WriteGroupTag		

    // Gets or sets a property by its qualified name // Virtual String SetPropImpl
    protected internal override string lS(IMe ediProp) {
      string result = "";
      if (ediProp.i("ElementDelimiter")) {
        if (ediProp.D()) {
          result = "" + yi();
        }
        else {
          Lb(this.Hc(ediProp));
        }
      }
      else if (ediProp.i("SegmentDelimiter")) {
        if (ediProp.D()) {
          result = "" + yG();
        }
        else {
          LJ(this.F(ediProp, true));
        }
      }
      else if (ediProp.i("ComponentDelimiter")) {
        if (ediProp.D()) {
          result = "" + yb();
        }
        else {
          Ln(this.Hc(ediProp));
        }
      }
      else if (ediProp.i("ReleaseChar")) {
        if (ediProp.D()) {
          result = "" + wy();
        }
        else {
          Lm(this.Hc(ediProp));
        }
      }
      else if (ediProp.i("RepetitionChar")) {
        if (ediProp.D()) {
          result = "" + wm();
        }
        else {
          LI(this.Hc(ediProp));
        }
      }
      else if (ediProp.i("IncludeUNA")) {
        if (ediProp.D()) {
          result = "" + r();
        }
        else {
          A(ediProp.M());
        }
      }
      else if (ediProp.i("EdifactSyntaxVersion")) {
        if (ediProp.D()) {
          result = GetEdifactVersion();
        }
        else {
          SetEdifactVersion(ediProp.o());
        }
      }
      else if (ediProp.i("SegmentSuffix")) {
        if (ediProp.D()) {
          result = "" + n();
        }
        else {
          X(ediProp.w());
        }
      }
      else if (ediProp.i("encoding")) {
        if (ediProp.D()) {
          result = k();
        }
        else {
          F(ediProp.o());
        }
      }
      else if (ediProp.i("CloseStreamAfterInterchange")) {
        if (ediProp.D()) {
          result = "" + b();
        }
        else {
          u(ediProp.M());
        }
      }
      else if (ediProp.i("CrossFieldValidationEnabled")) {
        if (ediProp.D()) {
          result = "" + w();
        }
        else {
          t(ediProp.M());
        }
      }
      else if (ediProp.i("FieldDatatypeValidationEnabled")) {
        if (ediProp.D()) {
          result = "" + F();
        }
        else {
          L(ediProp.M());
        }
      }
      else if (ediProp.i("TransactionOnly")) {
        if (ediProp.D()) {
          result = "" + D();
        }
        else {
          n(ediProp.M());
        }
      }
      else if (ediProp.i("IncludeEmptyElements")) {
        if (ediProp.D()) {
          result = "" + this.h();
        }
        else {
          b(ediProp.M());
        }
      }
      else if (ediProp.i("ExpandQualifierValues")) {
        if (ediProp.D()) {
          result = "" + this.X();
        }
        else {
          this.c(ediProp.M());
        }
      }
      else if (ediProp.i("UNH2ControllingAgency")) {
        if (ediProp.D()) {
          result = this.e();
        }
        else {
          D(ediProp.o());
        }
      }
      else {
        result = base.lS(ediProp);
      }
      return result;
    } // Virtual String SetPropImpl

    // Writes the given reference into the current segment
    public void F(dlv reference, string value) { // new Sub WriteURefFrom
      dFA schema = this.currentSegment.b();
      dKW qualifier = reference.lh();
      dKW element;
      int repeats;
      dKG components;
      dKz component;
      bool composite;
      dKz subComponent;

      bool flag = qualifier == null || schema == null;
      if (!flag) {
        element = this.currentSegment.u(elementIndex);
        while (!element.fIW(qualifier)) {
          elementIndex++;  // doesn't work for repeats
          flag = elementIndex < schema.p();
          if (!flag) {
            // Transaction doesn't include ref qualifier
            throw dxT.n(reference.h());
          }
          element = this.currentSegment.u(elementIndex);
        }
      }

      flag = !reference.lq();
      if (!flag) {
        repeats = reference.lo();
        flag = repeats <= 0;
        if (!flag) {
          yX();
          for (int k = 0; k < repeats; k++) {
            reference.e(k);
            if (k > 0) {
              yk();
            }
            components = reference.c();
            flag = components != null && components.e() > 0;
            if (!flag) {
              LR(reference.Z());
            }
            else {
              for (int j = 0; j < components.e(); j++) {
                component = components.r(j);
                composite = component.fal();

                LR(composite ? "" : component.fam());
                if (composite) {
                  flag = component.faK() > 0;
                  if (!flag) {
                    Le(component.fam());
                  }
                  else {
                    for (int i = 0; i < component.e(); i++) {
                      subComponent = component.r(i);
                      Le(subComponent.fam());
                    }
                  }
                }
              }
            }
          }
          ye(); // finish the element after the repeats
        }
        else {
          yX();
          components = reference.c();
          flag = components != null && components.e() > 0;
          if (!flag) {
            LR(reference.Z());
          }
          else {
            for (int j = 0; j < components.e(); j++) {
              component = components.r(j);
              composite = component.fal();

              LR(composite ? "" : component.fam());
              if (composite) {
                flag = component.faK() > 0;
                if (!flag) {
                  Le(component.fam());
                }
                else {
                  for (int i = 0; i < component.e(); i++) {
                    subComponent = component.r(i);
                    Le(subComponent.fam());
                  }
                }
              }
            }
          }
          ye();
        }
      }
      else {
        repeats = reference.lo();
        flag = repeats <= 0;
        if (!flag) {
          for (int k = 0; k < repeats; k++) {
            reference.e(k);
            if (k > 0) {
              yk();
            }

            LW(reference.Z());
          }
        }
        else {
          LW(reference.Z());
        }
      }

      X(value, true);
    } // new Sub WriteURefFrom				

    // internal function to set-up this class
    private void Setup() {
      segmentSuffix = 0;
      fileWriteMode = 0;
      wroteUna = false; // unwrote UNA
      this.savedLevel = 0;
      transactionSchema = null;
      loopTags = null;

      destinationPath = "";
      message.G();
      base.A(0);

      BackOut(); // back out of the document
      bool flag = writer == null;
      if (!flag) {
        try {
          writer.ffC(); // try to close
        } catch (IOException) {
          // ignore        
        }
        writer = null;
      }

      nodeWriter = new dUB(wrapper, egi);
    } //	End Sub Reset

    // internal function to back-up everything
    private void BackOut() {
      level = 0;
      segmentIndex = 0;
      segmentCount = 0;
      groupCount = 0;
      transactionCount = 0;
      currentSegment = null;
      groupSegment = null;
      interchangeSegment = null;
      transactionSegment = null;
      elementIndex = 0;
      repeatIndex = 0;
      componentIndex = 0;
      insideElement = false;
    } // End Sub BackOut

    // Returns the current component delimiter // char Control
    protected internal char yb() {
      char result = this.Hc().s();
      return result;
    } // char Control

    // Sets the current component delimiter // void Control
    protected internal void Ln(char value) {
      bool flag = !(level == 0);  // prevents writing from inside doc
      if (!flag) {
        this.Hc().e(value);
      }
    } // EDI void Control

    // Returns the element delimiter char // char ElementDelimiter
    protected internal char yi() {
      char result = this.Hc().k();
      return result;
    } // char ElementDelimiter

    // Sets the element delimiter char // void ElementDelimiter
    protected internal void Lb(char value) {
      bool flag = !(level == 0);  // prevents writing from inside doc
      if (!flag) {
        this.Hc().c(value);
      }
    } // void ElementDelimiter

    // Returns the current segment delimiter char // char SegDelim
    protected internal char yG() {
      char result = this.Hc().i();
      return result;
    } // char SegDelim

    // Sets the current segment delimiter char // void SegDelim
    protected internal void LJ(char value) {
      bool flag = !(level == 0);  // prevents writing from inside doc
      if (!flag) {
        this.Hc().V(value);
      }
    } // void SegDelim

    // Returns the current repetition char // char Repeater
    protected internal char wm() {
      char result = this.Hc().j();
      return result;
    } // char Repeater

    // Sets the current repetition char // void Repeater
    protected internal void LI(char value) {
      bool flag = !(level == 0);  // prevents writing from inside doc
      if (!flag) {
        this.Hc().s(value);
      }
    } // void Repeater

    // Returns the current release char // char Releaser
    protected internal char wy() {
      char result = this.Hc().q();
      return result;
    } // char Releaser

    // Sets the current release char // void Releaser
    protected internal void Lm(char value) {
      bool flag = !(level == 0);  // prevents writing from inside doc
      if (!flag) {
        this.Hc().t(value);
      }
    } // void Releaser

    // Returns the edifact syntx version id // string EdifactVersion
    private string GetEdifactVersion() {
      string result;
      bool flag = !(base.r() == 1);
      if (!flag) {
        result = ((dxv) this.He()).n();
      }
      else {
        result = "1";
      }
      return result;
    } // string EdifactVersion

    // Sets the edifact syntx version id // void EdifactVersion
    private void SetEdifactVersion(string value) {
      bool flag = !(base.r() == 1);
      if (!flag) {
        ((dxv) this.He()).c(value);
      }
    } // void EdifactVersion

    // internal function to prepare the the writer
    private void Prepare() {
      bool flag = !(level == 0);
      if (flag) {
        return;
      }

      // check if the file exists first
      flag = destinationPath.Length <= 0 || V() != 0 || !dxT.F(destinationPath);
      if (!flag) {
        throw new dWA(306, "File \"" + destinationPath
          + "\" exists and FileWriteMode is not set to overwrite or append.");
      }

      // maybe they haven't called interchange start or reset?
      BackOut();
      ownsWriter = false; // not ours until we open it

      // Be careful here - if it is already open we should keep it open
      flag = !(writer == null);
      if (!flag) {
        // Open the destination file or an in-memory writer
        flag = destinationPath.Length > 0;
        if (!flag) {
          flag = suppressBufferWriter;
          if (!flag) {
            writer = new IWp(); // dummy writer
          }
        }
        else {
          try {
            writer = new INH(destinationPath, V() == 2);
          } catch (FileNotFoundException ex) {
            throw new dWA(306, "An I/O exception has occurred: " + dWA.F(ex));
          }
        }

        ownsWriter = true;
      }
      else {
        ownsWriter = closeStreamAfterInterchange;
      }
    } //  End Sub Prepare

    // Finishes IO up to and including sending to the transport
    private void Finish()  {
      // Make sure last elements are written out
      CloseDocument(0);
      try {
        bool flag = writer == null;
        if (!flag) {
          writer.fff(); // send it

          flag = !ownsWriter;
          if (!flag) {
            // keep the buffered message before closing
            flag = !(writer is IWp);
            if (!flag) {
              message.r(((IWp) writer).M());
            }
            writer.ffC(); // close it
            writer = null;
          }
        }
      } catch (IOException) {
        throw new dWA(306, "Error writing data.");
      }
    } // End Sub Finish	

    // closes up the standard and sends it to the transport layer
    private void CloseDocument(int target) {
      while (this.level > target) {
        CloseBlock();
      }
    } // End Sub CloseDoc					

    // makes sure a segment has been started
    private void EnsureSegment() { // void EnsureSegment
      bool flag = !(this.currentSegment == null);
      if (!flag) {
        throw new dWA(1010,
          "A new segment must be started before writing elements or components to it.");
      }
    } // void EnsureSegment				

    // closes out the a document block
    private void CloseBlock() { // Sub CloseBlock
      // First, write out the current element, if any
      WriteSegment();

      switch (this.level) {
        case 1:
          yD();
          break;
        case 2:
          yV();
          break;
        case 3:
          yF();
          break;
      }
    } // End Sub CloseBlock

    // Sends the current segment
    private void WriteSegment() {  // new Sub WriteSegment    
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      string suffix = "";
      dxO standardV = null;
      dxQ standardM = null;
      int mode = 0;

      try {

        bool flag = this.currentSegment == null;
        if (!flag) {
          PrepareTags(); // prepare the header tags

          flag = this.c() == 0;
          if (!flag) {
            // validate the segment
            this.currentSegment.D(F());
            this.currentSegment.u(this, true);

            flag = !this.w();
            if (!flag) {
              this.currentSegment.LR(this);
            }
          }

          flag = !(base.r() == 2);
          if (!flag) {
            flag = !(segmentSuffix == 1);
            if (!flag) {
              suffix = "\r";
            }
            else {
              flag = !(segmentSuffix == 2);
              if (!flag) {
                suffix = "\n";
              }
              else {
                flag = segmentSuffix == 0;
                if (!flag) {
                  suffix = "\r\n";
                }
              }
            }
            standardV = (dxO) this.He();
            standardV.w(this.HA());
            standardV.q(this.currentSegment, suffix, this.h(), this.X(), builder);
          }
          else {
            flag = !(base.r() == 6); // cascade
            if (!flag) {
              standardM = (dxQ) this.He();
              standardM.i(this.currentSegment, this.h(), this.X(),
                builder, nodeWriter);
            }
            else {
              bool plain;
              if (base.r() == 5) { // batch header segments are written differently
                plain = this.level != 1 || 
                  !dxT.D(this.currentSegment.X(), "FHS");
                if (plain) {
                  plain = this.level != 2 || 
                    !dxT.D(this.currentSegment.X(), "BHS");
                  if (plain) {
                    plain = this.level != 3 || 
                      !dxT.D(this.currentSegment.X(), "MSH");
                  }
                }
              }
              else {
                plain = true;
              }
              flag = plain;
              if (!flag) {
                mode = 1;
              }
              this.currentSegment.b(this.Hc(), mode, this.h(), builder);
            }
          }
          byte[] data = IMF.qb(builder.ToString(), this.k());

          // Write the string
          flag = this.writer == null;
          if (!flag) {
            this.writer.HQ(data);
          }

          Lv(data);
          this.currentSegment = null;

          flag = base.r() == 6; // cascade writes its own
          if (!flag) {
            NewLine(); // write cr/lf
          }
        }
      } catch (IOException ex) {
        throw dxT.pe(ex);
      }
      finally {
        this.currentSegment = null;
        elementIndex = 0;
        repeatIndex = -1;
        this.componentIndex = -1;
      }
    } // new Sub WriteSegment

    private void PrepareTags() {
      bool flag = (this.currentSegment != interchangeSegment && this.currentSegment != groupSegment && this.currentSegment != transactionSegment);
      if (!flag) {
        this.He().fav(this.currentSegment); // prepare tags before
      }
    }

    // internal function to start writing a logical segment
    private void StartSegment(dlY segment) {
      this.currentSegment = segment;
      this.componentIndex = -1;
      repeatIndex = -1;
      elementIndex = 0;
      insideElement = false;
      segment.L(segmentIndex++);
    } // Sub StartSegment

    // writes an EDI tag for the current standard
    private void WriteTag(string tag) {
      byte[] data = IMF.qb(tag, this.k());
      WriteBytes(data, 0, data.Length);
    } // Sub WriteTag

    // writes raw bytes followed by a line break
    private void WriteBytes(byte[] data, int offset, int count) {
      try {
        bool flag = data == null || !(count > 0);
        if (!flag) {
          flag = this.writer == null;
          if (!flag) {
            this.writer.UU(data, offset, count);
          }

          Lv(data);
          NewLine(); // write cr/lf
        }
      } catch (IOException ex) {
        throw dxT.pe(ex);
      }
    } // Sub WriteBytes

    // writes a cr/lf
    private void NewLine() {
      byte[] data = null;
      bool flag = !(segmentSuffix == 1);
      if (!flag) {
        data = IMF.qb("\r", this.k());
      }
      else {
        flag = !(segmentSuffix == 2);
        if (!flag) {
          data = IMF.qb("\n", this.k());
        }
        else {
          flag = segmentSuffix == 0;
          if (!flag) {
            data = IMF.qb("\r\n", this.k());
          }
        }
      }

      flag = data == null;
      if (!flag) {
        flag = this.writer == null;
        if (!flag) {
          this.writer.HQ(data);
        }
        Lv(data);
      }
    } // Sub NewLine

    public override void N(int code, string text) { // void DebugWriteMessage
      bool flag = wrapper == null;
      if (!flag) {
        wrapper.N(code, text);
      }
    } // void DebugWriteMessage

    public override void g(int code, string text, int size, string first, string second, string third, string fourth, int count, int bufferPercent, int totalPercent) {
      this.K(code, text, size, first, third, fourth, count);
    } // void DebugWriteTimerMessage

    public virtual void K(int code, string text, int size, string first, string second, string third, int count) { // void DebugWriteTimerMessage
      bool flag = wrapper == null;
      if (!flag) {
        wrapper.O(code, text, size, first, second, third, count);
      }
    } // void DebugWriteTimerMessage

    public virtual void Lv(byte[] arg) { // bytes DebugWriteTraffic
      bool flag = wrapper == null;
      if (!flag) {
        wrapper.fIx(arg);
      }
    } // bytes DebugWriteTraffic
  } // class Legacy Edi ceo
} // Name Space

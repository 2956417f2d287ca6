using System;
using System.Security;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace QueryRewriting
{
  internal class XmlTransformTask : XmlNamespaceFilter, ITransformOutput
  {
    protected internal bool PreserveWhitespace;
    protected internal bool NormalizeLineEndings;
    protected internal bool ReadFromProgressEvent;
    protected internal bool ReachedEnd;
    protected internal bool WriteToProgressEvent;
    protected internal bool IsComplete;
    protected internal int LogLevel;
    protected internal long BytesRead;
    protected internal int ProgressValue;
    protected internal int ProgressStart;
    protected internal int ProgressEnd;

    public virtual void LogMessage(string y)
    {
    }

    public virtual void ReportProgress(long y, int ab, int ad, bool[] ah)
    {
    }

    public bool GetInputFile() => this.PreserveWhitespace;

    public void SetPreserveWhitespace(bool y) => this.PreserveWhitespace = y;

    public bool GetOutputFile() => this.NormalizeLineEndings;

    public void SetNormalizeLineEndings(bool y) => this.NormalizeLineEndings = y;

    public bool GetReadFromProgressEvent() => this.ReadFromProgressEvent;

    public void SetReadFromProgressEvent(bool y) => this.ReadFromProgressEvent = y;

    public bool GetWriteToProgressEvent() => this.WriteToProgressEvent;

    public void SetWriteToProgressEvent(bool y) => this.WriteToProgressEvent = y;

    public bool GetReachedEnd() => this.ReachedEnd;

    public void SetReachedEnd(bool y) => this.ReachedEnd = y;

    public bool GetIsComplete() => this.IsComplete;

    public void SetIsComplete(bool y) => this.IsComplete = y;

    public int GetLogLevel() => this.LogLevel;

    public void GetNodeAt(int y) => this.LogLevel = y;

    public long GetBytesRead() => this.BytesRead;

    public void SetBytesRead(long y) => this.BytesRead = y;

    public int GetProgressStart() => this.ProgressStart;

    public void SetProgressStart(int y) => this.ProgressStart = y;

    public int GetProgressEnd() => this.ProgressEnd;

    public void SetProgressEnd(int y) => this.ProgressEnd = y;

    public void LogAtLevel(string y, int ab)
    {
      if (ab > this.LogLevel)
        return;
      this.LogMessage(y);
    }

    public void UpdateProgress(long y, int ab, int ad, int ah, int ak, bool[] am)
    {
      this.BytesRead = y;
      this.ProgressStart = ab;
      this.ProgressEnd = ad;
      this.ProgressValue = this.ProgressStart + (this.ProgressEnd - this.ProgressStart) * ah / 100;
      this.ReportProgress(this.BytesRead, this.ProgressValue, ak, am);
    }

    public void SetProgressValue(int y, int ab, bool[] ad)
    {
      this.ProgressValue = y;
      this.ReportProgress(this.BytesRead, this.ProgressValue, ab, ad);
    }

    public void ReportBytesProgress(long y, int ab, bool[] ad) => this.ReportProgress(y, this.ProgressValue, ab, ad);

    public void SetInputSource(string y) => this.SetInputXml(y);

    public string GetTransformedText() => ((XmlStreamProcessor) this).GetInputXml();

    public void SetOutputSource(string y) => this.SetOutputXml(y);

    protected internal void GetInputXml()
    {
      try
      {
        if (this.InputStream != null && this.InputStream.VKV() > 0)
        {
          ((ProcessorBase) this).W("Input source is a stream. There are " + (object) this.InputStream.VKV() + " available bytes.");
          return;
        }
      }
      catch (Exception ex)
      {
      }
      if (this.A(((XmlStreamProcessor) this).GetInputFile()) > 0)
        ((ProcessorBase) this).W(this.Oj("Input file is: ", ((XmlStreamProcessor) this).GetInputFile()));
      else if (this.A(((XmlStreamProcessor) this).GetInputXml()) > 0)
      {
        ((ProcessorBase) this).W("Input XML is:");
        ((ProcessorBase) this).W(((XmlStreamProcessor) this).GetInputXml());
        ((ProcessorBase) this).W("End of Input XML.");
      }
    }

    private void ApplyTransform(string y, string ab, string ad, string ah, TextBuffer ak) => this.AppendEscapedValue(y, ab, ad, ah, ak);

    public void AppendEscapedValue(string y, string ab, string ad, string ah, TextBuffer ak)
    {
      bool flag = this.A(y) < 256 && this.j(y, "<", 0) < 0;
      CanonicalWriter writer = new CanonicalWriter();
      writer.L(ab, ad, this.PreserveWhitespace, this.NormalizeLineEndings, ah);
      if (flag)
        writer.j(y);
      else
        writer.W(y, true);
      ak.k(writer.B());
    }

    public override void Reset()
    {
      base.Reset();
      this.PreserveWhitespace = false;
      this.NormalizeLineEndings = true;
      this.ReadFromProgressEvent = false;
      this.WriteToProgressEvent = false;
      this.IsComplete = false;
      this.ReachedEnd = false;
      this.LogLevel = 1;
      this.BytesRead = 0L;
      this.ProgressValue = 0;
      this.ProgressStart = 0;
      this.ProgressEnd = 0;
      ((ProcessorBase) this).L((ITransformOutput) this);
    }

    public virtual void GetOutputXml()
    {
    }

    private void ParseTransformOptions(TextBuffer y, TextBuffer ab, TextBuffer ad)
    {
      StringList parts = new StringList();
      y.v();
      ab.v();
      this.N(this.hvu.L(), ",", parts);
      if (parts.k() == 0)
        throw new As4Exception(602, "Transform type must not be empty");
      y.k(parts.E(0));
      if (parts.k() > 1)
        ab.k(parts.E(1));
      if (parts.k() <= 2)
        return;
      ad.k(parts.E(2));
    }

    public XmlTransformTask(object y, object ab)
      : base(y, ab)
    {
      try
      {
        this.Reset();
      }
      catch (As4Exception ex)
      {
      }
    }

    protected internal override string GetOption(ConfigReader2 y)
    {
      if (y.k("Transform") && !y.q())
      {
        TextBuffer ab = new TextBuffer();
        TextBuffer ad = new TextBuffer();
        TextBuffer ah = new TextBuffer();
        this.ParseTransformOptions(ab, ad, ah);
        if (ab.q() == 0)
          throw new As4Exception(602, "Transform type must not be empty");
        this.G(ab.L(), ab);
        this.ApplyTransform(y.k(), ab.L(), ad.L(), ah.L(), this.hvt);
        return this.hvt.L();
      }
      if (y.k("TransformOptions"))
      {
        if (y.q())
          return this.hvu.L();
        this.hvu.k(y.k());
        return "";
      }
      if (y.k("LogLevel"))
      {
        if (!y.q())
        {
          this.GetNodeAt(y.E());
          return "";
        }
        return string.Concat((object) this.GetLogLevel());
      }
      if (y.k("PreserveWhitespace"))
      {
        if (!y.q())
        {
          this.SetPreserveWhitespace(y.W());
          return "";
        }
        return string.Concat((object) this.GetInputFile());
      }
      if (y.k("NormalizeLineEndings"))
      {
        if (!y.q())
        {
          this.SetNormalizeLineEndings(y.W());
          return "";
        }
        return string.Concat((object) this.GetOutputFile());
      }
      if (y.k("ReadFromProgressEvent"))
      {
        if (!y.q())
        {
          this.SetReadFromProgressEvent(y.W());
          return "";
        }
        return string.Concat((object) this.GetReadFromProgressEvent());
      }
      if (!y.k("WriteToProgressEvent"))
        return base.GetOption(y);
      if (!y.q())
      {
        this.SetWriteToProgressEvent(y.W());
        return "";
      }
      return string.Concat((object) this.GetWriteToProgressEvent());
    }
  }
}

using System;
using System.IO;
using System.Security;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace QueryRewriting
{
  internal class XmlStreamProcessor : ProcessorBase
  {
    private int progressIndex;
    private bool writeEnabled;
    private bool recordOutputText;
    private bool copyInputToFile;
    private bool overwrite;
    private long charsWritten;
    private XmlProgressSink progressListener;
    private TextBuffer contentSource = new TextBuffer();
    private TextBuffer inputFile = new TextBuffer();
    private TextBuffer outputFile = new TextBuffer();
    private TextBuffer inputXml = new TextBuffer();
    private TextBuffer outputXml = new TextBuffer();
    protected internal CipherStream InputStream = (CipherStream) null;
    protected internal CipherStream OutputStream = (CipherStream) null;
    private CipherStream outputFileStream = (CipherStream) null;
    private CipherStream contentFileStream = (CipherStream) null;

    public XmlStreamProcessor(object y, object ab)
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

    public void SetInputStream(CipherStream y) => this.InputStream = y;

    public void SetOutputStream(CipherStream y) => this.OutputStream = y;

    private void ReadStream(CipherStream y)
    {
      try
      {
        StreamReader streamReader = ArrayCopier.k((Stream) y, Encoding.GetEncoding(this.Xc()));
        char[] chArray = new char[4096];
        while (true)
        {
          int num2;
          if ((num2 = streamReader.Read(chArray, 0, chArray.Length)) > 0)
          {
            this.SaveContent(new string(chArray, 0, num2), false);
            this.WriteChars(chArray, num2, false);
          }
          else
            break;
        }
        this.SaveContent("", true);
        this.WriteChars(chArray, 0, true);
      }
      catch (IOException ex)
      {
        throw new As4Exception((Exception) ex, 305, As4Exception.t((Exception) ex));
      }
    }

    public string GetInputFile() => this.inputFile.L();

    public string GetOutputFile() => this.outputFile.L();

    public string GetInputXml() => this.inputXml.L();

    public string GetOutputXml() => this.outputXml.L();

    public string GetContentSource() => this.contentSource.L();

    public bool IsOverwrite() => this.overwrite;

    public void SetInputFile(string y) => this.inputFile.k(y);

    public void SetOutputFile(string y) => this.outputFile.k(y);

    public void SetInputXml(string y) => this.inputXml.k(y);

    public void SetOutputXml(string y) => this.outputXml.k(y);

    public void SetContentSource(string y) => this.contentSource.k(y);

    public void SetProgressIndex(int y) => this.progressIndex = y;

    public void SetRecordOutputText(bool y) => this.recordOutputText = y;

    public void SetSkipOutputFile(bool y) => this.copyInputToFile = y;

    public void SetOverwrite(bool y) => this.overwrite = y;

    public void SetProgressListener(XmlProgressSink y) => this.progressListener = y;

    public void WriteContent(string y, bool ab)
    {
      this.SaveContent(y, ab);
      this.WriteString(y, this.A(y), ab);
    }

    public void ProcessInputs()
    {
      if (this.InputStream != null)
      {
        int num = -1;
        try
        {
          num = this.InputStream.VKV();
        }
        catch (IOException ex)
        {
        }
        if (num > 0)
        {
          this.ReadStream(this.InputStream);
          return;
        }
      }
      ITransformOutput rtr = this.W();
      if (rtr != null && rtr.GetReadFromProgressEvent() && !rtr.GetReachedEnd())
      {
        this.ReadFromTransform();
      }
      else
      {
        if (this.contentSource.q() > 0)
          this.ReadFile(this.contentSource.L());
        else if (this.inputFile.q() > 0)
          this.ReadFile(this.inputFile.L());
        else if (this.inputXml.q() > 0)
          this.WriteString(this.inputXml.L(), this.inputXml.q(), true);
      }
    }

    public void CopySettingsFrom(XmlStreamProcessor y)
    {
      this.SetInputStream(y.InputStream);
      this.SetContentSource(y.GetContentSource());
      this.SetInputFile(y.GetInputFile());
      this.SetInputXml(y.GetInputXml());
    }

    public override void Reset()
    {
      base.Reset();
      this.F(true);
      this.A(true);
      this.N(false);
      this.QA(true);
      this.progressIndex = -1;
      this.writeEnabled = true;
      this.recordOutputText = false;
      this.charsWritten = 0L;
      this.progressListener = (XmlProgressSink) null;
      this.hvv = (RfW) null;
    }

    private void WriteString(string y, int ab, bool ad) => this.WriteChars(y.ToCharArray(), ab, ad);

    private void ReadFile(string y)
    {
      TextReader textReader = (TextReader) null;
      try
      {
        textReader = DictionaryHelper.B((CipherStream) (Stream) new ByteStreamWrapper((Stream) (CipherStream) new FileReaderStream(y)), this.Xc());
        char[] buffer = new char[10000];
        while (true)
        {
          int num2;
          if ((num2 = textReader.Read(buffer, 0, buffer.Length)) > 0)
          {
            this.WriteChars(buffer, num2, false);
            base.Y();
          }
          else
            break;
        }
        this.WriteChars(buffer, 0, true);
      }
      catch (IOException ex1)
      {
        throw new As4Exception((Exception) ex1, 303, "Could not parse XML file: " + As4Exception.t((Exception) ex1));
      }
      finally
      {
        if (textReader != null)
        {
          try
          {
            textReader.Close();
          }
          catch (IOException ex2)
          {
          }
        }
      }
    }

    private void ReadFromTransform()
    {
      ITransformOutput rtr = this.W();
      if (rtr == null)
        return;
      bool[] flagArray = new bool[2];
      while (!flagArray[0])
      {
        rtr.SetInputSource("");
        rtr.SetProgressValue(-1, 1, flagArray);
        string str = rtr.GetTransformedText();
        this.SaveContent(str, false);
        this.WriteString(str, this.A(str), false);
      }
      rtr.SetReachedEnd(true);
      this.SaveContent("", true);
      this.WriteString("", 0, true);
    }

    private void SaveContent(string y, bool ab)
    {
      if (!this.copyInputToFile && this.contentSource.q() <= 0)
        return;
      string filename = this.contentSource.q() > 0 ? this.contentSource.L() : this.inputFile.L();
      if (this.A(filename) <= 0)
      {
        this.inputXml.B(y);
      }
      else
      {
        try
        {
          if (this.contentFileStream == null)
            this.contentFileStream = (CipherStream) new CertFileWriter(filename);
          this.contentFileStream.VOw(StringHelper.qI(y));
          this.contentFileStream.VKO();
          if (!ab || this.contentFileStream == null)
            return;
          try
          {
            this.contentFileStream.VKd();
          }
          catch (Exception ex1)
          {
          }
          this.contentFileStream = (CipherStream) null;
        }
        catch (Exception ex)
        {
          Exception ex3 = ex;
          try
          {
            this.contentFileStream.VKd();
          }
          catch (Exception ex4)
          {
          }
          this.contentFileStream = (CipherStream) null;
          throw new As4Exception(607, this.D("Failed to write XML to file \"{0}\": {1}.", (object) filename, (object) As4Exception.t(ex3)));
        }
      }
    }

    public override void OnComment(string y) => this.RaiseEvent(0, this.ME(), y, (string) null, (string) null);

    public override void OnDocumentType(string y, string ab)
    {
    }

    public override void OnWhitespace(string y)
    {
    }

    public override void OnProcessingInstruction(string y) => this.RaiseEvent(4, this.ME(), y, (string) null, (string) null);

    public override void OnNotation(string y, TraceLog ab)
    {
    }

    public override void OnStartElement(string y, string ab, string ad, bool ah) => this.RaiseEvent(1, this.ME(), y, ab, ad);

    public override void OnEndElement(string y, string ab, string ad, bool ah) => this.RaiseEvent(2, this.ME(), y, ab, ad);

    public override void OnEvdefen(string y) => this.RaiseEvent(5, this.ME(), y, (string) null, (string) null);

    public override void OnText(string y) => this.RaiseEvent(3, this.ME(), y, (string) null, (string) null);

    public override void OnAttribute(string y, string ab) => this.RaiseEvent(6, this.ME(), y, ab, (string) null);

    public override void OnEntityReference(string y) => this.RaiseEvent(7, this.ME(), y, (string) null, (string) null);

    public override void OnError(int y, string ab)
    {
    }

    protected internal virtual void RaiseEvent(int y, string ab, string ad, string ah, string ak) => this.HandleEvent(y, ab, ad, ah, ak);

    protected internal virtual void HandleEvent(int y, string ab, string ad, string ah, string ak) => this.WriteEventText(y, ab);

    protected internal virtual void WriteChars(char[] y, int ab, bool ad)
    {
      int start = 0;
      if (this.charsWritten == 0L && ab > 0 && y[0] == '\uFEFF')
      {
        ++start;
        --ab;
      }
      this.charsWritten += (long) ab;
      this.u(y, start, ab);
      if (!ad)
        return;
      this.FinishOutput();
    }

    protected internal virtual void WriteEventText(int y, string ab) => this.WriteOutputXml(ab);

    protected internal virtual void FinishOutput()
    {
      this.VOn();
      this.CloseOutputFile();
      ITransformOutput rtr = this.W();
      if (rtr != null && rtr.GetWriteToProgressEvent() && rtr.GetIsComplete())
      {
        bool[] flagArray = new bool[2]{ true, false };
        rtr.SetOutputSource("");
        rtr.SetProgressValue(-1, 2, flagArray);
        rtr.SetIsComplete(false);
      }
      if (this.progressListener != null)
        this.progressListener.VQT(this.progressIndex);
    }

    protected internal void CloseOutputFile()
    {
      if (this.outputFileStream != null)
      {
        try
        {
          this.outputFileStream.VKd();
        }
        catch (Exception ex)
        {
        }
        this.outputFileStream = (CipherStream) null;
      }
      this.charsWritten = 0L;
    }

    protected internal void WriteOutputXml(string y)
    {
      if (this.writeEnabled)
      {
        if (this.OutputStream != null)
        {
          try
          {
            this.OutputStream.VOw(StringHelper.qI(y));
            this.OutputStream.VKO();
          }
          catch (Exception ex)
          {
            throw new As4Exception(607, this.ON("Failed to write XML to output stream \"{0}\".", (object) As4Exception.t(ex)));
          }
          if (this.recordOutputText)
            this.outputXml.B(y);
          return;
        }
        else
        {
          ITransformOutput rtr = this.W();
          if (rtr != null && rtr.GetWriteToProgressEvent() && rtr.GetIsComplete())
          {
            bool[] flagArray = new bool[2]{ false, false };
            rtr.SetOutputSource(y);
            rtr.SetProgressValue(-1, 2, flagArray);
          }
          if (this.outputFile.q() > 0)
          {
            if (this.outputFileStream == null && !this.IsOverwrite() && new ExpiryParser(this.outputFile.L()).G())
              throw new As4Exception(111, "OutputFile already exists and Overwrite is False.");
            try
            {
              if (this.outputFileStream == null)
                this.outputFileStream = (CipherStream) new CertFileWriter(this.outputFile.L());
              this.outputFileStream.VOw(StringHelper.qI(y));
              this.outputFileStream.VKO();
            }
            catch (Exception ex)
            {
              this.CloseOutputFile();
              throw new As4Exception(607, this.D("Failed to write XML to file \"{0}\": {1}.", (object) this.outputFile.L(), (object) As4Exception.t(ex)));
            }
            if (this.recordOutputText)
              this.outputXml.B(y);
          }
          else
            this.outputXml.B(y);
        }
      }
      if (this.progressListener == null)
        return;
      this.progressListener.Jb(this.progressIndex, y);
    }
  }
}

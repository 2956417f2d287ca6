/*
 * Pulls XML text from one chosen source and passes it in chunks to sP, then sends each emitted
 * token to an output stream, an output file, a record buffer and a progress sink. Flush picks the
 * source. Text then reaches WriteChars, which drops a byte-order mark from the first chunk of a
 * document and calls FinishWrite after the final chunk. WriteCopy can mirror incoming text to a
 * file or into content as it is read. The Write* overrides tag each event with a code and route it
 * through WriteEvent, WriteEventCore and WriteToken to WriteOutput.
 */
using ConnectionProperties;
using oto2400;
using oto2414;
using oto2460;
using oto2463;
using oto2479;
using oto2500;
namespace ConnectionProperties
{
		internal class XmlOutputWriter : AlgorithmUriMapper
	{
		private int sequence;

		private bool writeEnabled;

		private bool recordOutput;

		private bool copyToFile;

		private bool overwrite;

		private long charCount;

		private NAw progressSink;

		private TextBuilder inputFile = new TextBuilder();

		private TextBuilder header = new TextBuilder();

		private TextBuilder outputFile = new TextBuilder();

		private TextBuilder content = new TextBuilder();

		private TextBuilder records = new TextBuilder();

		protected internal ByteStream inputStream = null;

		protected internal ByteStream outputStream = null;

		private ByteStream outputFileStream = null;

		private ByteStream copyStream = null;

		/// <summary>
		/// An EdiException from Reset is swallowed so that it cannot fail construction; other
		/// exception types still propagate.
		/// </summary>
		public XmlOutputWriter(object d, object aa) : base(d, aa)
		{
			try
			{
				Reset();
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Decodes with the encoding named by Es(), 4096 chars at a time. After the loop, one empty
		/// call to WriteCopy and one to WriteChars carry the final flag, which closes the copy file
		/// and triggers FinishWrite. An IOException becomes EdiException 305; other exceptions pass
		/// through unchanged.
		/// </summary>
		private void ReadStream(ByteStream d)
		{
			int aa = 0;
			try
			{
				System.IO.StreamReader ab = ArrayUtil.k(d, System.Text.Encoding.GetEncoding(Es()));
				char[] ac = new char[4096];
				while ((aa = ab.Read(ac, 0, ac.Length)) > 0)
				{
					this.WriteCopy(new string(ac, 0, aa), false);
					WriteChars(ac, aa, false);
				}
				this.WriteCopy("", true);
				WriteChars(ac, 0, true);
			}
			catch (System.IO.IOException ad)
			{
				throw new EdiException(ad, 305, EdiException.G(ad));
			}
		}

		public string GetContent()
		{
			string d = content.w();
			return d;
		}

		public bool IsOverwrite()
		{
			bool d = this.overwrite;
			return d;
		}

		public void AppendHeader(string d)
		{
			header.B(d);
		}

		public void AppendContent(string d)
		{
			content.B(d);
		}

		public void AppendRecord(string d)
		{
			this.records.B(d);
		}

		public void SetSequence(int d)
		{
			sequence = d;
		}

		public void SetFinal(bool d)
		{
			recordOutput = d;
		}

		public void SetSkipFileWrite(bool d)
		{
			copyToFile = d;
		}

		public void SetOverwrite(bool d)
		{
			this.overwrite = d;
		}

		public void SetProgressSink(NAw d)
		{
			progressSink = d;
		}

		public void WriteText(string d, bool aa)
		{
			this.WriteCopy(d, aa);
			WriteString(d, ((EmptyBytes)this).V(d), aa);
		}

		/// <summary>
		/// Sources are tried in this order: an inputStream whose Zs() is above zero, the handler
		/// when YxL() holds and Yxf() does not, inputFile, header, then content. Only the first
		/// applicable source is used. An IOException from Zs() leaves d at -1, so the method falls
		/// through to the other sources. The header text is handed to ParseFile as a path, just
		/// like inputFile.
		/// </summary>
		public void Flush()
		{
			bool ac = inputStream != null;
			if (ac)
			{
				int d = -1;
				try
				{
					d = inputStream.Zs();
				}
				catch (System.IO.IOException)
				{
				}
				ac = d <= 0;
				if (!ac)
				{
					ReadStream(inputStream);
					return;
				}
			}
			IParseOptions d2 = this.GetHandler();
			ac = d2 == null || !d2.YxL() || d2.Yxf();
			if (!ac)
			{
				this.ReadFromHandler();
			}
			else
			{
				ac = inputFile.H() > 0;
				if (!ac)
				{
					ac = header.H() > 0;
					if (!ac)
					{
						ac = content.H() > 0;
						if (ac)
						{
							// content goes out in a single call flagged as final, so FinishWrite
							// runs immediately afterwards.
							WriteString(content.w(), content.H(), true);
						}
					}
					else
					{
						ParseFile(header.w());
					}
				}
				else
				{
					ParseFile(inputFile.w());
				}
			}
		}

		/// <summary>
		/// Resets the counters, flags and both sinks. The private text buffers, streams, overwrite
		/// and copyToFile keep their values.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.N(true);
			base.w(true);
			Hi(true);
			sequence = -1;
			this.writeEnabled = true;
			recordOutput = false;
			charCount = 0L;
			progressSink = null;
			eventSink = null;
		}

		private void WriteString(string d, int aa, bool ab)
		{
			WriteChars(d.ToCharArray(), aa, ab);
		}

		/// <summary>
		/// Reads 10000 chars at a time and calls bk() after each chunk. The reader is closed in
		/// finally, with close errors ignored, so an IOException during reading still releases the
		/// file before it is rethrown as EdiException 303.
		/// </summary>
		private void ParseFile(string d)
		{
			int aa = 0;
			System.IO.TextReader ab = null;
			try
			{
				ab = CollectionUtil.t(new BufferedOutputStream(new FileInputSource(d)), Es());
				char[] ac = new char[10000];
				while ((aa = ab.Read(ac, 0, ac.Length)) > 0)
				{
					WriteChars(ac, aa, false);
					bk();
				}
				WriteChars(ac, 0, true);
			}
			catch (System.IO.IOException ad)
			{
				throw new EdiException(ad, 303, "Could not parse XML file: " + EdiException.G(ad));
			}
			finally
			{
				bool ae = ab != null;
				if (ae)
				{
					try
					{
						ab.Close();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// The loop body runs at least once because array starts false. It calls YJf, IE and YxW
		/// each round until IE leaves array[0] true, and the text from the round that sets the flag
		/// is still written.
		/// </summary>
		private void ReadFromHandler()
		{
			IParseOptions d = this.GetHandler();
			bool ac = d == null;
			if (!ac)
			{
				bool[] array = new bool[2];
				while (!array[0])
				{
					d.YJf("");
					d.IE(-1, 1, array);
					string d2 = d.YxW();
					this.WriteCopy(d2, false);
					WriteString(d2, ((EmptyBytes)this).V(d2), false);
				}
				d.YJL(true);
				this.WriteCopy("", true);
				WriteString("", 0, true);
			}
		}

		/// <summary>
		/// Active when copyToFile is set or inputFile.H() is above zero. The target name is
		/// inputFile if set, otherwise header, and when V of that name is not above zero the text
		/// goes into content instead. The file is opened on the first call and closed and dropped
		/// on the final one. On any failure the stream is closed and cleared and EdiException 607
		/// is raised. If the FileOutputStream constructor itself fails, copyStream is still null,
		/// and the inner catch absorbs the NullReferenceException from ZL().
		/// </summary>
		private void WriteCopy(string d, bool aa)
		{
			bool ae = !copyToFile && !(inputFile.H() > 0);
			if (!ae)
			{
				string d2 = (inputFile.H() > 0) ? inputFile.w() : header.w();
				ae = ((EmptyBytes)this).V(d2) > 0;
				if (!ae)
				{
					content.G(d);
				}
				else
				{
					try
					{
						ae = !(copyStream == null);
						if (!ae)
						{
							copyStream = new FileOutputStream(d2);
						}
						copyStream.hY(StringUtil.kR(d));
						copyStream.ZK();
						ae = aa && copyStream != null;
						if (ae)
						{
							try
							{
								copyStream.ZL();
							}
							catch (System.Exception)
							{
							}
							copyStream = null;
						}
					}
					catch (System.Exception ex)
					{
						try
						{
							copyStream.ZL();
						}
						catch (System.Exception)
						{
						}
						copyStream = null;
						throw new EdiException(607, FormatTwo("Failed to write XML to file \"{0}\": {1}.", d2, EdiException.G(ex)));
					}
				}
			}
		}

		public override void WriteRawText(string d)
		{
			WriteEvent(0, this.F(), d, null, null);
		}

		public override void OnEntityDeclaration(string d, string aa)
		{
		}

		public override void OnDocumentEnd(string d)
		{
		}

		public override void WriteComment(string d)
		{
			WriteEvent(4, this.F(), d, null, null);
		}

		public override void OnBinaryAttachment(string d, TextBuilder2 aa)
		{
		}

		public override void WriteStartElement(string d, string aa, string ab, bool ac)
		{
			WriteEvent(1, this.F(), d, aa, ab);
		}

		public override void WriteEndElement(string d, string aa, string ab, bool ac)
		{
			WriteEvent(2, this.F(), d, aa, ab);
		}

		public override void WriteEvdeFen(string d)
		{
			WriteEvent(5, this.F(), d, null, null);
		}

		public override void WriteProcessingInstruction(string d)
		{
			WriteEvent(3, this.F(), d, null, null);
		}

		public override void WriteAttribute(string d, string aa)
		{
			WriteEvent(6, this.F(), d, aa, null);
		}

		public override void WriteDeclaration(string d)
		{
			WriteEvent(7, this.F(), d, null, null);
		}

		public override void OnError(int d, string aa)
		{
		}

		/// <summary>
		/// Codes used by the overrides: 0 raw text, 1 start element, 2 end element, 3 processing
		/// instruction, 4 comment, 5 WriteEvdeFen, 6 attribute, 7 declaration. Every override
		/// passes this.F() as aa.
		/// </summary>
		protected internal virtual void WriteEvent(int d, string aa, string ab, string ac, string ad)
		{
			WriteEventCore(d, aa, ab, ac, ad);
		}

		/// <summary>
		/// Only d and aa are passed on, and WriteToken uses only aa, so the text that reaches
		/// WriteOutput is always this.F() rather than the event's own arguments.
		/// </summary>
		protected internal virtual void WriteEventCore(int d, string aa, string ab, string ac, string ad)
		{
			WriteToken(d, aa);
		}

		/// <summary>
		/// The BOM check runs only while charCount is 0 and aa is above zero. For example, a first
		/// chunk of 5 chars starting with U+FEFF gives sP(d, 1, 4) and a charCount of 4, while a
		/// later chunk starting with U+FEFF is passed whole.
		/// </summary>
		protected internal virtual void WriteChars(char[] d, int aa, bool ab)
		{
			int ac = 0;
			bool ad = this.charCount != 0L || !(aa > 0);
			if (!ad)
			{
				ad = !(d[0] == '\uFEFF');
				if (!ad)
				{
					ac++;
					aa--;
				}
			}
			this.charCount += aa;
			this.sP(d, ac, aa);
			ad = !ab;
			if (!ad)
			{
				FinishWrite();
			}
		}

		protected internal virtual void WriteToken(int d, string aa)
		{
			this.WriteOutput(aa);
		}

		/// <summary>
		/// Closes the output file and zeroes charCount before the handler is told (with array[0]
		/// set true) and before progressSink receives the sequence number, which Reset sets to -1.
		/// The next document therefore gets a fresh BOM check.
		/// </summary>
		protected internal virtual void FinishWrite()
		{
			base.YYf();
			this.ResetOutputFile();
			IParseOptions d = this.GetHandler();
			bool ac = d == null || !d.YxK() || !d.Yxb();
			if (!ac)
			{
				bool[] array = new bool[2];
				array[0] = true;
				d.YJb("");
				d.IE(-1, 2, array);
				d.YJK(false);
			}
			ac = progressSink == null;
			if (!ac)
			{
				progressSink.YqZ(sequence);
			}
		}

		protected internal void ResetOutputFile()
		{
			bool aa = this.outputFileStream != null;
			if (aa)
			{
				try
				{
					this.outputFileStream.ZL();
				}
				catch (System.Exception)
				{
				}
				this.outputFileStream = null;
			}
			this.charCount = 0L;
		}

		/// <summary>
		/// With writeEnabled false, only the progress sink is called. When outputStream is set, it
		/// takes the text and the method returns without calling the progress sink. Otherwise the
		/// handler is told first, then the text goes to outputFile when it has a name, or to
		/// records when it does not; with a file, records receives the text only when recordOutput
		/// is set.
		/// </summary>
		protected internal void WriteOutput(string d)
		{
			bool ad = !this.writeEnabled;
			if (!ad)
			{
				ad = this.outputStream != null;
				if (!ad)
				{
					IParseOptions d2 = this.GetHandler();
					ad = d2 == null || !d2.YxK() || !d2.Yxb();
					if (!ad)
					{
						bool[] array = new bool[2];
						array[0] = false;
						d2.YJb(d);
						d2.IE(-1, 2, array);
					}
					ad = !(this.outputFile.H() > 0);
					if (!ad)
					{
						// The existing-file check runs only while no output stream is open, so
						// later tokens written to the open stream are not refused. The 111 message
						// names the case it guards: an existing file with Overwrite false.
						ad = this.outputFileStream != null || this.IsOverwrite() || !new FileLocator(this.outputFile.w()).o();
						if (!ad)
						{
							throw new EdiException(111, "OutputFile already exists and Overwrite is False.");
						}
						try
						{
							ad = !(this.outputFileStream == null);
							if (!ad)
							{
								this.outputFileStream = new FileOutputStream(this.outputFile.w());
							}
							this.outputFileStream.hY(StringUtil.kR(d));
							this.outputFileStream.ZK();
						}
						catch (System.Exception ex)
						{
							// Because the stream is closed and cleared here, the next call opens
							// the file again and repeats the existing-file check.
							this.ResetOutputFile();
							throw new EdiException(607, FormatTwo("Failed to write XML to file \"{0}\": {1}.", this.outputFile.w(), EdiException.G(ex)));
						}
						ad = !this.recordOutput;
						if (!ad)
						{
							this.records.G(d);
						}
					}
					else
					{
						this.records.G(d);
					}
				}
				else
				{
					try
					{
						this.outputStream.hY(StringUtil.kR(d));
						this.outputStream.ZK();
					}
					catch (System.Exception ex2)
					{
						throw new EdiException(607, this.FormatOne("Failed to write XML to output stream \"{0}\".", EdiException.G(ex2)));
					}
					ad = !this.recordOutput;
					if (!ad)
					{
						this.records.G(d);
					}
					return;
				}
			}
			ad = progressSink == null;
			if (!ad)
			{
				progressSink.gs(sequence, d);
			}
		}
	}

}

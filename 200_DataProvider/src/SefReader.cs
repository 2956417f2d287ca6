/*
 * Reads SEF text line by line into a new SefDocument. A line starting with a dot switches the
 * current section through GetSectionType. Each later non-blank line goes to ParseLine, which
 * builds that section's object with SefLineFactory and adds it to the document. Any failure other
 * than ArchiveException becomes ArchiveException code 1000 carrying the line number.
 */
using System;
using System.Globalization;
using System.IO;

namespace DataProvider
{

	internal sealed class SefReader : BaseComponent
	{

		public SefReader()
		{
			this.section = -1;
			this.textKind = -1;
		}

		public SefDocument ReadFromText(string path)
		{
			TextReader reader = new StreamReader(new FileReadStream(path));
			SefDocument result = this.Parse(reader, true);
			return result;
		}

		public SefDocument ReadFromStream(StreamWrapper stream)
		{
			TextReader reader = new StreamReader(stream);
			SefDocument result = this.Parse(reader, false);
			return result;
		}

		private SefDocument Parse(TextReader reader, bool closeReader)
		{
			int line = 0;
			string text;
			try
			{
				text = null;
				// Section -1 matches no branch in ParseLine, so lines before the first dot line
				// are skipped.
				this.section = -1;
				this.document = new SefDocument();
				while ((text = reader.ReadLine()) != null)
				{
					// Dot lines and blank lines are counted too, so the reported number is the
					// 1-based position in the file.
					line++;
					if (text.StartsWith(".", StringComparison.Ordinal))
					{
						this.section = this.GetSectionType(text);
					}
					else if (text.Trim().Length > 0)
					{
						this.ParseLine(text, line);
					}
				}
			}
			catch (ArchiveException)
			{
				// Rethrown unchanged, so the general handler below does not wrap it a second time.
				throw;
			}
			catch (Exception ex)
			{
				int code = 1000;
				object[] parts = new object[]
				{
					"Error while parsing SEF file at line ",
					line,
					": ",
					ArchiveException.Describe(ex)
				};
				throw new ArchiveException(code, string.Concat(parts));
			}
			finally
			{
				// Only readers opened by ReadFromText are closed here; ReadFromStream leaves the
				// caller's stream reader open.
				if (reader != null && closeReader)
				{
					reader.Close();
				}
			}
			SefDocument result = this.document;
			return result;
		}

		/// <summary>
		/// Reads the word between the dot and the first space or line end, upper-cased. A TEXT word
		/// gives 6 and sets textKind from its ending, so ".TEXT,SEGS" gives textKind 1. Unknown
		/// words give 7, which ParseLine ignores.
		/// </summary>
		private int GetSectionType(string line)
		{
			int num = line.IndexOf(' ');
			if (num < 0)
			{
				num = line.Length;
			}
			string text = StringHelper.Slice(line, 1, num).ToUpper(CultureInfo.InvariantCulture);
			int result;
			if (text.Equals("INI"))
			{
				result = 0;
			}
			else if (text.Equals("SETS"))
			{
				result = 1;
			}
			else if (text.Equals("SEGS"))
			{
				result = 2;
			}
			else if (text.Equals("COMS"))
			{
				result = 3;
			}
			else if (text.Equals("ELMS"))
			{
				result = 4;
			}
			else if (text.Equals("CODES"))
			{
				result = 5;
			}
			else if (text.StartsWith("TEXT", StringComparison.Ordinal))
			{
				if (text.EndsWith("SETS", StringComparison.Ordinal))
				{
					this.textKind = 0;
					result = 6;
				}
				else if (text.EndsWith("SEGS", StringComparison.Ordinal))
				{
					this.textKind = 1;
					result = 6;
				}
				else if (text.EndsWith("COMS", StringComparison.Ordinal))
				{
					this.textKind = 2;
					result = 6;
				}
				else if (text.EndsWith("ELMS", StringComparison.Ordinal))
				{
					this.textKind = 3;
					result = 6;
				}
				else
				{
					result = 7;
				}
			}
			else
			{
				result = 7;
			}
			return result;
		}

		private void ParseLine(string text, int lineNumber)
		{
			SefLine line = new SefLine(text, lineNumber);
			if (this.section == 0)
			{
				this.ParseHeader(text);
			}
			else if (this.section == 1)
			{
				this.document.AddFormat(SefLineFactory.CreateFormat(line));
			}
			else if (this.section == 2)
			{
				this.document.AddSet(SefLineFactory.CreateSet(line));
			}
			else if (this.section == 3)
			{
				this.document.AddSection(SefLineFactory.CreateSection(line));
			}
			else if (this.section == 4)
			{
				this.document.AddCode(SefLineFactory.CreateDefinition(line));
			}
			else if (this.section == 5)
			{
				this.document.AddRecord(SefLineFactory.CreateRecordSet(line));
			}
			else if (this.section == 6)
			{
				this.document.AddDetail(SefLineFactory.CreateElement(line, this.textKind));
			}
		}

		/// <summary>
		/// Comma fields 0, 2 and 3 are used, so a header with fewer than four fields throws and
		/// surfaces as error 1000. The variant is set before the name because ParseName reads it.
		/// </summary>
		private void ParseHeader(string text)
		{
			string[] array = StringHelper.Split(text, ",", true, true);
			this.document.SetDescription(array[0].Trim());
			this.document.SetVariant(array[3].Trim());
			this.document.ParseName(array[2].Trim());
		}

		private SefDocument document;

		private int section;

		private int textKind;
	}
}

/*
 * Holds character-level helpers for a feed parser that work on the shared buffers in nj.
 * IsNameChar classifies characters, and ContainsValue tests text against nj.Lines. Text collects
 * through AppendChar and AppendText until WriteBuffered flushes it in one of four modes.
 * WriteEscapedChar first flushes pending text, then turns the name gathered in nj.OutBuffer into
 * output. ResetState3 flushes, moves textBuffer into nj.Source and resets frames.
 */
using System;
using System.Collections;

using MelmeTro;
using MelmeTro.core.j2cs;



namespace Ciphers
{
	sealed partial class FeedParser:ConfigurationBase
	{
		System.Boolean IsNameChar(System.Char b)
		{
			System.Boolean result;
			// Accepts ':', '_', ASCII letters and the listed code-point ranges, but not digits,
			// '-' or '.'; for example 'é' (233) lies in 216..246, while '5' (53) fails every test.
			result=b==':'||b=='_'
				||('A'<=b&&b<='Z')
				||('a'<=b&&b<='z')
				||(192<=b&&b<=214)
				||(216<=b&&b<=246)
				||(248<=b&&b<=767)
				||(880<=b&&b<=893)
				||(895<=b&&b<=8191)
				||(8204<=b&&b<=8205)
				||(8304<=b&&b<=8591)
				||(11264<=b&&b<=12271)
				||(12289<=b&&b<=55295)
				||(63744<=b&&b<=64975)
				||(65008<=b&&b<=65533);
			return result;
		}
		
		System.Boolean ContainsValue(MelmeTro.core.j2cs.ByteBuffer b)
		{
			// A null or empty line list filters nothing out, so any buffer counts as a match.
			if(nj.Lines==null||nj.Lines.Size()<=0)
			return true;
			System.String text,entry;
			text=ResourceBlob.ConvertToString<object>(b,'π',959) as System.String;
			System.Collections.IEnumerator od;
			System.IDisposable oe;
			od=StreamEncoder.CreateEnumerator<System.Collections.ArrayList>(nj.Lines,'\u0087',219) as System.Collections.IEnumerator;
			// Returns on the first entry that matches; the finally block still disposes the
			// enumerator on that early return.
			try{while(od.MoveNext())
				{	entry=od.Current as System.String;
					if(TextMatcher.TextMatch<System.String,System.String>(text,entry,567,610))
					{
						return true;
					}
				}
			}
			finally{oe=od as System.IDisposable;
				if(oe!=null)
				oe.Dispose();
			}
			return false;
		}
		
		void AppendChar(System.Char b)
		{
			nj.TextBuffer.Append(b);
			
		}
		
		void AppendText(System.String b)
		{
			nj.TextBuffer.Append(b);
		}
		
		void WriteBuffered(System.Int32 b)
		{
			// Any mode value other than 0 to 3 matches no case, so the buffer is cleared without
			// writing anything.
			if(nj.TextBuffer.Length!=0)
			{
				System.Int32 p;
				System.String text;
				switch(b)
				{
					case 0:
					text=ResourceBlob.ConvertToString<object>(nj.TextBuffer,'ˠ',671) as System.String;
					WriteText(text);
					// When there is a parent, plain text is also mirrored into the current
					// segment's buffer.
					if(hasParent&&CurrentSegment!=null)
					CurrentSegment.buffer.Append(text);
					break;
					case 1:
					WriteEncoded(ResourceBlob.ConvertToString<object>(nj.TextBuffer,'4',75) as System.String);
					break;
					case 2:
					p=nj.TextBuffer.Length;
					// Scans back over trailing whitespace; for "ab  " the scan stops at p=2, so
					// "ab" goes out as text and the two spaces go through WriteEncoded.
					while(p>0&&this.IsWhitespace(ByteConverter.CharAt(nj.TextBuffer,p-1)))
					--p;
					// Once the input is closed, trailing whitespace is not split off and all of it
					// is written as text.
					if(nj.Closed)
					p=nj.TextBuffer.Length;
					if(p>0)
					{
						text=ByteConverter.Substring(nj.TextBuffer,0,p) as System.String;
						WriteText(text);
						if(hasParent&&CurrentSegment!=null)
						CurrentSegment.buffer.Append(text);
					}
					if(p<nj.TextBuffer.Length)
					WriteEncoded(ByteConverter.SubstringFrom(nj.TextBuffer,p));
					break;
					case 3:
					p=nj.TextBuffer.Length;
					while(p>0&&this.IsWhitespace(ByteConverter.CharAt(nj.TextBuffer,p-1)))
					--p;
					if(p>0)
					{
						text=ByteConverter.Substring(nj.TextBuffer,0,p) as System.String;
						WriteText(text);
						if(hasParent&&CurrentSegment!=null)
						CurrentSegment.buffer.Append(text);
					}
					{	FeedParser self;self=this;self.nj.TextBuffer=new MelmeTro.core.j2cs.ByteBuffer(ByteConverter.SubstringFrom(nj.TextBuffer,p));
					}
					return;
				}
				nj.TextBuffer.SetLength(0);
			}
		}
		
		void WriteEscapedChar(System.Char b)
		{
			System.String oc;
			// Flushes pending text first so it is written before the replacement.
			this.WriteBuffered(0);
			nj.InBuffer.SetLength(0);
			
			oc=ResourceBlob.ConvertToString<object>(nj.OutBuffer,'Ř',295) as System.String;
			if(hasParent)
			{
				if(PrimeSieve.StringEquals<System.String,System.String>(oc,ConfigWriter.DecodeString(1221375222,0L,7),630,'ɼ'))
				{
					nj.InBuffer.Append(ConfigWriter.DecodeString(1221375684,3L,4));
				}
				else 
				if(PrimeSieve.StringEquals<System.String,System.String>(oc,CertificateSlot.ResolveString(6L,8,417224141),17,'\u001B'))
				{
					nj.InBuffer.Append(Program.DecryptString(620699173,typeof(TextHelpers.LayoutBlock16),7,null));
				}
				else 
				if(PrimeSieve.StringEquals<System.String,System.String>(oc,SecureBlobLoader.DecodeString(1,1889562234,b),1006,'Ϥ'))
				{
					nj.InBuffer.Append(SecureBlobLoader.DecodeString(4,1889559833,b));
				}
				else 
				if(PrimeSieve.StringEquals<System.String,System.String>(oc,StringResolver.DecodeString(null,8,null,985241149),543,'ȕ'))
				{
					nj.InBuffer.Append(EncodedRecord.DecodeString(null,2130590461,7,2));
				}
				else 
				if(PrimeSieve.StringEquals<System.String,System.String>(oc,StringTable2.DecodeString(1617504363,typeof(IChunkStream),6),575,'ȵ'))
				{
					nj.InBuffer.Append(StringResolver.DecodeString(null,5,null,985239700));
				}
				else 
				if(TextMatcher.TextMatch<System.String,System.String>(oc,Program.DecryptString(620696471,typeof(KeyedBlockDecryptor),6,null),456,413))
				{
					// Parses a numeric form: hex after skipping two characters, otherwise a number
					// after skipping one. A parse failure is swallowed and leaves InBuffer empty.
					System.Char c;
					try
					{
						if(TextMatcher.TextMatch<System.String,System.String>(oc,ContextHolder.DecodeString(110438233,1,typeof(AlgorithmProvider)),83,6))
						c=(System.Char)ByteConverter.ParseHexInt64(ByteConverter.TrimFrom(oc,2));
						else c=(System.Char)LengthHelper.ParseNumber<System.String>(ByteConverter.TrimFrom(oc,1),671,693);
						
						nj.InBuffer.Append(c);
					}
					catch(System.Exception)
					{
					}
				}
			}
			
			// If nothing was produced, the reference is rebuilt literally as '&' plus the name,
			// with ';' only when b was ';'.
			if(nj.InBuffer.Length==0)
			{
				nj.InBuffer.Append('&');
				nj.InBuffer.Append(oc);
				if(b==';')
				nj.InBuffer.Append(b);
			}
			WriteFromBuffer(oc,nj.InBuffer);
			
			// Clears the name for the next reference.
			nj.OutBuffer.SetLength(0);
		}
		
		void ResetState3()
		{
			{	this.WriteBuffered(0);
				nj.Source=ResourceBlob.ConvertToString<object>(textBuffer,'ͽ',770) as System.String;
				textBuffer.SetLength(0);
				
				currentKey=StringTable.DecodeString(1115147795,1,null);
				
				ResetFrames();
				if(nj.Finished)
				{
					Elements.AddElement(nj.Source);
				}
			}
			
			
		}
		
		
	}
	
}

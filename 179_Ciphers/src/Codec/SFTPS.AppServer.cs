using System;
using System.IO;
using MelmeTro.core.j2cs;

namespace Codec
{
	internal sealed partial class Base64EncodeStream : ConfigSettings
	{
		/// <summary>
		/// Runs one transfer. Mode 1 and mode 2 each pick input and output streams, then dispatch
		/// on phase to a codec routine. Mode 1 leaves in-memory output in TempBytes, which mode 2
		/// reads when fallbackPath names no existing file. Mode 2 leaves its in-memory output in
		/// OutputBytes, which mode 1 reads when primaryPath is empty.
		/// </summary>
		private void SetPosition(int mode)
		{
			lock (sourceObject)
			{
				// A nonzero StartIndex means a run is in progress. It is claimed under the lock
				// and reset to 0 in the finally block, so a call made during a run throws instead
				// of sharing the streams.
				if (options.StartIndex != 0)
					throw new DecodeException(9, BlockTransformer.DecodeString(208580349, null, 9, 7));
				options.StartIndex = mode;
			}

			// Reports the 0 mark before any bytes move, and bufferedCount 1 makes ReportProgress's
			// first threshold one ByteCount step.
			if (options.ByteCount != 0)
				OnProgress(0);

			bufferedCount = 1;

			try
			{
				try
				{
					// Streams supplied in options take priority; each one left null is filled
					// below from a path or a memory buffer.
					InputStream = options.InputStream;
					OutputStream = options.OutputStream;
					options.IsFlushed = options.IsClosed = false;

					switch (mode)
					{
						case 1:
							if (InputStream == null)
							{
								if (primaryPath.Length > 0)
								{
									InputStream = new FileBackedStream(primaryPath);
									options.IsClosed = true;
								}
								else
									InputStream = new MemoryByteStream(options.OutputBytes);
							}

							// Only phase 0 reads a line first, and that label can name the output
							// file when fallbackPath is empty.
							if (phase == 0)
								options.Label = ReadLine();

							if (OutputStream == null)
							{
								if (fallbackPath.Length > 0)
								{
									OpenFile(fallbackPath);
									options.IsStarted = true;
								}
								else if (phase == 0 && options.Label.Length > 0)
								{
									// Path.GetFileName keeps only the last path segment of the
									// label, so "dir/out.txt" opens "out.txt".
									OpenFile(Path.GetFileName(options.Label));
									options.IsStarted = true;
								}
								else
									OutputStream = new ResettableStream();
								// IsFlushed is set only when the output stream was created here
								// rather than supplied.
								options.IsFlushed = true;
							}

							if (options.ByteCount != 0)
							{
								try
								{
									// The byte count available at the start becomes Offset, the
									// 100% reference for ReportProgress. If it can't be read,
									// Offset 0 turns reporting off.
									options.Offset = InputStream.Available();
								}
								catch (Exception)
								{
									SetParameter(20, NodeWriter.DecryptString(typeof(Logger), 7, 2032559127, 'Å'));
									options.Offset = 0;
								}
							}

							switch (phase)
							{
								case 0:
									Encode();
									break;
								case 1:
									DecodeStandard();
									break;
								case 2:
									CloseEncoder();
									break;
								case 3:
									DecodePercent();
									break;
								case 4:
									EncodeBase64();
									break;
								case 5:
									DecodeFallback();
									break;
								case 6:
								case 7:
								case 10:
									// Phases 6, 7 and 10 have no mode 1 routine and throw; any
									// other phase not listed matches no case and runs nothing.
									throw new DecodeException(19, NodeWriter.DecryptString(typeof(InitializeLayout), 5, 2032559192, '\u0016'));
								case 8:
									PumpStreams();
									break;
								case 9:
									DecodeStreamEntities();
									break;
								case 11:
									CopyStreamThrough();
									break;
								case 12:
									Decode(null);
									break;
								case 13:
									DecodeBase32();
									break;
								case 14:
									DecodeUrlSafe();
									break;
							}

							if (InputStream is FileBackedStream)
								Attempts = ((FileBackedStream)InputStream).GetOpenCount();
							// After the phase routine, a memory output is copied to TempBytes,
							// where a later mode 2 call can read it.
							if (OutputStream is ResettableStream)
								options.TempBytes = ((ResettableStream)OutputStream).ToByteArray();
							break;

						case 2:
							if (InputStream == null)
							{
								if (new JavaFile(fallbackPath).Exists())
								{
									try
									{
										InputStream = new FileReaderStream(fallbackPath);
									}
									catch (FileNotFoundException)
									{
										// A file that exists but cannot be opened is reported with
										// its path in the message.
										throw new DecodeException(4, MelmeTro.core.ConfigSetting.DecodeString(3, 233230770, typeof(BlockCipher64)) + fallbackPath + BlockTransformer.DecodeString(208580163, null, 7, 1));
									}
									options.IsClosed = true;
								}
								else
									InputStream = new MemoryByteStream(options.TempBytes);
							}

							if (OutputStream == null)
							{
								if (primaryPath.Length > 0)
								{
									Attempts = 0;
									OpenStream(primaryPath);
									options.IsStarted = true;
								}
								else
									OutputStream = new ResettableStream();
								options.IsFlushed = true;
							}

							if (options.ByteCount != 0)
							{
								try
								{
									options.Offset = InputStream.Available();
								}
								catch (Exception)
								{
									SetParameter(20, NodeWriter.DecryptString(typeof(IRemoteFileService), 1, 2032559121, '\u0013'));
									options.Offset = 0;
								}
							}

							switch (phase)
							{
								case 0:
									// In phase 0, an empty label falls back to primaryPath. If it
									// is still empty and no output file was opened, the call
									// throws before encoding.
									if (!options.IsStarted && options.Label.Length == 0)
										options.Label = primaryPath;
									if (!options.IsStarted && options.Label.Length == 0)
										throw new DecodeException(7, CollectionVisitor.DecodeString(1539194385, 4, 0, 'á'));
									EncodeUuencode();
									break;
								case 1:
									EncodeStandard();
									break;
								case 2:
									EncodeStream2();
									break;
								case 3:
									EncodeQuotedPrintable();
									break;
								case 4:
									EncodeBinHex();
									break;
								case 5:
									CopyStream();
									break;
								case 6:
									WriteChecksum(NumberHelper.DecodeString(mode, 7, 1108396502));
									break;
								case 7:
									WriteChecksum(MelmeTro.core.ConfigSetting.DecodeString(1, 233231663, typeof(Block256)));
									break;
								case 8:
									EncodeStream();
									break;
								case 9:
									DecodeStreamCharacters();
									break;
								case 10:
									RunCommand();
									break;
								case 11:
									CopyStreamThroughEncoded();
									break;
								case 12:
									Encode(null);
									break;
								case 13:
									EncodeRaw();
									break;
								case 14:
									EncodeUrlSafe();
									break;
								case 15:
									WriteChecksum(CollectionVisitor.DecodeString(1539194470, 11, 8, 'Ê'));
									break;
							}

							if (OutputStream is SizeLimitedFileStream)
								Attempts = ((SizeLimitedFileStream)OutputStream).GetRollIndex();
							if (OutputStream is ResettableStream)
								options.OutputBytes = ((ResettableStream)OutputStream).ToByteArray();
							break;
					}
				}
				catch (IOException e)
				{
					// Wraps IOException in DecodeException, so callers handle one exception type.
					throw new DecodeException(e);
				}
			}
			finally
			{
				// Runs on success or failure: it closes the streams and clears StartIndex and
				// IsStarted so the next call can start.
				CloseStreams();
				options.StartIndex = 0;
				options.IsStarted = false;
			}
		}

		private void ReportProgress()
		{
			// Skips when the flag is off, the step is 0 or Offset is 0; the Offset check also
			// guards the division below.
			if (!options.IsEncoded || options.ByteCount == 0 || options.Offset == 0)
				return;

			try
			{
				// Gives the share consumed: with Offset 1000 and 400 bytes still available,
				// percent is 60. The long cast keeps the multiply by 100 from overflowing int.
				int percent = (int)(((long)options.Offset - InputStream.Available()) * 100 / options.Offset);
				// ByteCount is the step. With step 25 and percent 60, the loop fires 25 and 50,
				// then leaves bufferedCount at 3 so that 75 fires on a later call.
				while (percent >= options.ByteCount * bufferedCount)
				{
					OnProgress(options.ByteCount * bufferedCount);
					bufferedCount++;
				}
			}
			catch (IOException)
			{
				throw new DecodeException(5, StringResolver.Decode(0, typeof(RawBytesValue), 2007795450, null));
			}
		}
	}
}

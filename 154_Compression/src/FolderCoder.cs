/*
 * Wires a folder's coders into a graph and runs them to pack or unpack data. Each bind pair
 * (fromCoder, fromStream, toCoder, toStream) joins one coder output to one coder input through a
 * new CoderStream. Coders with no incoming pair are sources, those with no outgoing pair are
 * sinks, and PrepareCoders orders the coders level by level from the sources. Encode feeds one
 * input stream into the first source and stores sizes, CRCs and stream positions in the folder.
 * Decode feeds packed streams into the sources and sends the single sink's output to the
 * destination.
 */
using System;

namespace Compression
{
	/// <summary>
	/// Links the coders of a folder and runs them to pack or unpack its streams.
	/// </summary>
	internal sealed class FolderCoder
	{
		/// <summary>
		/// Set by SetInputStream; LinkCoders attaches it to input 0 of the first source coder only.
		/// </summary>
		private InStream inputStream;

		public void AddCoder(CoderBase coder)
		{
			this.coders.e(coder);
		}

		public void AddBindPair(int fromCoder, int fromStream, int toCoder, int toStream)
		{
			this.bindPairs.e(new IntQuad(fromCoder, fromStream, toCoder, toStream));
		}

		/// <summary>
		/// Connects the coders through intermediate streams and attaches the input and output streams.
		/// </summary>
		public void LinkCoders()
		{
			if (this.bindPairs.i() == 0)
			{
				// With no pairs the coders form a chain: three coders give pairs (0,0,1,0) and
				// (1,0,2,0).
				this.CreateDefaultBindPairs();
			}
			for (int i = 0; i < this.bindPairs.i(); i++)
			{
				IntQuad pair = this.bindPairs.j(i);
				CoderStream stream = new CoderStream(this.password);
				CoderBase fromCoder = this.coders.r(pair.First);
				fromCoder.SetOutputStream(pair.Second, stream);
				CoderBase toCoder = this.coders.r(pair.Third);
				toCoder.SetInputStream(pair.Fourth, stream);
				this.tempStreams.e(stream);
			}
			if (this.inputStream != null)
			{
				IndexList sources = this.GetSourceCoders();
				if (sources.i() > 0)
				{
					CoderBase first = this.coders.r(sources.c(0));
					first.SetInputStream(0, this.inputStream);
				}
			}
			// Each coder output that no pair names as fromCoder and fromStream becomes a folder
			// output. The first takes outStreams[0]; later ones get new CoderStreams, which
			// MergeOutputStreams appends to the first after the run.
			if (this.outStreams.i() > 0)
			{
				bool firstUsed = false;
				for (int i = 0; i < this.coders.i(); i++)
				{
					CoderBase coder = this.coders.r(i);
					for (int j = 0; j < coder.GetStreamCount(); j++)
					{
						IntQuad pair = this.FindOutBindPair(i, j);
						if (pair != null)
						{
							continue;
						}
						if (!firstUsed)
						{
							OutStream output = this.outStreams.G(0);
							coder.SetOutputStream(j, output);
							firstUsed = true;
						}
						else
						{
							CoderStream stream = new CoderStream(this.password);
							this.tempStreams.e(stream);
							coder.SetOutputStream(j, stream);
							this.outStreams.e(stream);
						}
					}
				}
			}
		}

		public void CloseStreams()
		{
			for (int i = 0; i < this.tempStreams.i(); i++)
			{
				CoderStream stream = this.tempStreams.l(i);
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Links the coders and computes the order in which they run.
		/// </summary>
		public void PrepareCoders()
		{
			// Linking comes first because sources and levels are read from the bind pairs, which
			// LinkCoders fills when empty. For the chain 0 to 1 to 2 the order is 0, 1, 2, and the
			// loop stops at a level with no successors.
			this.LinkCoders();
			IndexList sources = this.GetSourceCoders();
			this.coderOrder.l(sources);
			IndexList current = sources;
			while (current != null && current.i() > 0)
			{
				IndexList next = this.GetNextCoders(current);
				this.coderOrder.l(next);
				current = next;
			}
		}

		public void Clear()
		{
			this.coders.j();
			this.tempStreams.j();
			this.bindPairs.j();
			this.coderOrder.j();
			this.unpackSizes.j();
			// outStreams gets a new list rather than being emptied; inputStream and password are
			// not reset.
			this.outStreams = new OutStreamList();
		}

		/// <summary>
		/// Unpacks a folder from its packed streams into the output.
		/// </summary>
		public void Decode(FolderInfo folder, UnpackInfo packStreams, PackInfo source, OutStream output)
		{
			PackInfo packSource = source;
			this.coders.l(folder.a);
			this.PrepareCoders();
			// Pack streams, destination and unpack sizes are bound after PrepareCoders, because
			// SetUnpackSizes walks coderOrder and SetDestination reads the linked pairs.
			this.BindPackStreams(folder, packStreams, packSource);
			this.SetDestination(output);
			this.SetUnpackSizes(folder.U);
			try
			{
				// A user abort passes through unchanged. Any other failure becomes error 105 about
				// the password when folder.G() is true, and is otherwise wrapped as PgpException.
				try
				{
					this.RunCoders();
					this.MergeOutputStreams();
				}
				catch (UserAbortException)
				{
					throw;
				}
				catch (Exception ex)
				{
					if (folder.G())
					{
						throw new PgpException(105, "The password is missing or incorrect.");
					}
					throw new PgpException(ex);
				}
			}
			finally
			{
				// Runs in finally, so the intermediate streams close even when a coder throws.
				this.CloseStreams();
			}
		}

		private void CreateDefaultBindPairs()
		{
			for (int i = 0; i < this.coders.i() - 1; i++)
			{
				this.AddBindPair(i, 0, i + 1, 0);
			}
		}

		private IntQuad FindOutBindPair(int coderIndex, int streamIndex)
		{
			for (int i = 0; i < this.bindPairs.i(); i++)
			{
				IntQuad pair = this.bindPairs.j(i);
				if (pair.First == coderIndex && pair.Second == streamIndex)
				{
					return pair;
				}
			}
			return null;
		}

		private IndexList GetNextCoders(IndexList current)
		{
			IndexList result = new IndexList();
			for (int i = 0; i < current.i(); i++)
			{
				int coderIndex = current.c(i);
				IndexList targets = this.GetOutputCoders(coderIndex);
				for (int j = 0; j < targets.i(); j++)
				{
					// Skips duplicates within one level, so a coder fed by two coders of the same
					// level appears once in that level.
					if (!result.f(targets.c(j)))
					{
						result.e(targets.c(j));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Finds the coders that no other coder feeds.
		/// </summary>
		private IndexList GetSourceCoders()
		{
			IndexList result = new IndexList();
			for (int i = 0; i < this.coders.i(); i++)
			{
				if (this.GetInputCoders(i).i() == 0)
				{
					result.e(i);
				}
			}
			return result;
		}

		/// <summary>
		/// Finds the coders that feed no other coder.
		/// </summary>
		private IndexList GetSinkCoders()
		{
			IndexList result = new IndexList();
			for (int i = 0; i < this.coders.i(); i++)
			{
				if (this.GetOutputCoders(i).i() == 0)
				{
					result.e(i);
				}
			}
			return result;
		}

		private IndexList GetInputCoders(int coderIndex)
		{
			IndexList result = new IndexList();
			for (int i = 0; i < this.bindPairs.i(); i++)
			{
				if (this.bindPairs.j(i).Third == coderIndex)
				{
					result.e(this.bindPairs.j(i).First);
				}
			}
			return result;
		}

		private IndexList GetOutputCoders(int coderIndex)
		{
			IndexList result = new IndexList();
			for (int i = 0; i < this.bindPairs.i(); i++)
			{
				if (this.bindPairs.j(i).First == coderIndex)
				{
					result.e(this.bindPairs.j(i).Third);
				}
			}
			return result;
		}

		/// <summary>
		/// Runs the coders in order and records the sizes of their input streams.
		/// </summary>
		private void RunCoders()
		{
			for (int i = 0; i < this.coderOrder.i(); i++)
			{
				CoderBase coder = this.coders.r(this.coderOrder.c(i));
				coder.Execute();
				// After each coder runs, the processed size of every input stream is appended to
				// unpackSizes in run order; Encode stores this list in folder.U.
				coder.ValidateOutputSizes();
				long num = 0L;
				for (int j = 0; j < coder.GetInfo().NumInStreams; j++)
				{
					InStream input = coder.GetInputStream(j);
					num = input.GetProcessedSize();
					this.unpackSizes.e(num);
				}
			}
		}

		/// <summary>
		/// Appends the additional output streams to the first one.
		/// </summary>
		private void MergeOutputStreams()
		{
			if (this.outStreams.i() > 1)
			{
				OutStream output = this.outStreams.G(0);
				for (int i = 1; i < this.outStreams.i(); i++)
				{
					CoderStream stream = (CoderStream)this.outStreams.G(i);
					FolderCoder.CopyStream(stream, output);
					stream.Close();
				}
			}
			this.CloseStreams();
		}

		private static void CopyStream(CoderStream input, OutStream output)
		{
			byte[] array = new byte[4096];
			while (true)
			{
				int num = input.Read(array, 0, array.Length);
				if (num <= 0)
				{
					break;
				}
				output.Write(array, 0, num);
			}
		}

		private void SetDestination(OutStream output)
		{
			IndexList sinks = this.GetSinkCoders();
			// Exactly one sink is required, and its output 0 becomes the destination.
			if (sinks.i() != 1)
			{
				throw new PgpException("Destination coder is not unique.");
			}
			this.coders.r(sinks.c(0)).SetOutputStream(0, output);
		}

		/// <summary>
		/// Attaches the packed streams to the input streams of the source coders.
		/// </summary>
		private void BindPackStreams(FolderInfo folder, UnpackInfo packStreams, PackInfo source)
		{
			IndexList sources = this.GetSourceCoders();
			int packIndex = 0;
			for (int i = 0; i < sources.i(); i++)
			{
				CoderBase coder = this.coders.r(sources.c(i));
				CoderInfo info = coder.GetInfo();
				for (int j = 0; j < info.NumInStreams; j++)
				{
					// packIndex runs on across all source coders, so folder.H lists pack streams
					// by source coder and then by input stream.
					CoderProperty packStream = packStreams.a(folder.H.c(packIndex));
					packIndex++;
					FilterInput input = new FilterInput(source, packStream.c, packStream.P);
					coder.SetInputStream(j, input);
					input.l(info.NumInStreams == 1);
				}
			}
		}

		private void AddOutputStream(OutStream output)
		{
			this.outStreams.e(output);
		}

		private UnpackInfo GetPackStreams()
		{
			UnpackInfo result = new UnpackInfo();
			for (int i = 0; i < this.outStreams.i(); i++)
			{
				OutStream output = this.outStreams.G(i);
				CoderProperty packStream = new CoderProperty();
				packStream.X = output.GetCrc();
				packStream.P = output.GetProcessedSize();
				result.e(packStream);
			}
			return result;
		}

		private void LoadFolder(FolderInfo folder)
		{
			CoderList folderCoders = folder.a;
			for (int i = 0; i < folderCoders.i(); i++)
			{
				this.AddCoder(folderCoders.r(i));
			}
			// Pairs are taken only when folder.lnb is set; otherwise LinkCoders builds the default
			// chain.
			if (folder.lnb != null)
			{
				this.bindPairs.l(folder.lnb);
			}
		}

		private void SetUnpackSizes(UnpackSizeList sizes)
		{
			int sizeIndex = 0;
			for (int i = 0; i < this.coderOrder.i(); i++)
			{
				CoderBase coder = this.coders.r(this.coderOrder.c(i));
				for (int j = 0; j < coder.GetInfo().NumOutStreams; j++)
				{
					// Sizes are handed out one per output stream in run order: two single-output
					// coders take sizes[0] and sizes[1], and a shorter list throws.
					if (sizeIndex >= sizes.i())
					{
						throw new PgpException("unpacked size invalid");
					}
					coder.GetOutputStream(j).SetSize(sizes.m(sizeIndex));
					sizeIndex++;
				}
			}
		}

		/// <summary>
		/// Computes the stream positions of each bind pair.
		/// </summary>
		public StreamSizeInfo GetStreamSizes()
		{
			StreamSizeInfo result = new StreamSizeInfo();
			for (int i = 0; i < this.bindPairs.i(); i++)
			{
				StreamTotals totals = new StreamTotals();
				IntQuad pair = this.bindPairs.j(i);
				// V is the flat output index: the output counts of all earlier coders plus Second.
				// For coders with 1 and 2 outputs, a pair from coder 1, stream 1 gives V = 1 + 1 =
				// 2; E is built the same way from input counts, Third and Fourth.
				for (int j = 0; j < pair.First; j++)
				{
					totals.V += this.coders.r(j).GetInfo().NumOutStreams;
				}
				totals.V += pair.Second;
				for (int j = 0; j < pair.Third; j++)
				{
					totals.E += this.coders.r(j).GetInfo().NumInStreams;
				}
				totals.E += pair.Fourth;
				result.e(totals);
			}
			return result;
		}

		public UnpackSizeList GetUnpackSizes()
		{
			UnpackSizeList sizes = new UnpackSizeList();
			sizes.l(this.unpackSizes);
			UnpackSizeList result = sizes;
			return result;
		}

		public void SetPassword(string password)
		{
			this.password = password;
		}

		public void ResetState()
		{
		}

		/// <summary>
		/// Packs the input into the output and stores the resulting sizes in the folder.
		/// </summary>
		public void Encode(FolderInfo folder, InStream input, OutStream output)
		{
			this.LoadFolder(folder);
			this.SetInputStream(input);
			this.AddOutputStream(output);
			this.PrepareCoders();
			try
			{
				this.RunCoders();
				// Sizes and CRCs are read after Flush and before MergeOutputStreams, so each
				// output stream is recorded on its own before the extra streams are appended to
				// the first.
				output.Flush();
				folder.W = this.GetPackStreams();
				folder.w = this.GetStreamSizes();
				folder.U = this.GetUnpackSizes();
				this.MergeOutputStreams();
			}
			finally
			{
				this.CloseStreams();
			}
		}

		public void SetInputStream(InStream input)
		{
			this.inputStream = input;
		}

		/// <summary>
		/// Coders in folder order; bind pairs and coderOrder refer to them by index.
		/// </summary>
		private CoderList coders = new CoderList();
		private StreamList tempStreams = new StreamList();
		private BindPairList bindPairs = new BindPairList();
		private UnpackSizeList unpackSizes = new UnpackSizeList();
		private IndexList coderOrder = new IndexList();
		private OutStreamList outStreams = new OutStreamList();
		private string password = "";
	}
}

using System;
using System.IO;
using System.Security;
using System.Security.Permissions;
using rxo220B;

namespace rxo220B
{
	internal class CompressedStreamReader : pDf
	{
		#region Fields
		//does the actual work
		private pDw mDeflateStream = null;

		private oSR mInputStream = null;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new reader ready to decompress.
		/// </summary>
		public CompressedStreamReader() : base() 
		{	
			mDeflateStream = new pDw(this, new object());

			// The deflate worker is built with this reader as its owner and given the setting in
			// t(true) before any input is attached.
			mDeflateStream.t(true);
		}
		#endregion

		public void SetInputStream(oSR sbInput)
		{
			mDeflateStream.N(sbInput);
			mInputStream = sbInput;
		}

		public void CloseInputStream()
		{
			if (mInputStream != null)
			{
				try
				{
					// The stream is cleared only after di() returns, so a failed close keeps the
					// reference and its IOException is rethrown as error code 501.
					mInputStream.di();
					mInputStream = null;
				}
				catch (System.IO.IOException e)
				{
					throw new fkZ(
						501, "Close input stream error:" + e);
				}
			}
		}

		
		/// <param name="closeStreamAfterCompress"></param>
		public void SetCloseStreamAfterCompress(bool closeStreamAfterCompress)
		{
			if (closeStreamAfterCompress)
				mDeflateStream.S("CloseStreamAfterCompress=true");
			else
				mDeflateStream.S("CloseStreamAfterCompress=false");
		}

		public string GetCloseStreamAfterCompress()
		{
			string setting = mDeflateStream.S("CloseStreamAfterCompress");
			return setting;
		}

		
		public void Reset()
		{
			mDeflateStream.k();
		}

		/// <summary>
		/// Put the inputfile
		/// </summary>
		/// <param name="inputFile">the file to be decompressed</param>
		public void SetInputFile(string inputFile)
		{
			mDeflateStream.my(inputFile);
			mDeflateStream.Qx();
		}

		/// <summary>
		/// Start decompress and put the outputfile. 
		/// </summary>
		/// <param name="outputFile">the file to be generated </param>
		public void SetOutputFile(string outputFile)
		{
			mDeflateStream.S("WriteToFile=true");
			mDeflateStream.my(outputFile);
		}

	    public fbu CreateReader(string inputFile)
	    {
            // Progress output must be turned on before the wrapper is made, because blocks reach
            // the wrapper through the progress callback; EndProgress turns it off again.
            mDeflateStream.S("WriteToProgressEvent=true");
	        fkY res = new fkY(mDeflateStream);
	        res.JJd(inputFile);
	        fbu retValue = res;
            return retValue;
	    }

		/// <summary>
		/// Calls Decompress
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="output"></param>
		public void DecompressLastEntry(string entryName, byte[] output)
		{
			mDeflateStream.b();
			// Index of the last entry; the worker must be opened with b() before its entry count
			// can be read.
			int entryCount = mDeflateStream.Qy() - 1;
			mDeflateStream.C(entryCount, entryName);
			mDeflateStream.e(entryCount, output);
		}

		public void EndProgress()
		{
			mDeflateStream.S("WriteToProgressEvent=false");
			mDeflateStream.P();
		}

		/// <param name="inputFile"></param>
        public void SetArchive(string inputFile)
		{
			mDeflateStream.P(inputFile);
		}
		
		/// <summary>
		/// Calls Decompress
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="output"></param>
		public void DecompressEntry(string entryName, byte[] output)
		{
			// The call order is fixed: settings, archive, R(), open, then read entry 0 into the
			// output, then M().
			mDeflateStream.S("WriteToFile=true");
			mDeflateStream.P(entryName);
			mDeflateStream.R();
			mDeflateStream.b();
			int entryCount = 0;
			mDeflateStream.C(entryCount, entryName);
			mDeflateStream.e(entryCount, output);
			mDeflateStream.M();
		}

		/// <summary>
		/// Look at an entry in the ZipFile.
		/// </summary>
		/// <param name="entryName"></param>
		public bool HasEntry(string entryName)
		{
			int count = mDeflateStream.Qy();
		
			for (int i = 0; i < count; i ++)
			{
				// The comparison is exact and case-sensitive, through string.Equals.
				if (mDeflateStream.j(i).Equals(entryName))
				{
					return true;
				}
			}
			return false;
		}
		#region Events

		/// <summary>
		/// Fires before an entry is decompressed.
		/// </summary>
		public void Kx(int objectIdentifier, bool[] bCancel)
		{ 
		}
        
		/// <summary>
		/// Fires after an entry is decompressed.
		/// </summary>
		public void nU(int totalEntryCount)
		{ 
		}
        
		/// <summary>
		/// Fires when the sender object begin to decompress an archive.
		/// </summary>
		public void Jm(
			string entryName, 
			System.Int32 nCurrentEntry, 
			System.Int32 nTotalEntries, 
			string outputFile, 
			bool[] bCancel)
		{ 
		}

		/// <summary>
		/// Fires when all the entries have been successfully added.
		/// </summary>
		public void Ko(
			string[] entryNames, 
			bool[] bCancel)
		{ 
		}

		/// <summary>
		/// Fires when an entry decompress is completed.
		/// </summary>
		public void Ks(
			int objectIdentifier,
			string[] outputFiles)
		{ 
		}

		/// <summary>
		/// Fires when a data block has been produced
		/// </summary>
		public void Jw(
			byte[] block,
			string currentEntryFile, 
			long entryBytesProcessed, 
			int operationBytesProcessed) 
		{ 
		}
		#endregion Events

	}//end class CompressedStreamReader

}//end namespace

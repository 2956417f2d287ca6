using System;
using System.Security;
using System.Security.Permissions;
using rxo220B;

namespace rxo220B
{
	//Collects the decompressed blocks in memory.
	internal sealed class ExcelCompressedStreamReader : fbu
	{
		#region Fields
		/// <summary>
		/// collects the produced blocks
		/// </summary>
		private pCa thisSorter = new pCa();
	
		#endregion

		#region Constructors

		public ExcelCompressedStreamReader(pDw l) : base(l)
		{	
		}

		#endregion

		/// <summary>
		/// Gets the collected bytes.
		/// </summary>
		public byte[] GetBytes()
		{
			byte[] retVal = thisSorter.k();
			return retVal;
		}

		/// <summary>
		/// Collects a produced block.
		/// </summary>
		/// <param name="block"></param>
		/// <param name="entryFileName"></param>
		/// <param name="entryBytesProcessed"></param>
		/// <param name="operationBytesProcessed"></param>
		public override void Jw(
			byte[] block,
			string entryFileName, 
			long entryBytesProcessed, 
			int operationBytesProcessed) 
		{
			// A null block is skipped. Any failure while storing a block is wrapped in fkZ.
			if (block != null) 
			{
				try
				{
					thisSorter.R(block);
				}
				catch (System.Exception e)
				{
					throw new fkZ(e);
				}
			}
		}

		/// <summary>
		/// The implementation of Decompress for the subclass to use.
		/// </summary>
		public override bool JJZ()
		{
			// Always returns false after handing t to the worker.
			p.nV(t);
			bool retVal = false;
			return retVal;
		}

		/// <summary>
		/// Before Decompress, need to set the inputfile.
		/// </summary>
		/// <param name="inputFile">the file to be decompressed</param>
		public override void JJd(string inputFile)
		{
			base.JJd(inputFile);
		}

		public override void JJd()
		{
			p.D(null);
		}
	
	}//end class ExcelCompressedStreamReader
}//end namespace

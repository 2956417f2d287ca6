using System;

namespace App.Failures
{
	/// <summary>
	/// Table parts of the workbook.
	/// </summary>
	internal class PartRegistry
	{
        private ObjectList partIds = new ObjectList();
        private ObjectList handlers = new ObjectList();
        private ObjectList partNames = new ObjectList();

		public PartRegistry()
		{
		}

		public void RegisterPart(string path,LogWriterBase writer)
		{
            int n = ParseSheetNumber(path);
			TableHandler dr;
			if(n > 0)
			{
				dr = new TableHandler();
				dr.HHl(writer);
				partIds.Add(n);
				handlers.Add(dr);
				partNames.Add("");
			}
		}

		/// <summary>
		/// Removes all registered parts.
		/// </summary>
        public void Clear()
		{
			partIds.Clear();
			handlers.Clear();
			partNames.Clear();
		}
        
        /// <summary>
		/// Returns the number taken from the path of the part with the given index,
		/// or -1 if the index is out of range.
		/// </summary>
		/// <param name="index">Index of the part.</param>
		/// <returns>Number of the part, and -1 if there is no such part.</returns>
		public int GetPartId(int index)
		{
			int sheetNum;
			if (index >= 0 && index < partIds.O())
			{
				sheetNum = (int)partIds.a(index);
			}
			else
			{
                sheetNum = -1;
			}
			return sheetNum;
		}

		/// <summary>
		/// Sets the name of the part with the given index.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="name"></param>
		public void SetPartName(int index, string name)
		{
            if (index >= 0 && index < partNames.O())
			{
				partNames.d(index, name);
			}
		}

		/// <summary>
		/// Returns the name of the part with the given index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetPartName(int index)
		{
			string retVal;
			if (index >= 0 && index < partNames.O())
			{
				retVal = (string)partNames.a(index);
			}
			else
			{
				retVal = null;
			}
			return retVal;
		}

        public string GetPartXml(int index)
		{
			string text;
			if (index >= 0 && index < partIds.O())
			{
				text = ((StringSlot)handlers.a(index)).R();
			}
			else
			{
				text = null;
			}

			return text;
		}

		/// <summary>
		/// Returns the number of registered parts.
		/// </summary>
		/// <returns></returns>
		public int Count()
		{
			return partIds.O();
		}
		/// <summary>
		/// Returns the display name of the table with the given index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
        public string GetDisplayName(int index)
		{
			return ((TableHandler)handlers.a(index)).DisplayName();
		}

		/// <summary>
		/// Returns the reference of the table with the given index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
        public string GetReference(int index)
		{
			return ((TableHandler)handlers.a(index)).Reference();
		}

		/// <summary>
		/// Returns the number from a tableN.xml path, or -1 if there is none.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private int ParseSheetNumber(string path)
		{
            int x = path.LastIndexOf('/');
			int y = path.LastIndexOf('.');
			if(x < y && x > 0 && (x + 6) < path.Length)
			{
				string numStr = PathUtil.N(path,x+6,y);
            
				return int.Parse(numStr);
			}
			else 
				return -1;
		}
	}
}

namespace ixberia {
	/// <summary>
	///  This class is used to create the JSON body for stored procedures.
	/// </summary>
	internal class IHK : IHN {
		/// <summary>
		/// Adds every input column that is not skipped to the JSON body.
		/// </summary>
		/// <param name="columns">Columns of the procedure.</param>
		/// <param name="parameters">Holds the values of all columns.</param>
		/// <param name="skipColumns">The columns to leave out.</param>
		/// <returns>Json string.</returns>
		public static string G(WIc[] columns, IIG parameters, string skipColumns) {
			RA body = new RA();
			foreach (WIc column in columns) {
				// Only columns where L() returns 1 are written; a column named in skipColumns is
				// left out even then, and the match ignores case.
				if (column.L() == 1 && !OG.i(skipColumns, column.Q(), true)) {
					// The JSON key is the column's internal name when it has one, otherwise its
					// plain name.
					body.n("/json/" + OG.Yn(column.XJ("other:internalname"), column.Q()), parameters.AT(column.Q()), As.GI(column.y(), RV<RO>.R));
				}
			}
			return body.ToString();
		}
		
		/// <summary>
		/// Adds every column that has a value to the JSON body, followed by the file details.
		/// </summary>
		/// <param name="columns">Columns of the procedure.</param>
		/// <param name="parameters">Holds the values of all columns.</param>
		/// <param name="filePath">The filepath to be uploaded.</param>
		/// <param name="fileContent">The Content of the file to be uploaded.</param>
		/// <returns>Json string.</returns>
		public static string G(WIc[] columns, IIG parameters, string filePath, string fileContent) {
			RA body = new RA();
			foreach (WIc column in columns) {
				string value = parameters.AT(column.Q());
				int valueType = As.GI(column.y(), RV<RO>.R);
				// Values of columns whose y() is 6 are parsed and reformatted with IHN.tL before
				// they go into the body.
				if (column.y() == 6 && !OG.BU(value)) {
					value = YM.G(value, false, true).gO(IHN.tL);
				}
				string name = OG.Yn(column.XJ("other:internalname"), column.Q());
				// FileLocation is a local path used to read the file, so it is never sent; empty
				// values are skipped so they do not overwrite server fields.
				if (!OG.YI(name, "FileLocation") && !OG.BU(value)) {
					body.n("/json/" + name, value, valueType);
				}
			}
			// Item batches carry no file, so the file fields are added only for other procedures
			// and only when content was read.
			if (!OG.BU(fileContent) && !OG.YI(parameters.AT("procName"), "UploadItemBatches")) {
				try {
					body.n("/json/FileName", OG.hs(filePath), RV<RO>.R);
					body.n("/json/UploadedFileContentType", IHB.G(OG.hX(filePath)), RV<RO>.R);
					// The length is read from the file on disk, so a missing file raises an
					// IOException that is rethrown as a 500.
					body.n("/json/UploadedFileLength", OG.he(filePath).ToString(), RV<RO>.L);
					body.n("/json/FileContents", fileContent, RV<RO>.R);
					body.n("/json/UploadedText", fileContent, RV<RO>.R);
					body.n("/json/UploadedFileName", OG.hs(filePath), RV<RO>.R);
				} catch (System.IO.IOException ex) {
					throw new YT("500", OG.kX(ex));
				}
			}
			return body.ToString();
		}
		public IHK() {
		}
	}
}

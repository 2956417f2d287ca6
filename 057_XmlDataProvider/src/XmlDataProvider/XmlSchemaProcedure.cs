using System;


#pragma warning disable 1591, 1573, 0162, 0219


namespace XmlDataProvider
{
	/// <summary>
	/// This class drops a table.
	/// \liScope Global
	/// \nosubgrouping
	/// </summary>
	internal class XmlSchemaProcedure : XmlProviderOps, ICommand {

        /// <summary>
        /// Drops the table; errors are ignored.
        /// </summary>
        public void Execute(IExecutionContext pPOM) {
            try {
                Initialize ( pPOM );
                DropTable();
            }
            catch(Exception) {
            }
        }

        /// <summary>
        /// Returns an empty command text.
        /// </summary>
        public string GetCommandText() {
            string result = "";
            return result;
        }

    }
}

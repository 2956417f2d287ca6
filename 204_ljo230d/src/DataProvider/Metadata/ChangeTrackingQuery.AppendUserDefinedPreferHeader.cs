namespace DataProvider.Metadata
{
	internal partial class ChangeTrackingQuery : ODataEntityHandlerBase
	{
		#region Private Methods

		private void AppendUserDefinedPreferHeader(string userDefinedPreferHeader)
		{
			string variableValue;
			HeaderEnumerator headerNames = fheaders.F();

			while (headerNames.@as())
			{
				string headerName = (string)headerNames.aM();

				// Check if the user supplied any of the headerValues, if so it should override the values which we add.
				if (StringUtil.wt(userDefinedPreferHeader, headerName, true))
					continue;

				if (!StringUtil.Xp(preferHeader.ToString()))
				{
					preferHeader.wn(",");
				}

				preferHeader.wn(headerName);

				if (!StringUtil.Xp(variableValue = fheaders.K(headerName)))
				{
					preferHeader.wn("=").wn(variableValue);
				}
			}
		}
		#endregion
	}

}

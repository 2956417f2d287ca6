namespace dgp150N
{
	/// <summary>
	/// Close alive connection operation.
	/// </summary>
	internal class Ndm : CW
	{
		/// <summary>
		/// Parameters, return values.
		/// </summary>
		/// <returns>string</returns>
		public string cq()
        {
            string requestData =
            "<rsb:info desc='Close the alive http connections.'>" +

            // Connection params.
              "<input name='connectionid' desc='The connection id.' required='true' />"

            // Trailing.
            + "</rsb:info>";
            return requestData;
        }

		/// <summary>
		/// Implementation.
		/// </summary>
		/// <param name="input"></param>
		public void Yb(NaF input)
        {
            // Closes the kept-alive HTTP connections registered under this id.
            string id = input.gK("connectionid");
            NdE.W(id);
        }
	}
}

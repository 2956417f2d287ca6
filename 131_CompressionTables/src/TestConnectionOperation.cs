namespace Compression.Tables {
    /// <summary>
    /// Checks that the cluster can be reached, using the prepared request.
    /// </summary>
    internal class TestConnectionOperation : ConnectionOperationBase, IClusterOperation
    {
        public void Execute(IServiceContext ctxt)
        {
          this.Initialize(ctxt);
          ctxt.Yw(new ConnectionTestService(), requestNode);
        }

        public string Description()
        {
          TextBuilder builder = new TextBuilder();
          // The '*' input means every connection input is accepted; the output is the single
          // "success" value.
          builder.nc("<rsb:info                     desc='Test the connection to see if we can communicate with HPCC.'>");
          builder.nc("<input name='*'               desc='All inputs are available.' />");
          builder.nc("<output name='success'        desc='Whether the test was successful or not.' />");
          builder.nc("</rsb:info>");
          string info_spec_md5 = builder.ToString();
          return info_spec_md5;
        }
    }
}

using System;
using System.Management;
using System.Web;

namespace SapConnector
{
	/// <summary>
	/// SAPセレクター: 接続テスト
	/// </summary>
	internal class TestConnectionCommand : RfcConnector, IOperation
	{
		/// <summary>
		/// The SAP ExecutorAPI::TestConnection method provides a connectivity test by 
		/// opening a connection to the SAP system and then closing it. 
		/// This can be used to verify that the connection parameters are correct and that the SAP is active. 
		/// </summary>
		public String GetDescriptionXml()
		{
			// The timeout input defaults to 60 seconds and 0 means no timeout; the text here is
			// what callers see as the operation's documentation.
			String content = "<rsb:info desc='Tests the connection.'>"
				+ ConnectorBase.M
				+ "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
				+ "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"
				+ "</rsb:info>";
			return content ;
		}

		//////////////////////////////////////////////////////////////////////
		// Execute実装

		/// <summary>
		/// エージェント実行
		/// </summary>
		/// <param name="rt">ランタイム ハンドラ</param>
		public void TestConnection(ActionContext rt)
		{
			// 1. パラメータ受け取り
			// エージェント パラメータ

			try
			{
				// Configure must run before ParamWriter is checked, since it applies the
				// connection settings from the runtime.
				this.Configure(rt);

				if (ParamWriter.m() == false)
				{
					ParamWriter.h();
				}
			}
			catch (RfcException ex)
			{
				// The status code and text are reported only when a status exists and no RFCUrl
				// was given; with an RFCUrl the original exception passes through as it is.
				if (HasStatus == true && !HttpUtil.AK(rt.Sr("RFCUrl")))
				{
					throw MessageCatalog.CreateException("Test Connection", "ERROR: {0}. Message: {1}", StatusCode, StatusText);
				}
				else
				{
					// Rethrowing with "throw ex" resets the stack trace to this method.
					throw ex;
				}
			}
			finally
			{
				// 使用済み JCO
				ParamWriter.T();
			}
		}
	}
}

/*
 * Tests a connection by asking ExchangeFindItemFieldCommand for at most one item from the inbox
 * with every column, using the server url from the context. Load discards every result node and
 * Documentation returns an empty string, so the test writes no output rows.
 */
using System.Data.Common;

namespace EvdeFen.ODBCm.Exchange {
  class ExchangeTestPoker : DataProcessor, IOperation, ICommand
  {
    AttrNode _connection = null;
    IRSBusContext m_rsbContext = null;


    public void Prepare(IRSBusContext context)
    {
      m_rsbContext = context;
      Init(m_rsbContext);
      LanguageService o = (LanguageService)context.GetClassicObject("language.service");
      _connection = o.GetNext("_connection");
      AttrNode query = o.GetNext("_query");

      string folderName = "inbox";
      int limit = 1;
      string select = "*";

      requestNode.SetAttr("url", context.GetAttributeString("server"));
      requestNode.SetAttr("limit", "" + limit);
      requestNode.SetAttr("foldername", folderName);
      requestNode.SetAttr("select", select);

      responseNode.Clear();
      context.ExecuteCore(new ExchangeFindItemFieldCommand(), requestNode, this);
    }

    public string Documentation()
    {
      string body = "";
      return body;
    }

    public void Load(AttrNode node)
    {
      
    }
  }
}

/*
 * The static constructor fills static configuration that every user of this class shares, and C#
 * runs it before the class is first used. It reads three connector property strings into
 * ADOProperties and registers an ExchangeConnectorFactory through ADODotNetUtility. It then fills
 * sqlQueryMapping with six keys, each naming the handler type that serves that kind of query.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Drawing.Design;
using System.Security.Authentication;

using EvdeFen.ODBCm;

namespace EvdeFen.ODBCm.Exchange {
  class ExchangeADODotNetConnectorFactory {
    /// <summary>
    /// Login and oAuthVerifierSet start out false, and as statics they hold one value for the whole
    /// process.
    /// </summary>
    public static bool Login = false;
    public static bool oAuthVerifierSet = false;
    public static string[] embeddedOAuthKey = new string[] {};
    public static string[] embeddedOAuthSecret = null;
    public static Hashtable<string,Type> sqlQueryMapping = new Hashtable<string,Type>();
    public static Hashtable<string,Type> rsbCommandMapping = null;
    public static Properties ADOProperties = new Properties();
    static ExchangeADODotNetConnectorFactory() {

      ADOProperties.Read("UseOAuth=*");
      ADOProperties.Read("XAuthProperties=User,Password");
      ADOProperties.Read("HasEmbeddedOAuthToken=True");      
      
      ADODotNetUtility.SetConnectorFactory(new ExchangeConnectorFactory());
        
      ////SELECT Queries.
      sqlQueryMapping.Put("MELMETRO.EXCHANGEADOOPS.SELECT", typeof(ExchangeSelectArray));
      ////INSERT Queries.
      sqlQueryMapping.Put("MELMETRO.EXCHANGEADOOPS.ADD", typeof(ExchangeInsert));
      ////UPDATE Queries.
      sqlQueryMapping.Put("MELMETRO.EXCHANGEADOOPS.UPDATE", typeof(ExchangeUpdate));
      ////DELETE Queries.
      sqlQueryMapping.Put("MELMETRO.EXCHANGEADOOPS.DELETE", typeof(ExchangeDelete));

      // Besides the four select, add, update and delete keys, EXECUTEOPERATION goes to
      // ExchangeProcessor, which picks a named command at run time. TESTCONNECTION goes to
      // ExchangeTestPoker.
      sqlQueryMapping.Put("MELMETRO.EXCHANGEADOOPS.EXECUTEOPERATION", typeof(ExchangeProcessor));
      sqlQueryMapping.Put("MELMETRO.EXCHANGEADOOPS.TESTCONNECTION", typeof(ExchangeTestPoker));
    
    }
	}

}

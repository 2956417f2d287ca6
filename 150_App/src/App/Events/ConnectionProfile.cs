/*
 * Keeps connection profiles in two static maps keyed by the upper-cased profile name: one maps
 * script names to script text, the other holds a row list. The static constructor fills both maps
 * for the single SPARKSQL name before any static member is used, and LoadRows registers the row
 * list first. Open and GetDefault build a new instance and, when the name is known, take that
 * name's settings and rows from the maps. Lookups upper-case their input, so callers may use any
 * casing.
 */
using System;
using System.Collections.Generic;

namespace App.Events {
  class ConnectionProfile {
    static StringMap<string,StringMap<string,string>> profiles = new StringMap<string,StringMap<string,string>>();
    static StringMap<string,List<string[]>> profileRows = new StringMap<string,List<string[]>>();
    StringMap<string,string> settings = new StringMap<string, string>();
    List<string[]> rows = new RecordList<string[]>();
    /// <summary>
    /// Private, so outside code gets instances only through Open and GetDefault.
    /// </summary>
    ConnectionProfile(){}

    static ConnectionProfile(){
      LoadRows();
      StringMap<string,string> a = new StringMap<string,string>();
      // The key becomes "SPARKSQL", which is what Open and Exists produce from "sparksql" or any
      // other casing.
      profiles.D("SparkSQL".ToUpper(),a);
      a.D("SYS_CONNECT.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info></rsb:script>");
      a.D("SYS_DATA.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified SparkSQL database. Normally you do not use this table directly.\"></rsb:info></rsb:script>");
      a.D("SYS_DISCONNECT.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\"><rsb:info title=\"sys_disconnect\" description=\"This is a system table that disconnects the specified SparkSQL connection.\"></rsb:info></rsb:script>");
      a.D("SYS_TABLECOLUMNS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\"></rsb:info></rsb:script>");
      a.D("SYS_TABLES.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\"><rsb:info title=\"sys_tables\" description=\"This lists the available tables.\"></rsb:info></rsb:script>");
      // Entries ending in .RSB declare inputs and a push operation, while the .RSD entries only
      // describe a table.
      a.D("SYS_ACTIVATELICENSE.RSB","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      a.D("SYS_CLEARMETADATACACHE.RSB","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
      a.D("SYS_INSTALLTRIALLICENSE.RSB","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      a.D("SYS_EXTENSIONCOLUMNS.RSD","<rsb:script xmlns:rsb=\"http://scripts.example/ns/script/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
    }
    public string GetSetting(string sQ){
      string a = null;
      // A null or empty name returns null, and HasSetting reads that null as false.
      if (string.IsNullOrEmpty(sQ)){
        return a;
      }
      // Keys were stored upper-case, so "sys_tables.rsd" becomes "SYS_TABLES.RSD" and finds its
      // entry.
      string b = sQ.ToUpperInvariant();
      if (settings.ContainsKey(b)){
        a = settings.s(b);
      }
      return a;
    }
    public List<string[]> GetRows(){
      return rows;
    }
    public bool HasSetting(string sQ){
      bool a=(GetSetting(sQ)!=null);
      return a;
    }
    public string[] GetSettingValues(){
      RegistryEnumerator a = settings.Q();
      // The array is sized up front from V() and filled in enumeration order from the enumerator
      // that Q() returns.
      string[] b = new string[settings.V()];
      int c = 0;
      while(a.Mt()){
        b[c++] = (string)a.Mu();
      }
      return b;
    }

    public static ConnectionProfile GetDefault(){
      ConnectionProfile a = Open("SparkSQL");
      return a;
    }
    public static bool Exists(string a){
      // A null name throws here because ToUpper is called on it, unlike GetSetting, which checks
      // for null first.
      string b = a.ToUpper();
      bool c=(profiles.ContainsKey(b));
      return c;
    }
    public static ConnectionProfile Open(string sQ){
      string a = sQ.ToUpper();
      ConnectionProfile b = new ConnectionProfile();
      // An unknown name is not an error: the profile keeps its own newly created settings map and
      // rows list, so GetSetting returns null.
      if(profiles.ContainsKey(a)){
        b.settings = profiles.s(a);
        b.rows = profileRows.s(a);
      }
      return b;
    }
    static void LoadRows(){
      List<string[]> a = new RecordList<string[]>();
      // Registered under the same upper-cased key as the settings map, so Open finds both entries
      // with one key.
      profileRows.D("SparkSQL".ToUpper(),a);
      AddRows(a);
    }
    static void AddRows(List<string[]> a){
    }
  }
}

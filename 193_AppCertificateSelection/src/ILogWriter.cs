namespace App.CertificateSelection {
  /// <summary>
  /// Declares methods that take strings, mostly table, column or request names. L and o are each
  /// overloaded, so L(int, string) and L(string) are separate members selected by argument types.
  /// </summary>
  interface ILogWriter {
        
    void L(string request);
    
    void X(string tableName);
    
    void u(string tableName, string name, string driver, bool b);
    
    void c(string tableName);
    
    void L(int contextID, string message);

    void F(string request, string[] arrName);
    
    void R(string columnName);
    
    void O(string name);
    
    void n(string columnName);    
    
    void i(string name, string body);

    void o(string tableName, string name, string driver, bool b);

    void o(string tableName, string inputtable);
  }
}

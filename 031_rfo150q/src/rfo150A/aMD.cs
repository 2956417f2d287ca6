/*
 * Fetches one Salesforce analytics report with its detail rows and passes each row to rs with the
 * report's column labels as field names. hF settles the server URL and session, requests the
 * report over HTTP with a bearer token, and gives the response to a pI parser after handing it
 * this instance. hN, hr and hX keep boolean flags for the element names they receive and collect
 * column keys, column labels and row cells into the instance fields. Once parser.x returns, hF
 * pairs each row's cells with columnNames by position and looks up each column's label in
 * columnLabels.
 */
namespace rfo150A {

internal class aMD : aMH, va, py {
    /// <summary>
    /// Override of va interface.
    /// Return default rsbscript connector info.
    /// </summary>
    public string iF()
    {
        // The info declares reportId as the only required input, an optional reportUrl base, and a
        // wildcard output, since the output fields come from each report's own column labels.
        string info = "<rsb:info desc='Get the custom report.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='reportId'  desc='The ID of the report.' required='true'/><input name='reportUrl' desc='The base report url of the report, like: https://na2.salesforce.com/' /><output name=*          desc='Output the records in report.' /></rsb:info>";
        return info;
    }
    
    public void hF(aRy rs) {
        // If the aBo.iU check holds for either sessionid or serverurl, d(rs) is called; otherwise
        // F and base.u come straight from those two inputs, so using them directly needs both.
        if (aBo.iU(rs.uN("sessionid")) || aBo.iU(rs.uN("serverurl"))) {
            this.d(rs);
        } else {
            F = rs.uN("serverurl");
            base.u = rs.uN("sessionid");
        }
        string url = rs.uN("reportUrl");
        string reportId = rs.uN("reportId");
        string serverUrl = F;
        int index = serverUrl.IndexOf("salesforce.com/");
        serverUrl = axt.m(serverUrl, 0, index + "salesforce.com/".Length);
        // The report ID is checked only after the session step, so a missing ID is reported after
        // d(rs) may already have run.
        if (aBo.iU(reportId))
        {
            throw new aBy("Unable to get customer report, please fill the report ID.");
        }
        if (aBo.iU(url))
        {
            url = serverUrl;
        }
        if (!url.EndsWith("/"))
        {
            url += "/";
        }
        url += aMD.E;
        url = string.Concat(new string[]
        {
            url,
            reportId,
            "?includeDetails=true"
        });
        aso settings = rs.ug();
        settings.vi(rs.uS());
        settings.iC("UsePlatformHTTP", "false");
        lee http = new lee(settings);
        try {
            // The session in base.u is sent with the "Bearer " scheme prefix; the finally block
            // runs http.c() whether the request and parsing succeed or throw.
            http.f("Bearer " + base.u);
            string response = http.B(url);
            pI parser = new pI();
            parser.B(false);
            // This instance goes to parser.U before parser.x runs; the loops below read only rows,
            // columnNames and columnLabels, which hN, hr and hX fill.
            parser.U(this);
            parser.x(response);
            for (int i = 0; i < this.rows.l(); i++)
            {
                aIk row = (aIk)this.rows.H(i);
                // Cells are matched to columns by position: cell j of each row takes the label
                // stored for columnNames entry j, so both lists must follow the same column order.
                for (int j = 0; j < this.columnNames.l(); j++)
                {
                    string column = this.columnNames.H(j).ToString();
                    string label = aJM.O(this.columnLabels.d(column));
                    string value = row.H(j).ToString();
                    rs.gN(label, value);
                }
                rs.ui();
            }
        }
        finally {
            http.c();
        }
    }
    
    public void hX(byte[] data) {
        string text = aBo.LZ(data);
        // The quoted dash in emptyCellValue becomes an empty string; other text of 2 or more
        // characters goes to axt.m with bounds 1 and Length - 1, leaving out the first and last
        // character.
        if (axt.f(text, this.emptyCellValue))
        {
            text = "";
        }
        else
        {
            if (text.Length >= 2)
            {
                text = axt.m(text, 1, text.Length - 1);
            }
        }
        if (this.inCellLabel)
        {
            this.currentRow.Add(text);
        }
        // A column label is stored only under a pending currentColumn key, which is then cleared,
        // so each key takes at most one label.
        if (this.inColumnLabel)
        {
            if (this.currentColumn != null)
            {
                this.columnLabels.U(this.currentColumn, text);
            }
            this.currentColumn = null;
        }
        if (this.inColumnNames)
        {
            this.columnNames.Add(text);
        }
    }
    
    public void hN(string name) {
        if (axt.f(name, this.rowsElement))
        {
            this.inRows = true;
        }
        if (this.inRows)
        {
            if (axt.f(name, "dataCells"))
            {
                this.inDataCells = true;
                this.currentRow = new aIk();
            }
        }
        if (this.inDataCells)
        {
            if (axt.f(name, "label"))
            {
                this.inCellLabel = true;
            }
        }
        if (axt.f(name, "detailColumnInfo"))
        {
            this.inColumnInfo = true;
        }
        else
        {
            // Inside detailColumnInfo, any element other than dataType or label is taken as the
            // column key for the label that follows it.
            if (this.inColumnInfo && !axt.f(name, "dataType") && !axt.f(name, "label"))
            {
                this.currentColumn = name;
            }
            else
            {
                if (this.inColumnInfo && axt.f(name, "label"))
                {
                    this.inColumnLabel = true;
                }
            }
        }
        if (axt.f(name, "detailColumns"))
        {
            this.inColumnNames = true;
        }
    }
    
    public void hr(string name) {
        if (axt.f(name, this.rowsElement))
        {
            this.inRows = false;
        }
        if (this.inRows)
        {
            if (axt.f(name, "dataCells"))
            {
                this.inDataCells = false;
                // Each finished dataCells block commits currentRow to rows, giving one output
                // record per block.
                this.rows.Add(this.currentRow);
                this.currentRow = null;
            }
        }
        if (this.inDataCells)
        {
            if (axt.f(name, "label"))
            {
                this.inCellLabel = false;
            }
        }
        if (axt.f(name, "detailColumnInfo"))
        {
            this.inColumnInfo = false;
        }
        if (this.inColumnInfo && axt.f(name, "label"))
        {
            this.inColumnLabel = false;
        }
        if (axt.f(name, "detailColumns"))
        {
            this.inColumnNames = false;
        }
    }
    
    /// <summary>
    /// tQ through tb have empty bodies, so this class reacts to nothing but what hN, hr and hX
    /// receive.
    /// </summary>
    public void tQ(string b, int a, string c) {
        return;
    }
    
    public void tW(int a, string b) {
        return;
    }
    
    public void tY(string c, string a) {
        return;
    }
    
    public void ha(string a) {
        return;
    }
    
    public void tF(string a, bool[] b) {
        return;
    }
    
    public void u(string a, string b, string c, string d, string e, bool f) {
        return;
    }
    
    public void te(int a, string b) {
        return;
    }
    
    public void tv(string b, int d, string a) {
        return;
    }
    
    public void tb(int a, string b) {
        return;
    }
    
    internal string rowsElement = "rows";
    
    internal string emptyCellValue = "\"-\"";
    
    internal bool inRows = false;
    
    internal bool inDataCells = false;
    
    internal bool inCellLabel = false;
    
    internal bool inColumnInfo = false;
    
    internal bool inColumnLabel = false;
    
    internal bool inColumnNames = false;
    
    /// <summary>
    /// rows holds one aIk of cell strings per dataCells block; these collections are created once
    /// per instance and filled only by the handlers above.
    /// </summary>
    internal aIk rows = new aIk();
    
    internal aIk currentRow = null;
    
    internal aIv<string, string> columnLabels = new aIv<string,string>();
    
    internal string currentColumn = null;
    
    internal aIk columnNames = new aIk();
    
    /// <summary>
    /// Relative path added after the base URL in hF, ahead of the report ID.
    /// </summary>
    public static string E = "services/data/v29.0/analytics/reports/";
}
}

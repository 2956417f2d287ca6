namespace ba{
/// <summary>
/// Executes the Describe Operation and stores the JSON response from OraHCM
/// </summary>
internal class oEs : oyy
{
    public void OM(Ul conn, rlz cmd, oyk req)
    {
        // An empty query returns the resource root, whose JSON is stored under /json.
        wz request = oEw.r(conn, "", true);
        Gr metastore = new Gr(req.i());
        metastore.V("/json");
        
        oyn gv = new oyn(request, metastore);
        gv.f(new oEE());
        gv.x("GET");
    }
}
}

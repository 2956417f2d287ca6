/*
 * Carries immutable row-reading options: a scan depth, four flags, the expanded array column names
 * and an HFA naming value. All are fixed at construction and exposed only through getters.
 */
namespace rcp200q {
internal sealed class HHR 	
{	
private readonly int rowScanDepth;
private readonly bool first;
private readonly bool second;
private readonly bool third;
private readonly bool fourth;
private readonly string[] arrayColumns;
private readonly HFA naming;
public  HHR(int depth, bool firstFlag, bool secondFlag, bool thirdFlag, bool fourthFlag, string[] columns, HFA columnNaming)
{
    rowScanDepth = depth;
    first = firstFlag;
    second = secondFlag;
    third = thirdFlag;
    fourth = fourthFlag;
    arrayColumns = columns;
    naming = columnNaming;
		
}

public bool D()
{
  bool value = first;
return value;
}

public bool x()
{
  bool value = second;
return value;
}

public bool L()
{
  bool value = third;
return value;
}

public bool V()
{
  bool value = fourth;
return value;
}

public int B()
{
  int value = rowScanDepth;
return value;
}

public string[] q()
{
  string[] value = arrayColumns;
return value;
}

public bool n()
{
  // True when any flag is set or at least one array column is listed; a null column array counts
  // as none.
  bool value = this.D() || this.x() || L() || V() || q() != null && q().Length > 0;
return value;
}

public HFA g()
{
  HFA value = naming;
return value;
}
}
}

using System;
using System.Linq;


namespace dbo230h
{
  /// <summary>
  /// class to Read in details of an Arrow type stored in Arrow FileFormat of arrow::field
  ///
  /// This class will Read in the details of the type max size, scale, unit, &amp;tc. *if any*
  /// It will then Instantiate and Return an appropriate "typed" value.
  /// </summary>
  internal abstract class KtD
  {
    /// <summary>The wrapped Arrow file formatted node. </summary>
    protected internal Ktu L;
    // Get The type container for the type. Acts as the field rootValue in Concrete implementations.
    protected internal KtW E;

    protected internal KtD(Ktu node)
    {
      L = node;
      if (node != null)
      {
        // Caches the type table, which is null when there is no node.
        this.E = L.Q();
      }
    }

    /// <summary>
    /// Gets the typed array, adding the child nodes of the field to it when present.
    /// </summary>
    /// <returns> the instantiated typed array from the source Column. </returns>
    protected internal KRO X()
    {
      KRO result = Lj();
      if (L != null)
      {
        int t = L.J();

        if (t > 0)
        {
          SlR<Ktu> typeNodes = new SlR<Ktu>();
          for (int j = 0; j < t; j++)
          {
            typeNodes.Add(L.F(j));
          }
          // Child field nodes are attached only when the field has any.
          result.eb(typeNodes);
        }
      }
      return result;
    }

    /// <summary>
    /// Creates the type object for the flatbuffer type byte of the node.
    /// </summary>
    /// <param name="node"> the table with the field metadata </param>
    /// <returns> the type matching the node </returns>
    public static KtD Y(Ktu node)
    {
      // Type bytes 1 to 21 map to readers; anything else, including 0 for an absent type, throws.
      byte typeID = node.R();
      KtD type;
      switch (typeID)
      {
        case 1:
          type = new KRu(node);
          break;
        case 2:
          type = new KRE(node);
          break;
        case 3:
          type = new Ktm(node);
          break;
        case 4:
          type = new KtO(node);
          break;
        case 5:
          type = new KRf(node);
          break;
        case 6:
          type = new Ktj(node);
          break;
        case 7:
          type = new KtR(node);
          break;
        case 8:
          type = new Ktb(node);
          break;
        case 9:
          type = new KRl(node);
          break;
        case 10:
          type = new KRv(node);
          break;
        case 11:
          type = new KRx(node);
          break;
        case 12:
          type = new KRa(node);
          break;
        case 13:
          type = new KRC(node);
          break;
        case 14:
          type = new KRY(node);
          break;
        case 15:
          type = new KRS(node);
          break;
        case 16:
          type = new KRh(node);
          break;
        case 17:
          type = new KRG(node);
          break;
        case 18:
          type = new KRq(node);
          break;
        case 19:
          type = new KRW(node);
          break;
        case 20:
          type = new KRN(node);
          break;
        case 21:
          type = new KRP(node);
          break;
        default:
          throw new System.NotImplementedException("Unsupported ARROW TYPE: " + typeID);
      }
      return type;
    }

    /// <summary>
    /// Creates the typed array for this type.
    /// </summary>
    public abstract KRO Lj();

    /// <summary>
    /// Returns the numeric type id this Arrow type has in the given schema version; unsupported
    /// versions throw.
    /// </summary>
    protected internal abstract int eV(int schemaVersion);
  }

}

using System;
using System.Collections.Generic;

namespace dbo230h
{
  internal class Ktf : KtW
  {
    /// <summary>
    /// Cursors into the buffer vectors; every field, child and dictionary advances them in schema
    /// order, so the visit order must follow the layout.
    /// </summary>
    private int nextBuffer = 0;
    private int nextOffsetBuffer = 0;

    private int metadataVersion; // Version
    private int bufferOffset; // Offset to the start of the field Node
    private int nodeLength; // Length of the node
    private hlD<string, int> fieldIndexes; //  Index of the current field, hashed by name.
    private SlR<KRO> arrays = new SlR<KRO>();
    // Buffers for *each* object the top level FieldInfo object needs, the Dictionaries's etc.  In additon to the Dictionary.
    private hlD<long, KKq> dictionaryInfos;
    private hlD<long, SlR<KRO>> dictionaryArrays;

    /// <param name="fieldOffset"> the offset to the Field data </param>
    /// <param name="b"> Byte array containing the data. </param>
    /// <param name="version"> the metadata version. </param>
    public Ktf(int fieldOffset, byte[] b, int version) : base(fieldOffset, b)
    {
      metadataVersion = version;
    }

    /// <summary>
    /// Sets the buffer related variables need to access the data for this particular field.
    /// (Each field can have a number of buffers within the byte[] backing the Arrow Record)
    /// </summary>
    /// <param name="bufferOffset">                The start position within the data buffer. </param>
    /// <param name="length">             The length of the node. </param>
    public void O(int bufferOffset, int length)
    {
      this.bufferOffset = bufferOffset;
      this.nodeLength = length;
    }

    public void m(KtP recordBatch)
    {
      this.fieldIndexes = new hlD<string, int>();
      int nodesLength = recordBatch.B();
      for (int j = 0; j < nodesLength; j++)
      {
        Ktu nodes = recordBatch.E(j);
        KtD type = KtD.Y(nodes);
        KtG encoding = nodes.s();
        if (encoding != null)
        {
          KtW dictionaryNode = encoding.B();
          if (dictionaryNode == null)
          {
            // With no index type table, dictionary indices default to signed 32-bit.
            type = KRE.E(true, 32);
          }
          else
          {
            type = KRE.E(dictionaryNode);
          }

          if (dictionaryArrays == null)
          {
            dictionaryArrays = new hlD<long, SlR<KRO>>();
            dictionaryInfos = new hlD<long, KKq>();
          }
          KRO typedArray1 = type.X();
          X(nodes, type, typedArray1);
          // Fields sharing one dictionary id collect in one list, and dictionaryInfo maps the
          // field name to its position in that list.
          if (dictionaryArrays.ContainsKey(encoding.E()))
          {
            KKq dictionaryInfo = dictionaryInfos.k(encoding.E());
            SlR<KRO> dictionaryList = dictionaryArrays.k(encoding.E());
            dictionaryInfo.k(nodes.k(), dictionaryList.xV());
            dictionaryList.Add(typedArray1);
          }
          else
          {
            SlR<KRO> arrayList = new SlR<KRO>();
            KKq dictionaryInfo = new KKq();
            dictionaryInfo.k(nodes.k(), arrayList.xV());
            arrayList.Add(typedArray1);
            dictionaryInfos.k(encoding.E(), dictionaryInfo);
            dictionaryArrays.k(encoding.E(), arrayList);
          }
        }
        else
        {
          KRO typedArray = type.X();
          X(nodes, type, typedArray);
          // Names map to array positions; a repeated name overwrites the earlier entry.
          fieldIndexes.k(nodes.k(), arrays.xV());
          arrays.Add(typedArray);
        }
      }
    }

    /// <summary>
    /// Gets the number of arrays of the current node.
    /// </summary>
    /// <returns> number of arrays. </returns>
    public int J()
    {
      int rp = (arrays.xV());
      return rp;
    }

    /// <summary>
    /// Gets the array of the Current Field Node currently indexed to j.
    /// </summary>
    /// <param name="j"> the index of the current node </param>
    /// <returns> the typed array at the given index </returns>
    public KRO F(int j)
    {
      KRO rp = arrays.nj(j);
      return rp;
    }

    /// <summary>
    /// Gets the offset dataptr for a Variable Length Type.
    /// </summary>
    /// <param name="index"> index of the element. </param>
    /// <returns> the offset dataptr Buffer </returns>
    public KtC N(int index)
    {
      int offset = this.W(6);
      KtC offsetBuffer;
      if (offset == 0)
      {
        offsetBuffer = null;
      }
      else
      {
        // Entries are U() bytes apart: 8 in version 1, 16 otherwise.
        offsetBuffer = new KtC(G(offset) + index * U(), j, metadataVersion);
      }
      return offsetBuffer;
    }

    /// <summary>
    /// Gets a data buffer of the record batch.
    /// </summary>
    /// <param name="index"> the index into the vector, for the buffer being read. </param>
    /// <returns> a buffer object. </returns>
    public Ktx k(int index)
    {
      int offset = this.W(8);
      // Entry stride is A(): 24 bytes in versions 1 and 2, 16 afterwards.
      Ktx dataBuffer = offset != 0 ? new Ktx(G(offset) + index * A(), this.bufferOffset, j, metadataVersion) : null;
      return dataBuffer;
    }

    private void X(Ktu fieldNode, KtD type, KRO rootArray)
    {
      SlR<Ktx> filter = new SlR<Ktx>();

      KRD nullArray = KRD.E(type);
      // Each node takes one offset-buffer entry plus as many data buffers as its null-array type
      // declares, and the children are done afterwards in depth-first order.
      KtC offsetBuffer = N(nextOffsetBuffer++);
      int k = nullArray.I();

      for (int i = 0; i < k; i++)
      {
        int buffNum = nextBuffer + i;

        filter.Add(this.k(buffNum));
      }
      nextBuffer += k;

      rootArray.tf(offsetBuffer, filter);

      if (fieldNode != null)
      {
        int nodesLength = fieldNode.J();
        SlR<KRO> children = rootArray.La();
        for (int i = 0; i < nodesLength; i++)
        {
          Ktu childNode = fieldNode.F(i);
          // Children are paired with the typed arrays by index, so both lists must be in the same
          // order.
          KRO child = children.nj(i);
          KtD childType = KtD.Y(childNode);
          X(childNode, childType, child);
        }
      }
    }

    private int A()
    {
      int stride;
      if (metadataVersion == 1 || metadataVersion == 2)
      {
        stride = 24;
      }
      else
      {
        stride = 16;
      }
      return stride;
    }

    private int U()
    {
      int stride;
      if (metadataVersion == 1)
      {
        stride = 8;
      }
      else
      {
        stride = 16;
      }
      return stride;
    }
  }
}

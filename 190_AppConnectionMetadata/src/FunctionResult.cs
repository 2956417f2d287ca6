namespace App.ConnectionMetadata {

  /// <summary> Holds the result metadata of a bound function. </summary>
  internal class FunctionResult : FunctionArgument {

    private EntityLink m_descriptor;
    private ColumnReference m_reference;

    /// <summary> Constructs a new function result. </summary>
    /// <param name="descriptor"> Schema encapsulation of this function. </param>
    /// <param name="reference"> The reference encapsulation of this function. </param>
    public FunctionResult(EntityLink descriptor, ColumnReference reference) {
      m_descriptor = descriptor;
      m_reference = reference;
    }

    /// <summary> Gets the schema encapsulation of this function. </summary>
    /// <returns> Schema encapsulation of this function. </returns>
    public EntityLink GetDescriptor() {
      return (m_descriptor);
    }

    /// <summary> Gets the reference encapsulation of this function. </summary>
    /// <returns> The reference encapsulation of this function. </returns>
    public ColumnReference GetReference() {
      return (m_reference);
    }
  }
}

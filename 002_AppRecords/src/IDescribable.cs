namespace App.Records
{
    /// <summary>
    /// Receives each row an operation produces before it is pushed.
    /// </summary>
    internal interface IDescribable
    {
        void Finish(IParameterBag row);
    }
}

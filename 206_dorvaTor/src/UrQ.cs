namespace dorvaTor 
{
/// <summary>
/// Alias of UrW.
/// </summary>
internal class UrQ : UrW {
}
}

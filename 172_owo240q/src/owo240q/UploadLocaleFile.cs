namespace owo240q
{
}

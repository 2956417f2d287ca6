namespace dds240O
{
}

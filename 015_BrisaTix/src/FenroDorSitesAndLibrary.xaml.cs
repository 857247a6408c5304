namespace BrisaTix
{
}

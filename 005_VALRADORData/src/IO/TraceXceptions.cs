namespace VALRADOR.Data.IO
{
}

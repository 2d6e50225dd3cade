/*
 * Product name strings, including an older capitalization of the Blue name.
 */
namespace VALRADOR.Data.IO
{
    public class DataConstants
    {
        public const string PRODUCT_STRING_BLUE_OLD = "OSCOR BLUE";
        public const string PRODUCT_STRING_BLUE = "OSCOR Blue";
        public const string PRODUCT_STRING_GREEN = "OSCOR Green";
    }
}

/*
 * Reads the code, name and barcode of the wrapped article object.
 */
namespace Forte.Api
{
    [HmType("BTowar", HmBase.Article)]
    public class CArticle : CHmObject
    {
        public string Shortcut => _instance.kod;
        public string Name => _instance.nazwa;
        public string Barcode => _instance.kodpaskowy;

    }
}

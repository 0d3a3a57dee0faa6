/*
 * Declares the store document type, defined only by its HmType attribute.
 */
namespace Forte.Api
{
    [HmType("BDokumentMg", HmBase.StoreDocument)]
    public sealed class CStoreDocument:CDocument
    {
    }
}

/*
 * Declares the sales order document type, defined only by its HmType attribute.
 */
namespace Forte.Api
{
    [HmType("BDokumentZo", HmBase.SalesOrderDocument)]
    public sealed class CSalesOrder : CDocument
    {
    }
}

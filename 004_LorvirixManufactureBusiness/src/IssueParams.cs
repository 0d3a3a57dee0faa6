/*
 * Bundles the settings for issuing a work order's input document, taken from a WorkOrderType's
 * regular input fields or its scrap input fields. The constructor picks one of the two field sets
 * with the isScrap flag. Every value except Store is fixed at construction; Store is left for the
 * caller to assign.
 */
using Hydra.Enova;

namespace Lorvirix.Manufacture.Business
{
    public sealed class IssueParams
    {
        public IssueParams(WorkOrderType workOrderType, bool isScrap)
        {
            // AddScrapQty simply mirrors isScrap, so scrap issues carry the flag and regular
            // issues do not.
            AddScrapQty = isScrap;
            DocumentSeries = isScrap ? workOrderType.ScrapInputSeries : workOrderType.InputSeries;
            SupplierId = isScrap ? workOrderType.ScrapInputSupplierId : workOrderType.InputSupplierId;
            DocumentShortcut = isScrap ? workOrderType.ScrapInputType : workOrderType.InputType;
            PriceType = isScrap ? workOrderType.ScrapInputPrice : workOrderType.InputPrice;
            PriceFeature = isScrap ? workOrderType.ScrapInputPriceFeature : workOrderType.InputPriceFeature;
            ContractorFromOrder = isScrap ? workOrderType.IsScrapInputContractorFromOrder : workOrderType.IsInputContractorFromOrder;
            RelationDef = isScrap ? workOrderType.ScrapInputDocumentRelationDef : workOrderType.InputDocumentRelationDef;
            DocumentState = isScrap ? workOrderType.ScrapInputDocumentState : workOrderType.InputDocumentState;
        }

        public int? SupplierId { get; }

        public string DocumentShortcut { get; }

        public string DocumentSeries { get; }

        public InputPriceType PriceType { get; }

        public string PriceFeature { get; }

        public bool AddScrapQty { get; }

        /// <summary>
        /// The only settable member and the only one the constructor does not fill, so it stays
        /// null until a caller assigns it.
        /// </summary>
        public Store Store { get; set; }

        public bool ContractorFromOrder { get; }

        public RelationDef RelationDef { get; }

        public DocumentState DocumentState { get; }
    }
}

/*
 * Defines an attribute that tags a wrapper class with its underlying type name and base id, along
 * with the enum of those base ids.
 */
using System;

namespace Forte.Api
{

    public class HmTypeAttribute : Attribute
    {
        /// <summary>
        /// If baseId is left out, it defaults to None, which is 0.
        /// </summary>
        public HmTypeAttribute(string name, HmBase baseId = HmBase.None)
        {
            Name = name;
            BaseId = baseId;
        }

        public HmBase BaseId { get; }

        public string  Name { get;set; }
    }

    public enum HmBase
    {
        None=0,
        SalesDocument=16,
        SalesDocumentLine=18,

        Store=20,
        Article=22,
        Payment=32,
        PurchaseDocument=34,
        PurchaseDocumentLine=35,
        SalesOrderDocument=45,
        SalesOrderDocumentLine=30,
        PurchaseOrderDocument=46,
        PurchaseOrderDocumentLine=30,
        StoreDocument =33,
        StoreDocumentLine =37
    }


}

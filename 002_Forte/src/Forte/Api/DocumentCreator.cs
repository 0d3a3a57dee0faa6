/*
 * Builds import records field by field and section by section, and links store documents to each
 * other and to sales orders. The Set and Create methods all write into one record, which is
 * created lazily from the factory and kept until ClearIoRec. A document is built by setting header
 * fields and opening sections (contractor, lines, lots), then handed to Import; ClearIoRec then
 * lets the next document start on a new record. Relation and address methods load objects by id,
 * collect failures into a Result, and add the factory's pending messages when a step fails.
 */
using Hydra.Forte;
using System;
using Worm;

namespace Forte.Api
{
    public class DocumentCreator
    {
        private readonly CFactory _factory;
        private CIoRec _ioRec;
        private CFunction _cFunction;

        public DocumentCreator(CFactory factory) => _factory = factory;

        /// <summary>
        /// Created on first use and reused, so every SetField and section call lands in the same
        /// record until ClearIoRec drops it.
        /// </summary>
        private CIoRec IoRec => _ioRec ?? (_ioRec = _factory.Create<CIoRec>());
        private CFunction CFunction => _cFunction ?? (_cFunction = _factory.Create<CFunction>());

        /// <summary>
        /// Creates an empty object through the factory and loads it by id. On failure the load's
        /// Result is appended to the caller's result and null is returned, so callers check
        /// result.Succeed before using the object.
        /// </summary>
        private T LoadObject<T>(int id, Result result) where T : CHmObject, new()
        {
            T hmObject = _factory.Create<T>();
            Result loadResult = hmObject.LoadById(id);
            if (loadResult.Succeed)
                return hmObject;

            result.Append(loadResult);
            return null;
        }

        private void BeginSec(string name) => IoRec.BeginSection(name);
        private void EndSec() => IoRec.EndSection();

        public int Import(HmBase hmBase) => CFunction.Import(IoRec, hmBase);

        private void SetField(string field, object value) => IoRec.SetField(field, value);
        public void ClearIoRec() => _ioRec = null;

        public void IssueMmp(int mmMinusId) => CFunction.CreateStoreDocument(mmMinusId);

        public Result CreateStoreRelation(int idDoc, int idDoc2)
        {
            Result result = new Result();
            CStoreDocument primaryDoc = LoadObject<CStoreDocument>(idDoc, result);
            if (result.Succeed)
            {
                result.Append(primaryDoc.CreateOtherRelation(HmBase.StoreDocument, idDoc2));
            }
            return result;
        }

        public Result CreateOrderRelation(int storeDocId, int orderId, bool other)
        {
            Result result = new Result();
            if (other)
            {
                CSalesOrder cOrder = LoadObject<CSalesOrder>(orderId, result);
                if (result.Succeed)
                {
                    result.Append(cOrder.CreateOtherRelation(HmBase.StoreDocument, storeDocId));
                }
            }
            else
            {
                result.Append(CFunction.RelateOrderWithStoreDocument(orderId, storeDocId));
            }
            // Runs whichever branch was taken, and whether or not the relation succeeded, adding
            // the address copy's Result to the relation's.
            result += CopyAddress(storeDocId, orderId);
            return result;
        }

        public Result CopyAddress(int storeDocId, int orderId)
        {
            Result copyAddressResult = new Result();
            CSalesOrder cSalesOrder = LoadObject<CSalesOrder>(orderId, copyAddressResult);
            if (copyAddressResult.Succeed)
            {
                CFunction cf = _factory.Create<CFunction>();
                copyAddressResult += cf.CopyAddress(cSalesOrder, storeDocId);
                if (copyAddressResult.Fail)
                {
                    // Adds the factory's pending messages so a failed copy carries their detail.
                    copyAddressResult += GetSystemMessages();
                }
            }
            return copyAddressResult;
        }

        public int Confirm(HmBase hmBase, int bufferDocId)
        {
            return CFunction.Confirm(hmBase, bufferDocId);
        }

        public Result GetSystemMessages()
        {
            return _factory.Messages.ToResultAndClear();
        }

        public void CreateLotSection(string lotShortcut, double quantity)
        {
            BeginSec("Dostawa");
            SetField("ilosc", quantity);
            SetField("nazwa_dostawy", lotShortcut);
            EndSec();
        }

        public void SetLineBaseAttr(string shortcut, double quantity, string um,
            string description)
        {
            SetField("kod", shortcut);
            SetField("ilosc", quantity);
            SetField("jednostkaMiary", um);
            SetField("opis", description);
        }

        public void SetDocumentBaseAtrr(string defShortcut, string seriesShortcut, string storeShortcut,
            string description = null, string noteText = null, short? marker = null)
        {
            SetField("typDk", defShortcut);
            SetField("seria", seriesShortcut);
            SetField("dzial", storeShortcut);
            // Optional values are written only when given, so an empty description or note leaves
            // the field unset rather than sending an empty string.
            if (!string.IsNullOrEmpty(description))
                SetField("opis", description);
            if (!string.IsNullOrEmpty(noteText))
                SetField("notatka", noteText);
            if (marker.HasValue)
                SetField("znacznik", (int)marker.Value);
        }

        public void SetDocDates(DateTime issueData, DateTime operationDate)
        {
            SetField("dataWystawienia", issueData);
            SetField("dataOperacji", operationDate);
        }

        public void SetDocLotReservation()
        {
            SetField("rezerwacja", 2);
        }

        public void CreateContractorSection(string contractorShortcut)
        {
            BeginSec("danekh");
            SetField("KhKod", contractorShortcut);
            EndSec();
        }

        /// <summary>
        /// Runs the given action between opening and closing a line section, so the SetLine calls
        /// it makes go into that line.
        /// </summary>
        public void CreateLineSec(Action crateAction)
        {
            BeginSec("pozycja dokumentu");
            crateAction.Invoke();
            EndSec();
        }

        public void SetLineValue(double? netValue = null, double? price = null)
        {
            if (netValue.HasValue)
                SetField("wartosc", netValue.Value);
            if (price.HasValue)
                SetField("cena", price.Value);
        }

        public void SetLineLot(string lotShortcut)
        {
            SetField("nazwaDostawy", lotShortcut);
        }

        /// <summary>
        /// Adds the text as an error, then the factory's pending messages, to the same Result it
        /// returns.
        /// </summary>
        public Result AddSystemError(Result result, string text)
        {
            result.AddError(text);
            result.Append(GetSystemMessages());
            return result;
        }
    }
}

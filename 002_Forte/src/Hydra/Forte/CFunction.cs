/*
 * Forwards document operations to the wrapped _instance object: most methods format a
 * space-separated key=value parameter string, while CopyAddress fills a CIoRec instead, and each
 * passes that input to one _instance call. The integer codes that come back are returned raw,
 * dropped, or turned into a Result, depending on the method.
 */
using System;
using System.Linq;
using Forte.Api;
using Worm;

namespace Hydra.Forte
{
	[HmType(@"BFunkcja")]
	public class CFunction:CHmObject
	{
		/// <summary>
		/// <remarks>1.2.2709.12</remarks>
		/// Importuje dokument
		/// </summary>
		public Int32 Import(CIoRec ioRec, HmBase hmBase)
		{
			// Each document kind maps to its own import call, and the same hmBase is still passed
			// along to it; any other value throws ArgumentOutOfRangeException.
			switch (hmBase)
			{
				case HmBase.StoreDocument:
					return _instance.ImportMg(ioRec._instance, hmBase);
				case HmBase.SalesDocument:
					return _instance.ImportSp(ioRec._instance, hmBase);
				case HmBase.PurchaseDocument:
					return _instance.ImportZk(ioRec._instance, hmBase);
				case HmBase.SalesOrderDocument:
					return _instance.ImportZo(ioRec._instance, hmBase);
				case HmBase.PurchaseOrderDocument:
					return _instance.ImportZw(ioRec._instance, hmBase);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// <remarks>1.2.2709.12</remarks>
		/// Zatwierdza dodany dokument
		/// </summary>
		public Int32 Confirm(HmBase hmBase, Int32 bufferDocId)
		{
			// The enum is cast, so the string holds its integer value rather than its name; for
			// bufferDocId 15 the string starts with idDk=15.
			var input = $"idDk={bufferDocId} baza={(Int32) hmBase} komunikaty=0";
			var result = _instance.WystawDokument(input);
			return result;
		}

		/// <summary>
		/// Tworzy relacje miedzy zamowieniem a MG.
		/// </summary>
		public Result RelateOrderWithStoreDocument(Int32 orderId, Int32 storeDocId)
		{
			Result result = new Result();
			var input = $"id1={orderId} id2={storeDocId} utworz=1";
			var obj = _instance.PowiazanieZMdoMG(input);
			// Any nonzero code counts as failure; the error keeps the input string, and messages
			// pending in the factory are moved into the result.
			if (obj != 0)
			{
				result.AddError(@"Błąd przy tworzeniu związku ZAM-MG:" + input);
				result.Append(_factory.Messages.ToResultAndClear());
			}
			return result;
		}

		/// <summary>
		/// <remarks>1.2.2709.12</remarks>
		/// Jak wywolac kopiuj adres dla dokumentu MG.
		/// </summary>
		public Result CopyAddress(CDocument sourceDocument, Int32 targetDocumentId)
		{
			Result result = new Result();
			//pobierz nazwę adresu dla dokumentu ZAM.
			var ioRec = _factory.Create<CIoRec>();
			// The address name is read from the source document's DaneOd section but written into
			// the target's DaneKh section.
			var sourceName = (string)sourceDocument._instance.DaneOd.NazwaAdresu;
			// The id is set outside the section, and EndSection must close the section before
			// EditMg runs.
			ioRec.SetField("id",targetDocumentId);
			ioRec.BeginSection("DaneKh");
			ioRec.SetField("NazwaAdresu", sourceName);
			ioRec.EndSection();
			var code = _instance.EditMg(ioRec._instance);
			if(code!=0)
				result.AddError("Bład przy kopiowaniu adressu " + code.ToString());
			return result;
		}

		/// <summary>
		/// <remarks>1.2.2709.12</remarks>
		/// </summary>
		public void CreateStoreDocument(Int32 bufferDocId)
		{
			// Unlike Confirm, the base number here is fixed, and the call's return value is
			// discarded, so the caller never learns of failure.
			var input = $"idDk={bufferDocId} baza=33 komunikaty=0 tryb=1 kopiujDaty=1";
			_instance.UtworzDokumentMg(input);
		}

		/// <summary>
		/// Usuwa obiekt
		/// </summary>
		public Result DeleteObject<T>(Int32 docId) where T:CHmObject
		{
			// T must carry HmTypeAttribute, whose Name becomes the obiekt value; for example,
			// CFunction would give obiekt=BFunkcja.
			var objName = TypeHelper.GetAttribute<HmTypeAttribute>(typeof(T)).Name;
			var input = $"obiekt={objName} id={docId}";
			var obj = _instance.UsunObiekt(input);
			return GetResult("usuwanie obiektu", input, obj);
		}
	}
}

/*
 * Records one document attached to a serial: the document's id, shortcut and date, a definition
 * text, and a character value that selects a display name. The serial is stored by id and loaded
 * on first read, and the document setter records only the document's id.
 */
using System;
using Hydra.Core;
using Worm;
using Lorvirix.Manufacture.Business;

namespace Lorvirix.Manufacture.Business
{
    public class SerialDocument : DbObject<SerialDocument>
    {
        #region Properties

        [DbField(FieldFlags.Immutable)]
        public int SerialId { get; set; }

        [DbField(FieldFlags.Immutable)]
        public int DocumentId { get; set; }

        [DbField(FieldFlags.Immutable)]
        public string Shortcut { get; set; }

        [DbField]
        public DateTime Date { get; set; }

        [DbField]
        public string SerialDocumentDefinition { get; set; }

        [DbField]
        public SerialDocumentCharacter SerialDocumentCharacter { get; set; }

        #endregion Properties

        #region Objects

        private IDocument _document;

        public IDocument Document
        {
            get { return null; }
            set
            {
                _document = value;
                // Only the id reaches the database; a null document stores ZeroId.
                DocumentId = _document?.Id ?? ZeroId;
            }
        }

        public string SerialDocumentName
        {
            get
            {
                // Known characters map to fixed labels, and any other value falls back to the
                // generic "Dokument".
                switch (SerialDocumentCharacter)
                {
                    case SerialDocumentCharacter.StoreDocument: return "Dokument magazynowy";
                    case SerialDocumentCharacter.PurchaseDocument: return "Faktura VAT zakupu";
                    case SerialDocumentCharacter.WorkOrder: return "Zlecenie produkcyjne";
                    default: return "Dokument";
                }
            }
        }

        private Serial _serial;

        public Serial Serial
        {
            // Cached after the first load; setting SerialId directly afterwards does not replace
            // the cached serial.
            get { return _serial ?? (_serial = DbObject<Serial>.Get(SerialId)); }
            set
            {
                _serial = value;
                SerialId = _serial == null ? ZeroId : _serial.Id;
            }
        }

        #endregion Objects
    }
}

using Hydra.Core;
using Hydra.Enova;
using Worm;
using Worm.Features;
using System;
using System.Linq;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("DocumentType", null, TableFlags.None)]
    public class WorkOrderType : MRPBase<WorkOrderType>, IEditable
    {
        /// <summary>
        /// The defaults are one work order form, table numbering, the default number template, and
        /// the multi-level material tree setting copied from the module settings. A new type
        /// therefore starts from whatever the module is configured to use at creation time.
        /// </summary>
        public WorkOrderType()
        {
            WorkOrderForm = WorkOrderForm.WorkOrder;
            UseMultiLevelBOM = ManufactureModule.Settings.UseMultiLevelBOM;
            Numeration = DocumentNumeration.Table;
            // With this template, for example, a work order created in March 2024 with series
            // number 7 and name ABC gives 24/03/0007/ABC.
            Template = "{CreatedDate:yy}/{CreatedDate:MM}/{SeriesNr:0000}/{Name}";
        }

        /// <summary>
        /// Zwraca lub ustawia nazwę typu Zlecenia Produkcyjnego
        /// </summary>
        [DbField(150, FieldFlags.NotNull)]
        public string WorkOrderName { get; set; }

        /// <summary>
        /// Zwraca lub ustawia symbol, po którym poznamy dokument. Obsługuje kod {CreatedDate:xxx}, dla daty,
        ///     np. {CreatedDate:yy}, lub {CreatedDate:MM}
        /// </summary>
        [DbField("WorkOrderType", 150)]
        public string Symbol { get; set; }

        /// <summary>
        /// Zwraca lub ustawia serię typu Zlecenia Produkcyjnego
        /// </summary>
        [DbField("WorkOrderSeries", 150, FieldFlags.Nullable)]
        public string DocumentSeries { get; set; }

        /// <summary>
        /// Zwraca lub ustawia listę produktów do wytworzenia na jednym Zleceniu Produkcyjnym
        /// </summary>
        [DbField]
        public WorkOrderForm WorkOrderForm { get; set; }

        /// <summary>
        /// Zwraca lub ustawia flagę czy na Zleceniach budowane jest drzewo materiałowe
        /// </summary>
        [DbField]
        public bool UseMultiLevelBOM { get; set; }

        /// <summary>
        /// Zwraca lub ustawia informację, czy stosujemy rezerwację wytwarzanego produktu
        /// </summary>
        [DbField]
        public bool UseReserveProducts { get; set; }

        /// <summary>
        /// Zwraca lub ustawia informację, czy stosujemy rezerwację produktów wymaganych do wytworzenia
        /// </summary>
        [DbField]
        public bool UseReserveComponents { get; set; }

        /// <summary>
        /// This is the display text of the current form and is not stored in the database.
        /// </summary>
        public string WorkOrderFormName { get { return WorkOrderForm.GetDescription(); } }

        /// <summary>
        /// Zwraca tryb numeracji zleceń
        /// </summary>
        [DbField("NumerationType")]
        public DocumentNumeration Numeration { get; set; }

        /// <summary>
        /// Zwraca lub ustawia szablon numeru dokumentu. Domyślnie ma wartość {CreatedDate:yy}/{CreatedDate:MM}/{SeriesNr:0000}/{Name}
        ///     uzupełniając go {CreatedDate:yy}, {CreatedDate:MM}, {CreatedDate:yyyy}, {SeriesNr:0000}/{SeriesNr:000} lub {Name}
        /// </summary>
        [DbField(100)]
        public string Template { get; set; }


        #region Parametry Indeksy wejsćiowe
        /// <summary>
        /// symbol wejściowego dokumentuu DW
        /// </summary>
        [DbField(150, FieldFlags.Nullable)]
        public string InputType { get; set; }

        /// <summary>
        /// typ wejściowego dokumentu DW
        /// </summary>
        [DbField()]
        public int? InputDocumentDefId { get; set; }

        /// <summary>
        /// seria wejściowego dokumentuu DW
        /// </summary>
        [DbField(150, FieldFlags.Nullable)]
        public string InputSeries { get; set; }

        /// <summary>
        /// z jakiego modelu AO
        /// </summary>
        [DbField]
        public int? InputDocumentRelationDefId { get; set; }


        RelationDef _inputDocumentRelationDef = null;
        public RelationDef InputDocumentRelationDef
        {
            get
            {
                // The relation definition is loaded once, when first read, and then cached.
                // Setting InputDocumentRelationDefId directly does not clear the cache, so go
                // through the property setter to keep the object and the Id in step.
                return _inputDocumentRelationDef ?? (_inputDocumentRelationDef = DbObject<RelationDef>.Get(InputDocumentRelationDefId));
            }
            set
            {
                _inputDocumentRelationDef = value;
                // A null value stores NullId rather than null, so a cleared reference is kept as
                // that sentinel Id.
                InputDocumentRelationDefId = _inputDocumentRelationDef == null ? NullId : _inputDocumentRelationDef.Id;
            }
        }


        /// <summary>
        /// na pierwszą pozycję dodajemy kontrahenta
        ///     z dokumentu nadrzednego
        /// </summary>
        [DbField()]
        public bool IsInputContractorFromOrder
        {
            get
            {
                return _isInputContractorFromOrder;
            }
            set
            {
                _isInputContractorFromOrder = value;
                // CanChooseInputContractor is derived from this flag, so a change notice is raised
                // for it as well, and bound views then re-read whether a contractor can be chosen.
                OnPropertyChanged("IsInputContractorFromOrder");
                OnPropertyChanged("CanChooseInputContractor");
            }
        }
        bool _isInputContractorFromOrder;

        /// <summary>
        /// na pierwszą pozycję dodajemy kontrahenta
        ///     z dokumentu nadrzednego
        /// </summary>
        public bool CanChooseInputContractor
        {
            get
            {
                return !IsInputContractorFromOrder;
            }
        }


        /// <summary>
        /// Na jakim stanie ma zostać zatwierdzony
        ///     dokument DW
        /// </summary>
        [DbField]
        public DocumentState InputDocumentState { get; set; }


        /// <summary>
        /// cena indeksu wejściowego
        /// </summary>
        public InputPriceType InputPrice
        {
            get
            {
                return _inputPrice;
            }
            set
            {
                _inputPrice = value;
                // IsInputPriceCustom depends only on this value, so it is announced here so that
                // views showing the price feature can refresh.
                OnPropertyChanged("IsInputPriceCustom");
            }
        }
        /// <summary>
        /// The stored column is on the backing field, not on the property. Because of that, the
        /// setter's change notice for IsInputPriceCustom does not affect what gets saved.
        /// </summary>
        [DbField("InputPriceType")]
        InputPriceType _inputPrice = InputPriceType.None;


        /// <summary>
        /// true - gdy cena pochodzi z feature BomLine
        /// </summary>
        public bool IsInputPriceCustom { get { return InputPrice == InputPriceType.FromFeature; } }

        /// <summary>
        /// featura z materiałów okreslająca cena indeksu
        ///     wejściowego
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public string InputPriceFeature { get; set; }

        /// <summary>
        /// obiekt featuryr
        /// </summary>
        public FeatureDef InputPriceFDef
        {
            get
            {
                // The price feature is looked up on WorkOrderIssue by its shortcut every time it
                // is read, with no caching. Only the shortcut string is stored.
                return FeatureDef.Get(typeof(WorkOrderIssue), InputPriceFeature);
            }
            set
            {
                InputPriceFeature = value == null ? null : value.Shortcut;
            }
        }

        /// <summary>
        /// featuryr wskazująca ilość dla wejścia
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public string OutputQuantityFeature { get; set; }

        /// <summary>
        /// featuryr
        /// </summary>
        public FeatureDef OutputQuantityFDef
        {
            get
            {
                // Unlike the price feature, the quantity feature is looked up on BOMLine.
                return FeatureDef.Get(typeof(BOMLine), OutputQuantityFeature);
            }
            set
            {
                OutputQuantityFeature = value == null ? null : value.Shortcut;
            }
        }

        /// <summary>
        /// domyślny dostawca dla indeksu wejściowego
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public int? InputSupplierId { get; set; }

        /// <summary>
        /// magazyn wejściowego dokumentuu DW
        /// </summary>
        [DbField]
        public int InputStoreId { get; set; }


        DocumentDef _inputdocumentdef = null;
        /// <summary>
        /// typ dokumentu wejściowego DW
        /// </summary>
        public DocumentDef InputDocumentDef
        {
            get
            {
                // The input document definition is found by the InputType shortcut, not by
                // InputDocumentDefId. The setter keeps both of them in step, and editing only one
                // of them directly lets the two drift apart.
                return _inputdocumentdef ?? (_inputdocumentdef = NamedEnovaObject<DocumentDef>.GetOrCreate(InputType));
            }
            set
            {
                _inputdocumentdef = value;
                // The Id and the shortcut are both written from the same object, so whatever reads
                // either one sees the same choice.
                InputDocumentDefId = _inputdocumentdef == null ? NullId : _inputdocumentdef.Id;
                InputType = _inputdocumentdef == null ? null : _inputdocumentdef.Shortcut;
            }
        }

        Store _inputstore = null;
        /// <summary>
        /// magazyn dokumetnu wejściowego DW
        /// </summary>
        public Store InputStore
        {
            get
            {
                // GetOrCreate means this getter never returns null. The save check depends on
                // that, comparing the Id with ZeroId.
                return _inputstore ?? (_inputstore = DbObject<Store>.GetOrCreate(InputStoreId));
            }
            set
            {
                _inputstore = value;
                // This setter does not guard against null and stores the Id without a fallback. A
                // null value fails on the Id read, unlike the nullable stores.
                InputStoreId = _inputstore.Id;
            }
        }

        /// <summary>
        /// domyślny dostawca na indeksie wejściowym
        /// </summary>
        public Contractor InputSupplier
        {
            get
            {
                // GetOrCreate means an unset supplier Id still gives an object, so callers cannot
                // use null to detect that no supplier is set.
                return _inputSupplier ?? (_inputSupplier = DbObject<Contractor>.GetOrCreate(InputSupplierId));
            }
            set
            {
                _inputSupplier = value;
                InputSupplierId = _inputSupplier == null ? NullId : _inputSupplier.Id;
            }
        }
        Contractor _inputSupplier = null;




        /// <summary>
        /// czy dokument wejściowy tworzony jest na ostatnim procesie
        /// </summary>
        [DbField]
        public bool GoodsReceiptOnLastProcess { get; set; }

        #endregion




        #region Parametry Brak na Indeksie wejściowym
        /// <summary>
        /// Flaga określająca czy dodajemy na pozycjach dokumentu Przyjęcia z produkcji BRAK
        /// </summary>
        [DbField]
        public bool CreateScrapInputDocument
        {
            get
            {
                return _createScrapInputDocument;
            }
            set
            {
                _createScrapInputDocument = value;
                // Bound views are notified so that the scrap-receipt fields can react when the
                // flag changes.
                OnPropertyChanged("CreateScrapInputDocument");
            }
        }
        bool _createScrapInputDocument = false;

        /// <summary>
        /// symbol wejściowego dokumentu DW
        /// </summary>
        [DbField(150, FieldFlags.Nullable)]
        public string ScrapInputType { get; set; }

        /// <summary>
        /// typ wejściowego dokumentu DW
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public int? ScrapInputDocumentDefId { get; set; }

        /// <summary>
        /// seria wejściowego dokumentu DW
        /// </summary>
        [DbField(150, FieldFlags.Nullable)]
        public string ScrapInputSeries { get; set; }

        /// <summary>
        /// z jakiego modelu AO
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public int? ScrapInputDocumentRelationDefId { get; set; }


        RelationDef _scrapInputDocumentRelationDef = null;
        public RelationDef ScrapInputDocumentRelationDef
        {
            get
            {
                return _scrapInputDocumentRelationDef ?? (_scrapInputDocumentRelationDef = DbObject<RelationDef>.Get(ScrapInputDocumentRelationDefId));
            }
            set
            {
                _scrapInputDocumentRelationDef = value;
                ScrapInputDocumentRelationDefId = _scrapInputDocumentRelationDef == null ? NullId : _scrapInputDocumentRelationDef.Id;
            }
        }

        /// <summary>
        /// na pierwszą pozycję dodajemy kontrahenta
        ///     z dokumentu nadrzednego
        /// </summary>
        [DbField()]
        public bool IsScrapInputContractorFromOrder
        {
            get
            {
                return _isScrapInputContractorFromOrder;
            }
            set
            {
                _isScrapInputContractorFromOrder = value;
                OnPropertyChanged("IsScrapInputContractorFromOrder");
                // This raises the same paired notice as the input contractor flag, for the
                // scrap-receipt contractor choice.
                OnPropertyChanged("CanChooseScrapInputContractor");
            }
        }
        bool _isScrapInputContractorFromOrder;

        /// <summary>
        /// na pierwszą pozycję dodajemy kontrahenta
        ///     z dokumentu nadrzednego
        /// </summary>
        public bool CanChooseScrapInputContractor
        {
            get
            {
                return !IsScrapInputContractorFromOrder;
            }
        }


        /// <summary>
        /// Na jakim stanie ma zostać zatwierdzony
        ///     dokument DW
        /// </summary>
        [DbField]
        public DocumentState ScrapInputDocumentState { get; set; }


        /// <summary>
        /// cena indeksu wejściowego
        /// </summary>
        public InputPriceType ScrapInputPrice
        {
            get
            {
                return _scrapInputPrice;
            }
            set
            {
                _scrapInputPrice = value;
                OnPropertyChanged("IsScrapInputPriceCustom");
            }
        }
        [DbField("ScrapInputPriceType")]
        InputPriceType _scrapInputPrice = InputPriceType.None;


        /// <summary>
        /// true - gdy cena pochodzi z feature BomLine
        /// </summary>
        public bool IsScrapInputPriceCustom { get { return ScrapInputPrice == InputPriceType.FromFeature; } }

        /// <summary>
        /// featura z materiałów okreslająca cena indeksu
        ///     wejściowego
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public string ScrapInputPriceFeature { get; set; }

        /// <summary>
        /// obiekt featuryr
        /// </summary>
        public FeatureDef ScrapInputPriceFDef
        {
            get
            {
                return FeatureDef.Get(typeof(WorkOrderIssue), ScrapInputPriceFeature);
            }
            set
            {
                ScrapInputPriceFeature = value == null ? null : value.Shortcut;
            }
        }


        /// <summary>
        /// domyślny dostawca dla indeksu wejściowego
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public int? ScrapInputSupplierId { get; set; }

        /// <summary>
        /// magazyn wejściowego dokumentu DW
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public int? ScrapInputStoreId { get; set; }


        DocumentDef _scrapInputdocumentdef = null;
        /// <summary>
        /// typ dokumentu wejściowego DW
        /// </summary>
        public DocumentDef ScrapInputDocumentDef
        {
            get
            {
                // Get is used here instead of GetOrCreate, so this can be null when ScrapInputType
                // is empty or unknown. The save check covers both null and a new object.
                return _scrapInputdocumentdef ?? (_scrapInputdocumentdef = NamedEnovaObject<DocumentDef>.Get(ScrapInputType));
            }
            set
            {
                _scrapInputdocumentdef = value;
                ScrapInputDocumentDefId = _scrapInputdocumentdef == null ? NullId : _scrapInputdocumentdef.Id;
                ScrapInputType = _scrapInputdocumentdef == null ? null : _scrapInputdocumentdef.Shortcut;
            }
        }

        Store _scrapInputstore = null;
        /// <summary>
        /// magazyn dokumetnu wejściowego DW
        /// </summary>
        public Store ScrapInputStore
        {
            get
            {
                // The scrap store Id is nullable, and Get can return null, so readers must handle
                // a missing store.
                return _scrapInputstore ?? (_scrapInputstore = DbObject<Store>.Get(ScrapInputStoreId));
            }
            set
            {
                _scrapInputstore = value;
                ScrapInputStoreId = _scrapInputstore == null ? NullId : _scrapInputstore.Id;
            }
        }

        /// <summary>
        /// domyślny dostawca na indeksie wejściowym
        /// </summary>
        public Contractor ScrapInputSupplier
        {
            get
            {
                return _scrapInputSupplier ?? (_scrapInputSupplier = DbObject<Contractor>.GetOrCreate(ScrapInputSupplierId));
            }
            set
            {
                _scrapInputSupplier = value;
                ScrapInputSupplierId = _scrapInputSupplier == null ? NullId : _scrapInputSupplier.Id;
            }
        }
        Contractor _scrapInputSupplier = null;
        #endregion








        #region Parametry Indeksy wyjściowe

        /// <summary>
        /// symbol wejściowego dokumentuu DW
        /// </summary>
        [DbField(150, FieldFlags.Nullable)]
        public string OutputType { get; set; }

        /// <summary>
        /// typ wejściowego dokumentuu DW
        /// </summary>
        [DbField()]
        public int? OutputDocumentDefId { get; set; }

        /// <summary>
        /// seria wejściowego dokumentuu DW
        /// </summary>
        [DbField(150, FieldFlags.Nullable)]
        public string OutputSeries { get; set; }

        /// <summary>
        /// magazyn wejściowego dokumentuu DW
        /// </summary>
        [DbField]
        public int OutputStoreId { get; set; }

        /// <summary>
        /// domyślny dostawcy dla Materiałów
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public int? OutputContractorId { get; set; }


        /// <summary>
        /// na pierwszą pozycję dodajemy kontrahenta
        ///     z dokumentu nadrzednego
        /// </summary>
        [DbField()]
        public bool IsOutputContractorFromOrder
        {
            get
            {
                return _isOutputContractorFromOrder;
            }
            set
            {
                _isOutputContractorFromOrder = value;
                OnPropertyChanged("IsOutputContractorFromOrder");
                OnPropertyChanged("CanChooseOutputContractor");
            }
        }
        bool _isOutputContractorFromOrder;

        /// <summary>
        /// na pierwszą pozycję dodajemy kontrahenta
        ///     z dokumentu nadrzednego
        /// </summary>
        public bool CanChooseOutputContractor
        {
            get
            {
                return !IsOutputContractorFromOrder;
            }
        }


        /// <summary>
        /// z jakiego modelu AO
        /// </summary>
        [DbField]
        public int? OutputDocumentRelationDefId { get; set; }


        RelationDef _outputDocumentRelationDef = null;
        public RelationDef OutputDocumentRelationDef
        {
            get
            {
                return _outputDocumentRelationDef ?? (_outputDocumentRelationDef = DbObject<RelationDef>.Get(OutputDocumentRelationDefId));
            }
            set
            {
                _outputDocumentRelationDef = value;
                OutputDocumentRelationDefId = _outputDocumentRelationDef == null ? NullId : _outputDocumentRelationDef.Id;
            }
        }


        /// <summary>
        /// Na jakim stanie ma zostać zatwierdzony
        ///     dokument DW
        /// </summary>
        [DbField]
        public DocumentState OutputDocumentState { get; set; }

        DocumentDef _outputdocumentdef = null;
        /// <summary>
        /// typ dokumentu wejściowego DW
        /// </summary>
        public DocumentDef OutputDocumentDef
        {
            get
            {
                // The output document definition is also found by its shortcut through
                // GetOrCreate, so the save check compares its Id with ZeroId rather than testing
                // for null.
                return _outputdocumentdef ?? (_outputdocumentdef = NamedEnovaObject<DocumentDef>.GetOrCreate(OutputType));
            }
            set
            {
                _outputdocumentdef = value;
                OutputDocumentDefId = _outputdocumentdef == null ? NullId : _outputdocumentdef.Id;
                OutputType = _outputdocumentdef == null ? null : _outputdocumentdef.Shortcut;
            }
        }

        Store _outputstore = null;
        /// <summary>
        /// magazyn dokumetnu wejściowego DW
        /// </summary>
        public Store OutputStore
        {
            get
            {
                return _outputstore ?? (_outputstore = DbObject<Store>.GetOrCreate(OutputStoreId));
            }
            set
            {
                _outputstore = value;
                // As with InputStore, the output store setter reads Id from the value with no null
                // branch.
                OutputStoreId = _outputstore.Id;
            }
        }

        Contractor _outputContractor = null;
        /// <summary>
        /// domyślny dostawca/odbiorca
        /// </summary>
        public Contractor OutputContractor
        {
            get
            {
                return _outputContractor ?? (_outputContractor = DbObject<Contractor>.GetOrCreate(OutputContractorId));
            }
            set
            {
                _outputContractor = value;
                OutputContractorId = _outputContractor == null ? NullId : _outputContractor.Id;
            }
        }
        #endregion




        #region Parametry Półfabrykat wyjściowy

        /// <summary>
        /// Flaga okrelająca czy na Półfabrykacie tworzymy dokument wydania
        /// </summary>
        [DbField]
        public bool CreateSubOutputDocument
        {
            get
            {
                return _createSubOutputDocument;
            }
            set
            {
                _createSubOutputDocument = value;
                OnPropertyChanged("CreateSubOutputDocument");
            }
        }
        bool _createSubOutputDocument = false;

        /// <summary>
        /// symbol dokumentu wejściowego
        /// </summary>
        [DbField(150, FieldFlags.Nullable)]
        public string SubOutputType { get; set; }

        /// <summary>
        /// seria dokumentu wejściowego
        /// </summary>
        [DbField(150, FieldFlags.Nullable)]
        public string SubOutputSeries { get; set; }

        /// <summary>
        /// magazyn dokumetnu wejściowego
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public int? SubOutputStoreId { get; set; }

        /// <summary>
        /// domyślny dostawca/odbiorca
        /// </summary>
        [DbField("SubContractorId", FieldFlags.Nullable)]
        public int? SubOutputContractorId { get; set; }


        /// <summary>
        /// symbol dokumentu wejściowego
        /// </summary>
        [DbField()]
        public int? SubOutputDocumentDefId { get; set; }

        DocumentDef _subOutputdocumentdef = null;
        /// <summary>
        /// typ dokumentu wyjściowego DW
        /// </summary>
        public DocumentDef SubOutputDocumentDef
        {
            get
            {
                // Get is used here, so an unset semi-product document type reads as null. That is
                // why the save check tests for null.
                return _subOutputdocumentdef ?? (_subOutputdocumentdef = NamedEnovaObject<DocumentDef>.Get(SubOutputType));
            }
            set
            {
                _subOutputdocumentdef = value;
                SubOutputDocumentDefId = _subOutputdocumentdef == null ? NullId : _subOutputdocumentdef.Id;
                SubOutputType = _subOutputdocumentdef == null ? null : _subOutputdocumentdef.Shortcut;
            }
        }

        [DbField]
        public bool DontCloseAfterCompleted { get; set; }





        Store _suboutputstore = null;
        /// <summary>
        /// magazyn dokumetnu wejściowego DW
        /// </summary>
        public Store SubOutputStore
        {
            get
            {
                // The semi-product store may be unset, so it comes back as null rather than a
                // placeholder object.
                return _suboutputstore ?? (_suboutputstore = DbObject<Store>.Get(SubOutputStoreId));
            }
            set
            {
                _suboutputstore = value;
                SubOutputStoreId = _suboutputstore == null ? NullId : _suboutputstore.Id;
            }
        }

        Contractor _suboutputContractor = null;
        /// <summary>
        /// domyślny dostawca/odbiorca
        /// </summary>
        public Contractor SubOutputContractor
        {
            get
            {
                // GetOrCreate means this is never null, even when no contractor Id is set.
                return _suboutputContractor ?? (_suboutputContractor = DbObject<Contractor>.GetOrCreate(SubOutputContractorId));
            }
            set
            {
                _suboutputContractor = value;
                SubOutputContractorId = _suboutputContractor == null ? NullId : _suboutputContractor.Id;
            }
        }
        #endregion




        protected override void OnBeforeSave(Result result)
        {
            // Temporary objects skip every check, so a type can be built up in memory without the
            // required choices being filled in.
            if (IsTemp)
                return;

            // The duplicate lookup runs only when a name is present, so a missing name gives one
            // error instead of two. The Id filter excludes this record, so re-saving an existing
            // type does not match itself.
            if (String.IsNullOrEmpty(WorkOrderName))
                result.AddError("Brak podanej nazwy typu Zlecenia Produkcyjnego!");
            else if (DbObject<WorkOrderType>.Where(wot => wot.WorkOrderName == WorkOrderName && wot.Id != Id).Load().Any())
                result.AddError("Zlecenie Produkcyjne o typie " + WorkOrderName + @" już istnieje!");

            // Input and output documents and stores are required for every type, so they are
            // checked by Id against ZeroId. Their getters use GetOrCreate, which always yields an
            // object, so an unchosen value shows up as a ZeroId Id rather than as null.
            if (InputDocumentDef.Id == ZeroId)
                result.AddError("Nie wybrano typu dokumentu Przyjęcia z produkcji");
            if (InputStore.Id == ZeroId)
                result.AddError("Nie wybrano magazynu dokumentu Przyjęcia z produkcji");
            if (OutputDocumentDef.Id == ZeroId)
                result.AddError("Nie wybrano typu dokumentu Wydania do produkcji Indeksów Kupowanych");
            if (OutputStore.Id == ZeroId)
                result.AddError("Nie wybrano magazynu dokumentu Wydania do produkcji Indeksów Kupowanych");

            if (CreateScrapInputDocument)
            {
                // The scrap-receipt document and store getters use Get, not GetOrCreate, so they
                // can return null, and a new unsaved object also counts as not chosen. These are
                // checked only when CreateScrapInputDocument is set, because otherwise these
                // fields may stay empty.
                if (ScrapInputDocumentDef == null || ScrapInputDocumentDef.IsNew)
                    result.AddError("Nie wybrano dokumentu przyjęcia - braku");

                if (ScrapInputStore == null || ScrapInputStore.IsNew)
                    result.AddError("Nie wybrano magazynu dokumentu przyjęcia - braku");
            }

            if (CreateSubOutputDocument)
            {
                // This uses the same rule as the scrap block. The semi-product issue document and
                // store are required only when CreateSubOutputDocument is set, and both null and
                // IsNew mean nothing was chosen.
                if (SubOutputDocumentDef == null || SubOutputDocumentDef.IsNew)
                    result.AddError("Nie wybrano dokumentu wydania - półproduktu");

                if (SubOutputStore == null || SubOutputStore.IsNew)
                    result.AddError("Nie wybrano magazynu dokumentu wydania - półproduktu");
            }
        }
    }
}

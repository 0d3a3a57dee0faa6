/*
 * Shared enumerations for the manufacturing business layer: states, kinds and options kept on
 * business objects or offered as choices. Many members carry Description attributes holding Polish
 * display text. Several enums set explicit numbers, so a member's value is not always its position
 * in the list. Schedule, for one, persists a LineState and casts Permission.Schedules to int for
 * its Permission attribute.
 */
using System;
using System.ComponentModel;

namespace Lorvirix.Manufacture.Business
{
  /// <summary>
  /// Open is 0, so it is also the default value of a PurchaseState field.
  /// </summary>
  public enum PurchaseState
  {
    [Description("Otwarty")]
    Open = 0,

    [Description("Zamknięty")]
    Close= 1
  }

  /// <summary>
  /// Each single member is a distinct power of two, so members combine with | and are tested with
  /// &amp;. Undefined (0) means no bit is set.
  /// </summary>
  [Flags]
  public enum FeatureBehaviore
  {
    [Description("Niezdefiniowana")]
    Undefined = 0,

    [Description("Uwzględniaj przy rozliczaniu robocizny")]
    Labor = 1,

    [Description("Uwzględniaj przy rozliczaniu procesu")]
    Routing = 2,

    [Description("Wymagana")]
    Required = 4,

    [Description("Ostrzegaj jeśli pusty")]
    WarnIfEmpty = 8,

    [Description("Uwzględniaj przy rozliczaniu procesu pozaprodukcyjnego")]
    Process = 16,

    /// <summary>
    /// Combined values: LaborRequired is 1|4 = 5 and RoutingRequired is 2|4 = 6. Testing (value
    /// &amp; Required) != 0 is true for all three combinations.
    /// </summary>
    LaborRequired = Labor | Required,
    RoutingRequired = Routing | Required,
    /// <summary>
    /// 16|4 = 20.
    /// </summary>
    ProcessRequired = Process | Required,
  }

  /// <summary>
  /// Numbering starts at 1, so OnlyResource is 2 and the default value 0 names no member.
  /// </summary>
  public enum LineResType
  {
    Warehouse = 1,
    OnlyResource
  }

  /// <summary>
  /// Implicit numbering runs from None = 0 to Liqidated = 8.
  /// </summary>
  public enum SerialStateType
  {
    None = 0,
    Avaiable,
    ToTest,
    InAssembly,
    InService,
    InSupplier,
    Mounted,
    Released,
    Liqidated
  }

  public enum SerialNumerationType
  {
    Continious,
    ForWorkOrder
  }

  /// <summary>
  /// Explicit, non-sequential values. A default of 0 matches none of them.
  /// </summary>
  public enum SerialDocumentCharacter
  {
    StoreDocument = 89,
    PurchaseDocument = 68,
    WorkOrder = 9999
  }

  /// <summary>
  /// Starts at 1, so the default value 0 is not a member.
  /// </summary>
  public enum NormType
  {
    ProcessNorm = 1,
    RoutingProcessNorm,
  }

  public enum CustomStateType
  {
    WorkOrderState = 1
  }

	public enum PurchaseRequiredDate
	{
		RequiredDate = 0,
		StartDate,
		EndDate
	}

  public enum PurchaseType
  {
    Manufacture = 0,
    Master
  }

  /// <summary>
  /// The two-letter members take 0 to 4, each with its own display description.
  /// </summary>
  public enum HMDocumentKind
  {
	  [Description("Sprzedaż")]
		SP = 0,
	  [Description("Zakup")]
		ZK = 1,
	  [Description("Zamówienie obce")]
		ZO = 2,
	  [Description("Zamówienie własne")]
		ZW = 3,
	  [Description("Magazyn")]
		MG = 4,
	}


	/// <summary>
	/// Pairs with WorkOrderGenerateType: 0 groups many lines into one document, and 1 gives each
	/// line its own document.
	/// </summary>
	public enum WorkOrderIssueOutputDocumentType
	{
		OneDocumentManyLines = 0,
		ManyDocumentsOneLine = 1
	}

	public enum WorkOrderGenerateType
	{
		OneWorkOrderManyLines = 0,
		ManyWorkOrdersOneLine = 1
	}

  /// <summary>
  /// TwoWeek was given the next free value, 3. Numeric order is therefore not length order, and
  /// comparing values would rank TwoWeek above Month (2).
  /// </summary>
  public enum MasterScheduleInterval
  {
    Day = 0,

    Week,

    Month,

    TwoWeek
  }

  public enum ItemKind
  {
    Unused,
    Product,
    Component,
    Phantom,
    Instrumentation
  }

  public enum ProductGroupingMethod
  {
    [Description("Według produktu")]
    ByProduct = 0,

    [Description("Według kontrahenta i produktu")]
    ByContractorThenProduct,

    [Description("Nie grupuj")]
    NotGroup
  }

  public enum MasterScheduleState
  {
    Buffer = 0,
    Accept = 1,
    Closed = 2
  }

  public enum ScheduleType
  {
    ManufactureSchedule = 1,
    PurchaseSchedule = 2
  }

  public enum ChoiceOption
  {
    [Description("Ostrzegaj")]
    Warn = 0,

    [Description("Blokuj")]
    Block,

    [Description("Zezwalaj")]
    Allow 
  }

  /// <summary>
  /// None is marked non-browsable through BrowsableAttribute. The selectable forms take 1 to 3.
  /// </summary>
  public enum WorkOrderForm
  {
    [Browsable(false)]
    None = 0,
    [Description("Standardowe")]
    WorkOrder,
    [Description("Pochodne")]
    SubWorkOrder,
    [Description("Naprawcze")]
    InWorkOrder
  }

	public enum DocumentState
	{
		[Description("Zatwierdzony")]
		Approved = 0,

		[Description("Pozostaw w buforze")]
		Buffered = 1,

		[Description("Dodaj do kolejki")]
		Queue = 2,
	}

  /// <summary>
  /// All values are implicit from None = 0. Inserting a member anywhere but the end shifts the
  /// number of every member after it.
  /// </summary>
  public enum BusinessObject
  {
    None,
    Item, Product, Component, ObjectCategory, ObjectType, ObjectFilter,
    BOM, BOMLine, Calendar, CalendarException, Contractor,
    CustomerOrder, CustomerOrderLink, Employee, Machine, Manufacture,
    Purchase, Notification, Operation, Process, Routing, RoutingOperation,
    RoutingProcess, Schedule, Store, WorkCenter, WorkOrder, WorkOrderLine,
    WorkOrderLabor, WorkOrderLaborResource, Workstation, SalesOrder, WorkOrderBOM, WorkOrderRouting,
    WorkOrderIssue, LinkedObject, SalesOrderLine, PurchaseOrder, StoreDocumentInput,
    StoreDocumentOutput, Attachment, Object, Package, PackageItem, PackingList, PackingListItem, ProcessVariant,
    ItemProcessVariant, CustomSalesOrder, CustomItemVariant, CustomSalesOrderItem,
    Event, LaborEvent, Report, ReportParameter, Crew, EmployeeAllocation,
    CustomField, StoreDocument, ProcessNorm, RoutingProcessNorm, ScrapType,
    LaborScrapType, ScheduleEvent, Delivery, WorkIssue, AnalysisReport,
    AnalysisCustomColumn, AnalysisDataSet, AnalysisReportParameter, EmployeeLabor, BOMTemplate,
    TimeSheet, EmployeeTimeSheet, DocumentType, Phantom, ModulePermission, MasterScheduleManufacture,
    MasterSchedulePurchase, HMDocument, HMDocumentLine, CalculatedBOM, Stand,
    MasterScheduleLine, PurchaseScheduleLine, WorkOrderPurchase, HmDocumentLot
  }

  public enum TimeRegistrationMethod
  {
    [Description("Nie rejestruj")]
    None = 0,
    [Description("Czas w minutach")]
    Time,
    [Description("Tylko data")]
    Date,
    [Description("Czas od-do")]
    Interval,
    [Description("Czas start, czas stop")]
    StartStop
  }

  /// <summary>
  /// Declared out of numeric order: Good is 1, GoodAndScrap 2, GoodAndScrapReason 3 and
  /// TakenAndGood 4.
  /// </summary>
  public enum QuanityMethodType
  {
    [Description("Nie rejestruj")]
    None = 0,
    [Description("Tylko dobre")]
    Good,
    [Description("Dobre i braki")]
    GoodAndScrap,
    [Description("Pobrane i dobre (braki jako różnica)")]
    TakenAndGood = 4,
    [Description("Dobre oraz braki szczegółowo ")]
    GoodAndScrapReason = 3
  }

  /// <summary>
  /// Explicit numeric ids, listed out of numeric order. Schedule's attribute uses Schedules, which
  /// is 1023.
  /// </summary>
  public enum Permission
  {
    Items = 1007,
    Products = 1008,
    Components = 1009,
    Manufactures = 1012,
    Processes = 1004,
    Purchases = 1013,
    MasterSchedules = 1022,
    Schedules = 1023,
    WorkCenters = 1016,
    Machines = 1017,
    Boms = 1002,
    Routings = 1005,
    BomLines = 1003,
    RoutingProcesses = 1006,
    PhantomBoms = 1027,
    Instrumentation = 1032,
    CalulatedBoms = 1024,
    WorkOrders = 1010,
    WorkOrderIssues = 1014,
    WorkOrderLabors = 1015,
    WorkOrderBoms = 1026,
    WorkOrderServices = 1029,
    BOMLineRes = 1031,
    Norms = 1021,
    Operations = 1025,
    WorkOrderLines = 1011,
    Calendar = 1028,
    Settings = 1030,
    Employees = 1018, 
    EmployeeLabors = 1019,
    Events = 1020, 
  }

  /// <summary>
  /// Starts at 1: BaseBOM is 1 and CalculatedBOM is 5.
  /// </summary>
  public enum BOMType
  {
    [Description("Struktura bazowa")]
    BaseBOM = 1,

    [Description("Struktura Zlecenia")]
    WorkOrderBOM,

    [Description("Szablon struktury")]
    TemplateBOM,

    [Description("Struktura Fantom")]
    PhantomBOM,

    [Description("Struktura kalkulacyjna")]
    CalculatedBOM
  }

  public enum BOMLinePrice
  {
    BasePrice = 0,
    ArticleBasePrice,
    ArticlePurchasePrice
  }

  public enum BOMLineType
  {
    IssueLine = 1,
    PhantomLine,
    RoutingLine,
    InstrumentationLine,
    SubstituteBOMLine,
    Special,
    RecipeLine
  }

  public enum BOMLineKind
  {
    ComponentInput = 1,
    ComponentOutput,
    RoutingLine,
    PhantomLine,
    CostLine,
    LaborLine,
    InstrumentationLine
  }

  /// <summary>
  /// Schedule persists this value and changes it only through its SetCanceled, SetSuspended and
  /// SetActive methods.
  /// </summary>
  public enum LineState
  {
    [Description("Aktywna")]
    Active = 0,

    [Description("Anulowana")]
    Canceled,

    [Description("Wstrzymana")]
    Suspended,

    [Description("Uruchomiona")]
    Running,

    [Description("Zakończona")]
    Complete
  }

  public enum ProcessType
  {
    ProcessOperation = 1,
    RoutingProcessOperation
  }

  public enum WorkOrderState
  {
    [Description("Bufor")]
    Buffer = 0,
    [Description("Zatwierdzone")]
    Accept,
    [Description("Uruchomione")]
    Released,
    [Description("Anulowane")]
    Canceled,
    [Description("Zakończone")]
    Finished,
    [Description("Zamknięte")]
    Closed,
    [Description("W planie")]
    InPlan,
    [Description("Poza planem")]
    NotInPlan,
  }

  /// <summary>
  /// Phantom is set to 4, skipping 3, so Instrumentation follows as 5.
  /// </summary>
  public enum ItemType
  {
    [Description("Nieużywany w produkcji")]
    Unused = 0,
    [Description("Produkowany")]
    Manufacture,
    [Description("Kupowany")]
    Purchase,
    [Description("Fantom")]
    Phantom = 4,
    [Description("Oprzyrządowanie")]
    Instrumentation
  }

  public enum InputPriceType
  {
    None = 0,
    ItemPrice,
    ComponentsValue,
    ArticleBasePrice,
    ArticlePurchasePrice,
    FromFeature
  }

  public enum PackageType
  {
    Routing = 0,
    Unrelated
  }

  public enum LaborWorkerType
  {
    WorkOrder = 0,
    WorkOrderLine,
    SalesOrder,
    SalesOrderLine
  }

  /// <summary>
  /// Members take 0 to 5 in declaration order.
  /// </summary>
  public enum RozliczenieRelacji
  {
    Brak = 0,
    Część,
    CałośćWCzęściach,
    Całość,
    Anulowano,
    AnulowanaReszta,
  }
}

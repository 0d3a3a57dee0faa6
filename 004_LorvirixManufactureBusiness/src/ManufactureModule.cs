/*
 * Sets up the manufacturing module on the Worm data framework. The constructor fixes global
 * defaults and the notification text, and Init runs at start-up to connect the Enova loader,
 * register permissions and notifications, and attach change handlers. Install builds or upgrades
 * the database in a fixed order: version check, pre-table fixer, table creation, master user,
 * default settings, permission rewrite, seeded states, templates and events, post-table fixer and
 * serial states. Three seeding steps set a Settings flag once they succeed, so they run only until
 * then. Settings, RevisableAdapters and the company name, VAT number and foreign id are lazily
 * cached in static fields shared by all instances. CheckLicence uses the cached foreign id and VAT
 * number to fetch a Licence and set the session limit, and Diagnose rewrites copied columns with
 * raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Collections.Concurrent;
using Worm;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Notification;
using Worm.Revisions;
using ClientCenter;
using Lorvirix.Manufacture.Business.Schedules;
using Calendar = Lorvirix.Manufacture.Business.Schedules.Calendar;
using Worm.Tools;
using Hydra.Core;
using Hydra.Enova;
using Worm.Attachments;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Static state here (settings, caches, company data, Licence) is shared by every instance and
    /// thread; of it, only the editable-type cache uses a concurrent collection.
    /// </summary>
    public class ManufactureModule : WormModule
    {
        /// <summary>
        /// Compared with Factory.AppId by IsDesktop.
        /// </summary>
        public const string AppId = "Lorvirix Produkcja";
        /// <summary>
        /// Default for the constructor's productId, which goes into Session.ProductId and is then
        /// passed to Licence.Get by CheckLicence.
        /// </summary>
        public const int ProductId = 2013;
        public const string AcShowCreateWorkOrders = "ShowCreateWorkOrders";
        public const string AcShowCreateAggregateWorkOrders = "ShowCreateAggregateWorkOrders";
        public const string AcAddToManufactureGroupByProduct = "AddToManufactureGroupByProduct";

        /// <summary>
        /// Keyed by Notification.ObjectType and holding whether that type's objects implement
        /// IEditable, so the type test runs once per type name. Being a ConcurrentDictionary, it
        /// needs no lock when the notification callback reads and writes it.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> __iEditableTypes = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Assigned by CheckLicence with the licence fetched for this product; null until
        /// CheckLicence passes the foreign-id test.
        /// </summary>
        public static Licence Licence;

        #region Settings methods

        /// <summary>
        /// Built lazily by the Settings property and cleared by ReloadSettings, so the next read
        /// rebuilds it.
        /// </summary>
        private static Settings _settings;

        public static Settings Settings => _settings ?? (_settings = new Settings(WormUiModule.Settings));

        /// <summary>
        /// Reloads the underlying UI settings first and only then drops the cached wrapper, so the
        /// next Settings read wraps the freshly reloaded values. RevisableAdapters is cached
        /// separately and is not reset here.
        /// </summary>
        public static void ReloadSettings()
        {
            WormUiModule.ReloadSettings();
            _settings = null;
        }

        #endregion

        /// <summary>
        /// Built on the first read of RevisableAdapters; nothing in this class resets it.
        /// </summary>
        static HashSet<TableAdapter> _revisableAdapters;
        /// <summary>
        /// When non-empty, Init connects the Enova loader to this company; LoadEnovaExt is copied
        /// to EnovaLoader.WithExtensions at the same time.
        /// </summary>
        public static string EnovaCompanyName { get; set; }
        public static bool LoadEnovaExt { get; set; }

        /// <summary>
        /// productId must not be null, because .Value throws InvalidOperationException for null;
        /// the default is ProductId.
        /// </summary>
        public ManufactureModule(int? productId = ProductId)
        {
            User.UseSimpleHashing = true;
            Factory.DefaultSchema = "Manufacture";
            RegisterModules(new NotificationModule(), new RevisionModule(), new SerialModule());
            Currency.DefaultName = "PLN";
            Session.ProductId = productId.Value;
            // The notifier calls this for a notification. Objects that do not implement IEditable
            // get an empty string; otherwise the text is the thread name and the user's Name, or
            // the login when Name is blank. With thread "W1", an empty Name and login "op1" it
            // yields "<W1> [op1]"; with no logged user it yields "<W1> []".
            Notifier.NotificationInfo = n =>
            {
                if (!IsEditable(n))
                    return "";

                var user = Session.LoggedUser as ILorvirixUser;
                var thread = Thread.CurrentThread;
                return $"<{thread.Name}> [{(string.IsNullOrWhiteSpace(user?.Name) ? user?.LoginName : user?.Name)}]";
            };
        }

        /// <summary>
        /// Overrides the base list with the module's own tables; each read re-runs the iterator and
        /// yields the same adapters.
        /// </summary>
        public override IEnumerable<TableAdapter> RegisteredAdapters
        {
            get
            {
                yield return DbObject<SubstituteItem>.Adapter;

                yield return DbObject<ApplicationLog>.Adapter;
                yield return DbObject<BOM>.Adapter;
                yield return DbObject<BOMLine>.Adapter;
                yield return DbObject<BOMLineRes>.Adapter;
                yield return DbObject<CalculatedBOM>.Adapter;
                yield return DbObject<Calendar>.Adapter;
                yield return DbObject<Employee>.Adapter;
                yield return DbObject<EmployeeLabor>.Adapter;
                yield return DbObject<EmployeeShift>.Adapter;
                yield return DbObject<Event>.Adapter;
                yield return DbObject<HMDocument>.Adapter;
                yield return DbObject<HmDocumentLine>.Adapter;
                yield return DbObject<HMDocumentLot>.Adapter;
                yield return DbObject<Item>.Adapter;
                yield return DbObject<LaborEvent>.Adapter;
                yield return DbObject<Link>.Adapter;
                yield return DbObject<LotIssue>.Adapter;
                yield return DbObject<Machine>.Adapter;
                yield return DbObject<Manufacture>.Adapter;
                yield return DbObject<MasterSchedule>.Adapter;
                yield return DbObject<Norm>.Adapter;
                yield return DbObject<Operation>.Adapter;
                yield return DbObject<Package>.Adapter;
                yield return DbObject<PackageIssue>.Adapter;
                yield return DbObject<PackageItem>.Adapter;
                yield return DbObject<PackageRead>.Adapter;
                yield return DbObject<PhantomBOM>.Adapter;
                yield return DbObject<Process>.Adapter;
                yield return DbObject<ProcessFeatureDef>.Adapter;
                yield return DbObject<ProcessWorkCenter>.Adapter;
                yield return DbObject<Purchase>.Adapter;
                yield return DbObject<PurchaseScheduleLine>.Adapter;
                yield return DbObject<SalesOrderLink>.Adapter;
                yield return DbObject<Schedule>.Adapter;
                yield return DbObject<ScheduleEvent>.Adapter;
                yield return DbObject<ScrapLabor>.Adapter;
                yield return DbObject<ScrapLine>.Adapter;
                yield return DbObject<TimeSheet>.Adapter;
                yield return DbObject<User>.Adapter;
                yield return DbObject<WorkCenter>.Adapter;
                yield return DbObject<WorkOrder>.Adapter;
                yield return DbObject<WorkOrderBOM>.Adapter;
                yield return DbObject<WorkOrderCustomState>.Adapter;
                yield return DbObject<WorkOrderIssue>.Adapter;
                yield return DbObject<WorkOrderLabor>.Adapter;
                yield return DbObject<WorkOrderLine>.Adapter;
                yield return DbObject<WorkOrderPurchase>.Adapter;
                yield return DbObject<WorkOrderService>.Adapter;
                yield return DbObject<WorkOrderType>.Adapter;
            }
        }

        /// <summary>
        /// Adapters the notifier watches: everything in RegisteredModulesAdapters, followed by ten
        /// types that are not in RegisteredAdapters. Only RegisterNotifications reads it.
        /// </summary>
        IEnumerable<TableAdapter> NotificationAdapters
        {
            get
            {
                foreach (var a in RegisteredModulesAdapters)
                {
                    yield return a;
                }

                yield return DbObject<ArticleItem>.Adapter;
                yield return DbObject<Component>.Adapter;
                yield return DbObject<EmployeeTimeSheet>.Adapter;
                yield return DbObject<ManufactureScheduleLine>.Adapter;
                yield return DbObject<MasterPurchase>.Adapter;
                yield return DbObject<Product>.Adapter;
                yield return DbObject<RoutingLine>.Adapter;
                yield return DbObject<SalesOrder>.Adapter;
                yield return DbObject<SalesOrderLine>.Adapter;
                yield return DbObject<SubManufacture>.Adapter;
            }
        }

        public static HashSet<TableAdapter> RevisableAdapters
        {
            // Keeps only the entries marked IsChoosed in the settings and stores their adapters in
            // a set, so Init can test membership with Contains.
            get { return _revisableAdapters ?? (_revisableAdapters = new HashSet<TableAdapter>(Settings.RevisableAdapters.Where(ra => ra.IsChoosed).Select(ra => ra.Adapter))); }
        }

        /// <summary>
        /// True only when the running application's Factory.AppId equals AppId.
        /// </summary>
        public static bool IsDesktop => Factory.AppId == AppId;

        /// <summary>
        /// The first notification seen for a type decides the cached answer. If its DbObject is
        /// null, false is cached for that type name.
        /// </summary>
        private static bool IsEditable(Notification n)
        {
            if (__iEditableTypes.TryGetValue(n.ObjectType, out bool isEditable))
                return isEditable;
            
            isEditable = n.DbObject is IEditable;
            __iEditableTypes[n.ObjectType] = isEditable;

            return isEditable;
        }

        /// <summary>
        /// Runs the start-up steps and collects failures of the Enova connection into one Result
        /// instead of throwing. The order matters: RegisterNotifications reads Settings, and the
        /// revision hooks at the end are attached only if nothing before them added an error.
        /// </summary>
        protected override Result Init()
        {
            var result = new Result();
            var user = Session.LoggedUser as User;

            if (!string.IsNullOrEmpty(EnovaCompanyName))
            {
                try
                {
                    // Without an operator on the logged user the connection call is skipped, but
                    // the extension flag and loading still proceed. An exception from any of these
                    // calls becomes an error in result, which later keeps the revision hooks from
                    // being attached.
                    if (user?.Operator != null)
#pragma warning disable 618
                        EnovaLoader.SetConnection(EnovaCompanyName, user.Operator.LoginName, user.OperatorPassword, user.IsOperatorIntegrated);
#pragma warning restore 618
                    EnovaLoader.WithExtensions = LoadEnovaExt;
                    EnovaLoader.LoadAsync();
                }
                catch (Exception ex)
                {
                    result.AddError(ex);
                }
            }

            // Lets the type resolver find the types defined in the assembly that holds Article.
            TypeResolver.Register(typeof(Article).Assembly);
#pragma warning disable 612, 618
            DbObject<Store>.All().Get();
#pragma warning restore 612, 618

            CreatePermissions();
            RegisterNotifications();

            // Runs on every start-up, so shifts are seeded whenever the shift table is empty, not
            // only at install.
            CreateDefaultEmployeeShifts(result);

            // A local edit to a work order line makes its work order clear its backing fields.
            // Changes flagged IsRemote are skipped, and the null checks ignore lines with no work
            // order.
            DbObject<WorkOrderLine>.Adapter.ObjectChanged += (sender, args) =>
            {
                if (args.IsRemote)
                    return;

                (args.DbObject as WorkOrderLine)?.WorkOrder?.ClearBackfields();
            };

            // A setting saved (the Setting form) must be readable as its key's type, and is what the program reads
            // from then on.
            DbObject<Worm.Settings.Setting>.Adapter.ObjectChanging += (sender, args) =>
            {
                if (args.Operation != OperationType.Delete)
                    args.Result.Append(Settings.Check((Worm.Settings.Setting)args.DbObject));
            };
            // After each setting is saved or deleted, the whole settings cache is rebuilt through
            // ReloadSettings.
            DbObject<Worm.Settings.Setting>.Adapter.ObjectChanged += (sender, args) => ReloadSettings();

            // RevisableAdapters is read here, so which revision hooks exist is fixed at start-up;
            // both the Template and UserView handlers go to OnTemplateChanged.
            if (result.Succeed && RevisableAdapters.Contains(DbObject<Template>.Adapter))
                DbObject<Template>.Adapter.ObjectChanged += (sender, args) => OnTemplateChanged(args); 
            
            if (result.Succeed && RevisableAdapters.Contains(DbObject<UserView>.Adapter))
                DbObject<UserView>.Adapter.ObjectChanged += (sender, args) => OnTemplateChanged(args);

            return result;
        }

        /// <summary>
        /// Records a revision for a locally changed template or user view. The description has the
        /// form "s:&lt;id&gt; t:&lt;thread&gt;", using the workstation id when there is no session
        /// id. Insert and update go to SaveIfChanged, delete goes to SaveOnDelete, and any other
        /// operation value records nothing.
        /// </summary>
        private static void OnTemplateChanged(ObjectChangedEventArgs args)
        {
            if (args.IsRemote)
                return;

            var desc = $"s:{Factory.SessionId ?? Factory.WorkstationId} t:{Thread.CurrentThread.Name}";
            if (args.Operation == OperationType.Insert || args.Operation == OperationType.Update)
                Revision.SaveIfChanged(args.DbObject, description: desc);
            else if (args.Operation == OperationType.Delete)
                Revision.SaveOnDelete(args.DbObject, description: desc);
        }

        /// <summary>
        /// Adds 10000 to every role permission whose id is 0 or 1, so 0 becomes 10000 and 1 becomes
        /// 10001. Rows already shifted no longer match, so running this on each Install does not
        /// move them twice. The table name is formatted by Provider.ObjectName.
        /// </summary>
        private static void UpdatePermissions()
        {
            ExecuteSqlQuery($@"UPDATE {Factory.Provider.ObjectName(DbObject<RolePermission>.Adapter.TableName)} SET PermissionId = PermissionId + 10000 WHERE PermissionId IN (0, 1)");
        }

        /// <summary>
        /// Moves the user and role tables to the Lorvirix schema before the base BeforeInstall
        /// runs, so the base step runs with the new schema already set.
        /// </summary>
        protected override Result BeforeInstall()
        {
            var result = new Result();

            SetUserSchemaToLorvirix();

            result.Append(base.BeforeInstall());

            return result;
        }

        /// <summary>
        /// The steps run in order and share one result. The version is read before any change, so
        /// both fixers get the database version as it was. A failing pre-fixer or table creation
        /// returns before any data is seeded.
        /// </summary>
        public override Result Install()
        {
            var result = new Result();

            // A long timeout for the migration and seeding queries; it is set back to 30 seconds
            // at the end.
            Factory.Provider.CommandTimeout = 300;

            var version = GetVersion(result);

            var preFixer = new PreManufactureFixer();
            result.Append(preFixer.Run(version.DbVersion));
            if (result.Fail)
                return result;

            result.Append(CreateTables());
            if (result.Fail)
                return result;

            LorvirixUser<User>.GetOrCreateMasterUser(result);

            CreateDefaultSettings(result);
            // CreateDefaultSettings reloads only partway through, so the settings it creates after
            // that point are picked up by this reload.
            ReloadSettings();

            UpdatePermissions();
            CreateWorkOrderCustomState(result);
            CreateDefaultTemplates(result);
            
            // A user in a system role creates the events directly. Anyone else runs the step under
            // the first user of a system role, and if there is no such user the events step does
            // nothing.
            if (Session.LoggedUser?.IsInSystemRole == true)
            {
                CreateDefaultEvents(result);
            }
            else 
            {
                InvokeAsSystemUser(() => CreateDefaultEvents(result));
            }

            // Runs after the tables and defaults exist, with the same version read at the start.
            var fixer = new ManufactureFixer();
            result.Append(fixer.Run(version.DbVersion));

            CreateSerialStates();

            Factory.Provider.CommandTimeout = 30;

            return result;
        }

        /// <summary>
        /// Runs until it succeeds. The flag is set only while result is still successful, so an
        /// error from this step or from any earlier Install step leaves it unset, and the step runs
        /// again at the next install.
        /// </summary>
        private static void CreateWorkOrderCustomState(Result result)
        {
            if (Settings.WorkOrderCustomStateCreated)
                return;

            result.Append(WorkOrderCustomState.CreateBaseCustomStates());

            if (result.Succeed)
                Settings.WorkOrderCustomStateCreated = true;
        }

        private static void CreateDefaultEvents(Result result)
        {
            if (Settings.DefaultEventsCreated)
                return;

            // Ten default events given as (shortcut, category, planned) triples; only the two in
            // the first category have isPlanned set to true.
            foreach (var (shortcut, category, isPlanned) in new[] 
            {
                ("Przerwa śniadaniowa", "Postoje planowane", true),
                ("Inny planowany", "Postoje planowane", true),
                
                ("Brak materiału", "Postoje nieplanowane", false),
                ("Inny nieplanowany", "Postoje nieplanowane", false),

                ("Zmiana oprzyrządowania", "Przebrojenia", false),

                ("Grzenie maszyny", "Ustawiane", false),
                ("Ustawianie maszyny", "Ustawiane", false),

                ("Awaria maszyny", "Awarie", false),
                ("Awaria zewnętrzna", "Awarie", false),
                ("Awaria inna", "Awarie", false),

            })
            {
                // An event that already has this shortcut is kept unchanged, so reruns neither
                // duplicate nor overwrite events.
                if (MRPUnitObject<Event>.Get(shortcut) != null)
                    continue;

                // The shortcut is also used as the display name.
                var ev = new Event
                {
                    Shortcut = shortcut,
                    Name = shortcut,
                    Category = category,
                    IsPlanned = isPlanned,
                };
                result.Append(ev.Save());
            }

            if (result.Succeed)
                Settings.DefaultEventsCreated = true;
        }

        /// <summary>
        /// Takes the first user of the first system role found, runs the action in a session
        /// created for that user, and drops the session afterwards. With no system role, or no user
        /// in it, the action is not run and nothing is reported.
        /// </summary>
        private static void InvokeAsSystemUser(Action action)
        {
            var emp = DbObject<Role>.Get(r => r.IsSystem)
                    ?.GetUsers<User>().FirstOrDefault();

            if (emp == null)
                return;

            Session.Create(emp);
            action();
            Session.Drop();
        }

        /// <summary>
        /// Seeds factory user views from embedded template resources. Its flag follows the same
        /// rule as the other seeding steps: it is set only when result is still successful.
        /// </summary>
        private static void CreateDefaultTemplates(Result result)
        {
            if (Settings.DefaultTemplateCreated)
                return;

            var provider = new Worm.Ui.Core.Templates.ResourceTemplateProvider(TemplateModule.AssemblyResources);

            // The candidate names are the short type name of every business object plus StartPage
            // and Recipe.
            var businessObjects = Worm.Ui.Core.BusinessObject.Objects.Select(ob => ob.ShortType).Concat(new[] { "StartPage", "Recipe" });

            // Only resource templates that match a business object type are seeded, with the start
            // page and the Forte recipes (Hydra.Forte may not be loaded yet), leaving out User and
            // Role. Names already present among the user views are skipped, and system templates
            // are never restored.
            var names = provider.TemplateNames.Intersect(businessObjects).Except(new[] { "User", "Role" }).ToArray();
            var tNames = UserView.GetNames().ToArray();

            foreach (var name in names)
            {
                if (tNames.Contains(name))
                    continue;

                // The resource text is parsed into a template and given the resource name before
                // it is restored.
                var template = TemplateProvider.GetTemplateFromSource(provider.GetTemplateFromResource(name));
                template.Name = name;
                if (!template.IsSystem)
                    result.Append(TemplateProvider.CurrentProvider.RestoreToFactory(template));
            }

            if (result.Succeed)
                Settings.DefaultTemplateCreated = true;
        }

        /// <summary>
        /// Calls the base Install, which this class's Install overrides, so table creation can run
        /// in the middle of the override.
        /// </summary>
        Result CreateTables()
        {
            return base.Install();
        }

        /// <summary>
        /// T is inferred from value, so the literal passed decides the setting's type: 0 gives an
        /// int and 0L gives a long.
        /// </summary>
        private static Result CreateSetting<T>(string key, T value, string description)
        {
            return Settings.CreateDefault(key, value, description);
        }

        private Worm.Ui.Core.Product.CheckVersionResult GetVersion(Result result)
        {
            var assembly = System.Reflection.Assembly.GetEntryAssembly();
            var version = new Worm.Ui.Core.Product.CheckVersionResult(null, null);

            if (DbObject<Worm.Ui.Core.Product.Product>.Adapter.TableExists())
            {
                version = Worm.Ui.Core.Product.Product.CheckVersion(assembly);
                if (version.IsAppOrDbUnknown)
                {
                    var p = Worm.Ui.Core.Product.Product.GetOrCreate(assembly);
                    var ver = new Version(p.AssemblyVersion.Major, p.AssemblyVersion.Minor, p.AssemblyVersion.Build);
                    p.Version = ver;
                    result.Append(p.Save());
                    version = Worm.Ui.Core.Product.Product.CheckVersion(assembly);
                }
            }

            return version;
        }

        /// <summary>
        /// Registers each default setting with a key, a value and a description. Some values depend
        /// on the data: the store settings need at least one store, and the document-def and work
        /// order type defaults fall back to new empty objects when none are loaded.
        /// </summary>
        static void CreateDefaultSettings(Result result)
        {
            result += CreateSetting("System.UseNotification", true, "Użyj notyfikacji obiektów biznesowych");
            result += CreateSetting("System.UseArticleClasification", false, "Użyj wymiarów analitycznych towaru");
            result += CreateSetting("System.JoinRoutingWithBOM", false, "Złącz marszruty ze strukturami");
            result += CreateSetting("System.SetEstimatedCost", false, "");
            result += CreateSetting("MRP.SalesOrdersDocumentDefs", "", "Definicje zamówień odbiorców uwzględnianych w liczeniu zapotrzebowania");
            result += CreateSetting("MRP.ShowManuallyIssueSalesOrder", false, "Pokazuj ręcznie rozliczone zamówienia odbiorców");
            result += CreateSetting("System.SetBOMToManufactureSchedule", false, "");
            result += CreateSetting("System.UseApplicationLog", true, "");
            result += CreateSetting("System.ArticleBasePriceDef", "Podstawowa", "Definicja cena bazowa towaru Enova");
            result += CreateSetting("System.ArticlePurchasePriceDef", "Ostatnia zakupu", "Definicja cena zakupu towaru Enova");
            result += CreateSetting("System.UseTransactions", false, "Twórz transakcję przy wystawianiu dokumentów");
            result += CreateSetting("System.IssueDocumentsImmediately", false, "Wystawiaj dokumenty bezpośrednio w Handlu");
            // The store returned by All().Get() becomes the default for products, components and
            // both work-in-progress stores. When there is none, those six settings are not
            // created.
            var defaultProductStore = DbObject<Store>.All().Get();
            if (defaultProductStore != null)
            {
                result += CreateSetting("Store.DefaultProductStore", defaultProductStore, "Domyślny magazyn dla produktów");
                result += CreateSetting("Store.DefaultComponentStore", defaultProductStore, "Domyślny magazyn dla materiałów");
                // A store list holds ids, each followed by a semicolon: a store with Id 5 gives
                // "5;".
                result += CreateSetting("Store.ComponentStores", defaultProductStore.Id + ";", "Magazyny materiałów");
                result += CreateSetting("Store.ProductStores", defaultProductStore.Id + ";", "Magazyny wyrobów gotowych");
            }
            result += CreateSetting("ItemImportFieldName", "Shortcut", "Nazwa pola mapującego Indeksy Produkcyjne w Imporcie danych");
            result += CreateSetting("Item.StockQtyUseIssueWithoutDocument", false, "Stan uwzględnia składniki z niepotwierdzonych rozlizczeń (WorkOrderIssue)");
            result += CreateSetting("Item.UseArticleSupplier", false, "Pobieraj dostawcę z programu Handlowo-Magazynowego");
            result += CreateSetting("MRP.AutoAddSubManufactureToMasterSchedule", false, "Automatycznie dodaj półprodukty do planu zgrubnego");
            result += CreateSetting("MRP.AutoAddSubManufactureToPlan", false, "Automatycznie dodaj półprodukty do planu produkcji");
            result += CreateSetting("MRP.DeleteWorkOrderWithManufacture", false, "Usuń pozycje planu produkcji przy usuwaniu Zlecenia");
            result += CreateSetting("MRP.UseSubManufactureWorkOrderQty", true, "Uwzględnij ilość produkowaną podczas obliczania zapotrzebowania na półprodukty");
            result += CreateSetting("MRP.UseSubManufactureStockQty", true, "Uwzględnij ilość dostępną podczas obliczania zapotrzebowania na półprodukty");
            result += CreateSetting("MRP.RoundManufactureToBatchSize", false, "Zaokrąglaj ilość planowaną do wielokrotności wsadu");
            result += CreateSetting("MRP.UseCalculatedBomInMasterSchedule", false, "Użyj Struktur kalkulacyjnych w Harmonogramie Zgrubnym");
            // The explicit type argument gives the default literal a type, so this stores a null
            // Calendar.
            result += CreateSetting<Calendar>("MRP.ScheduleDefaultCalendar", default, "Domyślny kalendarz firmy");
            // Both ends of the planning horizon start at the database's current time.
            result += CreateSetting("MRP.ScheduleStartDate", Factory.DbNow, "Początek horyzontu planowania");
            result += CreateSetting("MRP.ScheduleEndDate", Factory.DbNow, "Koniec horyzontu planowania");
            result += CreateSetting("MRP.UseBufferedSalesOrderIssue", true, "Uwzględniaj dokumenty w buforze w realizacji zamówienia odbiorców");
            result += CreateSetting("MRP.UseManufacturePurchaseOrderQty", true, "Uwzględniaj ilość zamówioną podczas generowania zapotrzebowania na materiały");
            result += CreateSetting("MRP.CreateSubManufactureMaxLevel", 10, "Maksymalny poziom generowania półproduktów");
            result += CreateSetting("MRP.GroupManufacturePurchaseLines", true, "Grupuj materiały podczas generowania zapotrzebowania ");
            result += CreateSetting("MRP.GroupSubManufactureLines", true, "Grupuj półprodukty podczas obliczania ");
            result += CreateSetting("MRP.CalculateMasterScheduleToDoQtyOnSave", true, "Przeliczaj ilość do realizacji pozycji harmonogramu przy zapisie");
            result += CreateSetting("MRP.AddToManufactureGroupingMethod", ProductGroupingMethod.ByProduct, "Sposób grupowania zamówień przy dodawaniu do planu");

            result += CreateSetting("BOM.UseMultiLevelBOM", false, "Kopiuj całe drzewo Struktury");
            result += CreateSetting("BOM.BOMLinePriceType", BOMLinePrice.ArticlePurchasePrice, "Cena linii Struktury");
            result += CreateSetting("BOM.BOMLinePriceName", "", "");
            result += CreateSetting("BOM.SaveWorkOrderBomTreeLines", false, "Zapis drzewa technologii przy zapisie Zlecenia");
            result += CreateSetting("Purchase.AllBomLevels", false, "Uwzględniaj wszystkie poziomy struktury");
            result += CreateSetting("Purchase.RoundSubManufactureToBatchSize", false, "Zaokrąglaj półprodukty do wielkości wsadu");
            result += CreateSetting("Purchase.AllStores", true, "Uwzględniaj wszystkie magazyny");
            result += CreateSetting("Purchase.UpdateComponentFromMasterSchedule", true, "Aktualizacja potrzeb materiałowych przy zapisie Planu Zgrubnego");
            result += CreateSetting("Purchase.UpdateComponentFromPurchaseScheduleLine", true, "Aktualizacja potrzeb materiałowych przy zapisie pozycji kupowanej planu zgrubnego");
            // Each state name is turned into an id by GetUniqueId, and the ids are joined with
            // ";".
            result += CreateSetting("MRP.ManufacturePurchaseWorkOrderStates", string.Join(";", new[] { "None", "Accept", "Released" }.Select(st => st.GetUniqueId())), "");

            var d = DbObject<Hydra.Enova.DocumentDef>.All().Load();
            // Uses the first loaded document definition, or a new unsaved one when the list is
            // empty.
            result += CreateSetting("MRP.DefaultPurchaseOrderDocumentDef", d.Any() ? d.FirstOrDefault() : new Hydra.Enova.DocumentDef(), "Domyślny dokument Zamówienia Własnego");
            result += CreateSetting("MRP.PurchaseOrderDocumentState", DocumentState.Approved, "Stan wystawionego dokumentu zamówienia własnego");
            result += CreateSetting("WorkOrderPurchase.AllowAddWorkOrderToManyPurchases", false, "Pozwalaj dodać jedno zlecenie do wielu dokumentów zapotrzebowania");

            result += CreateSetting("WorkOrder.UseDefaultStoreToIssue", false, "Użyj magazynów domyślnych w rozliczaniu Zleceń");
            result += CreateSetting("WorkOrder.Issue.Input", true, "Rozliczaj składkiki wejściowe");
            result += CreateSetting("WorkOrder.Issue.Output", true, "Rozliczaj składniki wyjściowe");
            result += CreateSetting("WorkOrder.Issue.CloseNotIssueInput", false, "Zamykaj Zlecenie przy braku rozliczeń wejścia");
            result += CreateSetting("WorkOrder.Issue.OutputDocument.Type", WorkOrderIssueOutputDocumentType.ManyDocumentsOneLine, "Sposób generowania dokumentu rozliczenia wyjścia");
            result += CreateSetting("WorkOrder.Issue.OutputDocument.Lot.Template", "{StoreDocument.Shortcut}", "Szablon dostawy pozycji dokumentu rozliczenia wyjscia");
            result += CreateSetting("WorkOrder.Issue.Overproduction.Behavior", ChoiceOption.Warn, "Zachowanie przy nadprodukcji w rozliczaniu Zleceń");
            result += CreateSetting("MRP.DefaultPurchaseRequiredDate", PurchaseRequiredDate.RequiredDate, "Data wymagana w zapotrzebowaniu materiałowym");
            result += CreateSetting("WorkOrder.Issue.SetCostAfterIssue", true, "Ustaw koszt po zlecenia po rozliczeniu");
            result += CreateSetting("WorkOrder.Issue.ChooseNotAcceptedLot.Behavior", ChoiceOption.Block, "Zachowanie przy wskazywaniu dostaw niezatwierdzonych wartościowo");
            result += CreateSetting("WorkOrder.Issue.GroupLotByShortcut", false, "Grupuj dostawy w oknie wskazywania");
            result += CreateSetting("WorkOrder.Issue.ShowWindow", true, "Wyświetlaj okno z wyborem rozliczanych składników");
            result += CreateSetting("WorkOrder.Issue.VerifyLot", false, "Sprawdzaj czy przy rozliczaniu składników zostały wskazane partie materiałów");
            result += CreateSetting("WorkOrder.Issue.AddScrapToIssueQty", false, "Powiększaj zużycie o procent odpadu");

            result += CreateSetting("WorkOrder.Generating.Type", WorkOrderGenerateType.OneWorkOrderManyLines, "Sposób generowania zleceń");
            result += CreateSetting("WorkOrder.LastSeriesNumber", 0, "Ostatni numer seryjny");
            result += CreateSetting("WorkOrder.UseWorkOrderSeriesNumber", false, "Używaj numerów seryjnych");
            result += CreateSetting("WorkOrder.AutoCloseSubWorkOrders", false, "Zamknij Zlecenia Pochodne po zamknięciu Zlecenia Głównego");
            result += CreateSetting("WorkOrder.AutoCancelSubWorkOrders", false, "Anuluj Zlecenia Pochodne po anulowaniu Zlecenia Głównego");
            result += CreateSetting("WorkOrder.AutoDeleteSubWorkOrders", false, "Usuń Zlecenia Pochodne po usunieciu Zlecenia Głównego");
            result += CreateSetting("WorkOrderLine.DivideByBatch", false, "Dziel pozycje Zlecenia na partie wg wsadu");
            result += CreateSetting("WorkOrderLine.RoundtoBatchSize", false, "Zaokrąglaj ilość planowaną do wielokrotności wsadu");
            result += CreateSetting("WorkOrder.AddWorkOrderLineToManufacture", true, "Dodaj nowe pozycje Zlecenia do Planu Produkcji");
            result += CreateSetting("WorkOrderLine.SalesOrderQtyExpr", "", "Wyrażenie obliczające ilość planowaną z zamówienia");

            if (defaultProductStore != null)
            {
                result += CreateSetting("Work.DefaultWorkOutputStore", defaultProductStore, "Domyślny magazyn Wydania do Produkcji w toku");
                result += CreateSetting("Work.DefaultWorkInputStore", defaultProductStore, "Domyślny magazyn Przyjęcia z Produkcji w toku");
            }

            // Looked up, or created, by name through NamedEnovaObject.GetOrCreate.
            result += CreateSetting("Work.DefaultWorkOutputDocumentDef", Hydra.Enova.NamedEnovaObject<Hydra.Enova.DocumentDef>.GetOrCreate("RW"), "Domyślny typ dokumentu Wydania do Produkcji w toku");
            result += CreateSetting("Work.DefaultWorkInputDocumentDef", Hydra.Enova.NamedEnovaObject<Hydra.Enova.DocumentDef>.GetOrCreate("PW"), "Domyślny typ dokumentu Przyjęcia z Produkcji w toku");

            result += CreateSetting("PurchaseSchedule.AllBomLevels", false, "Uwzględniaj wszystkie poziomy struktury w Harmonogramie Głównym");
            result += CreateSetting("PurchaseSchedule.WhenProductToDoZero", false, "Generuj kupowane, jeśli ilość do wykonania produktu <= 0");

            // Drops the cached Settings before the remaining settings are written, so later
            // settings go through a rebuilt instance.
            ReloadSettings();

            var r = DbObject<WorkOrderType>.All().Load();
            // Same fallback as the document definition: the first work order type, or a new one.
            result += CreateSetting("WorkOrder.DefaultWorkOrderType", r.Any() ? r.FirstOrDefault() : new WorkOrderType(), "Domyślny typ Zlecenia Produkcyjnego");
            result += CreateSetting("Work.GetSubmanufacturesInMoveInProgress", false, "Pobierz półprodukty do dokumentu MM");
            result += CreateSetting("WorkOrder.Labor.AutoRecalculateTime", false, "Automatycznie przeliczaj czasy realizacji");
            // Labor registration is blocked for these three states, stored as GetUniqueId of each
            // enum name and joined with ";".
            result += CreateSetting("WorkOrder.Labor.BlockedWorkOrderStates",
                string.Join(";", new List<WorkOrderState> { WorkOrderState.Closed, WorkOrderState.Finished, WorkOrderState.Canceled }.Select(st => st.ToString().GetUniqueId())), "Blokuj rejestracje dla zleceń o statusie");
            result += CreateSetting("Report.CommandTimeout", 30, "Limit czasu wykonania zapytania SQL");
            // 0L makes this a long setting, unlike the int WorkOrder.LastSeriesNumber.
            result += CreateSetting("Serial.LastNumber", 0L, "Ostatni nr seryjny");
            result += CreateSetting("Serial.NumerationType", 0, "Typ numeracji");
            result += CreateSetting("Serial.DefaultFormat", "{NextNumber, D12}", "Domyślny format nr seryjnego");
            result += CreateSetting("Serial.BomLineNotMatch.Behavior", ChoiceOption.Warn, "Zachowanie przy dodaniu niepasującej pozycji struktury");
        }

        /// <summary>
        /// Creates three shifts only when no shift exists at all; if any shift exists, none is
        /// added. The shifts cover the day in eight-hour blocks, and the third crosses midnight
        /// from 22:00 to 06:00. Save results are appended to result.
        /// </summary>
        public static void CreateDefaultEmployeeShifts(Result result)
        {
            if (DbObject<EmployeeShift>.All().Any())
                return;

            var shift1 = new EmployeeShift
            {
                Shortcut = "Zmiana I",
                Name = "Zmiana I",
                Start = "06:00:00",
                End = "14:00:00"
            };
            result.Append(shift1.Save());

            var shift2 = new EmployeeShift
            {
                Shortcut = "Zmiana II",
                Name = "Zmiana II",
                Start = "14:00:00",
                End = "22:00:00"
            };
            result.Append(shift2.Save());

            var shift3 = new EmployeeShift
            {
                Shortcut = "Zmiana III",
                Name = "Zmiana III",
                Start = "22:00:00",
                End = "06:00:00"
            };
            result.Append(shift3.Save());
        }


        /// <summary>
        /// Seeds eight serial states, one for each SerialStateType listed, each skipped when a
        /// state of that type already exists. Save results are not checked.
        /// </summary>
        public static void CreateSerialStates()
        {
            CreateSerialStates("Dostępny", true, true, true, true, true, SerialStateType.Avaiable);
            CreateSerialStates("Do testów", true, false, true, false, true, SerialStateType.ToTest);
            CreateSerialStates("W montażu", true, false, true, false, true, SerialStateType.InAssembly);
            CreateSerialStates("W serwisie", true, false, true, false, true, SerialStateType.InService);
            CreateSerialStates("U dostawcy", true, false, true, false, true, SerialStateType.InSupplier);
            CreateSerialStates("Zamontowany", false, false, true, false, true, SerialStateType.Mounted);
            CreateSerialStates("Wydany", false, false, false, false, true, SerialStateType.Released);
            CreateSerialStates("Zlikwidowany", false, false, false, false, true, SerialStateType.Liqidated);
        }

        /// <summary>
        /// The parameter order differs from the property order below. For "Do testów" it gives
        /// IsSerialActive true, IsSerialNumberChangable false, IsEditable true, IsSerialEnabled
        /// false and IsStateActive true.
        /// </summary>
        private static void CreateSerialStates(string label, bool isSerialActive, bool isSerialChangable,
            bool isEditable, bool isSerialEnabled, bool isStateActive, SerialStateType type)
        {
            if (SerialState.Get(type) != null)
                return;

            new SerialState
            {
                IsSerialActive = isSerialActive,
                IsStateActive = isStateActive,
                IsSerialEnabled = isSerialEnabled,
                IsSerialNumberChangable = isSerialChangable,
                IsEditable = isEditable,
                Label = label,
                Type = type
            }.Save();
        }


        /// <summary>
        /// Adds id/label pairs to the global permission definitions on each Init call; the ids are
        /// neither contiguous nor sorted.
        /// </summary>
        private static void CreatePermissions()
        {
            Permissions.Definitions.AddRange(new[]
                    {
                        new KeyValuePair<int, string>(1016, "Stanowiska robocze"),
                        new KeyValuePair<int, string>(1017, "Maszyny"),
                        new KeyValuePair<int, string>(1018, "Pracownicy"),
                        new KeyValuePair<int, string>(1020, "Zdarzenia"),
                        new KeyValuePair<int, string>(1002, "Struktury bazowe"),
                        new KeyValuePair<int, string>(1024, "Struktury kalkulacyjne"),
                        new KeyValuePair<int, string>(1003, "Składniki struktur"),
                        new KeyValuePair<int, string>(1004, "Procesy technologiczne"),
                        new KeyValuePair<int, string>(1006, "Procesy marszrut"),
                        new KeyValuePair<int, string>(1021, "Normy produkcyjne"),
                        new KeyValuePair<int, string>(1007, "Indeksy produkcyjne"),
                        new KeyValuePair<int, string>(1008, "Indeksy produkowane"),
                        new KeyValuePair<int, string>(1009, "Indeksy kupowane"),
                        new KeyValuePair<int, string>(1010, "Zlecenia produkcyjne"),
                        new KeyValuePair<int, string>(1011, "Linie zleceń produkcyjnych"),
                        new KeyValuePair<int, string>(1022, "Harmonogram zgrubny"),
                        new KeyValuePair<int, string>(1012, "Plan produkcji"),
                        new KeyValuePair<int, string>(1013, "Plan zapotrzebowania"),
                        new KeyValuePair<int, string>(1014, "Rozliczenia zleceń"),
                        new KeyValuePair<int, string>(1015, "Realizacja zleceń"),
                        new KeyValuePair<int, string>(1019, "Robocizna pracownika"),
                        new KeyValuePair<int, string>(1026, "Struktury zleceń"),
                        new KeyValuePair<int, string>(1027, "Struktury fantom"),
                        new KeyValuePair<int, string>(1028, "Kalendarz"),
                        new KeyValuePair<int, string>(1029, "Usługi zlecenia"),
                        new KeyValuePair<int, string>(1030, "Ustawienia MES"),
                        new KeyValuePair<int, string>(1031, "Rezerwacje składników zlecenia"),
                        new KeyValuePair<int, string>(1032, "Linia oprzyrządowania"),
                        new KeyValuePair<int, string>(1023, "Harmonogram"),

                    });
        }

        /// <summary>
        /// Watches save, insert, update and delete on NotificationAdapters. IsEnabled is read from
        /// UseNotification once here; a later settings reload does not change it in this class.
        /// </summary>
        void RegisterNotifications()
        {
            Notifier.RegisterAdapters(OperationType.Save | OperationType.Insert | OperationType.Update | OperationType.Delete, NotificationAdapters);
            Notifier.IsEnabled = Settings.UseNotification;
        }

        /// <summary>
        /// Recomputes copied columns with four direct SQL updates, then clears the factory caches
        /// so loaded objects do not keep the old values. Always returns an empty Result.
        /// </summary>
        public static Result Diagnose()
        {
            // Item names come from the joined TW row. NT.opis is used when the left join finds a
            // long-name row, otherwise TW.nazwa.
            const string updItem = "UPDATE Item SET ShortName = TW.kod, Name = ISNULL(NT.opis, TW.nazwa) FROM Item " +
                " INNER JOIN TW ON Item.HMItemID = TW.id " +
                "  LEFT OUTER JOIN NT ON NT.id = TW.idlongname AND NT.typi = 16 " +
                " WHERE Item.Status = 1 AND Item.Type < 4";
            ExecuteSqlQuery(updItem);

            // Copies item names onto BOM rows and sets ParentNr to 0 where ParentID is null;
            // missing item names become empty strings.
            const string updBOM = "UPDATE BOMItem SET ParentNr = ISNULL(ParentID, 0), ShortName = ISNULL(Item.ShortName, ''), Name = ISNULL(Item.Name, '') FROM BOMItem " +
                " INNER JOIN Item ON BOMItem.ItemID = Item.ID WHERE BOMItem.Status = 1 AND BOMItem.Type <> 3";
            ExecuteSqlQuery(updBOM);

            // Links each BOM row to the work order line that shares its BOMID.
            const string updBOMLines = "UPDATE BOMItem SET WorkOrderLineId = WorkOrderItem.ID FROM BOMItem " +
                                       "INNER JOIN WorkOrderItem ON BOMItem.BOMID = WorkOrderItem.BOMID WHERE BOMItem.Status = 1";
            ExecuteSqlQuery(updBOMLines);

            // Copies each work order's state onto its lines.
            const string updWorkOrderLines = "UPDATE WorkOrderItem SET WorkOrderItem.WorkOrderState = WorkOrder.WorkOrderState " +
                                             "FROM WorkOrderItem INNER JOIN WorkOrder ON WorkOrderItem.WorkOrderID = WorkOrder.ID";
            ExecuteSqlQuery(updWorkOrderLines);

            Factory.ClearCaches();

            return new Result();
        }

        /// <summary>
        /// Runs the query through the provider and returns its single value.
        /// </summary>
        static object ExecuteScalarQuery(string query)
        {
            return Factory.Provider.ExecuteScalar(query);
        }

        /// <summary>
        /// Runs the SQL text as given, with no parameters, so callers build the full statement.
        /// </summary>
        public static void ExecuteSqlQuery(string query)
        {
            Factory.Provider.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Four foreign id values (empty and three fixed codes) skip the licence lookup and allow
        /// one session. Otherwise the licence sets the session limit. When the licence can run and
        /// showWarranty is true, Data holds the negation of ShowWarrantyWindow's result; when it
        /// cannot run, an error names the product, foreign id and VAT number.
        /// </summary>
        public static Result CheckLicence(string product = "systemu Lorvirix Produkcja",
            bool showWarranty = true, Func<string> getResponseStringAction = null)
        {
            var result = new Result();

            var foreignId = ForeignId;
            // The VAT number is normalised by Crypter.CleanVatRegNo before the lookup.
            var vatReg = Crypter.CleanVatRegNo(ManufactureModule.CompanyVatReg);

            if (!foreignId.Equals("") && !foreignId.Equals("00000") && !foreignId.Equals("99999") && !foreignId.Equals("80000"))
            {
                // Licence.Get receives the product id set by the constructor.
                Licence = Licence.Get(Session.ProductId, vatReg, foreignId, getResponseStringAction);
                Session.MaxSessions = Licence.Quantity;
                if (Licence.CanRun)
                {
                    if (!showWarranty)
                        return result;

                    result.Data = !Licence.ShowWarrantyWindow(14, System.Reflection.Assembly.GetEntryAssembly());
                }
                else result.AddError(string.Format("Brak aktywowanej licencji {3}!{0}Numer obcy: {1}{0}NIP firmy: {2}", 
                                                    Environment.NewLine, foreignId, vatReg, product));
            }
            else Session.MaxSessions = 1;
            return result;
        }

        private static string _companyName;
        /// <summary>
        /// Read once from the ConfigAttribute named Nazwa with non-empty text. A missing row caches
        /// an empty string, which is not null, so the database is not queried again. Setting the
        /// property replaces the cached value.
        /// </summary>
        public static string CompanyName
        {
            get
            {
                if (_companyName != null)
#pragma warning disable 612, 618
                    return _companyName;
#pragma warning restore 612, 618

#pragma warning disable 612, 618
                var cfg = DbObject<ConfigAttribute>.Get(cf => cf.Name == "Nazwa" && cf.ValueText != "");
#pragma warning restore 612, 618
#pragma warning disable 618
                _companyName = cfg != null ? cfg.ValueText : "";
#pragma warning restore 618

                return _companyName;
            }
            set { _companyName = value; }
        }
        private static string _companyVatReg;
        /// <summary>
        /// Same caching as CompanyName, from the attribute named NIP; ForeignId and CheckLicence
        /// both read it.
        /// </summary>
        public static string CompanyVatReg
        {
            get
            {
                if (_companyVatReg != null)
#pragma warning disable 612, 618
                    return _companyVatReg;
#pragma warning restore 612, 618

#pragma warning disable 612, 618
                var cfg = DbObject<ConfigAttribute>.Get(cf => cf.Name == "NIP" && cf.ValueText != "");
#pragma warning restore 612, 618
#pragma warning disable 618
                _companyVatReg = cfg != null ? cfg.ValueText : "";
#pragma warning restore 618

                return _companyVatReg;
            }
            set { _companyVatReg = value; }
        }

        private static string _foreignId;
        /// <summary>
        /// Found by matching the company's VatRegNo with CompanyVatReg and taking its Shortcut. The
        /// field is set to "" before the lookup, so a missing company is cached as empty.
        /// </summary>
        public static string ForeignId
        {
            get
            {
                if (_foreignId != null)
                {
                    return _foreignId;
                }

                _foreignId = "";

                var vatReg = CompanyVatReg;
#pragma warning disable 612, 618
                var company = DbObject<Hydra.Enova.Company>.Where(c => c.VatRegNo == vatReg).Get();
#pragma warning restore 612, 618

                if (company != null)
                {
                    _foreignId = company.Shortcut;
                }

                // The prefix tests run longest first, because "HM" is contained in both "HMP" and
                // "HMF". Matching uses an upper-case copy, but removal cuts the original by
                // position: "hm-abc12345" matches only "HM" and drops six characters, leaving
                // "12345".
                if (!string.IsNullOrEmpty(_foreignId))
                {
                    var id = _foreignId.ToUpper();
                    if (id.Contains("HMP"))
                    {
                        _foreignId = _foreignId.Remove(0, 7);
                    }
                    else
                    {
                        if (id.Contains("HMF"))
                        {
                            _foreignId = _foreignId.Remove(0, 7);
                        }
                        else
                        {
                            if (id.Contains("HM"))
                            {
                                _foreignId = _foreignId.Remove(0, 6);
                            }
                        }
                    }
                }

                return _foreignId;
            }
            set { _foreignId = value; }
        }

        public static void SetUserSchemaToLorvirix()
        {
            // Moves the user, role, unit, user-role and role-permission tables to the Lorvirix
            // schema before the base install runs, so they are created or found there instead of
            // in the default Manufacture schema.
            DbObject<User>.Adapter.TableSchema =
            DbObject<Role>.Adapter.TableSchema =
            DbObject<Unit>.Adapter.TableSchema =
            DbObject<UserRole>.Adapter.TableSchema =
            DbObject<RolePermission>.Adapter.TableSchema = "Lorvirix";
        }
    }
}

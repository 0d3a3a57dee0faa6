/*
 * Holds one-time database migration steps, each a public method that takes a shared `Result` and
 * records errors and info messages in it. Most steps add a new column and fill it from old data:
 * `CreateUpdateQueries` builds an ALTER TABLE / UPDATE pair using the DDL from `CreateField`, and
 * `ExecuteInTransaction` runs the collected statements together. Other steps rename tables and
 * columns, drop tables, create indexes, or rewrite stored metadata and view definitions. Column
 * steps skip tables that are missing and columns that already exist, so running them again adds
 * nothing twice. MS SQL specific SQL is chosen through `IsMsSqlProvider`.
 */
namespace Lorvirix.Manufacture.Business {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Transactions;
	using Worm.Ui.Core;
	using Worm;
    using Worm.Authentication;
    using Worm.Features;
    using Worm.Provider;
    using Worm.Tools;
	using Hydra.Enova;

	public class PreManufactureFixer : OrderedRunner {
        #region ConvertTimeColumns_4966
        /// <summary>
		/// Konwersja czasów na liczby całkowite
		/// </summary>
		public void ConvertTimeColumns_4966(Result result) {
            // With no BOM table there is nothing to convert, and the whole step is skipped.
            if (!DbObject<BOM>.Adapter.TableExists())
                return;
            try {
                var queries = new List<string>();
                // Hours become 100-nanosecond ticks, the TimeSpan unit: 60*60*10,000,000 ticks per
                // hour, so 1.5 hours becomes 54,000,000,000.
                var param = new UpdateParams("LaborTime", typeof(long), "(LaborHours * 60 * 60 * 10000000)", false);

                // All statements are collected first and run in a single transaction at the end.
                // The exists checks inside `CreateUpdateQueries` therefore run against the schema
                // as it was before this step.
                queries.AddRange(CreateUpdateQueries(DbObject<BOM>.Adapter, param));
                queries.AddRange(CreateUpdateQueries(DbObject<EmployeeLabor>.Adapter, param));
                queries.AddRange(CreateUpdateQueries(DbObject<TimeSheet>.Adapter, param));
                queries.AddRange(CreateUpdateQueries(DbObject<Schedules.Schedule>.Adapter, param));
                queries.AddRange(CreateUpdateQueries(DbObject<WorkCenter>.Adapter, param));
                queries.AddRange(CreateUpdateQueries(DbObject<WorkOrderLabor>.Adapter, param));

                // The old text value may use a decimal comma, so commas are replaced with dots
                // before the float conversion. Example: "1,5" becomes 1.5 hours, or 54,000,000,000
                // ticks.
                param = new UpdateParams("EventTime", typeof(long), 
                    CreateConvert("float", "REPLACE(TimeEvent, ',', '.')") + "*60*60*10000000",
                    true);
                queries.AddRange(CreateUpdateQueries(DbObject<Event>.Adapter, param));
                queries.AddRange(CreateUpdateQueries(DbObject<LaborEvent>.Adapter, param));
                
                param = new UpdateParams("SetupTime", typeof(long), "(SetupHours * 60 * 60 * 10000000)", false);
                queries.AddRange(CreateUpdateQueries(DbObject<Norm>.Adapter, param));
                queries.AddRange(CreateUpdateQueries(DbObject<WorkOrderLabor>.Adapter, param));
                
                // Text that is a valid date is read as a time of day, counted in milliseconds from
                // midnight and multiplied by 10,000 to get ticks. Example: "00:01:30" gives 90,000
                // ms, or 900,000,000 ticks. Any other text gives 0.
                param = new UpdateParams("CycleTime", typeof(long), 
                    $"(CAST(CASE WHEN ISDATE(TimeProcess) = 1 THEN DATEDIFF(MILLISECOND, 0, {CreateConvert("datetime","TimeProcess")}) ELSE 0 END AS bigint)*10000)",
                    true);
                queries.AddRange(CreateUpdateQueries(DbObject<Norm>.Adapter, param));
                
                param = new UpdateParams("ItemsPerCycle", typeof(int), $"CAST(ItemsProcess AS int)", false);
                queries.AddRange(CreateUpdateQueries(DbObject<Norm>.Adapter, param));
                
                param = new UpdateParams("Time", typeof(long), 
                    $"(CAST(CASE WHEN ISDATE(LaborTime) = 1 THEN DATEDIFF(MILLISECOND, 0, {CreateConvert("datetime","LaborTime")}) ELSE 0 END AS bigint)*10000)",
                    true);
                queries.AddRange(CreateUpdateQueries(DbObject<Operation>.Adapter, param));
                
                param = new UpdateParams("SetupTime", typeof(long), "(SetupHours * 60 * 60 * 10000000)", false);
                queries.AddRange(CreateUpdateQueries(DbObject<Schedules.Schedule>.Adapter, param));
                
                param = new UpdateParams("TotalTime", typeof(long), "(TotalHours * 60 * 60 * 10000000)", false);
                queries.AddRange(CreateUpdateQueries(DbObject<WorkCenter>.Adapter, param));
                
                // Errors from the batch land in `result`, so the success message is added only
                // when every statement ran.
                ExecuteInTransaction(result, queries);
                if (result.Succeed)
                    result.AddInfo("Konwersja czasów wykonana pomyślnie");
            } catch (Exception ex) {
                result.AddError(ex);
            }
        }
        #endregion

        /// <summary>
        /// Runs the same conversion again; because existing columns are skipped, only columns still
        /// missing are added.
        /// </summary>
        public void ConvertTimeColumns_5300(Result result) => ConvertTimeColumns_4966(result);

        private static string CreateConvert(string fieldType, string expr) {
            return $"CONVERT({fieldType}, {expr})";
        }

		/// <summary>
		/// The table and field checks run when the sequence is enumerated, which `AddRange` does at
		/// once. The ALTER must come before the UPDATE, because the UPDATE fills the column that
		/// the ALTER adds.
		/// </summary>
		private static IEnumerable<string> CreateUpdateQueries(TableAdapter adapter, UpdateParams par) {
            if (!adapter.TableExists() || adapter.FieldExists(par.FieldName))
                yield break;
            var tableName = Factory.Provider.ObjectName(adapter.TableName);
			yield return $"ALTER TABLE {tableName} ADD {CreateField(tableName, par.FieldName, par.FieldType, par.NotNull)}";
			yield return $"UPDATE {tableName} SET {par.FieldName} = {par.NewValueQuery}";
		}

		/// <summary>
		/// Builds the column definition: quoted name, provider SQL type and NULL or NOT NULL. On MS
		/// SQL it also adds a named default constraint DF_&lt;table&gt;_&lt;field&gt;, so existing
		/// rows get a value when a NOT NULL column is added. A DateTime column uses the provider's
		/// not-null default date; other types use their default value.
		/// </summary>
		private static string CreateField(string tableName, string fieldName, Type fieldType, bool notNull) {
			var sb = new System.Text.StringBuilder();

			var provider = Factory.Provider;
			
			sb.AppendFormat("{0} {1}", provider.ObjectName(fieldName), provider.GetDbType(fieldType).SqlType);
			sb.Append(notNull ? " NOT NULL" : " NULL");

			if (IsMsSqlProvider) {
				var constraintName = tableName.RemoveUnsafeChars();
				var dflt = provider.FormatValue(fieldType == typeof(DateTime) ? DbProvider.DefaultNotNullDbDateTime : fieldType.DefaultValue());
				sb.Append(" CONSTRAINT DF_" + constraintName + "_" + fieldName + " DEFAULT " + dflt);
			}
			return sb.ToString();
		}
        #region CreateAppLogIndexes_6040
        /// <summary>
        /// Utworzenie indeksów w tabeli [Manufacture].[ApplicationLog]
        /// </summary>
        public void CreateAppLogIndexes_6040(Result result) {
            // Only MS SQL gets the indexes; other providers only see the two progress messages.
            Factory.SetProgress(p => p.Info = $"Tworzenie indeksów w tabeli {nameof(ApplicationLog)}. Czynność może potrwać nawet kilka minut w zależności od wielkości tabeli");

            if (IsMsSqlProvider) {
                // Index creation on a large log table can take long, so the command timeout is
                // raised before running it.
                Factory.Provider.CommandTimeout = 1200;
                try {
                    string tableName = $"[{nameof(Manufacture)}].[{nameof(ApplicationLog)}]";
                    // The IF NOT EXISTS guard on sys.indexes lets each index be created once and
                    // skipped on later runs.
                    Factory.Provider.ExecuteNonQuery(
                        $"IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_{nameof(ApplicationLog.CreatedDate)}' AND object_id = OBJECT_ID('{tableName}')) " +
                        $"CREATE NONCLUSTERED INDEX [IX_{nameof(ApplicationLog.CreatedDate)}] ON {tableName}([{nameof(ApplicationLog.CreatedDate)}] ASC) " +
                        $"WITH(PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON[PRIMARY]");
                    Factory.Provider.ExecuteNonQuery(
                        $"IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_{nameof(ApplicationLog.Type)}' AND object_id = OBJECT_ID('{tableName}')) " +
                        $"CREATE NONCLUSTERED INDEX [IX_{nameof(ApplicationLog.Type)}] ON {tableName}([{nameof(ApplicationLog.Type)}] ASC) " +
                        $"WITH(PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON[PRIMARY]");
                } catch (Exception ex) {
                    result.AddError(ex);
                }
                result.AddInfo($"Utworzono indeksy w tabeli {nameof(ApplicationLog)}.");
            }
            
            Factory.SetProgress(p => p.Info = "Instalacja modułów");
        }
        #endregion

        /// <summary>
        /// Matches the provider's class name exactly, so any other provider type counts as not MS
        /// SQL.
        /// </summary>
        private static bool IsMsSqlProvider => Factory.Provider.GetType().Name == "MsSqlProvider";
        #region ConvertManufactureState_6206
        /// <summary>
		/// Konwersja statusów pozycji planu produkcji
		/// </summary>
		public void ConvertManufactureState_6206(Result result) {
            // Runs only while the old IsCanceled column still exists; LineState is added and
            // filled with its value.
            if (!DbObject<Manufacture>.Adapter.FieldExists("IsCanceled"))
                return;
			var param = new UpdateParams("LineState", typeof(int), "(IsCanceled)", true);
            var queries = new List<string>(CreateUpdateQueries(DbObject<Manufacture>.Adapter, param));
			ExecuteInTransaction(result, queries);
            if (result.Succeed)
                result.AddInfo("Konwersja statusów pozycji planu produkcji wykonana pomyślnie.");
		}
        #endregion

        /// <summary>
        /// Opens a new independent transaction with the largest allowed timeout. It is completed
        /// only when the batch left `result` without errors; disposing it without completing rolls
        /// every statement back.
        /// </summary>
        private static void ExecuteInTransaction(Result result, List<string> queries) {
			var ts = new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions {
				Timeout = TransactionManager.MaximumTimeout
			});
			try {
				Factory.Provider.ExecuteBatch(queries, result, true);
				if (result.Succeed)
					ts.Complete();
			} finally {
                ((IDisposable)ts)?.Dispose();
			}
		}
        #region FixScheduleSchema_7053
        // Przerzucanie Schedules.Schedule z assembly w którym była zdefiniowana klasa (Business.dll)
        // do assembly w którym jest zdefiniowana w KIM, w którym została przeniesiona (BusinessSchedules.dll)
        public void FixScheduleSchema_7053(Result result) {
            // Only failed saves are merged into `result`, so successful saves add no messages.
            Result res; // wynik DbObject<>().Save()
            
            // 1. Zmiana definicji cech dodatkowych
            foreach (var featureDef in DbObject<FeatureDef>.Where(fd => fd.ObjectTypeName == "Lorvirix.Manufacture.Business.Schedule").Load()) {
                featureDef.ObjectTypeName = "Lorvirix.Manufacture.Business.Schedules.Schedule";
                res = featureDef.Save();
                if (res.Fail)
                    result += res;
            }
            
            // 2. Zmiana definicji zdarzeń
            var objEvents = DbObject<ObjectEvents>
                .Where(oe => oe.Type == "Lorvirix.Manufacture.Business.Schedule").Get();
            // Only the first matching event definition is changed, and it is saved without
            // validation.
            if (objEvents != null) {
                objEvents.Type = "Lorvirix.Manufacture.Business.Schedules.Schedule";
                res = objEvents.SaveWithoutValidate();
                if (res.Fail)
                    result += res;
            }
            
            // 3. Zmiana definicji widoków (UiContainer)
            foreach (var userView in DbObject<UserView>.Where(uv => uv.Name == "Schedule").Load()) {
                UiContainer container = userView.Container;

                if (container != null) {
                    // wymagana aktualizacja assembly, w którym istnieje klasa użytkownika
                    container.Assembly = "Lorvirix.Manufacture.Business.Schedules";

                    // The changed container is serialized back into the view's stored content
                    // before saving.
                    userView.Content = TemplateProvider.SerializeContainer(container);
                    userView.Save();
                }
            }
        }
        #endregion

        #region ProcessManyWorkCenters84330_7068
        /// <summary>
        /// Copies each process's single work center into the new link table first, then switches
        /// the process form from one work center field to a multi-value field.
        /// </summary>
        public void ProcessManyWorkCenters84330_7068(Result result) {
            AddDefaultWorkcenter(result);
            ChangeWorkCenterControl(result);
        }

        private void ChangeWorkCenterControl(Result result) {
            // Changes each panel at most once: the single WorkCenter control is replaced by a
            // multi-object control at the same row and column. The Norms grid's add expression and
            // machine filter are set only when they are empty, so existing values are kept.
            // Returns whether anything changed.
            bool ChangeToMultiObject(UiContainer container) {
                bool changed = false;
                foreach (var panel in container.Items.OfType<UiPanel>()) {
                    var workCenterControl = panel.Items.OfType<UiObject>()
                        .FirstOrDefault(uoc => uoc.Context == "WorkCenter" && uoc.Binding == "Shortcut");
                    if (workCenterControl != null) {
                        panel.Items.Remove(workCenterControl);
                        var multiObject = new UiMultiObject {
                            Row = workCenterControl.Row,
                            Column = workCenterControl.Column,
                            Context = "WorkCenters",
                            Binding = "Shortcut",
                            Name = StringExtension.GetUniqueName("NAME"),
                            Text = "Stanowiska robocze"
                        };
                        panel.Items.Add(multiObject);
                        changed = true;
                    }

                    var normsGrid = panel.Items.OfType<UiDataGrid>().FirstOrDefault(g => g.Binding == "Norms");
                    if (normsGrid != null) {
                        if (string.IsNullOrEmpty(normsGrid.OnAdd)) {
                            normsGrid.OnAdd = "(@DST.Process = @SRC)";
                            changed = true;
                        }
                        var machineColumn = normsGrid.Columns.FirstOrDefault(c => c.Binding.StartsWith("Machine"));
                        if (machineColumn != null && string.IsNullOrEmpty(machineColumn.Filter)) {
                            machineColumn.Filter = "WorkCenterId IN (@SRC.Process.WorkCentersIds)";
                            changed = true;
                        }
                    }
                }
                return changed;
            }

            FixerHelper.ChangeView(nameof(Process), TemplateViewType.DataForm, UiContainerType.Panel, ChangeToMultiObject);
        }

        private void AddDefaultWorkcenter(Result result) {
            // The link table is created before any rows are written to it.
            if (!DbObject<ProcessWorkCenter>.Adapter.TableExists())
                result += DbObject<ProcessWorkCenter>.Adapter.CreateTable();
			// Without the old WorkCenterId column on Process there is nothing to copy, and the
			// step ends.
			if (!DbObject<Process>.Adapter.FieldExists("WorkCenterId"))
				return;
			if (!Session.IsUserLogged) {
				result.AddError("Brak zalogowanego użytkownika");
				return;
			}
			foreach (var process in DbObject<Process>.All().Load()) {
				// The old WorkCenterId column is read by name through a scalar query for each
				// process. A value of 0 means no work center, and no link row is created for it.
				var wcId = DbObject<Process>.Where(p => p.Id == process.Id).GetScalar<int>(nameof(ProcessWorkCenter.WorkCenterId));
				if (wcId != 0) {
					ProcessWorkCenter processWorkCenter = new ProcessWorkCenter {ProcessId = process.Id, WorkCenterId = wcId};
					result += processWorkCenter.Save();
				}
			}
        }
        #endregion

        #region ChangeLaborTables88331_7213
        public void ChangeLaborTables88331_7213(Result result) {
            const string WoLaborDateField = "WorkDate";
            const string StartDateField = nameof(WorkOrderLabor.StartDate);
            const string FinishDateField = nameof(WorkOrderLabor.FinishDate);

            // Returns a one-row subquery template, using TOP 1 on MS SQL and LIMIT 1 elsewhere.
            // The not-null form wraps it in the null function with the provider's default date, so
            // rows with no matching labor still get a value. The doubled braces leave a {0}
            // placeholder for `string.Format`.
            string SelectFormat(bool notNull) {
                if (IsMsSqlProvider)
                    return notNull
                        ? $"ISNUll((SELECT TOP 1 {{0}} ), {Factory.Provider.FormatValue(DbProvider.DefaultNotNullDbDateTime)}) "
                        : "(SELECT TOP 1 {0} ) ";
                return notNull
                    ? $"IFNULL((SELECT {{0}} LIMIT 1), {Factory.Provider.FormatValue(DbProvider.DefaultNotNullDbDateTime)}) "
                    : "(SELECT {0} LIMIT 1 )";
            }

            var employeeLaborAdapter = DbObject<EmployeeLabor>.Adapter;
            var woLaborAdapter = DbObject<WorkOrderLabor>.Adapter;
            
            // Renames the shift columns first, separately from the transaction below; each failure
            // is appended to `result`.
            ChangeShiftFieldName(result, employeeLaborAdapter);
            ChangeShiftFieldName(result, DbObject<ScrapLine>.Adapter);
            ChangeShiftFieldName(result, DbObject<LaborEvent>.Adapter);
            ChangeShiftFieldName(result, DbObject<TimeSheet>.Adapter);
            ChangeShiftFieldName(result, DbObject<WorkOrderIssue>.Adapter);

            var queries = new List<string>();

            string woLaborTableName = Factory.Provider.ObjectName(woLaborAdapter.TableName);
            string employeeLaborTableName = Factory.Provider.ObjectName(employeeLaborAdapter.TableName);
            
            // ShiftDate on employee labor is copied from its work order labor's WorkDate. The
            // subquery refers to the outer table by name to match each row.
            queries.AddRange(
                CreateUpdateQueries(employeeLaborAdapter, new UpdateParams(nameof(EmployeeLabor.ShiftDate), typeof(DateTime),
                    string.Format(SelectFormat(false), $"{WoLaborDateField} FROM {woLaborTableName} L WHERE L.Id = {employeeLaborTableName}.WorkOrderLaborId"), false))
            );
            
            // StartDate on work order labor is NOT NULL, so it takes a start date from its
            // employee labors, or the default date when there are none.
            queries.AddRange(
                CreateUpdateQueries(woLaborAdapter, new UpdateParams(StartDateField, typeof(DateTime),
                    string.Format(SelectFormat(true), $"{StartDateField} FROM {employeeLaborTableName} EL WHERE EL.WorkOrderLaborId = {woLaborTableName}.Id "), true))
            );
            
            // FinishDate on work order labor is nullable and may stay NULL when no employee labor
            // matches.
            queries.AddRange(
                CreateUpdateQueries(woLaborAdapter, new UpdateParams(FinishDateField, typeof(DateTime),
                    string.Format(SelectFormat(false), $"{FinishDateField} FROM {employeeLaborTableName} EL WHERE EL.WorkOrderLaborId = {woLaborTableName}.Id"), false))
            );

            ExecuteInTransaction(result, queries);
            if (result.Succeed)
                result.AddInfo("Konwersja tabel robocizny wykonana pomyślnie");
        }

        /// <summary>
        /// Renames only when the model has a field stored as Shift that the table does not have
        /// yet; the existing TimeCrew column is renamed to it.
        /// </summary>
        private static void ChangeShiftFieldName(Result result, TableAdapter tableAdapter) {
            var fieldDef = tableAdapter.GetFieldDefByDbName("Shift");
            if (fieldDef != null && !fieldDef.Exists())
                result.Append(fieldDef.RenameFieldFrom("TimeCrew"));
        }
        #endregion

        #region DropObsoleteTables90766_7287
        /// <summary>
        /// Table names are qualified with the default schema, and only tables that exist are
        /// dropped; each drop result is merged into `result`.
        /// </summary>
        public void DropObsoleteTables90766_7287(Result result) {
            var schemaName = Factory.DefaultSchema;
            foreach (var tableName in obsoleteTables) {
                var fullTableName = schemaName + "." + tableName;
                if (Factory.Provider.TableExists(fullTableName)) {
                    result += Factory.Provider.DropTable(fullTableName);
                }
            }
        }

        private static readonly string[] obsoleteTables = {
            "RoutingProcess",
            "ParentRoutingLine",
            "Routing",
            "CustomField",
            "AssemblyCache",
            "User",
            "UserRole",
            "RolePermission"
        };
        #endregion

        #region ChangeAlternateTableToSubstitute95614_7443
        /// <summary>
        /// The renames are collected in a separate result. On success only an info message reaches
        /// `result`; otherwise all rename outcomes are merged into it.
        /// </summary>
        public void ChangeAlternateTableToSubstitute95614_7443(Result result) {
            var adapterResult = new Result();
            var substituteItemAdapter = DbObject<SubstituteItem>.Adapter;
            
            adapterResult += substituteItemAdapter.RenameTableFrom("AlternateItem");
            adapterResult += substituteItemAdapter
                .GetFieldDef((SubstituteItem si) => si.SubstituteItemId)
                .RenameFieldFrom("AlternateItemId");
            adapterResult += substituteItemAdapter
                .GetFieldDef((SubstituteItem si) => si.IsReciprocal)
                .RenameFieldFrom("IsDuplex");
            
            if (adapterResult.Succeed)
                result.AddInfo($"Zmieniono nazwę tabeli AlternateItem na {nameof(SubstituteItem)}");
            else
                result += adapterResult;
        }
        #endregion
    }
}

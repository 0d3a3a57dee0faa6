using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Worm.Ui.Core.Templates;
using Setting = Worm.Settings.Setting;

namespace Worm.Ui.Core {
	/// <summary>The module of the model-driven UI: its tables, the template assemblies and the database providers offered.</summary>
	public class WormUiModule : WormModule {
		private static Settings _settings;
		private readonly Type[] _transactionProviders;

		/// <param name="templateAssemblies">Assemblies whose resources hold templates; missing ones are skipped.</param>
		/// <param name="providers">Provider types the connection window offers.</param>
		/// <param name="transactionProviders">Provider types that run saves in transactions.</param>
		public WormUiModule(string[] templateAssemblies, Type[] providers, Type[] transactionProviders) {
			AvaliableProviders = providers;
			_transactionProviders = transactionProviders;
			foreach (var name in templateAssemblies) {
				Assembly assembly;
				try {
					assembly = Assembly.Load(name);
				} catch (FileNotFoundException) {
					continue;
				}
				if (TemplateModule.AssemblyResources.All(r => r.Assembly != assembly))
					TemplateModule.AssemblyResources.Add(new AssemblyResources(assembly));
			}
		}

		public static IEnumerable<Type> AvaliableProviders { get; private set; } = Type.EmptyTypes;

		public static Settings Settings => _settings ?? (_settings = new Settings());

		/// <summary>Drops the settings read so far; the next use reads them again.</summary>
		public static void ReloadSettings() {
			_settings = null;
		}

		public override IEnumerable<TableAdapter> RegisteredAdapters => new TableAdapter[] {
			DbObject<UserView>.Adapter, DbObject<Template>.Adapter, DbObject<NavigationGroup>.Adapter, DbObject<NavigationItem>.Adapter, DbObject<Events.ActionScript>.Adapter,
			DbObject<Reports.DataSet>.Adapter, DbObject<Reports.DataSource>.Adapter, DbObject<ObjectEvents>.Adapter, DbObject<ApplicationEvents>.Adapter,
			DbObject<global::Worm.Settings.Setting>.Adapter, DbObject<Features.FeatureDef>.Adapter, DbObject<Features.Feature>.Adapter, DbObject<Features.Dictionary>.Adapter, DbObject<Features.DictionaryItem>.Adapter, DbObject<Attachments.Attachment>.Adapter
		};

		/// <summary>Creates the module's tables, then (once a database) the system views.</summary>
		public override Result Install() {
			var result = base.Install();
			if (result.Succeed)
				CreateSystemViews(result);
			return result;
		}

		/// <summary>
		/// The resource templates with a menu view in the system group (users, roles, the menu editor) become default views
		/// with their menu entries; a template whose views the database already holds is left alone.
		/// </summary>
		private static void CreateSystemViews(Result result) {
			const string createdKey = "System.SystemTemplateCreated";
			if (Setting.GetValue(createdKey, false))
				return;
			var provider = new ResourceTemplateProvider(TemplateModule.AssemblyResources);
			var stored = UserView.GetNames().ToArray();
			foreach (var name in provider.TemplateNames.Except(stored)) {
				var template = TemplateProvider.GetTemplateFromSource(provider.GetTemplateFromResource(name));
				if (template.IsSystem || !template.Containers.Any(c => c.IsMenuItem && c.Category == NavigationGroup.SystemGroupName))
					continue;
				template.Name = name;
				result.Append(TemplateProvider.CurrentProvider.RestoreToFactory(template));
			}
			if (result.Succeed)
				result.Append(Setting.SetValue(createdKey, true));
		}

		protected override Result Init() {
			if (Factory.Provider != null && _transactionProviders.Contains(Factory.Provider.GetType()))
				Factory.Provider.UseTransactions = true;
			return new Result();
		}
	}
}

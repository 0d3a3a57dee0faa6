using System;
using System.Collections.Generic;
using System.Linq;

namespace Worm {
	/// <summary>A part of the program: the tables it registers, their installation and its start-up work after login.</summary>
	public abstract class WormModule {
		private static readonly List<WormModule> _modules = new List<WormModule>();

		public static IReadOnlyList<WormModule> Modules => _modules;

		public virtual IEnumerable<TableAdapter> RegisteredAdapters => Enumerable.Empty<TableAdapter>();

		/// <summary>The adapters of every registered module, each once.</summary>
		public static IEnumerable<TableAdapter> RegisteredModulesAdapters => _modules.SelectMany(m => m.RegisteredAdapters).Distinct();

		/// <summary>Adds the modules (one of each type) and their adapters to Factory.RegisteredAdapters.</summary>
		public static void RegisterModules(params WormModule[] modules) {
			foreach (WormModule module in modules) {
				if (_modules.Any(m => m.GetType() == module.GetType()))
					continue;
				_modules.Add(module);
				foreach (TableAdapter adapter in module.RegisteredAdapters.Where(a => !Factory.RegisteredAdapters.Contains(a)))
					Factory.RegisteredAdapters.Add(adapter);
			}
		}

		protected virtual Result Init() => new Result();

		protected virtual Result BeforeInstall() => new Result();

		/// <summary>Creates the module's missing tables and brings the others to their mapping.</summary>
		public virtual Result Install() {
			var result = new Result();
			foreach (TableAdapter adapter in RegisteredAdapters.Where(a => !a.IsReadOnly))
				result.Append(adapter.UpdateTable());
			return result;
		}

		/// <summary>Runs every module's BeforeInstall, then every Install; stops at the first failing module unless forced.</summary>
		public static Result InstallModules(bool force = false) {
			var result = new Result();
			foreach (WormModule module in _modules.ToList())
				if (!Run(module.BeforeInstall, result) && !force)
					return result;
			foreach (WormModule module in _modules.ToList())
				if (!Run(module.Install, result) && !force)
					return result;
			return result;
		}

		/// <summary>Initialises every registered module in registration order.</summary>
		public static Result InitModules() {
			var result = new Result();
			foreach (WormModule module in _modules.ToList())
				Run(module.Init, result);
			return result;
		}

		private static bool Run(Func<Result> step, Result result) {
			try {
				Result r = step();
				result.Append(r);
				return r == null || r.Succeed;
			}
			catch (Exception ex) {
				result.AddError(ex);
				return false;
			}
		}

		/// <summary>The SQL that installing the modules would run on the current database; its notes go to the result.</summary>
		public static List<string> ModulesUpdateBatch(Result result) {
			var batch = new List<string>();
			foreach (TableAdapter adapter in RegisteredModulesAdapters.Where(a => !a.IsReadOnly)) {
				try {
					batch.AddRange(adapter.Provider.GetTableUpdateBatch(adapter, result));
				}
				catch (Exception ex) {
					result.AddError(ex);
				}
			}
			return batch;
		}

		public static bool AreModulesTablesUpToDate() {
			var result = new Result();
			return ModulesUpdateBatch(result).Count == 0 && result.Succeed;
		}
	}
}

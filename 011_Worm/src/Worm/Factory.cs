using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Worm.Core;
using Worm.Provider;

namespace Worm {
	/// <summary>The framework's shared state: the current provider, ids of this program, progress, adapters and tracing.</summary>
	public static class Factory {
		public static DbProvider Provider { get; set; }

		/// <summary>The schema of tables whose mapping names none.</summary>
		public static string DefaultSchema { get; set; }

		private static string _appId;

		/// <summary>The program's id; what is appended to it later (ProcessArgs' " CommandLine") leaves AppName as it was.</summary>
		public static string AppId {
			get => _appId;
			set {
				if (value == null || AppName == null || !value.StartsWith(AppName, StringComparison.Ordinal))
					AppName = value;
				_appId = value;
			}
		}

		/// <summary>The program's own name, which names its folders (GlobalSettings).</summary>
		public static string AppName { get; private set; }

		/// <summary>Identifies this running program among those sharing the database.</summary>
		public static string WorkstationId { get; } = Environment.MachineName + ":" + Process.GetCurrentProcess().Id;

		/// <summary>The logged session's id, null before login.</summary>
		public static string SessionId { get; set; }

		/// <summary>The adapters of the registered modules.</summary>
		public static List<TableAdapter> RegisteredAdapters { get; } = new List<TableAdapter>();

		public static IProgress Progress { get; set; }

		public static event EventHandler<TraceEventArgs> Trace;

		/// <summary>Raised by Terminate so that modules stop their work.</summary>
		public static event EventHandler Terminating;

		/// <summary>The database server's current time.</summary>
		public static DateTime DbNow => Provider.DbNow;

		/// <summary>Updates the progress of the running long operation, if one is shown.</summary>
		public static void SetProgress(Action<IProgress> update) {
			IProgress progress = Progress;
			if (progress != null)
				update(progress);
		}

		public static void OnTrace(Result result) {
			Trace?.Invoke(null, new TraceEventArgs(result));
		}

		/// <summary>The adapter of a mapped type (the DbObject&lt;T&gt; it derives from); null for a type that is not mapped.</summary>
		public static TableAdapter GetTableAdapter(Type type) {
			for (Type t = type; t != null; t = t.BaseType)
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(DbObject<>))
					return (TableAdapter)t.GetProperty("Adapter").GetValue(null);
			return null;
		}

		/// <summary>Makes the provider current for the factory and every registered adapter.</summary>
		public static void ChangeProvider(DbProvider provider) {
			Provider = provider;
			RegisteredAdapters.ForEach(adapter => adapter.Provider = provider);
			ClearCaches();
		}

		public static void ClearCaches() {
			foreach (TableAdapter adapter in RegisteredAdapters.ToList())
				adapter.Cache.Clear();
		}

		public static void Terminate() {
			Terminating?.Invoke(null, EventArgs.Empty);
			ClearCaches();
		}
	}
}

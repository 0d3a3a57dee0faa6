using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Worm {
	/// <summary>Finds types by full or short name in the registered assemblies, then in all loaded ones.</summary>
	public static class TypeResolver {
		private static readonly List<Assembly> _assemblies = new List<Assembly>();
		private static readonly ConcurrentDictionary<string, Type> _cache = new ConcurrentDictionary<string, Type>();

		public static void Register(Assembly assembly) {
			lock (_assemblies)
				if (!_assemblies.Contains(assembly))
					_assemblies.Add(assembly);
		}

		private static IEnumerable<Assembly> Assemblies {
			get {
				lock (_assemblies)
					return _assemblies.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)).Distinct().ToList();
			}
		}

		private static Type[] TypesOf(Assembly assembly) {
			try {
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex) {
				return ex.Types.Where(t => t != null).ToArray();
			}
		}

		public static IEnumerable<Type> GetAllTypes() => Assemblies.SelectMany(TypesOf).ToList();

		/// <summary>The type of the full (or assembly-qualified, or short) name, or null.</summary>
		public static Type ResolveType(string name) {
			if (string.IsNullOrWhiteSpace(name))
				return null;
			if (_cache.TryGetValue(name, out Type cached))
				return cached;
			Type type = Type.GetType(name, false) ?? Assemblies.Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null)
						?? Assemblies.SelectMany(TypesOf).FirstOrDefault(t => t.Name == name);
			if (type != null)
				_cache[name] = type;
			return type;
		}

		/// <summary>The name ResolveType finds the type by.</summary>
		public static string ResolveName(Type type) => type?.FullName;
	}
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Worm {
	/// <summary>The extension objects of one object, by their type's name (bound as ExtendedObjectSet[Name]).</summary>
	public class ExtendedObjectSet {
		private static readonly ConcurrentDictionary<Type, Type[]> _types = new ConcurrentDictionary<Type, Type[]>();
		private readonly IPropertyExtendable _owner;
		private Dictionary<string, IExtendedObject> _objects;

		public ExtendedObjectSet(IPropertyExtendable owner) {
			_owner = owner;
		}

		/// <summary>The IExtendedObject types marked [ExtendedObject] for the type or a base of it.</summary>
		public static Type[] GetExtendedTypes(Type type) {
			return _types.GetOrAdd(type, t => TypeResolver.GetAllTypes()
				.Where(x => typeof(IExtendedObject).IsAssignableFrom(x) && !x.IsAbstract && x.GetCustomAttributes<ExtendedObjectAttribute>().Any(a => a.ExtendedType.IsAssignableFrom(t)))
				.ToArray());
		}

		private Dictionary<string, IExtendedObject> Objects => _objects ?? (_objects = GetExtendedTypes(_owner.GetType()).ToDictionary(t => t.Name, t => {
			var obj = (IExtendedObject)Activator.CreateInstance(t);
			obj.Context = _owner;
			return obj;
		}));

		public IExtendedObject this[string typeName] => Objects.TryGetValue(typeName, out IExtendedObject obj) ? obj : null;

		public IEnumerable<IExtendedObject> Values => Objects.Values;

		/// <summary>Makes the object's extensions again, so they read its current state.</summary>
		public static void ReLoad(IPropertyExtendable extendable) {
			extendable.ExtendedObjectSet._objects = null;
		}
	}
}

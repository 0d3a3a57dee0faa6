using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>A mapped type offered to the object-events editor, with its event script.</summary>
	public class BusinessObject : INotifyPropertyChanged {
		private static readonly HashSet<Type> Excluded = new HashSet<Type>();
		private ObjectEvents _events;

		public BusinessObject(Type type) {
			TypeName = type.FullName;
			ShortType = type.Name;
			Name = UiHelper.GetName(type);
		}

		public string TypeName { get; }
		public string ShortType { get; }
		public string Name { get; }

		/// <summary>The script of the type for the program (read on first use; null when there is none).</summary>
		public ObjectEvents Events {
			get {
				if (_events == null) {
					string product = ObjectEvents.CurrentProduct;
					_events = ObjectEvents.Where(e => e.Type == TypeName).Load().FirstOrDefault(e => string.IsNullOrEmpty(e.Product) || e.Product == product);
				}
				return _events;
			}
			set => _events = value;
		}

		/// <summary>The registered mapped types but the excluded ones.</summary>
		public static IEnumerable<BusinessObject> Objects => UiHelper.AllDbObjectsTypes.Where(t => !Excluded.Contains(t)).Select(t => new BusinessObject(t)).ToList();

		public static void ExcludeType(params Type[] types) => Excluded.UnionWith(types);

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Forgets the script read, so it is read again.</summary>
		public void Clear() => _events = null;

		public void OnEventChanged() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Events)));

		public Result Save() => Events?.Save() ?? new Result();

		public override string ToString() => Name;
	}
}

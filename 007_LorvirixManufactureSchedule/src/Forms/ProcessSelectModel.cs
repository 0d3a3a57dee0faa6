/*
 * View model for choosing a resource and one of its machine's process norms. The resource list is
 * fixed at construction. Setting Resource also signals Norms so that a bound norm list refreshes,
 * and setting Norm signals IsNormSelected.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Schedule.Planer;
using Worm.Core;

namespace Lorvirix.Manufacture.Schedule.Forms
{
	public sealed class ProcessSelectModel : INotifyPropertyChanged
	{
		public ProcessSelectModel(IEnumerable<Resource> resources, Resource resource)
		{
			Resources = resources;
			Resource = resource;
		}

		public IEnumerable<Resource> Resources { get; }
		public Resource Resource
		{
			get => _resource;
			set
			{
				_resource = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(Norms));
			}
		}

		/// <summary>
		/// Read from Resource.Machine.ProcessNorms on each access, or empty while no resource is
		/// chosen; a chosen Norm is not reset when Resource changes.
		/// </summary>
		public IEnumerable<Norm> Norms
		{
			get
			{
				if (Resource != null)
				{
					var norms = Resource.Machine.ProcessNorms;
					return norms;
				}

				return Enumerable.Empty<Norm>();
			}
		}

		public Norm Norm
		{
			get => _norm;
			set
			{
				_norm = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(IsNormSelected));
			}
		}

		public bool IsNormSelected => Norm != null;

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private Resource _resource = null;
		private Norm _norm = null;
	}
}

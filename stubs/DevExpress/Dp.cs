// Stand-in for DevExpress dependency property plumbing (commercial, not served): only the members this project uses.
using System;
using System.Windows;

namespace DevExpress
{
	internal static class Dp
	{
		internal static DependencyProperty Reg<TOwner>(string name, Type type, PropertyChangedCallback changed = null) =>
			DependencyProperty.Register(name, type, typeof(TOwner), new PropertyMetadata(type.IsValueType ? Activator.CreateInstance(type) : null, changed));

		internal static DependencyProperty Att<TOwner>(string name, Type type) =>
			DependencyProperty.RegisterAttached(name, type, typeof(TOwner), new PropertyMetadata(type.IsValueType ? Activator.CreateInstance(type) : null));
	}
}

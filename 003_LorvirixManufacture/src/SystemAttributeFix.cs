using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace Lorvirix.Manufacture
{
	/// <summary>
	/// WPF sets every element's xml:lang attribute to en-US, so bound dates and numbers ignore the
	/// thread culture; Fix makes the current culture (pl-PL, set in Main) the default language.
	/// </summary>
	public static class SystemAttributeFix
	{
		public static void Fix()
		{
			var language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
			FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(language));
		}
	}
}

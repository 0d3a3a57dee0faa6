using System.Windows.Markup;

[assembly: XmlnsDefinition("http://hell.com/hell", "Worm.Ui.Wpf")]

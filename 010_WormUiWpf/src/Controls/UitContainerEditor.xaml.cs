/*
 * Edits a UIT container, a named set of templates that each hold XAML and C# code, opened from a
 * .uit file or from the database by name. The loaded container, the selected template, the source
 * name and a file/database flag are shared state. Opening or creating a container sets them, then
 * Refresh refills the template combo box, and the selection handler copies the chosen template
 * into the two editors. Editor text is written straight back into the selected template object.
 * Save, validate and compute each clear that template's cache first, and save goes to the file or
 * the database according to the flag.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using Worm.Core;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Controls;

public partial class UitContainerEditor : UserControl, INotifyPropertyChanged
{
	/// <summary>
	/// Null until a container is opened or created.
	/// </summary>
	private UitContainer? _container;
	/// <summary>
	/// Template shown in the editors; text edits land on this object, and saving pushes it back
	/// into the container with SetTemplate.
	/// </summary>
	private UitTemplate? _currentTemplate;
	/// <summary>
	/// Backing list for the combo box, rebuilt by Refresh from the container's template names.
	/// </summary>
	private readonly List<string> _templateNames;
	/// <summary>
	/// Full path for file containers, or the template name for database containers; used as the
	/// save target and the delete lookup key, and CopyToDatabase strips directory and extension
	/// from it.
	/// </summary>
	private string? _currentContainerName;
	/// <summary>
	/// Chooses the save target in BtnSaveProjItemClick and the source label in ProjInfo.
	/// </summary>
	private bool _isFromDatabase;

	/// <summary>
	/// Starting XAML for a new template: a UserControl whose x:Class matches the partial class
	/// declared in CodeTemplate, with an empty Grid.
	/// </summary>
	private static string XamlTemplate =>
		"<UserControl x:Class=\"UitNamespace.NewUitControl\"" + Environment.NewLine +
		"xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"" + Environment.NewLine +
		"xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"" + Environment.NewLine +
		"xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\"" + Environment.NewLine +
		"xmlns:d=\"http://schemas.microsoft.com/expression/blend/2008\" mc:Ignorable=\"d\">" + Environment.NewLine +
		"\t<Grid>" + Environment.NewLine +
		"\t" + Environment.NewLine +
		"\t</Grid>" + Environment.NewLine +
		"</UserControl>";

	/// <summary>
	/// Matching code-behind for XamlTemplate, declaring the partial class NewUitControl in
	/// UitNamespace.
	/// </summary>
	private static string CodeTemplate =>
		$"{Environment.NewLine}" +
		"using System;" + Environment.NewLine +
		"using System.Windows;" + Environment.NewLine +
		"using System.Windows.Controls;" + Environment.NewLine +
		"using System.Linq;" + Environment.NewLine +
		$"{Environment.NewLine}" +
		"namespace UitNamespace {" + Environment.NewLine +
		"\tpublic partial class NewUitControl : UserControl {}" + Environment.NewLine +
		"};";

	public UitContainerEditor()
	{
		InitializeComponent();
		_templateNames = new List<string>();
		// Handlers are attached after InitializeComponent because the named controls exist only
		// from then on; everything stays disabled until a container is loaded.
		cmbTemplates.SelectedIndexChanged += CmbTemplatesSelectedIndexChanged;
		code.TextChanged += CodeTextChanged;
		xaml.TextChanged += XamlTextChanged;
		DisableContent();
		InitDatabaseTemplates();
	}

	/// <summary>
	/// Builds a new panel on every read: the container file name in bold, preceded by a blue
	/// file/database label, or a single placeholder label when nothing is loaded; EnableContent
	/// raises PropertyChanged so bindings read it again.
	/// </summary>
	public StackPanel ProjInfo
	{
		get
		{
			var stackPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
			var tb = new TextBlock { FontWeight = FontWeights.Bold };
			if (_container is null)
			{
				tb.Text = "Brak";
			}
			else
			{
				tb.Text = _container.FileName;
				var tb2 = new TextBlock
				{
					FontWeight = FontWeights.Bold,
					Foreground = Brushes.Blue,
					Margin = new Thickness(2, 0, 2, 0),
					Text = _isFromDatabase ? "Baza" : "Plik"
				};
				stackPanel.Children.Add(tb2);
			}

			stackPanel.Children.Add(tb);
			return stackPanel;
		}
	}

	private void DisableContent()
	{
		tab.IsEnabled = btnValidate.IsEnabled = btnCompute.IsEnabled =
			cmbTemplates.IsEnabled = btnCopyToDatabase.IsEnabled = btnDeleteFromDatabase.IsEnabled =
			btnSaveProj.IsEnabled = btnExportToFile.IsEnabled = false;
	}
	/// <summary>
	/// The editor tab is enabled only when asked, which callers do only if the container already
	/// has templates; copy, delete and export buttons are left to the callers.
	/// </summary>
	private void EnableContent(bool editor = false)
	{
		btnValidate.IsEnabled = cmbTemplates.IsEnabled =
			btnCompute.IsEnabled = btnSaveProj.IsEnabled = true;
		if (editor) tab.IsEnabled = true;
		OnPropertyChanged(nameof(ProjInfo));
	}

	/// <summary>
	/// Rebuilds the open-from-database menu with one item per Uit template in the database;
	/// clicking an item loads that container by name in database mode.
	/// </summary>
	private void InitDatabaseTemplates()
	{
		btnOpenFromDatabase.ItemLinks.Clear();
		foreach (var template in Worm.Ui.Core.Template.Where(t => t.Type == TemplateType.Uit).Load())
		{
			var item = new BarButtonItem { Name = template.Name, Content = template.Name };
			item.ItemClick += (se, a) =>
			{
				var clicked = (BarButtonItem)se;
				var name = clicked.Name;
				_currentContainerName = name;
				_container = new UitContainer();
				_container.LoadFromDatabase(name);
				btnCopyToDatabase.IsEnabled = false;
				btnDeleteFromDatabase.IsEnabled = _isFromDatabase = true;
				btnExportToFile.IsEnabled = true;
				// The editor tab opens only if the loaded container has templates, and the first
				// one is selected.
				EnableContent(_container.TemplateNames.Any());
				Refresh(_container.TemplateNames.FirstOrDefault());
			};
			// An item with the same name from an earlier rebuild is removed before adding, so the
			// manager keeps one item per name; the link below finds its item through BarItemName.
			var button = (BarButtonItem)barManager.Items.FirstOrDefault(bi => bi.Name == item.Name);
			if (button is not null)
				barManager.Items.Remove(button);
			barManager.Items.Add(item);
			var link = new BarButtonItemLink { BarItemName = item.Name };
			btnOpenFromDatabase.ItemLinks.Add(link);
		}
	}

	/// <summary>
	/// Ignored while no template is selected, for example when Refresh or UnloadProject clear the
	/// editors.
	/// </summary>
	private void XamlTextChanged(object? sender, EventArgs e)
	{
		if (_currentTemplate is null) return;
		_currentTemplate.Xaml = xaml.Text;
	}
	private void CodeTextChanged(object? sender, EventArgs e)
	{
		if (_currentTemplate is null) return;
		_currentTemplate.Code = code.Text;
	}

	/// <summary>
	/// Clears the editor state but keeps _container and _isFromDatabase.
	/// </summary>
	private void UnloadProject()
	{
		tab.IsEnabled = cmbTemplates.IsEnabled = false;
		_currentTemplate = null;
		_currentContainerName = null;
		xaml.Text = code.Text = "";
	}

	private void CmbTemplatesSelectedIndexChanged(object? sender, RoutedEventArgs e)
	{
		// Only string selections are handled, so the null selection seen while Refresh resets
		// ItemsSource returns early.
		if (sender is not ComboBoxEdit { SelectedItem: string name }) return;
		// _currentTemplate is set before the editors are filled, so the TextChanged handlers write
		// the new text into the new template rather than the previous one.
		_currentTemplate = _container!.GetTemplate(name);
		code.Text = _currentTemplate.Code;
		xaml.Text = _currentTemplate.Xaml;
	}

	private void BtnOpenProjItemClick(object _, ItemClickEventArgs e)
	{
		var fd = Forms.FileDialog.Open("Pliki kontenerów Uit|*.uit");
		if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
		LoadTemplateFromFile(fd.FileName);
		btnCopyToDatabase.IsEnabled = true;
		btnDeleteFromDatabase.IsEnabled = _isFromDatabase = false;
		EnableContent(_container!.TemplateNames.Any());
	}

	private void LoadTemplateFromFile(string fileName)
	{
		_currentContainerName = fileName;
		_container = new UitContainer(fileName);
		Refresh(_container.TemplateNames.FirstOrDefault());
	}

	/// <summary>
	/// Reloads the template list and selects the given name, or shows an empty editor when the name
	/// is null or not in the list, for example with an empty container.
	/// </summary>
	private void Refresh(string? name)
	{
		_templateNames.Clear();
		_templateNames.AddRange(_container!.TemplateNames);
		// Setting the source to null first forces the combo box to rebuild its items; assigning
		// the same list instance again would not count as a change.
		cmbTemplates.ItemsSource = null;
		cmbTemplates.ItemsSource = _templateNames;
		// Setting the selection raises SelectedIndexChanged, which loads the template into the
		// editors.
		cmbTemplates.SelectedItem = name;
		if (cmbTemplates.SelectedItem is null)
		{
			tab.IsEnabled = false;
			_currentTemplate = null;
			code.Text = xaml.Text = cmbTemplates.Text = "";
		}
		else tab.IsEnabled = true;
	}

	private void BtnSaveProjItemClick(object _, ItemClickEventArgs e)
	{
		if (_container is null) return;
		if (_currentTemplate is null)
		{
			ShowEmptyTemplateError();
			return;
		}

		_currentTemplate.ClearCache();
		_container.SetTemplate(_currentTemplate);
		if (_isFromDatabase)
		{
			var result = _container.SaveToDatabase(_currentContainerName!);
			if (result.Fail)
			{
				Log.Add(result);
				return;
			}

			// The menu is rebuilt so a newly saved name appears in it.
			InitDatabaseTemplates();
		}
		else
		{
			var result = _container.SaveToFile(_currentContainerName!);
			if (result.Fail) Log.Add(result, true);
		}
	}

	private static void ShowEmptyTemplateError()
	{
		UiMessageBox.Show("Nie wybrano szablonu. Dodaj nowy szablon lub wybierz istniejący z listy.",
			"Brak szablonu", MessageBoxButton.OK, MessageBoxImage.Hand);
	}

	private void BtnAddTemplateClick(object sender, RoutedEventArgs e)
	{
		var cet = CreateMessageInputBox("Podaj nazwę dla szablonu (nie może zawierać spacji)", out var msg);
		if (msg != MessageBoxResult.OK || cet.ValidationError != null) return;
		// An existing name is only selected, never overwritten.
		if (_container!.TemplateNames.Contains(cet.Text))
		{
			Refresh(cet.Text);
			return;
		}
		var t = new UitTemplate(cet.Text, XamlTemplate, CodeTemplate);
		_container!.SetTemplate(t);
		Refresh(t.Name);
	}

	/// <summary>
	/// Returns the TextEdit so the caller can read Text and ValidationError after the dialog
	/// closes.
	/// </summary>
	private TextEdit CreateMessageInputBox(string message, out MessageBoxResult msg)
	{
		var cet = new TextEdit();
		cet.Validate += OnTextEditValidate;
		cet.Width = 150;
		msg = UiMessageBox.Show(message, "Wprowadź dane",
			MessageBoxButton.OKCancel, MessageBoxImage.Question, new[] { cet }, true);
		return cet;
	}

	private void BtnDelTemplateClick(object sender, RoutedEventArgs e)
	{
		// Acts on the name selected in the combo box, then selects the container's first remaining
		// template.
		if (cmbTemplates.SelectedItem is not string name) return;
		if (UiMessageBox.Show("Czy na pewno chcesz usunąć szablon " + name + "?", "Ostrzeżenie",
			    MessageBoxButton.OKCancel, MessageBoxImage.Warning, null, true) != MessageBoxResult.OK) return;
		_container!.RemoveTemplate(name);
		Refresh(_container.TemplateNames.FirstOrDefault());
	}

	private void BtnCloseClick(object sender, RoutedEventArgs e)
	{
		if (Parent is Window win) win.Close();
	}

	private void BtnValidateItemClick(object _, ItemClickEventArgs e)
	{
		if (_currentTemplate is null)
		{
			ShowEmptyTemplateError();
			return;
		}

		_currentTemplate.ClearCache();
		Log.Add(_currentTemplate.Validate(), true);
	}

	private void BtnComputeItemClick(object _, ItemClickEventArgs e)
	{
		if (_currentTemplate is null)
		{
			ShowEmptyTemplateError();
			return;
		}

		_currentTemplate.ClearCache();
		var result = new Result();
		// A Window result is shown as it is; any other element is hosted in a UiBaseWindow. On
		// failure nothing is shown.
		var fe = _currentTemplate.Create<FrameworkElement>(null, result);
		if (result.Fail) return;
		if (fe is Window window)
			window.ShowDialog();
		else
		{
			var w = new UiBaseWindow();
			w.Content = fe;
			w.ShowDialog();
		}
	}

	/// <summary>
	/// Writes an empty container to the chosen path, then loads it back from that path, so the
	/// state matches the open-from-file flow; the tab stays off until a template is added.
	/// </summary>
	private void BtnNewFromFileItemClick(object _, ItemClickEventArgs e)
	{
		var fd = Forms.FileDialog.Save("Pliki kontenerów Uit|*.uit");
		if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
		_container = new UitContainer();
		_container.SaveToFile(fd.FileName);
		_currentContainerName = fd.FileName;
		LoadTemplateFromFile(fd.FileName);
		btnCopyToDatabase.IsEnabled = true;
		btnDeleteFromDatabase.IsEnabled = _isFromDatabase = false;
		EnableContent();
	}

	private void BtnNewFromDatabaseItemClick(object _, ItemClickEventArgs e)
	{
		var cet = CreateMessageInputBox("Podaj nazwę dla nowego szablonu (nie może zawierać spacji)", out var msg);
		if (msg != MessageBoxResult.OK || cet.ValidationError != null) return;
		_container = new UitContainer();
		_container.LoadFromDatabase(cet.Text);
		_currentTemplate = null;
		btnCopyToDatabase.IsEnabled = false;
		_currentContainerName = cet.Text;
		btnDeleteFromDatabase.IsEnabled = btnExportToFile.IsEnabled = _isFromDatabase = true;
		EnableContent();
		Refresh(_container.TemplateNames.FirstOrDefault());
	}

	/// <summary>
	/// Rejects null, blank, any space, and a leading digit: "my name" and "2abc" fail, while "abc2"
	/// passes.
	/// </summary>
	private void OnTextEditValidate(object? sender, ValidationEventArgs e)
	{
		e.IsValid = true;
		if (e.Value is null)
		{
			e.IsValid = false;
			e.ErrorContent = "Wpisana nazwa jest nieprawidłowa";
		}
		else
		{
			var v = (string)e.Value;
			if (string.IsNullOrWhiteSpace(v) || v.Contains(" "))
			{
				e.IsValid = false;
				e.ErrorContent = "Wpisana nazwa jest nieprawidłowa";
			}
			else if (char.IsDigit(v.FirstOrDefault()))
			{
				e.IsValid = false;
				e.ErrorContent = "Nazwa nie może się zaczynać od liczby";
			}
		}
	}

	private void CopyToDatabase()
	{
		// Database name comes from the file name, e.g. C:\x\Panel.uit gives Panel. The user
		// confirms before an existing entry is replaced, a leading digit is rejected, and the menu
		// is rebuilt only if the save succeeds.
		var name = Path.GetFileNameWithoutExtension(_currentContainerName)!;
		if (Worm.Ui.Core.Template.GetUit(name) is not null)
		{
			var result = UiMessageBox.Show($"Kontrolka '{name}' istnieje już w bazie danych." +
			                               $"{Environment.NewLine}Czy zastąpić?", "Ostrzeżenie",
				MessageBoxButton.OKCancel, MessageBoxImage.Warning);
			if (result != MessageBoxResult.OK) return;
		}

		if (ReferenceEquals(null, name)) return;
		if (char.IsDigit(name.FirstOrDefault()))
		{
			UiMessageBox.Show("Nazwa szablonu w bazie danch nie może się zaczynać od cyfry, zmień nazwę pliku",
				"Błędna nazwa", MessageBoxButton.OK, MessageBoxImage.Hand, null, true);
			return;
		}

		if (_container!.SaveToDatabase(name).Succeed)
			InitDatabaseTemplates();
	}

	private void BtnCopyToDatabaseItemClick(object _, ItemClickEventArgs e)
	{
		CopyToDatabase();
	}

	/// <summary>
	/// Deletes the database entry found by the current container name; on success rebuilds the menu
	/// and clears the editors.
	/// </summary>
	private void BtnDeleteFromDatabaseItemClick(object _, ItemClickEventArgs e)
	{
		var res = UiMessageBox.Show("Czy na pewno chcesz usunąć kontrolkę Uit z bazy danych?",
			"Ostrzeżenie",
			MessageBoxButton.OKCancel, MessageBoxImage.Warning, null, true);
		if (res != MessageBoxResult.OK) return;
		var dbt = Worm.Ui.Core.Template.GetUit(_currentContainerName!);
		if (dbt is null) return;
		if (!dbt.Delete().Succeed) return;
		InitDatabaseTemplates();
		UnloadProject();
	}

	private void BtnExportToFileItemClick(object _, ItemClickEventArgs e)
	{
		if (_container is null) return;
		// Offers the container's FileName as the default; the container stays tied to its previous
		// source afterwards.
		var fd = Forms.FileDialog.Save("Pliki kontenerów Uit|*.uit", _container.FileName);
		if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
		_container.SaveToFile(fd.FileName);
	}

	private void BtnChangeNameClick(object sender, RoutedEventArgs e)
	{
		var selectedTemplate = _currentTemplate;
		if (selectedTemplate is null) return;
		var cet = CreateMessageInputBox("Podaj nową nazwę dla szablonu " + selectedTemplate.Name, out var msg);
		if (msg != MessageBoxResult.OK || cet.ValidationError != null) return;
		// Keeping the same name is allowed, but a name already used by another template cancels
		// the rename.
		if (cet.Text != selectedTemplate.Name && _container!.TemplateNames.Contains(cet.Text)) return;
		// The template is removed under its old name and stored again under the new one.
		_container!.RemoveTemplate(selectedTemplate.Name);
		selectedTemplate.Name = cet.Text;
		_container!.SetTemplate(selectedTemplate);
		Refresh(selectedTemplate.Name);
	}

	public event PropertyChangedEventHandler? PropertyChanged;

	[NotifyPropertyChangedInvocator]
	protected virtual void OnPropertyChanged(string propertyName)
	{
		// The handler is copied to a local first, so it cannot change between the null check and
		// the call.
		var handler = PropertyChanged;
		handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}

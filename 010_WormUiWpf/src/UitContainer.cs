using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf
{
    /// <summary>
    /// A set of Uit templates (XAML with C# code) kept together as one XML document: in a .uit
    /// file, in an assembly resource ("Uit/&lt;name&gt;.uit") or in the database (Template rows of
    /// type Uit).
    /// </summary>
    public class UitContainer
    {
        private const string ResourceFolder = "Uit";
        private const string Extension = ".uit";
        private readonly List<UitTemplate> _templates = new List<UitTemplate>();

        public UitContainer()
        {
        }

        /// <summary>Reads the container file.</summary>
        public UitContainer(string fileName)
        {
            FileName = fileName;
            Parse(File.ReadAllText(fileName, Encoding.UTF8));
        }

        /// <summary>Reads the container of that name from the first assembly resources that hold it.</summary>
        public UitContainer(string name, IEnumerable<AssemblyResources> resources)
        {
            FileName = name;
            var text = resources.Select(r => r.GetText(ResourceFolder + "/" + name + Extension)).FirstOrDefault(t => t != null);
            if (text == null)
                throw new FileNotFoundException($"Nie znaleziono kontenera Uit '{name}' w zasobach.");
            Parse(text);
        }

        public string FileName { get; set; }

        public IEnumerable<string> TemplateNames => _templates.Select(t => t.Name);

        /// <summary>True when something readable was loaded: at least one template.</summary>
        public bool IsValid => _templates.Count > 0;

        /// <summary>The container read as its type says (database, resources or file).</summary>
        public static UitContainer Create(UitType type, string fileName)
        {
            switch (type)
            {
                case UitType.Database:
                    var container = new UitContainer();
                    container.LoadFromDatabase(fileName);
                    return container;
                case UitType.Resources:
                    return new UitContainer(fileName, TemplateModule.AssemblyResources);
                default:
                    return new UitContainer(fileName);
            }
        }

        /// <summary>The names of the containers the registered assemblies carry.</summary>
        public static IEnumerable<string> GetReourceContainersNames() =>
            TemplateModule.AssemblyResources.SelectMany(r => r.GetFileNames(ResourceFolder, Extension)).Distinct();

        public UitTemplate GetTemplate(string name) => _templates.FirstOrDefault(t => t.Name == name);

        /// <summary>Adds the template, replacing the one of the same name.</summary>
        public void SetTemplate(UitTemplate template)
        {
            RemoveTemplate(template.Name);
            template.Container = this;
            _templates.Add(template);
        }

        public void RemoveTemplate(string name) => _templates.RemoveAll(t => t.Name == name);

        public void LoadFromDatabase(string name)
        {
            FileName = name;
            _templates.Clear();
            var template = Template.GetUit(name);
            if (template?.Content != null)
                Parse(Encoding.UTF8.GetString(template.Content));
        }

        public Result SaveToDatabase(string name)
        {
            var result = new Result();
            try
            {
                var template = Template.GetUit(name) ?? new Template { Name = name, Type = TemplateType.Uit };
                template.Content = Encoding.UTF8.GetBytes(Serialize());
                result.Append(template.Save());
                if (result.Succeed)
                    FileName = name;
            }
            catch (Exception ex)
            {
                result.AddError(ex);
            }
            return result;
        }

        public Result SaveToFile(string fileName)
        {
            var result = new Result();
            try
            {
                File.WriteAllText(fileName, Serialize(), Encoding.UTF8);
                FileName = fileName;
            }
            catch (Exception ex)
            {
                result.AddError(ex);
            }
            return result;
        }

        private string Serialize() =>
            new XDocument(new XElement("UitContainer", _templates.Select(t =>
                new XElement("Template", new XAttribute("Name", t.Name ?? ""),
                    new XElement("Xaml", new XCData(t.Xaml ?? "")),
                    new XElement("Code", new XCData(t.Code ?? "")))))).ToString();

        private void Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            foreach (var element in XDocument.Parse(text).Root?.Elements("Template") ?? Enumerable.Empty<XElement>())
                SetTemplate(new UitTemplate((string)element.Attribute("Name"), (string)element.Element("Xaml"), (string)element.Element("Code")));
        }
    }
}

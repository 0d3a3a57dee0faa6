/*
 * Builds a WPF control at run time from a XAML string and a C# code string. The XAML is scanned
 * for x:Class and x:Name, and a partial class with one public field per named element is generated
 * from them. That class is appended to the code and compiled through ScriptExecuter. An instance
 * is created, and the XAML is loaded onto it as the root object. Named elements are then copied
 * into the matching fields. Compiled types sit in a static cache shared by all templates, keyed by
 * container file name and template name. Errors are collected in a Result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Xaml;
using System.Xaml.Schema;
using System.Xml;

namespace Worm.Ui.Wpf
{
    public class UitTemplate
    {
        /// <summary>
        /// Shared by every instance. An entry is only added after a successful compile and is
        /// removed by ClearCache.
        /// </summary>
        private static readonly Dictionary<string, Type> uitTypeCache = new Dictionary<string, Type>();


        public UitTemplate(string name, string xaml, string code)
        {
            Name = name;
            Xaml = xaml;
            Code = code;
        }

        public string Xaml { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public UitContainer Container { get; set; }

        /// <summary>
        /// Container must be set before Create, Validate or ClearCache, since the key reads its
        /// FileName.
        /// </summary>
        private string Key => Container.FileName + "_" + Name;


        /// <summary>
        /// Returns null on any failure. When result is null a private one is used, so the errors do
        /// not reach the caller. DataContext is set only after the control is fully built.
        /// </summary>
        public T Create<T>(object dataContext, Result result, bool useCache = false)
            where T : FrameworkElement
        {
            if (result == null)
                result = new Result();

            var control = CreateControlInternal<T>(useCache, result);
            if (control != null)
                control.DataContext = dataContext;

            return control;
        }

        /// <summary>
        /// Each element with attributes is resolved to a WPF type from its namespace and local
        /// name. Its x:Class value is kept as the class name, and its x:Name maps to that type. A
        /// duplicate x:Name makes Add throw; this is caught, recorded in result, and the method
        /// returns (null, null).
        /// </summary>
        private static (Dictionary<string, Type> members, string className) GetXamlMembers(string xaml, Result result)
        {

            try
            {
                var members = new Dictionary<string, Type>();
                var className = "";
                using (var reader = XmlReader.Create(new StringReader(xaml)))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.HasAttributes)
                            {
                                var xamlType =
                                    System.Windows.Markup.XamlReader.GetWpfSchemaContext()
                                        .GetXamlType(new XamlTypeName(reader.NamespaceURI, reader.LocalName));
                                while (reader.MoveToNextAttribute())
                                {
                                    if (reader.Name == "x:Class" && reader.LocalName == "Class")
                                    {
                                        className = reader.Value;
                                    }
                                    if (reader.Name == "x:Name" && reader.LocalName == "Name")
                                    {
                                        // Names on elements the WPF schema cannot resolve, such as
                                        // custom types, get no field here; SetFieldsValues skips
                                        // them unless the code declares the field itself.
                                        if (xamlType != null)
                                            members.Add(reader.Value, xamlType.UnderlyingType);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    return (members, className);
                }
            }
            catch (Exception e)
            {
                result.AddError(e);
                return (null, null);
            }
        }

        /// <summary>
        /// Splits the full name at its last dot: "My.Ns.View" gives namespace "My.Ns" and class
        /// "View". The text returned leaves both braces open.
        /// </summary>
        private static string GenerateClass(string fullName)
        {
            var className = fullName.Split('.').Last();
            var namespaceName = fullName.Replace("." + className, "");

            return $"{Environment.NewLine}namespace {namespaceName} {{{Environment.NewLine}public partial class {className} {{{Environment.NewLine}";
        }

        /// <summary>
        /// Each entry becomes one field line; Button okButton gives "public
        /// System.Windows.Controls.Button okButton;".
        /// </summary>
        private static string GenerateFields(Dictionary<string, Type> members)
        {
            return members?.Aggregate("", (current, member) =>
                current + "public " + member.Value.FullName + " " + member.Key + ";" + Environment.NewLine);
        }

        /// <summary>
        /// Closes the two braces GenerateClass opened. Because it checks the shared result, an
        /// earlier failure also yields "".
        /// </summary>
        private static string GeneratePartialClass(string xaml, Result result)
        {

            var (members, xamlClass) = GetXamlMembers(xaml, result);
            return result.Fail ?
                "" : ($"{GenerateClass(xamlClass) + GenerateFields(members)}}}{Environment.NewLine}}}");
        }

        /// <summary>
        /// The steps run in this order: generate the field class, take the type from the cache or
        /// compile it, instantiate it, hand it the container, load the XAML onto it, then fill its
        /// fields. The cache is looked up by Key alone, so a changed Xaml or Code is not used until
        /// ClearCache is called.
        /// </summary>
        private T CreateControlInternal<T>(bool useCache, Result result) where T : FrameworkElement
        {
            var xamlClass = GeneratePartialClass(Xaml, result);
            if (result.Fail)
                return default(T);

            var code = Code + xamlClass;
            var xamlReader = new MemoryStream(Encoding.UTF8.GetBytes(Xaml));
            try
            {
                Type controlType;

                if (!uitTypeCache.TryGetValue(Key, out controlType))
                {
                    controlType = GetType(code, useCache, result);
                    if (controlType != null)
                        uitTypeCache.Add(Key, controlType);
                }

                if (result.Fail || controlType == null)
                    return null;

                object outputClass;

                try
                {
                    // The class must have an empty constructor, parameterless constructor
                    outputClass = Activator.CreateInstance(controlType);

                    if (outputClass == null)
                    {
                        result.AddError("Instancja obiektu dla kontrolki Uit nie zostałą utworzona.");
                        return null;
                    }

                    var uitControl = outputClass as IUit;
                    // The container is assigned before the XAML is loaded onto the instance.
                    if (uitControl != null)
                        uitControl.UitContainer = Container;

                    // Make sure the x:Name attributes point to the partial output class
                    var output = RewriteXaml<T>(outputClass, xamlReader, controlType);

                    // A root object that is not a T throws InvalidCastException here, which is
                    // caught and recorded below.
                    var component = (T)output.Result;
                    return SetFieldsValues(component, output, result) ? component : null;
                }
                catch (Exception e)
                {
                    result.AddError(e);
                    return null;
                }
            }
            finally
            {
                xamlReader?.Dispose();
            }
        }

        /// <summary>
        /// RootObjectInstance makes the writer fill the given instance instead of creating a new
        /// root. StartObject nodes whose type the WPF schema cannot resolve are matched by simple
        /// name against the compiled assembly's exported types, taking the first match. Unmatched
        /// nodes are written unchanged.
        /// </summary>
        private static XamlObjectWriter RewriteXaml<T>(object instance, Stream stream, Type type)
            where T : FrameworkElement
        {
            var xamlSettings = new XamlObjectWriterSettings
            {
                RootObjectInstance = instance
            };
            var schemaContext = System.Windows.Markup.XamlReader.GetWpfSchemaContext();
            var reader = new XamlXmlReader(stream, schemaContext);
            var writer = new XamlObjectWriter(reader.SchemaContext, xamlSettings);
            while (reader.Read())
            {
                if (reader.NodeType == XamlNodeType.StartObject && reader.Type.IsUnknown)
                {
                    var xamlTypeName = type.Assembly.GetExportedTypes()
                        .FirstOrDefault(t => t.Name == reader.Type.Name);
                    if (xamlTypeName != null)
                        writer.WriteStartObject(schemaContext.GetXamlType(xamlTypeName));
                    else
                        writer.WriteNode(reader);
                }
                else
                {
                    writer.WriteNode(reader);
                }
            }

            return writer;
        }

        private static bool SetFieldsValues<T>(T control, XamlObjectWriter writer, Result result)
            where T : FrameworkElement
        {
            var type = control.GetType();
            // Each named element is set into the public field of the same name on the compiled
            // type. A name no field declares (a plain Name, or x:Name on a type the schema cannot
            // resolve) is not used by the code, so it is skipped.
            foreach (var item in (INameScopeDictionary)writer.RootNameScope)
            {
                var field = type.GetField(item.Key);
                if (field == null)
                    continue;

                field.SetValue(control, item.Value);
            }

            // Always true; fields that do not exist are skipped rather than reported.
            return true;
        }

        /// <summary>
        /// Runs the whole build with a throwaway FrameworkElement as data context and no compilate
        /// cache. On success the compiled type also enters the static cache.
        /// </summary>
        public Result Validate()
        {
            var result = new Result();
            Create<FrameworkElement>(new FrameworkElement(), result);

            if (result.Succeed)
                result.AddInfo("Kompilacja Uit przebiegła pomyślnie.");

            return result;
        }

        /// <summary>
        /// With useCache the compilate is requested under "UitTemplate_" plus Key; otherwise the
        /// code is compiled fresh. The first exported type of the assembly is taken as the control
        /// type, and an assembly that exports none adds an error.
        /// </summary>
        private Type GetType(string code, bool useCache, Result result)
        {
            var assembly = useCache ? Scripting.ScriptExecuter.GetCompilate("UitTemplate_"+Key, code, result) : Scripting.ScriptExecuter.Compile(code, result, true);
            if (result.Fail)
                return null;

            var type = assembly.GetExportedTypes().FirstOrDefault();
            if (type != null)
                return type;

            result.AddError("Sktypt C# '" + Name + "' nie posiada zdefiniowanych typów.");
            return null;
        }

        /// <summary>
        /// Removes only this template's entry, so the next Create compiles its code again.
        /// </summary>
        public void ClearCache()
        {
            uitTypeCache.Remove(Key);
        }
    }
}

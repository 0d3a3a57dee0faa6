using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace Worm.Ui.Usability
{
    /// <summary>
    /// Writes every row of the chosen tables to an XML file that DbXmlReader reads back:
    /// &lt;DbObjects&gt;&lt;Table Type="..."&gt;&lt;Object&gt;&lt;Field Name="..."&gt;value&lt;/Field&gt;…
    /// </summary>
    public static class DbXmlWriter
    {
        public static Result Save(string path, IEnumerable<TableAdapter> adapters)
        {
            var result = new Result();
            var root = new XElement("DbObjects");
            var count = 0;
            try
            {
                foreach (var adapter in adapters)
                {
                    var table = new XElement("Table", new XAttribute("Type", adapter.ObjectType.AssemblyQualifiedName));
                    var query = adapter.Provider.SelectQuery(adapter, "*", null, null, null);
                    foreach (var dbObject in adapter.Provider.Load<IDbObject>(adapter, query, null))
                    {
                        var element = new XElement("Object");
                        foreach (var field in adapter.Fields)
                        {
                            var value = field.GetValue(dbObject);
                            if (value != null)
                                element.Add(new XElement("Field", new XAttribute("Name", field.Name), ToText(value)));
                        }
                        table.Add(element);
                        count++;
                    }
                    root.Add(table);
                }
                new XDocument(root).Save(path);
                result.AddInfo($"Wyeksportowano {count} obiektów do pliku {path}.");
            }
            catch (Exception e)
            {
                result.AddError(e.Message);
            }
            return result;
        }

        internal static string ToText(object value) =>
            value is byte[] bytes ? Convert.ToBase64String(bytes) : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);

        internal static object FromText(Type type, string text)
        {
            var baseType = Nullable.GetUnderlyingType(type) ?? type;
            return baseType == typeof(byte[]) ? Convert.FromBase64String(text) : TypeDescriptor.GetConverter(baseType).ConvertFromInvariantString(text);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Worm.Ui.Usability
{
    /// <summary>
    /// The objects of an XML file written by DbXmlWriter. Saving updates the row with the same Id
    /// when it exists and inserts a new row otherwise.
    /// </summary>
    public class DbXmlReader
    {
        private readonly List<Tuple<TableAdapter, int, IList<KeyValuePair<FieldDef, object>>>> _objects =
            new List<Tuple<TableAdapter, int, IList<KeyValuePair<FieldDef, object>>>>();

        public int ObjectsCount => _objects.Count;

        /// <summary>Reads the file; a file that cannot be read, or names an unknown type or field, adds errors to the result.</summary>
        public static DbXmlReader Load(string path, Result result)
        {
            var reader = new DbXmlReader();
            try
            {
                foreach (var table in XDocument.Load(path).Root.Elements("Table"))
                {
                    var typeName = (string)table.Attribute("Type");
                    var type = Type.GetType(typeName);
                    if (type == null)
                    {
                        result.AddError($"Nieznany typ obiektów '{typeName}'.");
                        continue;
                    }
                    var adapter = Factory.GetTableAdapter(type);
                    foreach (var element in table.Elements("Object"))
                    {
                        var values = new List<KeyValuePair<FieldDef, object>>();
                        var id = DbObject.ZeroId;
                        foreach (var fieldElement in element.Elements("Field"))
                        {
                            var name = (string)fieldElement.Attribute("Name");
                            var field = adapter.GetFieldDefByClrName(name);
                            if (field == null)
                            {
                                result.AddError($"Typ '{type.Name}' nie ma pola '{name}'.");
                                continue;
                            }
                            var value = DbXmlWriter.FromText(field.Type, fieldElement.Value);
                            if (field == adapter.IdentityField)
                                id = Convert.ToInt32(value);
                            else if (field.CanWrite)
                                values.Add(new KeyValuePair<FieldDef, object>(field, value));
                        }
                        reader._objects.Add(Tuple.Create(adapter, id, (IList<KeyValuePair<FieldDef, object>>)values));
                    }
                }
            }
            catch (Exception e)
            {
                result.AddError(e.Message);
            }
            return reader;
        }

        public Result Save()
        {
            var result = new Result();
            foreach (var (adapter, id, values) in _objects)
            {
                var dbObject = adapter.CreateObject();
                if (id > DbObject.ZeroId && dbObject.Load(id).Fail)
                    dbObject = adapter.CreateObject();
                foreach (var value in values)
                    value.Key.SetValue(dbObject, value.Value);
                result.Append(dbObject.Save());
                if (result.Fail)
                    break;
            }
            return result;
        }
    }
}

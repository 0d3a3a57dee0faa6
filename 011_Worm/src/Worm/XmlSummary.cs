using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Worm
{
    /// <summary>
    /// The XML documentation comments of the program's types and members, read from the
    /// "&lt;assembly&gt;.xml" files beside the assemblies; they describe fields in the choosers.
    /// </summary>
    public class XmlSummary
    {
        private readonly Dictionary<Assembly, XmlDocument> _documents = new Dictionary<Assembly, XmlDocument>();

        public static XmlSummary Instance { get; } = new XmlSummary();

        /// <summary>The trimmed summary of a type or member, or null when it has none.</summary>
        public string Get(MemberInfo member)
        {
            var text = GetFromMember(member)?["summary"]?.InnerText;
            return string.IsNullOrWhiteSpace(text)
                ? null
                : string.Join(Environment.NewLine, text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        /// <summary>The &lt;member&gt; element documenting the type or member, or null.</summary>
        public XmlElement GetFromMember(MemberInfo member)
        {
            var type = member as Type ?? member?.DeclaringType;
            if (type == null)
                return null;
            var document = GetDocument(type.Assembly);
            return document?.SelectSingleNode($"/doc/members/member[@name='{MemberName(member)}']") as XmlElement;
        }

        private static string MemberName(MemberInfo member)
        {
            switch (member)
            {
                case Type type:
                    return "T:" + type.FullName?.Replace('+', '.');
                case PropertyInfo property:
                    return "P:" + TypeName(property.DeclaringType) + "." + property.Name;
                case FieldInfo field:
                    return "F:" + TypeName(field.DeclaringType) + "." + field.Name;
                case MethodInfo method:
                    var parameters = method.GetParameters().Select(p => p.ParameterType.FullName).ToArray();
                    return "M:" + TypeName(method.DeclaringType) + "." + method.Name +
                           (parameters.Length == 0 ? "" : "(" + string.Join(",", parameters) + ")");
                default:
                    return member.Name;
            }
        }

        /// <summary>The documentation's name of a declaring type: a closed generic base (ItemBase`1[[…]]) by its definition (ItemBase`1).</summary>
        private static string TypeName(Type type) => (type != null && type.IsGenericType ? type.GetGenericTypeDefinition() : type)?.FullName?.Replace('+', '.');

        private XmlDocument GetDocument(Assembly assembly)
        {
            lock (_documents)
            {
                if (_documents.TryGetValue(assembly, out var document))
                    return document;
                try
                {
                    var path = Path.ChangeExtension(assembly.Location, ".xml");
                    if (!string.IsNullOrEmpty(assembly.Location) && File.Exists(path))
                    {
                        document = new XmlDocument();
                        document.Load(path);
                    }
                }
                catch (XmlException)
                {
                    document = null;
                }
                return _documents[assembly] = document;
            }
        }
    }
}

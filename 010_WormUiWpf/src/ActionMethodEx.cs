/*
 * Wraps a reflected method to expose its name and its trimmed XML doc summary; Method must be set
 * before either property is read.
 */
namespace Worm.Ui.Wpf
{
    using System.Reflection;
    using Worm.Ui.Core;

    public class ActionMethodEx
    {
        public string Name
        {
            get
            {
                return this.Method.Name;
            }
        }

        public string Summary
        {
            get
            {
                // Returns an empty string when no summary element is found.
                return XmlSummary.Instance.GetFromMember(this.Method)?["summary"]?.InnerText.Trim() ?? "";
            }
        }

        public MethodInfo Method;
    }
}

using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;

namespace Manufacture.Tests.Worm.Framework
{
    public class XmlSummaryTests
    {
        /// <summary>A property inherited from a generic base (Item : ItemBase&lt;Item&gt;) as the field chooser describes it.</summary>
        [Fact]
        public void InheritedPropertyOfAGenericBaseHasItsDescription()
        {
            Assert.Equal("Nazwa w języku obcym", XmlSummary.Instance.Get(typeof(Item).GetProperty(nameof(Item.ForeignName))));
        }
    }
}

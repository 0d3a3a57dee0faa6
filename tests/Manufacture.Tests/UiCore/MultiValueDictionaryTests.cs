/*
 * Saves a feature dictionary whose items hold MultiValueItem values, then reads it through the
 * UI-core Dictionary, edits one slot in place, saves that item and reads the dictionary again.
 */
using System.Linq;
using Manufacture.Tests.Worm;
using Worm;
using Worm.Features;
using Worm.Ui.Core;
using Xunit;
using FeatureDictionary = Worm.Features.Dictionary;

namespace Manufacture.Tests.UiCore
{
    public class MultiValueDictionaryTests
    {
        [Fact]
        public void SlotEditedInPlaceIsSavedAndSlotsComeFromTheItems()
        {
            var provider = TestDatabase.CreateProvider();
            Assert.True(TestDatabase.Fresh<FeatureDictionary>("uicore", provider).CreateTable().Succeed);
            Assert.True(TestDatabase.Fresh<DictionaryItem>("uicore", provider).CreateTable().Succeed);
            var source = new FeatureDictionary { Shortcut = "CENY", Name = "Ceny", ValueType = typeof(MultiValueItem) };
            var value = new MultiValueItem { Key = "A", Names = { "Cena", "Waga" } };
            value[0] = 10.5m;
            value[1] = 2;
            source.Items.Add(new DictionaryItem { Value = value });
            Assert.True(source.Save().Succeed);
            // A second dictionary with no ValueType; the test expects Get to return null for it.
            new FeatureDictionary { Shortcut = "JM", Name = "Jednostki" }.Save();

            var dictionary = global::Worm.Ui.Core.Dictionary.Get("Ceny");
            // The slot names listed in ItemsValues come from the Names of the stored item.
            Assert.Equal(new[] { "Cena", "Waga" }, dictionary.ItemsValues.Select(iv => iv.Item1));
            var item = dictionary.Items.Single(i => i.Value.Key == "A");
            item.Value[1] = 3;
            Assert.True(item.Save().Succeed);

            var read = global::Worm.Ui.Core.Dictionary.Get("CENY").Items.Single().Value;
            // Slots read back as strings: 10.5m becomes "10.5" and the edited slot 1 reads "3".
            // This lookup uses the shortcut, where the first one used the name.
            Assert.Equal(("10.5", "3"), (read[0], read[1]));
            Assert.Null(global::Worm.Ui.Core.Dictionary.Get("Jednostki"));
        }
    }
}

/*
 * Custom filter-expression function UniGlobalFeature with three operands: the row context, a
 * feature name and a key field name. It builds a GlobalFeature from the row and key and returns
 * the named feature's value. It returns null when the context is not a DataRowView or the lookup
 * yields null.
 */
namespace Worm.Ui.Wpf.UiControls
{
    using DevExpress.Data.Filtering;
    using System.Data;
    using Worm.Ui.Core;

    public class UniCustomOperatorGlobalFeature : UniCustomOperatorBase
    {
        public override string Name { get { return "UniGlobalFeature"; } }

        public override int MaxOperandCount { get { return 3; } }

        public override int MinOperandCount { get { return MaxOperandCount; } }

        public override string Description { get { return ("Pobiera wartość cechy tabeli podstawie nazwy cechy i pola klucza\r\n" +
"Pierwszy parametr: [This] - zaznaczony wiersz \r\n" +
"Drugi parametr: 'Długość' - nazwa cechy\r\n" +
"Trzeci parametr: 'Id' - pole klucz\r\n" +
"Przykład:UniGlobalFeature([This], 'Długość', 'Id')"); } }

        public override object Evaluate(params object[] operands)
        {
            var ctx = UniCustomOperatorBase.GetContext(operands);
            string fetureName = operands[1].ToString();
            string keyName = operands[2].ToString();

            var drv = ctx as DataRowView;
            if (drv == null)
                return null;
            // The direct cast means a feature of any type other than TypedValueObject<Feature>
            // throws an InvalidCastException.
            var feature = (TypedValueObject<Worm.Features.Feature>)new GlobalFeature(drv, keyName).Features[fetureName];

            return feature?.Value;
        }
    }
}

/*
 * Custom operator named UniFormat. It formats the context that GetContext takes from the operands,
 * using the template string passed as the second operand.
 */
using System.Windows;
using System.Windows.Markup;

namespace Worm.Ui.Wpf.UiControls
{
    public class UniCustomOperatorFormat : UniCustomOperatorBase
    {
        public override string Name => "UniFormat";

        public override string Description =>
@"Zwraca sformatowany text na podstawie podanego szablonu
Pierwszy parametr: [This] - zaznaczony wiersz lub np. [Item] - właściwość Item zaznaczonego wiersza
Drugi parametr: 'wsad: {BatchSize:n2}'
Przykłady szablonu:
'wsad:{BatchSize:N0} koszt:{ComponentCost:N2}'
'{CreatedDate:yyyy-MM}'
'Cecha bbb: {Features[bbb].Value}'
'";

        public override object Evaluate(params object[] operands)
        {
            // Reads operands[1] directly, so a call needs at least two operands and a non-null
            // template.
            return TypeHelper.Format(GetContext(operands), operands[1].ToString());
        }
    }
}

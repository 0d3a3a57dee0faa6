/*
 * Custom operator named UniGetValue. It returns the member value reached by following the path in
 * the second operand from the context that GetContext takes from the operands.
 */
using System.Windows;
using System.Windows.Markup;

namespace Worm.Ui.Wpf.UiControls
{
    public class UniCustomOperatorGetValue : UniCustomOperatorBase
    {
        public override string Name => "UniGetValue";

        public override string Description =>
@"Pobiera wartość właściwości obiektu na podstawie podanej ścieżki
Pierwszy parametr: [This] - zaznaczony wiersz lub np. [Item] - właściwość Item zaznaczonego wiersza
Drugi parametr: 'Features[Długość].Value' - ścieżka do pobieranej właściwości
Przykład:UniGetValue([This], 'Features[Długość].Value')";

        public override object Evaluate(params object[] operands)
        {
            // Reads operands[1] directly, so a call needs at least two operands and a non-null
            // path.
            return TypeHelper.GetMemberValue(GetContext(operands), operands[1].ToString());
        }

    }
}

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>Expression function that reads a feature value of the object given first.</summary>
    public class UniCustomOperatorScriptFeature : UniCustomOperatorBase
    {
        public override string Name => "UniScriptFeature";

        public override string Description =>
@"Pobiera wartość cechy obiektu
Pierwszy parametr: [This] - zaznaczony wiersz
Drugi parametr: 'Długość' - nazwa cechy
Przykład:UniScriptFeature([This], 'Długość')";

        public override object Evaluate(params object[] operands) =>
            TypeHelper.GetMemberValue(GetContext(operands), "Features[" + operands[1] + "].Value");
    }
}

/*
 * Declares a delegate that takes a factory and returns a Result, and an enum with the values None,
 * Quanity and Lot.
 */
namespace Forte.Api
{
    public delegate Worm.Result ActionDelegate(CFactory xFactory);

    public enum ForteResKind
    {
        None = 0,
        Quanity=1,
        Lot=2

    }
}

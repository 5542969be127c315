/*
 * Vehicle kinds; Undefined comes first, so it is the default zero value.
 */
namespace syroto.Garlador.Common
{
    public enum Fahrzeugtyp
    {
        Undefined,
        Bus,
        Tram,
        SBahn,
        UBahn,
        Zug
    }
}

using syroto.Utils;

namespace syroto.Garlador.JalbeVan.DataServer
{
    /// <summary>
    /// Systemkonstanten des Data-Servers; Registrierung über Initialize() beim Programmstart.
    /// </summary>
    public class SystemConstants : SystemConstantsBase<SystemConstants>
    {
        private SystemConstants()
        {
        }
    }
}

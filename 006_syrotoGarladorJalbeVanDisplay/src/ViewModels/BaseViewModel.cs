/*
 * Empty common base for view models, deriving from NotificationObject.
 */
using syroto.Garlador.JalbeVan.Display.Helpers;

namespace syroto.Garlador.JalbeVan.Display.ViewModels
{
    public class BaseViewModel : NotificationObject
    {
        public BaseViewModel()
        { }
    }
}

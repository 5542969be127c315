using System;

namespace syroto.ControlLayer
{
    /// <summary>
    /// Interface for forms with a designated controler.
    /// </summary>
    public interface IControlledForm
    {
        /// <summary>
        /// The controller type this form is to be paired with.
        /// </summary>
        Type ControllerType { get; }
        IkpFormController GetController();
    }
}

using System.Windows.Forms;

namespace syroto.ControlLayer
{
    /// <summary>
    /// Interface every form controller must implement.
    /// </summary>
    public interface IkpFormController
    {
        /// <summary>
        /// Determines whether the content of 'Initialize' is passing.
        /// </summary>
        bool IsInitializing { get; }

        /// <summary>
        /// Determines whether 'Initialize' has been called.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// The view that this controller is currently bound to.
        /// </summary>
        System.Windows.Forms.ContainerControl GetForm();
        /// <summary>
        /// Binds the view without going through Initialize.
        /// </summary>
        void SetForm( System.Windows.Forms.ContainerControl containerControl );

        /// <summary>
        /// Initialize the form controller and sets the view for it.
        /// </summary>
        /// <param name="form">Referenced view to be controlled by the controller.</param>
        void Initialize( System.Windows.Forms.ContainerControl form );
        /// <summary>
        /// Called when the controller is started, i.e. to be connected from a view.
        /// </summary>
        void OnFormStart();
        /// <summary>
        /// Called when the controlled view is about to be closed.
        /// </summary>
        /// <param name="ok">Determines whether the form inputs should be processed.</param>
        void OnFormEnd( bool ok);

        /// <summary>
        /// Invoked when the sources form is closing.
        /// </summary>
        /// <param name="ok">False, if the form is closed by pressing ESC.</param>
        bool OnFormClosing( bool ok );

        /// <summary>
        /// Called when the controlled view has been completely loaded.
        /// </summary>
        void OnFormLoaded();

        /// <summary>
        /// Determines whether processing for EscapeButton should be handled. 
        /// Does not mean it has to be handled.
        /// </summary>
        bool IsEscapeHandlingAllowed();
    }
}

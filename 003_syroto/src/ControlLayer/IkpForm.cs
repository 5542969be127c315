using System.Windows.Forms;

namespace syroto.ControlLayer
{
    /// <summary>
    /// Interface that each business form must implement.
    /// </summary>
    public interface IkpForm
    {
        /// <summary>
        /// Initializes the form, e.g. loading data to the view.
        /// </summary>
        void InitializeForm();

        /// <summary>
        /// Assigns from business object to UI filters.
        /// <param name="dataObject">Business object for filters</param>
        /// </summary>
        void BusinessToForm( object dataObject );

        /// <summary>
        /// Assigns from UI filters to business object.
        /// <param name="dataObject">Business object for filters</param>
        /// </summary>
        bool FormToBusiness( object dataObject );

        /// <summary>
        /// Called with the result when validation of the form's inputs fails.
        /// </summary>
        void OnValidateFailed( ValidateResult validateResult );

        /// <summary>
        /// Determines whether the form has been modified.
        /// </summary>
        bool IsFormModified();
        /// <summary>
        /// Sets whether the form has been modified.
        /// </summary>
        void SetFormModified( bool value );

        /// <summary>
        /// Implements the view behavior for read-only handling.
        /// </summary>
        void OnFormReadOnly();
    }
}

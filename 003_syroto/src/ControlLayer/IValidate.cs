namespace syroto.ControlLayer
{
    /// <summary>
    /// Interface for validate form entries.
    /// </summary>
    public interface IValidate
    {
        /// <summary>
        /// Returns the outcome of checking the entries, which is then passed to
        /// IkpForm.OnValidateFailed when the check fails.
        /// </summary>
        ValidateResult Validate();
    }
}

namespace syroto.Utils
{
    /// <summary>
    /// Represents the relationship between two values, e.g. in ascending sorted arrays that would be
    /// when the first index of an array is less than the next by '-1'. The tree is not used in sense
    /// of a boolean, e.g. 'IsChildOf'.
    /// </summary>
    public enum ValueRelationship
    {
        /// <summary>
        /// Target is less than source.
        /// </summary>
        GreaterThan = 1,
        /// <summary>
        /// Both values are equal.
        /// </summary>
        EqualTo = 0,
        /// <summary>
        /// Target is greater than source.
        /// </summary>
        LessThan = -1
    }
}

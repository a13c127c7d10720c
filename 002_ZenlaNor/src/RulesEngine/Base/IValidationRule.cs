namespace RulesEngine.Base
{
    /// <summary>
    /// interface for implementing validation rule for any type
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IValidationRule<in T>
    {
        #region Properties
        /// <summary>
        /// Validation message to show user in case rule fails to apply
        /// </summary>
        string ValidationMessage { get; set; }

        #endregion

        #region Member Functions

        /// <summary>
        /// function that checks whether validation success
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        bool Check(T value);

        #endregion

    }
}

namespace RulesEngine.Base
{
    /// <summary>
    /// Represents the property that validressult would be a boolean value
    /// </summary>
    public interface IValidity
    {
        #region Properties
        /// <summary>
        /// Is Valid Yes or Not
        /// </summary>
        bool IsValid { get; set; }

        #endregion
    }
}

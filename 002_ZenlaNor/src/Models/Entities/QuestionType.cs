namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// The type of question that the user whats to be asked.
    /// </summary>
    public enum QuestionType
    {
        /// <summary>
        /// This will be a text area for the employee to type a message.
        /// </summary>
        FreeformText,
        /// <summary>
        /// This will be a list of possible answers but only one can be selected.
        /// </summary>
        RadioButtons,
        /// <summary>
        /// This will be a list of possible answers and multiple can be selected.
        /// </summary>
        Checkboxes
    }
}

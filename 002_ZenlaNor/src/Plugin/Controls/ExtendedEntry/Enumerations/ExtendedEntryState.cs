namespace Plugin.Controls.ExtendedEntry.Enumerations
{
	/// <summary>
	/// Extended Entry State Enumeration
	/// </summary>
	public enum ExtendedEntryState
	{
		/// <summary>
		/// Validation states of the extended entry, returned by InputValidatorDelegate.
		/// </summary>
		Unknown,
		Neutral,
		Valid,
		Warning,
		Error,
		Info
	}
}

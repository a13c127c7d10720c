namespace Plugin.Controls.ExtendedEntry.Enumerations
{
	/// <summary>
	/// Keyboard Return Type Enumeration
	/// </summary>
	public enum KeyboardReturnType
	{
		/// <summary>
		/// Return key styles for the extended entry.
		/// </summary>
		Go,
		Next,
		Done,
		Send,
		Search,
		Return
	}
}

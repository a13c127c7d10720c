using Plugin.Controls.ExtendedEntry.Enumerations;

namespace Plugin.Controls.ExtendedEntry.Base
{
	/// <summary>
	/// Input validator delegate.
	/// </summary>
	/// <remarks>
	/// Delegates type of method
	///		[signature]
	///		paramType0	: is string
	///		paramType1	: is string
	///		returnType	: is ExtendedEntryState
	/// </remarks>
	public delegate ExtendedEntryState InputValidatorDelegate(string inputValue, string regEx = null);
}

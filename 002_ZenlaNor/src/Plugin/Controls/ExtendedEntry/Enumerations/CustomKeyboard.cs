/*
 * Enumerates keyboard and picker kinds for an extended entry, implicitly numbered from 0 in
 * declaration order, Text first.
 */
namespace Plugin.Controls.ExtendedEntry.Enumerations
{
	/// <summary>
	/// Custom Keyboard Enumeration
	/// </summary>
	public enum CustomKeyboard
	{
		Text,
		Plain, 
		Chat,
		Email,
		Numeric,
		Phone,
		Url,
		EmailAndNumeric,
		DatePicker,
		DatePicker2,
		TimePicker,
		TimePicker2,
		DateTimePicker,
		DateTimePicker2,
		None,
		Test,
		Password

	}
}

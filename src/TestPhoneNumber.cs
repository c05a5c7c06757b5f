using System.Text.RegularExpressions;

public static class TestPhoneNumber
{
	private static readonly Regex _phonePattern = new Regex (@"^\+?[0-9][0-9 \-/]*$");

	/// <summary>
	/// Digits with an optional leading '+', spaces, dashes or slashes between them, and 6 to 15 digits
	/// in all.
	/// </summary>
	public static bool IsPhoneNumber (string number)
	{
		if (number == null || !_phonePattern.IsMatch (number)) {
			return false;
		}
		int digits = Regex.Matches (number, "[0-9]").Count;
		return digits >= 6 && digits <= 15;
	}
}

using System.Text.RegularExpressions;

public static class TestEmail
{
	private static readonly Regex _emailPattern = new Regex (@"^[A-Za-z0-9._%+\-]+@[A-Za-z0-9\-]+(\.[A-Za-z0-9\-]+)*\.[A-Za-z]{2,}$");

	/// <summary>
	/// A local part, one '@', and a domain with at least one dot and a top-level name of two letters
	/// or more.
	/// </summary>
	public static bool IsEmail (string email)
	{
		return email != null && _emailPattern.IsMatch (email);
	}
}

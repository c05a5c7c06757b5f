/*
 * Plist integer leaf; AsInteger on the base reads its value.
 */
namespace UnityEditor.iOS.Xcode
{
	public class PlistElementInteger : PlistElement
	{
		public int value;

		public PlistElementInteger(int v)
		{
			this.value = v;
		}
	}
}

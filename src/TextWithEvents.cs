using UnityEngine.UI;

/// <summary>
/// The Text of the itinerary and centre descriptions.
/// </summary>
public class TextWithEvents : Text
{
}

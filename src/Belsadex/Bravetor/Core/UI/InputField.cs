namespace Belsadex.Bravetor.Core.UI
{
	/// <summary>
	/// The app's text field: the engine's input field under the app's own type, so screens and the
	/// debug tools can find the app's fields by type.
	/// </summary>
	public class InputField : UnityEngine.UI.InputField
	{
	}
}

// Stands in for the Android head's IKeyboardInteractions: there is no soft keyboard to hide.
namespace Rendator.Phone
{
    /// <summary>
    /// Hiding the keyboard does nothing.
    /// </summary>
    public class KeyboardInteractions : IKeyboardInteractions
    {
        public void HideKeyboard() { }
    }
}

/*
 * Contract for hiding the on-screen keyboard.
 */
namespace Rendator
{
    public interface IKeyboardInteractions
    {
        void HideKeyboard();
    }
}

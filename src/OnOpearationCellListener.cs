/*
 * Callback raised with the operation whose edit button was tapped.
 */
namespace Rendator
{
    public interface OnOpearationCellListener
    {
        void OnOpeationEditClicked(Opeartion opeartion);
    }
}

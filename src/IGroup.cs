/*
 * Callbacks raised when a group is selected or deleted.
 */
namespace Rendator
{
    public interface IGroup
    {
        void OnGroupSelection(Group group);

        void OnGroupDeletion(Group group);
    }
}

/*
 * Receives one chosen suggestion as a string.
 */
namespace Rendator
{
    public interface IAutoComplete
    {
        void OnSuggestionSelected(string suggestion);
    }
}

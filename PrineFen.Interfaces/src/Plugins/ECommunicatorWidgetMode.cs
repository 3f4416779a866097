/*
 * Two display modes of a communicator widget: normal and debug.
 */
namespace PrineFen.Interfaces.Plugins
{
    public enum ECommunicatorWidgetMode
    {
        Normal,
        Debug
    }
}

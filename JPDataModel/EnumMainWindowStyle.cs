/*
 * Six named states, from Diagnosing to Loading, for the main window style.
 */
namespace JPDataModel
{
    public enum EnumMainWindowStyle
    {
        Diagnosing,
        Positive,
        Negative,
        Error,
        Original,
        Loading
    }
}

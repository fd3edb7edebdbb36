// Stand-in for the CCWin skin library's enums (CCWin.SkinClass): only the values src/ uses.
namespace CCWin.SkinClass
{
    public enum ControlState
    {
        Normal,
        Hover,
        Pressed
    }

    public enum RoundStyle
    {
        None,
        All
    }
}

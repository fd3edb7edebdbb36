/*
 * Declares five void delegate types: two without parameters, two taking one string, and one taking
 * a string and an int.
 */
namespace RennoDor
{
    public delegate void DelegateCancelPrint(string name);

    public delegate void DelegateChangeTextVal(string TextVal);

    public delegate void DelegateSureConfirm();

    public delegate void DelegateSurePrint(string name, int copy);

    public delegate void UpdateState();
}

/*
 * Three named states for a button: Test, Repair and Retest.
 */
namespace JalteNor.Main
{
    public enum ButtonState
    {
        Test,
        Repair,
        Retest
    }
}

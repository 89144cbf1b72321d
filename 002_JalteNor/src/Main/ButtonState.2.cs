namespace JalteNor.Main
{
    /// <summary>
    /// Button stages of the test flow: first test, repair, then test again.
    /// </summary>
    public enum ButtonState { Test, Repair, Retest }
}

namespace JalteNor.Utilities
{
    /// <summary>
    /// Holds the two endpoint strings of one USB controller-to-device association.
    /// </summary>
    public struct USBControllerDevice
    {
        public string Antecedent;
        public string Dependent;
    }
}

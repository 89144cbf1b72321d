/*
 * Plain pair of Antecedent and Dependent strings with no behavior.
 */
using System.Management;
using System.Windows.Forms;
namespace JalteNor.Utilities
{
    public struct USBControllerDevice
    {
        public string Antecedent;
        public string Dependent;
    }
}

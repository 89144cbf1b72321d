// Stand-in for the USB key's SKF driver PIN check (SKF_VerifyPIN of the driver named by skfPath):
// compares with the PIN of the plugged soft token (see SoftToken.cs).
namespace GGZYCryptLib
{
    internal class SKFHelper
    {
        /// <summary>SKF 错误码：口令错误</summary>
        private const int SAR_PIN_INCORRECT = 0x0A000024;
        /// <summary>SKF 错误码：设备未找到</summary>
        private const int SAR_DEVICE_NOTFOUND = 0x0A000029;

        /// <summary>验证用户口令，0 为成功</summary>
        public int VerifyPIN(string skfPath, string sPin, ref int nPinRetry)
        {
            SoftToken token = SoftToken.Open(skfPath);
            if (token == null)
                return SAR_DEVICE_NOTFOUND;
            return token.VerifyPin(sPin) ? 0 : SAR_PIN_INCORRECT;
        }
    }
}

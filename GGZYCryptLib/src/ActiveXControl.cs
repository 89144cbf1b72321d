using System.Runtime.InteropServices;

namespace GGZYCryptLib
{
    /// <summary>
    /// 网页中加载的控件基类
    /// </summary>
    [ComVisible(true)]
    public class ActiveXControl
    {
    }
}

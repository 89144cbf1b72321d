/*
 * Tells the user that the version in Program.configEntity.APP_VERSION_STR is already the newest.
 */
using System.Windows.Forms;

namespace JalteNor
{
    /// <summary>
    /// 已是最新版本提示
    /// </summary>
    public partial class MsgVersionForm : Form
    {
        public MsgVersionForm()
        {
            InitializeComponent();
            labMsg.Text = "当前已是最新版本：" + Program.configEntity.APP_VERSION_STR;
        }
    }
}

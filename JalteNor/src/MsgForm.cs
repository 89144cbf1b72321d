/*
 * Result dialog whose icon is a tick or an error image, chosen by bSuccess, with msg as its text.
 */
using System.Windows.Forms;

namespace JalteNor
{
    /// <summary>
    /// 操作结果提示
    /// </summary>
    public partial class MsgForm : Form
    {
        public MsgForm(bool bSuccess, string msg)
        {
            InitializeComponent();
            picMsg.Image = bSuccess ? Properties.Resources.right : Properties.Resources.error;
            labMsg.Text = msg;
        }
    }
}

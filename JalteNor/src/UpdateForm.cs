/*
 * Update prompt that shows ret.data.versionNo beside the current version; its buttons close it
 * with OK or Cancel.
 */
using System.Windows.Forms;
using JalteNor.Model;

namespace JalteNor
{
    /// <summary>
    /// 发现新版本，确定后更新
    /// </summary>
    public partial class UpdateForm : Form
    {
        public UpdateForm(RetEntity<ZhuShouEntity> ret)
        {
            InitializeComponent();
            labVersion.Text = "发现新版本：" + ret.data.versionNo + "（当前版本：" + Program.configEntity.APP_VERSION_STR + "）";
        }
    }
}

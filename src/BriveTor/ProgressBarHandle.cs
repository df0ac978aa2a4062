using System.Drawing;
using System.Windows.Forms;

namespace BriveTor
{
    /// <summary>
    /// 下载进度 (ModbusRW.DowmloadWriteAllReg)。
    /// </summary>
    public class ProgressBarHandle : Form
    {
        public ProgressBar progressBar1 = new ProgressBar();

        public ProgressBarHandle()
        {
            Text = "下载中";
            ClientSize = new Size(360, 50);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            progressBar1.Name = "progressBar1";
            progressBar1.SetBounds(12, 14, 336, 22);
            Controls.Add(progressBar1);
        }
    }
}

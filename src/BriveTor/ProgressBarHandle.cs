/*
 * Shows a small fixed window with one progress bar, centred on the screen. Value, Close and
 * Dispose check InvokeRequired. When called from another thread, they queue the call to the
 * window's thread with BeginInvoke and return without waiting for it to run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriveTor
{
    /// <summary>
    /// 下载进度 (ModbusRW.DowmloadWriteAllReg)。进度、关闭与释放由下载线程调用，转到窗口自己的线程执行。
    /// </summary>
    public class ProgressBarHandle : Form
    {
        public Bar progressBar1 = new Bar();

        public class Bar : ProgressBar
        {
            /// <summary>
            /// This hides ProgressBar.Value with new, so the thread marshalling applies only when
            /// the value is set through a Bar-typed reference such as progressBar1.
            /// </summary>
            public new int Value
            {
                get { return base.Value; }
                set { if (InvokeRequired) BeginInvoke(new Action(() => base.Value = value)); else base.Value = value; }
            }
        }

        public new void Close()
        {
            if (InvokeRequired) BeginInvoke(new Action(base.Close)); else base.Close();
        }

        public new void Dispose()
        {
            if (InvokeRequired) BeginInvoke(new Action(base.Dispose)); else base.Dispose();
        }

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

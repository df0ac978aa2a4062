/*
 * Defines the calculator window: eleven labels and a Calculate button placed by FormLayout.Pairs.
 * The instance is stored in calcHandle, through which the main menu sets its texts and shows it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MainPanel
{
    /// <summary>
    /// 计算器界面：名称由产品文件设定 (UserContrlHandle.CalcLangInit)。
    /// </summary>
    public class calc : Form
    {
        public static calc calcHandle;

        public Label label1, label2, label3, label4, label5, label6, label7, label8, label9, label10, label11;
        public Button button1;

        public calc()
        {
            FormLayout.Create(this);
            FormLayout.HideOnClose(this);
            Text = "计算器";
            ClientSize = new Size(520, 230);
            FormLayout.Pairs(this, 2, label1, label2, label3, label4, label5, label6, label7, label8, label9, label10, label11, button1);
            button1.Text = "计算";
            calcHandle = this;
        }
    }
}

/*
 * Defines the motion-control window, which the main window's constructor creates once. Its
 * controls are sized and placed here and configured from the product file elsewhere. Layout leaves
 * only labels and the twelve terminal polarity buttons enabled. Polarity state lives in static
 * arrays indexed by terminal row. The nine command buttons share one click handler, which tells
 * them apart by their Tag.
 */
using MainPanel.Code;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MainPanel
{
    /// <summary>
    /// 运动控制界面：控件由产品文件的 TextboxItems、ComboBoxItems、ButtonItems 等配置 (UserContrlHandle.MotionCtrlInit)。
    /// </summary>
    public class SportControl : Form
    {
        public static SportControl sportControlHandle;
        public static string[] BtChangeStr = new string[20];
        public static int SlowDownPara;
        /// <summary>
        /// Holds one 0/1 polarity per terminal row, indexed like the twelve polarity buttons;
        /// Polarity copies each change into polchange.
        /// </summary>
        public static int[] POLARITY = new int[12];
        public static int[] polchange = new int[12];

        public GroupBox groupBox4, groupBox5;
        public TabControl tabControl1;
        public TabPage tabPage1, tabPage2, tabPage3, tabPage4, tabPage5, tabPage6, tabPage7, tabPage8, tabPage9;
        public ComboBox comboBox1, comboBox2, comboBox3, comboBox4, comboBox5, comboBox6, comboBox7, comboBox8, comboBox9, comboBox10, comboBox11, comboBox12,
            comboBox13, comboBox14, comboBox15, comboBox16, comboBox17, comboBox18, comboBox19, comboBox20, comboBox21, comboBox22, comboBox23;
        public TextBox textBox1, textBox2, textBox3, textBox4, textBox5, textBox6, textBox7, textBox8, textBox9, textBox10, textBox11, textBox12, textBox13,
            textBox14, textBox15, textBox16, textBox17, textBox18, textBox19, textBox20, textBox21, textBox22, textBox23, textBox24, textBox25, textBox26,
            textBox27, textBox28, textBox29, textBox30, textBox31, textBox32, textBox33, textBox34, textBox35, textBox36, textBox37, textBox38, textBox39,
            textBox40, textBox41, textBox42, textBox43, textBox44, textBox45, textBox46, textBox47, textBox48, textBox49, textBox50, textBox51, textBox52,
            textBox53, textBox54, textBox55, textBox56, textBox57, textBox58, textBox59, textBox60, textBox61, textBox62, textBox63, textBox64, textBox65,
            textBox66, textBox67;
        public Button button1, button2, button3, button4, button5, button6, button7, button8, button9, button10, button11, button12, button13, button14,
            button15, button16, button17, button18, button19, button20, button23;
        public CheckBox checkBox2;
        public PictureBox pictureBox33, pictureBox34;
        public Label label1, label2, label3, label4, label5, label6, label7, label8, label9, label10, label11, label12, label13, label14, label22, label23,
            label63, label64, label65, label66, label67, label73, label74, label75, label76, label77, label78, label79, label80, label81, label82, label83,
            label84, label85, label86, label87, label88, label89, label90, label91, label92, label93, label94, label95, label96, label97, label98, label99,
            label100, label101, label104, label105, label106, label107, label108, label109, label146, label147, label148, label151, label152, label153,
            label154, label155, label156, label157, label158, label159, label163, label164, label165, label166, label169, label170, label171, label172,
            label173, label174, label177, label178, label179, label180, label181, label182, label190, label191, label192, label193, label194, label195,
            label196, label197, label198, label199, label200, label201;

        public SportControl()
        {
            InitializeComponent();
            sportControlHandle = this;
        }

        /// <summary>
        /// Terminal rows fill a grid three across and four down, 330 px apart horizontally and 32
        /// px vertically. For example, row 4 lands at x 338, y 54, with its combo box 115 px and
        /// its polarity button 260 px to the right. Tab pages are added in array order, so tabPage9
        /// appears second. Each command button's Tag is its index 0–8 in cmdBt, so one handler can
        /// serve all nine.
        /// </summary>
        private void InitializeComponent()
        {
            FormLayout.Create(this);
            FormLayout.HideOnClose(this);
            Name = "SportControl";
            Text = "运动控制";
            ClientSize = new Size(1040, 700);

            groupBox4.Text = "控制"; groupBox4.SetBounds(8, 8, 508, 230);
            FormLayout.Pairs(groupBox4, 2, label1, comboBox1, label2, comboBox2, label3, comboBox3, label4, comboBox4, label13, comboBox22, label14, comboBox23,
                null, checkBox2, null, label104, null, label105, null, label106, null, label107, label108, pictureBox33, label109, pictureBox34);
            groupBox5.Text = "状态"; groupBox5.SetBounds(524, 8, 508, 280);
            FormLayout.Pairs(groupBox5, 2, label5, textBox1, label6, textBox2, label7, textBox3, label8, textBox4, label9, textBox5, label10, textBox6,
                label11, textBox7, label12, textBox8, null, button1, null, button2, null, button3, null, button4, null, button23, null, button17,
                null, button18, null, button19, null, button20);

            tabControl1.SetBounds(8, 296, 1024, 396);
            TabPage[] pages = { tabPage1, tabPage9, tabPage2, tabPage3, tabPage4, tabPage5, tabPage6, tabPage7, tabPage8 };
            string[] pageText = { "端子功能", "基本设置", "速度控制", "位置控制", "回原点", "增益调整", "转矩控制", "多段位置", "其他" };
            for (int i = 0; i < pages.Length; i++)
                pages[i].Text = pageText[i];
            tabControl1.TabPages.AddRange(pages);

            //端子功能：功能/极性下拉框与极性按钮
            ComboBox[] funCmb = { comboBox5, comboBox6, comboBox7, comboBox8, comboBox9, comboBox10, comboBox11, comboBox12, comboBox13, comboBox14, comboBox15, comboBox16 };
            Label[] funLbl = { label88, label89, label90, label91, label95, label94, label93, label92, label99, label98, label97, label96 };
            Button[] polBt = { button5, button6, button7, button8, button9, button10, button11, button12, button13, button14, button15, button16 };
            for (int i = 0; i < funCmb.Length; i++)
            {
                int x = 8 + (i % 3) * 330, y = 22 + (i / 3) * 32;
                funLbl[i].SetBounds(x, y + 3, 110, 20);
                funCmb[i].SetBounds(x + 115, y, 140, 22);
                polBt[i].SetBounds(x + 260, y, 50, 24);
                polBt[i].Text = "极性";
                polBt[i].ForeColor = Color.White;
                polBt[i].Click += FormConfig.formConfig.Cmbx_SelectionChangeCommitted;
                tabPage1.Controls.AddRange(new Control[] { funLbl[i], funCmb[i], polBt[i] });
            }
            FormLayout.Pairs(tabPage9, 4, label151, textBox54, label152, textBox55, label153, textBox56, label154, textBox57, label155, textBox58, label156, textBox59,
                label157, textBox60, label158, textBox61, label163, textBox62, label164, textBox63, label165, textBox64, label166, textBox65);
            FormLayout.Pairs(tabPage2, 4, label169, textBox9, label170, textBox10, label171, textBox11, label172, textBox12, label173, textBox13, label174, textBox14,
                label177, textBox15, label178, textBox16, label179, textBox17, label180, textBox18, label181, textBox19, label182, textBox20, label22, textBox66, label23, textBox67);
            FormLayout.Pairs(tabPage3, 4, label190, textBox21, label191, textBox22, label192, textBox23, label193, textBox24, label194, textBox25, label195, textBox26,
                label196, textBox27, label197, textBox28);
            FormLayout.Pairs(tabPage4, 4, label198, textBox29, label199, textBox30, label200, textBox31, label201, textBox32, label146, textBox33, label147, textBox34,
                label148, textBox35, label101, comboBox17, label100, comboBox18, label159, comboBox19);
            FormLayout.Pairs(tabPage5, 4, label63, textBox36, label64, textBox37, label65, textBox38, label66, textBox39, label67, textBox40);
            FormLayout.Pairs(tabPage6, 4, label73, textBox41, label75, textBox42, label76, textBox43, label74, comboBox20);
            FormLayout.Pairs(tabPage7, 4, label77, textBox44, label78, textBox45, label79, textBox46, label80, textBox47, label81, textBox48, label82, textBox49, label85, comboBox21);
            FormLayout.Pairs(tabPage8, 4, label84, textBox50, label83, textBox51, label87, textBox52, label86, textBox53);
            Controls.AddRange(new Control[] { groupBox4, groupBox5, tabControl1 });

            //由产品文件配置的控件先禁用，极性按钮除外 (UpdataPolarity 隐藏未配置的)
            foreach (Control box in new Control[] { groupBox4, groupBox5, tabPage1, tabPage2, tabPage3, tabPage4, tabPage5, tabPage6, tabPage7, tabPage8, tabPage9 })
                foreach (Control c in box.Controls)
                    c.Enabled = c is Label || Array.IndexOf(polBt, c) >= 0;
            Button[] cmdBt = { button1, button2, button3, button4, button23, button17, button18, button19, button20 };
            for (int i = 0; i < cmdBt.Length; i++)
            {
                cmdBt[i].Tag = i;
                cmdBt[i].Click += FormConfig.formConfig.Bt_Click;
            }
        }

        //极性按钮：POLARITY[idx] 在 0/1 间切换
        public void Polarity(Button bt, int idx)
        {
            // A value of 1 paints the button lime and 0 paints it dark blue, so the colour shows
            // the stored state after each click.
            POLARITY[idx] = POLARITY[idx] == 0 ? 1 : 0;
            polchange[idx] = POLARITY[idx];
            bt.BackColor = POLARITY[idx] == 1 ? Color.Lime : Color.FromArgb(0, 0, 63);
        }

        public void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ModbusRW.modbusRWcs.UpdateTab(tabControl1);
        }

        //增益页刷新后调用；产品代码中没有给出它的计算内容
        public void calcstr(int idx)
        {
        }
    }
}

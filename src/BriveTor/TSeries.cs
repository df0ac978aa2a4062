/*
 * Lays out the T-series panel: three tabs of label/value grids, plus status, run-mode and
 * operation groups below them. Every non-label control in those groups starts disabled. On Load
 * the form runs TSeriesInit and, if a serial or TCP link is open, starts a task that reads all
 * registers. A radio button click writes its configured value both to the register cache
 * ModbusRW.MbData and to the device.
 */
using MainPanel;
using MainPanel.Code;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BriveTor
{
    /// <summary>
    /// T/R 系列主界面，嵌在主界面参数区 (UserContrlHandle.ProductInit)，控件由产品文件配置 (TSeriesInit)。
    /// </summary>
    public class TSeries : Form
    {
        public static TSeries TSeriesForm;

        public TabControl tabControl1;
        public TabPage tabPage1, tabPage2, tabPage3;
        public GroupBox groupBox1, groupBox2, groupBox3, groupBox4, groupBox5, groupBox6;
        public TextBox textBox1, textBox2, textBox3, textBox4, textBox5, textBox6, textBox7, textBox8, textBox9, textBox10, textBox11, textBox12,
            textBox13, textBox14, textBox15, textBox16, textBox17, textBox18, textBox19, textBox20, textBox21, textBox22, textBox23, textBox24,
            textBox25, textBox26, textBox27, textBox28, textBox29, textBox30, textBox31, textBox32, textBox33, textBox34, textBox35, textBox36;
        public ComboBox comboBox1, comboBox2, comboBox3, comboBox4, comboBox5, comboBox6, comboBox7, comboBox8, comboBox9, comboBox10, comboBox11;
        public CheckBox checkBox2;
        public RadioButton radioButton1, radioButton2, radioButton3, radioButton4;
        public Button button1, button2, button3, button4, button5;
        public Label label1, label2, label3, label4, label5, label6, label7, label8, label9, label10, label11, label12, label13, label14, label15,
            label16, label17, label18, label19, label20, label21, label22, label23, label24, label25, label26, label27, label28, label29, label30,
            label31, label32, label33, label34, label35, label36, label37, label38, label39, label40, label41, label42, label43, label44, label45,
            label46, label47;

        public TSeries()
        {
            InitializeComponent();
            TSeriesForm = this;
        }

        private void InitializeComponent()
        {
            FormLayout.Create(this);
            Name = "TSeries";
            Text = "T系列";
            FormBorderStyle = FormBorderStyle.None;
            ClientSize = new Size(780, 430);

            tabControl1.SetBounds(4, 4, 772, 250);
            tabPage1.Text = "功能设置"; tabPage2.Text = "参数设置"; tabPage3.Text = "高级设置";
            tabControl1.TabPages.AddRange(new TabPage[] { tabPage1, tabPage2, tabPage3 });
            groupBox4.Dock = DockStyle.Fill; tabPage1.Controls.Add(groupBox4);
            groupBox5.Dock = DockStyle.Fill; tabPage2.Controls.Add(groupBox5);
            groupBox6.Dock = DockStyle.Fill; tabPage3.Controls.Add(groupBox6);
            FormLayout.Pairs(groupBox4, 3, label12, textBox1, label13, textBox2, label1, comboBox1, label2, comboBox2, label3, comboBox3, label4, comboBox4,
                label5, comboBox5, label6, comboBox6, label7, comboBox7, label8, comboBox8, label9, comboBox9, label10, comboBox10, label11, comboBox11);
            FormLayout.Pairs(groupBox5, 3, label14, textBox3, label15, textBox4, label16, textBox5, label17, textBox6, label18, textBox7, label19, textBox8,
                label20, textBox9, label21, textBox10, label22, textBox11, label23, textBox12, label24, textBox13, label25, textBox14, label43, textBox32,
                label44, textBox33, label45, textBox34, label46, textBox35, label47, textBox36, null, checkBox2);
            FormLayout.Pairs(groupBox6, 3, label31, textBox20, label32, textBox21, label33, textBox22, label34, textBox23, label35, textBox24, label36, textBox25,
                label37, textBox26, label38, textBox27, label39, textBox28, label40, textBox29, label41, textBox30, label42, textBox31);

            groupBox1.Text = "状态"; groupBox1.SetBounds(4, 258, 256, 168);
            FormLayout.Pairs(groupBox1, 1, label26, textBox15, label27, textBox16, label28, textBox17, label29, textBox18, label30, textBox19);
            groupBox2.Text = "运行模式"; groupBox2.SetBounds(264, 258, 256, 168);
            FormLayout.Pairs(groupBox2, 1, null, radioButton1, null, radioButton2, null, radioButton3, null, radioButton4);
            groupBox3.Text = "操作"; groupBox3.SetBounds(524, 258, 252, 168);
            FormLayout.Pairs(groupBox3, 1, null, button1, null, button2, null, button3, null, button4, null, button5);
            Controls.AddRange(new Control[] { tabControl1, groupBox1, groupBox2, groupBox3 });

            //由产品文件配置的控件先禁用，初始化时再启用
            foreach (Control box in new Control[] { groupBox1, groupBox2, groupBox3, groupBox4, groupBox5, groupBox6 })
                foreach (Control c in box.Controls)
                    c.Enabled = c is Label;
            RadioButton[] radios = { radioButton1, radioButton2, radioButton3, radioButton4 };
            foreach (RadioButton rb in radios)
                rb.Click += radioButton_Click;
            Button[] bts = { button1, button2, button3, button4, button5 };
            for (int i = 0; i < bts.Length; i++)
            {
                bts[i].Tag = i;
                bts[i].Click += FormConfig.formConfig.Bt_Click;
            }
            Load += TSeries_Load;
            Resize += (s, e) => BaseFormAuto.BaseFormHandle.formAutosize(this);
        }

        private void TSeries_Load(object sender, EventArgs e)
        {
            UserContrlHandle.userHandle.TSeriesInit();
            // The connection test covers both transports, and the null check keeps
            // sockClient.Connected from being read on a null socket.
            if (ModbusRW.sp.IsOpen || (ModbusRW.sockClient != null && ModbusRW.sockClient.Connected))
            {
                SetParameter.rdAllReg_Task = new Task(ModbusRW.modbusRWcs.Task_ReadAllReg);
                SetParameter.rdAllReg_Task.Start();
            }
        }

        public void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ModbusRW.modbusRWcs.UpdateTSeries();
        }

        //单选按钮：向其地址写入配置值 (名称 radiobt_N 由 RadioBtInit 设定)
        private void radioButton_Click(object sender, EventArgs e)
        {
            // The index is the text after the first underscore, so a button named radiobt_2
            // selects element 2. A name without an underscore followed by an integer throws here.
            UserContrlHandle.RadioConfig radio = UserContrlHandle.TSeriesForm_RadioMbArr[Convert.ToInt32(((Control)sender).Name.Split('_')[1])];
            // The cache receives the value cut to 16 bits, before the device write is sent.
            ModbusRW.MbData[radio.MbAddr] = (ushort)radio.Mbvalue;
            ModbusRW.modbusRWcs.WriteRegister(radio.MbAddr, radio.Mbvalue);
        }
    }
}

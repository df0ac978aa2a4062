/*
 * A settings dialog that hides on close, with a serial tab (Modbus RTU) and an Ethernet tab
 * (Modbus TCP). Each connect button toggles. When disconnected, it asks ModbusRW to connect; only
 * on SUCCESS does it enable parameter editing, flip the button text and store the port or address
 * in FormConfig.RtConfig. When connected, it closes the link and disables editing. Load prefills
 * the fields from RtConfig, and each showing resyncs the button texts with the link state.
 */
using MainPanel.Code;
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace MainPanel
{
    /// <summary>
    /// 通讯设置：串口 (Modbus RTU) 与以太网 (Modbus TCP) 的连接与断开。
    /// </summary>
    public class CommunicationSetting : Form
    {
        public static CommunicationSetting CommunicationHandle;
        //OpenPortbt 的打开/关闭名称在 0/1，IPConbt 的连接/断开名称在 2/3
        public static string[] btstr = new string[4] { "打开串口", "关闭串口", "连接", "断开" };

        public TabControl tabControl1;
        public TabPage tabPage1, tabPage2;
        public ComboBox portComboBox, baudRateComboBox, stopBitComboBox, ParityCmb;
        public TextBox dataBittxb, comtimeouttxb, IpAddrtxb, Porttxb, textBox1;
        public Button SearchPortbt, OpenPortbt, IPConbt;
        public Label label1, label2, label3, label4, label5, label6, label8;

        public CommunicationSetting()
        {
            InitializeComponent();
            CommunicationHandle = this;
        }

        private void InitializeComponent()
        {
            FormLayout.Create(this);
            FormLayout.HideOnClose(this);
            Text = "通讯设置";
            ClientSize = new Size(520, 270);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            tabControl1.Dock = DockStyle.Fill;
            tabPage1.Text = "串口";
            tabPage2.Text = "以太网";
            tabControl1.TabPages.AddRange(new TabPage[] { tabPage1, tabPage2 });
            Controls.Add(tabControl1);

            label1.Text = "串口号"; label2.Text = "波特率"; label3.Text = "停止位"; label4.Text = "数据位"; label5.Text = "校验位";
            baudRateComboBox.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
            stopBitComboBox.Items.AddRange(new object[] { "1", "2" });
            stopBitComboBox.DropDownStyle = ComboBoxStyle.DropDownList; stopBitComboBox.SelectedIndex = 0;
            ParityCmb.Items.AddRange(new object[] { "None", "Odd", "Even" });
            ParityCmb.DropDownStyle = ComboBoxStyle.DropDownList; ParityCmb.SelectedIndex = 0;
            dataBittxb.Text = "8";
            comtimeouttxb.Text = "50";
            FormLayout.Pairs(tabPage1, 2, label1, portComboBox, label2, baudRateComboBox, label3, stopBitComboBox, label4, dataBittxb, label5, ParityCmb, new Label { Text = "超时(ms)" }, comtimeouttxb, null, SearchPortbt, null, OpenPortbt);
            SearchPortbt.Text = "搜索串口";
            OpenPortbt.Text = btstr[0];

            label6.Text = "IP地址"; label8.Text = "端口"; textBox1.Text = "20";
            FormLayout.Pairs(tabPage2, 2, label6, IpAddrtxb, label8, Porttxb, new Label { Text = "应答延时(ms)" }, textBox1, null, IPConbt);
            IPConbt.Text = btstr[2];

            Load += CommunicationSetting_Load;
            SearchPortbt.Click += (s, e) => { portComboBox.Items.Clear(); portComboBox.Items.AddRange(SerialPort.GetPortNames()); };
            OpenPortbt.Click += OpenPortbt_Click;
            IPConbt.Click += IPConbt_Click;
        }

        private void CommunicationSetting_Load(object sender, EventArgs e)
        {
            portComboBox.Text = FormConfig.RtConfig.com;
            baudRateComboBox.Text = FormConfig.RtConfig.BaudRate;
            IpAddrtxb.Text = FormConfig.RtConfig.IPAddr;
            Porttxb.Text = FormConfig.RtConfig.Port;
        }

        //每次显示时按当前产品文件与语言刷新名称，按钮名称随连接状态
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                UserContrlHandle.userHandle.CommunicationLangInit();
                // These texts are set after CommunicationLangInit, so the final text matches the
                // current link state.
                OpenPortbt.Text = btstr[ModbusRW.sp.IsOpen ? 1 : 0];
                IPConbt.Text = btstr[ModbusRW.sockClient != null && ModbusRW.sockClient.Connected ? 3 : 2];
            }
            base.OnVisibleChanged(e);
        }

        private void OpenPortbt_Click(object sender, EventArgs e)
        {
            if (!ModbusRW.sp.IsOpen)
            {
                // On failure nothing changes: the button keeps its text and RtConfig keeps the
                // previous port and baud rate.
                if (ModbusRW.modbusRWcs.ConnectRTU() == ModbusRW.SUCCESS)
                {
                    ModbusRW.modbusRWcs.EnablePara(true);
                    OpenPortbt.Text = btstr[1];
                    // The values are stored only after a successful connect, so what is saved is a
                    // setting that connected.
                    FormConfig.RtConfig.com = portComboBox.Text;
                    FormConfig.RtConfig.BaudRate = baudRateComboBox.Text;
                }
            }
            else
            {
                ModbusRW.modbusRWcs.CloseRTU();
                ModbusRW.modbusRWcs.EnablePara(false);
                OpenPortbt.Text = btstr[0];
            }
        }

        private void IPConbt_Click(object sender, EventArgs e)
        {
            // sockClient is checked for null first, and a null socket counts as disconnected.
            if (ModbusRW.sockClient == null || !ModbusRW.sockClient.Connected)
            {
                if (ModbusRW.modbusRWcs.ConnectTCP() == ModbusRW.SUCCESS)
                {
                    ModbusRW.modbusRWcs.EnablePara(true);
                    IPConbt.Text = btstr[3];
                    FormConfig.RtConfig.IPAddr = IpAddrtxb.Text;
                    FormConfig.RtConfig.Port = Porttxb.Text;
                }
            }
            else
            {
                ModbusRW.modbusRWcs.CloseTCP();
                ModbusRW.modbusRWcs.EnablePara(false);
                IPConbt.Text = btstr[2];
            }
        }
    }
}

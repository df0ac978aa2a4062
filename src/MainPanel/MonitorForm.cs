/*
 * While shown, a 500 ms WinForms timer runs on the UI thread. It reads the configured register
 * ranges, each alarm register, and the IN and OUT registers into the shared cache ModbusRW.MbData.
 * It then redraws values, alarm rows and IO lamps from that cache. Grid cell Tags carry the value
 * type, alarm address, bit offset and clear register. Hiding the form stops the timer, and each
 * showing rebuilds the lamps from the current IO counts.
 */
using MainPanel.Code;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MainPanel
{
    /// <summary>
    /// 状态监控：表格与地址表由产品文件的 MonitorParameter 建立 (UserContrlHandle.MonitorFormInit)，
    /// 显示期间定时读取这些寄存器，刷新数值、报警与 IO 指示灯。
    /// </summary>
    public class MonitorForm : Form
    {
        public static MonitorForm MonitorHandle;
        public static Dictionary<int, int> MonitorForm_RegAddr = new Dictionary<int, int>(); //地址→寄存器个数
        public static List<int> AlarmModbusAddr = new List<int>();

        public GroupBox Drivergbx, groupBox1, Iostategbx;
        public DataGridView dataGridView1, dataGridView2;
        public Button CurrentAlarmBt;
        public Label label1;
        /// <summary>
        /// The timer is created here because FormLayout.Create only instantiates Control and
        /// ToolStripItem fields.
        /// </summary>
        public Timer timer1 = new Timer();

        public MonitorForm()
        {
            InitializeComponent();
            MonitorHandle = this;
        }

        private void InitializeComponent()
        {
            FormLayout.Create(this);
            FormLayout.HideOnClose(this);
            Name = "MonitorForm";
            Text = "状态监控";
            ClientSize = new Size(860, 520);
            Drivergbx.Text = "驱动器状态"; Drivergbx.SetBounds(8, 8, 520, 380);
            groupBox1.Text = "报警信息"; groupBox1.SetBounds(536, 8, 316, 340);
            Iostategbx.Text = "IO状态"; Iostategbx.SetBounds(8, 396, 844, 116);
            foreach (string h in new[] { "地址", "名称", "数值", "操作" })
                dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = h, ReadOnly = true, SortMode = DataGridViewColumnSortMode.NotSortable });
            dataGridView1.Columns[1].Width = 180;
            dataGridView1.Columns[3].Visible = false;
            foreach (string h in new[] { "报警名称", "报警代码" })
                dataGridView2.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = h, ReadOnly = true, SortMode = DataGridViewColumnSortMode.NotSortable });
            dataGridView2.Columns[0].Width = 180;
            foreach (DataGridView dgv in new[] { dataGridView1, dataGridView2 })
            {
                dgv.AllowUserToAddRows = false;
                dgv.RowHeadersVisible = false;
                dgv.Dock = DockStyle.Fill;
            }
            Drivergbx.Controls.Add(dataGridView1);
            groupBox1.Controls.Add(dataGridView2);
            label1.SetBounds(8, 20, 600, 20);
            Iostategbx.Controls.Add(label1);
            CurrentAlarmBt.Text = "当前报警"; CurrentAlarmBt.SetBounds(536, 356, 120, 28);
            CurrentAlarmBt.Enabled = false;
            CurrentAlarmBt.Tag = 0;
            Controls.AddRange(new Control[] { Drivergbx, groupBox1, Iostategbx, CurrentAlarmBt });

            CurrentAlarmBt.Click += FormConfig.formConfig.Bt_Click;
            dataGridView1.CellContentClick += dataGridView1_CellContentClick;
            timer1.Interval = 500;
            timer1.Tick += timer1_Tick;
        }

        //显示时按 IO 数量建立指示灯并开始定时读取，隐藏时停止
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                // The loop walks backwards because disposing a control removes it from Controls,
                // which would shift later indices. label1 is kept.
                for (int i = Iostategbx.Controls.Count - 1; i >= 0; i--)
                    if (Iostategbx.Controls[i] != label1)
                        Iostategbx.Controls[i].Dispose();
                int n = UserContrlHandle.SpecialFunConfig.INcnt + UserContrlHandle.SpecialFunConfig.OUTcnt;
                for (int i = 0; i < n; i++)
                {
                    bool isIn = i < UserContrlHandle.SpecialFunConfig.INcnt;
                    Label lamp = new Label();
                    // With INcnt = 4 and OUTcnt = 2, the lamps are IN1 to IN4, then OUT1 and OUT2.
                    // These names are parsed back into bit numbers on each tick.
                    lamp.Text = lamp.Name = isIn ? "IN" + (i + 1) : "OUT" + (i - UserContrlHandle.SpecialFunConfig.INcnt + 1);
                    lamp.TextAlign = ContentAlignment.MiddleCenter;
                    lamp.BackColor = Color.Gray;
                    lamp.SetBounds(8 + i * 52, 50, 48, 40);
                    Iostategbx.Controls.Add(lamp);
                }
            }
            timer1.Enabled = Visible;
            base.OnVisibleChanged(e);
        }

        private void ReadToMbData(int addr, int count)
        {
            ushort[] buf = new ushort[count];
            // Data is copied only on SUCCESS, so a failed read leaves the old cached values on
            // screen. MbData is indexed by register address.
            if (ModbusRW.modbusRWcs.ReadRegister(addr, count, buf) == ModbusRW.SUCCESS)
                Array.Copy(buf, 0, ModbusRW.MbData, addr, count);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (!(ModbusRW.sp.IsOpen || (ModbusRW.sockClient != null && ModbusRW.sockClient.Connected)))
                return;
            foreach (KeyValuePair<int, int> reg in MonitorForm_RegAddr)
                ReadToMbData(reg.Key, reg.Value);
            foreach (int addr in AlarmModbusAddr)
                ReadToMbData(addr, 1);
            ReadToMbData(UserContrlHandle.SpecialFunConfig.INModbusAddr, 1);
            ReadToMbData(UserContrlHandle.SpecialFunConfig.OUTModbusAddr, 1);

            //数值按类型显示，与参数表格相同
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                int addr = Convert.ToInt32(row.Cells[0].Value);
                switch (row.Cells[2].Tag as string)
                {
                    case "UInt32":
                        // The low word is at addr and the high word at addr+1, so 0x0001 and
                        // 0x0002 give 131073. The configured read range must include addr+1.
                        row.Cells[2].Value = Convert.ToString((UInt32)ModbusRW.MbData[addr] + ((UInt32)ModbusRW.MbData[addr + 1] << 16));
                        break;
                    case "int32":
                        // The int shift wraps, so a high word of 0xFFFF and a low word of 0xFFFF
                        // give -1.
                        row.Cells[2].Value = Convert.ToString(ModbusRW.MbData[addr] + ((int)ModbusRW.MbData[addr + 1] << 16));
                        break;
                    case "short":
                    case "SHORT":
                        // This reinterprets the 16 bits as signed, so 0xFFFF shows as -1.
                        row.Cells[2].Value = Convert.ToString((short)ModbusRW.MbData[addr]);
                        break;
                    default:
                        row.Cells[2].Value = Convert.ToString(ModbusRW.MbData[addr]);
                        break;
                }
            }
            //报警：有 BitOffset 时看该位，否则寄存器等于报警代码
            foreach (DataGridViewRow row in dataGridView2.Rows)
            {
                // Cell 0's Tag must hold a boxed int register address for this cast to work.
                int value = ModbusRW.MbData[(int)row.Cells[0].Tag];
                int code;
                bool alarm = row.Cells[1].Tag != null ? ModbusRW.getbit(value, Convert.ToInt32(row.Cells[1].Tag), 1) == 1
                    : int.TryParse(Convert.ToString(row.Cells[1].Value), out code) && value == code;
                row.DefaultCellStyle.BackColor = alarm ? Color.Red : Color.White;
            }
            dataGridView2.Invalidate();
            //IO 指示灯
            foreach (Control lamp in Iostategbx.Controls)
            {
                // label1 is skipped because its name does not follow the IN/OUT pattern the
                // parsing below needs.
                if (lamp == label1)
                    continue;
                bool isIn = lamp.Name.StartsWith("IN");
                // "IN3" maps to bit 2 of the IN register, and "OUT2" maps to bit 1 of the OUT
                // register.
                int bit = Convert.ToInt32(lamp.Name.Substring(isIn ? 2 : 3)) - 1;
                int reg = isIn ? UserContrlHandle.SpecialFunConfig.INModbusAddr : UserContrlHandle.SpecialFunConfig.OUTModbusAddr;
                lamp.BackColor = ModbusRW.getbit(ModbusRW.MbData[reg], bit, 1) == 1 ? Color.Lime : Color.Gray;
            }
        }

        //操作列的清除按钮：向 CleanReg 寄存器写 0
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // This ignores header clicks (row -1), clicks in other columns, and rows whose cell 3
            // is not a button cell.
            if (e.RowIndex < 0 || e.ColumnIndex != 3 || !(dataGridView1.Rows[e.RowIndex].Cells[3] is DataGridViewButtonCell))
                return;
            int reg = Convert.ToInt32(dataGridView1.Rows[e.RowIndex].Cells[3].Tag);
            ModbusRW.MbData[reg] = 0;
            ModbusRW.modbusRWcs.WriteRegister(reg, 0);
        }
    }
}

/*
 * Builds the main window and wires its menu items and buttons to product, communication and Modbus
 * objects that are reached through static handles. The constructor creates each secondary window
 * once, so later menu clicks only initialise and show an existing instance. Selecting a product
 * file in the tree records its path, and a language switch reloads that file. Grid edits go into
 * ModbusRW.MbData, keyed by register address. Single writes and file saves take their values from
 * that array, and single reads store into it.
 */
using BriveTor;
using BriveTor.Code;
using MainPanel.Code;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MainPanel
{
    /// <summary>
    /// 主界面：产品树、参数表格、通讯日志与各功能窗口的入口。
    /// </summary>
    public class SetParameter : Form
    {
        /// <summary>
        /// Set by the constructor to the instance being built; other classes reach the main window
        /// through it.
        /// </summary>
        public static SetParameter SetParameterHandle;
        /// <summary>
        /// Full path of the product file last selected in the tree; SwitchLanguage reloads this
        /// file so its texts regenerate.
        /// </summary>
        public static string currentPath;
        public static Task rdAllReg_Task;

        public MenuStrip menuStrip1;
        public ToolStripMenuItem Conntool, toolStripMenuItem1, toolStripMenuItem2, toolStripMenuItem4, ParaCompareToolStripMenuItem, AddfileToolStripMenuItem,
            FuncToolStripMenuItem, SportControlToolStripMenuItem, ScopeToolStripMenuItem, StatusToolStripMenuItem, calcToolStripMenuItem,
            LanguageToolStripMenuItem, CNToolStripMenuItem, TcToolStripMenuItem, EnToolStripMenuItem, KrToolStripMenuItem,
            SoftToolStripMenuItem, SoftUpdateToolStripMenuItem, FirmwareUpdateToolStripMenuItem, AdministratorToolStripMenuItem, ConnectusToolStripMenuItem;
        public Button Uploadbt, DownLoadbt, SaveParabt, Restorebt, ReadSinglebt, WriteSinglebt, Savebt, Importbt, Scopebt;
        public TextBox DriverNametxb, versiontxb;
        public MsgTextBox ShowMsgtxb;
        public NumericUpDown deviceAddrNumerUpd;
        public Label label1, label2, label3, label4, label5, label6;
        public Panel panel1, panel2, panel3;
        public SplitContainer splitContainer1;
        public TreeView treeView1;
        public ImageList imageList1 = new ImageList();
        public DataGridView dataGridView1;

        public SetParameter()
        {
            InitializeComponent();
            SetParameterHandle = this;
            // Each secondary window is built once here, before any menu handler can run, so the
            // handlers only call Show on existing instances.
            new CommunicationSetting();
            new SportControl();
            new TSeries();
            new ScopeHandle();
            new MonitorForm();
            new CommunicationTraffic();
            new calc();
        }

        /// <summary>
        /// The seven toolbar buttons sit 84 px apart starting at x 8, so the last one starts at
        /// 512. They start disabled, as do the single read and write buttons. Only the value column
        /// is editable, which matches CellEndEdit acting on column 2 alone. The fill split
        /// container is added first, so it takes whatever space remains after the menu and the top
        /// and bottom panels dock. Device addresses are limited to 1–247.
        /// </summary>
        private void InitializeComponent()
        {
            FormLayout.Create(this);
            Text = "参数设置";
            ClientSize = new Size(1000, 680);
            StartPosition = FormStartPosition.CenterScreen;

            Conntool.Text = "通讯设置"; toolStripMenuItem2.Text = "文件"; ParaCompareToolStripMenuItem.Text = "参数对比"; AddfileToolStripMenuItem.Text = "加载文件";
            FuncToolStripMenuItem.Text = "功能"; SportControlToolStripMenuItem.Text = "运动控制"; ScopeToolStripMenuItem.Text = "示波器"; StatusToolStripMenuItem.Text = "状态监控"; calcToolStripMenuItem.Text = "计算器";
            LanguageToolStripMenuItem.Text = "语言"; CNToolStripMenuItem.Text = "简体中文"; TcToolStripMenuItem.Text = "繁體中文"; EnToolStripMenuItem.Text = "English"; KrToolStripMenuItem.Text = "한국어";
            SoftToolStripMenuItem.Text = "软件"; SoftUpdateToolStripMenuItem.Text = "软件更新"; FirmwareUpdateToolStripMenuItem.Text = "固件更新"; AdministratorToolStripMenuItem.Text = "管理员";
            toolStripMenuItem1.Text = "帮助"; toolStripMenuItem4.Text = "用户手册"; ConnectusToolStripMenuItem.Text = "联系我们";
            toolStripMenuItem2.DropDownItems.AddRange(new ToolStripItem[] { ParaCompareToolStripMenuItem, AddfileToolStripMenuItem });
            FuncToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { SportControlToolStripMenuItem, ScopeToolStripMenuItem, StatusToolStripMenuItem, calcToolStripMenuItem });
            LanguageToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { CNToolStripMenuItem, TcToolStripMenuItem, EnToolStripMenuItem, KrToolStripMenuItem });
            SoftToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { SoftUpdateToolStripMenuItem, FirmwareUpdateToolStripMenuItem, AdministratorToolStripMenuItem });
            toolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] { toolStripMenuItem4, ConnectusToolStripMenuItem });
            menuStrip1.Items.AddRange(new ToolStripItem[] { Conntool, toolStripMenuItem2, FuncToolStripMenuItem, LanguageToolStripMenuItem, SoftToolStripMenuItem, toolStripMenuItem1 });

            //工具栏
            panel1.Dock = DockStyle.Top; panel1.Height = 64;
            Button[] bts = { Uploadbt, DownLoadbt, SaveParabt, Restorebt, Savebt, Importbt, Scopebt };
            string[] btText = { "上传", "下载", "保存参数", "恢复出厂", "保存文件", "导入文件", "示波器" };
            for (int i = 0; i < bts.Length; i++)
            {
                bts[i].Text = btText[i];
                bts[i].SetBounds(8 + i * 84, 6, 80, 26);
                bts[i].Enabled = false;
                panel1.Controls.Add(bts[i]);
            }
            label1.Text = "产品型号"; label2.Text = "软件版本"; label3.Text = "设备地址";
            FormLayout.Pairs(panel1, 3, label1, DriverNametxb, label2, versiontxb, label3, deviceAddrNumerUpd);
            foreach (Control c in new Control[] { label1, DriverNametxb, label2, versiontxb, label3, deviceAddrNumerUpd })
                c.Top += 14;
            DriverNametxb.ReadOnly = true; versiontxb.ReadOnly = true;
            deviceAddrNumerUpd.Minimum = 1; deviceAddrNumerUpd.Maximum = 247; deviceAddrNumerUpd.Value = 1;

            //产品树
            imageList1.Images.Add(new Bitmap(16, 16)); //文件夹
            imageList1.Images.Add(new Bitmap(16, 16)); //文件
            treeView1.Dock = DockStyle.Fill;
            label4.Text = "产品列表"; label4.Dock = DockStyle.Top;
            splitContainer1.Panel1.Controls.AddRange(new Control[] { treeView1, label4 });
            treeView1.AfterSelect += treeView1_AfterSelect;

            //参数表格
            string[] headers = { "地址", "功能", "数值", "默认值", "单位", "最小值", "最大值", "读写", "备注" };
            foreach (string h in headers)
                dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = h, ReadOnly = h != "数值", SortMode = DataGridViewColumnSortMode.NotSortable });
            dataGridView1.Columns[1].Width = 180;
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.CellEndEdit += dataGridView1_CellEndEdit;
            panel3.Dock = DockStyle.Bottom; panel3.Height = 34;
            label5.Text = "参数列表"; label5.SetBounds(8, 10, 100, 20);
            ReadSinglebt.Text = "读取"; ReadSinglebt.SetBounds(120, 4, 80, 26);
            WriteSinglebt.Text = "写入"; WriteSinglebt.SetBounds(210, 4, 80, 26);
            ReadSinglebt.Enabled = false; WriteSinglebt.Enabled = false;
            panel3.Controls.AddRange(new Control[] { label5, ReadSinglebt, WriteSinglebt });
            splitContainer1.Panel2.Controls.AddRange(new Control[] { dataGridView1, panel3 });
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel1;

            //通讯日志
            panel2.Dock = DockStyle.Bottom; panel2.Height = 130;
            ShowMsgtxb.Multiline = true; ShowMsgtxb.MaxLength = int.MaxValue; ShowMsgtxb.ScrollBars = ScrollBars.Vertical; ShowMsgtxb.Dock = DockStyle.Fill;
            label6.Text = "通讯信息"; label6.Dock = DockStyle.Top;
            panel2.Controls.AddRange(new Control[] { ShowMsgtxb, label6 });

            menuStrip1.Dock = DockStyle.Top;
            Controls.AddRange(new Control[] { splitContainer1, panel2, panel1, menuStrip1 });
            splitContainer1.SplitterDistance = 200;
            MainMenuStrip = menuStrip1;

            Load += SetParameter_Load;
            FormClosing += SetParameter_FormClosing;
            Conntool.Click += (s, e) => CommunicationSetting.CommunicationHandle.Show();
            AddfileToolStripMenuItem.Click += (s, e) => UserContrlHandle.userHandle.xmlInit();
            SportControlToolStripMenuItem.Click += (s, e) => { UserContrlHandle.userHandle.MotionCtrlInit(); SportControl.sportControlHandle.Show(); };
            ScopeToolStripMenuItem.Click += Scopebt_Click;
            Scopebt.Click += Scopebt_Click;
            StatusToolStripMenuItem.Click += (s, e) => { UserContrlHandle.userHandle.MonitorFormInit(); MonitorForm.MonitorHandle.Show(); };
            calcToolStripMenuItem.Click += (s, e) => { UserContrlHandle.userHandle.CalcLangInit(); calc.calcHandle.Show(); };
            ParaCompareToolStripMenuItem.Click += (s, e) => { UserContrlHandle.userHandle.CompareFileLangInit(); CommunicationTraffic.trafficHandle.Show(); };
            toolStripMenuItem4.Click += (s, e) => UserContrlHandle.userHandle.ReadPdfStream();
            AdministratorToolStripMenuItem.Click += AdministratorToolStripMenuItem_Click;
            CNToolStripMenuItem.Click += (s, e) => SwitchLanguage(UserContrlHandle.MultyLanguage.Language_CHN);
            TcToolStripMenuItem.Click += (s, e) => SwitchLanguage(UserContrlHandle.MultyLanguage.Language_TW);
            EnToolStripMenuItem.Click += (s, e) => SwitchLanguage(UserContrlHandle.MultyLanguage.Language_EN);
            KrToolStripMenuItem.Click += (s, e) => SwitchLanguage(UserContrlHandle.MultyLanguage.Language_KOREAN);
            Uploadbt.Click += (s, e) => ReadAll();
            DownLoadbt.Click += (s, e) => ModbusRW.modbusRWcs.DowmloadWriteAllReg();
            SaveParabt.Click += (s, e) => ModbusRW.modbusRWcs.WriteRegister(UserContrlHandle.SpecialFunConfig.SaveMdbusAddr, 1);
            Restorebt.Click += (s, e) => { ModbusRW.modbusRWcs.WriteRegister(UserContrlHandle.SpecialFunConfig.ResetMdbusAddr, 1); ReadAll(); };
            ReadSinglebt.Click += ReadSinglebt_Click;
            WriteSinglebt.Click += WriteSinglebt_Click;
            Savebt.Click += Savebt_Click;
            Importbt.Click += Importbt_Click;
        }

        private void SetParameter_Load(object sender, EventArgs e)
        {
            FormConfig.formConfig.LoadParameter();
            UserContrlHandle.userHandle.ForlderCtrl();
            ModbusRW.modbusRWcs.EnablePara(false);
        }

        /// <summary>
        /// Settings are saved, then each open transport is closed; sockClient is null-checked
        /// because it is not always created.
        /// </summary>
        private void SetParameter_FormClosing(object sender, FormClosingEventArgs e)
        {
            FormConfig.formConfig.SaveParameter();
            if (ModbusRW.sp.IsOpen)
                ModbusRW.modbusRWcs.CloseRTU();
            if (ModbusRW.sockClient != null && ModbusRW.sockClient.Connected)
                ModbusRW.modbusRWcs.CloseTCP();
        }

        //切换产品文件前隐藏由旧文件生成的窗口
        public void SwitchXmlFormShow()
        {
            if (SportControl.sportControlHandle.Visible)
                SportControl.sportControlHandle.Hide();
            if (ScopeHandle.scopeform.Visible)
                ScopeHandle.scopeform.Hide();
            if (MonitorForm.MonitorHandle.Visible)
                MonitorForm.MonitorHandle.Hide();
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Root nodes only supply the folder part of the path and load nothing; file RS400
            // under folder RS gives StartupPath\XmlFile\RS\RS400.xml.
            if (e.Node.Parent == null)
                return;
            currentPath = Application.StartupPath + "\\XmlFile\\" + e.Node.Parent.Text + "\\" + e.Node.Text + ".xml";
            UserContrlHandle.userHandle.treexmlInit(currentPath);
        }

        /// <summary>
        /// The language is persisted at once, then the current product file is reloaded so its
        /// texts appear in that language.
        /// </summary>
        private void SwitchLanguage(int language)
        {
            UserContrlHandle.SpecialFunConfig.Language = language;
            FormConfig.formConfig.SaveParameter();
            UserContrlHandle.userHandle.treexmlInit(currentPath);
        }

        private void Scopebt_Click(object sender, EventArgs e)
        {
            UserContrlHandle.userHandle.ScopeInit();
            ScopePaint.ScopePaintHandle.DrawScope();
            ScopeHandle.scopeform.Show();
        }

        private void AdministratorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (new AdministratorEnter().ShowDialog() == DialogResult.OK)
                UserContrlHandle.userHandle.SavePicStream();
        }

        private void ReadAll()
        {
            // Task_ReadAllReg runs on a thread-pool task so the window keeps handling messages;
            // its log text reaches the UI through MsgTextBox.
            rdAllReg_Task = new Task(ModbusRW.modbusRWcs.Task_ReadAllReg);
            rdAllReg_Task.Start();
        }

        //表格第 r 行的显示值写入 MbData，返回寄存器地址；空行或非数值返回 -1
        private int RowToMbData(int r)
        {
            DataGridViewRow row = dataGridView1.Rows[r];
            int addr;
            long value;
            string text = Convert.ToString(row.Cells[2].Value);
            // Combo cells hold text with a leading number; only the part before the first '-' is
            // parsed, so 2-Run gives 2.
            if (row.Cells[2] is DataGridViewComboBoxCell)
                text = text.Split('-')[0];
            if (!int.TryParse(Convert.ToString(row.Cells[0].Value), out addr) || !long.TryParse(text, out value))
                return -1;
            string type = Convert.ToString(row.Cells[8].Value);
            if (row.Cells[2] is DataGridViewComboBoxCell && row.Tag != null && !row.Tag.Equals(""))
            {
                //位段："bit" 或 "bit-count"
                string[] bits = row.Tag.ToString().Split('-');
                // A Tag of 4-3 means start bit 4 and width 3, so mask (1 << 3) - 1 = 7 is passed
                // along with the current word; a Tag of 4 alone gives width 1 and mask 1.
                int cnt = bits.Length > 1 ? Convert.ToInt32(bits[1]) : 1;
                ModbusRW.MbData[addr] = (ushort)ModbusRW.setbit_Rseries(ModbusRW.MbData[addr], Convert.ToInt32(bits[0]), (int)value, (1 << cnt) - 1);
            }
            else if (type == "UInt32" || type == "int32")
            {
                // 32-bit values span two registers, low word first: 70000 stores 4464 at addr and
                // 1 at addr + 1, and -1 stores 0xFFFF in both.
                ModbusRW.MbData[addr] = (ushort)(value & 0xffff);
                ModbusRW.MbData[addr + 1] = (ushort)(value >> 16 & 0xffff);
            }
            else
            {
                ModbusRW.MbData[addr] = (ushort)value;
            }
            return addr;
        }

        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Only value-column edits update MbData, and nothing is sent to the device here.
            if (e.ColumnIndex == 2)
                RowToMbData(e.RowIndex);
        }

        private void WriteSinglebt_Click(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentRow == null)
                return;
            int addr = RowToMbData(dataGridView1.CurrentRow.Index);
            if (addr < 0)
                return;
            string type = Convert.ToString(dataGridView1.CurrentRow.Cells[8].Value);
            // 32-bit rows go out as one multiple-register write of both words, low word first; the
            // short casts keep the bit patterns unchanged.
            if (type == "UInt32" || type == "int32")
                ModbusRW.modbusRWcs.MultyWrite(addr, FormConfig.MultyFlag, new short[] { (short)ModbusRW.MbData[addr], (short)ModbusRW.MbData[addr + 1] });
            else
                ModbusRW.modbusRWcs.WriteRegister(addr, ModbusRW.MbData[addr]);
        }

        private void ReadSinglebt_Click(object sender, EventArgs e)
        {
            int addr;
            ushort[] buf = new ushort[2];
            if (dataGridView1.CurrentRow == null || !int.TryParse(Convert.ToString(dataGridView1.CurrentRow.Cells[0].Value), out addr))
                return;
            // Two registers are always read, so a 32-bit parameter gets both halves; on failure
            // MbData is left as it was.
            if (ModbusRW.modbusRWcs.ReadRegister(addr, 2, buf) != ModbusRW.SUCCESS)
                return;
            ModbusRW.MbData[addr] = buf[0];
            ModbusRW.MbData[addr + 1] = buf[1];
            ModbusRW.modbusRWcs.Task_ReadAllReg_UpdateForm();
        }

        //保存参数文件：每个寄存器一行 "功能@产品型号:P[地址]=数值"，与 ModbusRW.ImportFile 的格式相同
        private void Savebt_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "参数文件(*.txt)|*.txt";
            sfd.FileName = DriverNametxb.Text;
            if (sfd.ShowDialog() != DialogResult.OK)
                return;
            using (StreamWriter sw = new StreamWriter(sfd.FileName, false, Encoding.Default))
            {
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    int addr;
                    if (!int.TryParse(Convert.ToString(row.Cells[0].Value), out addr))
                        continue;
                    string head = row.Cells[1].Value + "@" + DriverNametxb.Text + ":P[";
                    sw.WriteLine(head + addr + "]=" + ModbusRW.MbData[addr]);
                    string type = Convert.ToString(row.Cells[8].Value);
                    // A 32-bit row at 100 produces two lines: P[100] with the low word and P[101]
                    // with the high word.
                    if (type == "UInt32" || type == "int32")
                        sw.WriteLine(head + (addr + 1) + "]=" + ModbusRW.MbData[addr + 1]);
                }
            }
        }

        private void Importbt_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "参数文件(*.txt)|*.txt";
            if (ofd.ShowDialog() == DialogResult.OK)
                ModbusRW.modbusRWcs.ImportFile(ofd.FileName);
        }
    }

    /// <summary>
    /// 通讯日志：通讯在工作线程上进行，写入的文字转到日志框所在的界面线程上添加。
    /// </summary>
    public class MsgTextBox : TextBox
    {
        /// <summary>
        /// Hides TextBox.AppendText, so only calls made through a MsgTextBox reference are
        /// marshalled. Calls from other threads are queued with BeginInvoke, so the worker does not
        /// wait for the UI thread.
        /// </summary>
        public new void AppendText(string text)
        {
            if (InvokeRequired)
                BeginInvoke(new Action<string>(base.AppendText), text);
            else
                base.AppendText(text);
        }
    }
}

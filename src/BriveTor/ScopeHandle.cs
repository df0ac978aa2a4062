/*
 * Builds the oscilloscope window: a chart filling the left, a right-hand panel with channel and
 * sampling settings and a read-only four-column table, and a menu whose items call
 * ScopePaint.ScopePaintHandle. Single sampling runs on the UI thread, but continuous sampling
 * starts a background thread, so the chart marshals its axis and redraw calls.
 */
using BriveTor.Code;
using MainPanel;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ZedGraph;
using Label = System.Windows.Forms.Label;

namespace BriveTor
{
    /// <summary>
    /// 示波器界面：电流阶跃、单次/连续采样 (ScopePaint)，通道与参数表由产品文件配置 (ScopeInit)。
    /// </summary>
    public class ScopeHandle : Form
    {
        public static ScopeHandle scopeform;

        public MenuStrip menuStrip1;
        public ToolStripMenuItem CurrentStepToolStripMenuItem, SingleSamToolStripMenuItem, CircleSamToolStripMenuItem, StopSamToolStripMenuItem, ShortCutToolStripMenuItem;
        public ScopeGraph ScopeZgp;
        public GroupBox groupBox1, groupBox2;
        public ComboBox comboBox1, comboBox2;
        public NumericUpDown SamNumUpd, numericUpDown1, numericUpDown2;
        public Label label1, label2, label3, label4, label5;
        public DataGridView dataGridView1;

        public ScopeHandle()
        {
            InitializeComponent();
            scopeform = this;
        }

        private void InitializeComponent()
        {
            FormLayout.Create(this);
            FormLayout.HideOnClose(this);
            Text = "示波器";
            ClientSize = new Size(1000, 640);

            CurrentStepToolStripMenuItem.Text = "电流阶跃"; SingleSamToolStripMenuItem.Text = "单次采样"; CircleSamToolStripMenuItem.Text = "连续采样";
            StopSamToolStripMenuItem.Text = "停止采样"; ShortCutToolStripMenuItem.Text = "快捷键";
            menuStrip1.Items.AddRange(new ToolStripItem[] { CurrentStepToolStripMenuItem, SingleSamToolStripMenuItem, CircleSamToolStripMenuItem, StopSamToolStripMenuItem, ShortCutToolStripMenuItem });

            Panel side = new Panel { Dock = DockStyle.Right, Width = 300 };
            groupBox1.Text = "通道"; groupBox1.SetBounds(4, 4, 292, 84);
            label1.Text = "通道1"; label2.Text = "通道2";
            FormLayout.Pairs(groupBox1, 1, label1, comboBox1, label2, comboBox2);
            groupBox2.Text = "采样"; groupBox2.SetBounds(4, 92, 292, 112);
            label3.Text = "间隔(ms)"; label4.Text = "采样分频"; label5.Text = "采样点数";
            FormLayout.Pairs(groupBox2, 1, label3, numericUpDown1, label4, numericUpDown2, label5, SamNumUpd);
            numericUpDown1.Maximum = 10000;
            numericUpDown2.Minimum = 1; numericUpDown2.Maximum = 1000;
            SamNumUpd.Maximum = 10000;
            comboBox1.Enabled = false; comboBox2.Enabled = false;
            foreach (string h in new[] { "地址", "名称", "数值", "单位" })
                dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = h, ReadOnly = true, SortMode = DataGridViewColumnSortMode.NotSortable });
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.SetBounds(4, 210, 292, 420);
            side.Controls.AddRange(new Control[] { groupBox1, groupBox2, dataGridView1 });
            ScopeZgp.Dock = DockStyle.Fill;
            menuStrip1.Dock = DockStyle.Top;
            Controls.AddRange(new Control[] { ScopeZgp, side, menuStrip1 });
            MainMenuStrip = menuStrip1;

            CurrentStepToolStripMenuItem.Click += (s, e) => ScopePaint.ScopePaintHandle.CurrentStep();
            SingleSamToolStripMenuItem.Click += (s, e) => { ScopePaint.MultiplySample = false; ScopePaint.ScopePaintHandle.SampleSet(); };
            CircleSamToolStripMenuItem.Click += (s, e) => { ScopePaint.MultiplySample = true; new Thread(ScopePaint.ScopePaintHandle.SampleSet) { IsBackground = true }.Start(); };
            StopSamToolStripMenuItem.Click += (s, e) => ScopePaint.Sampleflag = false;
            numericUpDown2.ValueChanged += (s, e) => ScopePaint.ScopePaintHandle.SetSampleRate();
        }
    }

    /// <summary>
    /// 示波器图表：连续采样在工作线程上绘图，坐标计算与刷新转到图表所在的界面线程上进行。
    /// </summary>
    public class ScopeGraph : ZedGraphControl
    {
        public override void AxisChange()
        {
            // Invoke, unlike BeginInvoke, blocks the sampling thread until the UI thread has
            // finished, so the next drawing step sees the updated axes.
            if (InvokeRequired)
                Invoke(new Action(() => base.AxisChange()));
            else
                base.AxisChange();
        }

        public override void Refresh()
        {
            if (InvokeRequired)
                Invoke(new Action(() => base.Refresh()));
            else
                base.Refresh();
        }
    }
}

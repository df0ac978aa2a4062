/*
 * Tests the status monitor window, which shows live register values while connected. The
 * constructor resets the drive, connects over TCP and opens the monitor from the menu. Each test
 * then changes App.Drive registers and waits until the monitor's own refresh shows them in the
 * value grid, the alarm grid or the input/output lamps. The clear and alarm buttons are checked by
 * the register they write.
 */
using MainPanel;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BriveTor.Tests
{
    public class MonitorTests
    {
        MonitorForm monitor;

        public MonitorTests()
        {
            App.Start();
            monitor = MonitorForm.MonitorHandle;
            App.LoadProduct("RS", "RS400");
            App.Drive.Reset();
            App.ConnectTcp();
            App.Ui(() => App.Main.StatusToolStripMenuItem.PerformClick());
        }

        DataGridViewRow Row(DataGridView grid, string name)
        {
            // The value grid keeps names in column 1 and the alarm grid in column 0. First throws
            // when no row has the name.
            return App.Ui(() => grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[grid == monitor.dataGridView1 ? 1 : 0].Value.Equals(name)));
        }

        bool Marked(string alarm)
        {
            DataGridViewRow row = Row(monitor.dataGridView2, alarm);
            // An alarm counts as marked when its row's background is red.
            return App.Ui(() => row.DefaultCellStyle.BackColor == Color.Red);
        }

        Color Lamp(string name)
        {
            // Lamps are found by control name, such as "IN3", inside the I/O group box.
            return App.Ui(() => monitor.Iostategbx.Controls[name].BackColor);
        }

        [Fact]
        public void TableShowsLiveValuesByType()
        {
            // 0x10000 - 300 = 65236, which as a signed 16-bit value shows as -300.
            App.Drive[150] = 0x10000 - 300;
            // 100000 is split low word first: 34464 in register 152 and 1 in register 153.
            App.Drive[152] = 100000 & 0xffff;
            App.Drive[153] = 100000 >> 16;
            DataGridViewRow speed = Row(monitor.dataGridView1, "电机转速"), position = Row(monitor.dataGridView1, "累计位置"), bus = Row(monitor.dataGridView1, "母线电压");
            App.WaitFor(() => "-300".Equals(speed.Cells[2].Value) && "100000".Equals(position.Cells[2].Value));
            App.Drive[151] = 320;
            App.WaitFor(() => "320".Equals(bus.Cells[2].Value));
            Assert.Equal("IN1-IN8 有效,OUT1-OUT4 有效", App.Ui(() => monitor.label1.Text));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void AlarmRowsFollowBitOrCode()
        {
            App.Drive[160] = 2;
            // Register 160 is read bit by bit: value 2 sets bit 1, which marks only "过压".
            App.WaitFor(() => Marked("过压"));
            Assert.False(Marked("过流"));
            App.Drive[160] = 0;
            App.WaitFor(() => !Marked("过压"));
            // Register 161 is read as a code, so the value 3 marks "编码器故障".
            App.Drive[161] = 3;
            App.WaitFor(() => Marked("编码器故障"));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void InputAndOutputBitsLightLamps()
        {
            // Bit 2 lights IN3 because IN1 is bit 0. Register 155 = 1 lights OUT1.
            App.Drive[154] = 1 << 2;
            App.Drive[155] = 1;
            App.WaitFor(() => Lamp("IN3") == Color.Lime && Lamp("OUT1") == Color.Lime);
            Assert.Equal(Color.Gray, Lamp("IN1"));
            // 12 lamps match IN1-IN8 and OUT1-OUT4; the group box holds one more control that is
            // not a lamp.
            Assert.Equal(12, App.Ui(() => monitor.Iostategbx.Controls.Count) - 1);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void ClearButtonZeroesItsRegister()
        {
            App.Drive[156] = 9;
            DataGridViewRow row = Row(monitor.dataGridView1, "过载次数");
            App.WaitFor(() => "9".Equals(row.Cells[2].Value));
            Assert.True(App.Ui(() => monitor.dataGridView1.Columns[3].Visible));
            // Column 3 holds the clear buttons; the content click on this row must write 0 to its
            // register.
            App.Raise(monitor.dataGridView1, "OnCellContentClick", new DataGridViewCellEventArgs(3, row.Index));
            Assert.Equal(0, App.Drive[156]);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void AlarmButtonWritesItsValue()
        {
            App.Ui(() => monitor.CurrentAlarmBt.PerformClick());
            Assert.Equal(1, App.Drive[162]);
            Assert.Empty(App.Errors);
        }
    }
}

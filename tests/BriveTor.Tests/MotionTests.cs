/*
 * Tests the motion control window and the T-series panel, which show drive registers in text
 * boxes, combo boxes, radio buttons and command buttons and write user changes back. The
 * constructor resets the drive and connects over TCP. A test sets registers, opens the window and
 * waits for the refresh, then simulates focus, typing, Enter, selection or clicks and checks
 * App.Drive. The T-series tests load the T60 product instead, which brings up that panel.
 */
using BriveTor;
using MainPanel;
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace BriveTor.Tests
{
    public class MotionTests
    {
        SportControl motion;

        public MotionTests()
        {
            App.Start();
            motion = SportControl.sportControlHandle;
            App.LoadProduct("RS", "RS400");
            App.Drive.Reset();
            App.ConnectTcp();
        }

        //打开运动控制窗口 (菜单)，等读全部后的刷新
        void OpenMotion()
        {
            App.Ui(() => App.Main.SportControlToolStripMenuItem.PerformClick());
            // textBox1 shows register 20, so once it matches the drive the read has refreshed the
            // window.
            App.WaitFor(() => motion.Visible && motion.textBox1.Text == App.Drive[20].ToString());
        }

        void Enter(TextBox tb, string text)
        {
            // Focus, text and then an Enter key-up follow the order a user's typing causes, and
            // the write happens on the Enter.
            App.Raise(tb, "OnGotFocus", EventArgs.Empty);
            App.Ui(() => tb.Text = text);
            App.Raise(tb, "OnKeyUp", new KeyEventArgs(Keys.Enter));
        }

        [Fact]
        public void MotionWindowShowsDriveValues()
        {
            App.Drive[20] = 123;
            App.Drive[22] = 70000 & 0xffff;
            App.Drive[23] = 70000 >> 16;
            App.Drive[70] = 2;
            App.Drive[35] = 55;
            OpenMotion();
            Assert.Equal("tbx_0", App.Ui(() => motion.textBox1.Name));
            Assert.Equal("点动速度", App.Ui(() => motion.label5.Text));
            // textBox3 joins registers 22 (low) and 23 (high): 4464 + 1 × 65536 = 70000.
            Assert.Equal("70000", App.Ui(() => motion.textBox3.Text));
            // Register 70 = 2 selects the "2-往返运行" entry.
            Assert.Equal("2-往返运行", App.Ui(() => motion.comboBox1.Text));
            Assert.False(App.Ui(() => motion.textBox66.Enabled));
            // tabPage8 is removed from the tab control for this product, not only hidden.
            Assert.False(App.Ui(() => motion.tabControl1.TabPages.Contains(motion.tabPage8)));
            App.Ui(() => motion.tabControl1.SelectedTab = motion.tabPage2);
            // Register 35 is shown on tabPage2, so that tab is selected before reading textBox9.
            Assert.Equal("55", App.Ui(() => motion.textBox9.Text));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void EnterInTextBoxWritesRegister()
        {
            OpenMotion();
            Enter(motion.textBox2, "456");
            Assert.Equal(456, App.Drive[21]);
            Enter(motion.textBox3, "80000");
            Assert.Equal(new ushort[] { 80000 & 0xffff, 80000 >> 16 }, App.Drive.Read(22, 2));
            Enter(motion.textBox2, "-5");
            // -5 is written as 0x10000 - 5 = 65531.
            Assert.Equal(0x10000 - 5, App.Drive[21]);
            //不是数字：改回 0
            Enter(motion.textBox2, "-");
            Assert.Equal("0", App.Ui(() => motion.textBox2.Text));
            //清空后离开：不写入
            int kept = App.Drive[21];
            App.Raise(motion.textBox2, "OnGotFocus", EventArgs.Empty);
            App.Ui(() => motion.textBox2.Text = "");
            // Leaving an emptied box must not write, so register 21 keeps its last value.
            App.Raise(motion.textBox2, "OnLostFocus", EventArgs.Empty);
            Assert.Equal(kept, App.Drive[21]);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void ComboChoiceWritesItsNumber()
        {
            OpenMotion();
            App.Ui(() => motion.comboBox2.SelectedIndex = 1);
            App.Raise(motion.comboBox2, "OnSelectionChangeCommitted", EventArgs.Empty);
            // Choosing entry 1 writes 1 to register 71.
            Assert.Equal(1, App.Drive[71]);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void PolarityButtonFlipsBitOfFunctionRegister()
        {
            App.Drive[72] = 3;
            OpenMotion();
            App.Ui(() => motion.tabControl1.SelectedTab = motion.tabPage1);
            // Register 72 = 3 selects "3-正向限位".
            Assert.Equal("3-正向限位", App.Ui(() => motion.comboBox5.Text));
            Assert.False(App.Ui(() => motion.button7.Visible));
            App.Ui(() => motion.button5.PerformClick());
            // button5 toggles bit 8: 3 | 0x100 = 0x103. The button turns lime while the bit is
            // set, and a second click clears it back to 3.
            Assert.Equal(0x103, App.Drive[72]);
            Assert.Equal(Color.Lime, App.Ui(() => motion.button5.BackColor));
            App.Ui(() => motion.button5.PerformClick());
            Assert.Equal(3, App.Drive[72]);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void CommandButtonWritesAndSwapsCaption()
        {
            OpenMotion();
            Assert.Equal("伺服使能", App.Ui(() => motion.button1.Text));
            App.Ui(() => motion.button1.PerformClick());
            // The first click writes 1 to register 75 and swaps the caption to "伺服关闭".
            Assert.Equal(1, App.Drive[75]);
            Assert.Equal("伺服关闭", App.Ui(() => motion.button1.Text));
            App.Ui(() => motion.button1.PerformClick());
            Assert.Equal("伺服使能", App.Ui(() => motion.button1.Text));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void TSeriesPanelShowsValuesPerTab()
        {
            App.Drive[1] = 7;
            // 2 | 1 << 2 = 6: the low bits give 2 for the baud rate combo and bit 2 gives 1 for
            // the parity combo.
            App.Drive[3] = 2 | 1 << 2;
            App.Drive[10] = 2500;
            App.Drive[30] = 321;
            App.Drive[50] = 2;
            App.LoadProduct("T", "T60");
            TSeries ts = TSeries.TSeriesForm;
            // The T-series panel fills itself after loading, so the test waits until register 1's
            // value appears.
            App.WaitFor(() => ts.textBox1.Text == "7");
            Assert.Equal("2-38400", App.Ui(() => ts.comboBox1.Text));
            Assert.Equal("1-偶校验", App.Ui(() => ts.comboBox2.Text));
            Assert.Equal("321", App.Ui(() => ts.textBox15.Text));
            // Register 50 = 2 checks the third radio button.
            Assert.True(App.Ui(() => ts.radioButton3.Checked));
            Assert.Equal("2000", App.Ui(() => ts.textBox3.Text));
            App.Ui(() => ts.tabControl1.SelectedTab = ts.tabPage2);
            // textBox3 is shared by the tabs and reloaded for the selected one; on tabPage2 it
            // shows register 10.
            Assert.Equal("2500", App.Ui(() => ts.textBox3.Text));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void TSeriesRadioAndBitFieldComboWriteDrive()
        {
            App.Drive[3] = 2 | 1 << 2;
            App.LoadProduct("T", "T60");
            TSeries ts = TSeries.TSeriesForm;
            App.WaitFor(() => ts.comboBox1.Text == "2-38400");
            App.Ui(() => ts.radioButton2.PerformClick());
            // radioButton2 writes 1 to register 50.
            Assert.Equal(1, App.Drive[50]);
            App.Ui(() => ts.comboBox1.SelectedIndex = 3);
            App.Raise(ts.comboBox1, "OnSelectionChangeCommitted", EventArgs.Empty);
            // Picking entry 3 changes only the low bit field: 3 | 1 << 2 = 7, so bit 2 is kept.
            Assert.Equal(3 | 1 << 2, App.Drive[3]);
            App.Ui(() => ts.button1.PerformClick());
            // button1 writes 1 to register 40 and swaps its caption to "电机释放".
            Assert.Equal(1, App.Drive[40]);
            Assert.Equal("电机释放", App.Ui(() => ts.button1.Text));
            Assert.Empty(App.Errors);
        }
    }
}

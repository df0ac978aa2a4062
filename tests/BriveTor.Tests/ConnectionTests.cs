/*
 * Tests the main window's connection, read, write, download, save, restore and file import paths
 * end to end against the App.Drive register store, over Modbus TCP or RTU. Each test first runs
 * the constructor, so every register value a test sets before connecting or reading is what the
 * grid later shows. A test sets registers, presses main-window buttons inside App.Ui, then checks
 * grid cells, the Tx/Rx frames in App.Log, and that App.Errors stayed empty.
 */
using MainPanel;
using MainPanel.Code;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace BriveTor.Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// The main register table; column 1 holds the parameter name and column 2 its shown value.
        /// </summary>
        DataGridView grid;

        public ConnectionTests()
        {
            // App.Start must run before App.Main is read on the next line.
            App.Start();
            grid = App.Main.dataGridView1;
            App.LoadProduct("RS", "RS400");
            // Resetting the drive gives every test the same register values, which the expected
            // cells in the tests depend on.
            App.Drive.Reset();
            // Clearing the message box keeps a WaitFor on its text from matching a message left by
            // an earlier test.
            App.Ui(() => App.Main.ShowMsgtxb.Clear());
        }

        object Cell(int row)
        {
            // Grid cells are read through App.Ui so the access happens on the UI thread.
            return App.Ui(() => grid.Rows[row].Cells[2].Value);
        }

        //在表格中编辑数值 (与用户输入后离开单元格相同)
        void Edit(int row, string value)
        {
            App.Ui(() =>
            {
                // Making the edited cell current also makes its row the one the write button acts
                // on: Edit(2, "777") then WriteSinglebt reaches register 2.
                grid.CurrentCell = grid.Rows[row].Cells[2];
                grid.Rows[row].Cells[2].Value = value;
            });
            // Column 2 and the row are passed so the grid's end-edit handler sees the same cell
            // the user would have left.
            App.Raise(grid, "OnCellEndEdit", new DataGridViewCellEventArgs(2, row));
        }

        [Fact]
        public void TcpConnectAndReadAllShowsDriveValues()
        {
            // 2 << 4 = 0x20, so register 1 holds only the bit field and row 1 shows "2-中".
            App.Drive[1] = 2 << 4; //滤波等级位段 (bit 4-5) = 2
            App.ConnectTcp();
            // A successful TCP connect enables upload and scope, and the connect button's caption
            // switches to "断开" (disconnect).
            Assert.True(App.Ui(() => App.Main.Uploadbt.Enabled && App.Main.Scopebt.Enabled));
            Assert.Equal("断开", App.Ui(() => CommunicationSetting.CommunicationHandle.IPConbt.Text));
            App.ReadAll();
            Assert.Equal("1-速度模式", Cell(0));
            Assert.Equal("2-中", Cell(1));
            Assert.Equal("-", Cell(4));
            // 131072 is 0x20000, a 32-bit value whose high word 2 sits in register 6, so row 6
            // already shows register 7.
            Assert.Equal("131072", Cell(5));
            Assert.Equal("-100", Cell(6));
            Assert.Equal("100", App.Ui(() => App.Main.versiontxb.Text));
            // In Modbus TCP a frame begins with the transaction identifier, whose first byte is 00
            // here; RTU frames begin with the slave address instead.
            Assert.Contains("Tx:00 ", App.Log);
            Assert.Contains("Rx:00 ", App.Log);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void RtuConnectAndReadAllShowsDriveValues()
        {
            App.Drive[2] = 1234;
            App.ConnectRtu();
            Assert.Equal("关闭串口", App.Ui(() => CommunicationSetting.CommunicationHandle.OpenPortbt.Text));
            App.ReadAll();
            Assert.Equal("1234", Cell(2));
            // A Modbus RTU read of holding registers: slave 01, function 03, start 0, count 0x64 =
            // 100, so ReadAll fetches one block from address 0. The trailing space stops the match
            // before the CRC bytes.
            Assert.Contains("Tx:01 03 00 00 00 64 ", App.Log);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void WriteSingleFromGridReachesDrive()
        {
            App.ConnectTcp();
            App.ReadAll();
            App.Drive[1] = 0x0101;
            // No cell was chosen, so the current row is still row 0 and its value stays "1-速度模式".
            App.Ui(() => App.Main.ReadSinglebt.PerformClick());
            Assert.Equal("1-速度模式", Cell(0));
            App.Ui(() => { grid.CurrentCell = grid.Rows[1].Cells[0]; App.Main.ReadSinglebt.PerformClick(); });
            // 0x0101 has bits 4-5 clear, so row 1 reads "0-关闭" even though the register is not
            // zero.
            Assert.Equal("0-关闭", Cell(1));

            Edit(2, "777");
            App.Ui(() => App.Main.WriteSinglebt.PerformClick());
            Assert.Equal(777, App.Drive[2]);
            Edit(5, "200000");
            App.Ui(() => App.Main.WriteSinglebt.PerformClick());
            // 200000 is split low word first: 200000 & 0xffff = 3392 goes to register 5 and 200000
            // >> 16 = 3 goes to register 6.
            Assert.Equal(new ushort[] { 200000 & 0xffff, 200000 >> 16 }, App.Drive.Read(5, 2));
            //位段只改 bit 4-5，其余位保留
            Edit(1, "3-高");
            App.Ui(() => App.Main.WriteSinglebt.PerformClick());
            // 0x0101 with bits 4-5 set to 3 (0x30) gives 0x0131.
            Assert.Equal(0x0131, App.Drive[1]);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void DownloadSendsEditsAndSaves()
        {
            App.ConnectTcp();
            App.ReadAll();
            Edit(3, "4321");
            Edit(6, "-5");
            // The progress form is looked up in the same UI call as the click, while it is still
            // open. Single fails if no such form or more than one is open.
            ProgressBarHandle progress = App.Ui(() => { App.Main.DownLoadbt.PerformClick(); return Application.OpenForms.OfType<ProgressBarHandle>().Single(); });
            App.WaitFor(() => App.Main.ShowMsgtxb.Text.Contains("下载完成,保存成功"), 30000);
            //下载结束后进度窗口已关闭
            Assert.True(App.Ui(() => progress.IsDisposed && !progress.Visible));
            Assert.Equal(4321, App.Drive[3]);
            // -5 is stored as the 16-bit two's complement 0x10000 - 5 = 0xfffb. Row 6 maps to
            // register 7 because row 5 takes registers 5 and 6.
            Assert.Equal(0xfffb, App.Drive[7]);
            // The last frame sent must be the Modbus write of register 0x64 = 100 with value 1
            // (unit 01, function 06), so the save comes after every parameter write. EndsWith
            // skips the TCP header bytes in front of it.
            Assert.EndsWith("01 06 00 64 00 01 ", App.Log.Replace("\r\n", "|").Split('|').Last(l => l.Contains("Tx:")));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void SaveAndRestoreWriteTheirRegisters()
        {
            App.ConnectRtu();
            App.Ui(() => App.Main.SaveParabt.PerformClick());
            // Save sends the same single-register write of 1 to register 100 that ends a download.
            Assert.Contains("Tx:01 06 00 64 00 01 ", App.Log);
            App.Drive[2] = 999;
            App.ReadAll();
            Assert.Equal("999", Cell(2));
            App.Ui(() => App.Main.Restorebt.PerformClick());
            // Restore runs in the background, so the test waits for row 2 to show 100 again after
            // it was read as 999.
            App.WaitFor(() => "100".Equals(grid.Rows[2].Cells[2].Value));
            Assert.Equal(100, App.Drive[2]);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void SavedFileImportsBackIntoDrive()
        {
            string path = Path.Combine(App.Out, "para-test.txt");
            App.ConnectTcp();
            App.Drive[3] = 555;
            App.ReadAll();
            File.Delete(path);
            // AnswerFile sets the path the next file dialog returns, so Savebt writes to this file
            // without a user.
            App.AnswerFile(path);
            App.Ui(() => App.Main.Savebt.PerformClick());
            string[] lines = File.ReadAllLines(path);
            // Each saved line has the form name@product:P[register]=value.
            Assert.Contains("控制模式@RS400:P[0]=1", lines);
            // 2 is 131072 >> 16, the high word shown in row 5.
            Assert.Contains("每转指令脉冲数@RS400:P[6]=2", lines);
            Assert.Equal(14, lines.Length);

            App.Drive[3] = 1;
            App.AnswerFile(path);
            // Import needs its own queued answer because the earlier one was used by Savebt.
            App.Ui(() => App.Main.Importbt.PerformClick());
            App.WaitFor(() => App.Main.ShowMsgtxb.Text.Contains("下载完成,保存成功"), 30000);
            // Register 3 was changed to 1 after saving, so reading 555 proves the import wrote the
            // file's value back.
            Assert.Equal(555, App.Drive[3]);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void ConnectingWhereNothingListensLogsError()
        {
            App.Disconnect();
            App.Ui(() =>
            {
                App.Main.Conntool.PerformClick();
                // tabPage2 holds the TCP settings. Nothing is expected to listen on port 1 of the
                // loopback address, so the connect fails.
                CommunicationSetting.CommunicationHandle.tabControl1.SelectedTab = CommunicationSetting.CommunicationHandle.tabPage2;
                CommunicationSetting.CommunicationHandle.IpAddrtxb.Text = "127.0.0.1";
                CommunicationSetting.CommunicationHandle.Porttxb.Text = "1";
                CommunicationSetting.CommunicationHandle.IPConbt.PerformClick();
            });
            Assert.EndsWith("通讯错误\r\n", App.Log);
            // After the failed connect, upload stays disabled and the button keeps its "连接"
            // (connect) caption.
            Assert.False(App.Ui(() => App.Main.Uploadbt.Enabled));
            Assert.Equal("连接", App.Ui(() => CommunicationSetting.CommunicationHandle.IPConbt.Text));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void WrongSlaveAddressIsRefused()
        {
            App.ConnectRtu();
            App.ReadAll();
            App.Drive[2] = 4444;
            // The drive answers only its own slave address, so a request sent to address 5 gets no
            // reply and times out.
            App.Ui(() => App.Main.deviceAddrNumerUpd.Value = 5);
            App.Ui(() => App.Main.Uploadbt.PerformClick());
            App.WaitFor(() => App.Main.ShowMsgtxb.Text.EndsWith("通讯超时\r\n"), 20000);
            // The timed-out upload must not have copied 4444 into the grid.
            Assert.NotEqual("4444", Cell(2));

            object before = Cell(2);
            App.ConnectTcp();
            App.Ui(() => App.Main.deviceAddrNumerUpd.Value = 5);
            App.Ui(() => App.Main.Uploadbt.PerformClick());
            // Over TCP the same wrong address ends with a "数据丢失" (data lost) message, not a
            // timeout.
            App.WaitFor(() => App.Main.ShowMsgtxb.Text.Contains("数据丢失"), 20000);
            //读失败：表格不刷新，不报成功
            App.WaitFor(() => SetParameter.rdAllReg_Task.IsCompleted);
            Assert.Equal(before, Cell(2));
            // Only the log after the loss message is searched, because earlier successful reads in
            // this test may have logged success.
            Assert.DoesNotContain("全部参数读取成功", App.Log.Substring(App.Log.IndexOf("数据丢失")));
            Assert.Empty(App.Errors);
            App.Disconnect();
        }

        [Fact]
        public void SilentTcpDeviceTimesOut()
        {
            // Port 0 lets the system pick a free port. The listener accepts the connection but
            // never answers, so the upload has to time out.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            App.ConnectTcp(((IPEndPoint)silent.LocalEndpoint).Port);
            using (Socket accepted = silent.AcceptSocket())
            {
                App.Ui(() => App.Main.Uploadbt.PerformClick());
                // The 5000 ms limit checks that the timeout is reached in that time.
                App.WaitFor(() => App.Main.ShowMsgtxb.Text.EndsWith("通讯超时\r\n"), 5000);
                App.Disconnect();
            }
            silent.Stop();
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void UnpluggedSerialLineEndsWritesWithError()
        {
            // A second drive on its own serial device name is created so that it can be killed
            // without affecting App.Drive.
            Drive unplugged = new Drive(Path.Combine(App.Out, "XmlFile/RS/RS400.xml"), "ttyBriveTorUnplugged");
            try
            {
                App.ConnectRtu(unplugged.Pty);
                // Killing the drive leaves the serial line open with no responder, so later writes
                // time out.
                unplugged.Kill();
                App.Ui(() => App.Main.SaveParabt.PerformClick());
                Assert.EndsWith("通讯超时\r\n", App.Log);
                // After the timeout the Modbus status is back to MB_FREE, and the download that
                // follows still runs and ends with "下载中断,保存失败!".
                Assert.Equal((int)ModbusRW.MB_STATUS.MB_FREE, ModbusRW.mb_status);
                App.Ui(() => App.Main.DownLoadbt.PerformClick());
                App.WaitFor(() => App.Main.ShowMsgtxb.Text.EndsWith("下载中断,保存失败!\r\n"));
            }
            finally
            {
                App.Disconnect();
                // The device path is deleted in finally so a failed assert does not leave it for
                // the next run.
                File.Delete(unplugged.Pty);
            }
            Assert.Empty(App.Errors);
        }
    }
}

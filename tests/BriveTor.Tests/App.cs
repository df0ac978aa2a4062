/*
 * Hosts the application for the tests. The main window runs on its own STA thread, while a python
 * drive stub serves a pseudo-terminal and Modbus TCP. Start writes a settings file pointing at the
 * stub before building the window. Helpers that touch controls go through Invoke on the UI thread.
 * A background loop records and closes message boxes, and feeds queued answers to file and
 * administrator dialogs. Drive lets tests read or set the stub's registers directly.
 */
using BriveTor;
using MainPanel;
using MainPanel.Code;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]

namespace BriveTor.Tests
{
    /// <summary>
    /// 测试宿主：主界面运行在自己的 STA 线程上，驱动器替身 stubs/drive.py 由测试启动。
    /// 消息框被记录后关闭，界面线程上的异常被记录，测试不会停在对话框上。
    /// </summary>
    static class App
    {
        /// <summary>
        /// Output folder without a trailing slash, so the paths built from it have single
        /// separators.
        /// </summary>
        public static readonly string Out = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        /// <summary>
        /// Repository root, five levels above the output folder; Drive finds stubs/drive.py there.
        /// </summary>
        public static readonly string Repo = Path.GetFullPath(Path.Combine(Out, "../../../../.."));
        /// <summary>
        /// Both lists are filled from other threads and guarded by locking the list itself.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static Drive Drive;
        static Thread ui;
        static AutoResetEvent shown = new AutoResetEvent(false);

        public static SetParameter Main { get { return SetParameter.SetParameterHandle; } }

        //首次调用时写入设置并启动；之后返回正在运行的主界面
        public static void Start()
        {
            if (ui != null)
                return;
            // The stub must be running first, because its pseudo-terminal path and TCP port go
            // into the settings written next.
            Drive = new Drive(Path.Combine(Out, "XmlFile/RS/RS400.xml"));
            //设置指向本机的驱动器替身与 RS400 产品文件
            File.WriteAllText(Path.Combine(Out, "RtConfig.ini"), "[Configuration]\nLanguage=0\nCOM=" + Drive.Pty + "\nBaudRate=115200\nIPAddr=127.0.0.1\nPort=" + Drive.Port
                + "\nProductName=RS400\nPath=" + Out + "/XmlFile/RS/RS400.xml\nAutoUpdate=True\n");
            // The dialog closer starts before the window, so a message box raised during load is
            // also handled.
            new Thread(CloseDialogs) { IsBackground = true }.Start();
            ui = new Thread(() =>
            {
                // CatchException sends UI-thread exceptions to ThreadException, where they are
                // recorded instead of ending the process.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += (s, e) => { lock (Errors) Errors.Add(e.Exception); };
                SetParameter main = new SetParameter();
                main.Shown += (s, e) => shown.Set();
                Application.Run(main);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(20000));
        }

        public static void Ui(Action a)
        {
            // Invoke blocks until the action has run on the UI thread, and it rethrows the
            // action's exception in the caller.
            Main.Invoke(a);
        }

        public static T Ui<T>(Func<T> f)
        {
            return (T)Main.Invoke(f);
        }

        public static void WaitFor(Func<bool> cond, int ms = 10000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!Ui(cond))
            {
                if (sw.ElapsedMilliseconds > ms)
                    throw new TimeoutException("condition not met in " + ms + " ms");
                Thread.Sleep(50);
            }
        }

        //在界面线程上触发控件的受保护事件方法，如 OnKeyUp、OnCellContentClick
        public static void Raise(Control c, string method, EventArgs e)
        {
            // The method is found by name and by the exact runtime type of e, so a KeyEventArgs
            // selects OnKeyUp(KeyEventArgs).
            Ui(() => c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e }));
        }

        static bool Connected { get { return ModbusRW.sp.IsOpen || (ModbusRW.sockClient != null && ModbusRW.sockClient.Connected); } }

        public static void Disconnect()
        {
            // The same buttons open and close a link, so each one is clicked only while its link
            // is open; the address goes back to 1 for the next test.
            Ui(() =>
            {
                Main.Conntool.PerformClick();
                CommunicationSetting c = CommunicationSetting.CommunicationHandle;
                c.tabControl1.SelectedTab = c.tabPage1;
                if (ModbusRW.sp.IsOpen)
                    c.OpenPortbt.PerformClick();
                c.tabControl1.SelectedTab = c.tabPage2;
                if (ModbusRW.sockClient != null && ModbusRW.sockClient.Connected)
                    c.IPConbt.PerformClick();
                Main.deviceAddrNumerUpd.Value = 1;
            });
        }

        //连接驱动器替身，或 port 给出的另一个从站
        public static void ConnectTcp(int port = 0)
        {
            // With port 0, an existing TCP link is reused; otherwise both links are dropped first,
            // so at most one transport is open.
            if (port == 0 && ModbusRW.sockClient != null && ModbusRW.sockClient.Connected)
                return;
            Disconnect();
            Ui(() =>
            {
                Main.Conntool.PerformClick();
                CommunicationSetting c = CommunicationSetting.CommunicationHandle;
                c.tabControl1.SelectedTab = c.tabPage2;
                c.IpAddrtxb.Text = "127.0.0.1";
                c.Porttxb.Text = (port == 0 ? Drive.Port : port).ToString();
                c.IPConbt.PerformClick();
            });
            Assert.True(Ui(() => ModbusRW.sockClient.Connected));
        }

        public static void ConnectRtu(string pty = null)
        {
            if (pty == null && ModbusRW.sp.IsOpen)
                return;
            Disconnect();
            Ui(() =>
            {
                Main.Conntool.PerformClick();
                CommunicationSetting c = CommunicationSetting.CommunicationHandle;
                c.tabControl1.SelectedTab = c.tabPage1;
                c.portComboBox.Text = pty ?? Drive.Pty;
                c.baudRateComboBox.Text = "115200";
                c.OpenPortbt.PerformClick();
            });
            Assert.True(ModbusRW.sp.IsOpen);
        }

        //在产品树中选中 folder/file (与点击相同)，并等加载完成
        public static void LoadProduct(string folder, string file)
        {
            Ui(() =>
            {
                TreeNode node = Main.treeView1.Nodes[folder].Nodes.Cast<TreeNode>().First(n => n.Text == file);
                // Clearing the selection first makes AfterSelect fire even when the same node is
                // chosen again.
                Main.treeView1.SelectedNode = null;
                Main.treeView1.SelectedNode = node;
            });
            Assert.Equal(file, Ui(() => Main.DriverNametxb.Text));
        }

        //读全部并等表格或面板刷新
        public static void ReadAll()
        {
            // Success lines are counted before the click, so an earlier success does not end the
            // wait.
            int before = Ui(() => Main.ShowMsgtxb.Lines.Count(l => l.Contains("全部参数读取成功")));
            Ui(() => Main.Uploadbt.PerformClick());
            WaitFor(() => Main.ShowMsgtxb.Lines.Count(l => l.Contains("全部参数读取成功")) > before, 20000);
        }

        public static string Log { get { return Ui(() => Main.ShowMsgtxb.Text); } }

        //对话框出现时按顺序执行的应答 (文件对话框、管理员登录)
        static readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();

        public static void Answer(Action<Form> answer)
        {
            lock (Answers) Answers.Enqueue(answer);
        }

        //在文件对话框中输入文件名并确定
        public static void AnswerFile(string path)
        {
            Answer(f =>
            {
                // Reaches the dialog through private fields of the runtime's managed file dialog
                // form, types the path and presses its open/save button.
                object dialog = f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
            });
        }

        static void CloseDialogs()
        {
            while (true)
            {
                Thread.Sleep(100);
                Form[] forms;
                // OpenForms can change while it is being enumerated; such a pass is skipped and
                // retried.
                try { forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray(); }
                catch (InvalidOperationException) { continue; }
                Form[] boxes = forms.Where(f => f.GetType().Name == "MessageBoxForm").ToArray();
                foreach (Form f in boxes)
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    // Records the box's text, or its title when no text field exists, then closes
                    // it on its own thread.
                    lock (Messages) Messages.Add(text != null ? (string)text.GetValue(f) : f.Text);
                    try { f.BeginInvoke(new Action(f.Close)); } catch (Exception) { }
                }
                Form dialog = forms.FirstOrDefault(f => f.GetType().Name == "DialogForm" || f is AdministratorEnter);
                // A dialog is answered only when no message box is open and an answer is queued,
                // and at most one answer is given per pass.
                if (boxes.Length > 0 || dialog == null || Answers.Count == 0)
                    continue;
                Action<Form> answer;
                lock (Answers) answer = Answers.Dequeue();
                dialog.BeginInvoke(new Action(() => answer(dialog)));
                // The pause gives the answered dialog time to close, so the next pass does not
                // hand it a second answer.
                Thread.Sleep(300);
            }
        }
    }

    /// <summary>
    /// 驱动器替身进程，以及测试自己检查驱动器寄存器用的 Modbus TCP 连接。
    /// </summary>
    class Drive
    {
        public int Port;
        public string Pty;
        Process proc;
        ushort tid;

        public Drive(string xml, string pty = "ttyBriveTorTest")
        {
            // The process id in the path keeps separate test runs on separate terminals.
            Pty = Path.Combine(Path.GetTempPath(), pty + Process.GetCurrentProcess().Id);
            proc = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}/stubs/drive.py\" --xml \"{1}\" --tcp 0 --pty \"{2}\"", App.Repo, xml, Pty))
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the stub prints its ready line. The third space-separated word, minus
            // its first four characters, is the TCP port the stub chose for --tcp 0.
            string ready = proc.StandardOutput.ReadLine();
            Port = int.Parse(ready.Split(' ')[2].Substring(4));
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { proc.Kill(); } catch (Exception) { } };
        }

        byte[] Call(byte[] pdu)
        {
            using (TcpClient c = new TcpClient("127.0.0.1", Port))
            {
                NetworkStream s = c.GetStream();
                // Each request opens its own connection. The 7-byte header holds the transaction
                // id big-endian, protocol id 0, a length of the PDU plus one for the unit byte,
                // and unit 1. The length's high byte stays 0, so the PDU must be under 255 bytes.
                byte[] frame = new byte[7 + pdu.Length];
                frame[0] = (byte)(tid >> 8); frame[1] = (byte)tid++; frame[5] = (byte)(pdu.Length + 1); frame[6] = 1;
                pdu.CopyTo(frame, 7);
                s.Write(frame, 0, frame.Length);
                byte[] head = new byte[7];
                // Reading repeats until the full 7-byte header, and then the length from byte 5
                // minus the unit byte, have arrived.
                for (int n = 0; n < 7; n += s.Read(head, n, 7 - n)) { }
                byte[] rsp = new byte[head[5] - 1];
                for (int n = 0; n < rsp.Length; n += s.Read(rsp, n, rsp.Length - n)) { }
                return rsp;
            }
        }

        public ushort[] Read(int addr, int count)
        {
            // Function 3 sends the address big-endian and the count in a single byte, so address
            // 300 goes out as 0x01 0x2C.
            byte[] rsp = Call(new byte[] { 3, (byte)(addr >> 8), (byte)addr, 0, (byte)count });
            // Register data starts after the reply's function code and byte count, two bytes per
            // register, high byte first.
            return Enumerable.Range(0, count).Select(i => (ushort)(rsp[2 + 2 * i] << 8 | rsp[3 + 2 * i])).ToArray();
        }

        public int this[int addr]
        {
            get { return Read(addr, 1)[0]; }
            // Function 6 writes one register, and only the low 16 bits of value are sent.
            set { Call(new byte[] { 6, (byte)(addr >> 8), (byte)addr, (byte)(value >> 8), (byte)value }); }
        }

        //驱动器断开 (进程结束，伪终端挂断)
        public void Kill()
        {
            proc.Kill();
            proc.WaitForExit();
        }

        //写恢复出厂寄存器，驱动器恢复全部默认值
        public void Reset()
        {
            this[101] = 1;
        }
    }
}

/*
 * Tests the file tools reached from the main menu: the parameter file compare window, the
 * calculator, storing a manual in the product XML through the administrator login, and writing the
 * user manual out of the product XML. The constructor starts the app and loads the RS400 product,
 * so the product file's captions and manual are present. File and form answers are queued with
 * App.AnswerFile and App.Answer before the click that opens the dialog, and message boxes are read
 * back from App.Messages.
 */
using MainPanel;
using MainPanel.Code;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace BriveTor.Tests
{
    public class FileToolTests
    {
        public FileToolTests()
        {
            App.Start();
            App.LoadProduct("RS", "RS400");
        }

        [Fact]
        public void CompareListsBothFilesAndFiltersDifferences()
        {
            // Both files use the saved parameter format. P[2] is equal in both, P[3] differs, P[9]
            // exists only in file a and P[10] only in file b.
            string a = Path.Combine(App.Out, "compare-a.txt"), b = Path.Combine(App.Out, "compare-b.txt");
            File.WriteAllLines(a, new[] { "速度环增益@RS400:P[2]=100", "速度积分时间@RS400:P[3]=200", "加速时间@RS400:P[9]=50" });
            File.WriteAllLines(b, new[] { "速度环增益@RS400:P[2]=100", "速度积分时间@RS400:P[3]=300", "减速时间@RS400:P[10]=70" });
            CommunicationTraffic traffic = CommunicationTraffic.trafficHandle;
            DataGridView grid = traffic.dataGridView1;
            App.Ui(() => App.Main.ParaCompareToolStripMenuItem.PerformClick());
            // trafficHandleIsopen is 1 while the compare window is open and returns to 0 after
            // Close.
            Assert.Equal(1, ModbusRW.trafficHandleIsopen);
            Assert.Equal("文件1数值", App.Ui(() => grid.Columns[2].HeaderText));
            App.AnswerFile(a);
            // button2 loads file 1 and button3 loads file 2, each through its queued file answer.
            App.Ui(() => traffic.button2.PerformClick());
            App.AnswerFile(b);
            App.Ui(() => traffic.button3.PerformClick());

            // All cell values are copied row by row in one UI call, so the asserts run on a fixed
            // snapshot.
            object[][] rows = App.Ui(() => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value).ToArray()).ToArray());
            // Rows are ordered by register number, which is kept as an int while values stay
            // strings.
            Assert.Equal(new object[] { 2, "速度环增益", "100", "100" }, rows[0]);
            Assert.Equal(new object[] { 3, "速度积分时间", "200", "300" }, rows[1]);
            // A register found in only one file gets an empty string in the other file's column.
            Assert.Equal(new object[] { 9, "加速时间", "50", "" }, rows[2]);
            Assert.Equal(new object[] { 10, "减速时间", "", "70" }, rows[3]);
            // Rows whose two values differ are colored LightCoral.
            Assert.Equal(Color.LightCoral, App.Ui(() => grid.Rows[1].DefaultCellStyle.BackColor));
            App.Ui(() => traffic.checkBox1.Checked = true);
            // Checking the box hides equal rows. Only row 0 is hidden, so a value missing from one
            // file also counts as a difference.
            Assert.Equal(new[] { false, true, true, true }, App.Ui(() => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Visible).ToArray()));
            App.Ui(() => traffic.Close());
            Assert.Equal(0, ModbusRW.trafficHandleIsopen);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void CalculatorShowsCaptionsFromProductFile()
        {
            App.Ui(() => App.Main.calcToolStripMenuItem.PerformClick());
            Assert.True(App.Ui(() => calc.calcHandle.Visible));
            // The calculator's caption comes from the loaded product file.
            Assert.Equal("编码器分辨率", App.Ui(() => calc.calcHandle.label1.Text));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void AdministratorStoresManualOnlyWithRightPassword()
        {
            string ini = Path.Combine(App.Out, "Administrator.ini"), root = Path.Combine(App.Out, "XmlFile/RS400.xml"), pdf = Path.Combine(App.Out, "manual-test.pdf");
            string original = File.ReadAllText(root);
            // The ini holds the administrator ID and password that the login form checks.
            File.WriteAllText(ini, "[Configuration]\nID=admin\nPassword=123\n");
            File.WriteAllBytes(pdf, new byte[] { 0x25, 0x50, 0x44, 0x46, 1, 2, 3 });
            try
            {
                // App.Answer handlers are used in order by the forms that open. Here the first
                // fills the login with a wrong password and the second closes the next form shown.
                App.Answer(f => { AdministratorEnter d = (AdministratorEnter)f; d.IDtxb.Text = "admin"; d.Pwdtxb.Text = "456"; d.Enterbt.PerformClick(); });
                App.Answer(f => f.Close());
                App.Ui(() => App.Main.AdministratorToolStripMenuItem.PerformClick());
                Assert.Contains("账号或密码错误!", App.Messages);
                // A rejected login must leave the product XML byte for byte as it was.
                Assert.Equal(original, File.ReadAllText(root));

                App.Answer(f => { AdministratorEnter d = (AdministratorEnter)f; d.IDtxb.Text = "admin"; d.Pwdtxb.Text = "123"; d.Enterbt.PerformClick(); });
                App.AnswerFile(pdf);
                App.Ui(() => App.Main.AdministratorToolStripMenuItem.PerformClick());
                XmlDocument doc = new XmlDocument();
                doc.Load(root);
                // The chosen file is stored Base64-encoded in ProductPicAndManual/ProductManual of
                // the root product XML.
                Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(pdf)), doc.SelectSingleNode("//ProductPicAndManual/ProductManual").InnerText);
                Assert.Contains("保存成功！", App.Messages);

                //产品文件还没有手册节点：新建
                File.WriteAllText(root, "<RtDriverConfiguration />");
                App.Answer(f => { AdministratorEnter d = (AdministratorEnter)f; d.IDtxb.Text = "admin"; d.Pwdtxb.Text = "123"; d.Enterbt.PerformClick(); });
                App.AnswerFile(pdf);
                App.Ui(() => App.Main.AdministratorToolStripMenuItem.PerformClick());
                doc.Load(root);
                Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(pdf)), doc.SelectSingleNode("//ProductPicAndManual/ProductManual").InnerText);
            }
            finally
            {
                File.Delete(ini);
                // The original product XML is written back even when an assert fails, because
                // other tests load it.
                File.WriteAllText(root, original);
            }
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void UserManualIsWrittenFromProductFile()
        {
            string path = Path.Combine(App.Out, "UserManual/Manual-CN/示例科技RS400用户手册.pdf");
            // The output is deleted first so the compare reads a freshly written file.
            File.Delete(path);
            App.Ui(() => App.Main.toolStripMenuItem4.PerformClick());
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(App.Out, "XmlFile/RS/RS400.xml"));
            // The written PDF must equal the Base64-decoded ProductManual text of RS/RS400.xml.
            Assert.Equal(Convert.FromBase64String(doc.SelectSingleNode("//ProductManual").InnerText), File.ReadAllBytes(path));
            Assert.Empty(App.Errors);
        }
    }
}

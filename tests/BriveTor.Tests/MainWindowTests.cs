/*
 * Tests what the main window shows after loading a product: the title, the register grid built
 * from the product XML, the T-series panel that replaces the grid for the T60, and the language
 * switch. The constructor starts the app and loads RS400, so each test begins from the Chinese
 * RS400 table. The language test also checks that the choice is saved to RtConfig.ini and read
 * back by LoadParameter before the tree and grid are rebuilt.
 */
using BriveTor;
using MainPanel;
using MainPanel.Code;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace BriveTor.Tests
{
    public class MainWindowTests
    {
        public MainWindowTests()
        {
            App.Start();
            App.LoadProduct("RS", "RS400");
        }

        [Fact]
        public void StartShowsRs400RegisterTable()
        {
            Assert.StartsWith("RS400 伺服驱动器调试软件[Ver", App.Ui(() => App.Main.Text));
            DataGridView grid = App.Main.dataGridView1;
            Assert.True(App.Ui(() => grid.Visible && grid.Enabled));
            //13 个寄存器行与末尾的空行
            Assert.Equal(14, App.Ui(() => grid.Rows.Count));
            Assert.Equal("控制模式", App.Ui(() => grid.Rows[0].Cells[1].Value));
            Assert.Equal("0-位置模式", App.Ui(() => grid.Rows[0].Cells[2].Value));
            // The tag "4-2" describes row 1's bit field, which the connection tests use as bits
            // 4-5.
            Assert.Equal("4-2", App.Ui(() => grid.Rows[1].Tag));
            Assert.Equal("保留", App.Ui(() => ModbusRW.xmlReserve));
            // The last register row holds address 110.
            Assert.Equal("110", App.Ui(() => grid.Rows[12].Cells[0].Value));
            Assert.Equal(2, ModbusRW.AllRegister);
            Assert.Equal("地址", App.Ui(() => grid.Columns[0].HeaderText));
            // Column 8 exists but stays hidden.
            Assert.False(App.Ui(() => grid.Columns[8].Visible));
            Assert.Equal("设备地址", App.Ui(() => App.Main.label3.Text));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void ProductFileLoadedFromMenuSkipsComments()
        {
            string path = Path.Combine(App.Out, "XmlFile/comment-test.xml");
            // A comment node is put right after <RegisterSummary> to check that non-element nodes
            // are skipped when rows are built.
            File.WriteAllText(path, File.ReadAllText(Path.Combine(App.Out, "XmlFile/RS/RS400.xml")).Replace("<RegisterSummary>", "<RegisterSummary><!-- 参数 -->"));
            App.AnswerFile(path);
            App.Ui(() => App.Main.AddfileToolStripMenuItem.PerformClick());
            // The file can be deleted right after the click because the menu handler has already
            // read it.
            File.Delete(path);
            Assert.Equal(13, App.Ui(() => App.Main.dataGridView1.Rows.Count));
            Assert.Equal("控制模式", App.Ui(() => App.Main.dataGridView1.Rows[0].Cells[1].Value));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void TreeClickOnT60HostsTSeriesPanel()
        {
            App.LoadProduct("T", "T60");
            Assert.StartsWith("示例调试软件[Ver", App.Ui(() => App.Main.Text));
            // For the T60 both the grid and panel3 are hidden, and the T-series form is hosted in
            // the right panel of the split container.
            Assert.False(App.Ui(() => App.Main.dataGridView1.Visible || App.Main.panel3.Visible));
            Assert.True(App.Ui(() => TSeries.TSeriesForm.Visible && TSeries.TSeriesForm.Parent == App.Main.splitContainer1.Panel2));
            Assert.Equal("从站地址", App.Ui(() => TSeries.TSeriesForm.label12.Text));
            // Contact and the user manual entry are not available for this product.
            Assert.False(App.Ui(() => App.Main.ConnectusToolStripMenuItem.Available || App.Main.toolStripMenuItem4.Enabled));

            App.LoadProduct("RS", "RS400");
            Assert.True(App.Ui(() => App.Main.dataGridView1.Visible));
            // Loading an RS product again disposes the T-series form instead of only hiding it.
            Assert.True(App.Ui(() => TSeries.TSeriesForm.IsDisposed));
            Assert.True(App.Ui(() => App.Main.ConnectusToolStripMenuItem.Available));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void LanguageSwitchReloadsCaptionsAndIsReadBackFromRtConfig()
        {
            App.Ui(() => App.Main.EnToolStripMenuItem.PerformClick());
            Assert.Equal("Control mode", App.Ui(() => App.Main.dataGridView1.Rows[0].Cells[1].Value));
            Assert.StartsWith("RS400 Servo Drive Configurator", App.Ui(() => App.Main.Text));
            try
            {
                //语言已写入 RtConfig.ini，启动时 LoadParameter 从中读回
                Assert.Contains("Language=2", File.ReadAllText(Path.Combine(App.Out, "RtConfig.ini")));
                App.Ui(() =>
                {
                    // Setting Language to 0 in memory first means reading 2 afterwards can only
                    // come from the ini.
                    UserContrlHandle.SpecialFunConfig.Language = 0;
                    FormConfig.formConfig.LoadParameter();
                    // treexmlInit rebuilds the grid from the current product path, so the captions
                    // follow the language read back.
                    UserContrlHandle.userHandle.treexmlInit(SetParameter.currentPath);
                });
                Assert.Equal(2, UserContrlHandle.SpecialFunConfig.Language);
                Assert.Equal("Control mode", App.Ui(() => App.Main.dataGridView1.Rows[0].Cells[1].Value));
            }
            finally
            {
                // Switching back in finally also rewrites the ini, so later tests start in
                // Chinese.
                App.Ui(() => App.Main.CNToolStripMenuItem.PerformClick());
            }
            Assert.Equal("控制模式", App.Ui(() => App.Main.dataGridView1.Rows[0].Cells[1].Value));
            Assert.Empty(App.Errors);
        }
    }
}

/*
 * Compares two parameter files side by side. Choosing either file stores its path and rebuilds the
 * table from whichever files are set so far. Rows are keyed by register address in ascending
 * order, and a row whose two values differ is painted light coral. The checkbox only toggles row
 * visibility, so the files are not reread. Showing or hiding the form sets
 * ModbusRW.trafficHandleIsopen to 1 or 0.
 */
using MainPanel.Code;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace MainPanel
{
    /// <summary>
    /// 参数对比：比较两个参数文件 (格式同 ModbusRW.ImportFile)，列出每个地址在两个文件中的值。
    /// </summary>
    public class CommunicationTraffic : Form
    {
        public static CommunicationTraffic trafficHandle;

        public Label label3, label4;
        public Button button2, button3;
        public CheckBox checkBox1;
        public DataGridView dataGridView1;
        private string[] filePath = new string[2];

        public CommunicationTraffic()
        {
            FormLayout.Create(this);
            FormLayout.HideOnClose(this);
            Text = "参数对比";
            ClientSize = new Size(640, 480);
            label3.Text = "文件1"; label4.Text = "文件2"; button2.Text = "打开"; button3.Text = "打开"; checkBox1.Text = "只显示不同项";
            FormLayout.Pairs(this, 2, label3, button2, label4, button3, null, checkBox1);
            foreach (string h in new[] { "地址", "名称", "文件1", "文件2" })
                dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = h, ReadOnly = true, SortMode = DataGridViewColumnSortMode.NotSortable });
            dataGridView1.Columns[1].Width = 200;
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.SetBounds(8, 84, 624, 388);
            Controls.Add(dataGridView1);
            button2.Click += (s, e) => OpenFile(0);
            button3.Click += (s, e) => OpenFile(1);
            checkBox1.CheckedChanged += (s, e) => ShowRows();
            trafficHandle = this;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            ModbusRW.trafficHandleIsopen = Visible ? 1 : 0;
            base.OnVisibleChanged(e);
        }

        private void OpenFile(int idx)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "参数文件(*.txt)|*.txt";
            // A cancelled dialog keeps the previous path and the current table.
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                filePath[idx] = ofd.FileName;
                CompareFile();
            }
        }

        //按地址列出两个文件的值，不同的行标红
        private void CompareFile()
        {
            // SortedDictionary yields rows in ascending address order. Each value holds the name,
            // then the value from file 1 and from file 2, with "" where a file lacks that address.
            SortedDictionary<int, string[]> rows = new SortedDictionary<int, string[]>();
            for (int f = 0; f < 2; f++)
            {
                if (filePath[f] == null)
                    continue;
                foreach (string line in File.ReadAllLines(filePath[f], Encoding.Default))
                {
                    //"功能@产品型号:P[地址]=数值"
                    int at = line.IndexOf('@');
                    // Example: "F@M1:P[100]=5" gives mText = {"M1","P","100","","5"}, so index 2
                    // is the address 100 and index 4 is the value 5. Every line must follow this
                    // pattern, or the conversion and indexing throw.
                    string[] mText = line.Substring(at + 1).Split(new char[] { ':', '[', ']', '=' });
                    int addr = Convert.ToInt32(mText[2]);
                    // The name comes from the first line seen for an address. A repeated address
                    // in the same file overwrites the earlier value.
                    if (!rows.ContainsKey(addr))
                        rows[addr] = new string[] { line.Substring(0, at), "", "" };
                    rows[addr][1 + f] = mText[4];
                }
            }
            dataGridView1.Rows.Clear();
            foreach (KeyValuePair<int, string[]> r in rows)
            {
                int idex = dataGridView1.Rows.Add(r.Key, r.Value[0], r.Value[1], r.Value[2]);
                // An address present in only one file is compared against "" and is therefore
                // marked as different.
                if (r.Value[1] != r.Value[2])
                    dataGridView1.Rows[idex].DefaultCellStyle.BackColor = Color.LightCoral;
            }
            ShowRows();
        }

        //勾选后只显示不同项
        private void ShowRows()
        {
            foreach (DataGridViewRow row in dataGridView1.Rows)
                row.Visible = !checkBox1.Checked || !Equals(row.Cells[2].Value, row.Cells[3].Value);
        }
    }
}

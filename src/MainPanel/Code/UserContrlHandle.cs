/*
 * Loads a product's XML description into the configurator's forms. treexmlInit or xmlInit parses a
 * file into the static xmlDoc and calls SpecialFunRegister. That method copies addresses and
 * counts into SpecialFunConfig and the scope settings, sets the title, localises the main labels
 * and picks the product view; the register grid, ToolstripInit and NeutralCtrl follow. The
 * per-form initialisers read xmlDoc and SpecialFunConfig.Language, so a file must be loaded before
 * they run. Each control is matched to an XML child by a numeric ID attribute that indexes a
 * caller-supplied control array, and parsed Modbus addresses land in static arrays for the forms
 * to use.
 */
using BriveTor;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace MainPanel.Code
{
    /// <summary>
    /// Shared state and routines that turn the product XML into form contents. Everything the forms
    /// use lives in static fields, and the methods are called through the single instance in
    /// userHandle. The only instance field, xmlReaderSetting, is rebuilt on each load, so no
    /// per-instance state matters between calls.
    /// </summary>
    public class UserContrlHandle
    {
        /// <summary>
        /// Every field is static, so the struct only groups shared values and its instances carry
        /// nothing. SpecialFunRegister fills the address, count and product fields from the loaded
        /// XML, and xmlInit also sets Language from the file. The other methods here read these
        /// values rather than the XML again.
        /// </summary>
        public struct SpecialFunConfig //特殊功能寄存器
        {
            /// <summary>
            /// Product name and series from the Product node. ProductInit switches on the series
            /// and treats TSeries and RSeries alike.
            /// </summary>
            public static string ProductName;
            public static string ProductSeries;
            /// <summary>
            /// Taken from the VerModbusAddr attribute of the Product node by SpecialFunRegister;
            /// nothing in this class reads it back.
            /// </summary>
            public static int VerModbusAddr; //软件版本寄存器起始地址
            /// <summary>
            /// Selects which localised attribute each initialiser reads, using the MultyLanguage
            /// codes 0 to 4. A value outside that range matches no switch case, so texts keep
            /// whatever they held before. NeutralCtrl, ReadPdfStream and the monitor summary label
            /// have no Russian case, so code 4 falls through them the same way.
            /// </summary>
            public static int Language = 0; //语言设置标志
            /// <summary>
            /// Read from the Product node's neutral attribute. NeutralCtrl treats exactly 1 as
            /// neutral branding, and any other value, such as 2 or a negative number, as the normal
            /// layout.
            /// </summary>
            public static int Neutral = 0; //1为中性，0为正常
            /// <summary>
            /// Start addresses and point counts of the input and output registers. All four come
            /// from the IOConfiguration node, which SpecialFunRegister requires. MonitorFormInit
            /// prints INcnt and OUTcnt in its summary label, so an INcnt of 8 shows as IN1-IN8.
            /// </summary>
            public static int INModbusAddr = 0;
            public static int OUTModbusAddr = 0;
            public static int INcnt = 0;
            public static int OUTcnt = 0;
            /// <summary>
            /// Save and reset command addresses, taken from the SpecialFunRegister node's
            /// SaveModbusAddr and ReSetModbusAddr attributes. The XML attribute names are spelled
            /// differently from these fields.
            /// </summary>
            public static int SaveMdbusAddr = 0;
            public static int ResetMdbusAddr = 0;
            /// <summary>
            /// Starts true; no method in this class reads or changes it.
            /// </summary>
            public static bool AutoUpdate = true;
        }

        /// <summary>
        /// Language codes that every localising switch matches against SpecialFunConfig.Language.
        /// Each code maps to an attribute suffix: CN, TC, EN, Kr and RU. One exception: the option
        /// lists of main-grid combobox cells read NameEN for Korean, while cmbInit reads NameKr.
        /// </summary>
        public class MultyLanguage //语言编号，与 SpecialFunConfig.Language 相同
        {
            public const int Language_CHN = 0;
            public const int Language_TW = 1;
            public const int Language_EN = 2;
            public const int Language_KOREAN = 3;
            public const int Language_RU = 4;
        }

        /// <summary>
        /// Scratch arrays that each form initialiser fills with its own controls just before
        /// passing them to a helper, so they hold only the last form's controls. numerupdInit and
        /// lblInit with a node argument index autoLblGroup rather than their label parameter.
        /// Callers must therefore assign autoLblGroup to the matching labels immediately before
        /// those calls.
        /// </summary>
        public static DataGridView[] autoDtGrdGroup;
        public static Button[] autoBtGroup;
        public static Label[] autoLblGroup;
        public static ComboBox[] autoCmbGroup;
        public static TextBox[] autoTxtbxGroup;
        public static Panel[] autoPanelGroup;
        public static TabPage[] autoTabpageGroup;
        public static NumericUpDown[] autoNumerUpdGroup;
        public static PictureBox[] autopicGroup;
        public static ToolStripMenuItem[] autotoolGroup;
        public static CheckBox[] autoCkbGroup;
        public static GroupBox[] autoGrpbxGroup;
        public static RadioButton[] autoRadiobtGroup;

        /// <summary>
        /// Modbus target of one button. btInit stores the item's ModbusAddr in MbAddr and its
        /// Parameter in Mbvalue, at the position given by buttonID.
        /// </summary>
        public struct ButtonConfig
        {
            public int MbAddr;
            public int Mbvalue;
        }
        /// <summary>
        /// The same pair for a radio button, filled by RadioBtInit by radiobtID. Either field keeps
        /// its earlier value when its XML attribute is empty.
        /// </summary>
        public struct RadioConfig
        {
            public int MbAddr;
            public int Mbvalue;
        }

        /// <summary>
        /// Modbus addresses of each form's text boxes, check boxes and comboboxes, indexed by the
        /// control ID from the XML. txtbxInit, ckbInit and cmbInit replace them by reference with a
        /// fresh zeroed array as long as the control array, so an ID absent from the XML leaves
        /// address 0. If the section is missing, the field stays null or unchanged.
        /// </summary>
        public static int[] TSeriesForm_TxbMbArr;
        public static int[] TSeriesForm_CkbMbArr;
        public static int[] TSeriesForm_CombxMbArr;
        public static int[] SportCtrlForm_TxbMbArr;
        public static int[] SportCtrlForm_CombxMbArr;
        public static int[] SportCtrlForm_CkbMbArr;
        public static int[] ScopeForm_CombxMbArr;

        /// <summary>
        /// Fixed 30-entry tables, created once and written in place by btInit and RadioBtInit, so
        /// entries from an earlier load persist where a later file has no item. IDs are bounded by
        /// the caller's control array, which holds at most nine buttons or four radio buttons here,
        /// so slots beyond index 8 are not reached.
        /// </summary>
        public static ButtonConfig[] MonitorForm_BtMbArr = new ButtonConfig[30];
        public static ButtonConfig[] TSeriesForm_BtMbArr = new ButtonConfig[30];
        public static RadioConfig[] TSeriesForm_RadioMbArr = new RadioConfig[30];
        public static ButtonConfig[] SportCtrlForm_BtMbArr = new ButtonConfig[30];
        /// <summary>
        /// The product document the initialisers read. treexmlInit and xmlInit replace it on each
        /// load. SavePicStream also replaces it with the file it edits, so initialisers called
        /// afterwards read that file.
        /// </summary>
        public static XmlDocument xmlDoc;
        /// <summary>
        /// Rebuilt with IgnoreComments before each load, so comment nodes from those loads never
        /// appear among the children that the loops index by attribute.
        /// </summary>
        XmlReaderSettings xmlReaderSetting;
        /// <summary>
        /// Shared by xmlInit and Example. The XML filter and start folder that xmlInit sets stay on
        /// the dialog for later calls, including Example's.
        /// </summary>
        public static OpenFileDialog openFileDialog1 = new OpenFileDialog();
        /// <summary>
        /// The single shared instance through which the forms call these methods.
        /// </summary>
        public static UserContrlHandle userHandle = new UserContrlHandle();

        //文件路径树管理
        public void ForlderCtrl()
        {
            // Builds the file tree: one root node per subfolder of XmlFile, each with one child
            // per file named without its last four characters. It then loads
            // SetParameter.currentPath, or falls back to the first file of the first folder. Root
            // nodes are fetched by position, so the tree must be empty when this runs; otherwise
            // Nodes[i] is an older node and the files attach to it.
            SetParameter.SetParameterHandle.treeView1.ImageList = SetParameter.SetParameterHandle.imageList1; //配置树视图
            // Creating the folder first lets GetDirectories succeed on a first run; an empty
            // folder then yields no nodes.
            if (!Directory.Exists(Application.StartupPath + "\\XmlFile"))
            {
                Directory.CreateDirectory(Application.StartupPath + "\\XmlFile");
            }
            string[] path = Directory.GetDirectories(Application.StartupPath + "\\XmlFile");
            for (int i = 0; i < path.Length; i++)
            {
                DirectoryInfo directory = new DirectoryInfo(path[i]);
                string partname = directory.Name;
                // Adds the root with the folder name as both key and text, and image 0. Nodes[i]
                // then reaches it because roots are added in the same order as path.
                SetParameter.SetParameterHandle.treeView1.Nodes.Add(partname, partname, 0);
                TreeNode mNode = SetParameter.SetParameterHandle.treeView1.Nodes[i];
                // Image 0 marks folders in both the normal and selected state. File nodes use
                // image 1, so the two kinds stay distinct when clicked.
                mNode.SelectedImageIndex = 0;
                foreach (var file in directory.GetFiles())
                {
                    string tempname = file.Name;
                    // Drops the last four characters, so Drive01.xml shows as Drive01 and the
                    // fallback path below can add .xml back. A file name shorter than four
                    // characters throws ArgumentOutOfRangeException.
                    TreeNode node = new TreeNode(tempname.Remove(tempname.Length - 4, 4));
                    node.ImageIndex = 1;
                    node.SelectedImageIndex = 1;
                    mNode.Nodes.Add(node);
                }
            }
            // Expanding after all nodes exist shows every file at once.
            SetParameter.SetParameterHandle.treeView1.ExpandAll();
            // When the saved path no longer exists, the first child of the first root supplies the
            // path, for example XmlFile\Servo\Drive01.xml. If XmlFile has no subfolders, or the
            // first one has no files, Nodes[0] throws ArgumentOutOfRangeException, which this
            // method does not catch.
            if (!File.Exists(SetParameter.currentPath))
            {
                SetParameter.currentPath = Application.StartupPath + "\\XmlFile\\" + SetParameter.SetParameterHandle.treeView1.Nodes[0].Text + "\\" + SetParameter.SetParameterHandle.treeView1.Nodes[0].Nodes[0].Text + ".xml";
            }
            // Loading runs after the tree is filled, and uses the current Language rather than the
            // one stored in the file.
            treexmlInit(SetParameter.currentPath);
        }
        //初始化产品类型
        public void ProductInit(string ProductSeries)
        {
            // T and R series use a dedicated form in place of the generic parameter grid. panel3
            // and the grid are disabled and hidden, any open TSeries form is closed and disposed,
            // and a new one is embedded. Application.OpenForms finds the old form by its Name, and
            // the return keeps the grid-restoring lines below from running.
            if (ProductSeries == "TSeries" || ProductSeries == "RSeries")
            {
                SetParameter.SetParameterHandle.panel3.Enabled = false;
                SetParameter.SetParameterHandle.panel3.Visible = false;
                SetParameter.SetParameterHandle.dataGridView1.Enabled = false;
                SetParameter.SetParameterHandle.dataGridView1.Visible = false;
                if (Application.OpenForms["TSeries"] != null)
                {
                    TSeries.TSeriesForm.Close(); //如果已经实例化，先关闭，再重新添加。
                    TSeries.TSeriesForm.Dispose();
                }
                TSeries TSform = new TSeries();
                TSform.Dock = DockStyle.Fill;
                //T系列主界面设置
                TSform.TopLevel = false; //将子窗体设置成非顶级控件
                // TopLevel must be false before Parent is set, because WinForms refuses to place a
                // top-level form inside another control. Dock Fill then sizes the form to Panel2.
                TSform.Parent = SetParameter.SetParameterHandle.splitContainer1.Panel2;
                TSform.Show();
                return;
            }
            // Any other series closes and disposes the static T-series form and brings back panel3
            // and the grid. Switching from a T-series file to another product therefore removes
            // the embedded form.
            TSeries.TSeriesForm.Close();
            TSeries.TSeriesForm.Dispose();
            SetParameter.SetParameterHandle.panel3.Enabled = true;
            SetParameter.SetParameterHandle.panel3.Visible = true;
            SetParameter.SetParameterHandle.dataGridView1.Enabled = true;
            SetParameter.SetParameterHandle.dataGridView1.Visible = true;
        }

        //功能寄存器配置
        public void SpecialFunRegister(XmlDocument xmlDoc) //special fun register
        {
            // Copies settings from fixed nodes into SpecialFunConfig, the scope settings and the
            // main form, then localises the main labels and picks the product view. Both use the
            // language and series just read. IOConfiguration, SpecialFunRegister and Product are
            // required: a missing node or attribute throws NullReferenceException to the caller. A
            // non-numeric value throws FormatException, which treexmlInit's catch does not cover.
            // The title is set only when FormNameCN exists, and then the attribute for the current
            // language must exist too.
            var rt = xmlDoc.SelectSingleNode("//RtDriverConfiguration");
            if (rt.Attributes["FormNameCN"] != null)
            {
                switch (SpecialFunConfig.Language)
                {
                    case MultyLanguage.Language_CHN:
                        SetParameter.SetParameterHandle.Text = rt.Attributes["FormNameCN"].InnerText + "[Ver" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "]";
                        break;
                    case MultyLanguage.Language_TW:
                        SetParameter.SetParameterHandle.Text = rt.Attributes["FormNameTC"].InnerText + "[Ver" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "]";
                        break;
                    case MultyLanguage.Language_EN:
                        SetParameter.SetParameterHandle.Text = rt.Attributes["FormNameEN"].InnerText + "[Ver" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "]";
                        break;
                    case MultyLanguage.Language_KOREAN:
                        SetParameter.SetParameterHandle.Text = rt.Attributes["FormNameKr"].InnerText + "[Ver" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "]";
                        break;
                    case MultyLanguage.Language_RU:
                        SetParameter.SetParameterHandle.Text = rt.Attributes["FormNameRU"].InnerText + "[Ver" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "]";
                        break;
                }
            }

            var rt1 = xmlDoc.SelectSingleNode("//IOConfiguration");
            // All four values are parsed as plain decimal integers; a text such as 0x100 fails
            // with FormatException.
            SpecialFunConfig.INModbusAddr = int.Parse(rt1.Attributes["INModbusAddr"].Value);
            SpecialFunConfig.OUTModbusAddr = int.Parse(rt1.Attributes["OUTModbusAddr"].Value);
            SpecialFunConfig.INcnt = int.Parse(rt1.Attributes["INcount"].Value);
            SpecialFunConfig.OUTcnt = int.Parse(rt1.Attributes["OUTcount"].Value);
            //特殊功能寄存器
            XmlNode rt2 = xmlDoc.SelectSingleNode("//SpecialFunRegister");
            SpecialFunConfig.SaveMdbusAddr = int.Parse(rt2.Attributes["SaveModbusAddr"].Value);
            SpecialFunConfig.ResetMdbusAddr = int.Parse(rt2.Attributes["ReSetModbusAddr"].Value);
            //产品信息
            XmlNode rt3 = xmlDoc.SelectSingleNode("//Product");
            // DriverNametxb shows the product name. SavePicStream and ReadPdfStream later build
            // file names from that box's text, so editing the box changes which file they use.
            SetParameter.SetParameterHandle.DriverNametxb.Text = rt3.Attributes["ProductName"].InnerText;
            SpecialFunConfig.ProductName = rt3.Attributes["ProductName"].InnerText;
            SpecialFunConfig.ProductSeries = rt3.Attributes["ProductSeries"].InnerText;
            SpecialFunConfig.VerModbusAddr = int.Parse(rt3.Attributes["VerModbusAddr"].Value);
            // neutral is read through InnerText and parsed, so it must be an integer; NeutralCtrl
            // compares it with 1.
            SpecialFunConfig.Neutral = int.Parse(rt3.Attributes["neutral"].InnerText);
            //Scope配置
            XmlNode rt4 = xmlDoc.SelectSingleNode("//ScopeConfiguration");
            // ScopeConfiguration is optional; without it, the XmltoScope settings keep their
            // values from an earlier file.
            if (rt4 != null)
            {
                // Once ScopeConfiguration exists, channelSum, StartModbusAddr, sampleCount,
                // dataSplit and the three address attributes are all required. The sampleCount
                // attribute lands in samLength.
                BriveTor.Code.ScopePaint.XmltoScope.channelSum = int.Parse(rt4.Attributes["channelSum"].Value);
                BriveTor.Code.ScopePaint.XmltoScope.StartModbusAddr = int.Parse(rt4.Attributes["StartModbusAddr"].Value);
                BriveTor.Code.ScopePaint.XmltoScope.samLength = int.Parse(rt4.Attributes["sampleCount"].Value);
                BriveTor.Code.ScopePaint.XmltoScope.dataSplit = int.Parse(rt4.Attributes["dataSplit"].Value);
                BriveTor.Code.ScopePaint.XmltoScope.CurrentStepFlagModbusAddr = int.Parse(rt4.Attributes["CurrentStepModbusAddr"].Value);
                BriveTor.Code.ScopePaint.XmltoScope.SampleModbusAddr = int.Parse(rt4.Attributes["SampleModbusAddr"].Value);
                BriveTor.Code.ScopePaint.XmltoScope.sampleRateModbusAddr = int.Parse(rt4.Attributes["sampleRateModbusAddr"].Value);
                // Parsed with the invariant culture, so 0.5 reads the same on systems whose
                // decimal separator is a comma; the integer fields need no culture.
                BriveTor.Code.ScopePaint.XmltoScope.DriverInternalTime = double.Parse(rt4.Attributes["DriverInternalTime"].Value, System.Globalization.CultureInfo.InvariantCulture);
                // sampleDataType is optional and leaves dataType unchanged when absent.
                if (rt4.Attributes["sampleDataType"] != null)
                {
                    BriveTor.Code.ScopePaint.XmltoScope.dataType = rt4.Attributes["sampleDataType"].Value;
                }
            }
            //语言设置
            MainpanelLangInit();
            //产品初始化
            ProductInit(SpecialFunConfig.ProductSeries);
        }

        //中性化配置
        public void NeutralCtrl(int isNeutral)
        {
            // Neutral mode replaces the title with a fixed generic name carrying the assembly
            // version. It also hides ConnectusToolStripMenuItem and disables two other menu items;
            // any other value shows and enables all three. Russian has no case, so a neutral
            // Russian file keeps the title set by SpecialFunRegister. Both loaders call this after
            // ToolstripInit, so the state set here for ConnectusToolStripMenuItem wins over the
            // XML's ToolStripMenuItems entry for it.
            if (isNeutral == 1)
            {
                switch (SpecialFunConfig.Language)
                {
                    case MultyLanguage.Language_CHN:
                        SetParameter.SetParameterHandle.Text = "示例调试软件[Ver" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "]";
                        break;
                    case MultyLanguage.Language_TW:
                        SetParameter.SetParameterHandle.Text = "示例調試軟件[Ver" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "]";
                        break;
                    case MultyLanguage.Language_EN:
                    // English and Korean share the English generic title.
                    case MultyLanguage.Language_KOREAN:
                        SetParameter.SetParameterHandle.Text = "EXAMPLECONFIGURATOR[Ver" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "]";
                        break;
                }
                SetParameter.SetParameterHandle.ConnectusToolStripMenuItem.Visible = false;
                SetParameter.SetParameterHandle.ConnectusToolStripMenuItem.Enabled = false;
                SetParameter.SetParameterHandle.toolStripMenuItem1.Enabled = false;
                SetParameter.SetParameterHandle.toolStripMenuItem4.Enabled = false;
            }
            else
            {
                // This branch re-enables the items after an earlier neutral file but keeps the
                // title from SpecialFunRegister.
                SetParameter.SetParameterHandle.ConnectusToolStripMenuItem.Visible = true;
                SetParameter.SetParameterHandle.ConnectusToolStripMenuItem.Enabled = true;
                SetParameter.SetParameterHandle.toolStripMenuItem1.Enabled = true;
                SetParameter.SetParameterHandle.toolStripMenuItem4.Enabled = true;

            }
        }

        //初始化全局写标志位
        public void writeAllListInit()
        {
            // Collects the addresses of writable registers from the main grid into
            // ModbusRW.writeAllFlagList. Column 7 holds the RWAttribution text and column 0 the
            // address; rows marked R are skipped. The list is appended to without being cleared,
            // so a second call adds every address again.
            int Rowcount = SetParameter.SetParameterHandle.dataGridView1.RowCount;
            // i is fixed at RowCount - 1, so j stops before the last row, which is the blank
            // read-only row that treexmlInit appends. With rows 100 (RW), 101 (R) and the blank
            // row, RowCount is 3, j covers 0 and 1, and only 100 is added.
            for (int i = Rowcount - 1, j = 0; j < i; j++)
            {
                // A row whose column 7 is empty has a null Value, and calling ToString on it
                // throws NullReferenceException out of this method.
                if (SetParameter.SetParameterHandle.dataGridView1.Rows[j].Cells[7].Value.ToString() != "R")
                {
                    ModbusRW.writeAllFlagList.Add(Convert.ToInt32(SetParameter.SetParameterHandle.dataGridView1.Rows[j].Cells[0].Value));
                }
            }
        }

        //初始化治具xml数据
        public void treexmlInit(string path)
        {
            // Loads path into xmlDoc and rebuilds the main grid using the current Language, which
            // this method does not read from the file. The file is opened outside the try. A
            // missing file throws FileNotFoundException and malformed XML throws XmlException,
            // both to the caller.
            SetParameter.SetParameterHandle.SwitchXmlFormShow();
            xmlReaderSetting = new XmlReaderSettings();
            xmlReaderSetting.IgnoreComments = true;//忽略文档里面的注释
            xmlDoc = new XmlDocument();
            // The using block disposes the reader after Load, so the file is not held open.
            using (XmlReader reader = XmlReader.Create(path, xmlReaderSetting)) xmlDoc.Load(reader);
            try
            {
                // SpecialFunRegister must succeed before the table is built. A missing
                // IOConfiguration, SpecialFunRegister or Product node throws
                // NullReferenceException, which the catch reports as EXCEPTION_XMLFORMAT.
                SpecialFunRegister(xmlDoc);//调用函数寄存器
                // Without RegisterSummary, the grid keeps its previous rows and
                // ModbusRW.AllRegister keeps its previous value. The toolbar and neutral settings
                // below still run.
                XmlNode rt = xmlDoc.SelectSingleNode("//RegisterSummary");//Modbus寄存器节点
                if (rt != null)
                {
                    XmlNodeList nodeList = rt.ChildNodes;
                    // Enabling and showing the grid here happens after ProductInit has run, so it
                    // applies to every product series, T and R included.
                    SetParameter.SetParameterHandle.dataGridView1.Enabled = true;
                    SetParameter.SetParameterHandle.dataGridView1.Visible = true;
                    // Clearing first makes the rows built below the only register rows, one per
                    // RegisterSummary child in document order.
                    SetParameter.SetParameterHandle.dataGridView1.Rows.Clear();
                    if (nodeList != null)
                    {
                        foreach (XmlNode itemNode in nodeList)
                        {
                            // Columns: 0 address, 1 localised function name, 2 current value or
                            // option cell, 3 default, 4 unit, 5 minimum, 6 maximum, 7
                            // RWAttribution, 8 Remark. Every child needs ModbusAddr, FunctionCN,
                            // ColumnType, Parameter, RWAttribution, Default, Unit, Minimum,
                            // Maximum and Remark. A missing one throws NullReferenceException and
                            // leaves the grid filled only up to that row.
                            int idex = SetParameter.SetParameterHandle.dataGridView1.Rows.Add();
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[0].Value = itemNode.Attributes["ModbusAddr"].InnerText;
                            // The row Tag carries bit-field information. Bit 3 alone gives 3, Bit
                            // 3 with BitsCnt 2 gives 3-2, and an absent or empty Bit leaves null.
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Tag = null;
                            if (itemNode.Attributes["Bit"] != null)//Bit位属性
                            {
                                if (!itemNode.Attributes["Bit"].InnerText.Equals(""))//Bit位属性
                                {
                                    if (itemNode.Attributes["BitsCnt"] != null && !itemNode.Attributes["BitsCnt"].InnerText.Equals(""))//Bit位属性
                                    {
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Tag = itemNode.Attributes["Bit"].InnerText + "-" + itemNode.Attributes["BitsCnt"].InnerText;
                                    }
                                    else
                                    {
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Tag = itemNode.Attributes["Bit"].InnerText;
                                    }
                                }
                            }
                            // Column 1 gets the function name in the current language. FunctionCN
                            // is still read for the check below, whatever the language.
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["FunctionCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["FunctionTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["FunctionEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["FunctionKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["FunctionRU"].InnerText;
                                    break;
                            }
                            // The check uses the FunctionCN text but stores the displayed,
                            // localised name in ModbusRW.xmlReserve, so xmlReserve holds that name
                            // in the current language. When several rows match, the last one wins.
                            if (itemNode.Attributes["FunctionCN"].InnerText.Equals("保留"))
                            {
                                ModbusRW.xmlReserve = SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value.ToString();
                            }
                            string tmpColumnType = itemNode.Attributes["ColumnType"].InnerText; //解析comboBox
                            string tmpParameter = itemNode.Attributes["Parameter"].InnerText;
                            string rwType = itemNode.Attributes["RWAttribution"].InnerText;
                            // Combox registers get a drop-down cell listing each child option as
                            // Parameter-Name, so an option with Parameter 1 and NameEN Run reads
                            // 1-Run. Korean uses NameEN here.
                            if (tmpColumnType == "Combox")
                            {
                                XmlNodeList nodelist = (itemNode as XmlElement).ChildNodes;
                                DataGridViewComboBoxCell cmbcell = new DataGridViewComboBoxCell();
                                cmbcell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                                cmbcell.FlatStyle = FlatStyle.Flat;
                                // Up to 20 options show before the list scrolls.
                                cmbcell.MaxDropDownItems = 20;
                                if (nodelist.Count > 0)
                                {
                                    for (int j = 0; j < nodelist.Count; j++)
                                    {
                                        switch (SpecialFunConfig.Language)
                                        {
                                            case MultyLanguage.Language_CHN:
                                                cmbcell.Items.Add(nodelist.Item(j).Attributes["Parameter"].InnerText + "-" + nodelist.Item(j).Attributes["NameCN"].InnerText);
                                                break;
                                            case MultyLanguage.Language_TW:
                                                cmbcell.Items.Add(nodelist.Item(j).Attributes["Parameter"].InnerText + "-" + nodelist.Item(j).Attributes["NameTC"].InnerText);
                                                break;
                                            case MultyLanguage.Language_EN:
                                                cmbcell.Items.Add(nodelist.Item(j).Attributes["Parameter"].InnerText + "-" + nodelist.Item(j).Attributes["NameEN"].InnerText);
                                                break;
                                            case MultyLanguage.Language_KOREAN:
                                                cmbcell.Items.Add(nodelist.Item(j).Attributes["Parameter"].InnerText + "-" + nodelist.Item(j).Attributes["NameEN"].InnerText);
                                                break;
                                            case MultyLanguage.Language_RU:
                                                cmbcell.Items.Add(nodelist.Item(j).Attributes["Parameter"].InnerText + "-" + nodelist.Item(j).Attributes["NameRU"].InnerText);
                                                break;
                                        }
                                    }
                                    // The option cell replaces the plain cell before its Value is
                                    // set, and the Value is one of its Items. A combobox cell
                                    // whose value is not in its list makes the grid raise
                                    // DataError when the cell is drawn.
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2] = cmbcell;
                                    switch (SpecialFunConfig.Language)
                                    {
                                        case MultyLanguage.Language_CHN:
                                            // Every Language case picks the first option; a
                                            // Combox register with no child options gets the
                                            // warning below instead.
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = cmbcell.Items[0].ToString();
                                            break;
                                        case MultyLanguage.Language_TW:
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = cmbcell.Items[0].ToString();
                                            break;
                                        case MultyLanguage.Language_EN:
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = cmbcell.Items[0].ToString();
                                            break;
                                        case MultyLanguage.Language_KOREAN:
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = cmbcell.Items[0].ToString();
                                            break;
                                        case MultyLanguage.Language_RU:
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = cmbcell.Items[0].ToString();
                                            break;
                                    }
                                }
                                else
                                {
                                    // With no child options, the cell stays a text cell with no
                                    // value. A message box appears for each such row, and each one
                                    // blocks until dismissed.
                                    MessageBox.Show("该单元格未添加下拉选项！");
                                }
                            }
                            else
                            {
                                // Other registers show Parameter as their current value. R
                                // registers get a read-only value cell and a light grey row, RGB
                                // 230,230,230.
                                SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = tmpParameter;//默认值
                                if (rwType == "R")
                                {
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].ReadOnly = true;
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].DefaultCellStyle.BackColor = Color.FromArgb(230, 230, 230); //只读颜色
                                }
                            }
                            // Default, Unit, limits, RW and Remark are copied as text; nothing
                            // here checks Parameter against Minimum and Maximum.
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[3].Value = itemNode.Attributes["Default"].InnerText;//默认值
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[4].Value = itemNode.Attributes["Unit"].InnerText;
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[5].Value = itemNode.Attributes["Minimum"].InnerText;
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[6].Value = itemNode.Attributes["Maximum"].InnerText;
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[7].Value = itemNode.Attributes["RWAttribution"].InnerText;
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[8].Value = itemNode.Attributes["Remark"].InnerText;
                        }
                        // Column 8 is hidden after filling, overriding any visibility that
                        // MainpanelLangInit set for it from tableHeaderID.
                        SetParameter.SetParameterHandle.dataGridView1.Columns[8].Visible = false;//不可见
                        // The trailing blank row is read-only, so it cannot be edited into a
                        // register. writeAllListInit skips it, and the AllRegister lookup below
                        // steps over it.
                        int idex1 = SetParameter.SetParameterHandle.dataGridView1.Rows.Add();
                        SetParameter.SetParameterHandle.dataGridView1.Rows[idex1].ReadOnly = true;
                        int Count = SetParameter.SetParameterHandle.dataGridView1.Rows.Count - 1;
                        // The grid now ends with the blank row added just above, so Count - 1
                        // indexes the last register row read from the XML. AllRegister is that
                        // address divided by 100 and rounded up: 250 gives 3, and 300 gives 3.
                        int tmp = Convert.ToInt32(SetParameter.SetParameterHandle.dataGridView1.Rows[Count - 1].Cells[0].Value);
                        if (tmp % 100 == 0)
                        {
                            ModbusRW.AllRegister = tmp / 100;
                        }
                        else
                        {
                            ModbusRW.AllRegister = tmp / 100 + 1;
                        }
                    }
                }
                // These run only when nothing above threw; an exception jumps to the catch and
                // skips them.
                ToolstripInit();
                NeutralCtrl(SpecialFunConfig.Neutral);
            }
            catch (NullReferenceException)
            {
                // Only NullReferenceException is caught here; a FormatException or an index error
                // propagates to the caller.
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_XMLFORMAT);
            }
        }

        //手动加载xml文件来初始化
        public void xmlInit()
        {
            // Lets the user pick a product XML, stores its path, and rebuilds the same grid as
            // treexmlInit using the file's own language. Here the row Tag takes Bit only,
            // read-only rows are not shaded, no blank row is appended, and ReadPicStream runs
            // before NeutralCtrl. Any exception after the load is reported as EXCEPTION_XMLFORMAT.
            // Cancelling the dialog changes nothing.
            SetParameter.SetParameterHandle.SwitchXmlFormShow();
            openFileDialog1.Filter = "xml文件(*.xml) | *.xml";
            xmlReaderSetting = new XmlReaderSettings();
            xmlReaderSetting.IgnoreComments = true;//忽略文档里面的注释
            openFileDialog1.InitialDirectory = Application.StartupPath + "\\XmlFile";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string openPath = openFileDialog1.FileName;
                // currentPath is updated before loading, so a file that fails to parse still
                // becomes the current path.
                SetParameter.currentPath = openPath; //更新当前地址
                xmlDoc = new XmlDocument();
                // A missing or malformed file throws here, outside the try below.
                using (XmlReader reader = XmlReader.Create(openPath, xmlReaderSetting)) xmlDoc.Load(reader);
                try
                {
                    // Language is read first, so the title, main labels and product form set by
                    // SpecialFunRegister use the same language as the grid rows below.
                    SpecialFunConfig.Language = int.Parse(xmlDoc.SelectSingleNode("//Product").Attributes["language"].InnerText);
                    SpecialFunRegister(xmlDoc);
                    XmlNode rt = xmlDoc.SelectSingleNode("//RegisterSummary");//Modbus寄存器节点
                    if (rt != null)
                    {
                        XmlNodeList nodeList = rt.ChildNodes;
                        // The grid is not explicitly re-enabled or shown here. ProductInit, called
                        // inside SpecialFunRegister, shows it for series other than T and R.
                        SetParameter.SetParameterHandle.dataGridView1.Rows.Clear();
                        foreach (XmlNode itemNode in nodeList)
                        {
                            int idex = SetParameter.SetParameterHandle.dataGridView1.Rows.Add();
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[0].Value = itemNode.Attributes["ModbusAddr"].InnerText;
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Tag = null;
                            // Only Bit is copied to the row Tag; this loader ignores BitsCnt.
                            if (itemNode.Attributes["Bit"] != null)//Bit位属性
                            {
                                if (!itemNode.Attributes["Bit"].InnerText.Equals(""))//Bit位属性
                                {
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Tag = itemNode.Attributes["Bit"].InnerText;
                                }
                            }
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["FunctionCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["FunctionTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["FunctionEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["FunctionKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["FunctionRU"].InnerText;
                                    break;
                            }
                            if (itemNode.Attributes["FunctionCN"].InnerText == "保留")
                            {
                                ModbusRW.xmlReserve = SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[1].Value.ToString();
                            }
                            string tmpColumnType = itemNode.Attributes["ColumnType"].InnerText; //解析comboBox
                            string tmpParameter = itemNode.Attributes["Parameter"].InnerText;
                            string rwType = itemNode.Attributes["RWAttribution"].InnerText;
                            if (tmpColumnType == "Combox")
                            {
                                XmlNodeList nodelist = (itemNode as XmlElement).ChildNodes;
                                DataGridViewComboBoxCell cmbcell = new DataGridViewComboBoxCell();
                                cmbcell.FlatStyle = FlatStyle.Flat;
                                cmbcell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                                cmbcell.MaxDropDownItems = 20; //Combox下拉项数量
                                if (nodelist.Count > 0)
                                {
                                    for (int j = 0; j < nodelist.Count; j++)
                                    {
                                        switch (SpecialFunConfig.Language)
                                        {
                                            case MultyLanguage.Language_CHN:
                                                cmbcell.Items.Add(nodelist.Item(j).Attributes["Parameter"].InnerText + "-" + nodelist.Item(j).Attributes["NameCN"].InnerText);
                                                break;
                                            case MultyLanguage.Language_TW:
                                                cmbcell.Items.Add(nodelist.Item(j).Attributes["Parameter"].InnerText + "-" + nodelist.Item(j).Attributes["NameTC"].InnerText);
                                                break;
                                            case MultyLanguage.Language_EN:
                                                cmbcell.Items.Add(nodelist.Item(j).Attributes["Parameter"].InnerText + "-" + nodelist.Item(j).Attributes["NameEN"].InnerText);
                                                break;
                                            case MultyLanguage.Language_KOREAN:
                                                cmbcell.Items.Add(nodelist.Item(j).Attributes["Parameter"].InnerText + "-" + nodelist.Item(j).Attributes["NameEN"].InnerText);
                                                break;
                                            case MultyLanguage.Language_RU:
                                                cmbcell.Items.Add(nodelist.Item(j).Attributes["Parameter"].InnerText + "-" + nodelist.Item(j).Attributes["NameRU"].InnerText);
                                                break;
                                        }
                                    }
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2] = cmbcell;
                                    switch (SpecialFunConfig.Language)
                                    {
                                        case MultyLanguage.Language_CHN:
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = cmbcell.Items[0].ToString();
                                            break;
                                        case MultyLanguage.Language_TW:
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = cmbcell.Items[0].ToString();
                                            break;
                                        case MultyLanguage.Language_EN:
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = cmbcell.Items[0].ToString();
                                            break;
                                        case MultyLanguage.Language_KOREAN:
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = cmbcell.Items[0].ToString();
                                            break;
                                        case MultyLanguage.Language_RU:
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = cmbcell.Items[0].ToString();
                                            break;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("该单元格未添加下拉选项！");
                                }
                            }
                            else
                            {
                                SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].Value = tmpParameter;//默认值
                                // Read-only registers get a read-only cell but keep the default
                                // row colour.
                                if (rwType == "R")
                                {
                                    SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[2].ReadOnly = true;
                                }
                            }
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[3].Value = itemNode.Attributes["Default"].InnerText;//默认值
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[4].Value = itemNode.Attributes["Unit"].InnerText;
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[5].Value = itemNode.Attributes["Minimum"].InnerText;
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[6].Value = itemNode.Attributes["Maximum"].InnerText;
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[7].Value = itemNode.Attributes["RWAttribution"].InnerText;
                            SetParameter.SetParameterHandle.dataGridView1.Rows[idex].Cells[8].Value = itemNode.Attributes["Remark"].InnerText;
                        }
                        SetParameter.SetParameterHandle.dataGridView1.Columns[8].Visible = false;
                        // This loader adds no blank row, so Count - 1 indexes the last row in the
                        // grid. AllRegister is that row's address divided by 100 and rounded up,
                        // so 1024 gives 11.
                        int Count = SetParameter.SetParameterHandle.dataGridView1.Rows.Count;//已添加的行数  
                        int tmp = Convert.ToInt32(SetParameter.SetParameterHandle.dataGridView1.Rows[Count - 1].Cells[0].Value);
                        if (tmp % 100 == 0)//添加加载寄存器++++++
                        {
                            ModbusRW.AllRegister = tmp / 100;
                        }
                        else
                        {
                            ModbusRW.AllRegister = tmp / 100 + 1;
                        }
                    }
                    ToolstripInit();
                    // ReadPicStream decodes the ProductImage node of the same document. A bad
                    // image shows its own message box and does not stop NeutralCtrl.
                    ReadPicStream(xmlDoc);
                    NeutralCtrl(SpecialFunConfig.Neutral);
                }
                catch (Exception)
                {
                    // Every exception type is reported the same way here, including
                    // FormatException from non-numeric attributes.
                    ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_XMLFORMAT);
                }
            }
        }
        //初始化示波器界面
        public void ScopeInit()
        {

            // Localises the scope form from the ScopeConfiguration node, then starts reading all
            // registers on a background task. Each helper receives the control array built just
            // before it.
            autoCmbGroup = new ComboBox[] { ScopeHandle.scopeform.comboBox1, ScopeHandle.scopeform.comboBox2 };
            autoLblGroup = new Label[] { ScopeHandle.scopeform.label1, ScopeHandle.scopeform.label2 };
            // The two comboboxes pair with label1 and label2. ScopeForm_CombxMbArr is replaced by
            // reference only when ScopeConfiguration exists.
            cmbInit(autoCmbGroup, autoLblGroup, "//ScopeConfiguration", ref ScopeForm_CombxMbArr);
            autoGrpbxGroup = new GroupBox[] { ScopeHandle.scopeform.groupBox1, ScopeHandle.scopeform.groupBox2 };
            grpbxInit(autoGrpbxGroup, "//ScopeConfiguration");
            autoNumerUpdGroup = new NumericUpDown[] { ScopeHandle.scopeform.numericUpDown1, ScopeHandle.scopeform.numericUpDown2, ScopeHandle.scopeform.SamNumUpd };
            // autoLblGroup is reassigned to these three labels because numerupdInit looks labels
            // up in autoLblGroup by numericUpdID, not in its label argument.
            autoLblGroup = new Label[] { ScopeHandle.scopeform.label3, ScopeHandle.scopeform.label4, ScopeHandle.scopeform.label5 };
            numerupdInit(autoNumerUpdGroup, autoLblGroup, "//ScopeConfiguration");
            // Fills the scope's data grid from the dataGridView items with dataGridViewID 0, and
            // sets its headers from the TableHeader items.
            ScopeDataviewInit(ScopeHandle.scopeform.dataGridView1, "//ScopeConfiguration");
            autotoolGroup = new ToolStripMenuItem[] { ScopeHandle.scopeform.CurrentStepToolStripMenuItem, ScopeHandle.scopeform.SingleSamToolStripMenuItem, ScopeHandle.scopeform.CircleSamToolStripMenuItem, ScopeHandle.scopeform.StopSamToolStripMenuItem, ScopeHandle.scopeform.ShortCutToolStripMenuItem };
            // Only toolStripMenuItem children of ScopeConfiguration that carry toolStripMenuItemID
            // affect these five menu items.
            ToolstripInit(autotoolGroup, "//ScopeConfiguration");
            // The Task constructor followed by Start runs Task_ReadAllReg on the thread pool, so
            // this method returns at once. The reference in SetParameter.rdAllReg_Task is
            // replaced, and nothing here waits for or cancels an earlier task.
            SetParameter.rdAllReg_Task = new Task(() =>
            {
                ModbusRW.modbusRWcs.Task_ReadAllReg(); //线程执行读全部寄存器
            });
            SetParameter.rdAllReg_Task.Start();
        }

        public void MonitorFormInit()
        {
            // Localises the monitor form from MonitorParameter: three group boxes by groupboxID,
            // and the alarm button, whose Modbus pair goes to MonitorForm_BtMbArr. MonitorInit
            // then fills both grids.
            autoGrpbxGroup = new GroupBox[] { MonitorForm.MonitorHandle.Drivergbx, MonitorForm.MonitorHandle.groupBox1, MonitorForm.MonitorHandle.Iostategbx };
            grpbxInit(autoGrpbxGroup, "//MonitorParameter");
            autoBtGroup = new Button[] { MonitorForm.MonitorHandle.CurrentAlarmBt };
            btInit(autoBtGroup, "//MonitorParameter", MonitorForm_BtMbArr);
            MonitorInit("//MonitorParameter");
            string str_EffectiveText = "";
            // The suffix stays empty for Russian, which has no case here.
            switch (UserContrlHandle.SpecialFunConfig.Language)
            {
                case MultyLanguage.Language_CHN:
                case MultyLanguage.Language_TW:
                    str_EffectiveText = " 有效";
                    break;
                case MultyLanguage.Language_EN:
                    str_EffectiveText = " is valid";
                    break;
                case MultyLanguage.Language_KOREAN:
                    str_EffectiveText = " 효과적";
                    break;
            }
            // The summary reads IN1-IN<INcnt> and OUT1-OUT<OUTcnt>, each followed by the localised
            // suffix. With INcnt 8, OUTcnt 4 and English, it becomes IN1-IN8 is valid,OUT1-OUT4 is
            // valid.
            MonitorForm.MonitorHandle.label1.Text = "IN1-IN" + UserContrlHandle.SpecialFunConfig.INcnt.ToString() + str_EffectiveText + ",OUT1-OUT" + UserContrlHandle.SpecialFunConfig.OUTcnt.ToString() + str_EffectiveText;
        }

        //初始化数据显示容器
        public void ScopeDataviewInit(DataGridView dataGridView, string singlenode)
        {
            // Rebuilds a scope data grid from the children of singlenode. i counts TableHeader
            // items, so the nth header names column n. Rows come only from dataGridView items with
            // dataGridViewID 0. A missing attribute, or more headers than columns, is reported as
            // EXCEPTION_XMLFORMAT and leaves the rows built so far.
            int idex = 0; int i = 0;
            try
            {
                dataGridView.Rows.Clear();
                XmlNode rt = xmlDoc.SelectSingleNode(singlenode);
                // A missing node returns after the grid has already been cleared, so the grid is
                // left empty.
                if (rt == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt.ChildNodes;
                if (nodeList == null)
                {
                    return;
                }
                foreach (XmlNode itemNode in nodeList)
                {
                    // This if has no braces and governs only the switch; the dataGridView test
                    // below runs for every child independently.
                    if (itemNode.Name.Equals("TableHeader"))
                        switch (SpecialFunConfig.Language)
                        {
                            case MultyLanguage.Language_CHN:
                                dataGridView.Columns[i++].HeaderText = itemNode.Attributes["NameCN"].InnerText;
                                break;
                            case MultyLanguage.Language_TW:
                                dataGridView.Columns[i++].HeaderText = itemNode.Attributes["NameTC"].InnerText;
                                break;
                            case MultyLanguage.Language_EN:
                                dataGridView.Columns[i++].HeaderText = itemNode.Attributes["NameEN"].InnerText;
                                break;
                            case MultyLanguage.Language_KOREAN:
                                dataGridView.Columns[i++].HeaderText = itemNode.Attributes["NameKr"].InnerText;
                                break;
                            case MultyLanguage.Language_RU:
                                dataGridView.Columns[i++].HeaderText = itemNode.Attributes["NameRU"].InnerText;
                                break;
                        }
                    // A dataGridView item without dataGridViewID throws NullReferenceException
                    // here and ends the fill.
                    if (itemNode.Name.Equals("dataGridView") && itemNode.Attributes["dataGridViewID"].InnerText.Equals("0"))
                    {
                        idex = dataGridView.Rows.Add();
                        switch (SpecialFunConfig.Language)
                        {
                            case MultyLanguage.Language_CHN:
                                dataGridView.Rows[idex].Cells[1].Value = itemNode.Attributes["NameCN"].InnerText;
                                break;
                            case MultyLanguage.Language_TW:
                                dataGridView.Rows[idex].Cells[1].Value = itemNode.Attributes["NameTC"].InnerText;
                                break;
                            case MultyLanguage.Language_EN:
                                dataGridView.Rows[idex].Cells[1].Value = itemNode.Attributes["NameEN"].InnerText;
                                break;
                            case MultyLanguage.Language_KOREAN:
                                dataGridView.Rows[idex].Cells[1].Value = itemNode.Attributes["NameKr"].InnerText;
                                break;
                            case MultyLanguage.Language_RU:
                                dataGridView.Rows[idex].Cells[1].Value = itemNode.Attributes["NameRU"].InnerText;
                                break;
                        }
                        dataGridView.Rows[idex].Cells[0].Value = itemNode.Attributes["ModbusAddr"].InnerText;
                        dataGridView.Rows[idex].Cells[2].Value = itemNode.Attributes["Parameter"].InnerText;
                        // Column 0 takes the address and column 2 the Parameter. Remark is kept in
                        // the value cell's Tag rather than in a visible column. Unit fills column
                        // 3 only when the grid has more than three columns.
                        dataGridView.Rows[idex].Cells[2].Tag = itemNode.Attributes["Remark"].InnerText;
                        if (dataGridView.Columns.Count > 3)
                        {
                            dataGridView.Rows[idex].Cells[3].Value = itemNode.Attributes["Unit"].InnerText;
                        }
                    }
                }
                // After a successful fill, a blank read-only row is appended after the items,
                // matching the main grid's layout.
                idex = dataGridView.Rows.Add();
                dataGridView.Rows[idex].ReadOnly = true;
            }
            catch (Exception)
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_XMLFORMAT);
            }
        }

        //初始化T系列界面doc
        public void TSeriesInit()
        {
            //初始化TextBox
            autoTxtbxGroup = new TextBox[] { TSeries.TSeriesForm.textBox1, TSeries.TSeriesForm.textBox2, TSeries.TSeriesForm.textBox3, TSeries.TSeriesForm.textBox4, TSeries.TSeriesForm.textBox5, TSeries.TSeriesForm.textBox6, TSeries.TSeriesForm.textBox7, TSeries.TSeriesForm.textBox8, TSeries.TSeriesForm.textBox9, TSeries.TSeriesForm.textBox10, TSeries.TSeriesForm.textBox11, TSeries.TSeriesForm.textBox12, TSeries.TSeriesForm.textBox13, TSeries.TSeriesForm.textBox14, TSeries.TSeriesForm.textBox20, TSeries.TSeriesForm.textBox21, TSeries.TSeriesForm.textBox22, TSeries.TSeriesForm.textBox23, TSeries.TSeriesForm.textBox24, TSeries.TSeriesForm.textBox25, TSeries.TSeriesForm.textBox26, TSeries.TSeriesForm.textBox27, TSeries.TSeriesForm.textBox28, TSeries.TSeriesForm.textBox29, TSeries.TSeriesForm.textBox30, TSeries.TSeriesForm.textBox31, TSeries.TSeriesForm.textBox32, TSeries.TSeriesForm.textBox33, TSeries.TSeriesForm.textBox34, TSeries.TSeriesForm.textBox35, TSeries.TSeriesForm.textBox36, TSeries.TSeriesForm.textBox15, TSeries.TSeriesForm.textBox16, TSeries.TSeriesForm.textBox17, TSeries.TSeriesForm.textBox18, TSeries.TSeriesForm.textBox19 };
            // Text boxes and labels are paired by position in these two literals, 36 of each, and
            // the XML textboxID indexes both. textboxID 14 therefore sets textBox20 and label31.
            // Reordering one list without the other puts names on the wrong labels.
            autoLblGroup = new Label[] { TSeries.TSeriesForm.label12, TSeries.TSeriesForm.label13, TSeries.TSeriesForm.label14, TSeries.TSeriesForm.label15, TSeries.TSeriesForm.label16, TSeries.TSeriesForm.label17, TSeries.TSeriesForm.label18, TSeries.TSeriesForm.label19, TSeries.TSeriesForm.label20, TSeries.TSeriesForm.label21, TSeries.TSeriesForm.label22, TSeries.TSeriesForm.label23, TSeries.TSeriesForm.label24, TSeries.TSeriesForm.label25, TSeries.TSeriesForm.label31, TSeries.TSeriesForm.label32, TSeries.TSeriesForm.label33, TSeries.TSeriesForm.label34, TSeries.TSeriesForm.label35, TSeries.TSeriesForm.label36, TSeries.TSeriesForm.label37, TSeries.TSeriesForm.label38, TSeries.TSeriesForm.label39, TSeries.TSeriesForm.label40, TSeries.TSeriesForm.label41, TSeries.TSeriesForm.label42, TSeries.TSeriesForm.label43, TSeries.TSeriesForm.label44, TSeries.TSeriesForm.label45, TSeries.TSeriesForm.label46, TSeries.TSeriesForm.label47, TSeries.TSeriesForm.label26, TSeries.TSeriesForm.label27, TSeries.TSeriesForm.label28, TSeries.TSeriesForm.label29, TSeries.TSeriesForm.label30 };
            // txtbxInit replaces TSeriesForm_TxbMbArr by reference with one address per text box.
            txtbxInit(autoTxtbxGroup, autoLblGroup, "//TextboxItems", ref TSeriesForm_TxbMbArr);
            //初始化button
            autoBtGroup = new Button[] { TSeries.TSeriesForm.button1, TSeries.TSeriesForm.button2, TSeries.TSeriesForm.button3, TSeries.TSeriesForm.button4, TSeries.TSeriesForm.button5 };
            // The ButtonConfig array is passed without ref because btInit writes its elements in
            // place.
            btInit(autoBtGroup, "//ButtonItems", TSeriesForm_BtMbArr);
            //初始化combobox
            autoCmbGroup = new ComboBox[] { TSeries.TSeriesForm.comboBox1, TSeries.TSeriesForm.comboBox2, TSeries.TSeriesForm.comboBox3, TSeries.TSeriesForm.comboBox4, TSeries.TSeriesForm.comboBox5, TSeries.TSeriesForm.comboBox6, TSeries.TSeriesForm.comboBox7, TSeries.TSeriesForm.comboBox8, TSeries.TSeriesForm.comboBox9, TSeries.TSeriesForm.comboBox10, TSeries.TSeriesForm.comboBox11 };
            autoLblGroup = new Label[] { TSeries.TSeriesForm.label1, TSeries.TSeriesForm.label2, TSeries.TSeriesForm.label3, TSeries.TSeriesForm.label4, TSeries.TSeriesForm.label5, TSeries.TSeriesForm.label6, TSeries.TSeriesForm.label7, TSeries.TSeriesForm.label8, TSeries.TSeriesForm.label9, TSeries.TSeriesForm.label10, TSeries.TSeriesForm.label11 };
            // Eleven comboboxes pair with label1 to label11 by position, and their addresses go to
            // TSeriesForm_CombxMbArr.
            cmbInit(autoCmbGroup, autoLblGroup, "//ComboBoxItems", ref TSeriesForm_CombxMbArr);
            autoTabpageGroup = new TabPage[] { TSeries.TSeriesForm.tabPage1, TSeries.TSeriesForm.tabPage2, TSeries.TSeriesForm.tabPage3 };
            // Tab pages on TSeries.TSeriesForm.tabControl1 are attached or detached according to
            // the XML isVisible flags.
            tabctrlInit(autoTabpageGroup, TSeries.TSeriesForm.tabControl1, "//TabpageItems");
            //初始化group
            autoGrpbxGroup = new GroupBox[] { TSeries.TSeriesForm.groupBox1, TSeries.TSeriesForm.groupBox2, TSeries.TSeriesForm.groupBox3, TSeries.TSeriesForm.groupBox4, TSeries.TSeriesForm.groupBox5, TSeries.TSeriesForm.groupBox6 };
            // Six group boxes are localised by groupboxID, and each gains another MouseDown
            // handler.
            grpbxInit(autoGrpbxGroup, "//GroupboxItems");
            //初始化checkbox
            autoCkbGroup = new CheckBox[] { TSeries.TSeriesForm.checkBox2 };
            // Only checkBox2 is driven by the XML; its address goes to TSeriesForm_CkbMbArr at
            // index 0.
            ckbInit(autoCkbGroup, "//CheckboxItems", ref TSeriesForm_CkbMbArr);
            //初始化RadioButton
            autoRadiobtGroup = new RadioButton[] { TSeries.TSeriesForm.radioButton1, TSeries.TSeriesForm.radioButton2, TSeries.TSeriesForm.radioButton3, TSeries.TSeriesForm.radioButton4 };
            // Radio items fill TSeriesForm_RadioMbArr in place; a radiobtID of 4 or more is
            // ignored.
            RadioBtInit(autoRadiobtGroup, "//RadioBtItems", TSeriesForm_RadioMbArr);
        }


        //初始化单轴控制界面
        public void MotionCtrlInit()
        {
            //初始化TextBox
            autoTxtbxGroup = new TextBox[] { SportControl.sportControlHandle.textBox1, SportControl.sportControlHandle.textBox2, SportControl.sportControlHandle.textBox3, SportControl.sportControlHandle.textBox4, SportControl.sportControlHandle.textBox5, SportControl.sportControlHandle.textBox6, SportControl.sportControlHandle.textBox7, SportControl.sportControlHandle.textBox8, SportControl.sportControlHandle.textBox54, SportControl.sportControlHandle.textBox55, SportControl.sportControlHandle.textBox56, SportControl.sportControlHandle.textBox57, SportControl.sportControlHandle.textBox58, SportControl.sportControlHandle.textBox59, SportControl.sportControlHandle.textBox60, SportControl.sportControlHandle.textBox61, SportControl.sportControlHandle.textBox62, SportControl.sportControlHandle.textBox63, SportControl.sportControlHandle.textBox64, SportControl.sportControlHandle.textBox65, SportControl.sportControlHandle.textBox9, SportControl.sportControlHandle.textBox10, SportControl.sportControlHandle.textBox11, SportControl.sportControlHandle.textBox12, SportControl.sportControlHandle.textBox13, SportControl.sportControlHandle.textBox14, SportControl.sportControlHandle.textBox15, SportControl.sportControlHandle.textBox16, SportControl.sportControlHandle.textBox17, SportControl.sportControlHandle.textBox18, SportControl.sportControlHandle.textBox19, SportControl.sportControlHandle.textBox20, SportControl.sportControlHandle.textBox66, SportControl.sportControlHandle.textBox67, SportControl.sportControlHandle.textBox21, SportControl.sportControlHandle.textBox22, SportControl.sportControlHandle.textBox23, SportControl.sportControlHandle.textBox24, SportControl.sportControlHandle.textBox25, SportControl.sportControlHandle.textBox26, SportControl.sportControlHandle.textBox27, SportControl.sportControlHandle.textBox28, SportControl.sportControlHandle.textBox29, SportControl.sportControlHandle.textBox30, SportControl.sportControlHandle.textBox31, SportControl.sportControlHandle.textBox32, SportControl.sportControlHandle.textBox33, SportControl.sportControlHandle.textBox34, SportControl.sportControlHandle.textBox35, SportControl.sportControlHandle.textBox36, SportControl.sportControlHandle.textBox37, SportControl.sportControlHandle.textBox38, SportControl.sportControlHandle.textBox39, SportControl.sportControlHandle.textBox40, SportControl.sportControlHandle.textBox41, SportControl.sportControlHandle.textBox42, SportControl.sportControlHandle.textBox43, SportControl.sportControlHandle.textBox44, SportControl.sportControlHandle.textBox45, SportControl.sportControlHandle.textBox46, SportControl.sportControlHandle.textBox47, SportControl.sportControlHandle.textBox48, SportControl.sportControlHandle.textBox49, SportControl.sportControlHandle.textBox50, SportControl.sportControlHandle.textBox51, SportControl.sportControlHandle.textBox52, SportControl.sportControlHandle.textBox53 };
            // As in TSeriesInit, text boxes and labels pair by position: 67 of each, with the XML
            // textboxID indexing both. The two literals must keep the same length and order.
            autoLblGroup = new Label[] { SportControl.sportControlHandle.label5, SportControl.sportControlHandle.label6, SportControl.sportControlHandle.label7, SportControl.sportControlHandle.label8, SportControl.sportControlHandle.label9, SportControl.sportControlHandle.label10, SportControl.sportControlHandle.label11, SportControl.sportControlHandle.label12, SportControl.sportControlHandle.label151, SportControl.sportControlHandle.label152, SportControl.sportControlHandle.label153, SportControl.sportControlHandle.label154, SportControl.sportControlHandle.label155, SportControl.sportControlHandle.label156, SportControl.sportControlHandle.label157, SportControl.sportControlHandle.label158, SportControl.sportControlHandle.label163, SportControl.sportControlHandle.label164, SportControl.sportControlHandle.label165, SportControl.sportControlHandle.label166, SportControl.sportControlHandle.label169, SportControl.sportControlHandle.label170, SportControl.sportControlHandle.label171, SportControl.sportControlHandle.label172, SportControl.sportControlHandle.label173, SportControl.sportControlHandle.label174, SportControl.sportControlHandle.label177, SportControl.sportControlHandle.label178, SportControl.sportControlHandle.label179, SportControl.sportControlHandle.label180, SportControl.sportControlHandle.label181, SportControl.sportControlHandle.label182, SportControl.sportControlHandle.label22, SportControl.sportControlHandle.label23, SportControl.sportControlHandle.label190, SportControl.sportControlHandle.label191, SportControl.sportControlHandle.label192, SportControl.sportControlHandle.label193, SportControl.sportControlHandle.label194, SportControl.sportControlHandle.label195, SportControl.sportControlHandle.label196, SportControl.sportControlHandle.label197, SportControl.sportControlHandle.label198, SportControl.sportControlHandle.label199, SportControl.sportControlHandle.label200, SportControl.sportControlHandle.label201, SportControl.sportControlHandle.label146, SportControl.sportControlHandle.label147, SportControl.sportControlHandle.label148, SportControl.sportControlHandle.label63, SportControl.sportControlHandle.label64, SportControl.sportControlHandle.label65, SportControl.sportControlHandle.label66, SportControl.sportControlHandle.label67, SportControl.sportControlHandle.label73, SportControl.sportControlHandle.label75, SportControl.sportControlHandle.label76, SportControl.sportControlHandle.label77, SportControl.sportControlHandle.label78, SportControl.sportControlHandle.label79, SportControl.sportControlHandle.label80, SportControl.sportControlHandle.label81, SportControl.sportControlHandle.label82, SportControl.sportControlHandle.label84, SportControl.sportControlHandle.label83, SportControl.sportControlHandle.label87, SportControl.sportControlHandle.label86 };
            // The addresses of the 67 boxes go to SportCtrlForm_TxbMbArr by reference.
            txtbxInit(autoTxtbxGroup, autoLblGroup, "//TextboxItems", ref SportCtrlForm_TxbMbArr);
            //初始化combobox
            autoCmbGroup = new ComboBox[] { SportControl.sportControlHandle.comboBox1, SportControl.sportControlHandle.comboBox2, SportControl.sportControlHandle.comboBox3, SportControl.sportControlHandle.comboBox4, SportControl.sportControlHandle.comboBox22, SportControl.sportControlHandle.comboBox23, SportControl.sportControlHandle.comboBox5, SportControl.sportControlHandle.comboBox6, SportControl.sportControlHandle.comboBox7, SportControl.sportControlHandle.comboBox8, SportControl.sportControlHandle.comboBox9, SportControl.sportControlHandle.comboBox10, SportControl.sportControlHandle.comboBox11, SportControl.sportControlHandle.comboBox12, SportControl.sportControlHandle.comboBox13, SportControl.sportControlHandle.comboBox14, SportControl.sportControlHandle.comboBox15, SportControl.sportControlHandle.comboBox16, SportControl.sportControlHandle.comboBox17, SportControl.sportControlHandle.comboBox18, SportControl.sportControlHandle.comboBox19, SportControl.sportControlHandle.comboBox20, SportControl.sportControlHandle.comboBox21 };
            autoLblGroup = new Label[] { SportControl.sportControlHandle.label1, SportControl.sportControlHandle.label2, SportControl.sportControlHandle.label3, SportControl.sportControlHandle.label4, SportControl.sportControlHandle.label13, SportControl.sportControlHandle.label14, SportControl.sportControlHandle.label88, SportControl.sportControlHandle.label89, SportControl.sportControlHandle.label90, SportControl.sportControlHandle.label91, SportControl.sportControlHandle.label95, SportControl.sportControlHandle.label94, SportControl.sportControlHandle.label93, SportControl.sportControlHandle.label92, SportControl.sportControlHandle.label99, SportControl.sportControlHandle.label98, SportControl.sportControlHandle.label97, SportControl.sportControlHandle.label96, SportControl.sportControlHandle.label101, SportControl.sportControlHandle.label100, SportControl.sportControlHandle.label159, SportControl.sportControlHandle.label74, SportControl.sportControlHandle.label85 };
            // 23 comboboxes and 23 labels, paired by position. comboBox22 and comboBox23 sit at
            // indexes 4 and 5, so comboxID 4 sets comboBox22 and label13.
            cmbInit(autoCmbGroup, autoLblGroup, "//ComboBoxItems", ref SportCtrlForm_CombxMbArr);
            //初始化button
            autoBtGroup = new Button[] { SportControl.sportControlHandle.button1, SportControl.sportControlHandle.button2, SportControl.sportControlHandle.button3, SportControl.sportControlHandle.button4, SportControl.sportControlHandle.button23, SportControl.sportControlHandle.button17, SportControl.sportControlHandle.button18, SportControl.sportControlHandle.button19, SportControl.sportControlHandle.button20 };
            // For this form, btInit also fills SportControl.BtChangeStr for captions containing
            // '?', and may set SportControl.SlowDownPara.
            btInit(autoBtGroup, "//ButtonItems", SportCtrlForm_BtMbArr);
            //初始化group
            autoGrpbxGroup = new GroupBox[] { SportControl.sportControlHandle.groupBox4, SportControl.sportControlHandle.groupBox5 };
            grpbxInit(autoGrpbxGroup, "//GroupboxItems");
            //初始化checkbox
            autoCkbGroup = new CheckBox[] { SportControl.sportControlHandle.checkBox2 };
            ckbInit(autoCkbGroup, "//CheckboxItems", ref SportCtrlForm_CkbMbArr);
            //初始化label
            autoLblGroup = new Label[] { SportControl.sportControlHandle.label104, SportControl.sportControlHandle.label105, SportControl.sportControlHandle.label106, SportControl.sportControlHandle.label107 };
            // lblInit indexes autoLblGroup, which the line above set to these four labels, so
            // labelID 0 to 3 address label104 to label107.
            lblInit(autoLblGroup, "//LblItems");
            //初始化picture
            autopicGroup = new PictureBox[] { SportControl.sportControlHandle.pictureBox33, SportControl.sportControlHandle.pictureBox34 };
            autoLblGroup = new Label[] { SportControl.sportControlHandle.label108, SportControl.sportControlHandle.label109 };
            // Each picture box shares its ID with the label at the same position, label108 or
            // label109.
            PicbxInit(autopicGroup, autoLblGroup, "//PicboxItems");
            //初始化tabcntrl
            autoTabpageGroup = new TabPage[] { SportControl.sportControlHandle.tabPage1, SportControl.sportControlHandle.tabPage9, SportControl.sportControlHandle.tabPage2, SportControl.sportControlHandle.tabPage3, SportControl.sportControlHandle.tabPage4, SportControl.sportControlHandle.tabPage5, SportControl.sportControlHandle.tabPage6, SportControl.sportControlHandle.tabPage7, SportControl.sportControlHandle.tabPage8 };
            tabctrlInit(autoTabpageGroup, SportControl.sportControlHandle.tabControl1, "//TabpageItems");
            // UpdateTab runs after tabctrlInit has attached or detached pages, so it sees the tab
            // control in its final state for this file.
            ModbusRW.modbusRWcs.UpdateTab(SportControl.sportControlHandle.tabControl1); //必须初始化该变量
            // Starts the register-reading task the same way ScopeInit does, replacing the previous
            // task reference.
            SetParameter.rdAllReg_Task = new Task(() =>
            {
                ModbusRW.modbusRWcs.Task_ReadAllReg(); //线程执行读全部寄存器
            });
            SetParameter.rdAllReg_Task.Start();
        }

        //radioButton初始化
        public void RadioBtInit(RadioButton[] radioButtons, string singlenode, RadioConfig[] RadioMbArray)
        {
            // Sets text, name and state of radio buttons from items carrying radiobtID. The
            // RadioConfig array is a reference, so writes to its elements reach the caller's
            // static table without ref. isEnable and isVisible are required on each such item. A
            // missing one throws NullReferenceException, reported as
            // EXCEPTION_RESOURCE_ALLOCATION, and later items are not processed.
            try
            {
                XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
                if (rt1 == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt1.ChildNodes;
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        if (itemNode.Attributes["radiobtID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["radiobtID"].Value);
                            if (idex < radioButtons.Length)
                            {
                                // Text is cleared first and Name becomes radiobt_<id>, for example
                                // radiobt_2. A language code with no case therefore leaves the
                                // button blank instead of showing an old caption.
                                radioButtons[idex].Text = "";
                                radioButtons[idex].Name = "radiobt_" + idex.ToString();
                                switch (SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_CHN:
                                        radioButtons[idex].Text = itemNode.Attributes["NameCN"].Value;
                                        break;
                                    case MultyLanguage.Language_TW:
                                        radioButtons[idex].Text = itemNode.Attributes["NameTC"].Value;
                                        break;
                                    case MultyLanguage.Language_EN:
                                        radioButtons[idex].Text = itemNode.Attributes["NameEN"].Value;
                                        break;
                                    case MultyLanguage.Language_KOREAN:
                                        radioButtons[idex].Text = itemNode.Attributes["NameKr"].Value;
                                        break;
                                    case MultyLanguage.Language_RU:
                                        radioButtons[idex].Text = itemNode.Attributes["NameRU"].Value;
                                        break;
                                }
                                // The Modbus pair is updated only when both attributes exist, and
                                // each field only when its text is non-empty. Otherwise the table
                                // keeps its earlier value, which is zero on first use.
                                if (itemNode.Attributes["ModbusAddr"] != null && itemNode.Attributes["Parameter"] != null)
                                {
                                    if (itemNode.Attributes["ModbusAddr"].Value != null && !itemNode.Attributes["ModbusAddr"].Value.Equals(""))
                                    {
                                        RadioMbArray[idex].MbAddr = int.Parse(itemNode.Attributes["ModbusAddr"].Value);
                                    }
                                    if (itemNode.Attributes["Parameter"].Value != null && !itemNode.Attributes["Parameter"].Value.Equals(""))
                                    {
                                        RadioMbArray[idex].Mbvalue = int.Parse(itemNode.Attributes["Parameter"].Value);
                                    }
                                }
                                // State is reset to visible and enabled before the flags are read,
                                // so only the value 0 disables or hides; 1 or any other text
                                // leaves the button shown and usable.
                                radioButtons[idex].Visible = true;
                                radioButtons[idex].Enabled = true;
                                if (itemNode.Attributes["isEnable"].Value == "0")
                                {
                                    radioButtons[idex].Enabled = false;
                                }
                                if (itemNode.Attributes["isVisible"].Value == "0")
                                {
                                    radioButtons[idex].Visible = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }

        //picturebox初始化
        public void PicbxInit(PictureBox[] pictureBoxes, Label[] labels, string singlenode)
        {
            // Names and shows the picture boxes and their labels. There is no try, so a missing
            // picboxID or name attribute throws to MotionCtrlInit's caller and stops the rest of
            // that form's setup. Visibility is kept only when isVisible is exactly 1, and nothing
            // here sets Visible back to true.
            XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
            if (rt1 == null)
            {
                return;
            }
            XmlNodeList nodeList = rt1.ChildNodes;
            if (nodeList != null)
            {
                foreach (XmlNode itemNode in nodeList)
                {
                    int idex = int.Parse(itemNode.Attributes["picboxID"].Value);
                    if (idex < pictureBoxes.Length)
                    {
                        Label lbl = labels[idex]; PictureBox pbx = pictureBoxes[idex];
                        switch (SpecialFunConfig.Language)
                        {
                            case MultyLanguage.Language_CHN:
                                lbl.Text = itemNode.Attributes["NameCN"].InnerText;
                                break;
                            case MultyLanguage.Language_TW:
                                lbl.Text = itemNode.Attributes["NameTC"].InnerText;
                                break;
                            case MultyLanguage.Language_EN:
                                lbl.Text = itemNode.Attributes["NameEN"].InnerText;
                                break;
                            case MultyLanguage.Language_KOREAN:
                                lbl.Text = itemNode.Attributes["NameKr"].InnerText;
                                break;
                            case MultyLanguage.Language_RU:
                                lbl.Text = itemNode.Attributes["NameRU"].InnerText;
                                break;
                        }
                        // Enabled is reset to true first, so only isEnable 0 disables both the box
                        // and its label.
                        pbx.Enabled = true;
                        lbl.Enabled = true;
                        if (itemNode.Attributes["isEnable"].Value == "0")
                        {
                            pbx.Enabled = false;
                            lbl.Enabled = false;
                        }
                        if (itemNode.Attributes["isVisible"].Value != "1")
                        {
                            pbx.Visible = false;
                            lbl.Visible = false;
                        }
                    }
                }
            }
        }


        //计算器界面语言初始化
        public void CalcLangInit()
        {
            // Localises the calculator's eleven labels and one button from CalcCtrlItem elements
            // at any depth below InterfaceLanguage. An item with labelID is treated as a label
            // even if it also has buttonID. IDs past the arrays are skipped, and any exception is
            // reported as EXCEPTION_RESOURCE_ALLOCATION.
            autoLblGroup = new Label[] { calc.calcHandle.label1, calc.calcHandle.label2, calc.calcHandle.label3, calc.calcHandle.label4, calc.calcHandle.label5, calc.calcHandle.label6, calc.calcHandle.label7, calc.calcHandle.label8, calc.calcHandle.label9, calc.calcHandle.label10, calc.calcHandle.label11 };
            autoBtGroup = new Button[] { calc.calcHandle.button1 };
            try
            {
                XmlNodeList nodeList = xmlDoc.SelectNodes("//InterfaceLanguage//CalcCtrlItem");
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        if (itemNode.Attributes["labelID"] != null)
                        {
                            // A non-numeric labelID throws FormatException and ends the whole
                            // pass, leaving later items untranslated.
                            int idex = int.Parse(itemNode.Attributes["labelID"].Value);
                            if (idex >= autoLblGroup.Length)
                            {
                                continue;
                            }
                            Label lab = autoLblGroup[idex];
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    lab.Text = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    lab.Text = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    lab.Text = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    lab.Text = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    lab.Text = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                        }
                        else if (itemNode.Attributes["buttonID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["buttonID"].Value);
                            if (idex < autoBtGroup.Length)
                            {
                                Button bt = autoBtGroup[idex];
                                switch (SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_CHN:
                                        bt.Text = itemNode.Attributes["NameCN"].InnerText;
                                        break;
                                    case MultyLanguage.Language_TW:
                                        bt.Text = itemNode.Attributes["NameTC"].InnerText;
                                        break;
                                    case MultyLanguage.Language_EN:
                                        bt.Text = itemNode.Attributes["NameEN"].InnerText;
                                        break;
                                    case MultyLanguage.Language_KOREAN:
                                        bt.Text = itemNode.Attributes["NameKr"].InnerText;
                                        break;
                                    case MultyLanguage.Language_RU:
                                        bt.Text = itemNode.Attributes["NameRU"].InnerText;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }

        //通讯界面语言初始化
        public void CommunicationLangInit()
        {
            // Localises the communication form from CommunicationCtrlItem elements anywhere in the
            // document. Each item is handled by the first ID attribute it has, checked in the
            // order labelID, comboxID, buttonID, tabpageID, so an item with two IDs affects only
            // the first kind.
            autoLblGroup = new Label[] { CommunicationSetting.CommunicationHandle.label1, CommunicationSetting.CommunicationHandle.label2, CommunicationSetting.CommunicationHandle.label3, CommunicationSetting.CommunicationHandle.label4, CommunicationSetting.CommunicationHandle.label5, CommunicationSetting.CommunicationHandle.label6, CommunicationSetting.CommunicationHandle.label8 };
            autoBtGroup = new Button[] { CommunicationSetting.CommunicationHandle.OpenPortbt, CommunicationSetting.CommunicationHandle.SearchPortbt, CommunicationSetting.CommunicationHandle.IPConbt };
            autoTabpageGroup = new TabPage[] { CommunicationSetting.CommunicationHandle.tabPage1, CommunicationSetting.CommunicationHandle.tabPage2 };
            try
            {
                XmlNodeList nodeList = xmlDoc.SelectNodes("//CommunicationCtrlItem");
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        if (itemNode.Attributes["labelID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["labelID"].Value);
                            if (idex >= autoLblGroup.Length)
                            {
                                continue;
                            }
                            Label lab = autoLblGroup[idex];
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    lab.Text = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    lab.Text = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    lab.Text = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    lab.Text = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    lab.Text = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                        }
                        else if (itemNode.Attributes["comboxID"] != null)
                        {
                            // The comboxID item controls only the baud-rate box; comboxID's own
                            // value is not read. isEnable 0 fixes the box's text to the item's
                            // NameCN value, whatever the language, and disables it. Any other
                            // value enables the box and keeps its text.
                            if (itemNode.Attributes["isEnable"].InnerText == "0")
                            {
                                CommunicationSetting.CommunicationHandle.baudRateComboBox.Text = itemNode.Attributes["NameCN"].InnerText;//波特率设置为
                                CommunicationSetting.CommunicationHandle.baudRateComboBox.Enabled = false;
                            }
                            else
                            {
                                CommunicationSetting.CommunicationHandle.baudRateComboBox.Enabled = true;
                            }
                        }
                        else if (itemNode.Attributes["buttonID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["buttonID"].Value);
                            if (idex < autoBtGroup.Length)
                            {
                                Button bt = autoBtGroup[idex];
                                // tempstr has five slots indexed by buttonID, which is below three
                                // here; only the slot for this button is used. If Language matches
                                // no case, the slot stays null and the Contains call throws,
                                // ending the pass.
                                string[] tempstr = new string[5];
                                switch (SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_CHN:
                                        tempstr[idex] = itemNode.Attributes["NameCN"].InnerText;
                                        break;
                                    case MultyLanguage.Language_TW:
                                        tempstr[idex] = itemNode.Attributes["NameTC"].InnerText;
                                        break;
                                    case MultyLanguage.Language_EN:
                                        tempstr[idex] = itemNode.Attributes["NameEN"].InnerText;
                                        break;
                                    case MultyLanguage.Language_KOREAN:
                                        tempstr[idex] = itemNode.Attributes["NameKr"].InnerText;
                                        break;
                                    case MultyLanguage.Language_RU:
                                        tempstr[idex] = itemNode.Attributes["NameRU"].InnerText;
                                        break;
                                }
                                // A caption containing '?' holds two states. Open?Close shows Open
                                // now and stores Open and Close in CommunicationSetting.btstr:
                                // slots 0 and 1 for button 0, or slots 2 and 3 for any other
                                // button. Text after a second '?' is dropped.
                                if (tempstr[idex].Contains("?")) //按钮需要变换名称
                                {
                                    string[] tempstr2 = tempstr[idex].Split('?');
                                    if (idex == 0)
                                    {
                                        CommunicationSetting.btstr[0] = tempstr2[0];
                                        CommunicationSetting.btstr[1] = tempstr2[1];
                                    }
                                    else
                                    {
                                        CommunicationSetting.btstr[2] = tempstr2[0];
                                        CommunicationSetting.btstr[3] = tempstr2[1];
                                    }
                                    tempstr[idex] = tempstr2[0]; //先用目标字段-连接
                                }
                                bt.Text = tempstr[idex];
                            }
                        }
                        else if (itemNode.Attributes["tabpageID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["tabpageID"].Value);
                            if (idex < autoTabpageGroup.Length)
                            {
                                TabPage lbl = autoTabpageGroup[idex];
                                switch (SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_CHN:
                                        lbl.Text = itemNode.Attributes["NameCN"].InnerText;
                                        break;
                                    case MultyLanguage.Language_TW:
                                        lbl.Text = itemNode.Attributes["NameTC"].InnerText;
                                        break;
                                    case MultyLanguage.Language_EN:
                                        lbl.Text = itemNode.Attributes["NameEN"].InnerText;
                                        break;
                                    case MultyLanguage.Language_KOREAN:
                                        lbl.Text = itemNode.Attributes["NameKr"].InnerText;
                                        break;
                                    case MultyLanguage.Language_RU:
                                        lbl.Text = itemNode.Attributes["NameRU"].InnerText;
                                        break;
                                }
                                // isVisible 0 detaches the tab page, 1 re-attaches it to
                                // tabControl1, and a missing or other value leaves it as it is. A
                                // page re-attached after being detached goes to the end of the tab
                                // strip.
                                if (itemNode.Attributes["isVisible"] != null && itemNode.Attributes["isVisible"].InnerText == "0")
                                {
                                    lbl.Parent = null;
                                }
                                else if (itemNode.Attributes["isVisible"] != null && itemNode.Attributes["isVisible"].InnerText == "1")
                                {
                                    lbl.Parent = CommunicationSetting.CommunicationHandle.tabControl1;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }

        //主界面语言初始化
        public void MainpanelLangInit()
        {
            // Localises the main form's labels and the main grid's column headers from
            // SetParameterCtrlItem elements anywhere in the document. SpecialFunRegister calls
            // this before the grid rows are built. Both loaders hide column 8 afterwards, whatever
            // its isVisible says here.
            int i = 0;
            // labelID indexes this list, so labelID 0 sets label3 and labelID 3 sets label2; the
            // order, not the label names, defines the mapping.
            autoLblGroup = new Label[] { SetParameter.SetParameterHandle.label3, SetParameter.SetParameterHandle.label4, SetParameter.SetParameterHandle.label5, SetParameter.SetParameterHandle.label2, SetParameter.SetParameterHandle.label1, SetParameter.SetParameterHandle.label6 };
            try
            {
                XmlNodeList nodeList = xmlDoc.SelectNodes("//SetParameterCtrlItem");
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        if (itemNode.Attributes["labelID"] != null)
                        {
                            i = int.Parse(itemNode.Attributes["labelID"].Value);
                            if (i >= autoLblGroup.Length)
                            {
                                continue;
                            }
                            Label lab = autoLblGroup[i];
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    lab.Text = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    lab.Text = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    lab.Text = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    lab.Text = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    lab.Text = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                        }
                        else if (itemNode.Attributes["tableHeaderID"] != null)//表格列头ID
                        {
                            // tableHeaderID is not range-checked. An index beyond the grid's
                            // columns throws ArgumentOutOfRangeException, reported as
                            // EXCEPTION_XMLFORMAT, and the remaining items are skipped.
                            i = int.Parse(itemNode.Attributes["tableHeaderID"].Value);
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    SetParameter.SetParameterHandle.dataGridView1.Columns[i].HeaderText = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    SetParameter.SetParameterHandle.dataGridView1.Columns[i].HeaderText = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    SetParameter.SetParameterHandle.dataGridView1.Columns[i].HeaderText = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    SetParameter.SetParameterHandle.dataGridView1.Columns[i].HeaderText = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    SetParameter.SetParameterHandle.dataGridView1.Columns[i].HeaderText = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                            // isVisible 1 shows the column, any other present value hides it, and
                            // an absent attribute keeps its current visibility.
                            if (itemNode.Attributes["isVisible"] != null)
                            {
                                if (itemNode.Attributes["isVisible"].Value == "1")
                                {
                                    SetParameter.SetParameterHandle.dataGridView1.Columns[i].Visible = true;
                                }
                                else
                                {
                                    SetParameter.SetParameterHandle.dataGridView1.Columns[i].Visible = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_XMLFORMAT);
            }
        }

        //文件对比界面
        public void CompareFileLangInit()
        {
            //,对比接口
            autoLblGroup = new Label[] { CommunicationTraffic.trafficHandle.label3, CommunicationTraffic.trafficHandle.label4 };
            // Localises the traffic form's two labels, two buttons, one check box and grid headers
            // from CompareFileCtrlItem elements. Each item is handled by its first ID attribute,
            // checked in the order labelID, buttonID, checkbxID, tableHeaderID. Out-of-range
            // label, button and check box IDs are skipped.
            autoBtGroup = new Button[] { CommunicationTraffic.trafficHandle.button2, CommunicationTraffic.trafficHandle.button3};
            autoCkbGroup = new CheckBox[] { CommunicationTraffic.trafficHandle.checkBox1 };
            try
            {
                XmlNodeList nodeList = xmlDoc.SelectNodes("//CompareFileCtrlItem");
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        if (itemNode.Attributes["labelID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["labelID"].Value);
                            if (idex >= autoLblGroup.Length)
                            {
                                continue;
                            }
                            Label lab = autoLblGroup[idex];
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    lab.Text = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    lab.Text = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    lab.Text = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    lab.Text = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    lab.Text = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                        }
                        else if (itemNode.Attributes["buttonID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["buttonID"].Value);
                            if (idex >= autoBtGroup.Length)
                            {
                                continue;
                            }
                            Button bt = autoBtGroup[idex];
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    bt.Text = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    bt.Text = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    bt.Text = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    bt.Text = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    bt.Text = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                        }
                        else if (itemNode.Attributes["checkbxID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["checkbxID"].Value);
                            if (idex >= autoCkbGroup.Length)
                            {
                                continue;
                            }
                            CheckBox ckb = autoCkbGroup[idex];
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    ckb.Text = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    ckb.Text = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    ckb.Text = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    ckb.Text = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    ckb.Text = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                        }
                        else if (itemNode.Attributes["tableHeaderID"] != null)//表格列头ID
                        {
                            // Column indexes from tableHeaderID are used without a bound check, so
                            // a value past the last column raises an exception that ends the pass.
                            int i = int.Parse(itemNode.Attributes["tableHeaderID"].Value);
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    CommunicationTraffic.trafficHandle.dataGridView1.Columns[i].HeaderText = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    CommunicationTraffic.trafficHandle.dataGridView1.Columns[i].HeaderText = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    CommunicationTraffic.trafficHandle.dataGridView1.Columns[i].HeaderText = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    CommunicationTraffic.trafficHandle.dataGridView1.Columns[i].HeaderText = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    CommunicationTraffic.trafficHandle.dataGridView1.Columns[i].HeaderText = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                            // Only isVisible 1 shows the column; other present values hide it, and
                            // an absent attribute leaves it unchanged.
                            if (itemNode.Attributes["isVisible"] != null)
                            {
                                if (itemNode.Attributes["isVisible"].InnerText == "1")
                                {
                                    CommunicationTraffic.trafficHandle.dataGridView1.Columns[i].Visible = true;
                                }
                                else
                                {
                                    CommunicationTraffic.trafficHandle.dataGridView1.Columns[i].Visible = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }


        //textBox初始化
        public void txtbxInit(TextBox[] textBoxes, Label[] labels, string singlenode, ref int[] TxbMbArray)
        {
            // Configures text boxes and their labels from one XML section and records each box's
            // Modbus address. Each processed item needs textboxID, a name for the current
            // language, ModbusAddr, Parameter, RWAtrribute (read with that spelling), isEnable and
            // isVisible. A missing one is reported as EXCEPTION_RESOURCE_ALLOCATION and leaves
            // later boxes untouched. Handlers are added on each call without removing earlier
            // ones, so initialising a form twice subscribes them twice.
            try
            {
                XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
                if (rt1 == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt1.ChildNodes;
                // The address array is replaced only after the section is found, so a missing
                // section keeps the caller's previous array, which may be null.
                TxbMbArray = new int[textBoxes.Length];
                if (nodeList != null)
                {
                    // These two delegates are shared by all boxes in this call. KeyPress gets a
                    // new delegate per box, and GotFocus is subscribed for every box, read-only or
                    // not.
                    KeyEventHandler textBoxeskeyenter = new KeyEventHandler(FormConfig.formConfig.txb_KeyUp);
                    EventHandler textboxeslostfocus = new EventHandler(FormConfig.formConfig.txt_LostFocus);
                    foreach (XmlNode itemNode in nodeList)
                    {
                        // Comment nodes are skipped because their Attributes is null. The other
                        // item loops here lack this check; they rely on the product file being
                        // loaded with comments ignored.
                        if (itemNode.NodeType != XmlNodeType.Comment)
                        {
                            // A non-numeric textboxID throws FormatException and ends the pass
                            // through the catch below.
                            int idex = int.Parse(itemNode.Attributes["textboxID"].Value);
                            if (idex < textBoxes.Length)
                            {
                                TextBox tx = textBoxes[idex]; Label lab = labels[idex];
                                // Name, text, label and Tag are reset first so nothing from a
                                // previous file survives. The new Name is tbx_<id>, such as tbx_5.
                                tx.Name = "tbx_" + idex.ToString(); tx.Text = ""; lab.Text = ""; tx.Tag = null;
                                switch (SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_CHN:
                                        lab.Text = itemNode.Attributes["NameCN"].Value;
                                        break;
                                    case MultyLanguage.Language_TW:
                                        lab.Text = itemNode.Attributes["NameTC"].Value;
                                        break;
                                    case MultyLanguage.Language_EN:
                                        lab.Text = itemNode.Attributes["NameEN"].Value;
                                        break;
                                    case MultyLanguage.Language_KOREAN:
                                        lab.Text = itemNode.Attributes["NameKr"].Value;
                                        break;
                                    case MultyLanguage.Language_RU:
                                        lab.Text = itemNode.Attributes["NameRU"].Value;
                                        break;
                                }
                                // The address is stored at the same index as the box, so
                                // TxbMbArray[5] is the register behind tbx_5.
                                TxbMbArray[idex] = int.Parse(itemNode.Attributes["ModbusAddr"].Value);
                                tx.Text = itemNode.Attributes["Parameter"].Value;
                                // Read-only boxes get no key or focus-loss handlers. ReadOnly is
                                // set here but never cleared, so a box made read-only by one file
                                // stays read-only when a later file marks it writable.
                                if (itemNode.Attributes["RWAtrribute"].Value == "R")
                                {
                                    tx.ReadOnly = true;
                                }
                                else
                                {
                                    tx.KeyUp += textBoxeskeyenter;
                                    tx.KeyPress += new KeyPressEventHandler(FormConfig.formConfig.txbx_KeyPress);
                                    tx.LostFocus += textboxeslostfocus;
                                }
                                // Enabled and Visible are restored before the flags are read, so
                                // only the value 0 disables or hides.
                                tx.Enabled = true; tx.Visible = true; lab.Visible = true; tx.Tag = null;
                                if (itemNode.Attributes["isEnable"].Value == "0")
                                {
                                    tx.Enabled = false;
                                }
                                if (itemNode.Attributes["isVisible"].Value == "0")
                                {
                                    tx.Visible = false; lab.Visible = false;
                                }
                                // A Remark of int32 or UInt32 is copied to the Tag; any other
                                // Remark, or none, leaves Tag null as reset above.
                                if (itemNode.Attributes["Remark"] != null)
                                {
                                    if (itemNode.Attributes["Remark"].Value == "int32")
                                    {
                                        tx.Tag = "int32";
                                    }
                                    else if (itemNode.Attributes["Remark"].Value == "UInt32")
                                    {
                                        tx.Tag = "UInt32";
                                    }
                                }
                                tx.GotFocus += FormConfig.formConfig.textbox_GotFocus;
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }

        //checkbox初始化
        public void ckbInit(CheckBox[] checkBoxes, string singlenode, ref int[] CkbMbArray)
        {
            // Names and localises each check box by checkboxID and records its Modbus address.
            // Every child of the section must carry checkboxID, isEnable and isVisible; a failure
            // is reported as EXCEPTION_RESOURCE_ALLOCATION.
            try
            {
                XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
                if (rt1 == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt1.ChildNodes;
                // As in txtbxInit, the array is replaced by reference with one zeroed slot per
                // check box, but only after the section is found.
                CkbMbArray = new int[checkBoxes.Length];
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        int idex = int.Parse(itemNode.Attributes["checkboxID"].Value);
                        if (idex < checkBoxes.Length)
                        {
                            CheckBox cbx = checkBoxes[idex];
                            cbx.Name = "ckb_" + idex.ToString();
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    cbx.Text = itemNode.Attributes["NameCN"].Value;
                                    break;
                                case MultyLanguage.Language_TW:
                                    cbx.Text = itemNode.Attributes["NameTC"].Value;
                                    break;
                                case MultyLanguage.Language_EN:
                                    cbx.Text = itemNode.Attributes["NameEN"].Value;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    cbx.Text = itemNode.Attributes["NameKr"].Value;
                                    break;
                                case MultyLanguage.Language_RU:
                                    cbx.Text = itemNode.Attributes["NameRU"].Value;
                                    break;
                            }
                            // The address sits at the check box's ID, pairing ckb_<id> with
                            // CkbMbArray[id].
                            CkbMbArray[idex] = int.Parse(itemNode.Attributes["ModbusAddr"].Value);
                            // Enabled and Visible are reset before the flags are read, so only 0
                            // disables or hides.
                            cbx.Enabled = true; cbx.Visible = true;
                            if (itemNode.Attributes["isEnable"].Value == "0")
                            {
                                cbx.Enabled = false;
                            }
                            if (itemNode.Attributes["isVisible"].Value == "0")
                            {
                                cbx.Visible = false;
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }

        //button初始化
        public void btInit(Button[] buttons, string singlenode, ButtonConfig[] ButtonMbArray)
        {
            // Sets button captions, Modbus pairs and states from buttonItem children; other
            // element names are skipped. i counts split captions across the call, so each one
            // claims the next two slots of SportControl.BtChangeStr, whichever form's buttons are
            // being built. The first caption with '?' fills slots 0 and 1, the next one slots 2
            // and 3.
            int i = 0;
            try
            {
                XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
                if (rt1 == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt1.ChildNodes;
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        // tempstr is recreated for every child, and only slot 0 is used.
                        string[] tempstr = new string[2];
                        if (itemNode.Name.Equals("buttonItem"))
                        {
                            int idex = int.Parse(itemNode.Attributes["buttonID"].Value);
                            if (idex < buttons.Length)
                            {
                                Button btn = buttons[idex];
                                switch (SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_CHN:
                                        tempstr[0] = itemNode.Attributes["NameCN"].Value;
                                        break;
                                    case MultyLanguage.Language_TW:
                                        tempstr[0] = itemNode.Attributes["NameTC"].Value;
                                        break;
                                    case MultyLanguage.Language_EN:
                                        tempstr[0] = itemNode.Attributes["NameEN"].Value;
                                        break;
                                    case MultyLanguage.Language_KOREAN:
                                        tempstr[0] = itemNode.Attributes["NameKr"].Value;
                                        break;
                                    case MultyLanguage.Language_RU:
                                        tempstr[0] = itemNode.Attributes["NameRU"].Value;
                                        break;
                                }
                                // Run?Stop shows Run now and stores Run and Stop in BtChangeStr[i]
                                // and BtChangeStr[i + 1]. A caption without '?' leaves i
                                // unchanged.
                                if (tempstr[0].Contains("?")) //按钮需要变换名称
                                {
                                    string[] tempstr2 = tempstr[0].Split('?');                                
                                    SportControl.BtChangeStr[i] = tempstr2[0];
                                    SportControl.BtChangeStr[i+ 1] = tempstr2[1];
                                    tempstr[0] = SportControl.BtChangeStr[i]; //先用目标字段-连接
                                    i = i + 2;
                                }
                                btn.Text = tempstr[0];
                                // ModbusAddr and Parameter are required integers on every
                                // processed item, and ButtonMbArray is written in place at
                                // buttonID.
                                ButtonMbArray[idex].MbAddr = int.Parse(itemNode.Attributes["ModbusAddr"].Value);
                                ButtonMbArray[idex].Mbvalue = int.Parse(itemNode.Attributes["Parameter"].Value);
                                // SlowDownParameter is optional. When several items carry it, the
                                // last one in document order sets SportControl.SlowDownPara.
                                if (itemNode.Attributes["SlowDownParameter"] != null)
                                {
                                    SportControl.SlowDownPara = int.Parse(itemNode.Attributes["SlowDownParameter"].Value); //减速时间参数
                                }
                                btn.Enabled = true; btn.Visible = true;
                                if (itemNode.Attributes["isEnable"].Value == "0")
                                {
                                    btn.Enabled = false;
                                }
                                if (itemNode.Attributes["isVisible"].Value == "0")
                                {
                                    btn.Visible = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }

        //lab初始化
        public void lblInit(Label[] labels, string singlenode)
        {
            // Sets label texts from the children of singlenode. Both the bound check and the
            // lookup go through autoLblGroup, so the caller must set it to the intended labels
            // first. There is no try, so a child without labelID throws to the caller.
            XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
            if (rt1 == null)
            {
                return;
            }
            XmlNodeList nodeList = rt1.ChildNodes;
            if (nodeList != null)
            {
                foreach (XmlNode itemNode in nodeList)
                {
                    int idex = int.Parse(itemNode.Attributes["labelID"].Value);
                    if (idex < autoLblGroup.Length)
                    {
                        Label lab = autoLblGroup[idex];
                        switch (SpecialFunConfig.Language)
                        {
                            case MultyLanguage.Language_CHN:
                                lab.Text = itemNode.Attributes["NameCN"].InnerText;
                                break;
                            case MultyLanguage.Language_TW:
                                lab.Text = itemNode.Attributes["NameTC"].InnerText;
                                break;
                            case MultyLanguage.Language_EN:
                                lab.Text = itemNode.Attributes["NameEN"].InnerText;
                                break;
                            case MultyLanguage.Language_KOREAN:
                                lab.Text = itemNode.Attributes["NameKr"].InnerText;
                                break;
                            case MultyLanguage.Language_RU:
                                lab.Text = itemNode.Attributes["NameRU"].InnerText;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This parameterless overload fixes the list to the four motion-control labels and reads
        /// labelItem elements from anywhere in the document. Label items with the same IDs in
        /// unrelated sections therefore also apply. No try surrounds it.
        /// </summary>
        public void lblInit()
        {
            autoLblGroup = new Label[] { SportControl.sportControlHandle.label104, SportControl.sportControlHandle.label105, SportControl.sportControlHandle.label106, SportControl.sportControlHandle.label107 };
            XmlNodeList nodeList = xmlDoc.SelectNodes("//labelItem");
            if (nodeList != null)
            {
                foreach (XmlNode itemNode in nodeList)
                {
                    int idex = int.Parse(itemNode.Attributes["labelID"].Value);
                    if (idex < autoLblGroup.Length)
                    {
                        Label lab = autoLblGroup[idex];
                        switch (SpecialFunConfig.Language)
                        {
                            case MultyLanguage.Language_CHN:
                                lab.Text = itemNode.Attributes["NameCN"].InnerText;
                                break;
                            case MultyLanguage.Language_TW:
                                lab.Text = itemNode.Attributes["NameTC"].InnerText;
                                break;
                            case MultyLanguage.Language_EN:
                                lab.Text = itemNode.Attributes["NameEN"].InnerText;
                                break;
                            case MultyLanguage.Language_KOREAN:
                                lab.Text = itemNode.Attributes["NameKr"].InnerText;
                                break;
                            case MultyLanguage.Language_RU:
                                lab.Text = itemNode.Attributes["NameRU"].InnerText;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 此方法用来调整 ComboBox 和 ToolStripComboBox 控件的下拉列表宽度。
        /// 该方法调整下拉列表宽度是通过设置 ComboBox 的 DropDownWidth 属性实现的。
        /// </summary>
        /// <param name="comboBox">要调整下拉列表宽度的ComboBox 或 ToolStripComboBox 控件</param>
        private void AdjustComboBoxDropDownListWidth(object comboBox)
        {
            // Widens the drop-down to fit the longest item. It starts from the control's own
            // width, measures each item's trimmed text with the control's font, and adds the
            // scroll-bar width when there are more items than MaxDropDownItems. With width 120, a
            // widest item of 180 pixels and 25 items over a limit of 20, the result is 180 plus
            // the scroll-bar width. Errors are swallowed. Only the Graphics this method created is
            // disposed; the font belongs to the control.
            Graphics g = null;
            Font font = null;
            try
            {
                ComboBox senderComboBox = null;
                if (comboBox is ComboBox)
                {
                    senderComboBox = (ComboBox)comboBox;
                }
                else if (comboBox is ToolStripComboBox)//设置菜单
                {
                    senderComboBox = ((ToolStripComboBox)comboBox).ComboBox;
                }
                else
                {
                    return;
                }
                int width = senderComboBox.Width;
                g = senderComboBox.CreateGraphics();
                font = senderComboBox.Font;
                // The scroll bar is counted only when the list will scroll; 20 items with a limit
                // of 20 add nothing.
                int vertScrollBarWidth = (senderComboBox.Items.Count > senderComboBox.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;
                int newWidth;
                foreach (object s in senderComboBox.Items)
                {
                    if (s != null)
                    {
                        newWidth = (int)g.MeasureString(s.ToString().Trim(), font).Width + vertScrollBarWidth;
                        if (width < newWidth)
                        {
                            width = newWidth;
                        }
                    }
                }
                // This overwrites the fixed 220 that cmbInit sets first, so a combobox with short
                // items gets a drop-down exactly as wide as itself.
                senderComboBox.DropDownWidth = width;
            }
            catch
            {
            }
            finally
            {
                if (g != null)
                {
                    g.Dispose();
                }
            }
        }
        //combobox初始化
        public void cmbInit(ComboBox[] comboBoxes, Label[] labels, string singlenode, ref int[] CombxMbArray)
        {
            // Fills comboboxes and their labels from children carrying comboxID, and records each
            // Modbus address. Options are the item's own children as Parameter-Name, with Korean
            // reading NameKr. Selecting the first option throws for an item with no options and
            // stops the remaining comboboxes; this is reported as EXCEPTION_RESOURCE_ALLOCATION.
            // The SelectionChangeCommitted lambda is never removed, so re-initialising a form adds
            // another subscription.
            try
            {
                XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
                if (rt1 == null)
                {
                    return;
                }
                // The address array is created once the section exists, with one slot per combobox
                // and 0 for IDs not present.
                CombxMbArray = new int[comboBoxes.Length];
                XmlNodeList nodeList = rt1.ChildNodes;
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        // Comments and items without comboxID are skipped, so this loop tolerates
                        // comment nodes even if the document kept them.
                        if (itemNode.NodeType != XmlNodeType.Comment && itemNode.Attributes["comboxID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["comboxID"].Value);
                            string strtemp = "";
                            if (idex < comboBoxes.Length)
                            {
                                CombxMbArray[idex] = int.Parse(itemNode.Attributes["ModbusAddr"].Value);
                                XmlNodeList nodelist = (itemNode as XmlElement).ChildNodes;
                                // Items are cleared before being re-added, so a second load does
                                // not append duplicates. The Name becomes Cmbx_<id>.
                                comboBoxes[idex].DropDownWidth = 220; comboBoxes[idex].Items.Clear();
                                comboBoxes[idex].Name = "Cmbx_" + idex.ToString();
                                labels[idex].Text = "";
                                {
                                    switch (SpecialFunConfig.Language)
                                    {
                                        case MultyLanguage.Language_CHN:
                                            labels[idex].Text = itemNode.Attributes["NameCN"].Value;
                                            break;
                                        case MultyLanguage.Language_TW:
                                            labels[idex].Text = itemNode.Attributes["NameTC"].Value;
                                            break;
                                        case MultyLanguage.Language_EN:
                                            labels[idex].Text = itemNode.Attributes["NameEN"].Value;
                                            break;
                                        case MultyLanguage.Language_KOREAN:
                                            labels[idex].Text = itemNode.Attributes["NameKr"].Value;
                                            break;
                                        case MultyLanguage.Language_RU:
                                            labels[idex].Text = itemNode.Attributes["NameRU"].Value;
                                            break;
                                    }
                                    for (int i = 0; i < nodelist.Count; i++)
                                    {
                                        switch (SpecialFunConfig.Language)
                                        {
                                            case MultyLanguage.Language_CHN:
                                                strtemp = nodelist.Item(i).Attributes["Parameter"].InnerText + "-" + nodelist.Item(i).Attributes["NameCN"].InnerText;
                                                break;
                                            case MultyLanguage.Language_TW:
                                                strtemp = nodelist.Item(i).Attributes["Parameter"].InnerText + "-" + nodelist.Item(i).Attributes["NameTC"].InnerText;
                                                break;
                                            case MultyLanguage.Language_EN:
                                                strtemp = nodelist.Item(i).Attributes["Parameter"].InnerText + "-" + nodelist.Item(i).Attributes["NameEN"].InnerText;
                                                break;
                                            case MultyLanguage.Language_KOREAN:
                                                strtemp = nodelist.Item(i).Attributes["Parameter"].InnerText + "-" + nodelist.Item(i).Attributes["NameKr"].InnerText;
                                                break;
                                            case MultyLanguage.Language_RU:
                                                strtemp = nodelist.Item(i).Attributes["Parameter"].InnerText + "-" + nodelist.Item(i).Attributes["NameRU"].InnerText;
                                                break;
                                        }
                                        comboBoxes[idex].Items.Add(strtemp);
                                    }
                                    // SelectedIndex 0 shows the first option, and throws
                                    // ArgumentOutOfRangeException when the list is empty.
                                    comboBoxes[idex].SelectedIndex = 0;
                                    comboBoxes[idex].IntegralHeight = false;
                                    comboBoxes[idex].MaxDropDownItems = 20; //下拉项数量
                                    comboBoxes[idex].Tag = null;
                                    // The lowercase bit attribute, if present, becomes the Tag;
                                    // otherwise Tag stays null.
                                    if (itemNode.Attributes["bit"] != null)
                                    {
                                        comboBoxes[idex].Tag = itemNode.Attributes["bit"].InnerText;
                                    }
                                    comboBoxes[idex].SelectionChangeCommitted += (object e, EventArgs a) => { FormConfig.formConfig.Cmbx_SelectionChangeCommitted(e, a); };
                                    comboBoxes[idex].Enabled = true; comboBoxes[idex].Visible = true; labels[idex].Visible = true;
                                    if (itemNode.Attributes["isEnable"].Value == "0")
                                    {
                                        comboBoxes[idex].Enabled = false;
                                    }
                                    if (itemNode.Attributes["isVisible"].Value == "0")
                                    {
                                        comboBoxes[idex].Visible = false; labels[idex].Visible = false;
                                    }
                                    // Width is adjusted last, after all options exist, so the
                                    // measurement sees the full list.
                                    AdjustComboBoxDropDownListWidth(comboBoxes[idex]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }
        //numericupDown初始化
        public void numerupdInit(NumericUpDown[] numericUpDowns, Label[] labels, string singlenode)
        {
            // Sets NumericUpDown values and their label texts from numericUpDownItem children.
            // Labels come from autoLblGroup by the same ID, not from the labels argument. A
            // Parameter outside the control's Minimum and Maximum makes the Value setter throw,
            // which is reported as EXCEPTION_RESOURCE_ALLOCATION and stops the remaining items.
            try
            {
                XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
                if (rt1 == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt1.ChildNodes;
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        if (itemNode.Name.Equals("numericUpDownItem"))
                        {
                            int idex = int.Parse(itemNode.Attributes["numericUpdID"].Value);
                            if (idex < numericUpDowns.Length)
                            {
                                // Parameter is parsed as an int, so a decimal such as 1.5 throws
                                // FormatException.
                                numericUpDowns[idex].Value = int.Parse(itemNode.Attributes["Parameter"].Value);
                                Label lab = autoLblGroup[idex];
                                switch (SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_CHN:
                                        lab.Text = itemNode.Attributes["NameCN"].Value;
                                        break;
                                    case MultyLanguage.Language_TW:
                                        lab.Text = itemNode.Attributes["NameTC"].Value;
                                        break;
                                    case MultyLanguage.Language_EN:
                                        lab.Text = itemNode.Attributes["NameEN"].Value;
                                        break;
                                    case MultyLanguage.Language_KOREAN:
                                        lab.Text = itemNode.Attributes["NameKr"].Value;
                                        break;
                                    case MultyLanguage.Language_RU:
                                        lab.Text = itemNode.Attributes["NameRU"].Value;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }
        /// <summary>
        /// This parameterless overload sets both scratch arrays to empty, so the bound check admits
        /// no non-negative ID and no label changes. Each numericUpDownItem in the document still
        /// needs a numeric numericUpdID, because it is parsed before the check.
        /// </summary>
        public void numerupdInit()
        {
            autoNumerUpdGroup = new NumericUpDown[] { };
            autoLblGroup = new Label[] { };
            XmlNodeList nodeList = xmlDoc.SelectNodes("//numericUpDownItem");
            if (nodeList != null)
            {
                foreach (XmlNode itemNode in nodeList)
                {
                    int idex = int.Parse(itemNode.Attributes["numericUpdID"].Value);
                    if (idex < autoNumerUpdGroup.Length)
                    {
                        NumericUpDown nud = new NumericUpDown();
                        Label lab = autoLblGroup[idex];
                        switch (SpecialFunConfig.Language)
                        {
                            case MultyLanguage.Language_CHN:
                                lab.Text = itemNode.Attributes["NameCN"].Value;
                                break;
                            case MultyLanguage.Language_TW:
                                lab.Text = itemNode.Attributes["NameTC"].Value;
                                break;
                            case MultyLanguage.Language_EN:
                                lab.Text = itemNode.Attributes["NameEN"].Value;
                                break;
                            case MultyLanguage.Language_KOREAN:
                                lab.Text = itemNode.Attributes["NameKr"].Value;
                                break;
                            case MultyLanguage.Language_RU:
                                lab.Text = itemNode.Attributes["NameRU"].Value;
                                break;
                        }
                    }
                }
            }
        }
        //groupbox初始化
        public void grpbxInit(GroupBox[] groupBoxes, string singlenode)
        {
            // Localises group boxes by groupboxID and sets their enabled and visible states;
            // children without groupboxID are skipped. isEnable and isVisible are required. A
            // MouseDown handler is added on each call without removal, so re-initialising a form
            // subscribes it again.
            try
            {
                XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
                if (rt1 == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt1.ChildNodes;
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        if (itemNode.Attributes["groupboxID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["groupboxID"].Value);
                            if (idex < groupBoxes.Length)
                            {
                                GroupBox grp = groupBoxes[idex];
                                switch (SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_CHN:
                                        grp.Text = itemNode.Attributes["NameCN"].InnerText;
                                        break;
                                    case MultyLanguage.Language_TW:
                                        grp.Text = itemNode.Attributes["NameTC"].InnerText;
                                        break;
                                    case MultyLanguage.Language_EN:
                                        grp.Text = itemNode.Attributes["NameEN"].InnerText;
                                        break;
                                    case MultyLanguage.Language_KOREAN:
                                        grp.Text = itemNode.Attributes["NameKr"].InnerText;
                                        break;
                                    case MultyLanguage.Language_RU:
                                        grp.Text = itemNode.Attributes["NameRU"].InnerText;
                                        break;
                                }
                                grp.Enabled = true; grp.Visible = true;
                                // Only the text 0 disables or hides; any other value, including an
                                // empty string, enables and shows.
                                if (itemNode.Attributes["isEnable"].InnerText.Equals("0"))
                                {
                                    grp.Enabled = false;
                                }
                                else
                                {
                                    grp.Enabled = true;
                                }
                                if (itemNode.Attributes["isVisible"].InnerText.Equals("0"))
                                {
                                    grp.Visible = false;
                                }
                                else
                                {
                                    grp.Visible = true;
                                }
                                grp.MouseDown += new MouseEventHandler(FormConfig.formConfig.Ctrl_MouseDown); //增加通用双击方法
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }
        /// <summary>
        /// This parameterless overload covers the two motion-control group boxes. It reads
        /// groupboxItem elements anywhere in the document and sets only their texts.
        /// </summary>
        public void grpbxInit()
        {
            autoGrpbxGroup = new GroupBox[] { SportControl.sportControlHandle.groupBox4, SportControl.sportControlHandle.groupBox5 };
            XmlNodeList nodeList = xmlDoc.SelectNodes("//groupboxItem");
            if (nodeList != null)
            {
                foreach (XmlNode itemNode in nodeList)
                {
                    int idex = int.Parse(itemNode.Attributes["groupboxID"].Value);
                    if (idex < autoGrpbxGroup.Length)
                    {
                        GroupBox grp = autoGrpbxGroup[idex];
                        switch (SpecialFunConfig.Language)
                        {
                            case MultyLanguage.Language_CHN:
                                grp.Text = itemNode.Attributes["NameCN"].InnerText;
                                break;
                            case MultyLanguage.Language_TW:
                                grp.Text = itemNode.Attributes["NameTC"].InnerText;
                                break;
                            case MultyLanguage.Language_EN:
                                grp.Text = itemNode.Attributes["NameEN"].InnerText;
                                break;
                            case MultyLanguage.Language_KOREAN:
                                grp.Text = itemNode.Attributes["NameKr"].InnerText;
                                break;
                            case MultyLanguage.Language_RU:
                                grp.Text = itemNode.Attributes["NameRU"].InnerText;
                                break;
                        }
                    }
                }
            }
        }
        //tabcontrol初始化
        public void tabctrlInit(TabPage[] tabPages, TabControl parentTabCtrl, string singlenode)
        {
            // Sets tab texts, attaches or detaches pages by isVisible, then rewires both forms'
            // tab-change handlers. Every child must carry tabPageID and isVisible. A page attached
            // again after being detached is added at the end, so tab order can change after a
            // reload.
            try
            {
                XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
                if (rt1 == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt1.ChildNodes;
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        int idex = int.Parse(itemNode.Attributes["tabPageID"].Value);
                        if (idex < tabPages.Length)
                        {
                            TabPage tabPage = tabPages[idex];
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    tabPage.Text = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    tabPage.Text = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    tabPage.Text = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    tabPage.Text = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    tabPage.Text = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                            if (itemNode.Attributes["isVisible"].InnerText == "0")
                            {
                                tabPage.Parent = null;
                            }
                            else
                            {
                                // Only visible pages get the MouseDown handler, and it is added
                                // again each time the page is processed.
                                tabPage.Parent = parentTabCtrl;
                                tabPage.MouseDown += new MouseEventHandler(FormConfig.formConfig.Ctrl_MouseDown);
                            }
                        }
                    }
                    // Both forms' handlers are subscribed whichever form is being built, each
                    // removed first so that repeated calls leave one subscription. Both static
                    // form handles must exist at this point; if either is null, the catch below
                    // ends the method.
                    SportControl.sportControlHandle.tabControl1.SelectedIndexChanged -= SportControl.sportControlHandle.tabControl1_SelectedIndexChanged;
                    TSeries.TSeriesForm.tabControl1.SelectedIndexChanged -= TSeries.TSeriesForm.tabControl1_SelectedIndexChanged;
                    SportControl.sportControlHandle.tabControl1.SelectedIndexChanged += new EventHandler(SportControl.sportControlHandle.tabControl1_SelectedIndexChanged);
                    TSeries.TSeriesForm.tabControl1.SelectedIndexChanged += new EventHandler(TSeries.TSeriesForm.tabControl1_SelectedIndexChanged);
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }
        /// <summary>
        /// This parameterless overload covers eight motion-control pages, leaving out tabPage9, and
        /// reads tabpageItem elements anywhere in the document. Its IDs differ from
        /// MotionCtrlInit's list: there tabPage9 is index 1, here tabPage2 is. Hiding the page
        /// named tabPage2 also disables the main form's Scopebt.
        /// </summary>
        public void tabctrlInit()
        {
            autoTabpageGroup = new TabPage[] { SportControl.sportControlHandle.tabPage1, SportControl.sportControlHandle.tabPage2, SportControl.sportControlHandle.tabPage3, SportControl.sportControlHandle.tabPage4, SportControl.sportControlHandle.tabPage5, SportControl.sportControlHandle.tabPage6, SportControl.sportControlHandle.tabPage7, SportControl.sportControlHandle.tabPage8 };
            XmlNodeList nodeList = xmlDoc.SelectNodes("//tabpageItem");
            if (nodeList != null)
            {
                foreach (XmlNode itemNode in nodeList)
                {
                    int idex = int.Parse(itemNode.Attributes["tabPageID"].Value);
                    if (idex < autoTabpageGroup.Length)
                    {
                        TabPage tabpage = autoTabpageGroup[idex];
                        switch (SpecialFunConfig.Language)
                        {
                            case MultyLanguage.Language_CHN:
                                tabpage.Text = itemNode.Attributes["NameCN"].InnerText;
                                break;
                            case MultyLanguage.Language_TW:
                                tabpage.Text = itemNode.Attributes["NameTC"].InnerText;
                                break;
                            case MultyLanguage.Language_EN:
                                tabpage.Text = itemNode.Attributes["NameEN"].InnerText;
                                break;
                            case MultyLanguage.Language_KOREAN:
                                tabpage.Text = itemNode.Attributes["NameKr"].InnerText;
                                break;
                            case MultyLanguage.Language_RU:
                                tabpage.Text = itemNode.Attributes["NameRU"].InnerText;
                                break;
                        }
                        if (itemNode.Attributes["isVisible"].InnerText == "0")
                        {
                            tabpage.Parent = null;
                            // The check depends on the page's Name property being tabPage2.
                            if (tabpage.Name == "tabPage2")
                            {
                                SetParameter.SetParameterHandle.Scopebt.Enabled = false;
                            }
                        }
                        else
                        {
                            tabpage.Parent = SportControl.sportControlHandle.tabControl1;
                        }
                    }
                }
            }
        }

        //toolstrip初始化
        public void ToolstripInit(ToolStripMenuItem[] stripMenuItems, string singlenode)
        {
            // Localises the given menu items and sets their state from toolStripMenuItem children
            // of singlenode that carry toolStripMenuItemID; other children are ignored. Enabled
            // and Visible are reset first, so only 0 turns either one off.
            try
            {
                XmlNode rt1 = xmlDoc.SelectSingleNode(singlenode);
                if (rt1 == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt1.ChildNodes;
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        if (itemNode.Name.Equals("toolStripMenuItem") && itemNode.Attributes["toolStripMenuItemID"] != null)
                        {
                            int idex = int.Parse(itemNode.Attributes["toolStripMenuItemID"].Value);
                            if (idex < stripMenuItems.Length)
                            {
                                ToolStripMenuItem tstripitem = stripMenuItems[idex];
                                switch (SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_CHN:
                                        tstripitem.Text = itemNode.Attributes["NameCN"].InnerText;
                                        break;
                                    case MultyLanguage.Language_TW:
                                        tstripitem.Text = itemNode.Attributes["NameTC"].InnerText;
                                        break;
                                    case MultyLanguage.Language_EN:
                                        tstripitem.Text = itemNode.Attributes["NameEN"].InnerText;
                                        break;
                                    case MultyLanguage.Language_KOREAN:
                                        tstripitem.Text = itemNode.Attributes["NameKr"].InnerText;
                                        break;
                                    case MultyLanguage.Language_RU:
                                        tstripitem.Text = itemNode.Attributes["NameRU"].InnerText;
                                        break;
                                }
                                tstripitem.Enabled = true; tstripitem.Visible = true;
                                if (itemNode.Attributes["isEnable"].InnerText.Equals("0"))
                                {
                                    tstripitem.Enabled = false;
                                }
                                if (itemNode.Attributes["isVisible"].InnerText.Equals("0"))
                                {
                                    tstripitem.Visible = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }
        public void ToolstripInit()
        {
            // toolStripMenuItemID indexes this fixed list, so 0 is Conntool and 18 is
            // ConnectusToolStripMenuItem. Unlike the overload above, every child of
            // ToolStripMenuItems must carry the ID, and a missing one ends the pass through the
            // exception report. In both loaders, NeutralCtrl runs after this and can override item
            // 18.
            autotoolGroup = new ToolStripMenuItem[]
            {
           SetParameter.SetParameterHandle.Conntool,
           SetParameter.SetParameterHandle.toolStripMenuItem2,
           SetParameter.SetParameterHandle.ParaCompareToolStripMenuItem,
           SetParameter.SetParameterHandle.AddfileToolStripMenuItem,
           SetParameter.SetParameterHandle.FuncToolStripMenuItem,
           SetParameter.SetParameterHandle.SportControlToolStripMenuItem,
           SetParameter.SetParameterHandle.ScopeToolStripMenuItem,
           SetParameter.SetParameterHandle.StatusToolStripMenuItem,
           SetParameter.SetParameterHandle.calcToolStripMenuItem,
           SetParameter.SetParameterHandle.LanguageToolStripMenuItem,
           SetParameter.SetParameterHandle.CNToolStripMenuItem,
           SetParameter.SetParameterHandle.TcToolStripMenuItem,
           SetParameter.SetParameterHandle.EnToolStripMenuItem,
           SetParameter.SetParameterHandle.KrToolStripMenuItem,
           SetParameter.SetParameterHandle.SoftToolStripMenuItem,
            SetParameter.SetParameterHandle.SoftUpdateToolStripMenuItem,
            SetParameter.SetParameterHandle.FirmwareUpdateToolStripMenuItem,
            SetParameter.SetParameterHandle.AdministratorToolStripMenuItem,
            SetParameter.SetParameterHandle.ConnectusToolStripMenuItem
            };

            try
            {
                XmlNode rt1 = xmlDoc.SelectSingleNode("//ToolStripMenuItems");
                if (rt1 == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt1.ChildNodes;
                if (nodeList != null)
                {
                    foreach (XmlNode itemNode in nodeList)
                    {
                        int idex = int.Parse(itemNode.Attributes["toolStripMenuItemID"].Value);
                        if (idex < autotoolGroup.Length)
                        {
                            ToolStripMenuItem tstripitem = autotoolGroup[idex];
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    tstripitem.Text = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    tstripitem.Text = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    tstripitem.Text = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    tstripitem.Text = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    tstripitem.Text = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                            // Each matched item is made enabled and visible before the flags are
                            // read. An item with no entry in the file keeps its earlier state,
                            // while an item with an entry is reset.
                            tstripitem.Enabled = true; tstripitem.Visible = true;
                            if (itemNode.Attributes["isEnable"].InnerText.Equals("0"))
                            {
                                tstripitem.Enabled = false;
                            }
                            if (itemNode.Attributes["isVisible"].InnerText.Equals("0"))
                            {
                                tstripitem.Visible = false;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_RESOURCE_ALLOCATION);
            }
        }
        /// /////////////////////////监控界面初始化///////////////////////////////////////////
        public void MonitorInit(string singlenode)
        {
            // Rebuilds the monitor form's two grids from the children of singlenode and records
            // which registers to poll. dataGridView items with dataGridViewID 0 go to the first
            // grid, and all other dataGridView items to the second. MonitorForm_RegAddr and both
            // grids are cleared first, but MonitorForm.AlarmModbusAddr is not, so alarm addresses
            // from earlier files remain.
            MonitorForm.MonitorForm_RegAddr.Clear();
            MonitorForm.MonitorHandle.dataGridView1.Rows.Clear();
            MonitorForm.MonitorHandle.dataGridView2.Rows.Clear();
            // idex and idex1 track the last row added to each grid. j holds the next header column
            // for table 0 and table 1, counted separately.
            int idex = 0; int idex1 = 0; int[] j = new int[2];
            try
            {
                XmlNode rt = xmlDoc.SelectSingleNode(singlenode);
                if (rt == null)
                {
                    return;
                }
                XmlNodeList nodeList = rt.ChildNodes;
                if (nodeList == null)
                {
                    return;
                }
                foreach (XmlNode itemNode in nodeList)
                {
                    if (itemNode.Name.Equals("dataGridView"))
                    {
                        // First-table rows: column 0 address, 1 localised name, 2 Parameter with
                        // Remark in that cell's Tag. ReadRegCount is required on these rows,
                        // because its InnerText is read without a null check.
                        if (itemNode.Attributes["dataGridViewID"].InnerText.Equals("0")) //第一个数据表
                        {
                            idex = MonitorForm.MonitorHandle.dataGridView1.Rows.Add();
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    MonitorForm.MonitorHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    MonitorForm.MonitorHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    MonitorForm.MonitorHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    MonitorForm.MonitorHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    MonitorForm.MonitorHandle.dataGridView1.Rows[idex].Cells[1].Value = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                            MonitorForm.MonitorHandle.dataGridView1.Rows[idex].Cells[0].Value = itemNode.Attributes["ModbusAddr"].InnerText;
                            MonitorForm.MonitorHandle.dataGridView1.Rows[idex].Cells[2].Value = itemNode.Attributes["Parameter"].InnerText;
                            MonitorForm.MonitorHandle.dataGridView1.Rows[idex].Cells[2].Tag = itemNode.Attributes["Remark"].InnerText;
                            var attr = itemNode.Attributes["CleanReg"];
                            // An item with CleanReg gets a button cell in column 3 whose Tag holds
                            // the CleanReg text. Column 3 is then shown and its Name, not its
                            // header text, is set to the localised operation caption. Chinese and
                            // Traditional keep the default captions; the other languages use the
                            // English ones.
                            if (attr != null)
                            {
                                MonitorForm.MonitorHandle.dataGridView1.Columns[3].Visible = true;
                                DataGridViewButtonCell btn = new DataGridViewButtonCell();
                                string OprPosName = "操作";
                                string btnName = "清除";
                                switch (UserContrlHandle.SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_EN:
                                    case MultyLanguage.Language_KOREAN:
                                    case MultyLanguage.Language_RU:
                                        OprPosName = "operation";
                                        btnName = "Chean";
                                        break;
                                    default:
                                        OprPosName = "操作";
                                        btnName = "清除";
                                        break;
                                }
                                btn.Value = btnName; //文本属性
                                MonitorForm.MonitorHandle.dataGridView1.Columns[3].Name = OprPosName;
                                MonitorForm.MonitorHandle.dataGridView1.Rows[idex].Cells[3] = btn;
                                MonitorForm.MonitorHandle.dataGridView1.Rows[idex].Cells[3].Tag = attr.InnerText;
                            }
                            // Only a numeric ReadRegCount registers the address with its count,
                            // for example address 4096 with count 2. A non-numeric value leaves
                            // the row displayed but not registered.
                            if (int.TryParse(itemNode.Attributes["ReadRegCount"].InnerText, out int regCount)) //转化成数值类型
                            {
                                MonitorForm.MonitorForm_RegAddr.Add(Convert.ToInt32(itemNode.Attributes["ModbusAddr"].InnerText), regCount);
                            }
                        }
                        else //第二个数据表
                        {
                            // Second-table rows: column 0 holds the localised name with the
                            // address in its Tag, and column 1 holds Parameter with the optional
                            // BitOffset in its Tag. The address joins AlarmModbusAddr only once,
                            // however many rows share it, so several bit rows can point at one
                            // register.
                            idex1 = MonitorForm.MonitorHandle.dataGridView2.Rows.Add();
                            switch (SpecialFunConfig.Language)
                            {
                                case MultyLanguage.Language_CHN:
                                    MonitorForm.MonitorHandle.dataGridView2.Rows[idex1].Cells[0].Value = itemNode.Attributes["NameCN"].InnerText;
                                    break;
                                case MultyLanguage.Language_TW:
                                    MonitorForm.MonitorHandle.dataGridView2.Rows[idex1].Cells[0].Value = itemNode.Attributes["NameTC"].InnerText;
                                    break;
                                case MultyLanguage.Language_EN:
                                    MonitorForm.MonitorHandle.dataGridView2.Rows[idex1].Cells[0].Value = itemNode.Attributes["NameEN"].InnerText;
                                    break;
                                case MultyLanguage.Language_KOREAN:
                                    MonitorForm.MonitorHandle.dataGridView2.Rows[idex1].Cells[0].Value = itemNode.Attributes["NameKr"].InnerText;
                                    break;
                                case MultyLanguage.Language_RU:
                                    MonitorForm.MonitorHandle.dataGridView2.Rows[idex1].Cells[0].Value = itemNode.Attributes["NameRU"].InnerText;
                                    break;
                            }
                            MonitorForm.MonitorHandle.dataGridView2.Rows[idex1].Cells[1].Value = itemNode.Attributes["Parameter"].InnerText;
                            // Convert.ToInt32 throws on a non-numeric address, which is reported
                            // as EXCEPTION_XMLFORMAT.
                            int mbaddr = Convert.ToInt32(itemNode.Attributes["ModbusAddr"].InnerText);
                            if (!MonitorForm.AlarmModbusAddr.Contains(mbaddr))
                            {
                                MonitorForm.AlarmModbusAddr.Add(mbaddr);
                            }
                            MonitorForm.MonitorHandle.dataGridView2.Rows[idex1].Cells[0].Tag = mbaddr;
                            if (itemNode.Attributes["BitOffset"] != null)
                            {
                                MonitorForm.MonitorHandle.dataGridView2.Rows[idex1].Cells[1].Tag = itemNode.Attributes["BitOffset"].InnerText;
                            }
                        }
                    }
                    else if (itemNode.Name.Equals("TableHeader"))
                    {
                        // Headers fill columns left to right for each table, so the third
                        // TableHeader with tableID 0 names column 2 of dataGridView1. tableIDs
                        // other than 0 and 1 are ignored.
                        string tableID = itemNode.Attributes["tableID"].InnerText;
                        switch (tableID)
                        {
                            case "0":
                                {
                                    switch (SpecialFunConfig.Language)
                                    {
                                        case MultyLanguage.Language_CHN:
                                            MonitorForm.MonitorHandle.dataGridView1.Columns[j[0]++].HeaderText = itemNode.Attributes["NameCN"].InnerText;
                                            break;
                                        case MultyLanguage.Language_TW:
                                            MonitorForm.MonitorHandle.dataGridView1.Columns[j[0]++].HeaderText = itemNode.Attributes["NameTC"].InnerText;
                                            break;
                                        case MultyLanguage.Language_EN:
                                            MonitorForm.MonitorHandle.dataGridView1.Columns[j[0]++].HeaderText = itemNode.Attributes["NameEN"].InnerText;
                                            break;
                                        case MultyLanguage.Language_KOREAN:
                                            MonitorForm.MonitorHandle.dataGridView1.Columns[j[0]++].HeaderText = itemNode.Attributes["NameKr"].InnerText;
                                            break;
                                        case MultyLanguage.Language_RU:
                                            MonitorForm.MonitorHandle.dataGridView1.Columns[j[0]++].HeaderText = itemNode.Attributes["NameRU"].InnerText;
                                            break;
                                    }
                                    break;
                                }
                            case "1":
                                {
                                    switch (SpecialFunConfig.Language)
                                    {
                                        case MultyLanguage.Language_CHN:
                                            MonitorForm.MonitorHandle.dataGridView2.Columns[j[1]++].HeaderText = itemNode.Attributes["NameCN"].InnerText;
                                            break;
                                        case MultyLanguage.Language_TW:
                                            MonitorForm.MonitorHandle.dataGridView2.Columns[j[1]++].HeaderText = itemNode.Attributes["NameTC"].InnerText;
                                            break;
                                        case MultyLanguage.Language_EN:
                                            MonitorForm.MonitorHandle.dataGridView2.Columns[j[1]++].HeaderText = itemNode.Attributes["NameEN"].InnerText;
                                            break;
                                        case MultyLanguage.Language_KOREAN:
                                            MonitorForm.MonitorHandle.dataGridView2.Columns[j[1]++].HeaderText = itemNode.Attributes["NameKr"].InnerText;
                                            break;
                                        case MultyLanguage.Language_RU:
                                            MonitorForm.MonitorHandle.dataGridView2.Columns[j[1]++].HeaderText = itemNode.Attributes["NameRU"].InnerText;
                                            break;
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
            catch (Exception)
            {
                ModbusRW.modbusRWcs.ExceptionHandling(ModbusRW.EXCEPTION_XMLFORMAT);
            }
        }

        /// <summary>
        /// Reads a user-chosen file as bytes and wraps them as Base64 text in a new image element
        /// appended to the root of PIC123.xml in the startup folder. The result is saved as
        /// docSave.xml, leaving PIC123.xml unchanged. Errors show the full exception text.
        /// </summary>
        public void Example()
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    XmlDocument xml_Doc = new XmlDocument();
                    // PIC123.xml must exist in the startup folder and have a root element, because
                    // the new node is appended to DocumentElement.
                    xml_Doc.Load(Application.StartupPath + "\\PIC123.xml");
                    XmlElement xe_Node = xml_Doc.CreateElement("image");
                    // The whole file is read in one Read call into a buffer sized to its length,
                    // then Base64-encoded, which grows it by about a third.
                    FileStream fs = new FileStream(openFileDialog1.FileName, FileMode.Open);
                    BinaryReader br = new BinaryReader(fs);
                    byte[] ba = new byte[br.BaseStream.Length];
                    br.Read(ba, 0, Convert.ToInt32(br.BaseStream.Length));
                    string basestr = Convert.ToBase64String(ba);
                    fs.Close(); br.Close();
                    XmlText xt_Node;
                    xt_Node = xml_Doc.CreateTextNode(basestr);
                    // The element is appended first, so LastChild is that element, and it receives
                    // the text node.
                    xml_Doc.DocumentElement.AppendChild(xe_Node);
                    xml_Doc.DocumentElement.LastChild.AppendChild(xt_Node);
                    xml_Doc.Save(Application.StartupPath + "\\docSave.xml");
                    MessageBox.Show("保存成功！");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Embeds a chosen PDF as Base64 in the XML file named after DriverNametxb, located
        /// directly under XmlFile, and saves it. The static xmlDoc is replaced by that document, so
        /// initialisers called later read it.
        /// </summary>
        public void SavePicStream()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "PDF文档(*.pdf)|*.pdf";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    FileStream fs = new FileStream(ofd.FileName, FileMode.Open);
                    BinaryReader br = new BinaryReader(fs);
                    byte[] ba = new byte[br.BaseStream.Length];
                    br.Read(ba, 0, Convert.ToInt32(br.BaseStream.Length));
                    string basestr = Convert.ToBase64String(ba);
                    fs.Close(); br.Close();
                    xmlDoc = new XmlDocument();
                    string path = Application.StartupPath + "\\XmlFile\\" + SetParameter.SetParameterHandle.DriverNametxb.Text + ".xml";
                    // This load does not use the comment-ignoring settings, so comments in the
                    // file are kept and saved back.
                    xmlDoc.Load(path);
                    XmlElement xe_Root = xmlDoc.DocumentElement;
                    XmlNode rt = xmlDoc.SelectSingleNode("//ProductPicAndManual");
                    // There are three cases. With no container, both elements are created. A
                    // container without ProductManual gets one added. An existing ProductManual
                    // anywhere in the document has its text overwritten.
                    if (rt == null)//节点不存在，就是需要创建的节点
                    {
                        XmlElement xe_Node = xmlDoc.CreateElement("ProductManual");
                        xe_Node.InnerText = basestr;
                        rt = xmlDoc.CreateElement("ProductPicAndManual");
                        xe_Root.AppendChild(rt);
                        rt.AppendChild(xe_Node);
                    }
                    else
                    {
                        XmlNode rt1 = xmlDoc.SelectSingleNode("//ProductManual");
                        if (rt1 == null)
                        {
                            XmlElement xe_Node = xmlDoc.CreateElement("ProductManual");
                            xe_Node.InnerText = basestr;
                            rt.AppendChild(xe_Node);
                        }
                        else
                        {
                            ((XmlElement)rt1).InnerText = basestr;//更新节点
                        }
                    }
                    xmlDoc.Save(path);
                    MessageBox.Show("保存成功！");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }
        //保存用户手册
        public void ReadPdfStream()
        {
            // Writes the manual embedded in ProductManual to a PDF under UserManual and opens it
            // with the associated application. Korean uses the Chinese folder and name parts.
            // Russian matches no case, so its file lands directly in UserManual, named after the
            // driver alone. With English and driver name D1, the path ends in
            // Manual-EN//EXAMPLETECHD1User Manual.pdf. Without ProductManual, nothing is written
            // or opened.
            string filepath = null;
            string prepdfname = ""; string pdfname = "";
            filepath = Application.StartupPath + "//UserManual";
            try
            {
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }
                switch (UserContrlHandle.SpecialFunConfig.Language)
                {
                    case MultyLanguage.Language_CHN:
                    case MultyLanguage.Language_KOREAN:
                        filepath += "//Manual-CN";
                        prepdfname = "示例科技";
                        pdfname = "用户手册";
                        break;
                    case MultyLanguage.Language_TW:
                        filepath += "//Manual-TC";
                        prepdfname = "示例科技";
                        pdfname = "用戶手冊";
                        break;
                    case MultyLanguage.Language_EN:
                        filepath += "//Manual-EN";
                        prepdfname = "EXAMPLETECH";
                        pdfname = "User Manual";
                        break;
                }
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }
                filepath = filepath + "//" + prepdfname + SetParameter.SetParameterHandle.DriverNametxb.Text.Trim() + pdfname + ".pdf";
                XmlNode rt = xmlDoc.SelectSingleNode("//ProductManual");
                if (rt != null)
                {
                    // Convert.FromBase64String throws FormatException on malformed text, and the
                    // catch shows it in a message box.
                    byte[] bt = Convert.FromBase64String(rt.InnerText);
                    FileStream fs = null;
                    // An existing file is emptied and written from its start.
                    if (File.Exists(filepath))
                    {
                        fs = new FileStream(filepath, FileMode.Truncate);
                    }
                    else
                    {
                        fs = new FileStream(filepath, FileMode.CreateNew);
                    }
                    // The writer and stream are closed before Process.Start, so the viewer opens a
                    // complete file.
                    BinaryWriter bw = new BinaryWriter(fs);
                    bw.Write(bt, 0, bt.Length);
                    bw.Close(); fs.Close();
                    System.Diagnostics.Process.Start(filepath); 
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        //从xml获取产品图片
        public void ReadPicStream(XmlDocument xmlDoc)
        {
            // Decodes the Base64 text of the ProductImage node, when present, into a new
            // MemoryStream. The parameter shadows the static xmlDoc; xmlInit passes the document
            // it has just loaded. Malformed Base64 throws FormatException, which is shown in a
            // message box and does not stop xmlInit.
            try
            {
                XmlNode rt = xmlDoc.SelectSingleNode("//ProductImage");
                if (rt != null)
                {
                    byte[] bt = Convert.FromBase64String(rt.InnerText);
                    MemoryStream ms = new MemoryStream();
                    ms.Write(bt, 0, bt.Length);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}

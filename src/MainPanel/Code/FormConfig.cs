/*
 * Records the starting layout of a container's controls and rescales them in proportion when the
 * container resizes. It also loads and saves connection settings in INI files through the Win32
 * profile-string calls, and turns edits in text boxes, combo boxes and buttons into Modbus
 * register writes. Each write is also stored in ModbusRW.MbData. The handlers find a register from
 * the form's name plus the number after '_' in the control's name. Text boxes rely on shared
 * state: textbox_GotFocus stores a baseline that the Enter and LostFocus handlers compare against,
 * so focus must arrive before either commit path runs. A helper also raises the last part of the
 * assembly version numbers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.IO;
using ZedGraph;

namespace MainPanel.Code
{
    /// <summary>
    /// Keeps, for each container, a flat list of control rectangles taken once and rescales the
    /// container's descendants from it. Entry 0 is the container itself, and the rest follow the
    /// depth-first order in which ctrlInfo visits children.
    /// </summary>
    internal class BaseFormAuto
    {
         /// <summary>
         /// Every field here is static, so any instance behaves the same as this shared one.
         /// </summary>
         public static BaseFormAuto BaseFormHandle = new BaseFormAuto();
        public static System.Collections.Generic.List<CtrlRect> MotionCtrlHandle = new System.Collections.Generic.List<CtrlRect>();
        /// <summary>
        /// Layout list used for the container named "TSeries".
        /// </summary>
        public static System.Collections.Generic.List<CtrlRect> TSeriesHandle = new System.Collections.Generic.List<CtrlRect>();

        /// <summary>
        /// Layout list used for the container named "Mainpicgbx".
        /// </summary>
        public static System.Collections.Generic.List<CtrlRect> Mainpicgbx = new System.Collections.Generic.List<CtrlRect>();
              


        /// <summary>
        /// A value type, so each Add stores its own copy of the geometry as it was at that moment.
        /// </summary>
        public struct CtrlRect
        {
            public int Left;
            public int Top;
            public int Width;
            public int Height;
            public float FontSize;
        }
        /// <summary>
        /// Running index into a layout list. AutoScaleControl advances it for every descendant
        /// across its recursive calls, so it lives outside the method.
        /// </summary>
        public static int ctrlno = 0;


        /// <summary>
        /// Pre-order walk: each child is added before its own children, giving parent, then its
        /// subtree, then the next sibling. AutoScaleControl reads entries back in the same order,
        /// so adding or removing controls after recording makes the indices no longer match.
        /// </summary>
        public void ctrlInfo(Control ctrl, System.Collections.Generic.List<CtrlRect> oldctrl)
        {
            foreach (Control child in ctrl.Controls)
            {
                CtrlRect controlrec;
                controlrec.Left = child.Left;
                controlrec.Top = child.Top;
                controlrec.Width = child.Width;
                controlrec.Height = child.Height;
                controlrec.FontSize = child.Font.Size;



                oldctrl.Add(controlrec); 
                if(child.Controls.Count > 0)
                {
                    ctrlInfo(child, oldctrl);
                }
            
            }
        }

        /// <summary>
        /// Scales from the ratio of the current size to the recorded one. Example: recorded at
        /// 800x600 and now 1000x450, wScale is 1.25 and hScale is 0.75. A child recorded at Left
        /// 40, Top 100, Width 200 becomes Left 50, Top 75, Width 250.
        /// </summary>
        public void CtrlAutoSize(Control mForm, System.Collections.Generic.List<CtrlRect> oldctrl)
        {
            float wScale;
            float hScale;
            // The layout is recorded only while the list is empty, so once, from the size the
            // container has on its first call. Every later call scales against that recorded
            // size.
            if (oldctrl.Count == 0)
            {

                CtrlRect controlrec;
                controlrec.Left = mForm.Left;
                controlrec.Top = mForm.Top;
                controlrec.Width = mForm.Width;
                controlrec.Height = mForm.Height;  
                controlrec.FontSize = mForm.Font.Size;
                oldctrl.Add(controlrec);
                ctrlInfo(mForm, oldctrl);  // 获取初始窗口内所有控件位置大小

            }
            wScale = (float)mForm.Width / (float)oldctrl[0].Width;
            hScale = (float)mForm.Height / (float)oldctrl[0].Height;
            // Starts at 1 because entry 0 is the container itself, whose own bounds are not
            // changed here.
            ctrlno = 1;
            AutoScaleControl(mForm, wScale, hScale, oldctrl);  // 重新设置控件位置
        }   

        /// <summary>
        /// Reads the entry at ctrlno and advances it once per control before recursing, so children
        /// read the entries that directly follow their parent, just as ctrlInfo wrote them.
        /// </summary>
        private void AutoScaleControl(Control ctl, float wScale, float hScale, System.Collections.Generic.List<CtrlRect> oldctrl)
        {
            int ctrLeft0, ctrTop0, ctrWidth0, ctrHeight0;  // 记录刚拖动窗口大小时的控件位置、大小

            foreach (Control c in ctl.Controls)
            {
                ctrLeft0 = oldctrl[ctrlno].Left;
                ctrTop0 = oldctrl[ctrlno].Top;
                ctrWidth0 = oldctrl[ctrlno].Width;
                ctrHeight0 = oldctrl[ctrlno].Height;
  
                // The int cast drops the fraction: 45 * 1.25 = 56.25 becomes 56.
                c.Left = (int)((ctrLeft0) * wScale);       // 新旧窗体之间的比例，相对尺寸
                c.Top = (int)(ctrTop0 * hScale);        // 新旧窗体之间的比例，相对尺寸
                c.Width = (int)(ctrWidth0 * wScale);    // 只与最初的大小相关，因此不会有累计误差
                c.Height = (int)(ctrHeight0 * hScale);

                ++ctrlno;
                if(c.Controls.Count > 0)
                {
                    AutoScaleControl(c, wScale, hScale, oldctrl);  // 对所有子控件进行重新位置、大小设置
                }
            }
                
        }

        /// <summary>
        /// Picks the layout list by the container's name. Each of the two names has its own list,
        /// so recordings do not mix, and a container with any other name is left as it is.
        /// </summary>
        public void formAutosize(Control grb)
        {
            // Mainpicgbx is a static field that is set when it is declared, so it is not null
            // unless something assigns null to it.
            ctrlno = 0;
            if (Mainpicgbx == null)
                return;
            if(grb.Name == "Mainpicgbx")
            {
                CtrlAutoSize(grb, Mainpicgbx);
            }
            else if(grb.Name == "TSeries")
            {
                CtrlAutoSize(grb, TSeriesHandle);
            }
        }
    }


    public class FormConfig
    {
        /// <summary>
        /// Connection settings held as static fields. The values set here are defaults that stay in
        /// use until LoadParameter finds the INI file.
        /// </summary>
        public struct RtConfig
        {
            public static string com = "COM1";
            public static string BaudRate = "115200";
            public static string IPAddr = "192.168.0.123";
            public static string Port = "502";
        }
        public static FormConfig formConfig = new FormConfig();
        /// <summary>
        /// Passed as the second argument of every MultyWrite here, alongside a two-word buffer.
        /// </summary>
        public static int MultyFlag = 2;
        public static DataGridViewComboBoxCell cbcellnew = new DataGridViewComboBoxCell();


        /// <summary>
        /// Both INI files sit beside the executable. FileName holds the settings and FileName1 the
        /// administrator entry. Both use the section name below.
        /// </summary>
        private string FileName = Application.StartupPath + "\\RtConfig.ini";
        private string FileName1 = Application.StartupPath + "\\Administrator.ini";
        private string CurrentParameter;
        private string section = "Configuration";//ini配置文件节点名称

        [DllImport("kernel32")]  //写ini文件的API
        public static extern long WritePrivateProfileString(string section,string key,string val,string filePath);
        [DllImport("kernel32")]  // 取得ini文件的API
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal,int size,string filePath);


        /// <summary>
        /// One buffer reused by every read. Each read copies its text out with ToString straight
        /// away, so the next read does not change earlier results. Values longer than the
        /// 1024-character size are cut short by the API.
        /// </summary>
        private StringBuilder temp = new StringBuilder(1024);

        //取值
        public void GetIniValue(string section, string key, out string val)
        {
            // The empty default makes a missing key come back as "". The section parameter hides
            // the field of the same name.
            GetPrivateProfileString(section, key, "", this.temp, 1024, this.FileName);
            val = this.temp.ToString();
        }

        public void LoadParameter()
        {
            // When the file is absent nothing changes, so the RtConfig defaults stay. Each key
            // passes through CurrentParameter before it is copied to its target.
            if (File.Exists(FileName))
            {
                GetIniValue(section, "Language", out CurrentParameter);
                // Language must hold a number: the "" returned for a missing key makes
                // Convert.ToInt16 throw.
                UserContrlHandle.SpecialFunConfig.Language = Convert.ToInt16(CurrentParameter);

                GetIniValue(section, "COM", out CurrentParameter);
                RtConfig.com = CurrentParameter;

                GetIniValue(section, "BaudRate", out CurrentParameter);
                RtConfig.BaudRate = CurrentParameter;

                GetIniValue(section, "IPAddr", out CurrentParameter);
                RtConfig.IPAddr = CurrentParameter;

                GetIniValue(section, "Port", out CurrentParameter);
                RtConfig.Port = CurrentParameter;

                GetIniValue(section, "ProductName", out CurrentParameter);
                // Writes into a text box on SetParameter's shared form, so SetParameterHandle must
                // be set before this runs.
                SetParameter.SetParameterHandle.DriverNametxb.Text = CurrentParameter;

                GetIniValue(section, "Path", out CurrentParameter);
                SetParameter.currentPath = CurrentParameter;

                GetIniValue(section, "AutoUpdate", out CurrentParameter);
                // The comparison is case-sensitive and matches the "True" that SaveParameter
                // writes. Any other text, including a missing key, gives false.
                UserContrlHandle.SpecialFunConfig.AutoUpdate = CurrentParameter == "True";
            }

        }


        public void GetAdmValue(string section, string key, out string val)
        {
            GetPrivateProfileString(section, key, "", this.temp, 1024, this.FileName1);
            val = this.temp.ToString();
        }
        public void LoadAdm()
        {
            // Reads from the administrator file with the same section name. When that file is
            // absent, the AdministratorEnter fields keep their earlier values.
            if (File.Exists(FileName1))
            {
                GetAdmValue(section, "ID", out CurrentParameter);
                AdministratorEnter.id = CurrentParameter;

                GetAdmValue(section, "Password", out CurrentParameter);
                AdministratorEnter.pwds = CurrentParameter;
            }
        }

        //保存数据
        public void SaveParameter()
        {
            // Creates an empty file first with CreateNew. The writes below then fill the section.
            // Every key LoadParameter reads is written under the same name, so saving and then
            // loading restores them.
            if (!System.IO.File.Exists(FileName))
            {
                System.IO.FileStream fs = new System.IO.FileStream(FileName, System.IO.FileMode.CreateNew);
                fs.Close();
            }

            WritePrivateProfileString(section, "Language", Convert.ToString(UserContrlHandle.SpecialFunConfig.Language), FileName);
            WritePrivateProfileString(section, "COM", FormConfig.RtConfig.com, FileName);
            WritePrivateProfileString(section, "BaudRate", FormConfig.RtConfig.BaudRate, FileName);
            WritePrivateProfileString(section, "IPAddr", FormConfig.RtConfig.IPAddr, FileName);
            WritePrivateProfileString(section, "Port", FormConfig.RtConfig.Port, FileName);
            WritePrivateProfileString(section, "ProductName", SetParameter.SetParameterHandle.DriverNametxb.Text, FileName);
            WritePrivateProfileString(section, "Path", Convert.ToString(SetParameter.currentPath), FileName);
            WritePrivateProfileString(section, "AutoUpdate", Convert.ToString(UserContrlHandle.SpecialFunConfig.AutoUpdate), FileName);

        }


        //判断是否为数字
        public bool isNumberic(string value)
        {
            // Accepts an optional leading minus followed only by digits: "12" and "-7" pass, while
            // "1.5", "+3" and "" fail. The length is not bounded, so digit strings beyond the int
            // range also pass.
            Regex regx = new Regex(@"^-?\d+$");
            if (regx.IsMatch(value))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Slot 0 holds the value when the box got focus and slot 1 the value at commit. One array
        /// serves every box, so a box must get focus before its Enter or LostFocus commit is
        /// compared.
        /// </summary>
        private int[] tbxfocus = new int[3];
        /// <summary>
        /// Enter commits a text box. The write happens only when a transport is connected, the box
        /// is editable and the value differs from the focus baseline.
        /// </summary>
        public void txb_KeyUp(object sender, KeyEventArgs e)
        {
            
            int indexes;
            int reg = 0;
            int vals;
            short[] wdata = new short[2];
            var txb = (TextBox)sender;

            Form Nameform = txb.FindForm();

            // The part after the first '_' in the box name indexes the form's register table. A
            // name without '_' or with a non-numeric part throws.
            indexes = Convert.ToInt32(txb.Name.Split('_')[1]);

            if(e.KeyCode == Keys.Enter)
            {
                // Text that is not a number counts as 0 here; the numeric check below then resets
                // it to "0".
                int.TryParse(txb.Text, out tbxfocus[1]);
                // Either transport counts as connected: an open serial port, or a socket client
                // that exists and is connected.
                if ((ModbusRW.sp.IsOpen ) || (ModbusRW.sockClient != null && ModbusRW.sockClient.Connected))
                {
                    if (!(txb.ReadOnly))     
                    {
                        if (((tbxfocus[0] != tbxfocus[1])))
                        {
                            // A form named "SportControl" uses its own table, and any other form
                            // falls back to the TSeries table.
                            if (Nameform.Name.Equals("SportControl"))
                            {
                                reg = UserContrlHandle.SportCtrlForm_TxbMbArr[indexes];
                            }
                            else
                            {
                                reg = UserContrlHandle.TSeriesForm_TxbMbArr[indexes];
                            }

                            if (!isNumberic(txb.Text))
                            {
                                txb.Text = "0";
                                return;
                            }

                            vals = Convert.ToInt32(txb.Text);

                            // 32-bit values take two registers, the low word at reg and the high
                            // word at reg + 1. Example: 70000 is 0x11170, giving 0x1170 (4464) and
                            // 1. For -2 the words are 0xFFFE and 0xFFFF.
                            if ((txb.Tag as string) == "uint32"
                            || (txb.Tag as string) == "UInt32"
                            || (txb.Tag as string) == "int32")
                            {
                                wdata[0] = (short)(vals & 0xffff);
                                wdata[1] = (short)(vals >> 16 & 0xffff);
                                ModbusRW.MbData[reg] = (ushort)wdata[0];
                                ModbusRW.MbData[reg + 1] = (ushort)wdata[1];
                                ModbusRW.modbusRWcs.MultyWrite(reg, MultyFlag, wdata);
                            }
                            else
                            {
                                // The stored value keeps only the low 16 bits (-1 is stored as
                                // 65535), while WriteRegister receives the full int.
                                ModbusRW.MbData[reg] = (ushort)vals;
                                ModbusRW.modbusRWcs.WriteRegister(reg, vals);

                               
                            }
                                
                        }
                    }

                   
                }


            }




        }

        /// <summary>
        /// Setting Handled drops the character. Only digits, backspace (8), '.' (46) and '-' (45)
        /// get past the first check.
        /// </summary>
        public void txbx_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar < '0' || e.KeyChar > '9')
            {
                if(e.KeyChar != 8)
                {
                    if (e.KeyChar != 46)
                    {
                        if (e.KeyChar != 45)
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
        
             // A '-' is allowed only at the caret's first position and only once. A '.' is allowed
             // only away from the first position and only once.
             if (e.KeyChar == '-')

                {
                    if ((((TextBox)sender).SelectionStart != 0) || (((TextBox)sender).Text.IndexOf("-") >= 0))
                    {
                        e.Handled = true;
                    }
                }
                else if (e.KeyChar == '.')
                {
                    if ((((TextBox)sender).SelectionStart == 0) || (((TextBox)sender).Text.IndexOf(".") >= 0))
                    {
                        e.Handled = true;
                    }
                }
        }

        /// <summary>
        /// Stores the value at focus as the baseline for the change check. Text that is not an
        /// integer counts as 0.
        /// </summary>
        public void textbox_GotFocus(object sender, EventArgs e)
        {
            var textb = (TextBox)sender;
                Array.Clear(tbxfocus, 0, tbxfocus.Length);
                int.TryParse(textb.Text, out tbxfocus[0]);
        }

       /// <summary>
       /// Works the same as the Enter branch of txb_KeyUp, except that text that is not a number is
       /// left as it is with nothing written, and only the "UInt32" and "int32" tags get the
       /// two-register write here.
       /// </summary>
       public void txt_LostFocus(object sender,EventArgs e)
       {

            int indexes;
            int reg = 0;
            int vals;
            short[] wdata = new short[2];
            var txb = (TextBox)sender;

            Form Nameform = txb.FindForm();

            indexes = Convert.ToInt32(txb.Name.Split('_')[1]);

            
                if (!int.TryParse(txb.Text, out tbxfocus[1]))
                    return;
               
                if ((ModbusRW.sp.IsOpen) || (ModbusRW.sockClient != null && ModbusRW.sockClient.Connected))
                {
                    if (!(txb.ReadOnly))     
                    {
                        if (((tbxfocus[0] != tbxfocus[1])))
                        {
                            if (Nameform.Name.Equals("SportControl"))
                            {
                                reg = UserContrlHandle.SportCtrlForm_TxbMbArr[indexes];
                            }
                            else
                            {
                               
                                reg = UserContrlHandle.TSeriesForm_TxbMbArr[indexes];
                               
                            }

                            // TryParse already succeeded on the same text, so this conversion
                            // cannot fail.
                            vals = Convert.ToInt32(txb.Text);

                            if ((txb.Tag as string) == "UInt32"
                            || (txb.Tag as string) == "int32")
                            {
                                wdata[0] = (short)(vals & 0xffff);
                                wdata[1] = (short)(vals >> 16 & 0xffff);
                                ModbusRW.MbData[reg] = (ushort)wdata[0];
                                ModbusRW.MbData[reg + 1] = (ushort)wdata[1];
                                ModbusRW.modbusRWcs.MultyWrite(reg, MultyFlag, wdata);
                            }
                            else
                            {
                                ModbusRW.MbData[reg] = (ushort)vals;
                                ModbusRW.modbusRWcs.WriteRegister(reg, vals);


                            }


                       }


                    }
                }
           } 

        /// <summary>
        /// Moving focus on a click makes the box that held focus lose it, so its LostFocus handler
        /// runs and its edit is committed.
        /// </summary>
        public void Ctrl_MouseDown(object sender, MouseEventArgs e)
        {
            ((Control)sender).Focus();
        }


        /// <summary>
        /// Writes only over the serial port and only for the focused box, and only when the value
        /// differs from the focus baseline. Text that is not an integer makes Convert.ToInt32
        /// throw.
        /// </summary>
        private void TxbxFocus(TextBox textBox,int reg)
        {
            if(textBox.Focused)
            {
                if (ModbusRW.sp.IsOpen)
                {
                    tbxfocus[1] = Convert.ToInt32(textBox.Text);
                    if ((tbxfocus[0] != tbxfocus[1]))
                    {
                        ModbusRW.modbusRWcs.WriteRegister(reg, Convert.ToInt32(textBox.Text));
                    }
                }
            }
        }

        public void Cmbx_SelectionChangeCommitted(object sender, EventArgs e)
        {

            // Disabled or hidden combo boxes write nothing.
            if ((((Control)sender).Enabled) && (((Control)sender).Visible))
            {
                Form Nameform = ((Control)sender).FindForm();
                int[] CombxMbArray;

                

                // Register table by form name: SportControl, then TSeries, and any other form uses
                // the Scope table.
                if (Nameform.Name.Equals("SportControl"))
                {
                    CombxMbArray = UserContrlHandle.SportCtrlForm_CombxMbArr;
                }
                else if (Nameform.Name.Equals("TSeries"))
                {
                    CombxMbArray = UserContrlHandle.TSeriesForm_CombxMbArr;
                }
                else
                {
                    CombxMbArray = UserContrlHandle.ScopeForm_CombxMbArr;
                }

                if ((ModbusRW.sp.IsOpen ) || (ModbusRW.sockClient != null && ModbusRW.sockClient.Connected))
                {
                    // Combos outside tabPage1 write their value directly. Those on tabPage1
                    // combine a function number with a polarity through PolarityAndFun.
                    if (((Control)sender).Parent != SportControl.sportControlHandle.tabPage1)
                    {

                        string cbx_s = ((ComboBox)sender).Name;
                        string strText = ((ComboBox)sender).Text;
                        int comMaxValue = ((ComboBox)sender).Items.Count - 1;
                        ushort numIdx = 0;
                        var writeAddress = 0;
                        // The name suffix indexes the table. The item text must start with an
                        // integer before '-' ("3-…" gives 3), or int.Parse throws.
                        numIdx = Convert.ToUInt16(cbx_s.Split('_')[1]);
                        
                        writeAddress = (ushort)CombxMbArray[numIdx];

                        int combxValue = int.Parse(strText.Split('-')[0]);
                        // With a Tag, its number goes to setbit_Rseries together with the
                        // register's current stored value, the chosen value and the highest item
                        // index (3 for four items). The result becomes the new register value.
                        if (((ComboBox)sender).Tag != null)
                        {
                            int numBits = Convert.ToInt32(((ComboBox)sender).Tag);
                            int byteValue = ModbusRW.setbit_Rseries(ModbusRW.MbData[writeAddress], numBits, combxValue, comMaxValue);
                            ModbusRW.MbData[writeAddress] = (ushort)byteValue;
                            ModbusRW.modbusRWcs.WriteRegister(writeAddress, ModbusRW.MbData[writeAddress]);

                        }
                        else
                        {
                            // Without a Tag, the number replaces the whole register.
                            ModbusRW.MbData[writeAddress] = (ushort)combxValue;
                            ModbusRW.modbusRWcs.WriteRegister(writeAddress, ModbusRW.MbData[writeAddress]);

                        }


                    }

                    else
                    {
                        // Each case maps a button and a combo box to one combo and one polarity
                        // slot, for example "button5" or "Cmbx_6" to comboBox5 and slot 0, up to
                        // slot 11. Other names write nothing.
                        switch (((Control)sender).Name)
                        {
                            case "button5":
                            case "Cmbx_6":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox5, 0,CombxMbArray);
                                break;
                            case "button6":
                            case "Cmbx_7":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox6, 1, CombxMbArray);
                                break;
                            case "button7":
                            case "Cmbx_8":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox7, 2, CombxMbArray);
                                break;
                            case "button8":
                            case "Cmbx_9":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox8, 3, CombxMbArray);
                                break;
                            case "button9":
                            case "Cmbx_10":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox9, 4, CombxMbArray);
                                break;
                            case "button10":
                            case "Cmbx_11":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox10, 5, CombxMbArray);
                                break;
                            case "button11":
                            case "Cmbx_12":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox11, 6, CombxMbArray);
                                break;
                            case "button12":
                            case "Cmbx_13":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox12, 7, CombxMbArray);
                                break;
                            case "button13":
                            case "Cmbx_14":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox13, 8, CombxMbArray);
                                break;
                            case "button14":
                            case "Cmbx_15":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox14, 9, CombxMbArray);
                                break;
                            case "button15":
                            case "Cmbx_16":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox15, 10, CombxMbArray);
                                break;
                            case "button16":
                            case "Cmbx_17":
                                PolarityAndFun((Control)sender, SportControl.sportControlHandle.comboBox16, 11, CombxMbArray);
                                break;
                            default:
                                break;

                        }

                    }



                }




            }






        }

        /// <summary>
        /// The register index comes from the combo's name suffix, not the sender's. A Button first
        /// goes through Polarity, so POLARITY[idx] is read after that call, while a combo change
        /// uses the stored polarity. The Tag must be set. The value is built from the function
        /// number, Tag and polarity alone, without the current stored value.
        /// </summary>
        public void PolarityAndFun(Control control,ComboBox combo,int idx,int[] CombxMbArray)
        {
            int polarity = 0;

            int indx = Convert.ToUInt16(combo.Name.Split('_')[1]);
            int funcsel = int.Parse(combo.Text.Split('-')[0]);
            if (control is Button)
            {
                SportControl.sportControlHandle.Polarity((Button)control, idx);


            }

            polarity = SportControl.POLARITY[idx];

            int numBits = Convert.ToInt32(combo.Tag.ToString());

            ushort writeAddress =(ushort)(CombxMbArray[indx]);

            ModbusRW.MbData[writeAddress] = (ushort)ModbusRW.setbit(funcsel, numBits, polarity);
            ModbusRW.modbusRWcs.WriteRegister(writeAddress, ModbusRW.MbData[writeAddress]);
        }

        /// <summary>
        /// Command buttons write Mbvalue to MbAddr. The form name chooses the table as in
        /// Cmbx_SelectionChangeCommitted, and the button's Tag is its index there. A caption that
        /// is one half of a BtChangeStr pair swaps to the other half.
        /// </summary>
        public void Bt_Click(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            UserContrlHandle.ButtonConfig[] BtMbArray;
            if ((ModbusRW.sp.IsOpen) || (ModbusRW.sockClient != null && ModbusRW.sockClient.Connected))
            {
                switch (bt.FindForm().Name)
                {
                    case "SportControl":
                        BtMbArray = UserContrlHandle.SportCtrlForm_BtMbArr;
                        break;
                    case "TSeries":
                        BtMbArray = UserContrlHandle.TSeriesForm_BtMbArr;
                        break;
                    default:
                        BtMbArray = UserContrlHandle.MonitorForm_BtMbArr;
                        break;
                }
                UserContrlHandle.ButtonConfig btcfg = BtMbArray[Convert.ToInt32(bt.Tag)];
                ModbusRW.MbData[btcfg.MbAddr] = (ushort)btcfg.Mbvalue;
                ModbusRW.modbusRWcs.WriteRegister(btcfg.MbAddr, btcfg.Mbvalue);
                // Captions pair up by index, even with the next odd one: idx ^ 1 turns 4 into 5
                // and 5 into 4. A caption not in the list stays.
                int idx = Array.IndexOf(SportControl.BtChangeStr, bt.Text);
                if (idx >= 0)
                {
                    bt.Text = SportControl.BtChangeStr[idx ^ 1];
                }
            }
        }

        /// <summary>
        /// Spins on the calling thread until the tick count has moved milliSecond ms. On the UI
        /// thread, no messages are handled while it waits.
        /// </summary>
        public static void Delay(int milliSecond)
        {
            int start = Environment.TickCount;
            do
            {
            } while (Math.Abs(Environment.TickCount - start) < milliSecond);   //从start time 开始延时milliSecond(ms)

        }

        private static string ver_add(string old_ver)
        {
            String[] ver1 = old_ver.Split('\"');
            String[] ver2 = ver1[1].Split('.');
            string new_ver = ver1[0] 
                +"\"" + ver2[0] + "." + ver2[1] 
                + "." + ver2[2] 
                + "." + ((Convert.ToInt16(ver2[3]) + 1).ToString()) 
                + "\"" + ver1[2];
            return new_ver;
        }

        public void ver_config()
        {
            string origin_path= "E:\\BriveTor_new\\Properties\\";
            string origin_file_old = origin_path + "AssemblyInfo.old";
            string origin_file = origin_path + "AssemblyInfo.cs";
            string origin_file_new = origin_path + "AssemblyInfo.new";
            // Returns silently when the folder or file is not there.
            if (!Directory.Exists(origin_path) || !File.Exists(origin_file))
                return;
            StreamReader origin_sr = new StreamReader(origin_file);
            StreamWriter origin_sw = new StreamWriter(origin_file_new, false, origin_sr.CurrentEncoding);
            string temp_str = null;
            string new_str = null;

            while ((temp_str = origin_sr.ReadLine()) != null)
            {
                // IndexOf returning 0 means the attribute must start the line. Indented or
                // commented-out lines are copied unchanged.
                if (temp_str.IndexOf("[assembly: AssemblyVersion") == 0 || temp_str.IndexOf("[assembly: AssemblyFileVersion") == 0)
                { new_str = ver_add(temp_str); }
                else { new_str = temp_str; }
                origin_sw.WriteLine(new_str);
            }
            // Both streams are closed before the moves, because open handles would block
            // File.Move.
            origin_sw.Close();
            origin_sr.Close();
            // File.Move throws if the target exists, so the old backup is deleted first. The
            // original then becomes .old and the new file takes its name.
            if (File.Exists(origin_file_old))
                File.Delete(origin_file_old);
            File.Move(origin_file, origin_file_old);
            File.Move(origin_file_new, origin_file);
        }
    }
}

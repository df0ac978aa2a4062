/*
 * Drives a two-channel oscilloscope view on a ZedGraph pane from data held in drive registers over
 * Modbus. DrawScope sets up a static pane and stores it in myPane, which CurrentStep and SampleSet
 * then reuse, so DrawScope has to run first. Both capture methods follow the same path: choose the
 * per-channel point count, set the time axis, write a start flag, wait, and poll the flag until
 * the drive reports completion or 20 polls pass. They then read the sample block in 100-register
 * chunks, split it into two channels, autoscale each Y axis and plot red and yellow curves.
 * Register addresses, block size, sample period and data type come from the static XmltoScope
 * fields.
 */
using MainPanel.Code;
using static MainPanel.SetParameter;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static MainPanel.Code.UserContrlHandle;
using ZedGraph;
using static MainPanel.Code.ModbusRW;
using System.Threading;


namespace BriveTor.Code
{
    /// <summary>
    /// Holds the chart pane plus the register addresses it reads; other forms reach it through the
    /// shared ScopePaintHandle instance rather than by creating their own.
    /// </summary>
    class ScopePaint
    {
        /// <summary>
        /// Single shared instance, so myPane set by DrawScope is the same pane the capture methods
        /// later draw on.
        /// </summary>
        public static ScopePaint ScopePaintHandle = new ScopePaint();
        /// <summary>
        /// Assigned only in DrawScope; CurrentStep and SampleSet dereference it without checking,
        /// so they rely on DrawScope having run first.
        /// </summary>
        private GraphPane myPane;
        /// <summary>
        /// Loop condition for SampleSet; it is set true at entry and cleared after one pass unless
        /// MultiplySample is set, so clearing it from elsewhere is what stops repeated sampling.
        /// </summary>
        public static Boolean Sampleflag = true;
        /// <summary>
        /// When true, SampleSet keeps re-triggering and redrawing instead of stopping after one
        /// capture.
        /// </summary>
        public static Boolean MultiplySample = false;
        /// <summary>
        /// Register address read in the DRV400 check; its value is compared with 102 before
        /// DRIVER_ID is read.
        /// </summary>
        public int MCU_VERSION = 0x29;
        public int DRIVER_ID = 0x28;

        /// <summary>
        /// Static settings shared by both capture methods: samLength is the total register count of
        /// the sample block (both channels), StartModbusAddr its first address, the two flag
        /// addresses start and report a capture, and DriverInternalTime is the spacing of one
        /// sample on the time axis.
        /// </summary>
        public struct XmltoScope
        {
            public static int channelSum;
            public static int samLength;
            public static int dataSplit;
            public static int StartModbusAddr;
            public static int CurrentStepFlagModbusAddr;
            public static int SampleModbusAddr;
            public static int sampleRateModbusAddr;
            public static double DriverInternalTime;
            public static string dataType;
        }

        /// <summary>
        /// Builds the idle pane: black background, X axis from 0 to the SamNumUpd value, and both Y
        /// axes fixed at 0 to 10000 with steps of 1000.
        /// </summary>
        public void DrawScope()
        {
            // Caches the form's pane; every later call in this class draws on this reference.
            myPane = ScopeHandle.scopeform.ScopeZgp.GraphPane;
            myPane.Title.Text = null;

            myPane.XAxis.Title.Text = "";
            myPane.YAxis.Title.Text = null;
            String YName = "";

            //背景色
            myPane.Fill = new Fill(Color.Black);
            myPane.Chart.Fill = new Fill(Color.Black);

            // Picks the Y title for the current UI language; any language not listed leaves YName
            // empty and the axes untitled.
            switch (SpecialFunConfig.Language)
            {
                case MultyLanguage.Language_CHN: YName = "电流(mA)"; break;
                case MultyLanguage.Language_TW: YName = "電流(mA)"; break;
                case MultyLanguage.Language_EN: YName = "Current (mA)"; break;
                case MultyLanguage.Language_KOREAN: YName = "전류(mA)"; break;
                case MultyLanguage.Language_RU: YName = "Current (mA)"; break;
            }

            // X major step is one tenth of the sample count and the minor step one fifth of that;
            // for 500 samples, major 50 and minor 10.
            double r = Convert.ToDouble(ScopeHandle.scopeform.SamNumUpd.Value) / 10;
            double minorStep = r / 5;

            //X Y轴
            myPane.XAxis.Scale.Min = 0;
            myPane.XAxis.Scale.Max = Convert.ToDouble(ScopeHandle.scopeform.SamNumUpd.Value);
            myPane.XAxis.Title.Text = "Time(ms)";
            myPane.XAxis.Scale.MinorStep = minorStep;
            myPane.XAxis.Scale.MajorStep = r;
            myPane.XAxis.Title.FontSpec.FontColor = Color.White;
            myPane.XAxis.Scale.FontSpec.FontColor = Color.White;


            myPane.YAxis.Title.Text = YName;
            // Left (red) and right (yellow) axes get identical fixed ranges here; the capture
            // methods later replace them with data-driven ranges.
            myPane.YAxis.Scale.Min = 0;
            myPane.YAxis.Scale.Max = 10000;
            myPane.YAxis.Scale.MajorStep = 1000;
            myPane.YAxis.Title.FontSpec.FontColor = Color.Red;
            myPane.YAxis.Scale.FontSpec.FontColor = Color.Red;

            myPane.Y2Axis.Title.Text = YName;
            myPane.Y2Axis.IsVisible = true;
            myPane.Y2Axis.Scale.Min = 0;
            myPane.Y2Axis.Scale.Max = 10000;
            myPane.Y2Axis.Scale.MajorStep = 1000;
            myPane.Y2Axis.Title.FontSpec.FontColor = Color.Yellow;
            myPane.Y2Axis.Scale.FontSpec.FontColor = Color.Yellow;


            //主格网
            myPane.XAxis.MajorGrid.IsVisible = true;//网格
            myPane.XAxis.MajorGrid.Color = Color.White;
            myPane.YAxis.MajorGrid.IsVisible = true;
            myPane.YAxis.MajorGrid.Color = Color.White;



            // Recomputes the axis layout from the new scale settings so the pane shows them.
            ScopeHandle.scopeform.ScopeZgp.AxisChange(); //刷新图表

        }
        /// <summary>
        /// Triggers a current-step capture on the drive, waits for it to finish and plots both
        /// channels against the drive's base sample period. Nothing happens when the serial port is
        /// closed; a timeout appends a message and returns early, and any exception is shown in a
        /// message box.
        /// </summary>
        public void CurrentStep()
        {
            double internalTime = 0;
            int interval = Convert.ToInt16(ScopeHandle.scopeform.numericUpDown1.Value);
            // Default is one 16-bit sample per register per channel: half the block goes to each
            // channel, so samLength 600 gives 300 points each.
            int dataLength = XmltoScope.samLength / 2;
            double[] registerValue = new double[XmltoScope.samLength / 2];
            double[] registerValue2 = new double[XmltoScope.samLength / 2];
            ushort[] reg1 = new ushort[2];
            myPane.Title.Text = null;

            double[] time = new double[XmltoScope.samLength / 2];

            try
            {
                // Every register access below needs the open port; when it is closed only the
                // cursor is changed.
                if (ModbusRW.sp.IsOpen)
                {
                    // For a DRV400 whose version register reads at least 102 and whose ID falls in
                    // one of three listed ranges, the point count is cut to 150 and the 32-bit
                    // decoding path is used.
                    if (SetParameterHandle.DriverNametxb.Text.Equals("DRV400"))
                    {
                        modbusRWcs.ReadRegister(MCU_VERSION, 1, reg1);
                        if (reg1[0] >= 102)
                        {
                            modbusRWcs.ReadRegister(DRIVER_ID, 1, reg1);
                            if ((reg1[0] >= 0x300 && reg1[0] <= 0x307) || (reg1[0] >= 0x310 && reg1[0] <= 0x317) || (reg1[0] >= 0x320 && reg1[0] <= 0x327))
                            {
                                dataLength = 150;
                            }
                        }
                    }


                    // int32 data also forces 150 points per channel, each point built from two
                    // registers.
                    if (XmltoScope.dataType.Equals("int32"))
                    {
                        dataLength = 150;
                    }


                    ScopeHandle.scopeform.Cursor = Cursors.WaitCursor;

                    myPane.GraphObjList.Clear();
                    internalTime = XmltoScope.DriverInternalTime;
                    myPane.Y2Axis.IsVisible = false;


                    double xM;

                    // Time span of one channel: period times SamNumUpd/2 for 16-bit data or /4 for
                    // 32-bit. With period 0.1 and SamNumUpd 600 that is 30 (16-bit) or 15
                    // (32-bit). The division happens on the decimal value, so odd counts keep
                    // their fraction.
                    if (XmltoScope.dataType.Equals("int32"))
                    {
                        xM = internalTime * Convert.ToDouble(ScopeHandle.scopeform.SamNumUpd.Value / 4);
                    }
                    else
                    {
                        xM = internalTime * Convert.ToDouble(ScopeHandle.scopeform.SamNumUpd.Value / 2);
                    }


                    // Major X step is a tenth of the span and the minor step a fiftieth of that;
                    // for a span of 30, 3 and 0.06.
                    double r1 = xM / 10;


                    myPane.XAxis.Scale.Min = 0;
                    myPane.XAxis.Scale.Max = xM;
                    myPane.XAxis.Scale.MinorStep = r1 / 50;
                    myPane.XAxis.Scale.MajorStep = r1;
                    myPane.XAxis.Title.Text = "Time(ms)";
                    myPane.XAxis.Title.FontSpec.Size = 10f;

                    // These titles are fixed Chinese text whatever language is selected, and both
                    // curves are added with empty names, so no legend text appears.
                    myPane.YAxis.Title.Text = "电流(mA)";
                    myPane.YAxis.Title.FontSpec.Size = 10f;


                    myPane.Y2Axis.IsVisible = true;

                    myPane.Y2Axis.Title.Text = "电流(mA)";
                    myPane.Y2Axis.Title.FontSpec.Size = 10f;

                    // Writing 1 to the step flag starts the capture; the drive is expected to
                    // clear it to 0 when the data is ready.
                    modbusRWcs.WriteRegister(XmltoScope.CurrentStepFlagModbusAddr, 1);
                    myPane.CurveList.Clear();

                    // Waits roughly one capture span (xM truncated to an int) before polling, so
                    // the first read usually finds the flag cleared.
                    FormConfig.Delay((int)xM);
                    Boolean stepFlag = true;
                    int pollCount = 0;

                    // Polls at most 20 times with Delay(5) between reads, mirroring each read into
                    // MbData; on the 20th failure it restores the cursor, logs a timeout in the
                    // message box text and returns without drawing.
                    while (stepFlag)
                    {
                        modbusRWcs.ReadRegister(XmltoScope.CurrentStepFlagModbusAddr, 1, reg1);
                        ModbusRW.MbData[XmltoScope.CurrentStepFlagModbusAddr] = reg1[0];
                        if (ModbusRW.MbData[XmltoScope.CurrentStepFlagModbusAddr] == 0)
                        {

                            stepFlag = false;
                        }
                        else
                        {
                            FormConfig.Delay(5);
                            pollCount++;
                            if (pollCount >= 20)
                            {
                                stepFlag = false;
                                ScopeHandle.scopeform.Cursor = Cursors.Default;
                                switch (SpecialFunConfig.Language)
                                {
                                    case MultyLanguage.Language_CHN:
                                        SetParameterHandle.ShowMsgtxb.AppendText("采样超时" + "\r\n");
                                        break;
                                    case MultyLanguage.Language_TW:
                                        SetParameterHandle.ShowMsgtxb.AppendText("采样超时" + "\r\n");
                                        break;
                                    case MultyLanguage.Language_EN:
                                    case MultyLanguage.Language_KOREAN:
                                    case MultyLanguage.Language_RU:
                                        SetParameterHandle.ShowMsgtxb.AppendText("Sampling timeout" + "\r\n");
                                        break;
                                }
                                return;
                            }
                        }
                    }

                    // Write positions into the channel arrays for the 32-bit path, where two
                    // registers make one point.
                    int index1 = 0;
                    int index2 = 0;

                    // Reads the block in chunks of 100 registers; samLength/100 truncates, so a
                    // remainder under 100 is never read.
                    for (int n = 0; n < (XmltoScope.samLength / 100); n++)
                    {
                        ushort[] dataTemp = new ushort[100];
                        int subscript = 0;//下标


                        modbusRWcs.ReadRegister((XmltoScope.StartModbusAddr + n * 100), 100, dataTemp);
                        // The decoding is chosen by comparing dataLength with samLength/2, not by
                        // dataType, so with samLength 300 the 16-bit path runs even for int32
                        // data.
                        if (dataLength == XmltoScope.samLength / 2)
                        {
                            for (int i = 0; i < 100; i++)
                            {
                                subscript = 100 * n + i;
                                if (subscript < (XmltoScope.samLength / 2))
                                {
                                    registerValue[subscript] = ((Int16)dataTemp[i]);
                                }
                                else
                                {
                                    // Equivalent to subscript - samLength/2: registers in the
                                    // second half go to channel two from index 0. With samLength
                                    // 600, register 300 lands in registerValue2[0].
                                    registerValue2[subscript + (XmltoScope.samLength / 2 - XmltoScope.samLength)] = ((Int16)dataTemp[i]);
                                }

                            }
                        }
                        else
                        {
                            // Two registers per point: index i holds the low word, i+1 the high
                            // word.
                            for (int i = 0; i < 100; i = i + 2)
                            {
                                subscript = 100 * n + i;
                                int temp = 0;


                                // Assembles high<<16 | low as a signed int; words 0x0001 (low) and
                                // 0x0002 (high) give 0x00020001 = 131073, and a high word of
                                // 0xFFFF or above 0x7FFF gives a negative value.
                                temp = temp | ((int)dataTemp[i + 1] & 0xFFFF);
                                temp = temp << 16;
                                temp = temp | ((int)dataTemp[i] & 0xFFFF);


                                if (subscript < (XmltoScope.samLength / 2))
                                {
                                    // A pair is routed by the position of its low word: pairs from
                                    // the first half of the block fill channel one in order, the
                                    // rest fill channel two.
                                    registerValue[index1] = temp;
                                    index1++;
                                }
                                else
                                {
                                    registerValue2[index2] = temp;
                                    index2++;
                                }


                            }

                        }
                    }

                    // 32-bit samples fill only the first dataLength entries, so the axes are
                    // scaled over the plotted points alone.
                    Array.Resize(ref registerValue, dataLength);
                    Array.Resize(ref registerValue2, dataLength);
                    // Autoscale: range runs from the minimum to the maximum plus 5 with ten major
                    // steps; values 100 to 600 give 100 to 605, step 50.
                    myPane.YAxis.Scale.Min = registerValue.Min();
                    myPane.YAxis.Scale.Max = registerValue.Max() + 5;
                    // A flat trace would give a zero step, so a fixed -5 to 5 range with step 1 is
                    // used instead.
                    if (Math.Abs(registerValue.Max() - registerValue.Min()) == 0)
                    {
                        myPane.YAxis.Scale.Min = -5;
                        myPane.YAxis.Scale.Max = 5;
                        myPane.YAxis.Scale.MajorStep = 1;
                    }
                    else
                    {
                        myPane.YAxis.Scale.MajorStep = Math.Abs(registerValue.Max() - registerValue.Min()) / 10;
                    }

                    //-----------------------------------右轴---------------------------------
                    myPane.Y2Axis.Scale.Min = registerValue2.Min();
                    myPane.Y2Axis.Scale.Max = registerValue2.Max() + 5;

                    if (Math.Abs(registerValue2.Max() - registerValue2.Min()) == 0)
                    {
                        myPane.Y2Axis.Scale.Min = -5;
                        myPane.Y2Axis.Scale.Max = 5;
                        myPane.Y2Axis.Scale.MajorStep = 1;
                    }
                    else
                    {
                        myPane.Y2Axis.Scale.MajorStep = Math.Abs(registerValue2.Max() - registerValue2.Min()) / 10;
                    }


                    // Builds the point lists for the red left-axis curve and the yellow right-axis
                    // curve.
                    PointPairList list = new PointPairList();
                    PointPairList list2 = new PointPairList();

                    // Only dataLength points are plotted, each spaced by the drive's internal
                    // sample period. With dataLength 150 the time array sized samLength/2 must
                    // hold at least 150 entries.
                    for (int i = 0; i < dataLength; i++)
                    {
                        time[i] = XmltoScope.DriverInternalTime * i;
                        list.Add(time[i], registerValue[i]);
                        list2.Add(time[i], registerValue2[i]);
                    }

                    // The second curve is bound to Y2 so each channel keeps its own scale.
                    LineItem myCurve = myPane.AddCurve("", list, Color.Red, SymbolType.Circle);
                    LineItem myCurve2 = myPane.AddCurve("", list2, Color.Yellow, SymbolType.Circle);
                    myCurve2.IsY2Axis = true;
                    myCurve.Line.IsSmooth = false;
                    myCurve2.Line.IsSmooth = false;
                    myCurve.Line.IsAntiAlias = true;
                    myCurve2.Line.IsAntiAlias = true;
                    myCurve.Line.Width = 1.5f;
                    myCurve2.Line.Width = 1.5f;

                    // AxisChange applies the new scales; Refresh and Invalidate then repaint the
                    // control.
                    ScopeHandle.scopeform.ScopeZgp.AxisChange(); //刷新图表
                    ScopeHandle.scopeform.ScopeZgp.Refresh(); //刷新图表
                    ScopeHandle.scopeform.ScopeZgp.Invalidate(); //刷新图表

                }
                // On success the cursor becomes a hand; on timeout the early return leaves it at
                // Default.
                ScopeHandle.scopeform.Cursor = Cursors.Hand;
            }
            catch (Exception ex)
            {
                // Any failure in reading, decoding or scaling ends up here and is shown in full to
                // the user.
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Configures the two source channels and the sample divider, then captures and plots them
        /// once, or repeatedly while MultiplySample is set. Nothing happens when the port is
        /// closed, a timeout logs a message and returns, and any exception is reported through
        /// MbError.
        /// </summary>
        public void SampleSet()
        {
            double internalTime = 0;

            int interval = Convert.ToInt16(ScopeHandle.scopeform.numericUpDown1.Value);
            double[] registerValue = new double[XmltoScope.samLength / 2];
            double[] registerValue2 = new double[XmltoScope.samLength / 2];
            ushort[] reg1 = new ushort[2];
            double[] time = new double[XmltoScope.samLength / 2];
            // Sample divider: it is written to the drive and scales the point spacing, so 4 with a
            // period of 0.05 spaces points 0.2 apart.
            int sample = (Int32)ScopeHandle.scopeform.numericUpDown2.Value;

            myPane.Title.Text = null;

            // Reset on every call so a previous stop does not prevent a new capture.
            Sampleflag = true;
            int para = 0;
            int dataLength = XmltoScope.samLength / 2;
            try
            {
                if (ModbusRW.sp.IsOpen)
                {
                    ScopeHandle.scopeform.Cursor = Cursors.WaitCursor;




                    myPane.GraphObjList.Clear();
                    // Effective period of one point; the time span below is computed from it the
                    // same way as in CurrentStep.
                    internalTime = sample * XmltoScope.DriverInternalTime;




                    double xM;

                    // Span is the effective period times SamNumUpd/4 for int32 data or /2
                    // otherwise, and also sets how long to wait before polling.
                    if (XmltoScope.dataType.Equals("int32"))
                    {
                        xM = internalTime * Convert.ToDouble(ScopeHandle.scopeform.SamNumUpd.Value / 4);
                    }
                    else
                    {
                        xM = internalTime * Convert.ToDouble(ScopeHandle.scopeform.SamNumUpd.Value / 2);
                    }

                    double r1 = xM / 10;

                    myPane.Legend.FontSpec.FontColor = Color.White;
                    myPane.Legend.Fill = new Fill(Color.Black);

                    myPane.XAxis.Scale.Min = 0;
                    myPane.XAxis.Scale.Max = xM;
                    myPane.XAxis.Scale.MinorStep = r1 / 50;
                    myPane.XAxis.Scale.MajorStep = r1;
                    myPane.XAxis.Title.Text = "Time(ms)";
                    myPane.XAxis.Title.FontSpec.Size = 10f;

                    // Combo box items are read as "number-name": the number is the source code
                    // written to the drive, the name becomes the axis title and legend. Text
                    // without a dash throws and ends in MbError(EXCEPTION_RESOURCE_ALLOCATION).
                    string s1 = ScopeHandle.scopeform.comboBox1.Text;
                    string[] strArry1 = s1.Split('-');
                    para = int.Parse(strArry1[0]);

                    if (SetParameterHandle.DriverNametxb.Text.Equals("DRV400"))
                    {
                        modbusRWcs.ReadRegister(MCU_VERSION, 1, reg1);
                        if (reg1[0] >= 102)
                        {
                            modbusRWcs.ReadRegister(DRIVER_ID, 1, reg1);
                            if ((reg1[0] >= 0x300 && reg1[0] <= 0x307) || (reg1[0] >= 0x310 && reg1[0] <= 0x317) || (reg1[0] >= 0x320 && reg1[0] <= 0x327))
                            {
                                dataLength = 150;
                            }
                        }
                    }
                    if (XmltoScope.dataType.Equals("int32"))
                    {
                        dataLength = 150;
                    }

                    // The name part of the first combo item titles the left axis and later names
                    // the red curve.
                    myPane.YAxis.Title.Text = strArry1[1];


                    myPane.YAxis.Title.FontSpec.Size = 10f;

                    // Sends the number part of each combo item to the drive's source-select
                    // registers, left then right, before the rate and start writes.
                    modbusRWcs.WriteRegister(UserContrlHandle.ScopeForm_CombxMbArr[0], para);

                    string s2 = ScopeHandle.scopeform.comboBox2.Text;
                    string[] strArry2 = s2.Split('-');
                    para = int.Parse(strArry2[0]);
                    myPane.Y2Axis.IsVisible = true;

                    myPane.Y2Axis.Title.Text = strArry2[1];
                    myPane.Y2Axis.Title.FontSpec.Size = 10f;
                    modbusRWcs.WriteRegister(UserContrlHandle.ScopeForm_CombxMbArr[1], para);


                    // The divider is written once before the loop; later passes reuse it.
                    modbusRWcs.WriteRegister(XmltoScope.sampleRateModbusAddr, sample);

                    // Runs once unless MultiplySample is set; with it set, this repeats until
                    // Sampleflag is cleared from outside, sleeping interval ms between runs on the
                    // calling thread.
                    while (Sampleflag)
                    {
                        myPane.CurveList.Clear();
                        ScopeHandle.scopeform.Cursor = Cursors.WaitCursor;
                        // Writing 1 starts a capture; completion is signalled by the register
                        // reading 2, unlike the step capture, which waits for 0.
                        modbusRWcs.WriteRegister(XmltoScope.SampleModbusAddr, 1);
                        FormConfig.Delay((int)xM);
                        Boolean sampleFlag = true;
                        int pollCount = 0;
                        while (sampleFlag)
                        {
                            modbusRWcs.ReadRegister(XmltoScope.SampleModbusAddr, 1, reg1);
                            ModbusRW.MbData[XmltoScope.SampleModbusAddr] = reg1[0];

                            // Up to 20 polls with Delay(10) between them; on the 20th the cursor
                            // is reset, a timeout is logged and the method returns, which also
                            // ends any repeated sampling.
                            if (ModbusRW.MbData[XmltoScope.SampleModbusAddr] == 2)
                            {
                                sampleFlag = false;
                            }
                            else
                            {
                                FormConfig.Delay(10);
                                pollCount++;
                                if (pollCount >= 20)
                                {
                                    sampleFlag = false;
                                    ScopeHandle.scopeform.Cursor = Cursors.Default;
                                    switch (SpecialFunConfig.Language)
                                    {
                                        case MultyLanguage.Language_CHN:
                                            SetParameterHandle.ShowMsgtxb.AppendText("采样超时" + "\r\n");
                                            break;
                                        case MultyLanguage.Language_TW:
                                            SetParameterHandle.ShowMsgtxb.AppendText("采样超时" + "\r\n");
                                            break;
                                        case MultyLanguage.Language_EN:
                                        case MultyLanguage.Language_KOREAN:
                                        case MultyLanguage.Language_RU:
                                            SetParameterHandle.ShowMsgtxb.AppendText("Sampling timeout" + "\r\n");
                                            break;
                                    }
                                    return;
                                }
                            }
                        }

                        int index1 = 0;
                        int index2 = 0;

                        // Same chunked read and channel split as CurrentStep: 16-bit per register,
                        // or low and high word pairs when dataLength was cut to 150.
                        for (int n = 0; n < (XmltoScope.samLength / 100); n++)
                        {
                            ushort[] dataTemp = new ushort[100];
                            int subscript = 0;//下标

                            modbusRWcs.ReadRegister((XmltoScope.StartModbusAddr + n * 100), 100, dataTemp);
                            if (dataLength == XmltoScope.samLength / 2)
                            {
                                for (int i = 0; i < 100; i++)
                                {
                                    subscript = 100 * n + i;
                                    if (subscript < (XmltoScope.samLength / 2))
                                    {
                                        registerValue[subscript] = ((Int16)dataTemp[i]);
                                    }
                                    else
                                    {
                                        registerValue2[subscript + (XmltoScope.samLength / 2 - XmltoScope.samLength)] = ((Int16)dataTemp[i]);
                                    }

                                }
                            }
                            else
                            {
                                for (int i = 0; i < 100; i = i + 2)
                                {
                                    subscript = 100 * n + i;
                                    int temp = 0;


                                    temp = temp | ((int)dataTemp[i + 1] & 0xFFFF);
                                    temp = temp << 16;
                                    temp = temp | ((int)dataTemp[i] & 0xFFFF);


                                    if (subscript < (XmltoScope.samLength / 2))
                                    {
                                        registerValue[index1] = temp;
                                        index1++;
                                    }
                                    else
                                    {
                                        registerValue2[index2] = temp;
                                        index2++;
                                    }


                                }

                            }
                        }

                        // Resizing shortens the arrays on the first pass; later passes reuse the
                        // shortened arrays, so the 16-bit path indexes them only up to dataLength.
                        Array.Resize(ref registerValue, dataLength);
                        Array.Resize(ref registerValue2, dataLength);
                        // Same autoscale rule as CurrentStep: minimum to maximum plus 5 in ten
                        // steps, or -5 to 5 for a flat trace.
                        myPane.YAxis.Scale.Min = registerValue.Min();
                        myPane.YAxis.Scale.Max = registerValue.Max() + 5;

                        if (Math.Abs(registerValue.Max() - registerValue.Min()) == 0)
                        {
                            myPane.YAxis.Scale.Min = -5;
                            myPane.YAxis.Scale.Max = 5;
                            myPane.YAxis.Scale.MajorStep = 1;
                        }
                        else
                        {
                            myPane.YAxis.Scale.MajorStep = Math.Abs(registerValue.Max() - registerValue.Min()) / 10;
                        }

                        //-----------------------------------右轴---------------------------------
                        myPane.Y2Axis.Scale.Min = registerValue2.Min();
                        myPane.Y2Axis.Scale.Max = registerValue2.Max() + 5;

                        if (Math.Abs(registerValue2.Max() - registerValue2.Min()) == 0)
                        {
                            myPane.Y2Axis.Scale.Min = -5;
                            myPane.Y2Axis.Scale.Max = 5;
                            myPane.Y2Axis.Scale.MajorStep = 1;
                        }
                        else
                        {
                            myPane.Y2Axis.Scale.MajorStep = Math.Abs(registerValue2.Max() - registerValue2.Min()) / 10;
                        }
                        //--------------------------------右轴---------------------------------


                        PointPairList list = new PointPairList();
                        PointPairList list2 = new PointPairList();

                        for (int i = 0; i < dataLength; i++)
                        {
                            // Point n sits at n times the base period times the divider; with
                            // period 0.05 and divider 4, point 10 is at 2.
                            time[i] = XmltoScope.DriverInternalTime * i * sample;
                            list.Add(time[i], registerValue[i]);
                            list2.Add(time[i], registerValue2[i]);
                        }

                        // Curves carry the combo names, so the legend set up above shows which
                        // source each colour is.
                        LineItem myCurve = myPane.AddCurve(strArry1[1], list, Color.Red, SymbolType.Circle);
                        LineItem myCurve2 = myPane.AddCurve(strArry2[1], list2, Color.Yellow, SymbolType.Circle);
                        myCurve2.IsY2Axis = true;
                        myCurve.Line.IsSmooth = false;
                        myCurve2.Line.IsSmooth = false;
                        myCurve.Line.IsAntiAlias = true;
                        myCurve2.Line.IsAntiAlias = true;
                        myCurve.Line.Width = 1.5f;
                        myCurve2.Line.Width = 1.5f;

                        ScopeHandle.scopeform.ScopeZgp.AxisChange(); //刷新图表
                        ScopeHandle.scopeform.ScopeZgp.Refresh(); //刷新图表
                        ScopeHandle.scopeform.ScopeZgp.Invalidate(); //刷新图表

                        // In single-shot mode the flag is cleared here, so the loop ends after
                        // this pass.
                        if (MultiplySample == false)
                        {
                            Sampleflag = false;
                        }
                        Thread.Sleep(interval);
                        ScopeHandle.scopeform.Cursor = Cursors.Default;
                    }
                    // Restores the normal cursor once the loop ends without a timeout.
                    ScopeHandle.scopeform.Cursor = Cursors.Default;
                }
            }
            catch (Exception) { modbusRWcs.MbError(EXCEPTION_RESOURCE_ALLOCATION); }
        }


        /// <summary>
        /// Writes only the sample divider from numericUpDown2 to the drive, without starting a
        /// capture; it does not check whether the port is open.
        /// </summary>
        public void SetSampleRate()
        {
            int sample = (Int32)ScopeHandle.scopeform.numericUpDown2.Value;
            modbusRWcs.WriteRegister(XmltoScope.sampleRateModbusAddr, sample);
        }
    }
}

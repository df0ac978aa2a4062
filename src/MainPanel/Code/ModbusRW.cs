/*
 * Talks Modbus to one device, over a serial port with RTU framing and CRC16 or over a TCP socket,
 * and keeps an image of its holding registers in the static MbData array. The connect methods take
 * port, baud rate, device address and timeouts from settings controls. The register read and write
 * methods use the serial port when it is open and otherwise fall through to the TCP variants,
 * returning SUCCESS or a negative code and reporting failures through MbError into the shared
 * message text box. Requests are serialized by locking the instance and, for most of them, by the
 * static mb_status flag. A full read fills MbData in 100-register blocks and queues the grid and
 * form refresh on the UI thread; a download writes MbData back block by block on a pool thread,
 * then rereads it and writes a save command.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.Threading;//线程
using System.Net.Sockets;
using System.Net;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.IO;

namespace MainPanel.Code
{
    class ModbusRW
    {
        #region 变量定义
        /// <summary>
        /// Shared instance; UpdtScope calls UpdateCtrl through it rather than through this.
        /// </summary>
        public static ModbusRW modbusRWcs = new ModbusRW();

        /// <summary>
        /// Bus states; they are kept as plain ints in mb_status, not as this enum type.
        /// </summary>
        public enum MB_STATUS { MB_FREE = 0, MB_BUSY = 1, MB_WRITE_BUSY = 2 };

        /// <summary>
        /// Result and error codes. The positive error values are passed to MbError to choose a
        /// message; the read and write methods themselves return SUCCESS, UNKOWNERROR or -3 (bus
        /// stayed busy).
        /// </summary>
        public const int SUCCESS = 0;
        public const int ERROR_SENDFAIL = 1;
        public const int ERROR_INVAILDEVICE = 2;
        public const int ERROR_CRCERROR = 3;
        public const int ERROR_MISSDATA = 4;
        public const int ERROR_TIMEOUT = 5;
        public const int ERROR_COMM = 6;
        public const int EXCEPTION_XMLFORMAT = 7;
        public const int EXCEPTION_RESOURCE_ALLOCATION = 8;
        public const int UNKOWNERROR = -1;

        /// <summary>
        /// Connection flag; CloseRTU sets it back to UNKOWNERROR (-1).
        /// </summary>
        public static int ModbusOpen = -1;

        /// <summary>
        /// Reply wait in milliseconds used by FormConfig.Delay in the RTU paths. Each RTU request
        /// recomputes it from the baud rate and frame length, so a busy-wait loop uses whatever the
        /// previous request left here.
        /// </summary>
        static int ModbusTimeOut = 0;

        /// <summary>
        /// Baud rate from the last ConnectRTU; it is the divisor in every RTU timeout formula.
        /// </summary>
        private static int BdRate;

        private static char ParityBit;

        /// <summary>
        /// Device address copied from the address control during ConnectRTU; the request methods
        /// read that control again themselves.
        /// </summary>
        public static int rc;

        /// <summary>
        /// Shared scratch string. PrintModbusTxRxMsg, MbError and several catch blocks overwrite
        /// it, so it only holds the most recent text.
        /// </summary>
        public static string MsgStr;

        /// <summary>
        /// Description text that marks a grid row as reserved; such rows show "-" instead of a
        /// register value.
        /// </summary>
        public static string xmlReserve;

        public static int trafficHandleIsopen = 0;

        /// <summary>
        /// Number of 100-register blocks that ReadAllReg reads and DowmloadWriteAllReg writes.
        /// MbData holds 5120 entries, so at most 51 blocks fit.
        /// </summary>
        public static int AllRegister = 1;

        /// <summary>
        /// Register image indexed by register address: block j of a full read lands at entries
        /// j*100 to j*100+99.
        /// </summary>
        public static UInt16[] MbData = new UInt16[5 * 1024];//存储所有寄存器值

        /// <summary>
        /// The single serial port shared by every RTU method; IsOpen on it decides between the RTU
        /// and TCP paths.
        /// </summary>
        public static SerialPort sp = new SerialPort();

        /// <summary>
        /// Bus ownership flag holding an MB_STATUS value. A request sets it before sending and puts
        /// it back to MB_FREE when it returns.
        /// </summary>
        public static int mb_status = (int)MB_STATUS.MB_FREE;


        public static bool writeAllFlag = true;

        public static List<int> writeAllFlagList = new List<int>(); 

        /// <summary>
        /// TCP connection, or null before ConnectTCP; every TCP path checks both non-null and
        /// Connected.
        /// </summary>
        public static Socket sockClient = null;


        /// <summary>
        /// Result of the last ReadAllReg started by Task_ReadAllReg; the form refresh skips its
        /// success message when it is negative.
        /// </summary>
        public static int current_err = 0;
        #endregion

        #region 读写配置表
        /// <summary>
        /// Callback type for the end of a full read; Task_ReadAllReg binds rdAllRegEnd to
        /// Task_ReadAllReg_UpdateForm before each run.
        /// </summary>
        public delegate void readAllRegValueEnd();
        public event readAllRegValueEnd rdAllRegEnd;
        #endregion
        #region rtu方式连接485
        /// <summary>
        /// 串口连接函数
        /// </summary>
        public int ConnectRTU()
        {
            // The settings are converted before the try block, so a non-numeric baud rate, stop
            // bit, data bit, address or timeout entry throws to the caller instead of returning
            // UNKOWNERROR.
            string ComNo = CommunicationSetting.CommunicationHandle.portComboBox.Text;
            BdRate = Convert.ToInt32(CommunicationSetting.CommunicationHandle.baudRateComboBox.Text);
            int StopBit = Convert.ToInt16(CommunicationSetting.CommunicationHandle.stopBitComboBox.Text);
            int DataBit = Convert.ToInt16(CommunicationSetting.CommunicationHandle.dataBittxb.Text);
            string ParityText = CommunicationSetting.CommunicationHandle.ParityCmb.Text;
            // Keeps the device address from the settings form in rc.
            rc = Convert.ToInt32(SetParameter.SetParameterHandle.deviceAddrNumerUpd.Value);
            // Extra milliseconds added to every RTU reply timeout computed in the read and write
            // methods.
            mb_timeout_txb = Convert.ToInt16(CommunicationSetting.CommunicationHandle.comtimeouttxb.Text);

            try
            {
                sp.BaudRate = BdRate;
                sp.DataBits = DataBit;
                sp.PortName = ComNo;

                // Only 1 and 2 are mapped; any other stop-bit entry leaves the port's previous
                // StopBits setting in place.
                if (StopBit == 1)
                {
                    sp.StopBits = StopBits.One;
                }
                else if (StopBit == 2)
                {
                    sp.StopBits = StopBits.Two;
                }

                // Only "None", "Odd" and "Even" are recognised; other text leaves both sp.Parity
                // and ParityBit as they were.
                switch (ParityText)
                {
                    case "None":
                        sp.Parity = Parity.None;
                        ParityBit = 'N';
                        break;
                    case "Odd":
                        sp.Parity = Parity.Odd;
                        ParityBit = 'O';
                        break;
                    case "Even":
                        sp.Parity = Parity.Even;
                        ParityBit = 'E';
                        break;
                }
                try
                {
                    // Open can throw (for example if the port is missing or in use); the inner
                    // catch reports ERROR_COMM and returns UNKOWNERROR.
                    sp.Open();
                    if (!sp.IsOpen)
                    {
                        MbError(ERROR_COMM);
                        return UNKOWNERROR;
                    }
                    // Uses whatever ModbusTimeOut currently holds; the request methods poll
                    // BytesToRead with their own delays rather than relying on this value.
                    sp.ReadTimeout = ModbusTimeOut;
                }
                catch (System.Exception ex)
                {
                    SetParameter.SetParameterHandle.ShowMsgtxb.AppendText(ex.Message + "\r\n");
                    MbError(ERROR_COMM);
                    return UNKOWNERROR;
                }
                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("ModBus/RTU Acitve\r\n");
            }
            catch (System.Exception ex)
            {
                // Catches errors from setting port properties (such as an invalid port name or
                // baud rate) and reports them as an unknown error.
                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText(ex.Message + "\r\n");
                MbError(UNKOWNERROR);
                return UNKOWNERROR;
            }
            return SUCCESS;
        }

        /// <summary>
        /// 断开串口链接（关闭串口）
        /// </summary>
        public void CloseRTU()
        {
            try
            {
                // Closes and disposes the shared port, then marks ModbusOpen as not connected.
                sp.Close();
                sp.Dispose();
                ModbusOpen = UNKOWNERROR;
                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("ModBus/RTU Close\r\n");
            }
            catch (Exception)
            {
                // On a close failure only MsgStr is set to the localized text; nothing is appended
                // to the message box here.
                switch (UserContrlHandle.SpecialFunConfig.Language)
                {
                    case UserContrlHandle.MultyLanguage.Language_CHN:
                        MsgStr = "关闭异常\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_TW:
                        MsgStr = "關閉異常\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_EN:
                        MsgStr = "Close the abnormal\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_KOREAN:
                        MsgStr = "이상 닫기\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_RU:
                        MsgStr = "Close the abnormal\r\n";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 设置按钮enable属性
        /// </summary>
        /// <param name="PicbtifEnable"></param>
        public void EnablePara(bool PicbtifEnable)
        {
            // Enables or disables the parameter-page buttons together, typically around a
            // connection change.
            SetParameter.SetParameterHandle.Uploadbt.Enabled = PicbtifEnable;
            SetParameter.SetParameterHandle.DownLoadbt.Enabled = PicbtifEnable;
            SetParameter.SetParameterHandle.SaveParabt.Enabled = PicbtifEnable;
            SetParameter.SetParameterHandle.Restorebt.Enabled = PicbtifEnable;
            SetParameter.SetParameterHandle.ReadSinglebt.Enabled = PicbtifEnable;
            SetParameter.SetParameterHandle.WriteSinglebt.Enabled = PicbtifEnable;
            SetParameter.SetParameterHandle.Savebt.Enabled = PicbtifEnable;
            SetParameter.SetParameterHandle.Importbt.Enabled = PicbtifEnable;
            // The scope button is toggled only when the driver name is one of two specific
            // strings; for other names it keeps its current state.
            if (SetParameter.SetParameterHandle.DriverNametxb.Text.Equals("RS400") || SetParameter.SetParameterHandle.DriverNametxb.Text.Equals("RS750"))
                SetParameter.SetParameterHandle.Scopebt.Enabled = PicbtifEnable;
        }
        #endregion

        #region tcp写连接
        /// <summary>
        /// Reply-timeout addend in milliseconds, set by ConnectRTU from the communication settings.
        /// </summary>
        int mb_timeout_txb;

        public int ConnectTCP()
        {
            // The address and port are parsed before the try, so malformed text throws to the
            // caller.
            IPAddress ip = IPAddress.Parse(CommunicationSetting.CommunicationHandle.IpAddrtxb.Text);
            int port = int.Parse(CommunicationSetting.CommunicationHandle.Porttxb.Text);

            // A new socket replaces sockClient on every call; the previous reference is dropped
            // without being closed here.
            sockClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // Waits at most 200 ms for the asynchronous connect; if it has not completed by
                // then ERROR_COMM is reported and UNKOWNERROR returned.
                if (!sockClient.BeginConnect(ip, port, null, null).AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(200)))
                {
                    MbError(ERROR_COMM);
                    return UNKOWNERROR;
                }
                // A completed connect attempt can still have failed, so Connected is checked
                // before announcing the link.
                if (sockClient.Connected)
                {
                    SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("ModBus TCP Acitve\r\n");
                }
                else
                {
                    MbError(ERROR_COMM);
                    return UNKOWNERROR;
                }
            }
            catch (System.Exception)
            {
                MbError(ERROR_COMM);
                return UNKOWNERROR;
            }
            return SUCCESS;
        }

        public void CloseTCP()
        {
            try
            {
                // With sockClient still null this throws and lands in the catch below, like any
                // other disconnect error.
                sockClient.Disconnect(false);
                sockClient.Close();
                sockClient.Dispose();
                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("ModBus TCP Close\r\n");
            }
            catch (Exception)
            {
                // As in CloseRTU, failure only stores the localized text in MsgStr without showing
                // it.
                switch (UserContrlHandle.SpecialFunConfig.Language)
                {
                    case UserContrlHandle.MultyLanguage.Language_CHN:
                        MsgStr = "关闭异常\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_TW:
                        MsgStr = "關閉異常\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_EN:
                        MsgStr = "Close the abnormal\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_KOREAN:
                        MsgStr = "이상 닫기\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_RU:
                        MsgStr = "Close the abnormal\r\n";
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region tcpWrite寄存器
        #region 系列产品写寄存器
        /// <summary>
        /// Modbus TCP transaction identifier shared by the three TCP methods; it goes out
        /// big-endian in the first two header bytes and increases only after a request completes
        /// without error, wrapping from 65535 to 0.
        /// </summary>
        ushort tcpCount=0;
        /// <summary>
        /// Modbus TCP read of holding registers (function 3) into dest. Another caller holding
        /// MB_BUSY is waited on for at most six delays; after that the flag is cleared and -3 is
        /// returned.
        /// </summary>
        public int ReadRegisterTcp(int RegisterAddr, int readCount, UInt16[] dest) 
        {
            lock (this)
            {
                // A read request is always 12 bytes: a 7-byte MBAP header plus function, start
                // address and count.
                byte[] tx_buf = new byte[12];
                byte[] rx_buf;

                int rxMsgLen = 0;
                int deviceAddr, timeout;
                // Device address and timeout (milliseconds) are read from the UI controls on every
                // call.
                deviceAddr = Convert.ToInt32(SetParameter.SetParameterHandle.deviceAddrNumerUpd.Value);
                timeout = Convert.ToInt32(CommunicationSetting.CommunicationHandle.textBox1.Text);
                try
                {
                    // Without a live socket the method reports ERROR_COMM and returns at once.
                    if (sockClient != null && sockClient.Connected)
                    {
                        // MBAP header: transaction id, protocol id 0, then length 6 covering the
                        // unit id and the five PDU bytes that follow it.
                        tx_buf[0] = Convert.ToByte(tcpCount >> 8 & 0xff);
                        tx_buf[1] = Convert.ToByte(tcpCount & 0xff);
                        tx_buf[2] = Convert.ToByte(0);
                        tx_buf[3] = Convert.ToByte(0);
                        tx_buf[4] = Convert.ToByte(0);
                        tx_buf[5] = Convert.ToByte(6);
                        tx_buf[6] = Convert.ToByte(deviceAddr);
                        // Function 3 reads holding registers; address and count go big-endian.
                        tx_buf[7] = Convert.ToByte(3);
                        tx_buf[8] = Convert.ToByte(RegisterAddr >> 8 & 0xff);
                        tx_buf[9] = Convert.ToByte(RegisterAddr & 0xff);
                        tx_buf[10] = Convert.ToByte(readCount >> 8 & 0xff);
                        tx_buf[11] = Convert.ToByte(readCount & 0xff);
                        try
                        {
                            int i = 0;
                            // While another request holds MB_BUSY, waits one timeout per pass;
                            // after six delays it forces the flag free and gives up.
                            while (mb_status == (int)MB_STATUS.MB_BUSY)
                            {
                                FormConfig.Delay(timeout);
                                if (i > 4)
                                {
                                    mb_status = (int)MB_STATUS.MB_FREE;
                                    MbError(ERROR_TIMEOUT);
                                    return -3;
                                }
                                i++;
                            }
                            // Claims the bus before sending so other callers wait in their busy
                            // loops.
                            mb_status = (int)MB_STATUS.MB_BUSY;

                            sockClient.Send(tx_buf, tx_buf.Length, SocketFlags.None);
                            PrintModbusTxRxMsg(tx_buf, tx_buf.Length, "Tx:");

                            // Both socket timeouts are set after Send, so they apply to the
                            // Receive below and to later calls.
                            sockClient.SendTimeout = timeout;
                            sockClient.ReceiveTimeout = timeout;

                           
                            // Fixed pause of one timeout before reading, giving the device time to
                            // answer.
                            FormConfig.Delay(timeout);
                            //等待响应信号
                            rxMsgLen = readCount * 2 + 9;
                            // The reply is 9 header bytes (MBAP 7, function, byte count) plus 2
                            // per register: reading 2 registers expects 13 bytes.
                            rx_buf = new byte[rxMsgLen];
                            sockClient.ReceiveBufferSize = rxMsgLen;
                            // A single Receive must return the whole reply; a shorter read is
                            // reported as missing data.
                            if (sockClient.Receive(rx_buf, rxMsgLen, SocketFlags.None) < rxMsgLen)
                            {
                                MbError(ERROR_MISSDATA);
                                mb_status = (int)MB_STATUS.MB_FREE;
                                return UNKOWNERROR;
                            }

                            // rx_buf[8] is the byte count from the device, so it decides how many
                            // registers are copied: bytes 9 and 10 form dest[0], 11 and 12
                            // dest[1], each high byte first.
                            for (int i1 = 0; i1 < rx_buf[8]/2; i1++)
                            {
                                dest[i1] = (ushort)((rx_buf[9 + i1 * 2]<<8) | rx_buf[10+i1*2]);
                            }

                            //接收数据处理
                            PrintModbusTxRxMsg(rx_buf, rxMsgLen, "Rx:");

                        }
                        catch (Exception)
                        {
                            MbError(ERROR_TIMEOUT);
                            mb_status = (int)MB_STATUS.MB_FREE;
                            return UNKOWNERROR;
                        }
                        
                    }
                    else
                    {
                        MbError(ERROR_COMM);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }
                    // Reached only when the read succeeded; every failure path returned earlier.
                    tcpCount++;
                }
                catch (SocketException ex)
                {
                    // Socket errors from Send or Receive outside the inner catch are reported as
                    // timeouts.
                    MbError(ERROR_TIMEOUT);
                    mb_status = (int)MB_STATUS.MB_FREE;
                    return UNKOWNERROR;
                }
                mb_status = (int)MB_STATUS.MB_FREE;
                return SUCCESS;
            }
        }
        /// <summary>
        /// Writes one holding register over TCP (function 6) and succeeds only if the reply echoes
        /// the request byte for byte.
        /// </summary>
        public int WriteRegisterTcp(int RegisterAddr, Int16 value)
        {
            lock (this)
            {
               
                byte[] tx_buf = new byte[12];
                byte[] rx_buf;
               
                int rxMsgLen = 0;
                int deviceAddr, timeout;
                deviceAddr = Convert.ToInt32(SetParameter.SetParameterHandle.deviceAddrNumerUpd.Value);
                timeout = Convert.ToInt32(CommunicationSetting.CommunicationHandle.textBox1.Text);
                try
                {
                    if (sockClient != null && sockClient.Connected)
                    {

                        tx_buf[0] = Convert.ToByte(tcpCount >> 8 & 0xff);
                        tx_buf[1] = Convert.ToByte(tcpCount & 0xff);
                        tx_buf[2] = Convert.ToByte(0);
                        tx_buf[3] = Convert.ToByte(0);
                        tx_buf[4] = Convert.ToByte(0);
                        tx_buf[5] = Convert.ToByte(6);
                        tx_buf[6] = Convert.ToByte(deviceAddr);
                        // Function 6 writes a single register; the PDU after the unit id is again
                        // five bytes, matching the length of 6.
                        tx_buf[7] = Convert.ToByte(6);
                        tx_buf[8] = Convert.ToByte(RegisterAddr >> 8 & 0xff);
                        tx_buf[9] = Convert.ToByte(RegisterAddr & 0xff);
                        // The arithmetic shift of a negative Int16 is masked to 8 bits, so the two
                        // bytes carry the raw 16-bit pattern: -1 goes out as FF FF.
                        tx_buf[10] = Convert.ToByte(value >> 8 & 0xff);
                        tx_buf[11] = Convert.ToByte(value & 0xff);
                        try
                        {
                            int i = 0;
                            // Same busy wait as the read: six delays at most, then the flag is
                            // forced free and -3 returned.
                            while (mb_status == (int)MB_STATUS.MB_BUSY)
                            {
                                FormConfig.Delay(timeout);
                                if (i > 4)
                                {
                                    mb_status = (int)MB_STATUS.MB_FREE;
                                    MbError(ERROR_TIMEOUT);
                                    return -3;
                                }
                                i++;
                            }
                            mb_status = (int)MB_STATUS.MB_BUSY;

                            sockClient.Send(tx_buf, tx_buf.Length, SocketFlags.None);
                            PrintModbusTxRxMsg(tx_buf, tx_buf.Length, "Tx:");

                            sockClient.SendTimeout = timeout;
                            sockClient.ReceiveTimeout = timeout;

                            // Fixed wait of one timeout before Receive, as in the read path.
                            FormConfig.Delay(timeout);

                            //等待响应信号
                            rxMsgLen = 12;
                            // A function-6 reply is the same length as the request, 12 bytes.
                            rx_buf = new byte[rxMsgLen];
                            sockClient.ReceiveBufferSize = rxMsgLen;
                            if (sockClient.Receive(rx_buf, rxMsgLen, SocketFlags.None) < rxMsgLen)
                            {
                                MbError(ERROR_MISSDATA);
                                mb_status = (int)MB_STATUS.MB_FREE;
                                return UNKOWNERROR;
                            }

                            // All 12 reply bytes, including the transaction id, must equal the
                            // request; any difference is reported with the check-error message.
                            for (int i1 = 0; i1 < 12; i1++)
                            {
                                if (rx_buf[i1] != tx_buf[i1])
                                {
                                    MbError(ERROR_CRCERROR);
                                    mb_status = (int)MB_STATUS.MB_FREE;
                                    return UNKOWNERROR;
                                }
                            }

                            //接收数据处理
                            PrintModbusTxRxMsg(rx_buf, rxMsgLen, "Rx:");

                        }
                        catch (SocketException ex)
                        {
                            MbError(ERROR_TIMEOUT);
                            mb_status = (int)MB_STATUS.MB_FREE;
                            return UNKOWNERROR;
                        }
                    }
                    else
                    {
                        MbError(ERROR_COMM);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }
                    // Only a confirmed write advances the transaction id.
                    tcpCount++;
                }
                catch (System.Exception)
                {
                    MbError(ERROR_TIMEOUT);
                    mb_status = (int)MB_STATUS.MB_FREE;
                    return UNKOWNERROR;
                }

                mb_status = (int)MB_STATUS.MB_FREE;
                return SUCCESS;
            }
        }
        /// <summary>
        /// Writes several registers over TCP with function 16. Unlike the other TCP methods it
        /// neither waits on nor changes mb_status, and it uses fixed 200 ms socket timeouts instead
        /// of the timeout setting.
        /// </summary>
        public int WriteMultipleRegisterTcp(int RegisterAddr, int writeCount, Int16[] data) 
        {
            lock (this)
            {
               
                // 7-byte MBAP header, 6 bytes of function, address, count and byte count, then 2
                // bytes per register: 20 registers make 53 bytes.
                byte[] tx_buf = new byte[9 + writeCount * 2 + 4];
                byte[] rx_buf;
               
                int rxMsgLen = 0;
 

                int deviceAddr;
                deviceAddr = Convert.ToInt32(SetParameter.SetParameterHandle.deviceAddrNumerUpd.Value);
                try
                {
                    if (sockClient != null && sockClient.Connected)
                    {
                        tx_buf[0] = Convert.ToByte(tcpCount >> 8 & 0xff);
                        tx_buf[1] = Convert.ToByte(tcpCount & 0xff);
                        tx_buf[2] = Convert.ToByte(0);
                        tx_buf[3] = Convert.ToByte(0);
                        // MBAP length counts unit id, function, address, count, byte count and
                        // data: 7 + 2*writeCount, so 47 for 20 registers.
                        tx_buf[4] = Convert.ToByte((writeCount * 2 + 7) >> 8 & 0xff);
                        tx_buf[5] = Convert.ToByte((writeCount * 2 + 7) & 0xff);
                        tx_buf[6] = Convert.ToByte(deviceAddr);
                        tx_buf[7] = Convert.ToByte(0x10);
                        tx_buf[8] = Convert.ToByte(RegisterAddr >> 8 & 0xff);
                        tx_buf[9] = Convert.ToByte(RegisterAddr & 0xff);
                        tx_buf[10] = Convert.ToByte(writeCount >> 8 & 0xff);
                        tx_buf[11] = Convert.ToByte(writeCount & 0xff);
                        // The byte count is a single byte, so it only fits writeCount values up to
                        // 127.
                        tx_buf[12] = Convert.ToByte(writeCount * 2);
                        for (int i = 0; i < writeCount; i++)
                        {
                            // Each value goes high byte first starting at offset 13.
                            tx_buf[13 + 2 * i] = (byte)(data[i] >> 8 & 0xff);
                            tx_buf[14 + 2 * i] = (byte)(data[i] & 0xff);
                        }
                        try
                        {
                            sockClient.Send(tx_buf, tx_buf.Length, SocketFlags.None);
                            PrintModbusTxRxMsg(tx_buf, tx_buf.Length, "Tx:");

                            // No delay precedes Receive here; the 200 ms receive timeout bounds
                            // the wait.
                            sockClient.SendTimeout = 200;
                            sockClient.ReceiveTimeout = 200;

                            //等待响应信号
                            rxMsgLen = 12;
                             // The 12-byte reply is checked only for length; its contents are
                             // logged, not compared.
                             rx_buf = new byte[rxMsgLen];
                            sockClient.ReceiveBufferSize = rxMsgLen;
                            if (sockClient.Receive(rx_buf, rxMsgLen, SocketFlags.None) < rxMsgLen)
                            {
                                MbError(ERROR_MISSDATA);
                                return UNKOWNERROR;
                            }

                            //接收数据处理
                            PrintModbusTxRxMsg(rx_buf, rxMsgLen, "Rx:");

                        }
                        catch (SocketException ex)
                        {
                            MbError(ERROR_TIMEOUT);
                            return UNKOWNERROR;
                        }
                    }
                    else
                    {
                        MbError(ERROR_COMM);
                        return UNKOWNERROR;
                    }
                    // Advances the transaction id only on success.
                    tcpCount++;
                }
                catch (System.Exception)
                {
                    MbError(ERROR_TIMEOUT);
                    return UNKOWNERROR;
                }

                return SUCCESS;
            }
        }
        #endregion
        /// <summary>
        /// CRC16校验码
        /// </summary>
        /// <param name="MsgBytes"></param>
        /// <param name="DataLen"></param>
        /// <returns></returns>
        private ushort CRC16(byte[] MsgBytes, ushort DataLen)
        {
            // Modbus RTU CRC-16: starts at 0xFFFF and processes each byte least significant bit
            // first with the reflected polynomial 0xA001; callers append the low byte and then the
            // high byte.
            int i, j;
            ushort wCrc = 0xFFFF;
            ushort wPolynom = 0xA001;
            for (j = 0; j < DataLen; j++)
            {
                wCrc ^= MsgBytes[j];
                for (i = 0; i < 8; i++)
                {
                    if ((wCrc & 0x01) == 1)
                    {
                        wCrc >>= 1;
                        // When the bit shifted out was 1 the polynomial is folded in; otherwise it
                        // is a plain shift.
                        wCrc ^= wPolynom;
                    }
                    else
                    {
                        wCrc >>= 1;
                    }
                }
            }
            // The result covers only the first DataLen bytes, so callers pass the frame length
            // without its two CRC bytes.
            return wCrc;
        }
        #endregion

        #region 读寄存器
        /// <summary>
        /// 读寄存器
        /// </summary>                 
        /// <param name="dest">
        /// 读回寄存器值
        /// </param>
        public int ReadRegister(int RegisterAddr, int  readCount, UInt16[] dest)
        {
            // Every read and write locks this instance; ReadRegisterTcp takes the same lock again,
            // which Monitor allows on the same thread.
            lock (this)
            {

            try
            {
                if (sp.IsOpen)
                {
                    // Fixed 400-byte buffers; with at most 123 registers the reply is at most 251
                    // bytes.
                    byte[] tx_buf = new byte[400];
                    byte[] rx_buf = new byte[400];
                    ushort CRCReg;
                    int rxMsgLen = 0;
                    int deviceAddr, timeout;

                    // Counts above 123 return UNKOWNERROR before anything is sent and without
                    // touching mb_status.
                    deviceAddr = Convert.ToInt32(SetParameter.SetParameterHandle.deviceAddrNumerUpd.Value);
                    //读数目 <
                    if (readCount > 123)
                        return UNKOWNERROR;

                    //准备写入的数据
                    tx_buf[0] = Convert.ToByte(deviceAddr);
                    // RTU request: address, function 3, big-endian start address and count, then
                    // the CRC of those six bytes.
                    tx_buf[1] = Convert.ToByte(0x03);
                    tx_buf[2] = Convert.ToByte(RegisterAddr >> 8 & 0xff);
                    tx_buf[3] = Convert.ToByte(RegisterAddr & 0xff);
                    tx_buf[4] = Convert.ToByte(readCount >>8 & 0xff);
                    tx_buf[5] = Convert.ToByte(readCount & 0xff);
                    CRCReg = CRC16(tx_buf, 6);
                    // CRC low byte first, as Modbus RTU expects.
                    tx_buf[6] = Convert.ToByte(CRCReg & 0xff);
                    tx_buf[7] = Convert.ToByte((CRCReg >> 8) & 0xff);

                    // Read requests wait only while a single-register write holds MB_WRITE_BUSY,
                    // up to seven delays of the current ModbusTimeOut; an MB_BUSY holder is not
                    // waited for.
                    int i = 0;

                    //等待总线空闲
                    while(mb_status == (int) MB_STATUS.MB_WRITE_BUSY)
                    {
                        FormConfig.Delay(ModbusTimeOut);
                        if (i > 5)
                        {
                            mb_status = (int)MB_STATUS.MB_FREE;
                            return -3;
                        }
                        i++;
                    }
                    // Drops stale bytes so that the BytesToRead count below measures only this
                    // reply.
                    if (sp.BytesToRead != 0)
                    {
                        sp.DiscardInBuffer();
                    }
                    //请求帧发送时，申请占用总线
                    mb_status = (int)MB_STATUS.MB_BUSY;

                    try
                    {
                        // A failed write frees the bus and reports a send failure.
                        sp.Write(tx_buf, 0, 8);
                    }
                    catch(Exception mx)
                    {
                         MbError(ERROR_SENDFAIL);
                         mb_status = (int)MB_STATUS.MB_FREE;
                         return UNKOWNERROR;
                    }
                    PrintModbusTxRxMsg(tx_buf, 8, "Tx:");

                    // Expected reply: address, function, byte count, 2 bytes per register and 2
                    // CRC bytes; 100 registers give 205 bytes.
                    rxMsgLen = readCount * 2 + 5;
                    // Timeout in ms is (80 + 10 per reply byte) / baud * 1000 plus the configured
                    // addend: 205 bytes at 9600 baud give (80+2050)/9600*1000 = 221.875, so 221 ms
                    // with a zero addend.
                    ModbusTimeOut =(int)((80.0+rxMsgLen*10) / BdRate * 1000 + mb_timeout_txb);

                    // Polls up to five times for exactly the expected byte count; a shorter reply,
                    // such as a Modbus exception frame, never matches and ends in a timeout.
                    for (i = 0; i < 5;i++ )
                    {
                        FormConfig.Delay(ModbusTimeOut);
                        if (sp.BytesToRead == rxMsgLen)
                            break;
                    }
                    if (i == 5)
                    {
                        MbError(ERROR_TIMEOUT);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }

                    // Reads whatever is waiting, which at this point equals rxMsgLen.
                    sp.Read(rx_buf, 0, sp.BytesToRead);

                    // The reply must come from the addressed device.
                    if (rx_buf[0] != tx_buf[0])
                    {
                        MbError(ERROR_INVAILDEVICE);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }
                    // Checks the CRC over everything before the last two bytes, low byte at
                    // rxMsgLen-2 and high byte at rxMsgLen-1.
                    CRCReg = CRC16(rx_buf, (ushort) (rxMsgLen-2));
                    if ((rx_buf[rxMsgLen - 1] != ((CRCReg >> 8) & 0xff)) || rx_buf[rxMsgLen - 2] != (CRCReg & 0xff))
                    {
                        MbError(ERROR_CRCERROR);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }

                    // rx_buf[2] is the device's byte count; each pair from offset 3 becomes one
                    // register, high byte first.
                    for (int i1 = 0; i1 < rx_buf[2] / 2; i1++)
                    {
                        dest[i1] = (ushort)((rx_buf[3 + i1 * 2] << 8) | rx_buf[4 + i1 * 2]);
                    }

                    PrintModbusTxRxMsg(rx_buf, rxMsgLen, "Rx:");
                }
                else if(sockClient!=null && sockClient.Connected)
                {
                    // Serial takes precedence: TCP is used only when the port is closed, and its
                    // result is returned directly.
                    return ReadRegisterTcp(RegisterAddr, readCount, dest);
                }
            }
            catch (System.Exception)
            {
                // Any unexpected exception frees the bus and reports an unknown error.
                MbError(UNKOWNERROR);
                mb_status = (int)MB_STATUS.MB_FREE;
                return UNKOWNERROR;
            }
            // Also reached when neither link is up, in which case SUCCESS is returned without
            // touching dest.
            mb_status = (int)MB_STATUS.MB_FREE;
            return SUCCESS;
        }
        }

        #endregion

        #region 写单寄存器
        /// <summary>
        /// 写寄存器
        /// </summary>                 
        /// <param name="value">
        /// 写入寄存器值
        /// </param>
        public int WriteRegister(int RegisterAddr, int value)
        {
            // Single-register RTU write (function 6) that expects the device to echo the 8-byte
            // request.
            lock (this)
            {

                try
                {
                    if (sp.IsOpen)
                    {
                        byte[] tx_buf = new byte[400];
                        byte[] rx_buf = new byte[400];




                        ushort CRCReg;
                        int deviceAddr = Convert.ToInt32(SetParameter.SetParameterHandle.deviceAddrNumerUpd.Value);

                        //准备写入的数据
                        tx_buf[0] = (byte)deviceAddr;
                        // Only the low 16 bits of value are sent, high byte first.
                        tx_buf[1] = 0x06;
                        tx_buf[2] = (byte)((RegisterAddr) >> 8 & 0xff);
                        tx_buf[3] = (byte)((RegisterAddr) & 0xff);
                        tx_buf[4] = (byte)((value) >> 8 & 0xff);
                        tx_buf[5] = (byte)((value) & 0xff);
                        CRCReg = CRC16(tx_buf, 6);
                        tx_buf[6] = (byte)((CRCReg) & 0xff);
                        tx_buf[7] = (byte)((CRCReg >> 8) & 0xff);


                        // Waits while another single write holds MB_WRITE_BUSY, up to four delays;
                        // then appends a bus-busy message, frees the flag and returns -3.
                        int i = 0;
                        //等待总线空闲
                        while (mb_status == (int)MB_STATUS.MB_WRITE_BUSY)
                        {
                            FormConfig.Delay(ModbusTimeOut);
                            if (i >= 3)
                            {
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("总线忙,请重试!\r\n");
                                mb_status = (int)MB_STATUS.MB_FREE;
                                return -3;
                            }  
                            i++;
                        }
                        // Clears leftovers so the echo length check below sees only this reply.
                        if (sp.BytesToRead != 0)
                        {
                            sp.DiscardInBuffer();
                        }
                        //请求帧发送时，申请占用总线
                        mb_status = (int)MB_STATUS.MB_WRITE_BUSY;


                        // Not inside its own try; a write failure goes to the outer catch and is
                        // reported as a timeout.
                        sp.Write(tx_buf, 0, 8);

                        PrintModbusTxRxMsg(tx_buf, 8, "Tx:");
                         // One fixed wait: 160 / baud * 1000 ms plus the addend, so about 16 ms at
                         // 9600 baud with a zero addend. Unlike the reads there is no polling
                         // loop.
                         ModbusTimeOut = (int)(160.0 / BdRate * 1000 + mb_timeout_txb);
                        FormConfig.Delay(ModbusTimeOut);
                        // The reply must be exactly 8 bytes and identical to the request, CRC
                        // included; any other length is reported as missing data.
                        if (sp.BytesToRead == 8)
                        {
                            sp.Read(rx_buf, 0, sp.BytesToRead);

                            for (ushort k = 0; k < 8; k++)
                            {
                                if (tx_buf[k] != rx_buf[k])
                                {
                                    MbError(ERROR_CRCERROR);
                                    mb_status = (int)MB_STATUS.MB_FREE;
                                    return UNKOWNERROR;
                                }
                            }
                            PrintModbusTxRxMsg(rx_buf, 8, "Rx:");
                        }
                        else
                        {
                            MbError(ERROR_MISSDATA);
                            mb_status = (int)MB_STATUS.MB_FREE;
                            return UNKOWNERROR;
                        }
                    }
                    else if(sockClient!=null && sockClient.Connected)
                    {
                        // TCP carries the value as Int16, which keeps the same low 16 bits.
                        return WriteRegisterTcp(RegisterAddr, (Int16)value);
                    }
                }
                catch (System.Exception ex)
                {
                    // All exceptions in this method are reported as timeouts.
                    MbError(ERROR_TIMEOUT);
                    mb_status = (int)MB_STATUS.MB_FREE;
                    return UNKOWNERROR;
                }
               
                mb_status = (int)MB_STATUS.MB_FREE;
                return SUCCESS;
            }
        }
        #endregion

        #region 写多寄存器
        /// <summary>
        /// 写多个寄存器
        /// </summary>
        public int WriteMultipleRegister_l(int RegisterAddr, int writeCount, UInt16[] data)
        {
        // Multi-register RTU write (function 16) taking unsigned data; DowmloadWriteAllReg uses it
        // for its 20-register blocks.
        lock (this)
        {

            // Address, function, 4 address/count bytes, byte count, 2 per register and 2 CRC
            // bytes: 7 + 2n + 2 = 9 + 2n.
            byte[] tx_buf = new byte[9 + writeCount * 2];
            byte[] rx_buf = new byte[8];

            byte txmsglen=0;
            ushort CRCReg;
            int deviceAddr = Convert.ToInt32(SetParameter.SetParameterHandle.deviceAddrNumerUpd.Value);
            try
            {
                if (sp.IsOpen)
                {
                    // Limit checked only on the serial path; the TCP branch below passes any count
                    // on.
                    if (writeCount > 123)
                        return UNKOWNERROR;


                    tx_buf[0] = (byte)deviceAddr;
                    tx_buf[1] = 0x10;
                    tx_buf[2] = (byte)((RegisterAddr >> 8) & 0xff);
                    tx_buf[3] = (byte)(RegisterAddr & 0xff);
                    tx_buf[4] = (byte)((writeCount >> 8) & 0xff);
                    tx_buf[5] = (byte)(writeCount & 0xff);
                    // Byte count is twice the register count; 123 registers give 246.
                    tx_buf[6] = (byte)(writeCount * 2);


                    // Values go high byte first from offset 7.
                    for (int j = 0; j < writeCount;j++ )
                    {
                        tx_buf[7 + 2 * j] = (byte)((data[j] >> 8) & 0xff);
                        tx_buf[8 + 2 * j] = (byte)(data[j] & 0xff);
                    }

                    // Length without CRC; 123 registers give 253, which still fits the byte type.
                    txmsglen = (byte)(writeCount * 2 + 7);
                    CRCReg = CRC16(tx_buf, txmsglen);
                    tx_buf[txmsglen] = (byte)(CRCReg & 0xff);
                    tx_buf[txmsglen + 1] = (byte)((CRCReg >> 8) & 0xff);

                    // Waits while MB_BUSY is held, up to seven delays, then frees the flag and
                    // returns -3.
                    int i = 0;
                    //等待总线空闲
                    while (mb_status == (int)MB_STATUS.MB_BUSY)
                    {
                        FormConfig.Delay(ModbusTimeOut);
                        if(i>5)
                        {
                            mb_status = (int)MB_STATUS.MB_FREE;
                            return -3;
                        }
                        i++;
                    }
                    if (sp.BytesToRead != 0)
                    {
                        sp.DiscardInBuffer();
                    }
                    //请求帧发送时，申请占用总线
                    mb_status = (int)MB_STATUS.MB_BUSY;
                    try
                    {
                        sp.Write(tx_buf, 0, txmsglen + 2);
                    }
                    catch(Exception mex)
                    {
                        MbError(ERROR_SENDFAIL);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }
                    PrintModbusTxRxMsg(tx_buf, txmsglen + 2, "Tx:");
                    // Timeout uses the request length, not the reply: 20 registers give txmsglen
                    // 47, so (80+470)/9600*1000 = 57.29 ms at 9600 baud, truncated to 57 plus the
                    // addend.
                    ModbusTimeOut =(int)((80.0+txmsglen*10) / BdRate * 1000 + mb_timeout_txb);
                    // Polls up to five times for the fixed 8-byte reply (address, function, start
                    // address, count, CRC).
                    for (i = 0; i < 5; i++)
                    {
                        FormConfig.Delay(ModbusTimeOut);
                        if (sp.BytesToRead == 8)
                            break;
                    }
                    if (i == 5)
                    {
                        MbError(ERROR_TIMEOUT);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }

                    if (sp.BytesToRead == 8)
                    {
                        sp.Read(rx_buf, 0, sp.BytesToRead);

                        // The reply must carry the same device address and a valid CRC over its
                        // first six bytes; its other fields are logged but not compared.
                        if (tx_buf[0] == rx_buf[0])
                        {
                            CRCReg = CRC16(rx_buf, 6);
                            if (((byte)(CRCReg & 0xff) == rx_buf[6] && (byte)(CRCReg >> 8 & 0xff) == rx_buf[7]))
                            {
                                PrintModbusTxRxMsg(rx_buf, 8, "Rx:");
                            }
                            else
                            {
                                MbError(ERROR_CRCERROR);
                                mb_status = (int)MB_STATUS.MB_FREE;
                                return UNKOWNERROR;
                            }
                        }
                        else
                        {
                            MbError(ERROR_INVAILDEVICE);
                            mb_status = (int)MB_STATUS.MB_FREE;
                            return UNKOWNERROR;
                        }
                    }
                    else
                    {

                        MbError(ERROR_MISSDATA);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }
                }
                else if (sockClient != null && sockClient.Connected)
                {
                    // The unsigned-to-Int16 cast is unchecked, so values above 32767 become
                    // negative but go on the wire with the same bit pattern.
                    return WriteMultipleRegisterTcp(RegisterAddr, writeCount, Array.ConvertAll(data, v => (Int16)v));
                }
            }
            catch (System.Exception ex)
            {
                MbError(ERROR_TIMEOUT);
                mb_status = (int)MB_STATUS.MB_FREE;
                return UNKOWNERROR;
            }
            mb_status = (int)MB_STATUS.MB_FREE;
            return SUCCESS;
        }
        }
        /// <summary>                      
        /// 写多个寄存器
        /// </summary>                 
        public int WriteMultipleRegister(int RegisterAddr, int writeCount, Int16[] data)
        {
        // Same function-16 write as WriteMultipleRegister_l but with signed data; MultyWrite calls
        // it.
        lock (this)
        {
            byte[] tx_buf = new byte[9 + writeCount * 2];
            byte[] rx_buf = new byte[8];

            ushort CRCReg;
            byte txmsglen = 0;
            int deviceAddr = Convert.ToInt32(SetParameter.SetParameterHandle.deviceAddrNumerUpd.Value);
            try
            {
                if (sp.IsOpen)
                {
                    if (writeCount > 123)
                        return UNKOWNERROR;


                    tx_buf[0] = (byte)deviceAddr;
                    tx_buf[1] = 0x10;
                    tx_buf[2] = (byte)((RegisterAddr >> 8) & 0xff);
                    tx_buf[3] = (byte)(RegisterAddr & 0xff);
                    tx_buf[4] = (byte)((writeCount >> 8) & 0xff);
                    tx_buf[5] = (byte)(writeCount & 0xff);
                    tx_buf[6] = (byte)(writeCount * 2);


                    for (int j = 0; j < writeCount; j++)
                    {
                        tx_buf[7 + 2 * j] = (byte)((data[j] >> 8) & 0xff);
                        tx_buf[8 + 2 * j] = (byte)(data[j] & 0xff);
                    }

                    txmsglen = (byte)(writeCount * 2 + 7);
                    CRCReg = CRC16(tx_buf, txmsglen);
                    tx_buf[txmsglen] = (byte)(CRCReg & 0xff);
                    tx_buf[txmsglen + 1] = (byte)((CRCReg >> 8) & 0xff);

                    int i = 0;
                    //等待总线空闲
                    while (mb_status == (int)MB_STATUS.MB_BUSY)
                    {
                        FormConfig.Delay(ModbusTimeOut);
                        // This variant gives up after six delays instead of seven.
                        if (i > 4)
                        {
                            mb_status = (int)MB_STATUS.MB_FREE;
                            return -3;
                        }
                        i++;
                    }
                    if (sp.BytesToRead != 0)
                    {
                        sp.DiscardInBuffer();
                    }
                    //请求帧发送时，申请占用总线
                    mb_status = (int)MB_STATUS.MB_BUSY;
                    try
                    {
                        sp.Write(tx_buf, 0, txmsglen + 2);
                    }
                    catch (Exception mex)
                    {
                        MbError(ERROR_SENDFAIL);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }

                    // Same request-length-based timeout as WriteMultipleRegister_l.
                    ModbusTimeOut = (int)((80.0 + txmsglen * 10) / BdRate * 1000 + mb_timeout_txb);
                    for (i = 0; i < 5; i++)
                    {
                        FormConfig.Delay(ModbusTimeOut);
                        if (sp.BytesToRead == 8)
                            break;
                    }
                    if (i == 5)
                    {
                        MbError(ERROR_TIMEOUT);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }
                    // Here the request is logged only after the reply has arrived, so a timeout
                    // leaves no Tx line.
                    PrintModbusTxRxMsg(tx_buf, txmsglen + 2, "Tx:");
                    if (sp.BytesToRead == 8)
                    {
                        sp.Read(rx_buf, 0, sp.BytesToRead);

                        if (tx_buf[0] == rx_buf[0])
                        {
                            CRCReg = CRC16(rx_buf, 6);
                            if (((byte)(CRCReg & 0xff) == rx_buf[6] && (byte)(CRCReg >> 8 & 0xff) == rx_buf[7]))
                            {
                                PrintModbusTxRxMsg(rx_buf, 8, "Rx:");
                            }
                            else
                            {
                                MbError(ERROR_CRCERROR);
                                mb_status = (int)MB_STATUS.MB_FREE;
                                return UNKOWNERROR;
                            }
                        }
                        else
                        {
                            MbError(ERROR_INVAILDEVICE);
                            mb_status = (int)MB_STATUS.MB_FREE;
                            return UNKOWNERROR;
                        }
                    }
                    else
                    {

                        MbError(ERROR_MISSDATA);
                        mb_status = (int)MB_STATUS.MB_FREE;
                        return UNKOWNERROR;
                    }
                }
                else if(sockClient!=null && sockClient.Connected)
                {
                    // TCP path used only when the serial port is closed.
                    return WriteMultipleRegisterTcp(RegisterAddr, writeCount, data);
                }
            }
                
            catch (System.Exception ex)
            {
                MbError(ERROR_TIMEOUT);
                mb_status = (int)MB_STATUS.MB_FREE;
                return UNKOWNERROR;
            }

            mb_status = (int)MB_STATUS.MB_FREE;
            return SUCCESS;
        }
        }
        /// <summary>
        /// 按数目写单个或多个寄存器
        /// </summary>
        public void MultyWrite(int RegisterAddr, int writeCount, Int16[] data)
        {
            // Counts above 1 use one function-16 frame; a count of 1 uses a single function-6
            // write; 0 writes nothing. Negative counts also go to WriteMultipleRegister. Return
            // codes are discarded.
            if (writeCount > 1 || writeCount < 0)
            {
                WriteMultipleRegister(RegisterAddr, writeCount, data);
            }
            else
            {
                for (int i = 0; i < writeCount; i++)
                    WriteRegister(RegisterAddr + i, data[i]);
            }
        }
        /// <summary>
        /// 打印收发报文
        /// </summary>
        /// <param name="tx_buf"></param>
        /// <param name="len"></param>
        /// <param name="rtflag"></param>
        private void PrintModbusTxRxMsg(byte[] tx_buf, int len,string rtflag)
        {
            // Appends one line showing the time, the direction tag and each byte as two uppercase
            // hex digits, for example a byte 0x0A printed as "0A ".
            DateTime tn = DateTime.Now.ToLocalTime();
            
            MsgStr = "";
            // The millisecond count is appended straight after the time text without a separator.
            string UartMsg = "(" + tn.ToString()+tn.Millisecond.ToString() + ")"+rtflag;
            for (int i = 0; i < len; i++)
            {
                // MsgStr is reused for each byte, so after the call it holds only the last byte's
                // text.
                MsgStr = Convert.ToString(tx_buf[i], 16);
                MsgStr = MsgStr.ToUpper().PadLeft(2, '0') + " ";
                UartMsg = UartMsg + MsgStr;
            }
            SetParameter.SetParameterHandle.ShowMsgtxb.AppendText(UartMsg + "\r\n");
        }

        /// <summary>
        /// Chooses a localized message for the error code and appends it to the message box. For
        /// SUCCESS, or a language not listed, MsgStr keeps its previous text and that text is
        /// appended again.
        /// </summary>
        public void MbError(int errNo)
        {
            switch (errNo)
            {
                case ERROR_SENDFAIL:
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MsgStr = "发送失败\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MsgStr = "發送失敗\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                            MsgStr = " Send failed\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                            MsgStr = "보내기 실패\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MsgStr = " Send failed\r\n";
                            break;
                        default:
                            break;
                    }
                    break;
                case ERROR_INVAILDEVICE:
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MsgStr = "无效设备地址\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MsgStr = "無效設備地址\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                            MsgStr = "Invalid device address\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                            MsgStr = "잘못된 장치 주소\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MsgStr = "Invalid device address\r\n";
                            break;
                        default:
                            break;
                    }
                    break;
                case ERROR_CRCERROR:
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MsgStr = "校验错误\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MsgStr = "校驗錯誤\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                            MsgStr = "check error\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                            MsgStr = "검사 오류\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MsgStr = "check error\r\n";
                            break;
                        default:
                            break;
                    }
                    break;
                case ERROR_MISSDATA:
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MsgStr = "数据丢失\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MsgStr = "數據丟失\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                            MsgStr = "Data Loss\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                            MsgStr = "데이터 손실\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MsgStr = "Data Loss\r\n";
                            break;
                        default:
                            break;
                    }
                    break;
                case ERROR_TIMEOUT:
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MsgStr = "通讯超时\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MsgStr = "通訊超時\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                            MsgStr = "Communication timeout\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                            MsgStr = "통신 시간이 초과되다\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MsgStr = "Communication timeout\r\n";
                            break;
                        default:
                            break;
                    }
                    break;
                case ERROR_COMM:
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MsgStr = "通讯错误\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MsgStr = "通訊錯誤\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                            MsgStr = "Communication Error\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                            MsgStr = "통신 오류\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MsgStr = "Communication Error\r\n";
                            break;
                        default:
                            break;
                    }
                    break;
                // SUCCESS sets no new text.
                case SUCCESS:
                    break;
                default:
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MsgStr = "未知错误\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MsgStr = "未知錯誤\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                            MsgStr = "Unknown Error\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                            MsgStr = "알 수 없는 오류\r\n";
                            break;
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MsgStr = "Unknown Error\r\n";
                            break;
                        default:
                            break;
                    }
                    break;
            }
            // Appended for every code, whatever MsgStr ended up holding.
            SetParameter.SetParameterHandle.ShowMsgtxb.AppendText(MsgStr);
        } 

        
        #endregion

        #region MODBUS读写寄存器集合
        /// <summary>
        /// Reads AllReg blocks of 100 registers from address 0 into MbData; with AllReg = 3 it
        /// reads addresses 0, 100 and 200 and fills MbData[0..299].
        /// </summary>
        public int ReadAllReg(int AllReg)
        {
            int j = 0;
            // Running index into MbData; it starts at -1 because it is incremented before each
            // store.
            int i1 = -1;

            for (j = 0; j < AllReg; j++)
            {
                UInt16[] MbTempData = new UInt16[100];

                // The first failing block stops the loop; blocks already read stay in MbData.
                if (ReadRegister(j*100, 100, MbTempData) < 0)
                {
                    return UNKOWNERROR;
                }
                
                // All 100 entries are copied, since ReadRegister always leaves 100 values in the
                // buffer when it succeeds with 100 registers.
                for (int i = 0; i < 100; i++)
                {
                    i1++;
                    MbData[i1] = MbTempData[i];
                }
            }
            

            // Note that ReadRegister reports SUCCESS when neither link is up, so this can succeed
            // with zeros.
            return SUCCESS;
        }

        /// <summary>
        /// Clears MbData, reads every block, and on success queues the form update on the main
        /// window's thread through its BeginInvoke. A read error returns with current_err negative
        /// and no update.
        /// </summary>
        public  void Task_ReadAllReg()
        {
            // Assignment replaces any previously bound handler, so only the form refresh runs at
            // the end.
            rdAllRegEnd = Task_ReadAllReg_UpdateForm;
            // MbData is cleared first, so a failed read leaves zeros after the last good block.
            Array.Clear(MbData, 0, MbData.Length);
            try
            {
                 if (sp.IsOpen || (sockClient!=null && sockClient.Connected))
                 {           
                     // Stores the result in current_err before checking it; the refresh reads it
                     // afterwards.
                     if( (current_err = ReadAllReg(AllRegister))<0)
                         return;
                     // BeginInvoke on the parameter form queues the refresh on its UI thread and
                     // returns immediately.
                     SetParameter.SetParameterHandle.BeginInvoke(rdAllRegEnd);
                 }
            }
            catch (System.Exception ex)
            {
                // Any exception here shows the XML-format message box.
                ExceptionHandling(EXCEPTION_XMLFORMAT);
            }
        }


        /// <summary>
        /// Copies MbData into the parameter grid, or into the series-specific forms when the grid
        /// is disabled, then shows a success message unless current_err is negative.
        /// </summary>
        public void Task_ReadAllReg_UpdateForm()
        {
            int rows;
            UInt32 TempData;
            int revTempData;
            short value = 0;
            if (sp.IsOpen || (sockClient != null && sockClient.Connected))
            {
                // The version box shows the register at the configured version address.
                SetParameter.SetParameterHandle.versiontxb.Text = Convert.ToString(MbData[UserContrlHandle.SpecialFunConfig.VerModbusAddr]);
                if (SetParameter.SetParameterHandle.dataGridView1.Enabled)
                {

                    // The last grid row is skipped; an empty grid ends the refresh, so no form
                    // update or message happens.
                    rows = SetParameter.SetParameterHandle.dataGridView1.Rows.Count - 1;
                    if (rows <= 0)
                        return;
                    for (int i5 = 0; i5 < rows; i5++)
                    {
                        string txString, tagString;
                        UInt16 casevalue1, casevalue2;
                        // Column layout used here: cell 0 register address, cell 1 description,
                        // cell 2 displayed value, cell 8 data type.
                        if (SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].GetType().Name == "DataGridViewComboBoxCell")
                        {
                            txString = "";
                            tagString = "";
                            casevalue1 = 0;
                            casevalue2 = 0;
                            // The address is parsed as Int16, so it must lie between 0 and 32767
                            // and inside MbData.
                            value = Convert.ToInt16(SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[0].Value.ToString());
                            DataGridViewComboBoxCell box = SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2] as DataGridViewComboBoxCell;
                            if (box.Items.Count > 0)
                            {
                                for (int j = 0; j < box.Items.Count; j++)
                                {
                                    txString = box.Items[j].ToString();
                                    string[] sArray = txString.Split(new char[] { '-' });
                                    // A row Tag of "bit" or "bit-count" selects a bit field of the
                                    // register; without a Tag the whole register is compared.
                                    // Items are "number-text" and the number before '-' is
                                    // matched.
                                    if (SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Tag != null && !SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Tag.Equals(""))
                                    {
                                        tagString = SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Tag.ToString();
                                        if (tagString.Contains("-"))
                                        {
                                            // With Tag "4-2" and register 0x0030, getbit gives
                                            // (0x30 >> 4) & 3 = 3, so the item starting "3-" is
                                            // selected.
                                            string[] sArray1 = tagString.Split(new char[] { '-' });
                                            tagString = sArray1[0];
                                            int cntValue = Convert.ToInt32(sArray1[1]);
                                            casevalue1 = Convert.ToUInt16(tagString);
                                            casevalue2 = (UInt16)getbit(MbData[value], casevalue1, cntValue);
                                        }
                                        else
                                        {
                                            casevalue1 = Convert.ToUInt16(tagString);
                                            casevalue2 = (UInt16)getbit(MbData[value], casevalue1, 1);
                                        }
                                        // If no item matches, cell 2 keeps its previous text.
                                        if (casevalue2 != Convert.ToUInt16(sArray[0]))
                                            continue;
                                        else
                                        {
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = txString;
                                            break;
                                        }


                                    }
                                    else if (MbData[value] == Convert.ToUInt16(sArray[0]))
                                    {
                                        // Without a Tag the full 16-bit value must equal the
                                        // item's leading number.
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = txString;
                                        break;
                                    }

                                }
                            }
                        }
                        else
                        {
                            // Non-combo rows are formatted by the type name in cell 8.
                            string strdes = Convert.ToString(SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[1].Value);
                            string strType = Convert.ToString(SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[8].Value); //数
                            // Rows whose description equals xmlReserve show "-".
                            if (!strdes.Equals(xmlReserve))//非保留地址
                            {
                                value = Convert.ToInt16(SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[0].Value.ToString());
                                switch (strType)
                                {
                                    // Two registers, low word at the address and high word at the
                                    // next: 0x0001 and 0x0002 give 0x00020001 = 131073.
                                    case "UInt32":
                                        TempData = MbData[value + 1];
                                        TempData <<= 16;
                                        TempData += MbData[value];
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = Convert.ToString(TempData);
                                        break;
                                    // Same assembly reinterpreted as signed, so 0xFFFF in both
                                    // words shows -1.
                                    case "int32":
                                        TempData = MbData[value + 1];
                                        TempData <<= 16;
                                        TempData += MbData[value];
                                        revTempData = (int)TempData;
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = Convert.ToString(revTempData);
                                        break;
                                    // Both spellings show the register as signed 16-bit, so 0xFFFF
                                    // shows -1.
                                    case "short":
                                    case "SHORT":
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = Convert.ToString((short)MbData[value]);
                                        break;
                                    // Any other type shows the raw unsigned value.
                                    default:
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = Convert.ToString(MbData[value]);
                                        break;
                                }

                            }
                            else//保留地址
                            {
                                SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = "-";
                            }
                        }

                    }

                    // Also refreshes the motion-control and scope forms when they are visible.
                    if (SportControl.sportControlHandle.Visible)
                    {
                        UpdateMotionCtrl();
                    }

                    if (BriveTor.ScopeHandle.scopeform.Visible)
                    {
                        UpdtScope();
                    }
                }
                else
                {
                    // With the grid disabled, one of two product-series strings selects the
                    // T/R-series form; anything else refreshes the motion-control form.
                    string ds = UserContrlHandle.SpecialFunConfig.ProductSeries;
                    if (ds == "TSeries" || ds == "RSeries")
                    {
                        UpdateTSeries();
                    }
                    else
                    {
                        UpdateMotionCtrl();
                    }
                }

                // The success message is skipped when the last full read failed.
                if (current_err < 0)
                    return ;

                switch (UserContrlHandle.SpecialFunConfig.Language)
                {
                    case UserContrlHandle.MultyLanguage.Language_CHN:
                        MsgStr = "全部参数读取成功\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_TW:
                        MsgStr = "全部參數讀取成功\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_EN:
                        MsgStr = "All parameters were read successfully\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_KOREAN:
                        MsgStr = "인자 읽는 데 성공함\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_RU:
                        MsgStr = "All parameters were read successfully\r\n";
                        break;
                    default:
                        break;
                }
                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText(MsgStr);
            }
        }

        /// <summary>
        /// Same refresh as Task_ReadAllReg_UpdateForm, with the signature of a ProgressChanged
        /// handler; sender and e are not used, and the scope form is not refreshed here.
        /// </summary>
        public void Bgw_ReadAllReg_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int rows;
            UInt32 TempData;
            int revTempData;
            short value = 0;
            if (sp.IsOpen || (sockClient != null && sockClient.Connected))
            {
                SetParameter.SetParameterHandle.versiontxb.Text = Convert.ToString(MbData[UserContrlHandle.SpecialFunConfig.VerModbusAddr]);
                if (SetParameter.SetParameterHandle.dataGridView1.Enabled)
                {
                    rows = SetParameter.SetParameterHandle.dataGridView1.Rows.Count - 1;
                    if (rows <= 0)
                        return;
                    for (int i5 = 0; i5 < rows; i5++)
                    {
                        string txString, tagString;
                        UInt16 casevalue1, casevalue2;
                        if (SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].GetType().Name == "DataGridViewComboBoxCell")
                        {
                            txString = "";
                            tagString = "";
                            casevalue1 = 0;
                            casevalue2 = 0;
                            value = Convert.ToInt16(SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[0].Value.ToString());
                            DataGridViewComboBoxCell box = SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2] as DataGridViewComboBoxCell;
                            if (box.Items.Count > 0)
                            {
                                for (int j = 0; j < box.Items.Count; j++)
                                {
                                    txString = box.Items[j].ToString();
                                    string[] sArray = txString.Split(new char[] { '-' });
                                    if (SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Tag != null && !SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Tag.Equals(""))
                                    {
                                        tagString = SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Tag.ToString();
                                        if (tagString.Contains("-"))
                                        {
                                            string[] sArray1 = tagString.Split(new char[] { '-' });
                                            tagString = sArray1[0];
                                            int cntValue = Convert.ToInt32(sArray1[1]);
                                            casevalue1 = Convert.ToUInt16(tagString);
                                            casevalue2 = (UInt16)getbit(MbData[value], casevalue1, cntValue);
                                        }
                                        else
                                        {
                                            casevalue1 = Convert.ToUInt16(tagString);
                                            casevalue2 = (UInt16)getbit(MbData[value], casevalue1, 1);
                                        }
                                        if (casevalue2 != Convert.ToUInt16(sArray[0]))
                                            continue;
                                        else
                                        {
                                            SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = txString;
                                            break;
                                        }


                                    }
                                    else if (MbData[value] == Convert.ToUInt16(sArray[0]))
                                    {
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = txString;
                                        break;
                                    }

                                }
                            }
                        }
                        else
                        {
                            string strdes = Convert.ToString(SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[1].Value);
                            string strType = Convert.ToString(SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[8].Value); //数
                            if (!strdes.Equals(xmlReserve))//非保留地址
                            {
                                value = Convert.ToInt16(SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[0].Value.ToString());
                                switch (strType)
                                {
                                    case "UInt32":
                                        TempData = MbData[value + 1];
                                        TempData <<= 16;
                                        TempData += MbData[value];
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = Convert.ToString(TempData);
                                        break;
                                    case "int32":
                                        TempData = MbData[value + 1];
                                        TempData <<= 16;
                                        TempData += MbData[value];
                                        revTempData = (int)TempData;
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = Convert.ToString(revTempData);
                                        break;
                                    case "short":
                                    case "SHORT":
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = Convert.ToString((short)MbData[value]);
                                        break;
                                    default:
                                        SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = Convert.ToString(MbData[value]);
                                        break;
                                }

                            }
                            else//保留地址
                            {
                                SetParameter.SetParameterHandle.dataGridView1.Rows[i5].Cells[2].Value = "-";
                            }
                        }

                    }

                    if (SportControl.sportControlHandle.Visible)
                    {
                        UpdateMotionCtrl();
                    }
                }
                else
                {
                    string ds = UserContrlHandle.SpecialFunConfig.ProductSeries;
                    if (ds == "TSeries" || ds == "RSeries")
                    {
                        UpdateTSeries();
                    }
                    else
                    {
                        UpdateMotionCtrl();
                    }

                }

                if (current_err < 0)
                    return;

                switch (UserContrlHandle.SpecialFunConfig.Language)
                {
                    case UserContrlHandle.MultyLanguage.Language_CHN:
                        MsgStr = "全部参数读取成功\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_TW:
                        MsgStr = "全部參數讀取成功\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_EN:
                        MsgStr = "All parameters were read successfully\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_KOREAN:
                        MsgStr = "인자 읽는 데 성공함\r\n";
                        break;
                    case UserContrlHandle.MultyLanguage.Language_RU:
                        MsgStr = "All parameters were read successfully\r\n";
                        break;
                    default:
                        break;
                }
                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText(MsgStr);
            }
        }
        /// <summary>
        /// Writes MbData back to the device from address 0 on a thread-pool thread with a progress
        /// window; after any progress it rereads every register and writes 1 to the save address.
        /// Returns at once when no link is up.
        /// </summary>
        public void DowmloadWriteAllReg()
        {
                short MbAddr = 0;
                int MbStatus = 0;
                if (!(sp.IsOpen || (sockClient != null && sockClient.Connected)))
                    return;
                BriveTor.ProgressBarHandle ProgressHandle = new BriveTor.ProgressBarHandle();
                ProgressHandle.Show();
                // Total number of registers to write, for example 200 when AllRegister is 2.
                int PARALENGTH = ModbusRW.AllRegister * 100;
                ProgressHandle.progressBar1.Minimum = 0;
                ProgressHandle.progressBar1.Maximum = 100;
                // Blocks of 20 registers, or one register at a time when the driver name equals
                // one specific string.
                short writeRegCount = 20;
                if (SetParameter.SetParameterHandle.DriverNametxb.Text.Equals("RSeries"))
                    writeRegCount = 1;
                // The loop runs on a pool thread, so this method returns before the download
                // finishes.
                ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object a)
                {
                    MbAddr = 0;

                    while (MbAddr < PARALENGTH)
                    {
                        if (writeRegCount == 20)
                        {
                            UInt16[] wdata = new UInt16[20];
                            // Copies the next 20 entries of MbData; because the total is a
                            // multiple of 100, blocks of 20 end exactly at the total.
                            Array.Copy(ModbusRW.MbData, MbAddr, wdata, 0, 20);
                            MbStatus = WriteMultipleRegister_l(MbAddr, 20, wdata);
                        }
                        else
                            MbStatus = WriteRegister(MbAddr, ModbusRW.MbData[MbAddr]);
                        // The first failed write stops the download; MbAddr then marks where it
                        // stopped.
                        if (MbStatus != SUCCESS)
                            break;
                        // Percent done after this block: with a total of 200, the first
                        // 20-register block sets (0+20)*100/200 = 10.
                        ProgressHandle.progressBar1.Value = (MbAddr + writeRegCount)*100 / PARALENGTH;
                        MbAddr += writeRegCount;

                    }
                    ProgressHandle.Close();
                    ProgressHandle.Dispose();
                    // Skipped when the very first write failed. Otherwise the device is reread
                    // into MbData and the save register is written, even after a partial download.
                    if (MbAddr != 0)
                    {
                        SetParameter.rdAllReg_Task = new Task(Task_ReadAllReg);
                        SetParameter.rdAllReg_Task.Start();
                        // Wait returns when the read finishes; the form refresh it queues with
                        // BeginInvoke may still be pending.
                        SetParameter.rdAllReg_Task.Wait();
                        WriteRegister(UserContrlHandle.SpecialFunConfig.SaveMdbusAddr, 1);//保存
                    }

                    // Only a complete pass over every register counts as a finished download.
                    if (MbAddr == PARALENGTH)
                    {
                       
                        switch (UserContrlHandle.SpecialFunConfig.Language)
                        {
                            case UserContrlHandle.MultyLanguage.Language_CHN:
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("下载完成,保存成功\r\n");
                                break;
                            case UserContrlHandle.MultyLanguage.Language_TW:
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("下載完成,保存成功\r\n");
                                break;
                            case UserContrlHandle.MultyLanguage.Language_EN:
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("Download complete,save successfully!\r\n");
                                break;
                            case UserContrlHandle.MultyLanguage.Language_KOREAN:
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("Download complete,save successfully!\r\n");
                                break;
                            case UserContrlHandle.MultyLanguage.Language_RU:
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("Download complete,save successfully!\r\n");
                                break;
                            default:
                                break;
                        }
                    }

                    else
                    {
                        
                        switch (UserContrlHandle.SpecialFunConfig.Language)
                        {
                            case UserContrlHandle.MultyLanguage.Language_CHN:
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("下载中断,保存失败!\r\n");
                                break;
                            case UserContrlHandle.MultyLanguage.Language_TW:
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("下載中斷,保存失敗！\r\n");
                                break;
                            case UserContrlHandle.MultyLanguage.Language_EN:
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("Download interrupted, save failed!\r\n");
                                break;
                            case UserContrlHandle.MultyLanguage.Language_KOREAN:
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("Download interrupted, save failed!\r\n");
                                break;
                            case UserContrlHandle.MultyLanguage.Language_RU:
                                SetParameter.SetParameterHandle.ShowMsgtxb.AppendText("Download interrupted, save failed!\r\n");
                                break;
                            default:
                                break;
                        }
                    }

                }));
        }

        #endregion

        #region 导入、更新界面
        /// <summary>
        /// Loads register values from a text file into MbData, then calls DowmloadWriteAllReg. Each
        /// line must contain '@' followed by "name:[row]=value", and the name must match the driver
        /// name box.
        /// </summary>
        public void ImportFile(String strPath)
        {
            string[] mText = null;
             string fileinfoText = "";
             int  selectRow = 0;
             int selectVelue = 0;
             try
            {

                FileInfo fi = new FileInfo(strPath);
                // FileInfo.Length throws for a missing file, which lands in the catch below; an
                // existing empty file gets its own message.
                if (fi.Length <= 0)
                {
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MessageBox.Show("参数文件为空!", "溫馨提示");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MessageBox.Show("參數文件爲空!", "溫馨提示");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MessageBox.Show("The parameter file is empty!", "TIPS");
                            break;
                        default:
                            break;
                    }
                     return;
                }
            // Lines are read with the system default encoding.
            using (StreamReader objstreamrdr = new StreamReader(strPath, System.Text.Encoding.Default))
            while ((fileinfoText = objstreamrdr.ReadLine()) != null)
                
            {
               // Only the part after the first '@' is used; a line without '@' throws and reaches
               // the catch.
               mText = Regex.Split(fileinfoText, "@");
                fileinfoText = mText[1];
                Array.Clear(mText,0,mText.Length);
                // "NAME:[5]=100" splits into "NAME", "", "5", "", "100", so index 0 is the name, 2
                // the register and 4 the value.
                mText = fileinfoText.Split(new Char[] { ':', '[', ']', '=' });
                string drivername = mText[0];
                selectRow = Convert.ToInt32(mText[2]);
                selectVelue = Convert.ToInt32(mText[4]);
                // A mismatching name stops the import; entries already stored from earlier lines
                // stay in MbData and no download starts.
                if (!drivername.Equals(SetParameter.SetParameterHandle.DriverNametxb.Text))
                {
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MessageBox.Show("产品型号不匹配!", "溫馨提示");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MessageBox.Show("产品型号不匹配!", "溫馨提示");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MessageBox.Show("Product model does not match!", "TIPS");
                            break;
                        default:
                            break;
                    }
                return;
                }
                // The value is stored as its low 16 bits at that register index.
                MbData[selectRow] = (UInt16)selectVelue;
            }


            // Runs only after every line was accepted.
            DowmloadWriteAllReg();
            }
            
            
            
            catch
            {
                // Every exception, including a bad line format, shows the file-not-found message.
                switch (UserContrlHandle.SpecialFunConfig.Language)
                {
                    case UserContrlHandle.MultyLanguage.Language_CHN:
                        MessageBox.Show("未找到该文件!", "温馨提示");
                        break;
                    case UserContrlHandle.MultyLanguage.Language_TW:
                        MessageBox.Show("未找到該文件!", "溫馨提示");
                        break;
                    case UserContrlHandle.MultyLanguage.Language_EN:
                        MessageBox.Show("The file was not found!", "TIPS");
                        break;
                    case UserContrlHandle.MultyLanguage.Language_KOREAN:
                        MessageBox.Show("파일을 찾을 수 없습니다.!", "제시하다");
                        break;
                    case UserContrlHandle.MultyLanguage.Language_RU:
                        MessageBox.Show("The file was not found!", "TIPS");
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
        #region 位操作
        /// <summary>
        /// Returns bitscnt bits of a starting at bitNo: a = 0xB0, bitNo 4, bitscnt 3 gives 0xB
        /// &amp; 7 = 3. A bitscnt of 0 always yields 0.
        /// </summary>
        public static int getbit(int a, int bitNo, int bitscnt)
        {
            if (bitscnt == 1)
                return ((a >> bitNo) & 1);
            else
            {

                return ((a >> bitNo) & ((1 << bitscnt) - 1));
            }
        }
        /// <summary>
        /// Flag 0 clears bit bitNo, 1 sets it, and any other value is ORed in at bitNo without
        /// clearing the field first: a = 0x0F, bitNo 4, flag 2 gives 0x2F.
        /// </summary>
        public static int setbit(int a, int bitNo, int flag)
        {
            switch (flag)
            {
                case 0: a &= ~(1 << bitNo); break;
                case 1: a |= (1 << bitNo); break;
                default: a |= (flag << bitNo); break;
            }

            return a;
        }
        /// <summary>
        /// Like setbit, but first clears the mask Items_count shifted to bitNo, so a = 0x30, bitNo
        /// 4, Items_count 3, flag 1 gives 0x10.
        /// </summary>
        public static int setbit_Rseries(int a, int bitNo, int flag,int Items_count)
        {
            switch (flag)
            {
                case 0: a &= ~(Items_count << bitNo); a &= ~(1 << bitNo); break;
                case 1: a &= ~(Items_count << bitNo); a |= (1 << bitNo); break;
                default: a &= ~(Items_count << bitNo); a |= (flag << bitNo); break;
            }

            return a;
        }
        #endregion

        #region 刷新 T/R系列通讯配置界面
        /// <summary>
        /// Refreshes the T/R-series form from MbData: controls on the selected tab page plus a
        /// fixed set refreshed on every call.
        /// </summary>
        public void UpdateTSeries()
        {
            if (sp.IsOpen || (sockClient != null && sockClient.Connected))
            {
                // The int arrays are boxed into object[] so that the UpdateCtrl(Control, object[])
                // overload is chosen.
                object[] txbMbArray = Array.ConvertAll(UserContrlHandle.TSeriesForm_TxbMbArr, s => { return (object)s; });
                object[] combxMbArray = Array.ConvertAll(UserContrlHandle.TSeriesForm_CombxMbArr, s => { return (object)s; });
                object[] radioMbArray = Array.ConvertAll(UserContrlHandle.TSeriesForm_RadioMbArr, s => { return (object)s; });
       
          // Only the controls of the selected tab page are refreshed.
          switch(BriveTor.TSeries.TSeriesForm.tabControl1.SelectedTab.Name)
          {
              case "tabPage1":
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox1, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox2, txbMbArray);
                  // comboBox1 decodes a 2-bit field; the numbered combos below use single bits
                  // through the ComboBox overload.
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox1, 2, UserContrlHandle.TSeriesForm_CombxMbArr);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox2, 1, UserContrlHandle.TSeriesForm_CombxMbArr);
                  // comboBox3 compares the whole register except for one series, where it decodes
                  // a single bit.
                  if (!UserContrlHandle.SpecialFunConfig.ProductSeries.Equals("RSeries"))
                  {
                      UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox3, combxMbArray);
                    
                  }
                  else
                  {
                      UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox3, 1, UserContrlHandle.TSeriesForm_CombxMbArr);
                  }
                
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox4, 1, UserContrlHandle.TSeriesForm_CombxMbArr);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox5, 1, UserContrlHandle.TSeriesForm_CombxMbArr);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox6, 1, UserContrlHandle.TSeriesForm_CombxMbArr);  
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox7, 1, UserContrlHandle.TSeriesForm_CombxMbArr);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox8, 1, UserContrlHandle.TSeriesForm_CombxMbArr);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox9, 1, UserContrlHandle.TSeriesForm_CombxMbArr);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.comboBox10, 1, UserContrlHandle.TSeriesForm_CombxMbArr);
                  break;
              case "tabPage2":
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox3, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox4, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox5, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox6, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox7, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox8, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox9, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox10, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox11, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox12, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox13, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox14, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox32, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox33, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox34, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox35, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox36, txbMbArray);



                  // The check box map is boxed inline; a nonzero register checks the box.
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.checkBox2, Array.ConvertAll(UserContrlHandle.TSeriesForm_CkbMbArr, s =>{ return (object)s; }));
            
                  break;
              case "tabPage3":
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox20, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox21, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox22, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox23, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox24, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox25, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox26, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox27, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox28, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox29, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox30, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox31, txbMbArray);
                  break;
          }
                  // These text boxes and radio buttons are refreshed whichever page is selected.
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox15, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox16, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox17, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox18, txbMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.textBox19, txbMbArray);
                
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.radioButton1, radioMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.radioButton2, radioMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.radioButton3, radioMbArray);
                  UpdateCtrl(BriveTor.TSeries.TSeriesForm.radioButton4, radioMbArray);
                  
            }
        }
        #endregion
        #region 刷新Motion control界面
        /// <summary>
        /// Refreshes the controls of the selected motion-control tab page from MbData, using the
        /// same address maps as UpdateMotionCtrl.
        /// </summary>
        public void UpdateTab(TabControl tab)
        {
            object[] txbMbArray = Array.ConvertAll(UserContrlHandle.SportCtrlForm_TxbMbArr, s => { return (object)s; });
            object[] combxMbArray = Array.ConvertAll(UserContrlHandle.SportCtrlForm_CombxMbArr, s => { return (object)s; });
            switch(tab.SelectedTab.Name)
            {
                case "tabPage1":
                    // Each combo's Tag gives the polarity bit within its register.
                    UpdataPolarity(SportControl.sportControlHandle.comboBox5, SportControl.sportControlHandle.button5, Convert.ToInt32(SportControl.sportControlHandle.comboBox5.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox6, SportControl.sportControlHandle.button6, Convert.ToInt32(SportControl.sportControlHandle.comboBox6.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox7, SportControl.sportControlHandle.button7, Convert.ToInt32(SportControl.sportControlHandle.comboBox7.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox8, SportControl.sportControlHandle.button8, Convert.ToInt32(SportControl.sportControlHandle.comboBox8.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox9, SportControl.sportControlHandle.button9, Convert.ToInt32(SportControl.sportControlHandle.comboBox9.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox10, SportControl.sportControlHandle.button10, Convert.ToInt32(SportControl.sportControlHandle.comboBox10.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox11, SportControl.sportControlHandle.button11, Convert.ToInt32(SportControl.sportControlHandle.comboBox11.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox12, SportControl.sportControlHandle.button12, Convert.ToInt32(SportControl.sportControlHandle.comboBox12.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox13, SportControl.sportControlHandle.button13, Convert.ToInt32(SportControl.sportControlHandle.comboBox13.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox14, SportControl.sportControlHandle.button14, Convert.ToInt32(SportControl.sportControlHandle.comboBox14.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox15, SportControl.sportControlHandle.button15, Convert.ToInt32(SportControl.sportControlHandle.comboBox15.Tag));
                    UpdataPolarity(SportControl.sportControlHandle.comboBox16, SportControl.sportControlHandle.button16, Convert.ToInt32(SportControl.sportControlHandle.comboBox16.Tag));

                    break;
                case "tabPage9":

                    TextBox[] tbArr = {SportControl.sportControlHandle.textBox54,SportControl.sportControlHandle.textBox55,SportControl.sportControlHandle.textBox56,SportControl.sportControlHandle.textBox57,
                        SportControl.sportControlHandle.textBox58,SportControl.sportControlHandle.textBox59,SportControl.sportControlHandle.textBox60,SportControl.sportControlHandle.textBox61,
                        SportControl.sportControlHandle.textBox62,SportControl.sportControlHandle.textBox63,SportControl.sportControlHandle.textBox64,SportControl.sportControlHandle.textBox65};

                    for (int i = 0; i < tbArr.Length; i++)
                    {
                        UpdateCtrl(tbArr[i], txbMbArray);
                    }

                    break;
                case "tabPage2":

                    TextBox[] tbArr2 = {SportControl.sportControlHandle.textBox9,SportControl.sportControlHandle.textBox10,SportControl.sportControlHandle.textBox11,SportControl.sportControlHandle.textBox12,
                        SportControl.sportControlHandle.textBox13,SportControl.sportControlHandle.textBox14,SportControl.sportControlHandle.textBox15,SportControl.sportControlHandle.textBox16,
                        SportControl.sportControlHandle.textBox17,SportControl.sportControlHandle.textBox18,SportControl.sportControlHandle.textBox19,SportControl.sportControlHandle.textBox20};

                    for (int i = 0; i < tbArr2.Length; i++)
                    {
                        UpdateCtrl(tbArr2[i], txbMbArray);
                    }
                    break;
                case "tabPage3":

                    TextBox[] tbArr3 = {SportControl.sportControlHandle.textBox21,SportControl.sportControlHandle.textBox22,SportControl.sportControlHandle.textBox23,SportControl.sportControlHandle.textBox24,
                        SportControl.sportControlHandle.textBox25,SportControl.sportControlHandle.textBox26,SportControl.sportControlHandle.textBox27,SportControl.sportControlHandle.textBox28};

                    for (int i = 0; i < tbArr3.Length; i++)
                    {
                        UpdateCtrl(tbArr3[i], txbMbArray);
                    }
                    break;
                case "tabPage4":

                    TextBox[] tbArr4 = {SportControl.sportControlHandle.textBox29 ,SportControl.sportControlHandle.textBox30,SportControl.sportControlHandle.textBox31,SportControl.sportControlHandle.textBox32,
                                         SportControl.sportControlHandle.textBox33 ,SportControl.sportControlHandle.textBox34,SportControl.sportControlHandle.textBox35};
                    for (int i = 0; i < tbArr4.Length; i++)
                    {
                        UpdateCtrl(tbArr4[i], txbMbArray);
                    }
                    UpdateCtrl(SportControl.sportControlHandle.comboBox17, combxMbArray);
                    UpdateCtrl(SportControl.sportControlHandle.comboBox18, combxMbArray);
                    UpdateCtrl(SportControl.sportControlHandle.comboBox19, combxMbArray);
                    
                    break;
                case "tabPage5":

                    TextBox[] tbArr5 = {SportControl.sportControlHandle.textBox36,SportControl.sportControlHandle.textBox37,SportControl.sportControlHandle.textBox38,SportControl.sportControlHandle.textBox39,
                        SportControl.sportControlHandle.textBox40};
                    for (int i = 0; i < tbArr5.Length; i++)
                    {
                        UpdateCtrl(tbArr5[i], txbMbArray);
                    }

                    // calcstr(0) runs after this page's text boxes have been refreshed.
                    SportControl.sportControlHandle.calcstr(0);
                    
                    break;
                // textBox41 to textBox43 are refreshed on this page and again as part of tabPage7.
                case "tabPage6":
                    UpdateCtrl(SportControl.sportControlHandle.textBox41, txbMbArray);
                    UpdateCtrl(SportControl.sportControlHandle.textBox42, txbMbArray);
                    UpdateCtrl(SportControl.sportControlHandle.textBox43, txbMbArray);
                    UpdateCtrl(SportControl.sportControlHandle.comboBox20, combxMbArray);

                    break;
                case "tabPage7":

                    TextBox[] tbArr7 = {SportControl.sportControlHandle.textBox41,SportControl.sportControlHandle.textBox42,SportControl.sportControlHandle.textBox43,
                        SportControl.sportControlHandle.textBox44,SportControl.sportControlHandle.textBox45,SportControl.sportControlHandle.textBox46,SportControl.sportControlHandle.textBox47,
                        SportControl.sportControlHandle.textBox48,SportControl.sportControlHandle.textBox49};
                    for (int i = 0; i < tbArr7.Length; i++)
                    {
                        UpdateCtrl(tbArr7[i], txbMbArray);
                    }
                    UpdateCtrl(SportControl.sportControlHandle.comboBox21, combxMbArray);

                    break;
                case "tabPage8":

                    TextBox[] tbArr8 = {SportControl.sportControlHandle.textBox50,SportControl.sportControlHandle.textBox51,SportControl.sportControlHandle.textBox52,SportControl.sportControlHandle.textBox53};
                    for (int i = 0; i < tbArr8.Length; i++)
                    {
                        UpdateCtrl(tbArr8[i], txbMbArray);
                    }


                    break;

            }
           
        }

        /// <summary>
        /// Refreshes the motion-control controls that are always shown, then the selected tab page
        /// through UpdateTab.
        /// </summary>
        public void UpdateMotionCtrl()
        {
            if (sp.IsOpen || (sockClient !=null && sockClient.Connected))
            {
                object[] txbMbArray = Array.ConvertAll(UserContrlHandle.SportCtrlForm_TxbMbArr, s => { return (object)s; });
                object[] combxMbArray = Array.ConvertAll(UserContrlHandle.SportCtrlForm_CombxMbArr, s => { return (object)s; });

                UpdateCtrl(SportControl.sportControlHandle.comboBox1, combxMbArray);
                UpdateCtrl(SportControl.sportControlHandle.comboBox2, combxMbArray);
                UpdateCtrl(SportControl.sportControlHandle.comboBox3, combxMbArray);
                UpdateCtrl(SportControl.sportControlHandle.comboBox4, combxMbArray);
                UpdateCtrl(SportControl.sportControlHandle.comboBox22, combxMbArray);
                UpdateCtrl(SportControl.sportControlHandle.comboBox23, combxMbArray);

                TextBox[] tbArr = {SportControl.sportControlHandle.textBox1, SportControl.sportControlHandle.textBox2,SportControl.sportControlHandle.textBox3,SportControl.sportControlHandle.textBox4,
                               SportControl.sportControlHandle.textBox5, SportControl.sportControlHandle.textBox6,SportControl.sportControlHandle.textBox7,SportControl.sportControlHandle.textBox8};

                for (int i = 0; i < tbArr.Length; i++)
                {
                    UpdateCtrl(tbArr[i], txbMbArray);
                }
                // Runs only while a link is up, like the rest of this method.
                UpdateTab(SportControl.sportControlHandle.tabControl1);

            }

        }
        #endregion

        #region 刷新scope界面
        /// <summary>
        /// Refreshes the scope form's two combo boxes and the register-value column of its grid
        /// from MbData.
        /// </summary>
        public void UpdtScope()
        {
            if (sp.IsOpen || (sockClient != null && sockClient.Connected))
            {
                // With a Tag set, a bitscnt of 0 makes getbit return 0; without a Tag the whole
                // register is compared.
                modbusRWcs.UpdateCtrl(BriveTor.ScopeHandle.scopeform.comboBox1, 0, UserContrlHandle.ScopeForm_CombxMbArr);
                modbusRWcs.UpdateCtrl(BriveTor.ScopeHandle.scopeform.comboBox2, 1, UserContrlHandle.ScopeForm_CombxMbArr);
                // Skips the last grid row; cell 0 holds the register address and cell 2 receives
                // its value.
                for (int i = 0; i < BriveTor.ScopeHandle.scopeform.dataGridView1.Rows.Count - 1; i++)
                {

                    int value = Convert.ToInt16(BriveTor.ScopeHandle.scopeform.dataGridView1.Rows[i].Cells[0].Value.ToString());
                    BriveTor.ScopeHandle.scopeform.dataGridView1.Rows[i].Cells[2].Value = (int)MbData[value];
                }
            }
        }
        #endregion
        #region 刷新控制方向
        /// <summary>
        /// 刷新控制方向
        /// </summary>
        /// <param name="cmb">方向combobox</param>
        /// <param name="bt">方向按钮</param>
        /// <param name="bit">方向修改位</param>
        public void UpdataPolarity(ComboBox cmb,Button bt,int bit)
        {
            // Shows one polarity bit on a button colour and selects the combo item that matches
            // the register with that bit cleared.
            int combxMbAddr = 0;
            int offset = 0;
            int num = 0;
            ushort value2 = 0;
            ushort value = 0;
            string tempString = "";
            // A disabled combo or button disables and hides the pair, and nothing is read.
            if (!cmb.Enabled || !bt.Enabled)
            {
                cmb.Enabled = false;
                bt.Enabled = false;
                bt.Visible = false;
                return;
            }
            // The register map index is the number after '_' in the combo's Name property.
            offset = Convert.ToInt32(cmb.Name.Split(new char[] { '_' })[1]);
            combxMbAddr = UserContrlHandle.SportCtrlForm_CombxMbArr[offset];
            value = (ushort)getbit(MbData[combxMbAddr], bit, 1);
            // Splitting "button5" on 'n' gives "butto" and "5", so button5 writes index 0 of
            // polchange and POLARITY.
            num = Convert.ToInt32(bt.Name.Split(new char[] { 'n' })[1]);
            // A clear bit paints the dark colour and stores 0; a set bit paints lime and stores 1
            // in both arrays.
            if (value == 0)
            {
                bt.BackColor = Color.FromArgb(0, 0, 63);
                SportControl.polchange[num - 5] = 0;
                SportControl.POLARITY[num - 5] = 0;
            }
            else
            {
                bt.BackColor = Color.Lime;
                SportControl.POLARITY[num - 5] = 1;
                SportControl.polchange[num - 5] = 1;
                
            }
            // Register 0x0009 with bit 3 gives value 1 and value2 0x0001, selecting the item that
            // starts "1-".
            value2 = (ushort)setbit(MbData[combxMbAddr], bit, 0);
            for (int j = 0; j < cmb.Items.Count; j++)
            {
                tempString = cmb.Items[j].ToString();
                string[] sArrayt = tempString.Split(new char[] { '-' });
                if (value2 == Convert.ToUInt16(sArrayt[0]))
                {
                    cmb.Text = tempString;
                    break;
                }
            }

        }
        #endregion
        #region 刷新comboxbox
        /// <summary>
        /// Selects the combo item whose leading number equals the register, or a bit field of it,
        /// at the address mapped from the Name suffix. Returns -1 when the combo is disabled.
        /// </summary>
        public int UpdateCtrl(ComboBox control, int bitscnt, int[] CombxMbArray)
        {
            int combxMbAddr = 0;
            int offset = 0;
            if (!control.Enabled )
                return -1;
           
                    // The control's Name must contain '_' followed by an index into CombxMbArray.
                    offset = Convert.ToInt32(control.Name.Split(new char[] { '_' })[1]);
                    string tempString = "";
                    ushort value = 0;
                    combxMbAddr = CombxMbArray[offset];
                    // A Tag holds the starting bit; bitscnt bits are taken from there. Without a
                    // Tag the whole register is matched.
                    if (control.Tag != null)
                    {
                        int bit = Convert.ToInt32(control.Tag);
                        value = (ushort)getbit(MbData[combxMbAddr], bit, bitscnt);
                    }
                    else
                        value = MbData[combxMbAddr];
                    // No match leaves the current text unchanged.
                    for (int j = 0; j < control.Items.Count; j++)
                    {
                        tempString = control.Items[j].ToString();
                        string[] sArrayt = tempString.Split(new char[] { '-' });
                        if (value == Convert.ToUInt16(sArrayt[0]))
                        {
                            control.Text = tempString;
                            break;
                        }
                        else
                            continue;
                    }
        // Returns SUCCESS whether or not an item matched.
        return SUCCESS;
        }
        #endregion

        #region 刷新无源对象
        /// <summary>
        /// Refreshes a text box, combo box, radio button or check box from MbData, using the number
        /// after '_' in its Name to index MbArray. Returns -1 when disabled or unnamed and does
        /// nothing while no link is up.
        /// </summary>
        public int UpdateCtrl(Control control, object[] MbArray)
        {
            int Mbaddr = 0;
            UInt32 TempData;
            int offset = 0;
            if (!control.Enabled)
                return -1;
            if (sp.IsOpen || (sockClient !=null && sockClient.Connected))
            {

                // Controls without '_' in their Name are skipped.
                if (!control.Name.Contains("_"))
                    return -1;
                offset = Convert.ToInt32(control.Name.Split(new char[] { '_' })[1]);

                if (control is TextBox)
                {
                    Mbaddr = (int)MbArray[offset];
                    // The text box Tag names the type; any other Tag, or none, shows the register
                    // as signed 16-bit.
                    switch (control.Tag as string)
                    {
                        case "UInt32":
                            // Low word first: 0x0001 at Mbaddr and 0x0002 at Mbaddr+1 give 131073.
                            TempData = (UInt32)MbData[Mbaddr] + ((UInt32)MbData[Mbaddr + 1] << 16);
                            control.Text = Convert.ToString(TempData);
                            break;
                        case "int32":
                            // Computed in int arithmetic: 0xFFFF in both words gives -65536 +
                            // 65535 = -1.
                            int revTempData = MbData[Mbaddr] + ((int)MbData[Mbaddr + 1] << 16);
                            control.Text = Convert.ToString(revTempData);
                            break;
                        default:
                            // 0xFFFF shows as -1.
                            control.Text = Convert.ToString((Int16)MbData[Mbaddr]);
                            break;
                    }
                }
                else if (control is ComboBox)
                {
                    // Combo boxes compare the full register with each item's leading number;
                    // hidden ones are skipped.
                    if (offset > MbArray.Length)
                        return -1;

                    Mbaddr = (int)MbArray[offset];
                    if (!control.Enabled || !control.Visible)
                    {
                        return -1;
                    }
                    
                    string tempString = "";

                    // No match leaves the text as it was.
                    for (int j = 0; j < (control as ComboBox).Items.Count; j++)
                    {
                        tempString = (control as ComboBox).Items[j].ToString();
                        string[] sArrayt = tempString.Split(new char[] { '-' });
                        if (MbData[Mbaddr] == Convert.ToUInt16(sArrayt[0]))
                        {
                            (control as ComboBox).Text = tempString;
                            break;
                        }
                        else
                            continue;
                    }

                }
                else if (control is RadioButton)
                {
                    // Radio entries in MbArray are RadioConfig values pairing a register address
                    // with the value that selects this button.
                    int value = 0;
                    if (offset > MbArray.Length || !control.Enabled || !control.Visible)
                        return -1;

                    // The button is checked only when the register equals the configured value and
                    // cleared otherwise.
                    Mbaddr = ((UserContrlHandle.RadioConfig)MbArray[offset]).MbAddr;
                    value = ((UserContrlHandle.RadioConfig)MbArray[offset]).Mbvalue;
                    if (MbData[Mbaddr] < 0)
                        return -1;
                    if (MbData[Mbaddr] == value)
                        (control as RadioButton).Checked = true;
                    else
                        (control as RadioButton).Checked = false;
                }
                else if (control is CheckBox)
                {
                    // Any nonzero register checks the box; zero clears it.
                    Mbaddr = (int)MbArray[offset];
                    if (MbData[Mbaddr] == 0)
                        (control as CheckBox).Checked = false;
                    else
                        (control as CheckBox).Checked = true;
                }

            }
            return SUCCESS;
        }
        #endregion
        #region 异常处理
        /// <summary>
        /// Shows a localized message box for the exception code; codes not listed show nothing.
        /// </summary>
        public void ExceptionHandling(int errNo)
        {
            switch (errNo)
            {
                case EXCEPTION_XMLFORMAT:
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MessageBox.Show("XML格式不对！");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MessageBox.Show("XML格式不對！");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                            MessageBox.Show("The XML format is not right!");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                            MessageBox.Show("XML 형식이 맞지 않다.!");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MessageBox.Show("The XML format is not right!");
                            break;
                        default:
                            break;
                    }
                    break;
                case EXCEPTION_RESOURCE_ALLOCATION:
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MessageBox.Show("资源配置错误", "错误提示");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MessageBox.Show("資源配置錯誤", "錯誤提示");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                            MessageBox.Show("Misallocation of resource", "Tips");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                            MessageBox.Show("자원 설정 오류", "오류 제시");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MessageBox.Show("Misallocation of resource", "Tips");
                            break;
                        default:
                            break;
                    }
                    break;
                case UNKOWNERROR:
                    switch (UserContrlHandle.SpecialFunConfig.Language)
                    {
                        case UserContrlHandle.MultyLanguage.Language_CHN:
                            MessageBox.Show("资源配置错误", "错误提示");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_TW:
                            MessageBox.Show("資源配置錯誤", "錯誤提示");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_EN:
                            MessageBox.Show("Unknown Error", "Tips");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_KOREAN:
                            MessageBox.Show("자원 설정 오류", "오류 제시");
                            break;
                        case UserContrlHandle.MultyLanguage.Language_RU:
                            MessageBox.Show("Unknown Error", "Tips");
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}

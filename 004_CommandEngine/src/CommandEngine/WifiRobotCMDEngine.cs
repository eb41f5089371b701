/*
 * Sends robot command bytes either over a new TCP connection or through a serial port the caller
 * supplies. Hex-text input is first converted by HexStringToByteArray, while byte-array input is
 * sent as given, such as a frame built by CreateData. Each TCP send parses the address and port,
 * connects, writes the buffer and closes, and any failure there is shown in a message box instead
 * of being thrown. Serial sends leave opening and closing the port to the caller.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO.Ports;

namespace CommandEngine
{
    public class WifiRobotCMDEngine
    {
        /// <summary>
        /// Replaced by a new connection on every socket send, so it only ever refers to the most
        /// recent one.
        /// </summary>
        private Socket socket = null;
        private IPAddress ips;
        private IPEndPoint ipe;

        /// <summary>
        /// 发送数据时的数据字符串型构造模式
        /// </summary>
        public void SendDataInSocket(string data, string controlIp, string port)
        {
            try
            {
                ips = IPAddress.Parse(controlIp);
                ipe = new IPEndPoint(ips, Convert.ToInt32(port));
                this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);//建立一个通讯端口
                this.socket.Connect(ipe);
                byte[] sendBuffer;
                sendBuffer = HexStringToByteArray(data);//获取发送数据
                // A null buffer means the hex text was rejected, and HexStringToByteArray has
                // already shown the reason.
                if (null != sendBuffer)
                {
                    socket.Send(sendBuffer, sendBuffer.Length, SocketFlags.None);
                    socket.Close();
                }
            }
            catch (Exception E)
            {
                System.Windows.Forms.MessageBox.Show("数据发送失败！" + E.Message);
            }
        }

        /// <summary>
        /// 发送数据时的数据字节数组构造模式
        /// </summary>
        public void SendDataInSocket(byte[] data, string controlIp, string port)
        {
            try
            {
                ips = IPAddress.Parse(controlIp);
                ipe = new IPEndPoint(ips, Convert.ToInt32(port));
                this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);//建立一个通讯端口
                this.socket.Connect(ipe);
                byte[] sendBuffer;
                sendBuffer = data;
                if (null != sendBuffer)
                {
                    socket.Send(sendBuffer, sendBuffer.Length, SocketFlags.None);
                    socket.Close();
                }
            }
            catch (Exception E)
            {
                System.Windows.Forms.MessageBox.Show("数据发送失败！" + E.Message);
            }
            finally
            { }
        }

        public void SendDataInComm(SerialPort comm, string data)
        {
            byte[] sendBuffer;
            sendBuffer = HexStringToByteArray(data);//获取发送数据
            if (null != sendBuffer)
            {
                // The port must already be open, because this method neither opens it nor catches
                // errors from the write.
                comm.Write(sendBuffer, 0, sendBuffer.Length);
            }
        }

        public void SendDataInComm(SerialPort comm, byte[] data)
        {
            byte[] sendBuffer;
            sendBuffer = data;
            if (null != sendBuffer)
            {
                comm.Write(sendBuffer, 0, sendBuffer.Length);
            }
        }


        /// <summary>
        /// 构造数据内容
        /// </summary>
        public byte[] CreateData(byte type, byte cmd, byte data)
        {
            // The frame layout is header 0xFF, type, command, data, check byte, trailer 0xFF.
            byte[] dataBuf = new byte[6];//命令固定长度为6字节

            dataBuf[0] = 0xff;//命令头
            dataBuf[1] = type;//类型
            dataBuf[2] = cmd;//命令
            dataBuf[3] = data;//数据
            // The check byte is always written as zero here rather than being computed from the
            // other bytes.
            dataBuf[4] = 0x00;//校验位
            dataBuf[5] = 0xff;//命令尾
            return dataBuf;
        }

        /// <summary>
        /// 获取字符串时十六进制数据包，将数据包转化为字节数组
        /// </summary>
        /// <param name="s">数据包</param>
        /// <returns>数据包的字节数组</returns>
        public byte[] HexStringToByteArray(string s)
        {
            try
            {
                s = s.Replace(" ", "");
                // Each byte needs two hex digits, so "FF0" is rejected after the spaces are
                // removed.
                if (s.Length % 2 != 0)
                {
                    System.Windows.Forms.MessageBox.Show("数据包位数不合法！请构造偶位数的数据包！");
                    return null;
                }
                byte[] buffer = new byte[s.Length / 2];
                // Each pair of digits becomes one byte, so "FF 01" becomes "FF01" and then {0xFF,
                // 0x01}.
                for (int i = 0; i < s.Length; i += 2)
                    buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
                return buffer;
            }
            catch
            {
                // A non-hex pair such as "ZZ" makes Convert.ToByte throw, which is reported here,
                // and the method returns null.
                System.Windows.Forms.MessageBox.Show("数据包不合法！请构造偶位数的16进制数据包！");
                return null;
            }
        }
    }
}

/*
 * Keeps a TCP connection to AppConst.SocketAddress, or to a given IP, on AppConst.SocketPort.
 * Connect blocks up to five seconds for the handshake, then starts a background thread that
 * receives data and logs it as text. Each send runs on its own background thread with the same
 * five-second wait. A lost connection, an empty read, a receive error or a timeout goes through
 * Reconnect, which closes the socket and calls Connect again, counting attempts in reconnectCount
 * across these threads.
 */
using System;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
public class SocketManager : Base {
    private Socket clientSocket;
    private string curIP;
    /// <summary>
    /// 开启一个线程
    /// </summary>
    private Thread receiveThread;
    private Thread sendThread;


    private byte[] receiveBytes;//存储接受数据的字节变量

    /// <summary>
    /// Counts consecutive reconnect attempts; it is reset on a successful connect or once the limit
    /// is passed.
    /// </summary>
    private int reconnectCount;
/// <summary>
/// 链接服务器
/// </summary>
/// <param name="_currIP">本次访问的IP地址</param>
public void Connect(string _currIP=null) {
        curIP = string.IsNullOrEmpty(_currIP)? AppConst.SocketAddress : _currIP;
        try
        {
            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // IPAddress.Parse accepts only a literal address; any other string throws and reaches
            // the catch, which logs without retrying.
            IPAddress _ip = IPAddress.Parse(curIP);
            IPEndPoint _endPoint = new IPEndPoint(_ip, AppConst.SocketPort);
            IAsyncResult _ar = clientSocket.BeginConnect(_endPoint, ConnectSuccess, clientSocket);
			
			//超过5秒钟无反应，则表示超时，取消此连接请求
			bool _isSuccess = _ar.AsyncWaitHandle.WaitOne(5000, true);
			if (!_isSuccess)
            {
                ConnectOutTime();
			}
            else
            {
                // EndConnect rethrows a refused or failed connection into the catch below.
                clientSocket.EndConnect(_ar);
                reconnectCount = 0;
                StartReceiveMSG();
            }
			
        }
        catch (Exception _ex)
        {
            ConnectFail();
            GlobalMethods.Debug_LogError(_ex);
        }
	}

    /// <summary>
    /// 断网重连
    /// </summary>
    /// <param name="_max">重连次数，默认3次</param>
    void Reconnect(int _max=0)
    {
        // A zero limit means 3. Attempts 1 to 3 call Connect again; the fourth logs and resets the
        // count to 0, so a later loss starts a new series.
        _max = _max==0 ? 3 : _max;
        Close();
        reconnectCount += 1;
        if (reconnectCount <= _max)
        {
            Connect(curIP);
        }
        else
        {
            GlobalMethods.Debug_LogError(string.Format("尝试重新链接次数已超过{0}次，与服务器链接已断开",_max));
            reconnectCount = 0;
        }
    }

    /// <summary>
    /// 关闭连接释放资源
    /// </summary>
    void Close()
    {
        if (clientSocket == null)
        {
            return;
        }
        if (receiveThread != null)
        {
            // Reconnect can run on the receive thread itself; that thread is then only dropped,
            // not aborted, so the reconnect can continue.
            if (receiveThread != Thread.CurrentThread)
            {
                receiveThread.Abort();
            }
            receiveThread = null;
        }
        if (clientSocket != null)
        {
            clientSocket.Close();
            clientSocket = null;
        }
    }

    /// <summary>
    /// 接收服务器的信息
    /// </summary>
    void StartReceiveMSG()
    {
        receiveThread = new Thread(ReceiveSocket);
        receiveThread.Name = "ReceiveThread";
        receiveThread.IsBackground = true;
        receiveThread.Start();
    }

    private void ReceiveSocket()
    {
        while (true)
        {
            if (!clientSocket.Connected)
            {
                GlobalMethods.Debug_LogError("与服务器链接已断开,正在尝试重新链接···");
                Reconnect();
                break;
            }

            try
            {
                // A fresh buffer sized to the socket's receive buffer is allocated for every read.
                receiveBytes = new byte[clientSocket.ReceiveBufferSize];
                int _receiveLength = clientSocket.Receive(receiveBytes);

                // A zero-byte read means the server closed the connection.
                if (_receiveLength <= 0)
                {
                    Reconnect();
                    break;
                }
                GlobalMethods.Debug_LogError(Encoding.Default.GetString(receiveBytes, 0, _receiveLength));
            }
            catch (Exception _ex)
            {
                GlobalMethods.Debug_LogError("从服务器获取信息失败："+_ex);
                Reconnect();
                break;
            }
        }
    }

    /// <summary>
    /// 发送信息到服务器
    /// </summary>
    /// <param name="_sendBytes"></param>
    public void StartSendMSG(byte[] _sendBytes)
    {
        // Each call starts a new thread that captures _sendBytes.
        sendThread = new Thread(() => SendSocket(_sendBytes));
        sendThread.Name = "SendThread";
        sendThread.IsBackground = true;
        sendThread.Start();
    }
    private void SendSocket(byte[] _sendBytes)
    {
        if (!clientSocket.Connected)
        {
            GlobalMethods.Debug_LogError("与服务器链接已断开,正在尝试重新链接···");
            Reconnect();
            return;
        }
        try
        {
            IAsyncResult _ar = clientSocket.BeginSend(_sendBytes, 0, _sendBytes.Length, SocketFlags.None, SendSuccess, clientSocket);
            // Waits up to 5000 ms for the send to complete; a timeout triggers Reconnect.
            bool _isSuccess = _ar.AsyncWaitHandle.WaitOne(5000, true);
            if (!_isSuccess)
            {
                SendOutTime();
            }
        }
        catch (Exception _ex)
        {
            GlobalMethods.Debug_LogError("发送失败：" + _ex);
            SendFail();
        }
    }

    #region 链接服务器回调函数

    private void ConnectSuccess(IAsyncResult _ar)
    {
        // Runs on the callback thread when the connect attempt completes and only logs.
        if (((Socket)_ar.AsyncState).Connected)
        {
            GlobalMethods.Debug_LogError("强链接成功");
        }
    }

    private void ConnectOutTime()
    {
        // Reconnect runs first and synchronously, including any nested Connect attempts, so this
        // message is logged after them.
        Reconnect();
        GlobalMethods.Debug_LogError("强链接超时，正在尝试重新链接···");
    }

    private void ConnectFail()
    {
        GlobalMethods.Debug_LogError("强链接失败，正在尝试重新链接···");
    }

    #endregion

    #region 服务器发消息回调函数

    private void SendSuccess(IAsyncResult _ar)
    {
        GlobalMethods.Debug_LogError("发送消息成功");
    }

    private void SendOutTime()
    {
        Reconnect();
        GlobalMethods.Debug_LogError("发送消息超时");
    }

    private void SendFail()
    {
        GlobalMethods.Debug_LogError("发送消息失败");
    }

    #endregion
}

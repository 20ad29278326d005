// Stand-in for the SocketIO package's SocketIOComponent: socket.io v3 style text frames over a real WebSocket (System.Net.WebSockets).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOComponent : MonoBehaviour
    {
        /// <summary>
        /// These are fixed here, while the real component has public fields for the reconnect delay
        /// and the ping timings.
        /// </summary>
        const int ReconnectDelayMs = 5000;
        const int PingIntervalMs = 25000;

        public string url;

        /// The underlying connection: Close() drops it, and the component connects again after a delay while it is meant to be connected.
        public SocketHandle socket { get { return new SocketHandle(this); } }

        public string sid { get; private set; }

        volatile bool connected;
        public bool IsConnected { get { return connected; } }

        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        /// <summary>
        /// An entry stays here until its reply arrives, because this stub has no ack expiry time
        /// like the real component's ackExpirationTime.
        /// </summary>
        readonly ConcurrentDictionary<int, Action<JSONObject>> acks = new ConcurrentDictionary<int, Action<JSONObject>>();
        readonly ConcurrentQueue<Action> incoming = new ConcurrentQueue<Action>();
        readonly Channel<string> outgoing = Channel.CreateUnbounded<string>();
        int ackId;
        volatile bool open;
        CancellationTokenSource running;
        CancellationTokenSource connection;

        public void Connect()
        {
            if (running != null) return;
            running = new CancellationTokenSource();
            CancellationToken stop = running.Token;
            Task.Run(() => Run(stop));
        }

        public void Close()
        {
            if (running == null) return;
            running.Cancel();
            running = null;
            connected = false;
            open = false;
        }

        void OnDestroy()
        {
            Close();
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> list;
            if (!handlers.TryGetValue(ev, out list))
            {
                list = new List<Action<SocketIOEvent>>();
                handlers[ev] = list;
            }
            list.Add(callback);
        }

        public void OnReplace(string ev, Action<SocketIOEvent> callback)
        {
            handlers[ev] = new List<Action<SocketIOEvent>> { callback };
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> list;
            if (handlers.TryGetValue(ev, out list)) list.Remove(callback);
        }

        public void AllOff()
        {
            handlers.Clear();
        }

        public void Emit(string ev, JSONObject data)
        {
            Send(ev, data, null);
        }

        public void Emit(string ev, JSONObject data, Action<JSONObject> action)
        {
            Send(ev, data, action);
        }

        void Send(string ev, JSONObject data, Action<JSONObject> ack)
        {
            // Like the original, an emit while the socket is down is lost.
            if (!open) return;
            string id = string.Empty;
            if (ack != null)
            {
                int n = Interlocked.Increment(ref ackId);
                acks[n] = ack;
                id = n.ToString();
            }
            string payload = data == null ? string.Empty : "," + data;
            outgoing.Writer.TryWrite("42" + id + "[" + JSONObject.CreateStringObject(ev) + payload + "]");
        }

        // Events and acknowledgements arrive on the receive thread and run here, on the main thread.
        void Update()
        {
            Action a;
            while (incoming.TryDequeue(out a)) a();
        }

        void Raise(string ev, JSONObject data)
        {
            incoming.Enqueue(() =>
            {
                List<Action<SocketIOEvent>> list;
                if (!handlers.TryGetValue(ev, out list)) return;
                SocketIOEvent e = new SocketIOEvent(ev, data);
                foreach (Action<SocketIOEvent> h in list.ToArray()) h(e);
            });
        }

        async Task Run(CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                bool opened = false;
                using (ClientWebSocket ws = new ClientWebSocket())
                using (CancellationTokenSource conn = CancellationTokenSource.CreateLinkedTokenSource(stop))
                {
                    connection = conn;
                    try
                    {
                        await ws.ConnectAsync(new Uri(url), conn.Token);
                        opened = true;
                        while (outgoing.Reader.TryRead(out _)) { }
                        open = !stop.IsCancellationRequested;
                        _ = SendLoop(ws, conn);
                        _ = PingLoop(conn.Token);
                        await ReceiveLoop(ws, conn.Token);
                    }
                    catch (Exception e)
                    {
                        if (!conn.IsCancellationRequested) Raise("error", JSONObject.CreateStringObject(e.Message));
                    }
                    connection = null;
                    conn.Cancel();
                    open = false;
                    connected = false;
                    if (opened) Raise("disconnect", null);
                }
                try
                {
                    await Task.Delay(ReconnectDelayMs, stop);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        async Task SendLoop(ClientWebSocket ws, CancellationTokenSource conn)
        {
            try
            {
                while (await outgoing.Reader.WaitToReadAsync(conn.Token))
                {
                    string frame;
                    while (outgoing.Reader.TryRead(out frame))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(frame);
                        await ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, conn.Token);
                    }
                }
            }
            catch (Exception e)
            {
                if (conn.IsCancellationRequested) return;
                Raise("error", JSONObject.CreateStringObject(e.Message));
                conn.Cancel();
            }
        }

        async Task PingLoop(CancellationToken token)
        {
            try
            {
                while (true)
                {
                    await Task.Delay(PingIntervalMs, token);
                    outgoing.Writer.TryWrite("2");
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        async Task ReceiveLoop(ClientWebSocket ws, CancellationToken token)
        {
            byte[] buffer = new byte[8192];
            while (true)
            {
                MemoryStream message = new MemoryStream();
                WebSocketReceiveResult r;
                do
                {
                    r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), token);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        return;
                    }
                    message.Write(buffer, 0, r.Count);
                }
                while (!r.EndOfMessage);
                Handle(Encoding.UTF8.GetString(message.ToArray()));
            }
        }

        void Handle(string frame)
        {
            if (frame.StartsWith("0{"))
            {
                JSONObject o = new JSONObject(frame.Substring(1));
                JSONObject s = o.GetField("sid");
                if (s != null) sid = s.MyStr;
            }
            else if (frame == "40")
            {
                connected = true;
                Raise("connect", null);
            }
            else if (frame.StartsWith("42") || frame.StartsWith("43"))
            {
                int pos = 2;
                while (pos < frame.Length && char.IsDigit(frame[pos])) pos++;
                string id = frame.Substring(2, pos - 2);
                JSONObject array = new JSONObject(frame.Substring(pos));
                if (array.type != JSONObject.Type.ARRAY) return;
                if (frame[1] == '2')
                {
                    if (array.list.Count == 0) return;
                    Raise(array.list[0].MyStr, array.list.Count > 1 ? array.list[1] : null);
                }
                else
                {
                    Action<JSONObject> ack;
                    if (id.Length > 0 && acks.TryRemove(int.Parse(id), out ack)) incoming.Enqueue(() => ack(array));
                }
            }
        }

        internal void DropConnection()
        {
            open = false;
            connected = false;
            try
            {
                CancellationTokenSource conn = connection;
                if (conn != null) conn.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }

    /// What SocketIOComponent.socket returns: the WebSocket under the component.
    public class SocketHandle
    {
        readonly SocketIOComponent owner;

        internal SocketHandle(SocketIOComponent owner)
        {
            this.owner = owner;
        }

        public void Close()
        {
            owner.DropConnection();
        }
    }
}

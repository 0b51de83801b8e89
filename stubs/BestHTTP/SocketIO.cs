// Stand-in for BestHTTP's socket.io client (BestHTTP.SocketIO), written for this project on top of NuGet SocketIOClient 4.0.5.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using BestHTTP.JSON;
using BestHTTP.SocketIO.Events;
using SocketIOClient;
using SocketIOClient.Common;
using IOClient = SocketIOClient.SocketIO;

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO.Transports
{
    public enum TransportTypes { Polling, WebSocket }
}

namespace BestHTTP.SocketIO
{
    /// <summary>
    /// Only Connect, Disconnect and Error exist in this stub; BestHTTP's SocketIOEventTypes also
    /// has Event, Ack, the binary kinds and Unknown.
    /// </summary>
    public enum SocketIOEventTypes { Connect = 0, Disconnect = 1, Error = 4 }

    /// <summary>
    /// Carries nothing in this stub, so handlers get their data only from args; BestHTTP's Packet
    /// holds the event name and the payload.
    /// </summary>
    public sealed class Packet { }

    public sealed class SocketOptions
    {
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);
        public bool Reconnection { get; set; } = true;
        public bool AutoConnect { get; set; } = true;
        public TimeSpan ReconnectionDelayMax { get; set; } = TimeSpan.FromSeconds(5);
    }

    /// <summary>
    /// One connection to a socket.io server. Everything SocketIOClient reports from its own threads is
    /// queued to the engine's main loop (PlayerLoopStandIn.Post); Socket.IsOpen and the callbacks change
    /// only there. Nothing is delivered after Close().
    /// </summary>
    public sealed class SocketManager
    {
        readonly IOClient io;
        bool opened, closed;
        Task sending = Task.CompletedTask;

        public Socket Socket { get; }

        public SocketManager(Uri uri, SocketOptions options)
        {
            Socket = new Socket(this);
            io = new IOClient(new Uri(uri.GetLeftPart(UriPartial.Authority)), new SocketIOOptions
            {
                Path = uri.AbsolutePath.TrimEnd('/'),
                EIO = EngineIO.V4,
                ConnectionTimeout = options.Timeout,
                Reconnection = options.Reconnection,
                ReconnectionDelayMax = (int)options.ReconnectionDelayMax.TotalMilliseconds,
            }, _ => { });
            io.OnConnected += (s, e) => Post(() => { Socket.IsOpen = true; Socket.Call("connect"); });
            io.OnDisconnected += (s, reason) => Post(() => Socket.Disconnect(false));
            io.OnError += (s, err) => Post(() => Socket.Call("error", err));
            io.OnReconnectAttempt += (s, n) => { if (n > 1) Post(() => Socket.Call("reconnect_attempt")); };
            io.OnAny((name, ctx) =>
            {
                object[] args = (Json.Decode(ctx.RawText) as List<object>)?.Skip(1).ToArray() ?? new object[0];
                Post(() => Socket.Call(name, args));
                return Task.CompletedTask;
            });
            if (options.AutoConnect) Open();
        }

        void Post(Action action) => UnityEngine.PlayerLoopStandIn.Post(() => { if (!closed) action(); });

        public void Open()
        {
            if (opened || closed) return;
            opened = true;
            sending = Task.Run(async () =>
            {
                try { await io.ConnectAsync(); }
                catch (Exception e) { Post(() => Socket.Call("error", e.Message)); }
            });
        }

        /// <summary>As BestHTTP: an open socket raises "disconnect" at once, then every callback is dropped.</summary>
        public void Close()
        {
            if (closed) return;
            Socket.Disconnect(true);
            closed = true;
            Task.Run(async () =>
            {
                try { await io.DisconnectAsync(); } catch (Exception) { }
                io.Dispose();
            });
        }

        /// <summary>Each argument goes on the wire as BestHTTP's Json.Encode writes it, in call order; emits made before the connection is up wait for it.</summary>
        internal void Send(string eventName, object[] args)
        {
            object[] data = (args ?? new object[0]).Select(a => (object)JsonDocument.Parse(Json.Encode(a) ?? "null").RootElement).ToArray();
            sending = sending.ContinueWith(_ => io.EmitAsync(eventName, data)).Unwrap();
        }
    }

    public sealed class Socket
    {
        readonly SocketManager manager;
        readonly Dictionary<string, List<SocketIOCallback>> callbacks = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(SocketManager manager) { this.manager = manager; }

        public bool IsOpen { get; internal set; }

        public void On(string eventName, SocketIOCallback callback)
        {
            if (!callbacks.TryGetValue(eventName, out var list)) callbacks[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        public void On(SocketIOEventTypes type, SocketIOCallback callback) => On(type.ToString().ToLowerInvariant(), callback);

        public Socket Emit(string eventName, params object[] args)
        {
            manager.Send(eventName, args);
            return this;
        }

        internal void Call(string eventName, params object[] args)
        {
            if (!callbacks.TryGetValue(eventName, out var list)) return;
            var packet = new Packet();
            foreach (var callback in list.ToArray())
            {
                try { callback(this, packet, args); }
                catch (Exception e) { Console.Error.WriteLine(e); }
            }
        }

        internal void Disconnect(bool remove)
        {
            if (IsOpen)
            {
                IsOpen = false;
                Call("disconnect");
            }
            if (remove) callbacks.Clear();
        }
    }
}

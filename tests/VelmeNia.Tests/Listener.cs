/*
 * Runs a loopback HTTP server on a background thread that records the path, Authorization header
 * and body of each request and answers through the Respond callback. Tests read the record through
 * Requests or poll it with WaitFor. The assembly attribute turns off parallel test runs, since the
 * tests share a fixed port, the current folder and static settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VelmeNia.Tests
{
    // A small HTTP server on this machine that records what it receives; it stands for the
    // update server, the OData server and the client service in the tests.
    sealed class Listener : IDisposable
    {
        public class Request
        {
            public string Path, Authorization, Body;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly List<Request> _requests = new List<Request>();

        public readonly string Url;

        // The answer to a path; null answers 404.
        public Func<string, byte[]> Respond = path => Encoding.UTF8.GetBytes("OK");

        public Listener(string url = null)
        {
            // With no url, a free port is found by binding a TcpListener to port 0 and reading the
            // port the system chose. That socket is then released so HttpListener can claim the
            // port.
            if (url == null)
            {
                var socket = new TcpListener(IPAddress.Loopback, 0);
                socket.Start();
                url = "http://127.0.0.1:" + ((IPEndPoint)socket.LocalEndpoint).Port + "/";
                socket.Stop();
            }
            Url = url;
            _listener.Prefixes.Add(url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public Request[] Requests
        {
            // Returns a copy taken under the lock, so callers can enumerate it while Serve keeps
            // adding.
            get { lock (_requests) return _requests.ToArray(); }
        }

        // Waits until a request that matches has come, and gives it, or null after the time.
        public Request WaitFor(Func<Request, bool> match, int milliseconds = 10000)
        {
            // Polls every 100 ms. With the default of 10000 this checks 101 times, at 0, 100 and
            // so on up to 10000 ms, before it gives null.
            for (var waited = 0; waited <= milliseconds; waited += 100, Thread.Sleep(100))
            {
                var request = Requests.FirstOrDefault(match);
                if (request != null) return request;
            }
            return null;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and returning here ends the
                // thread.
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                var request = new Request
                {
                    Path = context.Request.Url.AbsolutePath,
                    Authorization = context.Request.Headers["Authorization"],
                    Body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()
                };
                lock (_requests) _requests.Add(request);
                var answer = Respond(request.Path);
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.OutputStream.Write(answer ?? new byte[0], 0, answer?.Length ?? 0);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}

// Stand-in for the client service SC_CS, another program: listens on http://localhost:1921/ as
// ClientServiceCaller calls it, prints the Command of each SimpleRequest and answers OK to
// DontSaveStop and UpdateServiceLauncher. It stops nothing and swaps nothing in.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using SyreToShared.ServiceClientDTO;

namespace SC_CS
{
    public static class Program
    {
        public static void Main()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:1921/");
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                var request = JsonConvert.DeserializeObject<SimpleRequest>(new StreamReader(context.Request.InputStream).ReadToEnd());
                Console.WriteLine("SC_CS received: " + request.Command);
                var answer = Encoding.UTF8.GetBytes(request.Command == "DontSaveStop" || request.Command == "UpdateServiceLauncher" ? "OK" : "Unknown command");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}

// Stand-in for the SIM information service (a server) that the LTE query page signs in to:
// dotnet run --project stubs/SimInfo -- http://localhost:8002/
// Its accounts and SIM cards come from siminfo.json, read at start and kept in memory; the header
// "Function" of each request selects login, get-bind or bind. It prints each request and its answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using SeltaVia.Tool.LteQuery;

namespace SimInfo
{
    public class Data
    {
        /// <summary>
        /// Password by user name.
        /// </summary>
        public Dictionary<string, string> Accounts { get; set; }
        public List<QueryItem> Cards { get; set; }
    }

    public static class Program
    {
        static Data data;
        /// <summary>
        /// The user each issued token was issued to.
        /// </summary>
        static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: SimInfo PREFIX (such as http://localhost:8002/)");
                return 2;
            }
            data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "siminfo.json")));

            using HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine($"SIM information service listening on {args[0]}");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                (HttpStatusCode status, string answer) = Answer(request.Headers, body);
                Console.WriteLine($"{request.HttpMethod} {request.Headers["Function"]} User={request.Headers["User"]} {body}");
                Console.WriteLine($"  -> {(int)status} {answer}");

                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = (int)status;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            }
        }

        static (HttpStatusCode, string) Answer(System.Collections.Specialized.NameValueCollection headers, string body)
        {
            string user = headers["User"];
            switch (headers["Function"])
            {
                case "login":
                    if (user == null || !data.Accounts.TryGetValue(user, out string password)
                        || headers["Authorization"] != Crypt.GetLoginAuthkey(user, password))
                        return (HttpStatusCode.Unauthorized, "");
                    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                    tokens[token] = user;
                    return (HttpStatusCode.OK, token);

                case "get-bind":
                    if (!IssuedTo(headers["Token"], user))
                        return (HttpStatusCode.Forbidden, "");
                    return (HttpStatusCode.OK, JsonConvert.SerializeObject(data.Cards.Where(card => card.BindUserName == user)));

                case "bind":
                    if (!IssuedTo(headers["Token"], user))
                        return (HttpStatusCode.Forbidden, "");
                    List<BindItem> items = JsonConvert.DeserializeObject<List<BindItem>>(body);
                    List<int> failed = new List<int>();
                    for (int i = 0; i < items.Count; i++)
                    {
                        QueryItem card = data.Cards.FirstOrDefault(c => c.Name == items[i].DeviceName);
                        if (card == null || (!string.IsNullOrEmpty(card.BindUserName) && card.BindUserName != user))
                            failed.Add(i);
                        else
                            card.BindUserName = user;
                    }
                    return (HttpStatusCode.OK, failed.Count == 0 ? "" : JsonConvert.SerializeObject(failed));

                default:
                    return (HttpStatusCode.BadRequest, "");
            }
        }

        static bool IssuedTo(string token, string user)
        {
            return token != null && tokens.TryGetValue(token, out string owner) && owner == user;
        }
    }
}

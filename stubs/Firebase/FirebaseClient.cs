// Replacement for FirebaseDatabase.net (not served; the Realtime Database can't be reached here).
// The database's tree is kept as JSON in a file, so each start of the app sees what earlier starts
// wrote: $FIREBASE_DATABASE_FILE, else ~/.local/share/firebase/<host>.json.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class FirebaseClient
    {
        static readonly object gate = new object();
        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        readonly string host;

        public FirebaseClient(string baseUrl) => host = new Uri(baseUrl).Host;

        public string DatabaseFile => Environment.GetEnvironmentVariable("FIREBASE_DATABASE_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "firebase", host + ".json");

        public ChildQuery Child(string path) => new ChildQuery(this, path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));

        internal T Read<T>(string[] path)
        {
            lock (gate)
            {
                JToken node = Load();
                foreach (var name in path)
                    node = (node as JObject)?[name];
                return node == null ? default : node.ToObject<T>();
            }
        }

        internal void Write(string[] path, object value)
        {
            lock (gate)
            {
                var root = Load();
                var parent = root;
                foreach (var name in path.Take(path.Length - 1))
                {
                    if (!(parent[name] is JObject child))
                        parent[name] = child = new JObject();
                    parent = child;
                }
                parent[path.Last()] = JToken.FromObject(value, serializer);
                Directory.CreateDirectory(Path.GetDirectoryName(DatabaseFile));
                File.WriteAllText(DatabaseFile, root.ToString());
            }
        }

        JObject Load() => File.Exists(DatabaseFile) ? JObject.Parse(File.ReadAllText(DatabaseFile)) : new JObject();
    }

    public class ChildQuery
    {
        readonly FirebaseClient client;
        readonly string[] path;

        internal ChildQuery(FirebaseClient client, string[] path)
        {
            this.client = client;
            this.path = path;
        }

        /// <summary>The node at the path as T, or default(T) where there is none.</summary>
        public Task<T> OnceSingleAsync<T>() => Task.FromResult(client.Read<T>(path));

        /// <summary>Replaces the node at the path.</summary>
        public Task PutAsync<T>(T obj)
        {
            client.Write(path, obj);
            return Task.CompletedTask;
        }
    }
}

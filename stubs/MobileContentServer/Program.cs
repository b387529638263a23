// Stand-in for the county's Mobile Content Server (and the item backend), used only on this machine.
// Usage: MobileContentServer [notifications.json] [--urls http://127.0.0.1:5080]
namespace MobileContentServer
{
    static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            string file = ContentServer.SampleFile;
            string url = "http://127.0.0.1:5080";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls" && i + 1 < args.Length)
                    url = args[++i];
                else
                    file = args[i];
            }

            if (!File.Exists(file))
            {
                Console.Error.WriteLine($"Notifications file not found: {file}");
                return 1;
            }

            await using Server server = ContentServer.Start(file, url);
            Console.Error.WriteLine($"MobileContentServer on {server.Url} serving {Path.GetFullPath(file)}; Ctrl+C stops it.");

            var stop = new TaskCompletionSource();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.TrySetResult(); };
            await stop.Task;
            return 0;
        }
    }
}

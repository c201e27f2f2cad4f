// Stand-in for the game's server: the console program, which serves until standard input closes or Ctrl+C.
namespace GameServer;

static class Program
{
    static void Main(string[] args)
    {
        using var server = Server.Start(args);
        Console.WriteLine(server.Address);
        var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
        new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
        done.Wait();
    }
}

// Entry point of the backend stand-in: AppServer [port=5080] [seedPath]; runs until killed.
namespace AppServer;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        using var server = new Server(port, args.Length > 1 ? args[1] : null);
        Console.WriteLine($"AppServer listening on {server.BaseUrl}");
        Thread.Sleep(Timeout.Infinite);
    }
}

// Entry point of the backend stand-in: AppServer [port=5080] [seedPath] [accountsFile]; runs until killed.
namespace AppServer;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        string Arg(int i) => args.Length > i && args[i] != "" ? args[i] : null;
        using var server = new Server(port, Arg(1), Arg(2));
        Console.WriteLine($"AppServer listening on {server.BaseUrl}");
        Thread.Sleep(Timeout.Infinite);
    }
}

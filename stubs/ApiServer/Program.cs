// Entry point of the ApiServer stand-in: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080
namespace ApiServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Server.Build(args).Run();
        }
    }
}

/*
 * Connects using the first command-line argument as host:port/path, or a fixed default, then
 * queries version, status, input and speed and sets one output to 0.
 */
namespace HorstCS
{
    class Program
    {
        static void Main(string[] args)
        {
            // testing code, only for test purposes
            string url = args.Length > 0 ? args[0] : "192.168.4.100:8080/xml-rpc";
            Client client = new Client(url, "horstFX", "<password>");
            client.Version();
            client.Status();
            client.GetInput("INPUT_1");
            client.SetOutput("OUTPUT_1", 0);
            client.GetGlobalSpeed();
        }
    }
}

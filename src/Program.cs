using System;
using CookComputing.XmlRpc;

namespace HorstCS
{
    class Program
    {
        static void Main(string[] args)
        {
            // testing code, only for test purposes
            Client client = new Client("192.168.4.100:8080/xml-rpc", "horstFX", "<password>");
            client.Version();
            client.Status();
            client.GetInput("INPUT_1");
            client.SetOutput("OUTPUT_1", 0);
            client.GetGlobalSpeed();
        }
    }
}

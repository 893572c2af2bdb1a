// Stands in for the XML-RPC.NET library (CookComputing.XmlRpc), which no registry here serves.
// Only the members that HorstCS uses; the calls go over HTTP as real XML-RPC.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace CookComputing.XmlRpc
{
    public class XmlRpcStruct : Hashtable
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcMethodAttribute : Attribute
    {
        public XmlRpcMethodAttribute(string method)
        {
            Method = method;
        }

        public string Method { get; }
    }

    public interface IXmlRpcProxy
    {
        string Url { get; set; }

        WebHeaderCollection Headers { get; }
    }

    public static class XmlRpcProxyGen
    {
        public static T Create<T>()
        {
            return DispatchProxy.Create<T, XmlRpcClientProxy>();
        }
    }

    // sends each call of the proxied interface as an XML-RPC methodCall to Url
    public class XmlRpcClientProxy : DispatchProxy
    {
        private static readonly HttpClient Http = new HttpClient();
        private string _url;
        private readonly WebHeaderCollection _headers = new WebHeaderCollection();

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            switch (targetMethod.Name)
            {
                case "get_Url":
                    return _url;
                case "set_Url":
                    _url = (string)args[0];
                    return null;
                case "get_Headers":
                    return _headers;
            }

            XElement call = new XElement("methodCall",
                new XElement("methodName", targetMethod.GetCustomAttribute<XmlRpcMethodAttribute>().Method),
                new XElement("params", args.Select(arg => new XElement("param", ToValue(arg)))));

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, _url);
            request.Content = new StringContent(call.ToString(), Encoding.UTF8, "text/xml");
            foreach (string name in _headers.AllKeys)
            {
                request.Headers.TryAddWithoutValidation(name, _headers[name]);
            }

            XElement response;
            using (HttpResponseMessage answer = Http.Send(request))
            {
                answer.EnsureSuccessStatusCode();
                response = XDocument.Load(answer.Content.ReadAsStream()).Root;
            }

            XElement fault = response.Element("fault");
            if (fault != null)
            {
                XmlRpcStruct faultStruct = (XmlRpcStruct)FromValue(fault.Element("value"));
                // A fault arrives here as a plain Exception carrying the code and text in its
                // message, unlike XML-RPC.NET, which throws XmlRpcFaultException with FaultCode
                // and FaultString properties.
                throw new Exception($"XML-RPC fault {faultStruct["faultCode"]}: {faultStruct["faultString"]}");
            }

            object result = FromValue(response.Element("params").Element("param").Element("value"));
            if (targetMethod.ReturnType == typeof(string[]))
            {
                return ((object[])result).Cast<string>().ToArray();
            }
            return Convert.ChangeType(result, targetMethod.ReturnType, CultureInfo.InvariantCulture);
        }

        private static XElement ToValue(object arg)
        {
            // DateTime and byte[] arguments throw NotSupportedException in this stub, unlike
            // XML-RPC.NET, which sends them as dateTime.iso8601 and base64.
            return new XElement("value", arg switch
            {
                int intValue => new XElement("i4", intValue),
                bool boolValue => new XElement("boolean", boolValue ? 1 : 0),
                double doubleValue => new XElement("double", doubleValue),
                string stringValue => new XElement("string", stringValue),
                XmlRpcStruct structValue => new XElement("struct", structValue.Keys.Cast<object>().Select(key =>
                    new XElement("member", new XElement("name", key), ToValue(structValue[key])))),
                Array arrayValue => new XElement("array", new XElement("data", arrayValue.Cast<object>().Select(ToValue))),
                _ => throw new NotSupportedException($"XML-RPC has no type for {arg?.GetType()}")
            });
        }

        private static object FromValue(XElement value)
        {
            XElement typed = value.Elements().FirstOrDefault();
            switch (typed?.Name.LocalName)
            {
                case null:
                    return value.Value;
                case "i4":
                case "int":
                    return int.Parse(typed.Value, CultureInfo.InvariantCulture);
                case "boolean":
                    return typed.Value.Trim() == "1";
                case "double":
                    return double.Parse(typed.Value, CultureInfo.InvariantCulture);
                case "array":
                    return typed.Element("data").Elements("value").Select(FromValue).ToArray();
                case "struct":
                    XmlRpcStruct structValue = new XmlRpcStruct();
                    foreach (XElement member in typed.Elements("member"))
                    {
                        structValue[member.Element("name").Value] = FromValue(member.Element("value"));
                    }
                    return structValue;
                default:
                    return typed.Value;
            }
        }
    }
}

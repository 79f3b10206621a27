// Stand-in for the XBoxGames data service, which Mono cannot host. It listens at the service root
// given as its argument and answers GET <root>$metadata with the service's metadata document,
// built from the conceptual schema that XBoxGames.Data embeds; anything else is 404.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace XBoxGamesService
{
    class Program
    {
        static void Main(string[] args)
        {
            Uri root = new Uri(args[0].EndsWith("/") ? args[0] : args[0] + "/");
            byte[] metadata = Encoding.UTF8.GetBytes(Metadata().ToString());
            var listener = new HttpListener();
            listener.Prefixes.Add(root.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Console.WriteLine("Serving {0}$metadata", root);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                bool found = context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == root.AbsolutePath + "$metadata";
                context.Response.StatusCode = found ? 200 : 404;
                if (found)
                {
                    context.Response.ContentType = "application/xml;charset=utf-8";
                    context.Response.OutputStream.Write(metadata, 0, metadata.Length);
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// edmx:Edmx / edmx:DataServices around the model's schema, its container marked as the
        /// default one.
        /// </summary>
        static XElement Metadata()
        {
            XNamespace edmx = "http://schemas.microsoft.com/ado/2007/06/edmx";
            XNamespace m = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
            XElement schema;
            using (Stream csdl = Assembly.Load("XBoxGames.Data").GetManifestResourceStream("XBoxGamesModel.csdl"))
                schema = XElement.Load(csdl);
            schema.Elements(schema.Name.Namespace + "EntityContainer").First().Add(new XAttribute(m + "IsDefaultEntityContainer", "true"));
            return new XElement(edmx + "Edmx", new XAttribute("Version", "1.0"), new XAttribute(XNamespace.Xmlns + "edmx", edmx),
                new XElement(edmx + "DataServices", new XAttribute(XNamespace.Xmlns + "m", m), new XAttribute(m + "DataServiceVersion", "1.0"), schema));
        }
    }
}

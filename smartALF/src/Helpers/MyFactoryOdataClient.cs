/*
 * Downloads device attribute records from an OData service as an Atom XML feed and turns each
 * entry into a MyFactoryDeviceAttribute. GetAllAsync sends one authenticated GET with its own
 * short-lived HttpClient. It maps connection failures and timeouts to exceptions with German user
 * messages, and then passes the body to ParseFeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace smartALF.Helpers
{
    /// <summary>
    /// One device row from the feed; Revoloud is filled from the ATTR_GRT_SMA_RL property.
    /// </summary>
    public class MyFactoryDeviceAttribute
    {
        public int DeviceID { get; set; }
        public string DeviceNumber { get; set; }
        public int ProductID { get; set; }
        public int Revoloud { get; set; }
    }

    public class MyFactoryOdataClient
    {
        private readonly string _user;
        private readonly string _pass;
        
        /// <summary>
        /// The entity set name is appended by plain concatenation, so this base must end with a
        /// slash.
        /// </summary>
        private readonly string _baseUrl = "https://hosting.example/HOSTING5/odata_service/";
        private readonly string _deviceAttributesUrl = "SmartReportDataClass_esDeviceAttributes";

        public MyFactoryOdataClient(string user, string pass)
        {
            _user = user;
            _pass = pass;
        }

        public async Task<List<MyFactoryDeviceAttribute>> GetAllAsync()
        {
            using (var handler = new HttpClientHandler())
            using (var client = new HttpClient(handler))
            {
                client.Timeout = TimeSpan.FromMinutes(5);
                // Builds an HTTP Basic header from "user:pass" encoded as ASCII and then Base64;
                // characters outside ASCII become '?'.
                var credentials = Encoding.ASCII.GetBytes($"{_user}:{_pass}");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(credentials));

                try
                {
                    var response = await client.GetAsync(_baseUrl + _deviceAttributesUrl);
                    // A non-success status such as 401 throws HttpRequestException here, so it is
                    // reported through the same connection message as a network failure.
                    response.EnsureSuccessStatusCode();

                    var content = await response.Content.ReadAsStringAsync();
                    return ParseFeed(content);
                }
                catch (HttpRequestException e)
                {
                    throw new Exception("Keine Verbindung zum Server möglich. Bitte Internetverbindung prüfen.", e);
                }
                catch (TaskCanceledException e) when (!e.CancellationToken.IsCancellationRequested)
                {
                    // Timeout (nicht manuell abgebrochen)
                    throw new Exception("Zeitüberschreitung bei der Verbindung.", e);
                }
            }
        }

        /// <summary>
        /// Reads every Atom entry's m:properties block. Entries without one are skipped. A missing
        /// numeric element becomes 0 through the nullable cast, and a missing DeviceNumber stays
        /// null. Malformed XML makes XDocument.Parse throw, and GetAllAsync does not catch that
        /// exception.
        /// </summary>
        private List<MyFactoryDeviceAttribute> ParseFeed(string xml)
        {
            XNamespace atom = "http://www.w3.org/2005/Atom";
            XNamespace d = "http://schemas.microsoft.com/ado/2007/08/dataservices";
            XNamespace m = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

            var doc = XDocument.Parse(xml);
            var devices = new List<MyFactoryDeviceAttribute>();

            foreach (var entry in doc.Descendants(atom + "entry"))
            {
                // Descendants rather than Element, because in Atom the properties block sits
                // inside the entry's content element.
                var content = entry.Descendants(m + "properties").FirstOrDefault();
                if (content != null)
                {
                    devices.Add(new MyFactoryDeviceAttribute
                    {
                        DeviceID = (int?)content.Element(d + "DeviceID") ?? 0,
                        DeviceNumber = (string)content.Element(d + "DeviceNumber"),
                        ProductID = (int?)content.Element(d + "ProductID") ?? 0,
                        Revoloud = (int?)content.Element(d + "ATTR_GRT_SMA_RL") ?? 0
                    });
                }
            }
            return devices;
        }
    }
}

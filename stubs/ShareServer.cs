// Stand-in for the run-sharing web server (a Drupal-like REST node store) that ServerConnect
// talks to. It keeps the nodes it is sent in memory and serves them back:
//   POST /data/entity/node            hal+json body -> new node, 201 with an HTML "here" link to it
//   GET  /data/node/ID?_format=json   200, the node as JSON in the shape Drupal gives
//   POST /data/node/ID + "X-HTTP-Method-Override: DELETE" (or DELETE /data/node/ID) -> 204
//   anything else                     404
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Stubs
{
    public class ShareServer : IDisposable
    {
        public string Address { get; private set; }

        readonly HttpListener oListener = new HttpListener();
        readonly Dictionary<int, string[]> dNodes = new Dictionary<int, string[]>(); // title, body, field_data, field_user
        int iNextId = 1;

        public static ShareServer Start()
        {
            TcpListener oProbe = new TcpListener(IPAddress.Loopback, 0);
            oProbe.Start();
            int iPort = ((IPEndPoint)oProbe.LocalEndpoint).Port;
            oProbe.Stop();
            ShareServer oServer = new ShareServer();
            oServer.Address = "http://127.0.0.1:" + iPort;
            oServer.oListener.Prefixes.Add(oServer.Address + "/");
            oServer.oListener.Start();
            new Thread(oServer.Serve) { IsBackground = true, Name = "ShareServer" }.Start();
            return oServer;
        }

        public void Dispose()
        {
            if (oListener.IsListening) oListener.Stop();
            oListener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext oContext;
                try { oContext = oListener.GetContext(); }
                catch (Exception) { return; } // stopped
                try { Handle(oContext); }
                catch (Exception) { try { Reply(oContext, 500, "text/plain", "error"); } catch (Exception) { } }
            }
        }

        void Handle(HttpListenerContext oContext)
        {
            HttpListenerRequest oRequest = oContext.Request;
            string sPath = oRequest.Url.AbsolutePath;
            string sMethod = oRequest.HttpMethod;
            if (sMethod == "POST" && string.Equals(oRequest.Headers["X-HTTP-Method-Override"], "DELETE", StringComparison.OrdinalIgnoreCase))
                sMethod = "DELETE";

            if (sMethod == "POST" && sPath == "/data/entity/node")
            {
                string sBody;
                using (StreamReader oReader = new StreamReader(oRequest.InputStream, Encoding.UTF8)) sBody = oReader.ReadToEnd();
                string[] aNode;
                try
                {
                    using (JsonDocument oDoc = JsonDocument.Parse(sBody))
                        aNode = new[] { Field(oDoc.RootElement, "title"), Field(oDoc.RootElement, "body"), Field(oDoc.RootElement, "field_data"), Field(oDoc.RootElement, "field_user") };
                }
                catch (Exception) { Reply(oContext, 400, "text/plain", "Bad request body"); return; }
                int iId;
                lock (dNodes) { iId = iNextId++; dNodes[iId] = aNode; }
                string sUrl = Address + "/data/node/" + iId;
                oContext.Response.AddHeader("Location", sUrl);
                Reply(oContext, 201, "text/html; charset=UTF-8", "<!DOCTYPE html><html><head><title>Created</title></head><body>Created. The node is <a href=\"" + sUrl + "\">here</a>.</body></html>");
                return;
            }

            int iNode = -1;
            if (sPath.StartsWith("/data/node/", StringComparison.Ordinal))
                int.TryParse(sPath.Substring(11), NumberStyles.None, CultureInfo.InvariantCulture, out iNode);
            string[] aFound = null;
            if (iNode > 0) lock (dNodes) dNodes.TryGetValue(iNode, out aFound);

            if (sMethod == "GET" && aFound != null && oRequest.QueryString["_format"] == "json")
            {
                // Only the four stored fields are sent; a node from Drupal in JSON also holds its
                // nid, uuid, type and other base fields.
                Reply(oContext, 200, "application/json", "{\"title\":[{\"value\":\"" + Escape(aFound[0]) + "\"}],\"body\":[{\"value\":\"" + Escape(aFound[1])
                    + "\",\"format\":\"plain_text\",\"summary\":\"\"}],\"field_data\":[{\"value\":\"" + Escape(aFound[2]) + "\"}],\"field_user\":[{\"value\":\"" + Escape(aFound[3]) + "\"}]}");
            }
            else if (sMethod == "DELETE" && aFound != null)
            {
                lock (dNodes) dNodes.Remove(iNode);
                Reply(oContext, 204, null, null);
            }
            else
            {
                Reply(oContext, 404, "text/plain", "Not found");
            }
        }

        // {"name":{"value":"..."}} -> "..."; a missing field is empty, a field of another shape throws.
        static string Field(JsonElement oRoot, string sName)
        {
            JsonElement oField;
            if (!oRoot.TryGetProperty(sName, out oField)) return string.Empty;
            JsonElement oValue = oField.GetProperty("value");
            return oValue.ValueKind == JsonValueKind.Null ? string.Empty : oValue.GetString();
        }

        // As PHP's json_encode: \ " / escaped with a backslash, control characters as \u00xx.
        static string Escape(string sValue)
        {
            StringBuilder oBuilder = new StringBuilder(sValue.Length);
            foreach (char c in sValue)
            {
                if (c == '\\' || c == '"' || c == '/') oBuilder.Append('\\').Append(c);
                else if (c < 0x20) oBuilder.Append("\\u").Append(((int)c).ToString("x4"));
                else oBuilder.Append(c);
            }
            return oBuilder.ToString();
        }

        static void Reply(HttpListenerContext oContext, int iStatus, string sContentType, string sText)
        {
            HttpListenerResponse oResponse = oContext.Response;
            oResponse.StatusCode = iStatus;
            byte[] aBytes = sText == null ? new byte[0] : Encoding.UTF8.GetBytes(sText);
            if (sContentType != null) oResponse.ContentType = sContentType;
            if (iStatus != 204) oResponse.ContentLength64 = aBytes.Length;
            oResponse.OutputStream.Write(aBytes, 0, aBytes.Length);
            oResponse.Close();
        }
    }
}

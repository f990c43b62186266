/*
 * Saves, loads and deletes runs on a web server with Unity's WWW class. Each public call first
 * clears its response field, then starts a request. A coroutine fills the field when the request
 * finishes. Callers therefore poll sCreateResponse, sLoadResponse or sDeleteResponse: empty means
 * pending, and "Error" means failure. Create posts a hal+json node and turns the returned node
 * number into a code with VBRGlobal.EncodeServerCode. Load expects an already decoded id, while
 * DeleteSave decodes its code itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ServerConnect : MonoBehaviour
{
    public string sServerAddress = "https://apps.server.example";
    public string sSessionID = string.Empty;
    public string sSessionName = string.Empty;

    public string sConnectResponse = string.Empty;
    public string sCreateResponse = string.Empty;
    public string sLoadResponse = string.Empty;
    public string sLoadResponseFull = string.Empty;
    public string sDeleteResponse = string.Empty;
    
    

    public void Create(PlayerControl.SavedRun oSave)
    {
        sCreateResponse = string.Empty;
        string uri = sServerAddress + "/data/entity/node";

        WWWForm form = new WWWForm();
        var headers = form.headers;
        headers["Authorization"] = "Basic <BASIC_AUTH_CREDENTIALS>";
        headers["Accept"] = "application/json";
        headers["Content-Type"] = "application/hal+json";
        string s_link = "\"https://apps.server.example/data/rest/type/node/marbelous\"";
        if (oSave.sSave.Contains("Svr#:"))
        {
            // Cuts the save text from the first "Svr#:" marker onward before upload.
            oSave.sSave = oSave.sSave.Remove(oSave.sSave.IndexOf("Svr#:"));
        }
        string s_title = EscapeJson(oSave.sRunname);
        string s_body = EscapeJson(oSave.sSave);
        string s_image = EscapeJson(oSave.sScreenshot);
        string s_user = EscapeJson(oSave.sUsername);
        byte[] rawData = Encoding.ASCII.GetBytes("{\"title\":{\"value\":\"" + s_title + "\"},\"body\":{\"value\":\"" + s_body + "\"},\"field_data\":{\"value\":\"" + s_image + "\"},\"field_user\":{\"value\":\"" + s_user + "\"},\"_links\":{\"type\":{\"href\": " + s_link + "}}}");
        WWW www = new WWW(uri, rawData, headers);

        StartCoroutine(WaitForRequestCreate(www));  
    }

    static string EscapeJson(string a_sValue)
    {
        if (string.IsNullOrEmpty(a_sValue))
        {
            return a_sValue;
        }
        StringBuilder oBuilder = new StringBuilder(a_sValue.Length);
        foreach (char c in a_sValue)
        {
            if (c == '"' || c == '\\')
            {
                oBuilder.Append('\\').Append(c);
            }
            else if (c < 0x20 || c > 0x7e)
            {
                oBuilder.Append("\\u").Append(((int)c).ToString("x4"));
            }
            else
            {
                oBuilder.Append(c);
            }
        }
        return oBuilder.ToString();
    }

    IEnumerator WaitForRequestCreate(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            sCreateResponse = string.Empty;
            // Takes the node number between "/data/node/" (11 characters) and the following
            // "\">here</a" in the response, e.g. "/data/node/42\">here</a" gives "42".
            int iNodeIndex = www.text.IndexOf("/data/node/");
            int iHereIndex = www.text.IndexOf("\">here</a");
            if (iNodeIndex >= 0 && iHereIndex >= iNodeIndex + 11)
            {
                sCreateResponse = www.text.Substring(iNodeIndex + 11, iHereIndex - (iNodeIndex + 11));
            }
            int iServerCode = 0;
            // Anything non-numeric, including no match, reports "Error".
            if (int.TryParse(sCreateResponse, out iServerCode))
            {
                sCreateResponse = VBRGlobal.EncodeServerCode(iServerCode);
            }
            else
            {
                sCreateResponse = "Error";
            }
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
            sCreateResponse = "Error";
        }
    }

    public void Load(string a_sDecodedInputCode)
    {
        sLoadResponse = string.Empty;
        sLoadResponseFull = string.Empty;

        // The id is appended as given, so it must already be decoded.
        string uri = sServerAddress + "/data/node/" + a_sDecodedInputCode + "?_format=json";

        WWW www = new WWW(uri);
        StartCoroutine(WaitForRequestLoad(www));
    }

    IEnumerator WaitForRequestLoad(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            string sCode = "Error";
            string sCodeIdentifier = "body\":[{\"value\":\"";
            string sCodeTerminator = "\",\"format\":";
            // Takes the body value between the two markers, searching for the terminator only
            // after the identifier. E.g. body":[{"value":"ABC","format": gives ABC. If either
            // marker is missing, "Error" is kept even though the request succeeded.
            if (www.text.Contains(sCodeIdentifier) && www.text.Contains(sCodeTerminator))
            {
                sCode = www.text.Substring(www.text.IndexOf(sCodeIdentifier) + sCodeIdentifier.Length, www.text.IndexOf(sCodeTerminator, www.text.IndexOf(sCodeIdentifier)) - (www.text.IndexOf(sCodeIdentifier) + sCodeIdentifier.Length));
            }
            sLoadResponse = sCode;
            // The raw response is kept in full alongside the extracted code.
            sLoadResponseFull = www.text;
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
            sLoadResponse = "Error";
            sLoadResponseFull = string.Empty;
        }
    }

    public void DeleteSave(string a_sInputCode)
    {
        sDeleteResponse = string.Empty;

        string uri = sServerAddress + "/data/node/" + VBRGlobal.DecodeServerCode(a_sInputCode);
        print(uri);
        WWWForm form = new WWWForm();
        var headers = form.headers;
        // Sent as a POST whose override header asks for DELETE; the body is fixed text unrelated
        // to the save.
        headers.Add("X-HTTP-Method-Override", "DELETE");
        headers["Authorization"] = "Basic <BASIC_AUTH_CREDENTIALS>";
        string s_link = "\"http://apps.server.example/rest/type/node/marbelous\"";
        byte[] rawData = Encoding.ASCII.GetBytes("{\"title\":{\"value\":\"Patched from Unity\"},\"body\":{\"value\":\"Patched from Unity \"},\"field_data\":{\"value\":\"this can be anything\"},\"field_user\":{\"value\":\"this can be anything\"},\"_links\":{\"type\":{\"href\": " + s_link + "}}}");
        WWW www = new WWW(uri, rawData, headers);
        print(Encoding.ASCII.GetString(rawData));
        StartCoroutine(WaitForRequestDelete(www));


    }

    IEnumerator WaitForRequestDelete(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            Debug.Log("Delete response: " + www.text);
            // The raw server reply is stored as the result.
            sDeleteResponse = www.text;
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
            sDeleteResponse = "Error";
        }
    }
}

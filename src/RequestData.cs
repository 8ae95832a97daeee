/*
 * Plain holder that keeps a JSON object, a form and a web request together.
 */
using UnityEngine;

using Newtonsoft.Json.Linq;

public class RequestData
{
    public JObject CachedSendObject;
    public WWWForm CachedForm;
    public WWW CachedWebServer;
}

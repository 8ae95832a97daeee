/*
 * Stores a form, a server location and a response callback so a request can be sent later.
 * ExecuteCallback passes the response string to the callback when one is set.
 */
using UnityEngine;

public class QueuedRequest
{
    public WWWForm QueuedForm;
    public string QueuedServerLocation;
    public event ServerManager.OnResponseReceived QueuedCallback;

    public QueuedRequest(WWWForm form, string serverLocation, ServerManager.OnResponseReceived callback)
    {
        QueuedForm = form;
        QueuedServerLocation = serverLocation;
        QueuedCallback = callback;
    }

    public void ExecuteCallback(string JsonString)
    {
        if (QueuedCallback != null)
            QueuedCallback(JsonString);
    }
}

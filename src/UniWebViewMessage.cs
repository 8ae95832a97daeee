using UnityEngine;
using System;
using System.Collections.Generic;

// Helper struct represents the UniWebViewMessage.
// UniWebViewMessage provided by UniWebView is composed with url scheme string and arguments.
public struct UniWebViewMessage {

	// The raw message string.
	public string rawMessage { get; private set; }

	// The scheme of current message.
	public string scheme { get; private set; }

	// The path of current message.
	public string path { get; private set; }

	// The parsed argument list of current message.
	// Using WWW.UnEscapeURL to unescape the value.
	public Dictionary<string, string> args { get; private set;}

	public UniWebViewMessage (string rawMessage) : this() {
		this.rawMessage = rawMessage;
		// If the split fails, scheme, path and args all stay null.
		var messageApart = rawMessage.Split(new string[] { "://" }, StringSplitOptions.None);    // Separate the url scheme

		if (messageApart.Length >= 2){	// Success apart with "://"
			this.scheme = messageApart[0];	// Scheme always be the first.

			// Connect the reset part, because the query may contains scheme too.
			string restMessage = string.Empty;
			for (int i = 1; i < messageApart.Length; i++) {
				restMessage += (i > 1 ? "://" : "") + messageApart[i];
			}

			// Only the text between the first and second '?' is read as the query.
			var messageQueryApart = restMessage.Split("?"[0]);               // Separate the path and arguments
			this.path = messageQueryApart[0];                         // Path always be the first.
			this.args = new Dictionary<string, string>();      // At least an empty result.

			if (messageQueryApart.Length > 1){                        // Have arguments
				foreach (var queryItem in messageQueryApart[1].Split("&"[0])) {       // Separate argument key-value pairs
					// Only the part after the first '=' is kept, so "k=a=b" stores "a". "k="
					// stores an empty value, and for a repeated key the last value wins.
					var queryPair = queryItem.Split("="[0]);                          // Separate argument key and value.
					if(queryPair.Length > 1){                             // Items without "=" are skipped.
						args[queryPair[0]] = WWW.UnEscapeURL(queryPair[1]);   // Use UnEscape to get the useful string.
					}
				}
			}
		} else {    // There is no scheme
			Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
		}
	}
}

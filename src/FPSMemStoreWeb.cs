using System;
using System.Net;
using System.Collections.Specialized;

using UnityEngine;

public class FPSMemStoreWeb : FPSMemStoreAbstract {

	public string WebStoreAddress;

	public override void Store (FPSMemRecord[] records)
	{
		foreach( var record in records )
		{
			Store (record);
		}
	}

	private void Store(FPSMemRecord record)
	{
		var wc = CreateWebClient();
		var postParams = CreateParams(record);
		// Each record goes out on its own client without waiting for the reply, and the client is
		// released once the upload completes; the new GUID only tags the async call.
		// WebStoreAddress must be an absolute URI or the Uri constructor throws.
		wc.UploadValuesCompleted += (sender, e) => wc.Dispose();
		wc.UploadValuesAsync(new Uri(WebStoreAddress), "POST", postParams, Guid.NewGuid().ToString());

	}

	private WebClient CreateWebClient()
	{
		return new WebClient();
	}
	
	private NameValueCollection CreateParams(FPSMemRecord record)
	{
		var postParams = new NameValueCollection();
		
		foreach(var pair in record.Data())
		{
			postParams.Add(pair.Key, pair.Value.ToString());
		}
		
		return postParams;
	}
}

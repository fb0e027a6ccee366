using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;
using android.app;

public class DownloadCache
{
	public class Download
	{
		public string filename;
		public DateTime expiry;
		public bool bExpires;

		public Download(string filename)
		{
			this.filename = filename;
			bExpires = false;
		}

		public Download (string filename, DateTime expiry)
		{
			this.filename = filename;
			this.expiry = expiry;
			this.bExpires = true;
		}

		public void SaveMeta ()
		{
			string metaFilename = filename + ".meta";

			Dictionary<string, object> meta = new Dictionary<string, object>(1);
			if(bExpires)
			{
				meta.Add("expires", expiry.ToFileTimeUtc());
			}
			try
			{
				File.WriteAllText(metaFilename, MiniJSON.Json.Serialize(meta));
			}
			catch
			{
			}
		}

		public void LoadMeta()
		{
			string metaFilename = filename + ".meta";

			if(File.Exists(metaFilename))
			{
				try 
				{
					Dictionary<string, object> meta = MiniJSON.Json.Deserialize(File.ReadAllText(metaFilename)) as Dictionary<string,object>;

					if(meta.ContainsKey("expires"))
					{
						bExpires = true;
						expiry = DateTime.FromFileTimeUtc((long)meta["expires"]);
					}
				}
				catch
				{
				}
			}
		}

		public bool HasExpired()
		{
			if(!bExpires)
				return false;
			if(DateTime.UtcNow <= expiry)
				return false;
			return true;

		}
	}


	private class DescendedDateComparer : IComparer<DateTime>
	{
		public int Compare(DateTime x, DateTime y)
		{
			int result = Comparer<DateTime>.Default.Compare(x,y);
			// Never equal, so files with the same access time are all listed.
			return result == 0 ? 1 : -result;
		}    
	}

	const string resourceUrlProtocol = "res:";
	private string name;
	private int capacity;
	private LinkedList<Download> files;
	private Dictionary<string, LinkedListNode<Download>> filesDict;
	internal static string androidSavePath = null;
	bool cleaned = false;

	public int defaultExpirySeconds = -1;

	public Action<string> onRemoveFile;

	public string cachePath {
		get;
		private set;
	}

	public Download[] getfiles {
		get {
			Download[] ret = new Download[files.Count];
			files.CopyTo(ret, 0);
			return ret;
		}
	}

	public DownloadCache (string name, bool useTemporaryCache, int capacity = -1, int defaultExpirySeconds = -1)
	{
		this.name = name;
		this.capacity = capacity;
		this.defaultExpirySeconds = defaultExpirySeconds;
		this.cachePath = (useTemporaryCache ? GetTemporaryCacheDirectory() : GetPersistantDataDirectory()) + "/" + this.name;

		try {
			if (!Directory.Exists (cachePath)) {
				Directory.CreateDirectory (cachePath);
			}
		} catch {
		}

		files = new LinkedList<Download> ();
		filesDict = new Dictionary<string, LinkedListNode<Download>> (capacity == -1 ? 1 : this.capacity);
		Clean ();
	}
	
	public static string GetTemporaryCacheDirectory ()
	{
        return Activity.current.getCacheDir();
	}


	public static string GetPersistantDataDirectory ()
	{
		if (androidSavePath == null) {
#if !UNITY_EDITOR
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (var filesDir = activity.Call<AndroidJavaObject>("getFilesDir"))
                    {
                        androidSavePath = filesDir.Call<string>("getAbsolutePath");
                    }
                }
            }
#endif // UNITY_EDITOR
		}
		
		return androidSavePath;
	}

	public string GetPath ()
	{
		return cachePath + "/";
	}

	public string GetPath (string filename)
	{
		return cachePath + "/" + filename;
	}
	
	public void Clean ()
	{
		if (cleaned)
			return;
		
		try {
			if (capacity > 0) {
				string [] filenames = Directory.GetFiles (GetPath ());
				// sorted most recent  first
				SortedList<DateTime, string> sortedFiles = new SortedList<DateTime, string> (new DescendedDateComparer ()); 
				for (int i=0; i<filenames.Length; ++i) {
					if (filenames [i].EndsWith (".meta"))
						continue;
					DateTime time = File.GetLastAccessTimeUtc (filenames [i]);
					sortedFiles.Add (time, filenames [i]);
				}

				foreach (KeyValuePair<DateTime, string> kv in sortedFiles) {
					if (files.Count >= capacity) {
						// exceeded capacity, so delete this file
						File.Delete (kv.Value);
						bool exists = File.Exists(kv.Value + ".meta");
						File.Delete (kv.Value + ".meta");
					} else {
						// keep this file, it's within capacity
						Download file = new Download (kv.Value);
						file.LoadMeta();
						filesDict.Add (kv.Value, files.AddFirst (file));
					}
				}
			} else {
				string [] filenames = Directory.GetFiles (GetPath ());
				for (int i=0; i<filenames.Length; ++i) {
					if (filenames [i].EndsWith (".meta"))
						continue;
					Download file = new Download (filenames[i]);
					file.LoadMeta();
					filesDict.Add (filenames [i], files.AddLast (file));
				}
			}
		} catch {
			cleaned = true;
		}
	}


	public bool FileExists (string name)
	{
		string path = GetPath () + name;
		if (File.Exists (path)) {
			// a file that is not indexed yet is indexed with its meta
			if (!filesDict.ContainsKey (path))
				UseFile (name);
			Download download = filesDict[path].Value;
			if(!download.bExpires)
			{
				// file without expiry always exists
				return true;
			}
			if(DateTime.UtcNow > download.expiry)
			{
				// expired, treat as missing
				return false;
			}
			return true;
		} else
			return false;
	}

	public Download UseFile (string name)
	{
		string path = GetPath () + name;
		if (filesDict.ContainsKey (path)) {
			if (capacity > 0) {
				// touch it
				File.SetLastAccessTimeUtc (path, DateTime.UtcNow);
				files.Remove (filesDict [path]);
				files.AddLast (filesDict [path]);
				filesDict [path] = files.Last;
			}
		} else {
			Download download = new Download(path);
			download.LoadMeta();
			filesDict.Add (download.filename, files.AddLast (download));
		}

		// cleanup, keep within capacity
		// this is necessary in case we exceed capacity
		if (capacity > 0) {
			while (files.Count > capacity) {
				filesDict.Remove (files.First.Value.filename);
				File.Delete (files.First.Value.filename);
				if(File.Exists(files.First.Value.filename + ".meta"))
					File.Delete(files.First.Value.filename + ".meta");
				files.RemoveFirst ();
			}
		}

		return filesDict [path].Value;
	}
	
	public void RemoveFile (string name)
	{
		string path = GetPath () + name;
		// tell any external clients about it..
		if (onRemoveFile != null)
			onRemoveFile (path);
		if (filesDict.ContainsKey (path)) {
			files.Remove (filesDict [path]);
			filesDict.Remove (path);
		}
		try {
			if (File.Exists (path)) {
				File.Delete (path);
			}
			if (File.Exists (path + ".meta")) {
				File.Delete (path + ".meta");
			}
		} catch {
		}
	}
	
	public void CopyFrom (string filename, string origin)
	{
		string path = GetPath () + filename;
		
		try {
			if (File.Exists (path))
				File.Delete (path);
			if (File.Exists (path + ".meta")) {
				File.Delete (path + ".meta");
			}
			File.Copy (origin, path);

			UseFile (filename);
		} catch {
			RemoveFile (filename);
		}
	}
	
	public void CopyTo (string filename, string dest)
	{
		try {
			if (File.Exists (dest))
				File.Delete (dest);
			
			File.Copy (GetPath (filename), dest);

			UseFile (filename);

		} catch {
		}
	}


	public void SetExpiry(string filename, DateTime expiry)
	{
		string path = GetPath() + filename;
		Download download = filesDict[path].Value;
		download.bExpires = true;
		download.expiry = expiry;
		download.SaveMeta ();
	}

	public void SetExpiry(string filename, int seconds)
	{
		DateTime expiry = DateTime.UtcNow;
		expiry = expiry.AddSeconds(seconds);
		SetExpiry (filename, expiry);
	}

	private string GetHashFromUrl(string url)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < bytes.Length; i++)
			{
				sb.Append(bytes[i].ToString("x2"));
			}
			return sb.ToString();
		}
	}

	// The server's lifetime for a response: the max-age of its Cache-Control header, or empty.
	static string GetMaxAge(DraranorHttp http)
	{
		return Regex.Match(http.response.GetResponseHeader("Cache-Control") ?? "", @"\bmax-age=(\d+)").Groups[1].Value;
	}

	public void FetchBytes(string url, Action<byte[]> onCompletion)
	{
		if(!LoadFromResources(url, onCompletion))
		{
			FetchBytes(GetHashFromUrl(url), url, onCompletion);
		}
	}

	public void FetchBytes(string filename, string url, Action<byte[]> onCompletion)
	{
		PendingRequest req = null;
		if(FileExists(filename))
		{
			byte[] bytes = null;
			try {
				UseFile(filename);
				bytes = File.ReadAllBytes(GetPath(filename));
			}
			catch {
			}
			// null if the file could not be read
			onCompletion(bytes);
			return;
		}
		else
		{
			if(pendingFetches.TryGetValue(url,out req))
			{
				req.onBytesCompletion += onCompletion;
				return;
			}
			else
			{
				req = new PendingRequest();
				pendingFetches.Add(url,req);
				req.onBytesCompletion += onCompletion;
			}
		}



		DraranorHttp request = DraranorHttp.Request("GET", url);
		request.onResponse = (DraranorHttp http) => 
		{
			byte[] bytes = null;
			if(http.errorMessage == null && http.bytes != null)
			{
				try
				{
					File.WriteAllBytes(GetPath(filename), http.bytes);
					UseFile(filename);

					string maxAge = GetMaxAge(http);
					if(!String.IsNullOrEmpty(maxAge))
					{
						SetExpiry(filename, Convert.ToInt32(maxAge));
					}
					else if(defaultExpirySeconds > 0)
					{
						SetExpiry(filename, defaultExpirySeconds);
					}
					
					bytes = http.bytes;
				}
				catch(Exception e)
				{
				}
			}
			
			// null if we failed..
			pendingFetches.Remove(url);
			req.onBytesCompletion (bytes);
		};
	}

	public void FetchText(string url, Action<string> onCompletion)
	{
		if(!LoadFromResources(url, onCompletion))
		{
			FetchText(GetHashFromUrl(url), url, onCompletion);
		}
	}

	public void FetchText(string filename, string url, Action<string> onCompletion)
	{
		PendingRequest req = null;
		if(FileExists(filename))
		{
			string text = null;
			try {
				UseFile(filename);
				text = File.ReadAllText(GetPath(filename));
			}
			catch {
			}
			// null if the file could not be read
			onCompletion(text);
			return;
		}
		else
		{
			if(pendingFetches.TryGetValue(url,out req))
			{
				req.onStringCompletion += onCompletion;
				return;
			}
			else
			{
				req = new PendingRequest();
				pendingFetches.Add(url,req);
				req.onStringCompletion += onCompletion;
			}
		}
		
		DraranorHttp request = DraranorHttp.Request("GET", url);
		request.onResponse = (DraranorHttp http) => 
		{
			string text = null;
			if(http.errorMessage == null && http.text != null)
			{
				try
				{
					File.WriteAllText(GetPath(filename), http.text);
					UseFile(filename);

					string maxAge = GetMaxAge(http);

					if(!String.IsNullOrEmpty(maxAge))
					{
						SetExpiry(filename, Convert.ToInt32(maxAge));
					}
					else if(defaultExpirySeconds > 0)
					{
						SetExpiry(filename, defaultExpirySeconds);
					}
					
					text = http.text;
				}
				catch(Exception e)
				{
				}
			}
			
			// null if we failed..
			pendingFetches.Remove(url);
			req.onStringCompletion (text);
		};
	}

	public void FetchSprite(string url, Action<Sprite> onCompletion)
	{
		if(!LoadFromResources(url, onCompletion))
		{
			FetchSprite(GetHashFromUrl(url), url, onCompletion);
		}
	}



	private Dictionary<string, WeakReference> textureCache = new Dictionary<string, WeakReference> ();
	private Dictionary<string, PendingRequest> pendingFetches = new Dictionary<string, PendingRequest>();

	private class PendingRequest
	{
		public Action<byte[]> onBytesCompletion;
		public Action<string> onStringCompletion;
		public Action<Sprite> onSpriteCompletion;
	}

	public void FetchSprite(string filename, string url, Action<Sprite> onCompletion)
	{
		// see if we have it in a previously loaded texture?
		WeakReference wr = null;
		if(textureCache.TryGetValue(url, out wr))
		{
			Texture2D t = wr.Target as Texture2D;
			if(t == null)
			{
				// dead
				textureCache.Remove(url);
			}
			else
			{
				onCompletion(LoadSprite(t));
				return;
			}
		}

		if(FileExists(filename))
		{
			Sprite sprite = null;
			try {
				UseFile(filename);
				Texture2D t = new Texture2D(2,2);
				t.LoadImage(File.ReadAllBytes(GetPath(filename)));
				textureCache.Add(url, new WeakReference(t));
				sprite = LoadSprite(t);
			}
			catch {
			}
			// null if the file could not be read
			onCompletion (sprite);
		}
		else
		{
			PendingRequest req = null;
			if(pendingFetches.TryGetValue(url,out req))
			{
				req.onSpriteCompletion += onCompletion;
				return;
			}
			else
			{
				req = new PendingRequest();
				pendingFetches.Add(url,req);
				req.onSpriteCompletion += onCompletion;
			}



			DraranorHttp request = DraranorHttp.Request("GET", url);
			request.onResponse = (DraranorHttp http) => 
			{
				Sprite sprite = null;
				if(http.errorMessage == null && http.bytes != null)
				{
					try
					{
						File.WriteAllBytes(GetPath(filename), http.bytes);
						UseFile(filename);

						string maxAge = GetMaxAge(http);
						if(!String.IsNullOrEmpty(maxAge))
						{
							SetExpiry(filename, Convert.ToInt32(maxAge));
						}
						else if(defaultExpirySeconds > 0)
						{
							SetExpiry(filename, defaultExpirySeconds);
						}



						Texture2D t = new Texture2D(2,2);
						t.LoadImage(http.bytes);
						textureCache.Add(url, new WeakReference(t));
						sprite = LoadSprite (t);
					}
					catch(Exception e)
					{
					}
				}

				// null if we failed..
				pendingFetches.Remove(url);
				req.onSpriteCompletion (sprite);
			};
		}
	}

	public static Sprite LoadSprite(byte[] bytes)
	{
		Texture2D tex = new Texture2D (2, 2);
		tex.LoadImage (bytes);
		return LoadSprite (tex);
	}

	public static Sprite LoadSprite(Texture2D tex)
	{
		Rect rec = new Rect (0f, 0f, tex.width, tex.height);
		Vector2 pivotPoint = Vector2.zero;

		return Sprite.Create (tex, rec, pivotPoint);
	}

	bool LoadFromResources(string url, Action<string> onCompletion)
	{
		// start with res:

		if(url.StartsWith(resourceUrlProtocol))
		{
			try {
				string resname = url.Substring(resourceUrlProtocol.Length);
				TextAsset asset = Resources.Load<TextAsset>(resname);
				
				if(asset != null)
				{
					onCompletion(asset.ToString());
					return true;
				}
			}
			catch
			{
			}
			// returning true with null lets callers distinguish a failed load from a bad protocol
			onCompletion(null);
			return true;
		}
		return false;
	}

	bool LoadFromResources(string url, Action<byte[]> onCompletion)
	{
		// start with res:
		
		if(url.StartsWith(resourceUrlProtocol))
		{
			try {
				string resname = url.Substring(resourceUrlProtocol.Length);

				TextAsset asset = Resources.Load<TextAsset>(resname);
				
				if(asset != null)
				{
					onCompletion(asset.bytes);
					return true;
				}
			}
			catch
			{
			}
			// returning true with null lets callers distinguish a failed load from a bad protocol
			onCompletion(null);
			return true;
		}
		return false;
	}

	bool LoadFromResources(string url, Action<Sprite> onCompletion)
	{
		// start with res:
		
		if(url.StartsWith(resourceUrlProtocol))
		{
			try {
				string resname = url.Substring(resourceUrlProtocol.Length);
				
				Sprite sprite = Resources.Load<Sprite>(resname);
				
				if(sprite != null)
				{
					onCompletion(sprite);
					return true;
				}
			}
			catch
			{
			}
			// returning true with null lets callers distinguish a failed load from a bad protocol
			onCompletion(null);
			return true;
		}
		return false;
	}
}

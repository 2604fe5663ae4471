/*
 * Keeps a mobile game's asset bundles under a writable data folder, loads assets from them, and
 * patches them from a server. Startup goes through CheckExtractResource, which copies the packaged
 * bundles out when the local copy is missing, incomplete or older. The flags _copied, _init and
 * ready, checked each frame in Update, then drive reading filelist.txt, installing finished
 * downloads and loading the fixed bundles. Once ready (or while recovering), Update fetches a
 * version file every five minutes and, if the server is newer, fetches its file list. It then
 * downloads changed bundles one at a time into "download/" and checks each against its MD5. Assets
 * loaded with no explicit bundle add reference counts to their bundles, which Unload and
 * UnloadBundle take away again.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Instances are reached through the static inst, which Awake sets, so only one instance should
/// exist.
/// </summary>
public class ResourceManager : MonoBehaviour {
	public const int CUR_VERSION = 1;
	/// <summary>
	/// Measured in seconds, because Update subtracts the frame's delta time from mVersionCheckCD.
	/// </summary>
	private const int VERSION_CHECK_CD = 300; //检查版本的时间间隔 5分钟
	
	private const int TYPE_RESERVER = 0;	//保留类型
	/// <summary>
	/// Of these, only TYPE_AUTOREF is tested here: only bundles of that type are counted in
	/// _bundleRefCount.
	/// </summary>
	private const int TYPE_AUTOREF = 1;		//自动引用计数
	private const int TYPE_AUTODEL = 2;		//自动删除类型	

	#region 变量
	public static bool VERSION_FAIL = false;
	public string mVersionurl = string.Empty;
	public string mPlatform = string.Empty;
	public string mClientVersion;
    public int target
    {
        get { return mTarget; }
    }
    private int mTarget;
	public string mBundleVersion;
	private string mServerVersion = string.Empty;	
	private string mMinVersion = string.Empty;
	private string mPackageUrl = string.Empty;
	/// <summary>
	/// Bundle name to type and MD5, built from the local filelist.txt; bundles whose .dat file is
	/// missing are left out.
	/// </summary>
	private Dictionary<string, BundleInfo> _bundles = new Dictionary<string, BundleInfo>();
	/// <summary>
	/// Resource name to the names of the bundles it depends on, taken from the index lists in
	/// filelist.txt.
	/// </summary>
	private Dictionary<string, List<string> > _reslist = new Dictionary<string, List<string> >();
	private bool _loadFromBundle = false;

	/// <summary>
	/// Loaded bundles keyed by bundle name; LoadBundle adds to it with Add, so loading the same
	/// name twice throws.
	/// </summary>
	private Dictionary<string, AssetBundle> _loadBundles = new Dictionary<string, AssetBundle>();

	private Dictionary<string, int> _bundleRefCount = new Dictionary<string, int>();

	private bool _copied = false;
	private bool _init = false;
	private bool _recover = false;
	public bool ready = false;
	private float mVersionCheckCD = 0f;

	private int mTaskFinished = 0;
	private long mUpdateSize = 0;
    private int mCopyCount = 0;
    private bool mCopying = false;

    /// <summary>
    /// Files still to download, mapped to their sizes in bytes; mUpdateMd5 holds the hash each
    /// download must match.
    /// </summary>
    private Dictionary<string, int> mUpdateBundles = new Dictionary<string, int>();
    private Dictionary<string, string> mUpdateMd5 = new Dictionary<string, string>();
	/// <summary>
	/// Name of the bundle being downloaded; empty means no download is running, which lets Update
	/// start the next one.
	/// </summary>
	private string mCurUpdateFile = string.Empty;
	/// <summary>
	/// Every changed or new bundle named in the server list, including ones already downloaded;
	/// UpdateFiles copies these into place.
	/// </summary>
	private List<string> mNewFiles = new List<string>();
	private class BundleInfo
	{
		public string md5;
		public int btype;
	}

	private AssetBundle _loginBundle;
	private AssetBundle _shareBundle;
	private AssetBundle _luaBundle;
	private AssetBundle _prefabBundle;
	private AssetBundle _atlasBundle;
	private AssetBundle _soundBundle;
	private AssetBundle _configBundle;
	private AssetBundle _textureBundle;

	public WWW www;
	#endregion

	public static ResourceManager _inst = null;
	public static ResourceManager inst
	{
		get { return _inst; }
	}
	/// <summary>
	/// Mobile builds use the persistent data folder; other platforms use the relative folder
	/// "RunAssets/" under the working directory.
	/// </summary>
	public static string DataPath
	{
		get
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
				return Application.persistentDataPath + "/";
			if(Application.platform == RuntimePlatform.Android)
				return Application.persistentDataPath + "/";
			
			return "RunAssets/";
		}
	}
	
	/// <summary>
	/// app内网站目录
	/// </summary>
	/// <returns></returns>
	public static string AppContentPath
	{
		get
		{
			string path = string.Empty;
			switch(Application.platform)
			{
				case RuntimePlatform.Android:
					// On Android the packaged files sit inside the APK and are reached through a
					// jar: URL, so they must be read with WWW, not File.
					path = "jar:file://" + Application.dataPath + "!/assets/";
					break;
				case RuntimePlatform.IPhonePlayer:
					path = Application.dataPath + "/Raw/";
					break;
				default:
					{
						path = Application.dataPath + "/StreamingAssets/";
					}
					break;
			}
			return path;
		}
	}

	/// <summary>
	/// app包内包目录
	/// </summary>
	/// <returns></returns>
	public static string AppBundlePath
	{
		get
		{
			string path = string.Empty;
			switch(Application.platform)
			{
				case RuntimePlatform.Android:
					path = AppContentPath + "android/";
					break;
				case RuntimePlatform.IPhonePlayer:
					path = AppContentPath + "iphone/";
					break;
				// Platforms other than iPhone read the "android/" folder of packaged bundles.
				default:
					path = AppContentPath + "android/";
					break;
			}
			return path;
		}
	}
	

	void Awake()
	{
		_inst = this;
		// Bundle mode is on only on device; elsewhere assets come from Resources.Load and files
		// from the luajit folder.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			_loadFromBundle = true;
		}
		else
		{
			_loadFromBundle = false;
		}
	}

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
		// mPlatform replaces the word "platform" in the version and package URLs.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			mPlatform = "iphone";
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			mPlatform = "android";
		}
		else
		{
			mPlatform = "pc";
		}
	}

	/// <summary>
	/// Reads the installed list. Its first five lines are the client version, the target number,
	/// the version URL, the bundle count and the resource count. Then come bundle lines
	/// "name;type;md5" and resource lines "name;indexes", where the indexes are separated by
	/// spaces. File.ReadAllLines throws if the file is missing.
	/// </summary>
	void LoadFileList()
	{	
		string path = DataPath + "filelist.txt";
		string[] lines = File.ReadAllLines(path); 
		if(lines == null || lines.Length == 0)
		{
			return;
		}
		int curline = 0;

		// _recover is reset here and set again below for any bundle whose .dat file is absent, so
		// each call re-checks the whole list.
		_recover = false;

		_bundles.Clear();
		_reslist.Clear();
		mClientVersion = lines[curline++];
		int.TryParse(lines[curline++], out mTarget);
		mVersionurl = (lines[curline++]).Replace("platform", mPlatform);
		int bundleCount = int.Parse(lines[curline++]);
		int rescount = int.Parse(lines[curline++]);
		string[] files = new string[bundleCount];
		for(int i = 0; i < bundleCount; i++)
		{
			string[] strs = lines[curline++].Split( new char[]{';'});
			files[i] = strs[0];
			
			BundleInfo bundleinfo = new BundleInfo();
			bundleinfo.btype = int.Parse(strs[1]);
			bundleinfo.md5 = strs[2];
			//检查文件的完整性
			if(File.Exists(DataPath + strs[0] + ".dat") )
			{
				_bundles.Add(strs[0],bundleinfo);
			}
			else
			{
				_recover = true;
			}
		}

		for(int i = 0; i < rescount; i++)
		{
			string[] strs = lines[curline++].Split( new char[]{';'});
			string[] depends = strs[1].Split( new char[]{' '});
			List<string> sublist = new List<string>();
			foreach(string depIdx in depends)
			{
				try
				{
					// An index picks a bundle from this file's bundle lines; for example "2 -1"
					// adds files[2] and skips the -1. An index that fails to parse or is out of
					// range is only logged.
					int idx = int.Parse(depIdx);
					if(idx != -1)
					{
						sublist.Add(files[idx]);
					}
				}
				catch(Exception)
				{
					Console.error(string.Format("invalid filelist depend line{0}", strs[0]));
				}
			}
			_reslist.Add( strs[0], sublist);
		}
	}

	/// <summary>
	/// Returns the digest as 32 lowercase hex characters, the form the file lists are compared
	/// against.
	/// </summary>
	public string GetMD5Hash(byte[] buffer, int offset, int count)
	{
		MD5 md5 = new MD5CryptoServiceProvider(); 
		byte[] retVal = md5.ComputeHash(buffer, offset, count); 
		
		StringBuilder sb = new StringBuilder(); 
		for (int i = 0; i < retVal.Length; i++) 
		{ 
			sb.Append(retVal[i].ToString("x2")); 
		} 
		return sb.ToString(); 
	}

	/// <summary>
	/// Resolves both paths and checks the prefix by ordinal comparison. A name like "../x" resolves
	/// outside the folder and fails.
	/// </summary>
	private static bool IsInsideFolder(string folder, string path)
	{
		string basePath = Path.GetFullPath(folder);
		return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
	}


	//读取更新列表
	void LoadUpdateBundles(string content)
	{
		mUpdateBundles.Clear();
		mUpdateMd5.Clear();
		mNewFiles.Clear();
		mUpdateSize = 0;
		StringReader reader = new StringReader(content);
		string version = reader.ReadLine();
		reader.ReadLine();
		mVersionurl = (reader.ReadLine()).Replace("platform", mPlatform);
		
		mBundleVersion = version;
		int filecount = int.Parse(reader.ReadLine());
		reader.ReadLine();
		for(int i = 0; i < filecount; i++)
		{
			string[] strs = reader.ReadLine().Split(new char[]{';'});
			string resname = strs[0];
			if(!IsInsideFolder(DataPath, DataPath + resname + ".dat") ||
				!IsInsideFolder(DataPath + "download/", DataPath + "download/" + resname + ".dat"))
			{
				throw new FormatException("invalid filelist entry " + resname);
			}
			string md5 = strs[2];
			int filesize = int.Parse(strs[3]);
			BundleInfo head;
			bool bupdatetype = false;
			// A bundle counts as changed when it is not installed or its installed MD5 differs.
			// Unchanged bundles are left out of both lists.
			if( _bundles.TryGetValue(resname, out head))
			{
				if(head.md5 != md5)
				{
					//更新的文件
					mNewFiles.Add(resname);
					bupdatetype = true;
				}
			}
			else
			{
				//新的文件
				mNewFiles.Add(resname);
				bupdatetype = true;
			}
			
			if(bupdatetype)
			{
				string outfile = DataPath + "download/" + resname + ".dat";
				// A matching copy already in download/ is not fetched again, so an interrupted
				// update only resumes the missing or bad files.
				if(File.Exists(outfile))
				{
					byte[] fileData = File.ReadAllBytes(outfile);
					string md5download = GetMD5Hash(fileData, 0, fileData.Length);
					if( md5download != md5)
					{
						mUpdateBundles.Add(resname, filesize);
						mUpdateMd5[resname] = md5;
						mUpdateSize += filesize;
					}
				}
				else
				{
					mUpdateBundles.Add(resname, filesize);
					mUpdateMd5[resname] = md5;
					mUpdateSize += filesize;
				}
			}
			
		}
	}

	private AssetBundle LoadDependBundle(string res)
	{
        return null;
	}	

	/// <summary>
	/// Adds ".prefab" only when the name has no dot anywhere, then loads straight from the prefab
	/// bundle. That path skips reference counting.
	/// </summary>
	public GameObject LoadPrefab(string name)
	{
		if(name == string.Empty)
			return null;
		string res = name;
		if(!res.Contains("."))
		{
			res += ".prefab";
		}
		return Load<GameObject>(res, _prefabBundle);
	}

	public void UnloadPrefab(string name)
	{
		string res = name;
		if(!res.Contains("."))
		{
			res += ".prefab";
		}
		// Lower-cased to match the key form Load and InstantiatePrefab use for reference counts.
		Unload(res.ToLower());
	}

	public UIAtlas LoadAtlas(string name)
	{
		if(name == string.Empty)
			return null;
		string res = name;
		if(!res.Contains("."))
		{
			res += ".prefab";
		}
		GameObject go = Load<GameObject>(res, _atlasBundle);
		if(go == null)
			return null;
		UIAtlas atlas = go.GetComponent<UIAtlas>();
		return atlas;
	}

	public void UnloadComponent(string name)
	{
		UnloadPrefab(name);
	}

	public bool IsInstantiate(string name)
	{
		GameObject go = GameObject.Find(name);
		if(null == go)
		{
			return false;
		}
		return true;
	}

	public GameObject InstantiatePrefab(string name, Transform parent, object param = null)
	{
		GameObject prefab = LoadPrefab(name);
		if(prefab == null)
		{
			return null;
		}

		// The copy is parented and reset to the parent's origin at scale one, and it is named by
		// the requested name, not the file name.
		GameObject go = (GameObject)Instantiate(prefab);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.name = name;

		AppParams appParams = go.GetComponent<AppParams>();
		if (appParams)
			appParams.param = param;

		if(_loadFromBundle)
		{
			// In bundle mode the instance carries its lower-cased resource key in a ResourceItem,
			// the same key form Unload takes.
			ResourceItem item = go.GetComponent<ResourceItem>();
			if(item == null)
			{
				item = go.AddComponent<ResourceItem>();
			}
			string res = name;
			if(!res.Contains("."))
			{
				res += ".prefab";
			}
			res = res.ToLower();
			item.resource = res;
		}
		return go;		
	}

	public GameObject LoadLogin(string name)
	{
		if(name == string.Empty)
			return null;
		if(!name.Contains("."))
		{
			name += ".prefab";
		}
		GameObject go = Load<GameObject>(name, _loginBundle);
		if(go == null)
			return null;
		return go;
	}
	public void UnloadLogin()
	{
		if(_loginBundle != null)
		{
			// Passes decRef and unloads every object loaded from the bundle; clearing the field
			// lets ShowLogin load it again.
			UnloadBundle(_loginBundle, true, true);
			_loginBundle = null;
		}
	}

	public Texture LoadTexture(string name)
	{
		if(name == string.Empty)
			return null;
		if(!name.Contains("."))
		{
			name += ".png";
		}
		return Load<Texture>(name, _textureBundle);
	}

	public delegate void SoundAction(AudioClip clip);
	/// <summary>
	/// Coroutine: the callback runs only when a clip was found. In bundle mode the clip loads
	/// asynchronously from the sound bundle, so _soundBundle must already be loaded.
	/// </summary>
	public IEnumerator LoadSound(string name, SoundAction action)
	{
		if(name == string.Empty)
		{
			yield break;
		}
		string res = name.ToLower();
		if(!res.Contains("."))
		{
			res += ".mp3";
		}
		if(_loadFromBundle)
		{
			string assetfile = "assets/resources/"+ res;
			AssetBundleRequest op = _soundBundle.LoadAssetAsync<AudioClip>(assetfile);
			yield return op;
			if(op.asset != null)
			{
				action(op.asset as AudioClip);
			}
		}
		else
		{
			AudioClip clip = Load<AudioClip>(res);
			if(clip != null)
			{
				action(clip);
			}
		}
	}

	public TextAsset LoadConfig(string name)
	{
		if(name == string.Empty)
		{
			return null;
		}
		return Load<TextAsset>(name, _configBundle);
	}

	/// <summary>
	/// 载入lua文本文件
	/// for ios: 从bundle获取加密的二进制数据
	/// for android: 从bundle获取加密的二进制数据
	/// for windows editor: 从luajit/获取明文文本 luajit文件夹中的这些文件可以通过文本的形式修改
	/// 可以用于快速lua bug修复
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public byte[] LoadLuaFile(string name)
	{
		bool bUseBinary = true;

		// Only in the Windows editor are scripts read as plain text from "luajit/<name>.txt",
		// relative to the working directory; all other platforms read "<name>.bytes" from the lua
		// bundle.
		if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			bUseBinary = false;
		}

		if(bUseBinary)
		{
			TextAsset ta = Load<TextAsset>(name + ".bytes", _luaBundle);
			if(ta == null)
			{
				Console.print(string.Format("failed to load luafile {0}", name));
				return null;
			}
			return ta.bytes;
		}
		string filepath = "luajit/" + name + ".txt";
		if(!File.Exists(filepath))
		{
			return null;
		}
		string str = File.ReadAllText("luajit/" + name + ".txt");
		// A missing or empty text file both give null, the same result as a failed bundle load.
		if(str == null || str == string.Empty)
		{
			return null;
		}
		return Encoding.UTF8.GetBytes(str);
	}

	/// <summary>
	/// In bundle mode, assets are looked up as "assets/resources/" plus the lower-cased name. With
	/// an explicit loader the asset comes straight from it and no reference count is added. Any
	/// exception, including a name with no extension (where Replace gets an empty string), is
	/// logged and returns null.
	/// </summary>
	public T Load<T>(string name, AssetBundle loader = null) where T:UnityEngine.Object
	{
		try
		{
			if(_loadFromBundle)
			{
				string res = name.ToLower();
				AssetBundle assetbundle = LoadDependBundle(res);
				string assetfile = "assets/resources/"+ res;
				if(loader == null)
				{
					T t_object = null;

					if(assetbundle != null)
					{				
						t_object = assetbundle.LoadAsset<T>(assetfile);
					}
					else
					{
						string bundle_name = null;
						// Searches for a bundle named after the resource: "ui/bag.prefab" looks
						// for bundle "ui/bag". A name not in _bundles returns null before any
						// bundle is opened.
						string res_nameNoExtension = res.Replace(Path.GetExtension(res), string.Empty);
						foreach (KeyValuePair<string, BundleInfo> pairs in _bundles)
						{
							if (pairs.Key == res_nameNoExtension)
							{
								bundle_name = pairs.Key;
								break;
							}
						}

						if (bundle_name == null) {
							return null;
						}

						AssetBundle ab = null;
						if (!_loadBundles.TryGetValue(bundle_name, out ab))
						{
								ab = LoadBundle(bundle_name);
						}
					
						if(ab != null) {
							t_object = ab.LoadAsset<T>(assetfile);
						}
					}				

					if (null == t_object)
					{
						return null;
					}

					// The reference is counted only after the asset actually loaded, so failed
					// loads leave counts unchanged.
					UpdateBundleRef(res);
					return t_object;
				}
				else
				{
					return loader.LoadAsset<T>(assetfile);
				}
			}
			else
			{
				string nameNoExtension = name.Replace(Path.GetExtension(name), string.Empty);
				// Resources.Load takes paths without extensions, so the extension is stripped
				// first.
				T obj = Resources.Load<T>(nameNoExtension);
				if(obj == null)
				{
					Console.print("failed to load res " + name);
				}
				return obj; 
			}
		}
		catch(Exception )
		{
			Console.error("res load exception " + name);
			
			return null;
		}
	}


	/// <summary>
	/// Reverses UpdateBundleRef for the same key: a resource with no dependency list takes away a
	/// count from the bundle named after it, otherwise from each dependency. Outside bundle mode
	/// nothing was counted, so nothing is taken away.
	/// </summary>
	public void Unload(string resname)
	{
		//只有载入包内资源的时候才减少引用计数
		if(!_loadFromBundle)
		{
			return;
		}
		if(!_reslist.ContainsKey(resname))
		{
			string bundleName = resname.Replace(Path.GetExtension(resname), string.Empty);
			DecBundleRefCount(bundleName);
			return;
		}
		List<string> lstDependenes = _reslist[resname];
		if(lstDependenes.Count == 0)
		{
			return;
		}
		foreach(string depRes in lstDependenes)
		{
			DecBundleRefCount(depRes);
		}
	}

	private void IncBundleRefCount(string bundleName)
	{
		BundleInfo mi = null;
		if(!_bundles.TryGetValue(bundleName, out mi))
		{
			return;
		}	
		if(mi.btype == TYPE_AUTOREF)
		{
			if(!_bundleRefCount.ContainsKey(bundleName))
			{
				_bundleRefCount.Add(bundleName, 1);
			}
			else
			{
				_bundleRefCount[bundleName]++;
			}
		}
	}
	
	/// <summary>
	/// Bundles never counted are ignored. A count already at zero is logged and kept at zero rather
	/// than going negative.
	/// </summary>
	private void DecBundleRefCount(string bundleName)
	{
		int refcount = 0;
		if(_bundleRefCount.TryGetValue(bundleName, out refcount))
		{
			refcount--;
			if(refcount < 0)
			{
				Console.error("bundle ref count error " + bundleName);
				refcount = 0;
			}
			_bundleRefCount[bundleName] = refcount;
		}
	}

	private int GetBundleRefCount(string bundleName)
	{
		int refcount = 0;
		_bundleRefCount.TryGetValue(bundleName, out refcount);
		return refcount;
	}

	public void UpdateBundleRef(string resname)
	{
		if(!_reslist.ContainsKey(resname))
		{
			string bundleName = resname.Replace(Path.GetExtension(resname), string.Empty);
			IncBundleRefCount(bundleName);
			return;
		}
		List<string> lstDependenes = _reslist[resname];
		if(lstDependenes.Count == 0)
		{
			return;
		}
		for(int i = 0, imax = lstDependenes.Count; i < imax; ++i)
		{
			IncBundleRefCount(lstDependenes[i]);
		}			
	}
	
	
	/// <summary>
	/// Loading any scene but "login" first despawns pooled objects through GameController. The
	/// result is always true.
	/// </summary>
	public bool LoadLevel(string sceneName)
	{
		if(sceneName == "login")
		{
			Application.LoadLevel(sceneName);
		}
		else
		{
			if(GameController.instObj != null)
			{
				GameController.instObj.DespawnAll();
			}
			
			Application.LoadLevel(sceneName);
		}
		
		return true;
	}	
	
	IEnumerator ShowLoading()
	{
		if(MainController.instObj != null)
		{
			MainController.instObj.StartUploadData("正在切换场景...");
		}
		yield return true;		
	}

	/// <summary>
	/// Reads the whole ".dat" file into memory and builds the bundle from it synchronously. Naming
	/// it after the key lets UnloadBundle find its count and cache entry.
	/// </summary>
	public AssetBundle LoadBundle(string name)
	{
		string path = DataPath + name + ".dat";
		byte[] fileData = File.ReadAllBytes(path);
		AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(fileData);
		if(bundle == null)
		{
			return null;
		}
		bundle.name = name;
		_loadBundles.Add(name, bundle);
		return bundle;
	}

    /// <summary>
    /// Unload Ab
    /// </summary>
    /// <param name="bundle"></param>
    /// <param name="unloadAllLoadedObjects"></param>
    /// <param name="decRef"> ref count -1</param>
	public void UnloadBundle(AssetBundle bundle, bool unloadAllLoadedObjects = false, bool decRef = false)
	{
		if(bundle == null)
		{
			return;
		}
		
		if(decRef)
		{
			DecBundleRefCount(bundle.name);
		}
		
		// A nonzero count is only logged; the bundle is unloaded and taken out of the cache
		// anyway.
		int refcount = GetBundleRefCount(bundle.name);
		if(refcount != 0)
		{
			Console.error("UnLoad Bundle's Ref Count != 0");
		}
		bundle.Unload(unloadAllLoadedObjects);
		_loadBundles.Remove(bundle.name);
	}

	private delegate void HandleFinishDownload(WWW www);

	/// <summary>
	/// Runs by Invoke after each download attempt. Clearing the name lets Update start the next
	/// file, or retry the same one if it was not removed.
	/// </summary>
	void ContinueDownload()
	{
		mCurUpdateFile = string.Empty;
	}

	void DownloadFile(string res, int fileSize)
	{
		string url = mPackageUrl + res + ".dat";
		StartCoroutine(DownLoad(url, (WWW w)=>{
			string expectedMd5;
			// A failed request, a missing expected hash or a digest mismatch writes nothing and
			// keeps the entry, so the file is downloaded again.
			byte[] data = (w.isDone && w.error == null) ? www.bytes : null;
			if(data != null && mUpdateMd5.TryGetValue(res, out expectedMd5)
				&& GetMD5Hash(data, 0, data.Length) == expectedMd5)
			{
				string outfile = DataPath + "download/" + res + ".dat";
				string dir = Path.GetDirectoryName(outfile);
				if( !Directory.Exists( dir ))
				{
					Directory.CreateDirectory(dir);
				}
				File.WriteAllBytes(outfile, data);

				//移除已完成的任务
				mUpdateBundles.Remove(mCurUpdateFile);
				mUpdateMd5.Remove(mCurUpdateFile);
				mUpdateSize -= fileSize;
				if(mUpdateSize < 0)
				{
					mUpdateSize = 0;
				}
				// When the last file arrives, the client version becomes the server's. If
				// recovering, setting _copied makes Update re-read the lists and install the
				// downloads.
				if(mUpdateBundles.Count == 0)
				{
					mClientVersion = mServerVersion;

					//如果需要修复
					if(_recover)
					{	
						_copied = true;
					}
				}
			}
			// Retries come faster while recovering (0.1 s) than in normal background updating (1
			// s).
			Invoke("ContinueDownload", _recover?0.1f:1.0f);
		}));
	}

	/// <summary>
	/// Stores the request in the shared www field, waits for it and then hands it to the callback.
	/// </summary>
	IEnumerator DownLoad(string url, HandleFinishDownload finishFun)
	{
		www = new WWW(url);
		yield return www;
		if(finishFun != null)
		{		
			finishFun(www);
		}
	}

	/// <summary>
	/// Outside bundle mode the login scene always loads. In bundle mode it loads only when the
	/// login bundle is not yet open, so repeated calls do nothing.
	/// </summary>
	private void ShowLogin()
	{
		if(_loadFromBundle)
		{
			if(_loginBundle == null)
			{
				_loginBundle = LoadBundle("login");
				LoadLevel("login");
			}
		}
		else
		{
			LoadLevel("login");			
		}
	}
	
	// Update is called once per frame
	void Update () {
		// ExtractResource sets mCopying and counts its copies in mCopyCount; when they reach zero,
		// the extraction counts as done.
		if(mCopying && mCopyCount <= 0)
		{
			_copied = true;
			mCopying = false;
		}

		// Runs once the bundles are in place. It either finishes init, or starts UpdateFiles when
		// a fully downloaded newer list, or a repair, is waiting in download/.
		if(_copied && !_init)
		{
			LoadFileList();
			//文件损坏
			if(_recover)
			{
				_copied = false;
				ShowLogin();
			}
			string path = DataPath + "download/filelist.txt";
			//如果目录下有文件列表，读取，检查更新
			if( File.Exists(path))
            {
				string content = File.ReadAllText(path);
				LoadUpdateBundles(content);
				if(mUpdateBundles.Count == 0)
				{
					if(_recover || CompareVersion(mBundleVersion,mClientVersion) > 0)
					{
						_copied = false;
						StartCoroutine(UpdateFiles());
					}
					else
					{
						_init = true;
					}
				}
				else
				{
					// Some downloads are still unfinished, so the game starts on the installed
					// bundles. The version check later fetches the list again and resumes.
					mUpdateBundles.Clear();
					_init = true;
				}
			}
			else
			{
				_init = true;
			}
			
			// When recovery or UpdateFiles cleared _copied, _init is held false so the game does
			// not start until the files are installed.
			if(!_copied)
			{
				_init = false;
			}

		}

		if(_init && !ready)
		{
			//开始登陆
			ShowLogin();
			ready = true;
			// All fixed bundles open once at startup. The font bundle is kept only in
			// _loadBundles.
			if(_loadFromBundle)
			{
				_shareBundle = LoadBundle("share");
				_luaBundle = LoadBundle("lua");
				_prefabBundle = LoadBundle("prefab");
				_soundBundle = LoadBundle("sound");
				_configBundle = LoadBundle("config");
				_textureBundle = LoadBundle("texture");

				_atlasBundle = LoadBundle("atlas");
				LoadBundle("font");
			}
		}
		
		// While recovering, the version check runs before the game is ready, so missing bundles
		// can be downloaded.
		if(ready || _recover)
		{
			if(mVersionurl != string.Empty)
			{
					if(mUpdateBundles.Count == 0)
					{//不需要更新
						if( mVersionCheckCD > 0)
						{
							mVersionCheckCD -= RealTime.deltaTime;
						}
						else
						{
							mVersionCheckCD = VERSION_CHECK_CD;
							DownloadVersion();
						}
					}
					else
					{//搜集好了需要更新的文件，开始下载
						bool downloadSwitch = true;
						if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
						{//当使用手机网络的时候，如果文件大于3M则暂不下载
							// 3 * 1024 * 1024 = 3,145,728 bytes. Over a mobile data network,
							// updates larger than that are held back until another network is in
							// use.
							if(mUpdateSize > 3 * 1024 * 1024)
							{
								downloadSwitch = false;
							}
						}
						if(downloadSwitch && mCurUpdateFile == string.Empty)
						{
							int size = 0;
							// Takes whichever entry the dictionary lists first; only one download
							// runs at a time.
							foreach(KeyValuePair<string, int> fileName in mUpdateBundles)
							{
								mCurUpdateFile = fileName.Key;
								size = fileName.Value;
								break;
							}								
							DownloadFile(mCurUpdateFile, size);
						}
					}
			}
		}
		
		
	}
	
	int levelcount = 0;
	void OnLevelWasLoaded(int level)
	{
		// Post-increment means the first unload happens on the 12th scene load; after the reset to
		// 0, every 12th load unloads unused assets again.
		if(levelcount++ > 10)
		{
			Resources.UnloadUnusedAssets();
			levelcount = 0;
		}
	}

	/// <summary>
	/// Expects three "key=value" lines: server version, minimum version and package URL. In the
	/// URL, "platform" and "package" are replaced by the platform name and server version. A
	/// malformed response is ignored.
	/// </summary>
	void DownloadVersion()
	{
		StartCoroutine(DownLoad(mVersionurl, (WWW w)=>{
			bool success = false;
			if(w.isDone && w.error == null)
			{
				StringReader reader = new StringReader(w.text);
				try
				{
					string[] kvp = reader.ReadLine().Split('=');
					mServerVersion = kvp[1].Trim();
					kvp = reader.ReadLine().Split('=');
					mMinVersion = kvp[1].Trim();
					kvp = reader.ReadLine().Split('=');
					mPackageUrl = kvp[1].Trim().Replace("platform", mPlatform);
					mPackageUrl = mPackageUrl.Replace("package", mServerVersion);
					success = true;
				}
				catch(Exception)
				{	
				}
			}

			// A client below the minimum version downloads nothing. Otherwise the list is fetched
			// when the server is newer, or always during recovery.
			if(success && CompareVersion(mClientVersion, mMinVersion) >= 0)
			{
				if(_recover || CompareVersion(mServerVersion, mClientVersion) > 0)
				{
					DownloadFileList();
				}
			}
		}
		));
	}
	
	void DownloadFileList()
	{		
		string url = mPackageUrl + "filelist.txt";
		StartCoroutine(DownLoad(url, (WWW w)=>{
			if(w.isDone && w.error == null)
			{
				try
				{
				LoadUpdateBundles(www.text);
				}
				catch(Exception)
				{
				//content is invalid
				mUpdateBundles.Clear();
				mUpdateMd5.Clear();
				mNewFiles.Clear();
				mUpdateSize = 0;
				}
				// The list is saved only when something must be downloaded. At the next start,
				// Update re-reads it and installs the files once they are all present.
				if(mUpdateBundles.Count != 0)
				{
					//存储文件
					string dir = DataPath + "download";
					if( !Directory.Exists( dir ))
					{
						Directory.CreateDirectory(dir);
					}
					string outfile = dir + "/filelist.txt";
					File.WriteAllBytes(outfile,www.bytes);
				}
			}
		}));
	}
	
	void LateUpdate () {
		if(!ready)
		{
			return;
		}
	}

	/// <summary>
	/// 比较两个版本，如果版本相同，返回0，如果前面的版本大，返回1，如果后面的版本大返回-1
	/// </summary>
	/// <returns>The version.</returns>
	/// <param name="v1">V1.</param>
	/// <param name="v2">V2.</param>
	int CompareVersion(string v1, string v2)
	{
		string[] ver1 = v1.Split(new char[]{'.'});
		string[] ver2 = v2.Split(new char[]{'.'});

		int v2_0 = int.Parse(ver2[0]);
		int v2_1 = int.Parse(ver2[1]);
		int v1_0 = int.Parse(ver1[0]);
		int v1_1 = int.Parse(ver1[1]);

		if(v2_0 == v1_0 && v2_1 == v1_1)
		{
			return 0;
		}
		//first version is lower
		if(v2_0 > v1_0)
		{
			return -1;
		}
		if(v2_0 == v1_0)
		{
			if(v1_1 > v2_1)
			{
				return 1;
			}
			else
				return -1;
		}
		return 1;
	}
	
	/// <summary>
	/// Compares the installed list's version with the packaged one. If installed is equal or newer,
	/// the files are used as they are; otherwise, or when the packaged version can't be read,
	/// everything is extracted again.
	/// </summary>
	private IEnumerator CheckLocalVersion()
	{
		string filelistPath = DataPath + "filelist.txt";
		string[] linescur = File.ReadAllLines(filelistPath); 
		string contentVersion = null;
		if( Application.platform == RuntimePlatform.Android)
		{
			WWW www = new WWW(AppBundlePath + "filelist.txt");
			yield return www;
			if(www.isDone)
			{
				ByteReader reader = new ByteReader(www.bytes);
				contentVersion = reader.ReadLine();
			}
		}
		else
		{
			string[] linespkt = File.ReadAllLines(AppBundlePath + "filelist.txt");
			if( linespkt !=	null && linespkt.Length > 0 )
			{		
				contentVersion = linespkt[0]; 
			}			
		}
		
		if(contentVersion != null)
		{
			string _curversion = linescur[0];
			if (CompareVersion(_curversion, contentVersion) >= 0)
			{
				_copied = true;
			}
			else
			{
				StartCoroutine(ExtractResource());
			}
		}
		else
		{
			StartCoroutine(ExtractResource());	
		}
	}

	
	/// <summary>
	/// Installs downloaded bundles. The login bundle goes first so ShowLogin can show it, then the
	/// others one per frame. The downloaded list replaces the installed one last, and is then
	/// deleted so it is not installed twice.
	/// </summary>
	IEnumerator UpdateFiles()
	{
		foreach(string file in mNewFiles)
		{
			if(file == "login")
			{
				string infile = DataPath + "download/" + file + ".dat";
				string outfile =  DataPath + file + ".dat";
				File.Copy(infile, outfile, true);
				break;
			}
		}
		
		ShowLogin();
		
		yield return 0;
		
		foreach(string file in mNewFiles)
		{
			if(file == "login")
			{
				continue;
			}			
			string infile = DataPath + "download/" + file + ".dat";
			string outfile =  DataPath + file + ".dat";
			
			string dir = Path.GetDirectoryName( outfile );
			if( !Directory.Exists( dir ))
			{
				Directory.CreateDirectory(dir);
			}
			
			File.Copy(infile, outfile, true);
			yield return 0;
		}
		
		{
			string infile = DataPath + "download/filelist.txt";
			string outfile = DataPath + "filelist.txt";
			File.Copy(infile, outfile, true);
			File.Delete(infile);
			
			yield return 0;
		}
		LoadFileList();
		_copied = true;
		_init = true;
		
	}

	
	/// <summary>
	/// Reads only the bundle section of the installed list and reports false as soon as any
	/// bundle's .dat file is missing.
	/// </summary>
	bool IsCompleteRes()
	{
		{
			string path = DataPath + "filelist.txt";
			string[] lines = File.ReadAllLines(path); 
			int curline = 0;
			// Skips the version, target and URL lines; the resource count after the bundle count
			// is skipped the same way.
			curline = curline + 3;
			int bundleCount = int.Parse(lines[curline++]);
			curline++;
			string[] files = new string[bundleCount];
			for(int i = 0; i < bundleCount; i++)
			{
				string[] strs = lines[curline++].Split( new char[]{';'});
				if(!File.Exists(DataPath + strs[0] + ".dat"))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Entry point for startup. Outside bundle mode it shows login, copies the packaged game.db to
	/// game1.db if absent, and sets both flags so Update moves straight to ready.
	/// </summary>
	public void CheckExtractResource()
	{	
		if(_loadFromBundle)
		{
			string dataPath = DataPath;
			string filelistPath = dataPath + "filelist.txt";
			if(File.Exists(filelistPath))
			{
				if(IsCompleteRes())
				{
					StartCoroutine(CheckLocalVersion());
				}
				else
				{
					StartCoroutine(ExtractResource());
				}
			}
			else{
				StartCoroutine(ExtractResource());
			}	
		}
		else
		{
			LoadLevel("login");
			string dataPath = DataPath;
			if( !Directory.Exists(dataPath))
			{
				Directory.CreateDirectory(dataPath);
			}
			if(!File.Exists(DataPath + "game1.db"))
			{
				string infile = AppContentPath + "game.db";
				string outfile = DataPath + "game1.db";
				File.Copy(infile, outfile, true);
			}
			_copied = true;
			_init = true;
		}

	}
	
	//src, dst都为相对路径
	public IEnumerator CopyFile(string pathFrom, string src, string dst = null)
	{
		if(dst == null)
		{
			dst = src;
		}
		string infile = pathFrom + src; 
		string outfile =  DataPath + dst;
		string dir = Path.GetDirectoryName( outfile );
		if( !Directory.Exists( dir ))
		{
			Directory.CreateDirectory(dir);
		}
		
		if(Application.platform == RuntimePlatform.Android)
		{
			WWW www = new WWW(infile);
			yield return www;
			if(www.isDone)
			{
				File.WriteAllBytes(outfile, www.bytes);
			}
		}
		else
		{
			File.Copy(infile, outfile, true);
		}

		if(mCopyCount > 0)
		{
			mCopyCount = mCopyCount - 1;
		}
	}
	
	/// <summary>
	/// The login bundle and file list are copied first so login can show early. The remaining
	/// bundles and the two database copies then run at once, counted in mCopyCount for Update to
	/// wait on.
	/// </summary>
	IEnumerator ExtractResource()
	{
		string dataPath = DataPath;
		if( !Directory.Exists(dataPath))
		{
			Directory.CreateDirectory(dataPath);
		}

		yield return StartCoroutine(CopyFile(AppBundlePath, "login.dat") );
		ShowLogin();
		yield return StartCoroutine(CopyFile(AppBundlePath, "filelist.txt") );
		
		string filepath = DataPath + "filelist.txt";
		string[] lines = File.ReadAllLines(filepath); 
		int curline = 0;
		mClientVersion = lines[curline++];
		int.TryParse(lines[curline++], out mTarget);
		mVersionurl = (lines[curline++]).Replace("platform", mPlatform);
		int bundleCount = int.Parse(lines[curline++]);
		int rescount = int.Parse(lines[curline++]);
		string[] files = new string[bundleCount];
		for(int i = 0; i < bundleCount; i++)
		{
			string[] strs = lines[curline++].Split( new char[]{';'});
			files[i] = strs[0];
		}

		//copy files		
		mCopyCount = 0;
		mCopying = true;
		foreach(string item in files)
		{
			if(item == "login")
				continue;
			mCopyCount++;
			string file = item + ".dat";
			StartCoroutine(CopyFile(AppBundlePath, file) );
		}
		
		//拷贝数据库文件
		if(!File.Exists(DataPath + "game1.db"))
		{
			// Two copies are started, so the count goes up by two.
			mCopyCount += 2;
			StartCoroutine(CopyFile(AppContentPath, "game.db", "game1.db"));
			StartCoroutine(CopyFile(AppContentPath, "game.db", "game2.db"));
		}
	}	

	/// <summary>
	/// The config lines are "target=url"; the URL for this build's target number is returned.
	/// Reading stops at the first empty line, and a non-numeric key throws.
	/// </summary>
	public string GetUpdateURL()
	{
		TextAsset ta = inst.LoadConfig("data/downloadurl.txt");
		if(ta == null || ta.text == null || ta.text == string.Empty)
		{
			return string.Empty;
		}
		StringReader sr = new StringReader(ta.text);
		string s = sr.ReadLine();
		while(s != null && s != string.Empty)
		{
			string[] kvp = s.Split( new char[]{'='});
			int target = int.Parse(kvp[0].Trim());
			string downurl = kvp[1].Trim();
			if(target == mTarget)
			{
				return downurl;
			}
			s = sr.ReadLine();
		}
		return string.Empty;
	}
}

/*
 * Keeps asset bundles available on disk and in memory. VersionManager loads three JSON tables:
 * bundle md5 versions, the asset-to-bundle map and original sizes. CacheManager scans the cache
 * directory and maps each bundle file name to the md5 of its copy on disk, deleting files that no
 * longer match. BundleManager serves a bundle from its resident list, its frequency cache or the
 * disk cache, or else downloads it. Downloads are decompressed and written to disk on the thread
 * pool, and the Unity thread picks up finished writes in SecondUpdate to load them and raise
 * events. The cache scan reads VersionManager's tables, so scanning before they load deletes every
 * well-named cache file.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Concurrent;
using SevenZip.Compression.LZMA;
using System;
using System.Collections.Generic;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

public class VersionManager
{
    static VersionManager _instance;
    public static VersionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new VersionManager();
                if (_instance == null)
                    throw new ArgumentException("fail to create VersionManager");
            }
            return _instance;
        }
    }
    /// <summary>
    /// It is invoked without a null check, so a handler must be set before Init is called.
    /// </summary>
    public Action<bool> onVersionLoadFinished;
    public void Init()
    {
        LoadLocal();
    }

    Dictionary<string, string> newversionlist = new Dictionary<string, string>();
    AssetConfigData asset2Bundle = new AssetConfigData();
    public AssetConfigData Asset2Bundle { get { return asset2Bundle; } }
    Dictionary<string, long> orisizelist = new Dictionary<string, long>();
    Dictionary<string, long> compresssizelist = new Dictionary<string, long>();
    public Dictionary<string, string> Newversionlist { get { return newversionlist; } }
    void LoadLocal()
    {
        // The version list is read from the local bundle URL, and the asset map and size table
        // from the bundle URL. All three go in one batch and are parsed together when it finishes.
        LoaderBatch batch = LoaderManager.inst.PopBatch();
        batch.Add("BundleVersionList.json", NetApi.inst.BuildLocalBundleUrl("BundleVersionList.json"), null, false);
        batch.Add("assetsconfig.json", NetApi.inst.BuildBundleUrl("assetsconfig.json"), null, false);
        batch.Add("bundleorigincapcity.json", NetApi.inst.BuildBundleUrl("bundleorigincapcity.json"), null, false);
        batch.finishedEvent += OnLoadLocal;
        LoaderManager.inst.Add(batch); 
    }
    void OnLoadLocal(LoaderBatch batch)
    {
        batch.finishedEvent -= OnLoadLocal;

        LoaderInfo info = batch.GetResultInfo("BundleVersionList.json");
        if (info != null && info.ResData != null){
            string str = Utils.ByteArray2String(info.ResData);
            newversionlist = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, string>>(str);
        }

        info = batch.GetResultInfo("assetsconfig.json");
        if (info != null && info.ResData != null)
        {
            string str = Utils.ByteArray2String(info.ResData);
            asset2Bundle = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<AssetConfigData>(str);
            // Success depends only on the asset map. The size table is parsed after this callback
            // returns, so handlers running inside it still see the previous size list.
            onVersionLoadFinished(true);
        }
        else {
            onVersionLoadFinished(false);
        }

        info = batch.GetResultInfo("bundleorigincapcity.json");
        if (info != null && info.ResData != null) {
            string str = Utils.ByteArray2String(info.ResData);
            orisizelist = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, long>>(str);
        }
    }
    /// <summary>
    /// The type argument isn't consulted; lookup is by name only, and an unknown name yields null.
    /// </summary>
    public string GetVersion(string name, VersionType type)
    {
        if (name == null)
            return null;
        string version;
        newversionlist.TryGetValue(name, out version);
        return version;
    }

    /// <summary>
    /// An unknown name gives 0, which CacheManager.Init treats as a size mismatch for any file it
    /// keeps checking.
    /// </summary>
    public long GetOriginalSize(string name)
    {
        if (name == null)
            return 0;
        long size;
        orisizelist.TryGetValue(name, out size);
        return size;
    }

    public long GetCompressSize(string name)
    {
        if (name == null)
            return 0;
        long size;
        compresssizelist.TryGetValue(name, out size);
        return size;
    }
}

public class VersionListData
{
    public Dictionary<string, long> map;
    public Dictionary<string, long> disk;
    public Dictionary<string, long> mem;
}

public class AssetConfigData
{
    public Dictionary<string, string> map;
}

public class CacheManager
{
    static CacheManager _instance;
    public static CacheManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CacheManager();
                if (_instance == null)
                    throw new ArgumentException("lost of cache manager");
                _instance.Init();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Keys are bundle file names such as ui_main.assetbundle. Values are the md5 of the copy on
    /// disk, which IsCached compares with the current version list.
    /// </summary>
    ConcurrentDictionary<string, string> cacheMap = new ConcurrentDictionary<string, string>();

    System.Threading.ReaderWriterLockSlim cacheLock = new System.Threading.ReaderWriterLockSlim();

    public void Init()
    {
        // When assets aren't loaded from bundles, the directory isn't scanned and the map starts
        // empty.
        if (!AssetManager.IsLoadAssetFromBundle)
            return;

        cacheMap.Clear();

        if (Directory.Exists(AssetConfig.BundleCacheDir))
        {
            DirectoryInfo direct = new DirectoryInfo(AssetConfig.BundleCacheDir);
            FileInfo[] files = direct.GetFiles();

            foreach (FileInfo one in files)
            {
                // Cache files are named md5=bundlefile. For example, a1b2=ui_main.assetbundle
                // splits into md5 a1b2 and name ui_main.assetbundle. Names without exactly one '='
                // are left on disk untouched.
                string[] cachename = one.Name.Split('=');
                if (cachename.Length != 2)
                    continue;

                // Files under 10 bytes are deleted as unusable before any version lookup.
                if (one.Length < 10)
                {
                    one.Delete();
                    continue;
                }

                string name = cachename[1];
                string md5 = cachename[0];

                string version = VersionManager.Instance.GetVersion(name, VersionType.Bundle);
                long size = VersionManager.Instance.GetOriginalSize(name);
                // A file is kept only if the version list still gives this md5 and its length
                // equals the recorded original size. With no size entry the size is 0, so the file
                // is deleted.
                if (version == null || version.CompareTo(md5) != 0 || size != one.Length)
                {
                    one.Delete();
                    continue;
                }
                cacheMap.TryAdd(name, md5);
            }
        }
        else
        {
            Directory.CreateDirectory(AssetConfig.BundleCacheDir);
        }
    }

    class States {
        public System.IO.FileStream fs;
        public byte[] content;
        public string md5;
        public string path;
        public string filename;
    }

    /// <summary>
    /// Writes asynchronously. The file enters the cache map only once WriteCallback finishes, so
    /// IsCached stays false while the write is in flight. The stream's buffer size is the length of
    /// the whole content.
    /// </summary>
    public void WriteToCache(string bundlename, byte[] bytes)
    {
        string filename = bundlename + ".assetbundle";
        string md5 = VersionManager.Instance.GetVersion(filename, VersionType.Bundle);

        string fullname = BundleManager.Instance.GetFullBundleName(bundlename);
        string path = NetApi.inst.BuildLocalBundlePath(fullname);

        AsyncCallback callback = new AsyncCallback(WriteCallback);
        FileStream fs = new FileStream(path, FileMode.Create,
                FileAccess.Write, FileShare.None, bytes.Length, true);

        States states = new States();
        states.fs = fs;
        states.content = bytes;
        states.md5 = md5;
        states.path = path;
        states.filename = filename;

        fs.BeginWrite(bytes, 0, bytes.Length, callback, states);
    }

    public void WriteCallback(IAsyncResult asyncResult)
    {
        States states = (States)asyncResult.AsyncState;

        FileStream fs = states.fs;
        fs.EndWrite(asyncResult);

        fs.Close();
        fs = null;
        // This runs on whichever thread completes the write. cacheMap is a ConcurrentDictionary,
        // so this update and lookups from the Unity thread can overlap.
        Add2CacheMap(states.filename, states.md5);
    }

    public void Add2CacheMap(string filename, string md5)
    {
        // Overwrites any older md5 for the same file name, so the map tracks the latest copy
        // written.
        if (cacheMap.ContainsKey(filename))
        {
            cacheMap[filename] = md5;
        }
        else
        {
            cacheMap.TryAdd(filename, md5);
        }
    }
    /// <summary>
    /// True only when the recorded md5 equals the requested version; a cached copy of an older
    /// version counts as missing.
    /// </summary>
    public bool IsCached(string bundlename, string version)
    {
        if (!cacheMap.ContainsKey(bundlename))
            return false;

        string cacheversion = cacheMap[bundlename];
        if (cacheversion == version){
            return true;
        }

        return false;
    }
    /// <summary>
    /// Clearing the instance makes the next Instance access build a new manager and rescan the
    /// cache.
    /// </summary>
    public void Dispose()
    {
        cacheMap.Clear();
        _instance = null;
    }
}
///record bundle content download from server and unzip the file to local
public class BundleManager : MonoBehaviour
{
    /// <summary>
    /// Capacity passed to the frequency cache of loaded bundles.
    /// </summary>
    const int cachesize = 50;

    class States
    {
        public string bundlename;
        public byte[] content;
        public LoadType type;
    }
    /// <summary>
    /// Hands work from a worker thread to the Unity thread. lt says what to do once the bundle file
    /// is written; sts marks that SecondUpdate has already handled it.
    /// </summary>
    class UnzipRecord
    {
        public LoadType lt;
        public bool sts;
    }
    public enum LoadType
    {
        Load,//load bundle for normal usage
        Cache,//cache for preloading
    }
    static BundleManager _instance;
    public static BundleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BundleManager>();
                if (null == _instance)
                    throw new System.ArgumentException("BundleManager hasn't been created yet.");
            }
            return _instance;
        }
    }

    public Action<LoadingBundle> onBundleLoadFinished;
    public Action<string,bool> onBundleLoaded;
    public Action<string, LoaderBatch> onBundleBeginToDownload;

    public Dictionary<string, long> bundleSize = new Dictionary<string, long>();

    FrequencyCache<AssetBundle> abCache = null;
    /// <summary>
    /// Created lazily here with a plain unload callback; Start replaces the instance with one whose
    /// callback throws on null. Unload(false) frees the bundle but keeps assets already loaded from
    /// it.
    /// </summary>
    public FrequencyCache<AssetBundle> AbCache
    {
        get
        {
            if (abCache == null)
                abCache = new FrequencyCache<AssetBundle>(cachesize, ab => ab.Unload(false));
            return abCache;
        }
    }

    /// <summary>
    /// Holds bundle names without the md5 prefix or the .assetbundle suffix for bundles being
    /// fetched, so duplicate requests are dropped.
    /// </summary>
    public HashSet<string> updatingBundle = new HashSet<string>();
    ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
    ConcurrentDictionary<string, UnzipRecord> upzipMark = new ConcurrentDictionary<string, UnzipRecord>();

    /// <summary>
    /// Lookup order: resident bundles from LoadBasicBundle first, which are not added to the
    /// frequency cache again. Then the frequency cache, then the disk cache when its md5 matches
    /// the version list, and only then a download. Disk loads finish synchronously; downloads
    /// finish later through PostprocessBundle and SecondUpdate.
    /// </summary>
    public void LoadBundle(string bundlename)
    {
        AssetBundle ab = Instance.Ablist.Find((AssetBundle bundle) => { return bundle.name == bundlename; });
        if (null != ab)
        {
            LoadBundleFinish(bundlename,ab,false);
            return;
        }

        abCache.TryGetObject(bundlename, out ab);
        if (null != ab)
        {
            LoadBundleFinish(bundlename, ab);
            return;
        }

        if (CheckVersionList(bundlename))
        {
            ab = LoadBundleFromLocal(bundlename);
            if (null == ab)
                return;
            LoadBundleFinish(bundlename, ab);
            if(onBundleLoaded != null)
                onBundleLoaded(bundlename, true);
        }
        else
        {
            string filename = bundlename + ".assetbundle";
            // A bundle already being fetched is not requested again; callers hear about it only
            // through the events of the first request.
            if (CheckIfUpdating(filename))
                return;

            LoaderBatch batch = LoaderManager.inst.PopBatch();
            batch.AddAsset(filename, NetApi.inst.BuildBundleUrl(filename), null, true);
            batch.finishedEvent += (LoaderBatch b) => {
                LoaderInfo info = b.GetResultInfo(filename);
                if (info != null && info.ResData != null)
                {
                    States state = new States();
                    state.bundlename = bundlename;
                    state.content = info.ResData;
                    state.type = LoadType.Load;
                    // Decompression and file writing run on the thread pool; the result returns to
                    // the Unity thread through upzipMark.
                    System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(PostprocessBundleUseMultiThreads), state);
                }
                else 
                {
                    updatingBundle.Remove(bundlename);
                    if (onBundleLoaded != null)
                        onBundleLoaded(filename, false);
                }
            };
            LoaderManager.inst.Add(batch);
        }
    }
    //preloadresource
    public void CacheBundle(string bundlename)
    {
        // Preloading only writes the bundle to disk. It first tries a copy shipped in
        // StreamingAssets under its md5-prefixed name and falls back to the server when that
        // request yields no data. A bundle already cached is reported at once under its bare name.
        if (!CheckVersionList(bundlename))
        {
            string filename = bundlename + ".assetbundle";
            string fullname = GetFullBundleName(bundlename);
            // Unlike LoadBundle, this passes the md5-prefixed name. CheckIfUpdating strips both
            // the prefix and the suffix, so both paths share one in-flight entry.
            if (CheckIfUpdating(fullname))
                return;
            string path = NetApi.inst.BuildLocalBundlePath(fullname);

            LoaderBatch batch = LoaderManager.inst.PopBatch();
            batch.AddAsset(filename, NetApi.inst.BuildStreamingAssetsCacheUrl(fullname), null, false);
            batch.finishedEvent += (LoaderBatch b) => {
                LoaderInfo info = b.GetResultInfo(filename);
                if (info != null)
                {
                    if (info.ResData != null)
                    {
                        States state = new States();
                        state.bundlename = bundlename;
                        state.content = info.ResData;
                        state.type = LoadType.Cache;
                        System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(PostprocessBundleUseMultiThreads), state);
                    }
                    else
                    {
                        LoaderBatch downloadbatch = LoaderManager.inst.PopBatch();
                        downloadbatch.AddAsset(filename, NetApi.inst.BuildBundleUrl(filename), null, false);
                        downloadbatch.finishedEvent += (LoaderBatch downloadb) =>
                        {
                            LoaderInfo downloadloader = downloadb.GetResultInfo(filename);
                            if (downloadloader != null && downloadloader.ResData != null)
                            {
                                States downloadstate = new States();
                                downloadstate.bundlename = bundlename;
                                downloadstate.content = downloadloader.ResData;
                                downloadstate.type = LoadType.Cache;
                                System.Threading.ThreadPool.QueueUserWorkItem(
                                    new WaitCallback(PostprocessBundleUseMultiThreads), downloadstate);
                            }
                            else
                            {
                                updatingBundle.Remove(bundlename);
                                if (onBundleLoaded != null)
                                    onBundleLoaded(filename, false);
                            }
                        };
                        
                        LoaderManager.inst.Add(downloadbatch);
                        if (onBundleBeginToDownload != null)
                        {
                            onBundleBeginToDownload(bundlename, downloadbatch);
                        }
                    }
                }
                else
                {
                    updatingBundle.Remove(bundlename);
                    if (onBundleLoaded != null)
                        onBundleLoaded(filename, false);
                }
            };
            
            LoaderManager.inst.Add(batch);
            if (onBundleBeginToDownload != null)
            {
                onBundleBeginToDownload(bundlename, batch);
            }
        }
        else
        {
            if (onBundleLoaded != null)
                onBundleLoaded(bundlename, true);
        }
    }
    bool CheckIfUpdating(string filename)
    {
        string realname = filename;
        // Example: a1b2=ui_main.assetbundle becomes ui_main.assetbundle and then ui_main. Returns
        // false and registers the name when it wasn't already in flight.
        if (filename.Contains('='.ToString())){
            string[] strary = filename.Split('=');
            realname = strary[1];
        }
        string name = realname.Replace(".assetbundle", string.Empty);
        if (updatingBundle.Contains(name)){
            return true;
        }
        updatingBundle.Add(name);
        return false;
    }
    IEnumerator PostprocessBundleUseCoroutine(string bundlename, byte[] binary,LoadType type)
    {
        PostprocessBundle(bundlename, binary,type);
        yield return null;
    }

    void PostprocessBundleUseMultiThreads(System.Object sts)
    {
        States state = (States)sts;
        PostprocessBundle(state.bundlename, state.content, state.type);
    }

    bool needrestart = false;

    /// <summary>
    /// Runs on a thread-pool worker. Writes the downloaded bytes to md5=bundle.assetbundle in the
    /// local bundle directory, decompressing first when AssetConfig.USE_COMPRESS is set. It then
    /// records the file in CacheManager and queues an UnzipRecord for SecondUpdate. Opening the
    /// bundle in Unity is left to the main thread.
    /// </summary>
    void PostprocessBundle(string bundlename, byte[] binary , LoadType type)
    {
        byte[] bytes = binary;
        string filename = bundlename + ".assetbundle";
        //获取改ab对应的md5码，向服务器请求的文件名为md5=bundlename
        string md5 = VersionManager.Instance.GetVersion(filename, VersionType.Bundle);
        //设置cache文件名，md5=bundlename
        string fullname = GetFullBundleName(bundlename);
        string path = NetApi.inst.BuildLocalBundlePath(fullname);
        var inStream = new MemoryStream(bytes);
        // The file is created before the branch; both paths write into it before the record is
        // queued.
        var fileStream = new FileStream(path, FileMode.Create);

        if (AssetConfig.USE_COMPRESS)
        {
            // decompress assetbundle
            Decoder ldecoder = new Decoder();
            // LZMA alone layout: 5 property bytes, then an 8-byte uncompressed length read in the
            // platform's byte order, then the compressed stream.
            byte[] properties = new byte[5];
            inStream.Read(properties, 0, 5);

            byte[] fileLengthBytes = new byte[8];
            inStream.Read(fileLengthBytes, 0, 8);
            Int64 fileLength = BitConverter.ToInt64(fileLengthBytes, 0);

            ldecoder.SetDecoderProperties(properties);

            bool corrupt = false;
            try
            {
                // An IOException sets needrestart, and SecondUpdate then quits the game with an
                // insufficient-space message. Any other exception marks the data corrupt, and its
                // partial file is deleted instead of recorded.
                ldecoder.Code(inStream, fileStream, inStream.Length, fileLength, null);
                fileStream.Flush();
            }
            catch (IOException)
            {
                needrestart = true;
            }
            catch (Exception)
            {
                corrupt = true;
            }

            fileStream.Close();
            inStream.Close();

            if (corrupt)
                File.Delete(path);
            else
                CacheManager.Instance.Add2CacheMap(filename, md5);
        }
        else
        {
            try
            {
                fileStream.Write(bytes, 0, bytes.Length);
                fileStream.Flush();
            }
            catch (IOException)
            {
                needrestart = true;
            }
            fileStream.Close();
            inStream.Close();
            CacheManager.Instance.Add2CacheMap(filename, md5);
        }

        // The record is queued whatever the outcome of the write, so the Unity thread still runs
        // AfterUpzipFinished for this bundle.
        UnzipRecord record = new UnzipRecord();
        record.lt = type;
        record.sts = false;
        bool isok = upzipMark.TryAdd(bundlename, record);
        if (!isok)
        {
            upzipMark.TryAdd(bundlename, record);
        }
    }

    /// <summary>
    /// Bundles loaded by LoadBasicBundle stay resident here until Dispose unloads them along with
    /// their assets.
    /// </summary>
    List<AssetBundle> ablist = new List<AssetBundle>();
    public List<AssetBundle> Ablist { get { return ablist; } }
    //基础文件和资源文件
    public void LoadBasicBundle(string bundlename)
    {
        // Only bundles already on disk with a matching md5 are loaded; a bundle already in the
        // list by name is skipped.
        if (CheckVersionList(bundlename))
        {
            foreach (AssetBundle bundle in ablist)
            {
                if (bundle.name == bundlename)
                {
                    return;
                }
            }

            AssetBundle ab = LoadBundleFromLocal(bundlename);
            if (null == ab)
                return;
            ablist.Add(ab);
        }
    }

    /// <summary>
    /// Checks the frequency cache first, then opens the md5-prefixed file synchronously. If Unity
    /// can't open the file, it is deleted, the game is restarted through NetWorkDetector, and the
    /// caller gets null.
    /// </summary>
    public AssetBundle LoadBundleFromLocal(string bundlename)
    {
        AssetBundle bundle;
        abCache.TryGetObject(bundlename, out bundle);
        if (null != bundle)
            return bundle;
        string fullname = GetFullBundleName(bundlename);
        string localpath = NetApi.inst.BuildLocalBundlePath(fullname);
        bundle = AssetBundle.CreateFromFile(localpath);
        if (null == bundle)
        {
            FileInfo one = new FileInfo(localpath);
            one.Delete();

            D.error("[Bundle] Create from File fail " + bundlename);
            NetWorkDetector.Instance.RestartGame();

            return null;
        }
        bundle.name = bundlename;
        return bundle;
    }

    IEnumerator GetBundleFromMemory(string bundlename,byte[] binary)
    {
        var createReq = AssetBundle.CreateFromMemory(binary);
        yield return createReq;

        AssetBundle bundle = createReq.assetBundle;
        if (null == bundle)
            throw new System.ArgumentException("load bundle from remote failed " + bundlename);

        LoadBundleFinish(bundlename, bundle);
    }

    /// <summary>
    /// needRecord is false for resident bundles so the frequency cache doesn't also hold them.
    /// onBundleLoaded here receives the name with .assetbundle appended.
    /// </summary>
    void LoadBundleFinish(string bundlename,AssetBundle ab,bool needRecord = true)
    {
        LoadingBundle one = new LoadingBundle();
        one.name = bundlename;
        one.ab = ab;
        if (onBundleLoadFinished != null)
            onBundleLoadFinished(one);
        if (onBundleLoaded != null)
            onBundleLoaded(bundlename + ".assetbundle", true);
        if(needRecord)
             abCache.AddObject(bundlename, ab);
    }

    /// <summary>
    /// True only when the disk copy's md5 equals the current version from the version list.
    /// </summary>
    bool CheckVersionList(string bundlename)
    {
        string filename = bundlename + ".assetbundle";
        string md5 = VersionManager.Instance.GetVersion(filename, VersionType.Bundle);
        bool iscached = CacheManager.Instance.IsCached(filename, md5);
        return iscached;
    }

    /// <summary>
    /// Example: ui_main with version a1b2 gives a1b2=ui_main.assetbundle. With no version known,
    /// the result is =ui_main.assetbundle.
    /// </summary>
    public string GetFullBundleName(string path)
    {
        string realname = path + ".assetbundle";
        string version = VersionManager.Instance.GetVersion(realname, VersionType.Bundle);
        realname = version + '=' + realname;
        return realname;
    }
    void Start()
    {
        _instance = this;
        // Replaces any cache that AbCache created lazily; this callback unloads a bundle and
        // throws when handed null.
        abCache = new FrequencyCache<AssetBundle>(
            cachesize, ab => 
            {
                if (null != ab)
                { ab.Unload(false); }
                else
                { throw new ArgumentException("something wrong happend!!!"); }
                 
            });
        // SecondUpdate runs off the Oscillator's secondEvent; Dispose removes this subscription.
        Oscillator.Instance.secondEvent += SecondUpdate;
    }

    bool hasrestart = true;
    /// <summary>
    /// Runs on the Unity thread each time secondEvent fires. hasrestart ensures the quit dialog is
    /// shown at most once. Each queued record is handled once and marked, not removed, so upzipMark
    /// keeps its entries until ClearUnzipMarkCollection.
    /// </summary>
    private void SecondUpdate(int obj)
    {
        if (needrestart && hasrestart)
        {
            hasrestart = false;
            string title = I2.Loc.ScriptLocalization.Get("insufficient_space_title");
            string text = I2.Loc.ScriptLocalization.Get("insufficient_space_description");
            NetWorkDetector.Instance.QuitGame(title, text);
        }

        if (upzipMark.Count == 0)
            return;
        // Setting sts inside the loop changes only the record object, not the dictionary being
        // enumerated.
        foreach (var item in upzipMark)
        {
            if (!item.Value.sts)
            {
                AfterUpzipFinished(item.Key,item.Value.lt);
                item.Value.sts = true;
            }
        }
    }

    void Update()
    {
    }

    public void ClearUnzipMarkCollection()
    {
        upzipMark.Clear();
    }

    /// <summary>
    /// Clears the in-flight mark first. For Load it opens the freshly written file and finishes
    /// like a disk load; for Cache it only reports the file name as loaded.
    /// </summary>
    void AfterUpzipFinished(string bundlename, LoadType type) { 
        if(updatingBundle.Contains(bundlename))
            updatingBundle.Remove(bundlename);
        if (type == LoadType.Load)
        {
            AssetBundle ab = LoadBundleFromLocal(bundlename);
            if (null == ab)
                return;
            LoadBundleFinish(bundlename,ab);
        }
        else if (type == LoadType.Cache)
        {
            if (onBundleLoaded != null)
                onBundleLoaded(bundlename + ".assetbundle", true);
        }
    }

    /// <summary>
    /// Unload(true) also destroys assets loaded from the resident bundles. Bundles in the frequency
    /// cache and entries in upzipMark are not touched here.
    /// </summary>
    public void Dispose()
    {
        foreach (var ab in ablist)
        {
            ab.Unload(true);
        }
        ablist.Clear();

        Oscillator.Instance.secondEvent -= SecondUpdate;
        _instance = null;
    }
}

// Stand-in for Akavache (no registry serves it): the key-value object cache the app stores its
// user, vehicles, cards, permits and settings in, kept on disk in a folder named by ApplicationName.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache
    {
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateAll();
        IObservable<Unit> Flush();
    }

    public static class BlobCache
    {
        static IBlobCache _userAccount;

        public static string ApplicationName { get; set; }

        /// <summary>
        /// Opened on first use, in LocalApplicationData/ApplicationName.
        /// </summary>
        public static IBlobCache UserAccount => _userAccount ??= new DiskBlobCache(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            ApplicationName ?? "Akavache", "UserAccount.json"));
    }

    /// <summary>
    /// Each entry keeps the type name of the object stored, so GetAllObjects returns every object of
    /// one type whatever its key.
    /// </summary>
    public class DiskBlobCache : IBlobCache
    {
        class Entry
        {
            public string Type { get; set; }
            public string Json { get; set; }
        }

        readonly string _path;
        readonly Dictionary<string, Entry> _entries;

        public DiskBlobCache(string path)
        {
            _path = path;
            _entries = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(path))
                : new Dictionary<string, Entry>();
        }

        internal IObservable<Unit> Insert(string key, Type type, string json) => Change(() => _entries[key] = new Entry { Type = type.FullName, Json = json });

        internal string Get(string key, Type type)
        {
            lock (_entries)
            {
                if (_entries.TryGetValue(key, out var entry) && entry.Type == type.FullName)
                    return entry.Json;
            }
            throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
        }

        internal List<string> GetAll(Type type)
        {
            lock (_entries)
                return _entries.Values.Where(x => x.Type == type.FullName).Select(x => x.Json).ToList();
        }

        public IObservable<Unit> Invalidate(string key) => Change(() => _entries.Remove(key));

        public IObservable<Unit> InvalidateAll() => Change(_entries.Clear);

        public IObservable<Unit> Flush() => Observable.Return(Unit.Default);

        IObservable<Unit> Change(Action change)
        {
            return Observable.Start(() =>
            {
                lock (_entries)
                {
                    change();
                    Directory.CreateDirectory(Path.GetDirectoryName(_path));
                    File.WriteAllText(_path, JsonConvert.SerializeObject(_entries));
                }
            });
        }
    }

    public static class BlobCacheExtensions
    {
        static DiskBlobCache Disk(IBlobCache cache) => (DiskBlobCache)cache;

        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value) =>
            Disk(cache).Insert(key, typeof(T), JsonConvert.SerializeObject(value));

        /// <summary>
        /// Fails with KeyNotFoundException when nothing of that type is stored under the key.
        /// </summary>
        public static IObservable<T> GetObject<T>(this IBlobCache cache, string key) =>
            Observable.Start(() => JsonConvert.DeserializeObject<T>(Disk(cache).Get(key, typeof(T))));

        public static IObservable<IEnumerable<T>> GetAllObjects<T>(this IBlobCache cache) =>
            Observable.Start(() => Disk(cache).GetAll(typeof(T)).Select(JsonConvert.DeserializeObject<T>).ToList().AsEnumerable());
    }
}

/*
 * Keeps a dictionary in memory and mirrors it to a BSON file in isolated storage. The constructor
 * opens the file, reads any saved dictionary, and keeps the stream and writer open for the
 * object's lifetime. Every mutating call changes the map under a lock on the instance and then
 * calls Commit, which truncates the file and rewrites the whole dictionary. Reads go straight to
 * the in-memory map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;

namespace LannoTo.Collections
{
    public class PersistentDictionary<TKey, TValue> : IEnumerable
    {
        private Dictionary<TKey, TValue> data;

        private Stream stream;
        private BsonWriter writer;
        JsonSerializer jsonSerializer = new JsonSerializer();
        protected bool async;

        public TValue this[TKey index] {
            get {
                // A missing key throws KeyNotFoundException, as with Dictionary.
                return this.data [index];
            }
            set { 
                lock(this){
                    this.data [index] = value;
                }
                Commit ();
            }
        }

        Action saveAction;

        public PersistentDictionary(string filename) 
        {
            // Shared save routine: rewind, truncate to zero, serialize the full map, then flush.
            // It holds the same lock as the mutations, so a write never sees a map halfway through
            // a change.
            saveAction = () => {
                lock(this){

                    stream.Seek(0, SeekOrigin.Begin);
                    stream.SetLength(0);
                    jsonSerializer.Serialize(writer, data);
                    writer.Flush();
                }
            };
            var userStore = IsolatedStorageFile.GetUserStoreForApplication();
            stream = userStore.OpenFile(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            writer = new BsonWriter(stream);
            BsonReader binaryReader = new BsonReader(stream);

            data = jsonSerializer.Deserialize<Dictionary<TKey,TValue>>(binaryReader);

            // If deserialization gives null, start from an empty map.
            if(data == null)
            {
                data = new Dictionary<TKey, TValue>();
            }

            async = true;
        }

        public bool Async{
            get{ return async;}
            set{ async = value;}
        }

        /// <summary>
        /// Inserts or overwrites: an existing key is replaced, never rejected, and both paths
        /// commit.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            if (data.ContainsKey(key))
            {
                lock(this){

                    data[key] = value;
                }
                Commit();
                return;
            }

            lock(this){

                data[key] = value;
            }
            Commit();
        }

        public int Count
        {
            get { return this.data.Count; }
        }

        public bool ContainsKey(TKey key)
        {
            return this.data.ContainsKey(key);
        }

        public bool ContainsValue(TValue value)
        {
            return this.data.ContainsValue(value);
        }

        public void Remove(TKey key)
        {
            lock(this){
                this.data.Remove(key);
            }
            Commit();
        }

        /// <summary>
        /// Keys, Values and AsDictionary return copies, so changing them touches neither the stored
        /// map nor the file.
        /// </summary>
        public List<TKey> Keys()
        {
            return this.data.Keys.ToList();
        }

        public List<TValue> Values()
        {
            return this.data.Values.ToList();
        }

        public void Clear()
        {
            lock(this){
                this.data.Clear();
            }
            this.Commit();
        }

        public IEnumerator GetEnumerator ()
        {
            return this.data.GetEnumerator ();
        }

        public Dictionary<TKey, TValue> AsDictionary()
        {
            return new Dictionary<TKey, TValue>(data);
        }

        protected void Commit()
        {
            if(async){
                // Parallel.Invoke returns only after the save action finishes, so Commit returns
                // after the write in both modes.
                Parallel.Invoke(new Action[]{saveAction});
                return;
            }
            lock(this){
                stream.Seek(0, SeekOrigin.Begin);
                stream.SetLength(0);
                jsonSerializer.Serialize(writer, data);
                writer.Flush();
            }
        }
    }
}

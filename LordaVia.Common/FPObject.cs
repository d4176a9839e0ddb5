/*
 * Provides a string-keyed property bag reached through a string indexer, dictionary-style methods
 * and C# dynamic member access. It can be filled from JSON text or from key=value pairs split on
 * ";" or "|". It prints itself back as JSON or as joined pairs, depending on a flag set at
 * construction. ToModel converts the bag to a typed object through a JSON round trip, and
 * ISerializable support saves and restores only the properties.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.Serialization;
using System.Collections;
using System.Linq;

namespace LordaVia.Common
{
    public class FPObject : DynamicObject, ISerializable
    {
        /// <summary>
        /// The only property storage; the indexer, dynamic access, Join and serialization all read
        /// and write this one dictionary.
        /// </summary>
        private Dictionary<string, object> _properties = new Dictionary<string, object>();
        private string m_name = string.Empty;
        private string m_identity = string.Empty;
        /// <summary>
        /// Chooses the ToString format: JSON when true, ";"-joined pairs when false.
        /// </summary>
        private bool m_isjson = true;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { set { m_name = value; } get { return m_name; } }
        /// <summary>
        /// 标识列名
        /// </summary>
        public string Identity { set { m_identity = value; } get { return m_identity; } }

        public FPObject()
        {

        }

        /// <summary>
        /// 以fpstr初始化FPObject，格式:{"属性1": "值","属性2": "值"}或属性1=值;属性2=值
        /// </summary>
        /// <param name="fpstr"></param>
        public FPObject(string fpstr)
        {
            // Only text starting with { and ending with } is parsed as JSON; anything else goes to
            // the pair parser, and an empty string leaves no properties. Example: "a=1;b:2" gives
            // keys a and b with string values "1" and "2".
            if (fpstr.StartsWith("{") && fpstr.EndsWith("}"))
            {
                m_isjson = true;
                _properties = FPJson.ToObject<Dictionary<string, object>>(fpstr);
            }
            else
            {
                m_isjson = false;
                if (fpstr.IsNotNullOrEmpty())
                {
                    foreach (string pair in fpstr.ToArray(new string[] { ";", "|" }))
                    {
                        string key = pair.ToArray(new string[] { "=", ":" }, 2)[0];
                        string value = pair.ToArray(new string[] { "=", ":" }, 2)[1];
                        // A repeated key overwrites the earlier value, so the last pair wins.
                        _properties[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// 以fpstr初始化FPObject，isjson为true 格式:{"属性1": "值","属性2": "值"}
        /// </summary>
        /// <param name="fpstr"></param>
        /// <param name="isjson"></param>
        public FPObject(string fpstr, bool isjson)
        {
            // The flag comes from the argument, not from the format, so JSON input built with
            // isjson false prints back as joined pairs.
            m_isjson = isjson;
            if (fpstr.StartsWith("{") && fpstr.EndsWith("}"))
            {
                _properties = FPJson.ToObject<Dictionary<string, object>>(fpstr);
            }
            else
            {
                if (fpstr.IsNotNullOrEmpty())
                {
                    foreach (string pair in fpstr.ToArray(new string[] { ";", "|" }))
                    {
                        string key = pair.ToArray(new string[] { "=", ":" }, 2)[0];
                        string value = pair.ToArray(new string[] { "=", ":" }, 2)[1];
                        _properties[key] = value;
                    }
                }
            }
        }

        public object this[string key]
        {
            get
            {
                // Missing keys do not throw: the Identity key reads as 0, any other key as an
                // empty string. With Identity "id" and nothing stored under it, this["id"] is 0
                // and this["x"] is "".
                if (!_properties.ContainsKey(key))
                {
                    if (key == Identity)
                    {
                        return 0;
                    }
                    return "";
                }
                return _properties[key];
            }
            set
            {
                _properties[key] = value;
            }
        }

        public int Count
        {
            get { return _properties.Count; }
        }

        public IEnumerable<string> Keys
        {
            get { return _properties.Keys; }
        }

        public IEnumerable<object> Values
        {
            get { return _properties.Values; }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made through it alter this object.
        /// </summary>
        public Dictionary<string, object> Distinct
        {
            get { return _properties; }
        }

        public bool ContainsKey(string key)
        {
            return _properties.ContainsKey(key);
        }

        public bool ContainsValue(string value)
        {
            return _properties.ContainsValue(value);
        }

        public bool Remove(string key)
        {
            return _properties.Remove(key);
        }

        public void RemoveAll()
        {
            _properties.Clear();
        }

        public string Join()
        {
            return Join(";");
        }

        /// <summary>
        /// 将属性拼接成一个有分隔字符的字符串
        /// </summary>
        /// <param name="separator">用来拼接的字符</param>
        /// <returns></returns>
        public string Join(string separator)
        {
            string str = "";

            // A null or empty separator falls back to ";", matching Join().
            if (string.IsNullOrEmpty(separator)) { separator = ";"; }

            foreach (KeyValuePair<string, object> kv in this.Distinct)
            {
                // Each entry is written as key=value using the value's string form, in the
                // dictionary's enumeration order.
                str = FPArray.Push(str, kv.Key + "=" + kv.Value, separator);
            }
            return str;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (_properties.ContainsKey(binder.Name))
            {
                result = _properties[binder.Name];
                return true;
            }

            // Returning false for a missing name makes a dynamic read throw a runtime binder
            // error, unlike the indexer, which returns a default.
            result = null;
            return false;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Dynamic assignment adds or replaces a property, the same as the indexer setter.
            _properties[binder.Name] = value;
            return true;
        }

        public override string ToString()
        {
            if (m_isjson)
            {
                return FPJson.ToJson(_properties);
            }
            else
            {
                return this.Join(";");
            }
        }

        public T ToModel<T>() where T : new()
        {
            // An empty bag skips the JSON round trip and gives a new default T.
            if (_properties.Count == 0)
            {
                return new T();
            }
            // Properties reach T through a JSON round trip, so T's members are filled by name from
            // the keys.
            return FPJson.ToObject<T>(FPExtend.ToJson(_properties));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only properties are saved. Name, Identity and the JSON flag are not, so a restored
            // object has them empty and prints as JSON.
            foreach (KeyValuePair<string, object> k in _properties)
            {
                info.AddValue(k.Key, k.Value);
            }
        }

        protected FPObject(SerializationInfo info, StreamingContext context)
        {
            // Field initializers still run in this constructor, which is why the JSON flag is back
            // to true after restoring.
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                _properties[enumerator.Name] = enumerator.Value;
            }
        }
    }
}

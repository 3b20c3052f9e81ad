// Stand-in of Photon's ExitGames.Client.Photon Hashtable and Protocol (a binary round trip of the values the game sends), and PUN's PunTeams.Team.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }

    public static class Protocol
    {
        /// <summary>
        /// The bytes follow this stub's own layout, not Photon's protocol, so neither can read what
        /// the other wrote.
        /// </summary>
        public static byte[] Serialize(object obj)
        {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms)) Write(w, obj);
            return ms.ToArray();
        }

        public static object Deserialize(byte[] serializedData)
        {
            using (var r = new BinaryReader(new MemoryStream(serializedData))) return Read(r);
        }

        static void Write(BinaryWriter w, object o)
        {
            switch (o)
            {
                case null: w.Write('n'); break;
                case bool b: w.Write('o'); w.Write(b); break;
                case byte b: w.Write('b'); w.Write(b); break;
                case int i: w.Write('i'); w.Write(i); break;
                case float f: w.Write('f'); w.Write(f); break;
                case double d: w.Write('d'); w.Write(d); break;
                case string s: w.Write('s'); w.Write(s); break;
                case Vector3 v: w.Write('V'); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
                case object[] a: w.Write('z'); w.Write(a.Length); foreach (var e in a) Write(w, e); break;
                // Other types throw here; Photon's Protocol also handles short, long, typed arrays
                // and Hashtable.
                default: throw new ArgumentException("Protocol.Serialize: cannot serialize a " + o.GetType().Name);
            }
        }

        static object Read(BinaryReader r)
        {
            switch (r.ReadChar())
            {
                case 'n': return null;
                case 'o': return r.ReadBoolean();
                case 'b': return r.ReadByte();
                case 'i': return r.ReadInt32();
                case 'f': return r.ReadSingle();
                case 'd': return r.ReadDouble();
                case 's': return r.ReadString();
                case 'V': return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case 'z':
                    var a = new object[r.ReadInt32()];
                    for (int i = 0; i < a.Length; i++) a[i] = Read(r);
                    return a;
                default: throw new InvalidDataException("Protocol.Deserialize: unknown type code");
            }
        }
    }
}

namespace PunTeams
{
    public enum Team : byte { none, red, blue }
}

// Stand-in for SimpleJSON's JSONNode: the base of every node, with indexers, value conversions and null-like missing keys.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON value. Reading a key or index that is not there gives a node that compares equal to null, whose
    /// Value is "", whose As* are 0/false and whose ToString is ""; assigning through it adds it to its parent.
    /// </summary>
    public abstract class JSONNode : IEnumerable
    {
        public virtual JSONNode this[int aIndex]
        {
            // For any key or index, a value node gives a missing node here, where SimpleJSON gives
            // null, so member access on the result does not throw.
            get { return new JSONMissing(this, null); }
            set { }
        }

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONMissing(this, aKey); }
            set { }
        }

        public virtual string Value
        {
            get { return string.Empty; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual void Add(JSONNode aItem)
        {
            Add(null, aItem);
        }

        public virtual IEnumerable<JSONNode> Children
        {
            get { yield break; }
        }

        public IEnumerator GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        public virtual int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    return i;
                }
                double d;
                // Text such as "12.7" gives 12 here, while SimpleJSON's AsInt gives 0 for it and
                // parses with the current culture.
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d >= int.MinValue && d <= int.MaxValue)
                {
                    return (int)d;
                }
                return 0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual float AsFloat
        {
            get
            {
                float f;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public virtual bool AsBool
        {
            get
            {
                bool b;
                if (bool.TryParse(Value, out b))
                {
                    return b;
                }
                double d;
                // "0" and non-numeric text are false here, while SimpleJSON's AsBool is true for
                // any non-empty text that is not a boolean.
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return d != 0;
                }
                return false;
            }
            set { Value = value ? "true" : "false"; }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        /// <summary>True for a key or index that is not there (nothing assigned through it yet).</summary>
        internal virtual bool IsMissing
        {
            get { return false; }
        }

        /// <summary>The JSON text of this node; a value is quoted ("\"abc\"", "\"12\"").</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal abstract void WriteTo(StringBuilder sb);

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s ?? string.Empty)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? null : new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return (d == null) ? null : d.Value;
        }

        private static bool IsNullLike(object o)
        {
            JSONNode n = o as JSONNode;
            return o is null || (n is not null && n.IsMissing);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            // Null and missing nodes equal each other in either order here, while SimpleJSON
            // counts only a lazy node on the left against null as equal.
            bool aNull = IsNullLike(a);
            bool bNull = IsNullLike(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

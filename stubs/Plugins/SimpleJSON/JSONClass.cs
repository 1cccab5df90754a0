// Stand-in for SimpleJSON's JSONClass: a JSON object, its keys kept in order.
using System;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode found;
                // A null key gives a missing node here, while SimpleJSON looks the key up in a
                // Dictionary, which throws on null.
                if (aKey != null && dict.TryGetValue(aKey, out found))
                {
                    return found;
                }
                return new JSONMissing(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= dict.Count)
                {
                    return new JSONMissing(this, null);
                }
                return dict.GetAt(aIndex).Value;
            }
            set
            {
                // An index out of range appends under a new key here, while SimpleJSON's JSONClass
                // ignores such a set.
                if (aIndex < 0 || aIndex >= dict.Count)
                {
                    Add(null, value);
                }
                else
                {
                    dict.SetAt(aIndex, value);
                }
            }
        }

        public override int Count
        {
            get { return dict.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            dict[aKey ?? Guid.NewGuid().ToString()] = aItem;
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return new List<JSONNode>(dict.Values); }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in dict)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                JSONArray.WriteChild(sb, pair.Value);
            }
            sb.Append('}');
        }
    }
}

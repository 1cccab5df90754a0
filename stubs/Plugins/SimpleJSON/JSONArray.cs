// Stand-in for SimpleJSON's JSONArray: an ordered list of nodes.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= list.Count)
                {
                    return new JSONMissing(this, null);
                }
                return list[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= list.Count)
                {
                    list.Add(value);
                }
                else
                {
                    list[aIndex] = value;
                }
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONMissing(this, null); }
            set { list.Add(value); }
        }

        public override int Count
        {
            get { return list.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            list.Add(aItem);
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return list.ToArray(); }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            // Writes compact text with no spaces, unlike SimpleJSON's JSONArray.ToString, which
            // writes "[ ", ", " and " ]".
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteChild(sb, list[i]);
            }
            sb.Append(']');
        }

        internal static void WriteChild(StringBuilder sb, JSONNode child)
        {
            if (child is null || child.IsMissing)
            {
                sb.Append("null");
            }
            else
            {
                child.WriteTo(sb);
            }
        }
    }
}

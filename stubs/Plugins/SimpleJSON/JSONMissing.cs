// Stand-in for SimpleJSON's node for a key or index that is not there: equal to null, empty, and created in its parent on assignment.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    internal sealed class JSONMissing : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private JSONNode created;

        /// <param name="key">The key in the parent object, or null to append to the parent.</param>
        internal JSONMissing(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        internal override bool IsMissing
        {
            get { return created is null; }
        }

        private JSONNode Create(JSONNode fresh)
        {
            if (created is null)
            {
                created = fresh;
                if (parent is not null)
                {
                    if (key != null)
                    {
                        parent[key] = fresh;
                    }
                    else
                    {
                        parent.Add(fresh);
                    }
                }
            }
            return created;
        }

        public override JSONNode this[int aIndex]
        {
            get { return created is null ? new JSONMissing(this, null) : created[aIndex]; }
            set { Create(new JSONArray())[aIndex] = value; }
        }

        public override JSONNode this[string aKey]
        {
            get { return created is null ? new JSONMissing(this, aKey) : created[aKey]; }
            set { Create(new JSONClass())[aKey] = value; }
        }

        public override string Value
        {
            get { return created is null ? string.Empty : created.Value; }
            set
            {
                if (created is null)
                {
                    Create(new JSONData(value));
                }
                else
                {
                    created.Value = value;
                }
            }
        }

        public override int Count
        {
            get { return created is null ? 0 : created.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            Create(aKey == null ? (JSONNode)new JSONArray() : new JSONClass()).Add(aKey, aItem);
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return created is null ? new JSONNode[0] : created.Children; }
        }

        /// <summary>A detached empty array, so that reading a missing array gives Count 0.</summary>
        public override JSONArray AsArray
        {
            // Reading AsArray, AsInt, AsFloat or AsBool on a missing node never adds it to the
            // parent here, unlike SimpleJSON's lazy creator, whose getters attach the new node.
            get { return created is null ? new JSONArray() : created.AsArray; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            if (created is not null)
            {
                created.WriteTo(sb);
            }
        }
    }
}

// Stand-in for SimpleJSON's JSONData: a value (string, number, boolean or null) kept as its text.
using System.Text;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        private string value;

        public JSONData(string aData)
        {
            value = aData;
        }

        public override string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            WriteString(sb, value);
        }
    }
}

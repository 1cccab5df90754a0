// Stand-in for SimpleJSON's JSONData: a value (string, number, boolean or null) kept as its text.
using System.Globalization;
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

        public JSONData(int aData)
        {
            AsInt = aData;
        }

        public JSONData(float aData)
        {
            AsFloat = aData;
        }

        public JSONData(double aData)
        {
            AsDouble = aData;
        }

        public JSONData(bool aData)
        {
            AsBool = aData;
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

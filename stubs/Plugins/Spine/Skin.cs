// Stand-in for the Spine runtime's Skin class (namespace Spine) and the Spine.Unity namespace.
namespace Spine
{
    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace Spine.Unity
{
}

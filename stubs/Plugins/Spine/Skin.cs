// Stand-in for the Spine runtime's Skin class (namespace Spine) and the Spine.Unity namespace.
using System.Collections.Generic;

namespace Spine
{
    public class Skin
    {
        // (slot index, attachment name) -> attachment
        readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();

        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment found;
            return attachments.TryGetValue((slotIndex, name), out found) ? found : null;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace Spine.Unity
{
}

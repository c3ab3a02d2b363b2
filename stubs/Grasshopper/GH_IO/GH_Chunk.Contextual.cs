// Stand-in for the node editor's archive library (GH_IO): the messages a reader collects about what it could not read.
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    public partial class GH_Chunk
    {
        readonly List<KeyValuePair<GH_Message_Type, string>> messages = new List<KeyValuePair<GH_Message_Type, string>>();

        public void AddMessage(string message, GH_Message_Type type) => messages.Add(new KeyValuePair<GH_Message_Type, string>(type, message));
    }
}

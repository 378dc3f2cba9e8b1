using System.Collections.Generic;
using ProtoBuf;

namespace ProcessMessaging
{
    /// <summary>
    /// One message between the host and the browser program, in both directions: a name, its text
    /// parameters and optional binary data (pixels). Sent length-prefixed (Fixed32) with protobuf-net.
    /// </summary>
    [ProtoContract]
    public class Command
    {
        public Command()
        {
        }

        public Command(string name)
        {
            Name = name;
        }

        public Command(string name, string[] parameters) : this(name)
        {
            Parameters.AddRange(parameters);
        }

        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public List<string> Parameters { get; private set; } = new List<string>();

        [ProtoMember(3)]
        public byte[] Data { get; set; }
    }
}

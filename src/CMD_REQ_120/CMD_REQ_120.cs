/*
 * A protobuf-net message with the world id under tag 1 and a repeated list of friend ids under tag
 * 2. The list is filled by adding to the getter.
 */
namespace CMD_REQ_120
{
    /// <summary>Asks these friends to help open this world.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_120")]
    public class CMD_REQ_120 : global::ProtoBuf.IExtensible
    {
        private int _sceneId = default(int);
        /// <summary>
        /// A ZigZag varint; a scene id of 0 is omitted as the default.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"sceneId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int sceneId
        {
            get { return _sceneId; }
            set { _sceneId = value; }
        }
        /// <summary>
        /// Readonly, so callers add ids instead of assigning a list. An empty list writes nothing.
        /// </summary>
        private readonly global::System.Collections.Generic.List<int> _friendId = new global::System.Collections.Generic.List<int>();
        /// <summary>
        /// Not packed: each id goes out under its own tag 2 as a ZigZag varint, so three friends
        /// add three tagged entries, in list order.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, Name = @"friendId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public global::System.Collections.Generic.List<int> friendId
        {
            get { return _friendId; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}

/*
 * A protobuf-net message whose only field is the level number under tag 1, plus a store for
 * unknown fields.
 */
namespace CMD_REQ_117
{
    /// <summary>Asks for the friends' scores on this level.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_117")]
    public class CMD_REQ_117 : global::ProtoBuf.IExtensible
    {
        private int _gameLevel = default(int);
        /// <summary>
        /// Written as a ZigZag varint, so level 5 goes out as 10 in one byte. Level 0 equals the
        /// DefaultValue and is omitted.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"gameLevel", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int gameLevel
        {
            get { return _gameLevel; }
            set { _gameLevel = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}

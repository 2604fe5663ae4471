/*
 * A protobuf-net message whose only field is the target role id under tag 1, plus a store for
 * fields it does not name.
 */
namespace CMD_REQ_116
{
    /// <summary>Asks this friend for energy.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_116")]
    public class CMD_REQ_116 : global::ProtoBuf.IExtensible
    {
        private int _roleId = default(int);
        /// <summary>
        /// ZigZag keeps negative ids short. An id of 0 equals the DefaultValue and is not written,
        /// so on the wire 0 and unset look the same.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"roleId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int roleId
        {
            get { return _roleId; }
            set { _roleId = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}

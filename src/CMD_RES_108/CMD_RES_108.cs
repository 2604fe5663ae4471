/*
 * A protobuf-net message whose only field is a result code under tag 1, as a plain varint.
 */
namespace CMD_RES_108
{
    /// <summary>Reply to 108: 1 when the friends were deleted.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_RES_108")]
    public class CMD_RES_108 : global::ProtoBuf.IExtensible
    {
        private int _result = default(int);
        /// <summary>
        /// 0 is the DefaultValue and is not written, so a body that lacks tag 1 reads as result 0,
        /// not 1.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int result
        {
            get { return _result; }
            set { _result = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}

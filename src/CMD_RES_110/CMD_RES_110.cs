/*
 * A protobuf-net message with a plain varint result under tag 1 and a repeated list of friend
 * records under tag 2.
 */
namespace CMD_RES_110
{
    /// <summary>Reply to 110: 1 and the suggested players.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_RES_110")]
    public class CMD_RES_110 : global::ProtoBuf.IExtensible
    {
        private int _result = default(int);
        /// <summary>
        /// A result of 0 is not written and reads as 0, while a result of 1 takes one varint byte.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int result
        {
            get { return _result; }
            set { _result = value; }
        }
        /// <summary>
        /// Readonly, so protobuf-net fills it by appending each tag 2 entry in order. With no
        /// suggestions it stays an empty list rather than null.
        /// </summary>
        private readonly global::System.Collections.Generic.List<global::common.Common_Base.FriendInfo> _friendList = new global::System.Collections.Generic.List<global::common.Common_Base.FriendInfo>();
        [global::ProtoBuf.ProtoMember(2, Name = @"friendList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<global::common.Common_Base.FriendInfo> friendList
        {
            get { return _friendList; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}

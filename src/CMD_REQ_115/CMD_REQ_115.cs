/*
 * A protobuf-net message that carries the upload. It holds one signed status, six repeated lists
 * of records from common.Common_Base and one optional role record, each under its own fixed wire
 * tag. Callers fill the lists by adding to the getters, because each list is created with the
 * object and never replaced; protobuf-net also appends into these same lists when reading. The
 * extension object keeps any fields this contract does not name, so that they are written back out
 * unchanged.
 */
namespace CMD_REQ_115
{
    /// <summary>The local logs not yet sent, and the role's own state.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_115")]
    public class CMD_REQ_115 : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Tag 1 is written as a ZigZag varint, so small negative values stay short: -1 encodes as
        /// 1 and 1 encodes as 2.
        /// </summary>
        private int _status = default(int);
        /// <summary>
        /// DefaultValue is 0, so a status of 0 is left off the wire and reads back as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"status", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int status
        {
            get { return _status; }
            set { _status = value; }
        }
        /// <summary>
        /// Readonly and created with the message, so it is cleared or added to, never reassigned.
        /// An empty list writes nothing, and the reader gets an empty list, not null.
        /// </summary>
        private readonly global::System.Collections.Generic.List<global::common.Common_Base.UploadBattleInfo> _battleList = new global::System.Collections.Generic.List<global::common.Common_Base.UploadBattleInfo>();
        /// <summary>
        /// Tags 2 to 7 are repeated embedded messages. Each element goes out as its own
        /// length-prefixed entry under the tag, in list order.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, Name = @"battleList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<global::common.Common_Base.UploadBattleInfo> battleList
        {
            get { return _battleList; }
        }
        private readonly global::System.Collections.Generic.List<global::common.Common_Base.UploadItemInfo> _itemList = new global::System.Collections.Generic.List<global::common.Common_Base.UploadItemInfo>();
        [global::ProtoBuf.ProtoMember(3, Name = @"itemList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<global::common.Common_Base.UploadItemInfo> itemList
        {
            get { return _itemList; }
        }
        private readonly global::System.Collections.Generic.List<global::common.Common_Base.UploadUserInfo> _userInfoList = new global::System.Collections.Generic.List<global::common.Common_Base.UploadUserInfo>();
        [global::ProtoBuf.ProtoMember(4, Name = @"userInfoList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<global::common.Common_Base.UploadUserInfo> userInfoList
        {
            get { return _userInfoList; }
        }
        private readonly global::System.Collections.Generic.List<global::common.Common_Base.UploadStarInfo> _starInfoList = new global::System.Collections.Generic.List<global::common.Common_Base.UploadStarInfo>();
        [global::ProtoBuf.ProtoMember(5, Name = @"starInfoList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<global::common.Common_Base.UploadStarInfo> starInfoList
        {
            get { return _starInfoList; }
        }
        private readonly global::System.Collections.Generic.List<global::common.Common_Base.UploadUnlockInfo> _unlockInfoList = new global::System.Collections.Generic.List<global::common.Common_Base.UploadUnlockInfo>();
        [global::ProtoBuf.ProtoMember(6, Name = @"unlockInfoList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<global::common.Common_Base.UploadUnlockInfo> unlockInfoList
        {
            get { return _unlockInfoList; }
        }
        private readonly global::System.Collections.Generic.List<global::common.Common_Base.UploadBossScoreInfo> _bossScoreInfoList = new global::System.Collections.Generic.List<global::common.Common_Base.UploadBossScoreInfo>();
        [global::ProtoBuf.ProtoMember(7, Name = @"bossScoreInfoList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<global::common.Common_Base.UploadBossScoreInfo> bossScoreInfoList
        {
            get { return _bossScoreInfoList; }
        }
        private global::common.Common_Base.UploadRoleInfo _roleInfo = default(global::common.Common_Base.UploadRoleInfo);
        /// <summary>
        /// Tag 8 holds a single embedded message that is written only while it differs from its
        /// default, so a reader must be ready to find it unset.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"roleInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(global::common.Common_Base.UploadRoleInfo))]
        public global::common.Common_Base.UploadRoleInfo roleInfo
        {
            get { return _roleInfo; }
            set { _roleInfo = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Hands protobuf-net the slot where unknown fields are stored, creating that store only
        /// when createIfMissing is true.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}

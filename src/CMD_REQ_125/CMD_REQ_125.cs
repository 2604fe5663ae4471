/*
 * A protobuf-net message with two ZigZag ints: a day under tag 1 and a chest position under tag 2.
 */
namespace CMD_REQ_125
{
    /// <summary>Claims the boss chest index (1-based) of the day date (yyyyMMdd).</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_125")]
    public class CMD_REQ_125 : global::ProtoBuf.IExtensible
    {
        private int _date = default(int);
        /// <summary>
        /// The date travels as one integer. For example, 20240131 is ZigZag-doubled to 40480262,
        /// which is below 2^28 and so fits in a four-byte varint.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"date", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int date
        {
            get { return _date; }
            set { _date = value; }
        }
        private int _index = default(int);
        /// <summary>
        /// Being 1-based, the first chest is 1 and encodes as 2. A value of 0 would match the
        /// DefaultValue and not be written at all.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"index", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int index
        {
            get { return _index; }
            set { _index = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}

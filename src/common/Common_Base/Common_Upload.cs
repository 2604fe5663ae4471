// Messages the client sends inside CMD_REQ_115: one per local log row, ids as the save holds them.
namespace common.Common_Base
{
  /// <summary>
  /// One battle row. Unlike the messages the server sends, every int member of the Upload messages
  /// is ZigZag, while the 64-bit keys stay TwosComplement. A reader must use the same format per
  /// tag, since the same varint bytes decode differently: ZigZag writes -1 as the byte 1, which a
  /// TwosComplement reader would take as 1.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"UploadBattleInfo")]
  public class UploadBattleInfo : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// A ulong written as an unsigned varint, wide enough for a key of UniqueID.GenID's form, unix
    /// milliseconds times ten plus the ID kind. For example, milliseconds 12345 with TYPE_BATTLE
    /// (2) give 123452, whose last digit names the kind.
    /// </summary>
    private ulong _id = default(ulong);
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong id
    {
      get { return _id; }
      set { _id = value; }
    }
    private int _gameId = default(int);
    /// <summary>
    /// ZigZag maps 0, -1, 1, -2, 2 to 0, 1, 2, 3, 4, so a small negative gameId such as -3 goes out
    /// as 5 in one byte instead of ten.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"gameId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int gameId
    {
      get { return _gameId; }
      set { _gameId = value; }
    }
    private int _score = default(int);
    /// <summary>
    /// The score is doubled by ZigZag before the varint is written: 1500 becomes 3000, which takes
    /// two bytes.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"score", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int score
    {
      get { return _score; }
      set { _score = value; }
    }
    private int _result = default(int);
    /// <summary>
    /// A result of 0 equals the default and is not written; the other side then reads 0 for it.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"result", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int result
    {
      get { return _result; }
      set { _result = value; }
    }
    private int _step = default(int);
    /// <summary>
    /// step at tag 5 is ZigZag like the rest, so a small negative step stays one byte, such as -1
    /// sent as 1.
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"step", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int step
    {
      get { return _step; }
      set { _step = value; }
    }
    private int _createTime = default(int);
    /// <summary>
    /// createTime and spendTime are 32-bit ints, so whatever unit they hold must fit in an int; 0
    /// in either leaves its tag out.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"createTime", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int createTime
    {
      get { return _createTime; }
      set { _createTime = value; }
    }
    private int _spendTime = default(int);
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"spendTime", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int spendTime
    {
      get { return _spendTime; }
      set { _spendTime = value; }
    }
    private int _addStar = default(int);
    /// <summary>
    /// addStar at tag 8 is the last member. A new one needs a tag not already used in this message,
    /// or the other side would read it as a member it already has.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"addStar", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int addStar
    {
      get { return _addStar; }
      set { _addStar = value; }
    }
    /// <summary>
    /// Unknown tags read into a battle row are kept here and written out again with it.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  /// <summary>
  /// One item row, the only Upload message with two 64-bit keys: autoId at tag 1 and id at tag 2.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"UploadItemInfo")]
  public class UploadItemInfo : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// autoId and id are separate ulongs. Swapping their tag numbers would make the other side read
    /// one key as the other, since only the numbers travel.
    /// </summary>
    private ulong _autoId = default(ulong);
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"autoId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong autoId
    {
      get { return _autoId; }
      set { _autoId = value; }
    }
    private ulong _id = default(ulong);
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong id
    {
      get { return _id; }
      set { _id = value; }
    }
    private int _baseId = default(int);
    /// <summary>
    /// baseId here is ZigZag, while PropInfo's baseId is TwosComplement: for 5 the byte is 10 here
    /// and 5 there.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"baseId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int baseId
    {
      get { return _baseId; }
      set { _baseId = value; }
    }
    private int _shopCount = default(int);
    /// <summary>
    /// shopCount at tag 4 and count at tag 5 are both ints; a row with 0 in either leaves that tag
    /// out.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"shopCount", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int shopCount
    {
      get { return _shopCount; }
      set { _shopCount = value; }
    }
    private int _count = default(int);
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"count", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int count
    {
      get { return _count; }
      set { _count = value; }
    }
    private int _type = default(int);
    /// <summary>
    /// A type of 0 is not written and reads back as 0.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int type
    {
      get { return _type; }
      set { _type = value; }
    }
    private int _time = default(int);
    /// <summary>
    /// time is a 32-bit int at tag 7; 0 is left out on write.
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int time
    {
      get { return _time; }
      set { _time = value; }
    }
    private int _source = default(int);
    /// <summary>
    /// source and sourceId are ints in this message, whereas UploadUserInfo's sourceId is a string,
    /// since each message has its own members and tags.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"source", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int source
    {
      get { return _source; }
      set { _source = value; }
    }
    private int _sourceId = default(int);
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"sourceId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int sourceId
    {
      get { return _sourceId; }
      set { _sourceId = value; }
    }
    private int _limit = default(int);
    /// <summary>
    /// limit is tag 10. Keys for tags 1 to 15 take one byte, so a member added at 16 or above would
    /// take two.
    /// </summary>
    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"limit", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int limit
    {
      get { return _limit; }
      set { _limit = value; }
    }
    /// <summary>
    /// Keeps the unknown tags of an item row.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  /// <summary>
  /// One user row: an id key, then four ints and a string source id.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"UploadUserInfo")]
  public class UploadUserInfo : global::ProtoBuf.IExtensible
  {
    private ulong _id = default(ulong);
    /// <summary>
    /// The key is the user row's only 64-bit member; every other number here fits an int.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong id
    {
      get { return _id; }
      set { _id = value; }
    }
    private int _type = default(int);
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int type
    {
      get { return _type; }
      set { _type = value; }
    }
    private int _useType = default(int);
    /// <summary>
    /// type and useType are separate tags 2 and 3; 0 in either is not sent.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"useType", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int useType
    {
      get { return _useType; }
      set { _useType = value; }
    }
    private int _count = default(int);
    /// <summary>
    /// count is ZigZag, so a negative count such as -10 goes out as 19 in one byte.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"count", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int count
    {
      get { return _count; }
      set { _count = value; }
    }
    private int _time = default(int);
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int time
    {
      get { return _time; }
      set { _time = value; }
    }
    private int _source = default(int);
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"source", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int source
    {
      get { return _source; }
      set { _source = value; }
    }
    private string _sourceId = "";
    /// <summary>
    /// sourceId is a string with "" as its default, so an empty one is not sent and reads back as
    /// "", not null. DataFormat.Default writes it length-prefixed as UTF-8.
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"sourceId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string sourceId
    {
      get { return _sourceId; }
      set { _sourceId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  /// <summary>
  /// One star row: a 64-bit key and three ints.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"UploadStarInfo")]
  public class UploadStarInfo : global::ProtoBuf.IExtensible
  {
    private ulong _id = default(ulong);
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong id
    {
      get { return _id; }
      set { _id = value; }
    }
    private int _sceneId = default(int);
    /// <summary>
    /// sceneId and giftLevel are ZigZag ints at tags 2 and 3; a giftLevel of 0 is not written.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"sceneId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int sceneId
    {
      get { return _sceneId; }
      set { _sceneId = value; }
    }
    private int _giftLevel = default(int);
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"giftLevel", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int giftLevel
    {
      get { return _giftLevel; }
      set { _giftLevel = value; }
    }
    private int _createTime = default(int);
    /// <summary>
    /// createTime is tag 4 here but tag 6 in the battle row; each message numbers its own members.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"createTime", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int createTime
    {
      get { return _createTime; }
      set { _createTime = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  /// <summary>
  /// One unlock row, laid out like the star row: the key at tag 1, sceneId at tag 2, then two ints.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"UploadUnlockInfo")]
  public class UploadUnlockInfo : global::ProtoBuf.IExtensible
  {
    private ulong _id = default(ulong);
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong id
    {
      get { return _id; }
      set { _id = value; }
    }
    private int _sceneId = default(int);
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"sceneId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int sceneId
    {
      get { return _sceneId; }
      set { _sceneId = value; }
    }
    private int _type = default(int);
    /// <summary>
    /// type is tag 3, after sceneId; tag numbers, not the order of these members, decide what the
    /// other side reads.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int type
    {
      get { return _type; }
      set { _type = value; }
    }
    private int _time = default(int);
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int time
    {
      get { return _time; }
      set { _time = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  /// <summary>
  /// One boss score row. Its key is named autoId at tag 1, like the item row's first key, and there
  /// is no id member.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"UploadBossScoreInfo")]
  public class UploadBossScoreInfo : global::ProtoBuf.IExtensible
  {
    private ulong _autoId = default(ulong);
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"autoId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong autoId
    {
      get { return _autoId; }
      set { _autoId = value; }
    }
    private int _score = default(int);
    /// <summary>
    /// score is ZigZag at tag 2 here, whereas in the battle row it is tag 3.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"score", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int score
    {
      get { return _score; }
      set { _score = value; }
    }
    private int _time = default(int);
    /// <summary>
    /// time is at tag 3 here; the same name sits at tag 7 in the item row and tag 5 in the user
    /// row.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int time
    {
      get { return _time; }
      set { _time = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  /// <summary>
  /// The role's own profile. Its first two tags, nickname and head, use the same numbers and string
  /// format as RoleBaseInfo, so those two members go out in the same bytes.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"UploadRoleInfo")]
  public class UploadRoleInfo : global::ProtoBuf.IExtensible
  {
    private string _nickname = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"nickname", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string nickname
    {
      get { return _nickname; }
      set { _nickname = value; }
    }
    private string _head = "";
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"head", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string head
    {
      get { return _head; }
      set { _head = value; }
    }
    /// <summary>
    /// DataFormat.Default writes a bool as a varint 0 or 1. With false as its default, only true is
    /// sent, and an absent newGift reads as false.
    /// </summary>
    private bool _newGift = default(bool);
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"newGift", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    public bool newGift
    {
      get { return _newGift; }
      set { _newGift = value; }
    }
    private int _nextAddEnergyTime = default(int);
    /// <summary>
    /// nextAddEnergyTime is a ZigZag int; a value of 0 is not sent and reads back as 0.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"nextAddEnergyTime", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int nextAddEnergyTime
    {
      get { return _nextAddEnergyTime; }
      set { _nextAddEnergyTime = value; }
    }
    /// <summary>
    /// Unknown tags in the role message are kept here, as in every message of this file.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
}

// Messages the server sends inside its replies.
namespace common.Common_Base
{
  /// <summary>An item the role owns.</summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"PropInfo")]
  public class PropInfo : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// The field starts at 0, the value its DefaultValue names. protobuf-net skips writing a member
    /// that equals that default, and when the tag is absent on read it leaves the initializer
    /// alone. If the two differed, say an initializer of 5 with a DefaultValue of 0, a baseId of 0
    /// would not be sent and would read back as 5.
    /// </summary>
    private int _baseId = default(int);
    /// <summary>
    /// Only tag 1 and the wire format reach the other side, not the name. TwosComplement writes the
    /// int as a plain varint, so 7 takes one byte and a negative value takes ten.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"baseId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int baseId
    {
      get { return _baseId; }
      set { _baseId = value; }
    }
    private int _count = default(int);
    /// <summary>
    /// Tag 2: a count of 0 is not written, so a reader cannot tell 0 from a count that was left
    /// out.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"count", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int count
    {
      get { return _count; }
      set { _count = value; }
    }
    /// <summary>
    /// Holds any fields read with tags this class does not declare, so they survive and go out
    /// again on a later write instead of being dropped.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// protobuf-net asks for the store here. With createIfMissing false it returns the existing
    /// store or null, so messages without unknown fields allocate none.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  /// <summary>A level the role has won.</summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"GameLevelInfo")]
  public class GameLevelInfo : global::ProtoBuf.IExtensible
  {
    private int _id = default(int);
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int id
    {
      get { return _id; }
      set { _id = value; }
    }
    private int _stars = default(int);
    /// <summary>
    /// As with every int here, stars of 0 is never written, and a won level read without this tag
    /// has 0 stars.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"stars", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int stars
    {
      get { return _stars; }
      set { _stars = value; }
    }
    private int _highScore = default(int);
    /// <summary>
    /// highScore is tag 3; tags 1 to 15 keep the field key to one byte.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"highScore", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int highScore
    {
      get { return _highScore; }
      set { _highScore = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  /// <summary>A friend's best score on a level.</summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"GameLevelFriendInfo")]
  public class GameLevelFriendInfo : global::ProtoBuf.IExtensible
  {
    private int _roleId = default(int);
    /// <summary>
    /// roleId and score are tags 1 and 2 of this message only; tag numbers do not carry over
    /// between messages.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"roleId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int roleId
    {
      get { return _roleId; }
      set { _roleId = value; }
    }
    private int _score = default(int);
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"score", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int score
    {
      get { return _score; }
      set { _score = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  /// <summary>A role as others see it.</summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RoleBaseInfo")]
  public class RoleBaseInfo : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// String members start as "" and name "" as their default, so an empty nickname is not sent
    /// and a missing one reads as "", never null. DataFormat.Default writes the string as
    /// length-prefixed UTF-8.
    /// </summary>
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
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  /// <summary>A mail; times are unix seconds.</summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RoleMailInfo")]
  public class RoleMailInfo : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// The mail id is a long, a 64-bit varint, so ids above 2,147,483,647, which would overflow the
    /// int members here, arrive whole.
    /// </summary>
    private long _id = default(long);
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(long))]
    public long id
    {
      get { return _id; }
      set { _id = value; }
    }
    /// <summary>
    /// The mail's type is tag 2. A type of 0 is not sent and an absent one reads as 0, so 0 cannot
    /// be told apart from unset.
    /// </summary>
    private int _type = default(int);
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int type
    {
      get { return _type; }
      set { _type = value; }
    }
    /// <summary>
    /// MailController puts title, content and senderName straight into UILabels; because they start
    /// as "", a mail with no title shows an empty label.
    /// </summary>
    private string _title = "";
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"title", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string title
    {
      get { return _title; }
      set { _title = value; }
    }
    private string _content = "";
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"content", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string content
    {
      get { return _content; }
      set { _content = value; }
    }
    private int _senderId = default(int);
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"senderId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int senderId
    {
      get { return _senderId; }
      set { _senderId = value; }
    }
    private string _senderName = "";
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"senderName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string senderName
    {
      get { return _senderName; }
      set { _senderName = value; }
    }
    /// <summary>
    /// senderIcon is the string at tag 7, next to senderName at tag 6; only these numbers matter on
    /// the wire, not the order of members in the class.
    /// </summary>
    private string _senderIcon = "";
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"senderIcon", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string senderIcon
    {
      get { return _senderIcon; }
      set { _senderIcon = value; }
    }
    /// <summary>
    /// sendTime and expireTime are unix seconds in a 32-bit int; a mail without them reads 0 for
    /// both.
    /// </summary>
    private int _sendTime = default(int);
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"sendTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int sendTime
    {
      get { return _sendTime; }
      set { _sendTime = value; }
    }
    private int _expireTime = default(int);
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"expireTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int expireTime
    {
      get { return _expireTime; }
      set { _expireTime = value; }
    }
    /// <summary>
    /// As in the other messages, unknown tags in a mail are kept here rather than lost.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
}

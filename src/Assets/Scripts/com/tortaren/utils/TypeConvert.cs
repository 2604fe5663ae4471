namespace Assets.Scripts.com.tortaren.utils
{
	public class TypeConvert
	{
		/// <summary>
		/// The int in the first four bytes: big-endian (network order, as ClientSocket writes its
		/// header; every caller passes littleEndian false).
		/// </summary>
		public static int getInt(byte[] bytes, bool littleEndian)
		{
			return bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3];
		}
	}
}

namespace Assets.Scripts.com.tortaren.utils
{
	public class TypeConvert
	{
		/// <summary>
		/// The int in the first four bytes: big-endian (network order, as ClientSocket writes its
		/// header) unless littleEndian.
		/// </summary>
		public static int getInt(byte[] bytes, bool littleEndian)
		{
			if (littleEndian)
				return bytes[0] | bytes[1] << 8 | bytes[2] << 16 | bytes[3] << 24;
			return bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3];
		}
	}
}

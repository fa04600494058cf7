using System;
using System.IO;
using System.Text;

/// <summary>
/// Binary file access for the plugins and the game: one file or memory file open at a time, ints and
/// floats as 4 little-endian bytes, strings as a byte count then UTF-8 bytes.
/// </summary>
public static class IOUtil
{
	static Stream pIOUStream = null;

	public static void IOU_OpenFile(string sPath, EIOUMode eMode)
	{
		IOU_CloseFile();
		switch(eMode)
		{
			case EIOUMode.IO_WRITE: pIOUStream = new FileStream(sPath, FileMode.Create, FileAccess.Write); break;
			case EIOUMode.IO_READANDWRITE: pIOUStream = new FileStream(sPath, FileMode.OpenOrCreate, FileAccess.ReadWrite); break;
			default: pIOUStream = new FileStream(sPath, FileMode.Open, FileAccess.Read); break;
		}
	}

	/// <summary>
	/// Reads straight from the given bytes.
	/// </summary>
	public static void IOU_OpenMemoryFile(byte[] aData, EIOUMode eMode)
	{
		IOU_CloseFile();
		pIOUStream = new MemoryStream(aData, false);
	}

	public static void IOU_CloseFile()
	{
		if(pIOUStream != null)
			pIOUStream.Dispose();
		pIOUStream = null;
	}

	public static bool IOU_FileExists(string sPath)
	{
		return File.Exists(sPath);
	}

	public static int IOU_FileSize(string sPath)
	{
		return File.Exists(sPath) ? (int)new FileInfo(sPath).Length : 0;
	}

	public static void IOU_RemoveFile(string sPath)
	{
		File.Delete(sPath);
	}

	public static DateTime IOU_GetFileModificationDateTime(string sPath)
	{
		return File.GetLastWriteTime(sPath);
	}

	public static int IOU_FileTell()
	{
		return pIOUStream != null ? (int)pIOUStream.Position : 0;
	}

	public static void IOU_FileSeekFromStart(int iOffset)
	{
		if(pIOUStream != null)
			pIOUStream.Seek(iOffset, SeekOrigin.Begin);
	}

	/// <summary>
	/// CRC-32 (the zip/PNG one) of the bytes from iStart up to, not including, iEnd of the open file;
	/// the read position is left where it was.
	/// </summary>
	public static uint IOU_GetCRCForFileSection(int iStart, int iEnd)
	{
		if(pIOUStream == null)
			return 0;
		long iPos = pIOUStream.Position;
		pIOUStream.Seek(iStart, SeekOrigin.Begin);
		byte[] aSection = IOU_ReadBytes(Math.Max(0, iEnd - iStart));
		pIOUStream.Seek(iPos, SeekOrigin.Begin);
		uint iCRC = 0xFFFFFFFF;
		foreach(byte b in aSection)
		{
			iCRC ^= b;
			for(int k = 0; k < 8; k++)
				iCRC = (iCRC >> 1) ^ (0xEDB88320 & (uint)-(int)(iCRC & 1));
		}
		return ~iCRC;
	}

	/// <summary>
	/// Returns fewer bytes than asked for at the end of the file.
	/// </summary>
	public static byte[] IOU_ReadBytes(int iCount)
	{
		if(pIOUStream == null)
			return new byte[0];
		byte[] aBytes = new byte[iCount];
		int iRead = 0, iGot;
		while(iRead < iCount && (iGot = pIOUStream.Read(aBytes, iRead, iCount - iRead)) > 0)
			iRead += iGot;
		if(iRead < iCount)
			Array.Resize(ref aBytes, iRead);
		return aBytes;
	}

	static void IOU_WriteBytes(byte[] aBytes)
	{
		if(pIOUStream != null)
			pIOUStream.Write(aBytes, 0, aBytes.Length);
	}

	/// <summary>
	/// Past the end of the file a read gives 0 (an empty string for IOU_ReadString).
	/// </summary>
	public static int IOU_ReadInt()
	{
		byte[] aBytes = IOU_ReadBytes(4);
		return aBytes.Length == 4 ? BitConverter.ToInt32(aBytes, 0) : 0;
	}

	public static float IOU_ReadFloat()
	{
		return BitConverter.Int32BitsToSingle(IOU_ReadInt());
	}

	public static string IOU_ReadString()
	{
		return Encoding.UTF8.GetString(IOU_ReadBytes(Math.Max(0, IOU_ReadInt())));
	}

	public static void IOU_WriteInt(int iValue)
	{
		IOU_WriteBytes(BitConverter.GetBytes(iValue));
	}

	public static void IOU_WriteFloat(float fValue)
	{
		IOU_WriteInt(BitConverter.SingleToInt32Bits(fValue));
	}

	public static void IOU_WriteString(string sValue)
	{
		byte[] aBytes = Encoding.UTF8.GetBytes(sValue ?? "");
		IOU_WriteInt(aBytes.Length);
		IOU_WriteBytes(aBytes);
	}
}

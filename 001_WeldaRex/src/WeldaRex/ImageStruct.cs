/*
 * Validates and trims firmware images held as byte lists. read_code_image checks one code image by
 * recomputing a header checksum and a body checksum, CRC16 or a CRC32-based value depending on the
 * header version, and throws on any mismatch. computeCRC_MCU_CODE walks two code images in a row,
 * and computeCRC_IMG_CODE either checks one image or writes its checksums. Data images use
 * computeCRC_IMG_DATA, a CRC16 kept at bytes 6-7, and getImage, which rebuilds the header plus its
 * payload. Each method parses an array copy of the list, but checksum writes go into the list that
 * was passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WeldaRex.enum_struct;
namespace WeldaRex
{
	public class ImageStruct
	{
		private static LogBinMsg _log = LogBinMsg.getLog();

		/// <summary>
		/// Returns the prefix of listBuf that ends with the second of two consecutive code images,
		/// after both have been verified. The second header starts after the first image's _size,
		/// _image_offset and _image_length, rounded up to a multiple of 16. For example _size 48,
		/// offset 0 and length 1000 give 1048; 1000 % 16 = 8 adds 8 more, so the second header is
		/// read at 1056.
		/// </summary>
		public static List<Byte> computeCRC_MCU_CODE(List<byte> listBuf,DeviceObj dev2=null)
		{
			BinaryReader br = new BinaryReader(new MemoryStream(listBuf.ToArray()));
			fs_code_image_header_t head2 = read_code_image(br);
			ConsoleX.WriteLine("fs_code_image_header_t_2nd,uuid=" + head2.getUUID());
			UInt32 mcu_head_start_pos = head2._size + head2._image_offset + head2._image_length;
			if (head2._image_length % 16 > 0)
			{
				UInt32 padding_size = (16 - (head2._image_length % 16));
				mcu_head_start_pos += padding_size;
				ConsoleX.WriteLine("2nd_boot_loader_padding16="+ (head2._image_length % 16));
			}
			br.BaseStream.Seek((Int64)mcu_head_start_pos, SeekOrigin.Begin);
			fs_code_image_header_t head3= read_code_image(br);
			ConsoleX.WriteLine("fs_code_image_header_t_mcu,uuid=" + head3.getUUID());
			// The end position is measured with struct_len rather than head3._size, and any bytes
			// after it are dropped from the result.
			int mcu_app_end_pos = (int)(mcu_head_start_pos + fs_code_image_header_t.struct_len + head3._image_offset + head3._image_length);
			if (mcu_app_end_pos > listBuf.Count)
			{
				throw new Exception("image length error");
			}
			ConsoleX.WriteLine("*********raw_len=" + listBuf.Count);
			ConsoleX.WriteLine("*********get_len=" + mcu_app_end_pos);
			var ret = listBuf.GetRange(0, mcu_app_end_pos);
			return ret;
		}

		private static bool IS_DEBUG = false;
	

		/// <summary>
		/// Leaves the stream just after the image body. The header checksum covers _size - 16 +
		/// _image_offset bytes, starting 16 bytes into the header. The body checksum covers the
		/// next _image_length bytes.
		/// </summary>
		public static fs_code_image_header_t read_code_image(BinaryReader br){
			var pStart = br.BaseStream.Position;
			var head = fs_code_image_header_t.read(br, true);
			var IS_CRC32 = head._version == (ushort)enum_struct.VersionCheckUtil.FORMAT_VERSION_CRC32;
			// Rewinds to 16 bytes past the header start, because fs_code_image_header_t.read has
			// already moved beyond that point.
			br.BaseStream.Position = pStart + 16;
			Int32 head_pack_length = (Int32)(head._size - 16 + head._image_offset);
			var headData=br.ReadBytes(head_pack_length);
			var head_crc_16 = IS_CRC32 ? Crc32.crc32_LSB16(headData,  uint.MaxValue): Crc16.ComputeCRC16(headData);
			ConsoleX.WriteLine("code_front_crc_old="+BitConverter.ToString(BitConverter.GetBytes( head._crc16)));
			ConsoleX.WriteLine("code_front_crc_new="+BitConverter.ToString(BitConverter.GetBytes( head_crc_16)));
			if (head_crc_16 != head._crc16)
			{
				throw new Exception ("CRC Error");
			}
			var bodyData=br.ReadBytes((int)head._image_length);
			var body_crc_16 = IS_CRC32 ? Crc32.crc32_LSB16(bodyData,  uint.MaxValue): Crc16.ComputeCRC16(bodyData);
			ConsoleX.WriteLine("code_body_crc_old="+BitConverter.ToString(BitConverter.GetBytes( head._image_encrypt_crc16)));
			ConsoleX.WriteLine("code_body_crc_new="+BitConverter.ToString(BitConverter.GetBytes( body_crc_16)));
			if (body_crc_16 != head._image_encrypt_crc16)
			{
				throw new Exception ("Image Encrypt CRC Error");
			}
			return head;
		}

		/// <summary>
		/// 计算CRC
		/// </summary>
		/// <param name="listBuf"></param>
		/// <param name="isReplace"></param>
		/// <returns></returns>
		public static List<Byte> computeCRC_IMG_CODE(List<byte> listBuf,bool isReplace,bool is_crc32 = false)
		{
			// With isReplace false, both checksums are verified and a mismatch throws. With
			// isReplace true, both are computed and written into listBuf. Either way, the method
			// returns listBuf cut to struct_len + _image_offset + _image_length bytes.
			var ms = new System.IO.MemoryStream(listBuf.ToArray());
			BinaryReader br = new BinaryReader(ms);
			fs_code_image_header_t head = fs_code_image_header_t.read(br, true);
			if (is_crc32)
			{
				head._version = (ushort)enum_struct.VersionCheckUtil.FORMAT_VERSION_CRC32;
				listBuf[8] = (byte)head._version;
			}
			var IS_CRC32 = head._version == (ushort)enum_struct.VersionCheckUtil.FORMAT_VERSION_CRC32;
			br.BaseStream.Position = 16;
			// This length is used only on the verify path; the replace path below recomputes the
			// length from _size. Lengths over 1 MiB are rejected before any read.
			Int32 head_pack_length = 32+(Int32)(head._image_offset);//for check;
			if (head_pack_length > 1024*1024) {
				throw new Exception ("[error]image_offset="+head._image_offset +",size="+head._size);
			}
			var headData=br.ReadBytes(head_pack_length);
			var head_crc_16 = IS_CRC32 ? Crc32.crc32_LSB16(headData,  uint.MaxValue): Crc16.ComputeCRC16(headData);
			if (!isReplace && head_crc_16 != head._crc16)
			{
				throw new Exception ("CRC Error");
			}
			var bodyData=br.ReadBytes((int)head._image_length);
			var body_crc_16 = IS_CRC32 ? Crc32.crc32_LSB16(bodyData,  uint.MaxValue): Crc16.ComputeCRC16(bodyData);
			if (isReplace )
			{
				// The first two bytes of the body checksum go to bytes 46-47, and also to bytes
				// 10-11 when is_crc32 is set.
				byte[] temp = BitConverter.GetBytes (body_crc_16);
				listBuf [46] = temp [0];
				listBuf [47] = temp [1];
				if (is_crc32) {
					listBuf [10] = temp [0];
					listBuf [11] = temp [1];
				}
			}
			else if(body_crc_16 != head._image_encrypt_crc16)
			{
				throw new Exception ("Image Encrypt CRC Error");
			}
			ms.Close ();
			// The header checksum is computed from a reparse of the updated buffer. This way any
			// of bytes 46-47 that fall inside its range carry the new body checksum. The result is
			// stored at bytes 14-15.
			if (isReplace) {
				var ms2 = new System.IO.MemoryStream (listBuf.ToArray ());
				BinaryReader br2 = new BinaryReader (ms2);
				head = fs_code_image_header_t.read (br2, true);
				br2.BaseStream.Position = 16;
				head_pack_length =(int)(head._size-16+head._image_offset);
				headData = br2.ReadBytes (head_pack_length);
				head_crc_16 = IS_CRC32 ? Crc32.crc32_LSB16(headData,  uint.MaxValue): Crc16.ComputeCRC16(headData);
				byte[] temp = BitConverter.GetBytes (head_crc_16);
				listBuf [14] = temp [0];
				listBuf [15] = temp [1];
			}
			Int32 total_length = (Int32)(fs_code_image_header_t.struct_len + head._image_offset + head._image_length);
			if(total_length> listBuf.Count){
				throw new Exception ("image length error");
			}
			var ret = listBuf.GetRange(0, total_length);
			return ret;
		}
		
		/// <summary>
		/// Only listBuf and isReplace are passed on; isAllBody and dev2 have no effect.
		/// </summary>
		public static bool computeCRC_IMG_DATA(List<byte> listBuf,bool isReplace,bool isAllBody,DeviceObj dev2=null)
		{
			return computeCRC_IMG_DATA (listBuf, isReplace);
		}
		/// <summary>
		/// 计算CRC
		/// </summary>
		/// <param name="listBuf"></param>
		/// <param name="isReplace"></param>
		/// <returns></returns>
		public static bool computeCRC_IMG_DATA(List<byte> listBuf,bool isReplace)
		{
			// The CRC16 covers getLengthCRC() bytes starting at offset 8. With isReplace true, the
			// new value is written to bytes 6-7, and the result says whether the old stored value
			// already matched. With isReplace false, a mismatch throws, so a normal return is
			// always true.
			if (IS_DEBUG) {
				_log.log ("listBuf.len="+listBuf.Count);
				_log.log ("listBuf="+BitConverter.ToString (listBuf.GetRange (0, 32).ToArray ()));
			}
			try
			{
				using (var dataStream = new System.IO.BinaryReader(new System.IO.MemoryStream(listBuf.ToArray())))
				{
					img_header_data_t datafileHeader = img_header_data_t.read(dataStream);
					// Seeks back to offset 8 so the checksum range starts after the stored CRC,
					// whatever img_header_data_t.read consumed.
					dataStream.BaseStream.Position = 8;
					//计算CRC
					var crcLength = datafileHeader.getLengthCRC();
					var data_bytes = dataStream.ReadBytes(crcLength);
					UInt16 crc16 = Crc16.ComputeCRC16(data_bytes);
					ConsoleX.WriteLine("v6_crc_old="+BitConverter.ToString(BitConverter.GetBytes(datafileHeader._crc16)));
					ConsoleX.WriteLine("v6_crc_new="+BitConverter.ToString(BitConverter.GetBytes(crc16)));
					if (isReplace)
					{
						byte[] arr = System.BitConverter.GetBytes(crc16);
						listBuf[6] = arr[0];
						listBuf[7] = arr[1];
					}
					else if (datafileHeader._crc16 != crc16)
					{
						throw new Exception("CRC Error");
					}
                    return datafileHeader._crc16 == crc16;
				}
			}
			catch (Exception exception)
			{
				// Any failure, including a CRC mismatch, is logged and then rethrown as a plain
				// Exception that keeps only the message.
				_log.writeError(exception);
				throw new Exception(exception.Message);
			}
		}
		
		/// <summary>
		/// Returns the header, reserialized through toBytes, followed by exactly image_length
		/// payload bytes; any bytes after the payload are left out. Throws when isImageDataOK
		/// rejects the header.
		/// </summary>
		public static List<Byte> getImage(List<byte> listBuf)
		{
			List<Byte> listTmp = new List<byte>();
			using (var dataStream = new System.IO.BinaryReader(new System.IO.MemoryStream(listBuf.ToArray())))
			{
				//读取头部
				img_header_data_t datafileHeader = img_header_data_t.read(dataStream);
				if(!datafileHeader.isImageDataOK()){
					throw new Exception ("not valid image");
				}
				byte[] imageData = dataStream.ReadBytes((int)datafileHeader.image_length);
				listTmp.AddRange(datafileHeader.toBytes());
				listTmp.AddRange(imageData);
			}
			return listTmp;
		}
		public const int ADDRESS_AUDIO_EQ_USER_DEF = 2000 + 48 + 27;
		/// <summary>
		/// When set, the ToString methods of the tone and media tables also list every element.
		/// </summary>
		public static bool IS_PRINT_AUDIO_ELEMENT = false;
	}
}

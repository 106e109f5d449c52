/*
 * Builds, parses and rewrites an AP image: a TABL header followed by eight fixed slots of
 * offset/size pairs, with module sub-images packed from offset 4096 onward. A slot's module is set
 * by its position in the list that initTable builds, not by anything stored in the image. Parsing
 * reads the header, then the slot pairs, then the bytes of each valid slot. Edits go through add
 * (directly or through add_uuid_image), remove and clear, and each one lays the offsets out again.
 * toImageData then writes the table and all module data into one buffer. The image kind, code or
 * parameter, picks each module's slot size and the cap on the whole image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.ota_rd;

namespace WeldaRex.enum_struct.ap
{
	public class AP_Element_Table
	{
		/// <summary>
		/// Set from the constructor argument, or from the header's image signature when the table
		/// is parsed.
		/// </summary>
		public FileSystemTable.ImageName ImageName {
			get {
				return _name;
			}
		}
		/// <summary>
		/// Size of the table region, which is also the offset where the first module is placed.
		/// </summary>
		public const int MAX_SIZE_TABLE = 4096;
		/// <summary>
		/// Cap on the whole image, table region included, for code images; the next constant is the
		/// cap for parameter images.
		/// </summary>
		public const int MAX_SIZE_AP_CODE = 262144;// 0x40000
		public const int MAX_SIZE_AP_Parameter = 380928;
		/// <summary>
		/// Marks an empty slot's offset and size.
		/// </summary>
		public const uint FFFF = 0xFFFFFFFF;

		/// <summary>
		/// Tries the enum names in declaration order and returns the first one that is a prefix of
		/// the text, so "KWS_1" gives KWS; text that matches none gives Unknown.
		/// </summary>
		public static AP_Element_Table.UUID_Name getUUID(string uuid_txt)
		{
			foreach (AP_Element_Table.UUID_Name uuid in Enum.GetValues(typeof(AP_Element_Table.UUID_Name))) {
				if (uuid_txt.StartsWith(uuid.ToString())) {
					return uuid;
				}
			}
			return AP_Element_Table.UUID_Name.Unknown;
		}

		/// <summary>
		/// Looks up a module's reserved slot size for the given image kind; any other kind throws.
		/// </summary>
		public static uint getSize(FileSystemTable.ImageName name, AP_Element_Table.UUID_Name uuid)
		{
			if (name == FileSystemTable.ImageName.AP_Code) {
				return getSizeCode(uuid);
			}
			if (name == FileSystemTable.ImageName.AP_Parameter) {
				return getSizeParameter(uuid);
			}
			throw new Exception("unknown_size=" + name.ToString() + "," + uuid.ToString());
		}
		/// <summary>
		/// TABL and Unknown throw here. With every module present a code image needs 4096 + 28672 +
		/// 4×36864 = 180224 bytes, under the 262144 cap.
		/// </summary>
		public static uint getSizeCode(AP_Element_Table.UUID_Name uuid)
		{
			if (uuid == AP_Element_Table.UUID_Name.APP) {
				return 28672;
			}
			if (uuid == AP_Element_Table.UUID_Name.KWS) {
				return 36864;
			}
			if (uuid == AP_Element_Table.UUID_Name.CVC) {
				return 36864;// 36,864 = 0x9000;
			}
			if (uuid == AP_Element_Table.UUID_Name.OPS) {
				return 36864;// 36,864 = 0x9000;
			}

			if (uuid == AP_Element_Table.UUID_Name.HRS) {
				return 36864;
			}
			throw new Exception("unknown_code_size_uuid=" + uuid.ToString());
		}
		/// <summary>
		/// With KWS, CVC, OPS and HRS present the total is 4096 + 2×122880 + 2×32768 = 315392,
		/// which leaves 65536 bytes for the unlimited APP under the 380928 cap.
		/// </summary>
		public static uint getSizeParameter(AP_Element_Table.UUID_Name uuid)
		{
			if (uuid == AP_Element_Table.UUID_Name.APP) {
				return 0;// 0=no limit.
			}
			if (uuid == AP_Element_Table.UUID_Name.KWS) {
				return 122880;
			}
			if (uuid == AP_Element_Table.UUID_Name.CVC) {
				return 122880;
			}
			if (uuid == AP_Element_Table.UUID_Name.OPS) {
				return 32768;// 32,768 = 0x8000
			}

			if (uuid == AP_Element_Table.UUID_Name.HRS) {
				return 32768;// 32,768 = 0x8000
			}

			throw new Exception("unknown_code_size_uuid=" + uuid.ToString());
		}

		/// <summary>
		/// Declaration order matters because getUUID returns the first name that matches as a
		/// prefix.
		/// </summary>
		public enum UUID_Name
		{
			TABL,
			APP,
			KWS,
			CVC,
			OPS,
			HRS,
			Unknown,
		}


		private img_header_data_t _img_header = new img_header_data_t();
		/// <summary>
		/// Holds exactly eight slots once initTable has run; a slot's index fixes its module.
		/// </summary>
		private List<AP_Element> _listAE = new List<AP_Element>();

		/// <summary>
		/// These public elements are separate objects from the slots in _listAE.
		/// </summary>
		public AP_Element_Table.AP_Element TABL = new AP_Element_Table.AP_Element();
		public AP_Element_Table.AP_Element APP = new AP_Element_Table.AP_Element();
		public AP_Element_Table.AP_Element KWS = new AP_Element_Table.AP_Element();
		public AP_Element_Table.AP_Element CVC = new AP_Element_Table.AP_Element();
		public AP_Element_Table.AP_Element HTH = new AP_Element_Table.AP_Element();
		public AP_Element_Table.AP_Element OPS = new AP_Element_Table.AP_Element();

		private FileSystemTable.ImageName _name = FileSystemTable.ImageName.AP_Code;
		/// <summary>
		/// Accepts only AP_Code or AP_Parameter, and builds a default TABL header with that kind's
		/// signature and a CRC32 format version, plus eight empty slots.
		/// </summary>
		public AP_Element_Table(FileSystemTable.ImageName name)
		{
			if (name != FileSystemTable.ImageName.AP_Code
				&& name != FileSystemTable.ImageName.AP_Parameter) {
				throw new Exception("not_AP_Image");
			}
			_name = name;
			byte[] sig = ImageSignature.getImageSignature(name);

			_img_header.code_header = fs_code_image_header_t.toDefault(AP_Element_Table.UUID_Name.TABL.ToString());
			_img_header.code_header._image_signature = BitConverter.ToUInt16(sig, 0);
			
			// A fixed six-byte image version is written into every newly built table header.
			byte[] bVer = new byte[6];
			bVer[0] = 0x02;
			bVer[1] = 0x02;
			bVer[2] = 0x00;
			bVer[3] = 0x00;
			bVer[4] = 0x00;
			bVer[5] = 0x00;
			_img_header.code_header.changeImageVersion(bVer);
			_img_header.code_header._version = VersionCheckUtil.FORMAT_VERSION_CRC32;
			// The 32-bit signature is read from the first four bytes of the constant that matches
			// the image kind.
			if (name == FileSystemTable.ImageName.AP_Code) {
				_img_header.code_header._signature = BitConverter.ToUInt32(ImageSignature.IMAGE_CODE, 0);
			} else if (name == FileSystemTable.ImageName.AP_Parameter) {
				_img_header.code_header._signature = BitConverter.ToUInt32(ImageSignature.IMAGE_AWDC, 0);
			}
			initTable();
		}
		public AP_Element_Table(byte[] buf, bool is_table_only=false)
		{
			using (BinaryReader br = new BinaryReader(new MemoryStream(buf))) {
				read(br, is_table_only);
			}
		}
		/// <summary>
		/// Element offsets are taken from position 0 of this reader's stream, not from its current
		/// position.
		/// </summary>
		public AP_Element_Table(BinaryReader br, bool is_table_only=false)
		{
			read(br, is_table_only);
		}

		/// <summary>
		/// Slot order is APP, KWS, CVC, HRS, Unknown, OPS, then two Unknown pads. read() assigns
		/// pairs by index, so the fifth pair is never valid, and computeOffset lays modules out in
		/// this order.
		/// </summary>
		private void initTable()
		{
			_listAE.Clear();
			_listAE.Add(new AP_Element_Table.AP_Element(AP_Element_Table.UUID_Name.APP, FFFF, FFFF));
			_listAE.Add(new AP_Element_Table.AP_Element(AP_Element_Table.UUID_Name.KWS, FFFF, FFFF));
			_listAE.Add(new AP_Element_Table.AP_Element(AP_Element_Table.UUID_Name.CVC, FFFF, FFFF));
			_listAE.Add(new AP_Element_Table.AP_Element(AP_Element_Table.UUID_Name.HRS, FFFF, FFFF));
			_listAE.Add(new AP_Element_Table.AP_Element(AP_Element_Table.UUID_Name.Unknown, FFFF, FFFF));
			_listAE.Add(new AP_Element_Table.AP_Element(AP_Element_Table.UUID_Name.OPS, FFFF, FFFF));

			int i = 0;
			while (_listAE.Count < 8) {
				AP_Element_Table.AP_Element e = new AP_Element_Table.AP_Element();
				e.uuid = AP_Element_Table.UUID_Name.Unknown;
				e.offset = FFFF;
				e.size = FFFF;
				_listAE.Add(e);
				i++;
			}
		}
		/// <summary>
		/// Throws if the header's signature is neither AP kind, or if its UUID is not TABL.
		/// </summary>
		private void read(BinaryReader br, bool is_table_only)
		{
			_img_header.code_header = fs_code_image_header_t.read(br, true);
			if (_img_header.code_header._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Code, 0)) {
				_name = FileSystemTable.ImageName.AP_Code;
			} else if (_img_header.code_header._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Parameter, 0)) {
				_name = FileSystemTable.ImageName.AP_Parameter;
			} else {
				throw new Exception("not_AP_image");
			}
			if (_img_header.code_header.getUUID().Equals(AP_Element_Table.UUID_Name.TABL.ToString()) == false) {
				throw new Exception("AP_image_table_not_found");
			}

			// One 8-byte pair is read while n < image_length, up to eight pairs: a length of 64
			// reads all eight, and a length of 24 reads three and leaves the rest at FFFF.
			uint total_size = _img_header.code_header._image_length;
			initTable();
			for (int i = 0, n = 0; i < _listAE.Count & n < total_size; i++, n += 8) {
				AP_Element_Table.AP_Element e = _listAE[i];
				readNext(e, br);
			}

			if (is_table_only) {// fetch no AP_Element data.
				return;
			}
			foreach (AP_Element_Table.AP_Element e in _listAE) {
				if (e.isValid()) {
					// Resetting to 0 and then seeking from Current amounts to an absolute seek;
					// ReadBytes returns fewer bytes if the stream ends first.
					br.BaseStream.Position = 0;
					br.BaseStream.Seek(e.offset, SeekOrigin.Current);
					byte[] sub_image = br.ReadBytes((int)e.size);
					readSubImage(e, sub_image);
				}
			}
		}
		/// <summary>
		/// Parses the module header from the start of the slice, then replaces image_data with the
		/// result of computeCRC_IMG_CODE over the whole slice. A "not_code_image" exception is
		/// swallowed and the slot keeps whatever was set before it; other exceptions are rethrown.
		/// </summary>
		private void readSubImage(AP_Element_Table.AP_Element ae, byte[] sub_image)
		{
			try {
				using (BinaryReader br = new BinaryReader(new MemoryStream(sub_image))) {
					ae.image = fs_code_image_header_t.read(br, true);
					ae.uuid_no = ae.image.getUUID();
				}
				List<byte> buf = new List<byte>();
				buf.AddRange(sub_image);
				ae.image.image_data = ImageStruct.computeCRC_IMG_CODE(buf, false, false).ToArray();
			} catch (Exception e) {
				if (e.Message == null || e.Message.Equals("not_code_image") == false) {
					throw e;
				}
			}
		}

		/// <summary>
		/// Returns the table header first, then the header of each valid slot that has one, in slot
		/// order.
		/// </summary>
		public List<fs_code_image_header_t> getHeaderList()
		{
			List<fs_code_image_header_t> buf = new List<fs_code_image_header_t>();
			buf.Add(_img_header.code_header);
			foreach (AP_Element_Table.AP_Element e in _listAE) {
				if (e.isValid() == false) {
					continue;
				}
				if (e.image == null) {
					continue;
				}
				buf.Add(e.image);
			}
			return buf;
		}
		/// <summary>
		/// add and append or refresh image element, and re-compute offset.
		/// </summary>
		/// <param name="uuid"></param>
		/// <param name="image"></param>
		/// <param name="is_append">false=refreshElement, true=appendElement</param>
		/// <returns></returns>
		public AP_Element_Table.AP_Element add(AP_Element_Table.UUID_Name uuid, fs_code_image_header_t image, bool is_append)
		{
			// TABL and Unknown are rejected here before sizing, since getSize would throw for
			// either.
			if (uuid == AP_Element_Table.UUID_Name.Unknown) {
				throw new Exception("can not add Unknown");
			}
			if (uuid == AP_Element_Table.UUID_Name.TABL) {
				throw new Exception("can not add TBL");
			}
			if (image.image_data == null || image.image_data.Length == 0) {
				throw new Exception("no_image_data");
			}

			// For example, KWS in a code image gets 36864 bytes, so 40000 bytes of data throws
			// below.
			uint size = AP_Element_Table.getSize(_name, uuid);
			if (size == 0) {// 0=no limit, so the slot takes the image length.
				size = (uint)image.image_data.Length;
			}
			if (image.image_data.Length > size) {
				throw new Exception("image length exceed allocated size");
			}

			// The check uses the slot size from getSize() (the image length when that is 0). A
			// module is charged its whole allocation however small its data is.
			if (isExceedSize(uuid, size)) {
				throw new Exception("size exceed AP Image size");
			}

			// Only the first slot whose uuid matches is used.
			foreach (AP_Element_Table.AP_Element e in _listAE) {
				if (e.uuid != uuid) {
					continue;
				}
				// Both branches store the image and lay the offsets out
				// again from the reserved sizes.
				if (is_append) {
					computeOffset_append(e, size);
					e.image = image;
				} else {
					// Offsets follow slot order: in a code image APP sits at 4096 and KWS at
					// 32768, and adding CVC later moves HRS and OPS along but not APP or KWS.
					e.size = size;
					e.image = image;
					computeOffset();
				}
				return e;
			}
			throw new Exception("UUID_not_found=" + uuid.ToString());
		}

		/// <summary>
		/// Counts 4096 plus the reserved size of every valid slot. test_size is added only when
		/// uuid has no valid slot yet, so replacing a module is judged on its old size. With the
		/// default arguments it checks the current layout alone. Example: a parameter image holding
		/// 315392 plus an APP of 70000 bytes gives 385392, which is over 380928, so it returns
		/// true.
		/// </summary>
		public bool isExceedSize(AP_Element_Table.UUID_Name uuid= AP_Element_Table.UUID_Name.Unknown, uint test_size=0)
		{
			int max_size = getMaxSize();
			uint curr_size = MAX_SIZE_TABLE;
			bool is_exist = false;
			foreach (AP_Element_Table.AP_Element e in _listAE) {
				if (e.isValid()) {
					curr_size += e.size;
					if (e.uuid == uuid) {
						is_exist = true;
					}
				}
			}
			if (is_exist == false) {
				curr_size += test_size;
			}
			return curr_size > max_size;
		}
		/// <summary>
		/// Uses the header's signature rather than _name; any other kind throws.
		/// </summary>
		public int getMaxSize()
		{
			FileSystemTable.ImageName name = ImageSignature.getImageName(_img_header.code_header._image_signature);
			if (name == FileSystemTable.ImageName.AP_Code) {
				return AP_Element_Table.MAX_SIZE_AP_CODE;
			}
			if (name == FileSystemTable.ImageName.AP_Parameter) {
				return AP_Element_Table.MAX_SIZE_AP_Parameter;
			}
			throw new Exception("not_support_image=" + name.ToString());
		}

		/// <summary>
		/// Empties every slot but keeps its uuid, so later add calls still find the slot.
		/// </summary>
		public void clear()
		{
			foreach (AP_Element_Table.AP_Element e in _listAE) {
				e.offset = FFFF;
				e.size = FFFF;
				e.image = null;
				e.uuid_no = "";
				computeOffset();
			}
		}

		/// <summary>
		/// Empties the first slot with that uuid and shifts later modules down: removing KWS from
		/// APP, KWS, CVC in a code image moves CVC from 69632 to 32768. Returns false when no slot
		/// has the uuid, for example TABL.
		/// </summary>
		public bool remove(AP_Element_Table.UUID_Name uuid)
		{
			foreach (AP_Element_Table.AP_Element e in _listAE) {
				if (e.uuid != uuid) {
					continue;
				}
				e.offset = FFFF;
				e.size = FFFF;
				e.image = null;
				e.uuid_no = "";
				computeOffset();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null for TABL, since no slot carries it.
		/// </summary>
		public AP_Element_Table.AP_Element getElement(AP_Element_Table.UUID_Name uuid)
		{
			foreach (AP_Element_Table.AP_Element e in _listAE) {
				if (e.uuid == uuid) {
					return e;
				}
			}
			return null;
		}

		/// <summary>
		/// Lays out the non-empty slots from 4096 in slot order, then gives e_new the offset just
		/// past them along with its new size.
		/// </summary>
		private void computeOffset_append(AP_Element e_new, uint size)
		{
			uint offset = MAX_SIZE_TABLE;
			foreach (AP_Element_Table.AP_Element e in _listAE) {
				if (e.uuid == AP_Element_Table.UUID_Name.Unknown) {
					continue;
				}
				if (e.size == FFFF) {
					continue;
				}
				e.offset = offset; // All element's offset must refresh.
				offset += e.size;
			}
			e_new.offset = offset;
			e_new.size = size;
		}

		/// <summary>
		/// Packs the non-empty, known slots back to back from 4096 in slot order, with no
		/// alignment.
		/// </summary>
		private void computeOffset()
		{
			uint offset = MAX_SIZE_TABLE;
			foreach (AP_Element_Table.AP_Element e in _listAE) {
				if (e.uuid == AP_Element_Table.UUID_Name.Unknown) {
					continue;
				}
				if (e.size == FFFF) {
					continue;
				}
				e.offset = offset;
				offset += e.size;
			}
		}

		/// <summary>
		/// Reads two little-endian uint32 values, offset then size, in the same order
		/// getTableImageData writes them.
		/// </summary>
		private void readNext(AP_Element_Table.AP_Element ae, BinaryReader br)
		{
			ae.offset = br.ReadUInt32();
			ae.size = br.ReadUInt32();
		}

		/// <summary>
		/// One table slot. uuid is fixed by position, uuid_no is the full UUID text from the module
		/// header, image holds that header and its data, and filename is set by add_uuid_image.
		/// </summary>
		public class AP_Element : IComparable<AP_Element_Table.AP_Element>
		{
			public AP_Element_Table.UUID_Name uuid = AP_Element_Table.UUID_Name.Unknown;
			public string uuid_no = "";
			public uint offset = 0;
			public uint size = 0;
			public fs_code_image_header_t image = null;
			public string filename;

			public AP_Element()
			{
			}
			public AP_Element(AP_Element_Table.UUID_Name name, uint offset, uint size)
			{
				this.uuid = name;
				this.offset = offset;
				this.size = size;
			}

			/// <summary>
			/// A default-constructed element has offset and size 0 but uuid Unknown, so it is not
			/// valid.
			/// </summary>
			public bool isValid()
			{
				if (uuid == AP_Element_Table.UUID_Name.Unknown) {
					return false;
				}
				if (offset == FFFF) {
					return false;
				}
				if (size == FFFF) {
					return false;
				}
				return true;
			}
			public override string ToString()
			{
				return "[" + uuid.ToString() + "]" +
					"[offset=0x" + offset.ToString("X") + "]" +
					"[size=0x" + size.ToString("X") + "]";
			}

			/// <summary>
			/// Orders elements by ascending offset; null sorts before any element.
			/// </summary>
			public int CompareTo(AP_Element other)
			{
				if (other == null) {
					return 1;
				}
				if (this.offset == other.offset) {
					return 0;
				} else if (this.offset < other.offset) {
					return -1;
				} else {
					return 1;
				}
			}
		}


		/// <summary>
		/// The array is new, but it holds the same slot objects, so changing them changes the
		/// table.
		/// </summary>
		public AP_Element[] toElements()
		{
			return _listAE.ToArray();
		}

		/// <summary>
		/// Writes all eight pairs, with empty slots as FFFFFFFF, giving a 64-byte body that is
		/// packed after the header.
		/// </summary>
		public List<byte> getTableImageData()
		{
			if (_img_header == null) {
				throw new Exception("No header data");
			}

			List<byte> body = new List<byte>();
			foreach (AP_Element_Table.AP_Element ae in _listAE) {
				body.AddRange(BitConverter.GetBytes(ae.offset));
				body.AddRange(BitConverter.GetBytes(ae.size));
			}
			return PackImageData.packHeaderBody(_img_header, body);
		}


		/// <summary>
		/// The total length is the larger of 4096 and the furthest end of any valid slot. With APP
		/// and KWS in a code image that is 32768 + 36864 = 69632.
		/// </summary>
		public List<byte> toImageData()
		{
			int size = MAX_SIZE_TABLE;
			foreach (AP_Element_Table.AP_Element ae in _listAE) {
				if (ae.uuid == UUID_Name.Unknown) {
					continue;
				}
				if (ae.offset == FFFF) {
					continue;
				}
				if (ae.size == FFFF) {
					continue;
				}
				int _total_ = (int)(ae.offset + ae.size);
				if ((_total_) > size) {
					size = _total_;
				}
			}
			// The packed table bytes and that total length go to Utils.fillFF. Only each module's
			// data length is copied in below, so the rest of a reserved slot keeps what fillFF
			// produced.
			byte[] _out = Utils.fillFF(getTableImageData().ToArray(), size);
	
			foreach (AP_Element_Table.AP_Element e in _listAE) {
				if (e.uuid == UUID_Name.Unknown) {
					continue;
				}
				if (e.offset == FFFF) {
					continue;
				}
				if (e.size == FFFF) {
					continue;
				}
				if (e.image == null || e.image.image_data == null) {
					continue;
				}
				// Offset fill C data.
				Array.Copy(e.image.image_data, 0, _out, e.offset, e.image.image_data.Length);

			}
			List<byte> buf = new List<byte>();
			buf.AddRange(_out);
			return buf;
		}

		/// <summary>
		/// Rejects an image of the other kind. An element image is split with fetchCascade and its
		/// first header is added. A table image is parsed in full and each slot's header is added,
		/// with empty slots skipped by the overload. The same filename goes on every module added.
		/// </summary>
		public void add_uuid_image(ReadImageFile.ImageInfo ii, string filename = "")
		{
			if (this._name != ii.name) {
				throw new Exception("not_" + this._name.ToString() + "_image");
			}
			if (ii.is_AP_Image_Element()) {
				ii = ReadImageFile.fetchCascade(ii.data);
				add_uuid_image(ii.name, ii._cascade_code_image_header[0], filename);
			} else if (ii.is_AP_Table_Image()) {
				AP_Element_Table apTable = new AP_Element_Table(ii.data, false);
				foreach (AP_Element_Table.AP_Element ae in apTable.toElements()) {
					add_uuid_image(ii.name, ae.image, filename);
				}
			} else {
				throw new Exception("not_support_AP_image");
			}
		}
		/// <summary>
		/// Finds the module by prefix-matching the header's UUID text; a null header, no data, TABL
		/// or Unknown are skipped without error. The size check here puts the UUID in its message.
		/// </summary>
		private void add_uuid_image(FileSystemTable.ImageName imgName, fs_code_image_header_t t, string filename)
		{
			if (t == null || t.image_data == null) {
				return;
			}
			AP_Element_Table.UUID_Name uuid = AP_Element_Table.getUUID(t.getUUID());
			if (uuid == AP_Element_Table.UUID_Name.TABL) {
				return;
			}
			if (uuid == AP_Element_Table.UUID_Name.Unknown) {
				return;
			}
			uint size = AP_Element_Table.getSize(imgName, uuid);
			if (size != 0 && t.image_data.Length > size) {
				throw new Exception("image length exceed allocated size, UUID=" + uuid.ToString());
			}
			// With is_append false, a module already present is replaced in its own slot and every
			// offset is laid out again.
			AP_Element_Table.AP_Element e = this.add(uuid, t, false);
			e.filename = filename;
			e.uuid_no = t.getUUID();
		}

	}
}

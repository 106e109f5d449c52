/*
 * Declares a shared set of device access operations: masked register reads and writes across
 * several register spaces, flash erase, read, write and CRC checks, reading the file system table,
 * and reading the chip ID. Each call that talks to the device takes a timeout with a default
 * value.
 */
using System.Collections.Generic;
using WeldaRex.ota_rd;

namespace WeldaRex.enum_struct
{
    public interface ICommonRW
    {
        /// <summary>
        /// The mask defaults to all 32 bits set, and register calls default to a timeout of 2000.
        /// </summary>
        void common_write_register(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000);
        void common_write_register_PMU(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000);
        uint common_read_register(uint addr, int timeout = 2000);
        uint common_read_register_PMU(uint addr, int timeout = 2000);
        /// <summary>
        /// Flash erase and CRC calls default to a timeout of 3000, longer than register calls.
        /// </summary>
        void common_flash_erase(uint addr, uint len, int timeout = 3000);
        uint common_flash_get_crc16(uint addr, uint len, int timeout = 3000);
        uint common_flash_get_crc32(uint addr, uint len, int timeout = 3000);
        /// <summary>
        /// Flash reads and writes default to a timeout of 10000, the longest here.
        /// </summary>
        List<byte> common_read_flash(uint addr, uint len, int timeout = 10000);
        void common_write_flash(uint addr, byte[] data, int timeout = 10000);
        FileSystemTable readFileSystemTable();
        void writeFlash(FileSystemTable.FileElement fe, ReadImageFile.ImageInfo ii, bool is_erase = true);
        void common_write_register_RF(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000);
        uint common_read_register_RF(uint addr, int timeout = 2000);
        void common_write_register_BB(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000);
        uint common_read_register_BB(uint addr, int timeout = 2000);
        void common_write_register_AUDIO(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000);
        uint common_read_register_AUDIO(uint addr, int timeout = 2000);
        uint readChipID();
    }
}

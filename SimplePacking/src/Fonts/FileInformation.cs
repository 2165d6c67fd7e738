/*
 * Walks a TrueType file's big-endian table directory to the 'name' table and returns the full-name
 * string stored there. It returns null when there is no 'name' table or no matching record.
 * GetTtfFormatedName finds the table's offset and hands it to ReadFullName, which scans the name
 * records. Both read multi-byte values through ReadUInt16 and ReadUInt32, which put the most
 * significant byte first, because BinaryReader's own integer reads are little-endian.
 */
using System.IO;
using System.Text;

namespace SimplePacking.Fonts
{
    /// <summary>
    /// Reads a TrueType file's full font name (name record 4, e.g. "Arial Bold Italic") from its
    /// 'name' table; the Windows (Unicode) record is preferred, else the Macintosh one.
    /// </summary>
    public static class FileInformation
    {
        public static string GetTtfFormatedName(string fontFilePath)
        {
            using (var reader = new BinaryReader(File.OpenRead(fontFilePath)))
            {
                // The table count sits at offset 4, right after the 4-byte version.
                reader.BaseStream.Position = 4;
                int tableCount = ReadUInt16(reader);
                for (var i = 0; i < tableCount; i++)
                {
                    // Directory entries are 16 bytes each, starting at 12: tag, checksum
                    // (skipped), offset, length; entry 2, for example, starts at 12 + 2 * 16 = 44.
                    reader.BaseStream.Position = 12 + i * 16;
                    var tag = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    reader.ReadBytes(4);
                    var tableOffset = ReadUInt32(reader);
                    if (tag == "name")
                        return ReadFullName(reader, tableOffset);
                }
            }
            return null;
        }

        private static string ReadFullName(BinaryReader reader, long tableOffset)
        {
            reader.BaseStream.Position = tableOffset + 2;
            int count = ReadUInt16(reader);
            // The string storage offset is relative to the table start, so it is added to
            // tableOffset.
            var stringsOffset = tableOffset + ReadUInt16(reader);
            string macName = null;
            for (var i = 0; i < count; i++)
            {
                // Records are 12 bytes each after a 6-byte header. Each holds platform, encoding
                // and language (the 4 skipped bytes), then name id, length and offset.
                reader.BaseStream.Position = tableOffset + 6 + i * 12;
                int platform = ReadUInt16(reader);
                reader.ReadBytes(4);
                int nameId = ReadUInt16(reader);
                int length = ReadUInt16(reader);
                int offset = ReadUInt16(reader);
                if (nameId != 4 || (platform != 3 && platform != 1))
                    continue;
                reader.BaseStream.Position = stringsOffset + offset;
                var bytes = reader.ReadBytes(length);
                // Platform 3 strings are UTF-16 big-endian and are returned at once; a platform 1
                // match is only kept, and is returned only if no platform 3 record follows.
                if (platform == 3)
                    return Encoding.BigEndianUnicode.GetString(bytes);
                macName = Encoding.ASCII.GetString(bytes);
            }
            return macName;
        }

        private static int ReadUInt16(BinaryReader reader)
        {
            // For example, bytes 0x01 then 0x2C give 0x012C = 300.
            return (reader.ReadByte() << 8) | reader.ReadByte();
        }

        private static long ReadUInt32(BinaryReader reader)
        {
            // Widened to long so offsets of 2^31 and above stay positive.
            return ((long)ReadUInt16(reader) << 16) | (uint)ReadUInt16(reader);
        }
    }
}
